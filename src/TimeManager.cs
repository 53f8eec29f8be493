using UnityEngine;

/// <summary>
/// Holds the master time source of the game. Time.timeScale follows the source's multiplier, and
/// is 0 while the game is paused, so physics, animations and timers all slow down or stop with it.
/// Pause and resume are broadcast as OnPause and OnResume through LevelRoot, which reaches the
/// managers and the UI too once LevelRoot.Initialize has put them under the level root.
/// </summary>
public class TimeManager : MonoBehaviour
{
	/// <summary>
	/// Scaled game time: TotalTime stops and DeltaTime is 0 while paused.
	/// </summary>
	public class TimeSource
	{
		private float timeMultiplier = 1.0f;

		public bool IsPaused
		{
			get; internal set;
		}

		public float TotalTime
		{
			get { return Time.time; }
		}

		/// <summary>
		/// This frame's scaled time; 0 from the moment of a pause, even inside that frame.
		/// </summary>
		public float DeltaTime
		{
			get { return IsPaused ? 0.0f : Time.deltaTime; }
		}

		public float TimeMultiplier
		{
			get { return timeMultiplier; }
			set
			{
				timeMultiplier = value;
				ApplyTimeScale();
			}
		}

		internal void ApplyTimeScale()
		{
			Time.timeScale = IsPaused ? 0.0f : timeMultiplier;
		}
	}

	public static TimeManager Instance = null;

	private TimeSource masterSource = null;

	// Two reasons keep the game paused: a pausing popup in the UI stack, and the application
	// losing focus. The game resumes when neither holds.
	private bool pausedByGame = false;
	private bool pausedByApplication = false;

	public TimeSource MasterSource
	{
		get { return masterSource; }
	}

	void Awake()
	{
		Instance = this;
		masterSource = new TimeSource();
		masterSource.ApplyTimeScale();
	}

	public void Pause()
	{
		pausedByGame = true;
		UpdatePause();
	}

	public void Resume()
	{
		pausedByGame = false;
		UpdatePause();
	}

	/// <summary>
	/// Losing focus pauses (GameManager.OnPause then shows the pause popup, which keeps the game
	/// paused after focus comes back); regaining it lifts only this reason.
	/// </summary>
	void OnApplicationPause(bool pause)
	{
		pausedByApplication = pause;
		UpdatePause();
	}

	private void UpdatePause()
	{
		bool paused = pausedByGame || pausedByApplication;
		if (paused == masterSource.IsPaused)
		{
			return;
		}

		masterSource.IsPaused = paused;
		masterSource.ApplyTimeScale();

		if (LevelRoot.Instance != null)
		{
			LevelRoot.Instance.BroadcastMessage(paused ? "OnPause" : "OnResume", SendMessageOptions.DontRequireReceiver);
		}
	}
}
