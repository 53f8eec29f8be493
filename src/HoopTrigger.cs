/*
 * Records when an object named "Ball" enters this trigger. About 0.2 time units later it clears
 * BasketTrigger.PerfectBasket, then goes idle again.
 */
using UnityEngine;

public class HoopTrigger : MonoBehaviour 
{
	private float m_fTimer;

	private void OnTriggerEnter(Collider kCollider)
	{
		if(kCollider.gameObject.name != "Ball")
		{
			return;
		}

		m_fTimer = TimeManager.Instance.MasterSource.TotalTime;
	}

	private void Update()
	{
		// A timer at or below zero means no entry is pending. The timer starts at 0 and is set to
		// -1 after each reset.
		if(m_fTimer <= 0.0f)
		{
			return;
		}

		if(TimeManager.Instance.MasterSource.TotalTime - m_fTimer > 0.2f)
		{
			m_fTimer = -1.0f;
			BasketTrigger.PerfectBasket = false;
		}
	}
}
