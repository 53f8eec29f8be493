using UnityEngine;

/// <summary>
/// A state machine whose states are callbacks found by name on the same object. State i uses
/// stateNames[i] as the stem of On{stem}Enter, On{stem}Exec and On{stem}Exit, each sent with the
/// master TotalTime. Exec runs only through ForceUpdate, so the owner picks when in the frame the
/// state runs.
/// </summary>
public class FiniteStateMachine : MonoBehaviour
{
	public string[] stateNames = new string[0];
	public int startState = 0;

	// -1 until the start state is entered.
	private int state = -1;

	/// <summary>
	/// Setting it sends the exit of the current state, then the enter of the new one, at once,
	/// even when the new state is the current one.
	/// </summary>
	public int State
	{
		get { return state; }
		set
		{
			float time = CurrentTime();
			if (state >= 0)
			{
				Send(state, "Exit", time);
			}
			state = value;
			Send(state, "Enter", time);
		}
	}

	void Start()
	{
		// A state set before Start wins over the start state.
		if (state < 0)
		{
			State = startState;
		}
	}

	/// <summary>
	/// Runs the exec of the current state.
	/// </summary>
	public void ForceUpdate()
	{
		if (state >= 0)
		{
			Send(state, "Exec", CurrentTime());
		}
	}

	private void Send(int index, string phase, float time)
	{
		if (index < 0 || index >= stateNames.Length)
		{
			Debug.LogError("FiniteStateMachine: no name for state " + index);
			return;
		}
		SendMessage("On" + stateNames[index] + phase, time, SendMessageOptions.DontRequireReceiver);
	}

	private static float CurrentTime()
	{
		return TimeManager.Instance != null ? TimeManager.Instance.MasterSource.TotalTime : Time.time;
	}
}
