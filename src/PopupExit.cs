/*
 * Exit-confirmation popup that shows its translated quit text. Confirm re-enables the in-game
 * bar's highscores button, clears the popups and returns to the start page. Cancel pops only the
 * top popup.
 */
using UnityEngine;

public class PopupExit : MonoBehaviour
{
    public GameObject TextField_Quit;

	void OnShow(UIPopup pPopup)
	{	
		Manager<GameManager>.Get().Localization.TranslateText(TextField_Quit.GetComponent<UITextField>(), "{ingame_quit}");
	}

    void OnConfirmButtonClick(Button kButton)
    {
		Debug.Log("*** OnConfirmButtonClick ***");
        Manager<GameManager>.Get().NavBarInGame.HighscoresButton.gameObject.SetActive(true);

        Manager<UIManager2>.Get().ClearPopups();
        Manager<GameManager>.Get().ReturnToStartPage();
        Manager<UIManager2>.Get().PopPopup();
    }

    void OnCancelButtonClick(Button kButton)
    {
        Manager<UIManager2>.Get().PopPopup();
    }
}
