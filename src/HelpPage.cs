/*
 * Help page: Start translates its labels, and entering the page swaps which navigation bar and
 * buttons are visible, depending on the page named in OldPageName. The back button restores the
 * start-page bar and returns to that same page, so OldPageName has to hold the caller's page name
 * before the page opens.
 */
using UnityEngine;

public class HelpPage : MonoBehaviour
{
    public UITextField TextField_MoveTheMouse;
    public UITextField TextField_ClickToThrow;
    public UITextField TextField_MakeItQuick;
    public UITextField TextField_ReachTargetScore;
    public UITextField TextField_BtBack;
	
	protected float		cheatTimer = -1;

    public static string OldPageName;

    void Start()
    {
        LocalizationUtils pLoc = Manager<GameManager>.Get().Localization;

        pLoc.TranslateText(TextField_MoveTheMouse, "{help_trajectory}");
        pLoc.TranslateText(TextField_ClickToThrow, "{help_click}");
        pLoc.TranslateText(TextField_MakeItQuick, "{help_bonus}");
        pLoc.TranslateText(TextField_ReachTargetScore, "{help_reach_target}");
        pLoc.TranslateText(TextField_BtBack, "{back}");
    }

	void OnEnterHelpPage(UIPage kPage)
	{
		Debug.Log("[ UI ] : ---------------------------- > HelpPage::OnEnterHelpPage");
	
		// Samples the page animation so its first pose is applied as soon as the page opens.
		Animation pAnimation = GetComponentInChildren<Animation>();
		if(pAnimation != null)
		{
			pAnimation.Sample();
		}
	
        GameManager pManager = Manager<GameManager>.Get();
        // From StartPage the in-game bar replaces the start-page bar, with its menu button on and
        // its help button off; from PresentationPage the in-game bar is hidden and the start-page
        // bar swaps help for menu. Any other name changes no bars.
        if (OldPageName == "StartPage")
        {
            pManager.NavBarInGame.gameObject.SetActive(true);
            pManager.NavBarStartPage.gameObject.SetActive(false);
            pManager.NavBarInGame.MenuButton.gameObject.SetActive(true);
            pManager.NavBarInGame.HelpButton.gameObject.SetActive(false);
        }
        else if (OldPageName == "PresentationPage")
        {
            pManager.NavBarInGame.gameObject.SetActive(false);
            pManager.NavBarStartPage.HelpButton.gameObject.SetActive(false);
            pManager.NavBarStartPage.MenuButton.gameObject.SetActive(true);
        }
    }

	void OnBackHelpClick(Button kButton)
	{
        // Audio playing
        GameAudioManager.Instance.PlaySound("click");

        GameManager pManager = Manager<GameManager>.Get();			

        // Undoes both entry variants: start-page bar on with help and without menu, and in-game
        // bar off with its help button re-enabled for later.
        pManager.NavBarStartPage.gameObject.SetActive(true);
        pManager.NavBarInGame.HelpButton.gameObject.SetActive(true);
        pManager.NavBarInGame.gameObject.SetActive(false);
        pManager.NavBarStartPage.HelpButton.gameObject.SetActive(true);
        pManager.NavBarStartPage.MenuButton.gameObject.SetActive(false);

        // Navigation happens only after the bars are set, returning to the page recorded in
        // OldPageName.
        Manager<UIManager2>.Get().GoToPage(HelpPage.OldPageName);
	}

	void Update()
	{
	}
}
