/*
 * Turns off the SurfaceReflection on the same GameObject when paused and back on when resumed,
 * using the reference cached in Awake.
 */
using UnityEngine;

public class SurfaceReflectionDisablerOnPause : MonoBehaviour
{
#region VARIABLES

	private SurfaceReflection surfaceReflection;

#endregion

#region UNITY_METHODS

	private void Awake()
	{
		surfaceReflection = GetComponent<SurfaceReflection>();
	}

#endregion

#region PAUSE_CALLABACKS

	private void OnPause()
	{
		surfaceReflection.enabled = false;
	}

	private void OnResume()
	{
		surfaceReflection.enabled = true;
	}

#endregion
}
