using UnityEngine;

/// <summary>
/// Sits on the object named "Root" of each scene; game events are broadcast from it. The managers
/// and the UI persist across scenes outside any root, so Initialize puts them under the current
/// root, where its broadcasts reach them.
/// </summary>
public class LevelRoot : MonoBehaviour
{
	public static LevelRoot Instance = null;

	public Transform Root
	{
		get { return transform; }
	}

	void Awake()
	{
		Instance = this;
	}

	/// <summary>
	/// Puts the persistent "Managers" object (the one holding TimeManager) and the UI root under
	/// this root. GameManager.LoadLevel detaches them again before each scene load.
	/// </summary>
	public void Initialize()
	{
		if (TimeManager.Instance != null)
		{
			TimeManager.Instance.transform.parent = Root;
		}

		UIManager2 uiManager = Manager<UIManager2>.Get();
		if (uiManager != null)
		{
			uiManager.transform.parent = Root;
		}
	}
}
