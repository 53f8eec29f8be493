using UnityEngine;

public class CheatsManager : MonoBehaviour
{
	// Cheats Manager
	private void HandleCheats()
	{
		// The result is only fetched and not used.
		GameManager gameManager = Manager<GameManager>.Get();
	}

	// Custom class methods
	void Update()
	{
		HandleCheats();
	}
}
