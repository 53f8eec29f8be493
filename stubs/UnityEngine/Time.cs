// Stand-in for the Unity engine: Time, driven by the simulated frame clock of Engine.Step.
namespace UnityEngine
{
	public static class Time
	{
		// Kept in double so that long runs add up exactly enough for WaitForSeconds and timed destroys.
		internal static double timeD, realD;

		public static float deltaTime { get; internal set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float timeScale { get; set; } = 1f;
		public static float time => (float)timeD;
		public static float realtimeSinceStartup => (float)realD;

		internal static void Advance(float step)
		{
			realD += step;
			deltaTime = step * timeScale;
			timeD += deltaTime;
		}

		internal static void ResetInternal()
		{
			timeD = realD = 0;
			deltaTime = 0f;
			fixedDeltaTime = 0.02f;
			timeScale = 1f;
		}
	}
}
