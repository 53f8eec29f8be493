using UnityEngine;

/// <summary>
/// Trigger under the rim. When the ball passes it, OnBasket(PerfectBasket) is broadcast through
/// LevelRoot, once per launch. PerfectBasket starts true at each launch; HoopTrigger clears it
/// when the ball lingers in the hoop.
/// </summary>
public class BasketTrigger : MonoBehaviour
{
	public static bool PerfectBasket = true;

	private static bool basketScored = false;

	/// <summary>
	/// Called at each launch.
	/// </summary>
	public static void ResetTrigger()
	{
		PerfectBasket = true;
		basketScored = false;
	}

	private void OnTriggerEnter(Collider kCollider)
	{
		if (kCollider.gameObject.name != "Ball" || basketScored)
		{
			return;
		}

		basketScored = true;
		LevelRoot.Instance.BroadcastMessage("OnBasket", PerfectBasket);
	}
}
