using UnityEngine;

/// <summary>
/// Marks a page of the UI. UIManager2 finds it by its object name and sends it the OnEnter and
/// OnExit messages.
/// </summary>
public class UIPage : MonoBehaviour
{
}
