/*
 * Handles the language popup: the clicked flag button's name is the language code to apply, and
 * then the popup is closed.
 */
using UnityEngine;

public class PopupLanguage : MonoBehaviour {

    void OnFlagSelectClick(Button kButton)
    {
        Manager<LocalizationsManager>.Get().ChangeLanguage(kButton.name);

        GameObject.FindObjectOfType<LanguageSelector>().SetupButton(kButton.name);

        Manager<UIManager2>.Get().PopPopup();
    }

    void OnCancelButtonClick(Button kButton)
    {
        Manager<UIManager2>.Get().PopPopup();
    }
}
