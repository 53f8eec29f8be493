// Stand-in for the Unity engine: audio (clips with a length, sources that play, pause and stop on a clock; each play is logged).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum AudioRolloffMode { Logarithmic = 0, Linear = 1, Custom = 2 }

	public class AudioClip : Object
	{
		/// <summary>A placeholder clip of that name and length in seconds (what the editor would import).</summary>
		public AudioClip(string name, float length) { this.name = name; this.length = length; }
		public float length { get; private set; }
	}

	public class AudioSource : Behaviour
	{
		float m_Volume = 1f;
		bool m_Playing, m_Paused;
		float m_Delay;   // seconds left before a PlayDelayed start

		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public bool mute { get; set; }
		public float pitch { get; set; } = 1f;
		/// <summary>Inert: nothing plays by itself.</summary>
		public bool playOnAwake { get; set; } = true;
		public float minDistance { get; set; } = 1f;
		public float maxDistance { get; set; } = 500f;
		public AudioRolloffMode rolloffMode { get; set; }
		public float volume { get { return m_Volume; } set { m_Volume = value < 0f ? 0f : value > 1f ? 1f : value; } }
		/// <summary>Playback position in seconds.</summary>
		public float time { get; set; }
		/// <summary>True while playing or waiting out a PlayDelayed delay; false when stopped, paused or ended.</summary>
		public bool isPlaying { get { return m_Playing; } }

		/// <summary>Starts the clip from the start, or resumes it where Pause left it.</summary>
		public void Play()
		{
			m_Delay = 0f;
			Begin();
		}

		public void PlayDelayed(float delay)
		{
			if (delay <= 0f) { Play(); return; }
			if (clip == null || !enabled) return;
			m_Paused = false;
			time = 0f;
			m_Playing = true;
			m_Delay = delay;
		}

		public void Pause()
		{
			if (!m_Playing) return;
			m_Playing = false;
			m_Paused = true;
		}

		public void Stop()
		{
			m_Playing = false;
			m_Paused = false;
			m_Delay = 0f;
			time = 0f;
		}

		void Begin()
		{
			if (clip == null || !enabled) return;
			if (!m_Paused) time = 0f;
			m_Paused = false;
			m_Playing = true;
			System.Console.Error.WriteLine("[audio] play " + clip.name);
		}

		void Advance(float dt)
		{
			if (!m_Playing) return;
			if (m_Delay > 0f)
			{
				m_Delay -= dt;
				if (m_Delay > 0f) return;
				dt = -m_Delay;
				m_Delay = 0f;
				Begin();
			}
			if (clip == null) { Stop(); return; }
			time += dt * System.MathF.Abs(pitch);
			if (time < clip.length) return;
			if (loop && clip.length > 0f) time %= clip.length;
			else Stop();
		}

		internal override void OnCloned(Component source)
		{
			m_Playing = false; m_Paused = false; m_Delay = 0f; time = 0f;
		}

		/// <summary>Advances every audio source on an active object by unscaled time.</summary>
		internal static void StepAll(float unscaledDt)
		{
			foreach (AudioSource s in new List<AudioSource>(Engine.ActiveComponents<AudioSource>()))
				s.Advance(unscaledDt);
		}
	}
}
