using System.Collections;
using UnityEngine;

/// <summary>
/// Blends the camera from a saved pose into the pose its current state sets. The blend is applied
/// at the end of each frame, after the camera states have placed the camera in LateUpdate, so it
/// does not depend on the order of the components.
/// </summary>
public class CameraInterpolator : MonoBehaviour
{
	private Vector3 fromPos;
	private Quaternion fromRot;
	private float startTime = -1.0f;
	private float duration = 0.0f;

	/// <summary>
	/// Starts a blend from the given pose, over interTime seconds of master time.
	/// </summary>
	public void StartInterpolation(Vector3 pos, Quaternion rot, float interTime)
	{
		fromPos = pos;
		fromRot = rot;
		duration = interTime;
		startTime = TimeManager.Instance.MasterSource.TotalTime;
	}

	/// <summary>
	/// Cancels a running blend.
	/// </summary>
	private void ResetRace()
	{
		startTime = -1.0f;
	}

	IEnumerator Start()
	{
		while (true)
		{
			yield return new WaitForEndOfFrame();

			if (startTime >= 0.0f)
			{
				Blend();
			}
		}
	}

	private void Blend()
	{
		float t = duration > 0.0f ? (TimeManager.Instance.MasterSource.TotalTime - startTime) / duration : 1.0f;
		if (t >= 1.0f)
		{
			startTime = -1.0f;
			return;
		}

		transform.position = Vector3.Lerp(fromPos, transform.position, t);
		transform.rotation = Quaternion.Lerp(fromRot, transform.rotation, t);
	}
}
