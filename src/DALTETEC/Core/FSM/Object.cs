using System.Collections.Generic;
using UnityEngine;

namespace DALTETEC.Core.FSM
{
	/// <summary>
	/// A plain state machine. Each state has enter, exec and exit callbacks, all given the machine
	/// and TimeManager's master TotalTime. Setting State runs the exit of the current state, then
	/// the enter of the new one; Update runs the exec of the current state.
	/// </summary>
	public class Object<TSelf, TState> where TSelf : Object<TSelf, TState>
	{
		public delegate void Function(TSelf self, float time);

		private class StateCallbacks
		{
			public Function enter;
			public Function exec;
			public Function exit;
		}

		private Dictionary<TState, StateCallbacks> m_kStates = new Dictionary<TState, StateCallbacks>();
		private StateCallbacks m_kCurrent = null;
		private TState m_eState;

		public void AddState(TState state, Function enter, Function exec, Function exit)
		{
			StateCallbacks callbacks = new StateCallbacks();
			callbacks.enter = enter;
			callbacks.exec = exec;
			callbacks.exit = exit;
			m_kStates[state] = callbacks;
		}

		public TState State
		{
			get { return m_eState; }
			set
			{
				float time = CurrentTime();
				if (m_kCurrent != null)
				{
					m_kCurrent.exit((TSelf)this, time);
				}

				m_eState = value;
				m_kCurrent = m_kStates[value];
				m_kCurrent.enter((TSelf)this, time);
			}
		}

		public void Update()
		{
			if (m_kCurrent != null)
			{
				m_kCurrent.exec((TSelf)this, CurrentTime());
			}
		}

		private static float CurrentTime()
		{
			return TimeManager.Instance != null ? TimeManager.Instance.MasterSource.TotalTime : Time.time;
		}
	}
}
