// Stand-in for the Unity engine: legacy animation (clips as timed placeholders, states, events; no poses).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

	public class AnimationEvent
	{
		public string functionName;
		public float time;
		public string stringParameter;
	}

	public class AnimationClip : Object
	{
		internal readonly List<AnimationEvent> m_Events = new List<AnimationEvent>();
		/// <summary>Length in seconds (placeholder clips: 1).</summary>
		public float length { get; set; } = 1f;
		public WrapMode wrapMode { get; set; }
		public void AddEvent(AnimationEvent evt) { m_Events.Add(evt); }
	}

	public class AnimationState
	{
		internal bool m_Playing;
		internal AnimationState() { }
		public string name { get; internal set; }
		public AnimationClip clip { get; internal set; }
		public float time { get; set; }
		public float speed { get; set; } = 1f;
		public WrapMode wrapMode { get; set; }
		public float length { get { return clip != null ? clip.length : 1f; } }
		public float normalizedTime
		{
			get { return length > 0f ? time / length : 0f; }
			set { time = value * length; }
		}

		internal AnimationState Copy()
		{
			return new AnimationState { m_Playing = m_Playing, name = name, clip = clip, time = time, speed = speed, wrapMode = wrapMode };
		}
	}

	public class Animation : Behaviour, System.Collections.IEnumerable
	{
		List<AnimationState> m_States = new List<AnimationState>();

		/// <summary>`foreach (AnimationState s in animation)` goes over the states made so far.</summary>
		public System.Collections.IEnumerator GetEnumerator() { return m_States.ToArray().GetEnumerator(); }
		Dictionary<string, AnimationClip> m_Clips = new Dictionary<string, AnimationClip>();

		/// <summary>The default clip, played when the object is activated (if playAutomatically).</summary>
		public AnimationClip clip { get; set; }
		public bool playAutomatically { get; set; } = true;
		public WrapMode wrapMode { get; set; }

		/// <summary>The state of that clip name; one is made on demand for a name never added (a 1 s placeholder clip).</summary>
		public AnimationState this[string name]
		{
			get { return GetState(name, null); }
		}

		AnimationState GetState(string name, AnimationClip hint)
		{
			foreach (AnimationState s in m_States) if (s.name == name) return s;
			AnimationClip c;
			if (!m_Clips.TryGetValue(name, out c)) c = hint ?? new AnimationClip { name = name };
			AnimationState state = new AnimationState { name = name, clip = c };
			m_States.Add(state);
			return state;
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			m_Clips[newName] = clip;
			foreach (AnimationState s in m_States) if (s.name == newName) s.clip = clip;
			if (this.clip == null) this.clip = clip;
		}

		public bool isPlaying { get { foreach (AnimationState s in m_States) if (s.m_Playing) return true; return false; } }

		public bool IsPlaying(string name)
		{
			foreach (AnimationState s in m_States) if (s.name == name) return s.m_Playing;
			return false;
		}

		/// <summary>Plays the default clip.</summary>
		public bool Play()
		{
			if (clip == null) return false;
			foreach (AnimationState s in m_States) if (s.clip == clip) return Play(s.name);
			return Play(clip.name);
		}

		/// <summary>Stops and rewinds the other states; the target keeps its time (a stopped state has been rewound).</summary>
		public bool Play(string animation)
		{
			AnimationState target = GetState(animation, animation == (clip == null ? null : clip.name) ? clip : null);
			foreach (AnimationState s in m_States)
				if (s != target) { s.m_Playing = false; s.time = 0f; }
			target.m_Playing = true;
			return true;
		}

		/// <summary>Cross-fades are instant here: same as Play.</summary>
		public void CrossFade(string animation, float fadeLength = 0.3f) { Play(animation); }

		public void Stop()
		{
			foreach (AnimationState s in m_States) { s.m_Playing = false; s.time = 0f; }
		}

		/// <summary>Poses are not evaluated headless.</summary>
		public void Sample() { }

		internal override void OnActivated()
		{
			if (playAutomatically && clip != null && enabled) Play();
		}

		internal override void OnCloned(Component source)
		{
			List<AnimationState> states = new List<AnimationState>();
			foreach (AnimationState s in ((Animation)source).m_States) states.Add(s.Copy());
			m_States = states;
			m_Clips = new Dictionary<string, AnimationClip>(((Animation)source).m_Clips);
		}

		void Advance(float dt)
		{
			foreach (AnimationState s in m_States.ToArray())
			{
				if (!s.m_Playing) continue;
				float from = s.time;
				s.time = from + dt * s.speed;
				if (s.clip == null || s.time <= from) continue;
				foreach (AnimationEvent e in s.clip.m_Events.ToArray())
					if (e.time >= from && e.time < s.time && e.functionName != null)
						gameObject.SendMessage(e.functionName, e.stringParameter);
			}
		}

		/// <summary>Advances the playing states of every enabled Animation on an active object.</summary>
		internal static void StepAll(float dt)
		{
			foreach (Animation a in new List<Animation>(Engine.ActiveComponents<Animation>()))
				if (a.enabled) a.Advance(dt);
		}
	}
}
