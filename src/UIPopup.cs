using UnityEngine;

/// <summary>
/// Marks a popup of the UI. UIManager2 finds it by its object name; a popup with pausesGame set
/// pauses the master time while it is in the stack.
/// </summary>
public class UIPopup : MonoBehaviour
{
	public bool pausesGame = false;
}
