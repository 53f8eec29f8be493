/*
 * Pause popup: it translates its title once in Start, and its resume button pops the top popup.
 */
using UnityEngine;

public class PopupPause : MonoBehaviour {

    public GameObject TextField_Pause;

	// Use this for initialization
	void Start () {

		Manager<GameManager>.Get ().Localization.TranslateText(TextField_Pause.GetComponent<UITextField>(), "{ingame_paused}");

	}
	

    void OnResumeClick(Button kButton)
    {
        Manager<UIManager2>.Get().PopPopup();
    }
}
