using UnityEngine;

/// <summary>
/// A clickable UI button. A click sends message, with the button as argument, upwards from the
/// button's object, so the page or popup above handles it; a disabled button ignores clicks.
/// </summary>
public class Button : MonoBehaviour
{
	public enum StateType
	{
		Normal,
		Up = Normal,
		Disabled
	}

	// Name of the handler, e.g. "OnPlayButtonClick".
	public string message = "";

	public StateType State
	{
		get; set;
	}

	/// <summary>
	/// The label among the button's children.
	/// </summary>
	public UITextField GetTextField()
	{
		return GetComponentInChildren<UITextField>();
	}

	private void OnMouseUpAsButton()
	{
		if (State == StateType.Disabled || string.IsNullOrEmpty(message))
		{
			return;
		}

		SendMessageUpwards(message, this);
	}
}
