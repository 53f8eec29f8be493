/*
 * Loading page that shows translated help text while loading, hides the in-game navigation bar for
 * as long as it is open, and shows that bar again on exit.
 */
using UnityEngine;

public class LoadingPage : MonoBehaviour
{
    public UITextField TextField_MoveTheMouse;
    public UITextField TextField_ClickToThrow;
    public UITextField TextField_MakeItQuick;
    public UITextField TextField_ReachTargetScore;
    public UITextField TextField_Loading;
    public UITextField LoadingTextNum;

    void Awake()
    {
        LocalizationUtils pLoc = Manager<GameManager>.Get().Localization;

        pLoc.TranslateText(TextField_MoveTheMouse, "{help_trajectory}");
        pLoc.TranslateText(TextField_ClickToThrow, "{help_click}");
        pLoc.TranslateText(TextField_MakeItQuick, "{help_bonus}");
        pLoc.TranslateText(TextField_ReachTargetScore, "{help_reach_target}");

        pLoc.TranslateText(TextField_Loading.GetComponent<UITextField>(), "{loading}");
    }

	void OnEnterLoadingPage(UIPage kPage)
	{		
        // Paired with OnExitLoadingPage, which turns the bar back on.
        Manager<GameManager>.Get().NavBarInGame.gameObject.SetActive(false);
		Debug.Log("[ UI ] : ---------------------------- > LoadingPage::OnEnterLoadingPage");
	}
	
	void OnExitLoadingPage(UIPage kPage)
	{		
        Manager<GameManager>.Get().NavBarInGame.gameObject.SetActive(true);
		Debug.Log("[ UI ] : ---------------------------- > LoadingPage::OnExitLoadingPage");
	}

    /// <summary>
    /// Plays the click sound, then asks the hosting web page through Application.ExternalEval to
    /// open a fixed address in a new window.
    /// </summary>
    void OnNorronorClick(Button kButton)
    {
        // Audio playing
        GameAudioManager.Instance.PlaySound("click");

        Application.ExternalEval("window.open('http://www.gameportal.example','_blank')");
    }
};
