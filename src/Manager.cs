using UnityEngine;

/// <summary>
/// Base of the game's singletons. Get() keeps the first instance it finds, so it still answers
/// after that object is deactivated; a destroyed instance is looked up again.
/// </summary>
public class Manager<T> : MonoBehaviour where T : Manager<T>
{
	private static T instance;

	public static T Get()
	{
		if (instance == null)
		{
			instance = FindObjectOfType<T>();
		}
		return instance;
	}
}
