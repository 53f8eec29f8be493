/*
 * Drives a navigation bar's buttons. Two instances are told apart by GameObject name: one
 * registers with the game manager as the start-page bar and the other as the in-game bar. Most
 * click handlers play a click sound, then push, raise or pop popups through UIManager2, with
 * guards that keep a popup from being pushed twice. OnPause and OnResume swap the pause and play
 * buttons. The two sound buttons mirror GameAudioManager.AudioEnabled on Start, on OnEnable and
 * after each toggle.
 */
using UnityEngine;

public class NavBar : MonoBehaviour
{
	public Button PlayButton;
	public Button PauseButton;
	public Button MenuButton;
	public Button ExitButton;
	public Button HighscoresButton;
	public Button HelpButton;
	public Button SoundOffButton;
	public Button SoundOnButton;
	
	void Start()
	{	
		GameManager gameMgr = Manager<GameManager>.Get ();

		SoundOffButton.gameObject.SetActive(false);
	
		// The in-game bar deactivates itself right after registering, so it starts hidden.
		if(name == "NavBarStartPage")
		{
			gameMgr.NavBarStartPage = this;
			MenuButton.gameObject.SetActive(false);
		}
		else if(name == "NavBarInGame")
		{   
			gameMgr.NavBarInGame = this;

			PlayButton.gameObject.SetActive(false);
			
			gameObject.SetActive(false);
		}
		
		// One of the two sound buttons is visible: SoundOn when audio is enabled, SoundOff when it
		// is not.
		SoundOffButton.gameObject.SetActive(!GameAudioManager.Instance.AudioEnabled);
		SoundOnButton.gameObject.SetActive(GameAudioManager.Instance.AudioEnabled);
	}

	void OnNorronorClick(Button kButton)
	{

		// Does nothing while the HUD or the blank page is active.
		if(Manager <UIManager2>.Get().ActivePageName == "GameHUD" || Manager <UIManager2>.Get().ActivePageName == "BlankPage"){
			return;
		}

        GameAudioManager.Instance.PlaySound("click");
    
        Application.ExternalEval("window.open('http://www.games-portal.example','_blank')");
        
        Manager<GameManager>.Get().OnNorronorBtnClick();
	}

	void OnEnable(){

		SoundOffButton.gameObject.SetActive(!GameAudioManager.Instance.AudioEnabled);
		SoundOnButton.gameObject.SetActive(GameAudioManager.Instance.AudioEnabled);

	}
	
	void OnHelpClick(Button kButton)
    {
		UIManager2 uiManager = Manager <UIManager2>.Get ();
		// If highscores is anywhere in the stack, the top popup is popped before help opens.
		if(uiManager.IsPopupInStack("PopupHighscores"))
			uiManager.PopPopup();

		GameAudioManager.Instance.PlaySound ("click");

		if(uiManager.ActivePageName.Equals("HelpPage"))
			return;
		
		// Records the page being left in HelpPage.OldPageName before anything changes.
		HelpPage.OldPageName = uiManager.ActivePageName;
		
		// From the presentation or start page, help opens as a full page; elsewhere it is the
		// tutorial popup, raised if already stacked and pushed otherwise.
		if(uiManager.ActivePageName.Equals("PresentationPage") || uiManager.ActivePageName.Equals("StartPage"))
			uiManager.GoToPage("HelpPage");
		else
		{
			if(!uiManager.BringPopupToFront("PopupTutorial"))
				uiManager.PushPopup("PopupTutorial");
		}
	}

	void OnSoundOffClick(Button kButton)
	{
		GameAudioManager.Instance.PlaySound("click");

		SoundOffButton.gameObject.SetActive(false);
		SoundOnButton.gameObject.SetActive(true);
		GameAudioManager.Instance.ToggleAudio();
	}

	void OnSoundOnClick(Button kButton)
	{
		GameAudioManager.Instance.PlaySound("click");

		SoundOnButton.gameObject.SetActive(false);
		SoundOffButton.gameObject.SetActive(true);
		GameAudioManager.Instance.ToggleAudio();
	}

	void OnPauseClick(Button kButton)
	{

		UIManager2 uiManager = Manager <UIManager2>.Get ();
		// The early return also skips the click sound, so a repeated click is silent.
		if(uiManager.IsPopupInStack("PopupPause"))
			return;

		GameAudioManager.Instance.PlaySound("click");
		
		if(!uiManager.BringPopupToFront("PopupPause"))
			uiManager.PushPopup("PopupPause");
	}

	void OnPlayClick(Button kButton)
	{
		GameAudioManager.Instance.PlaySound("click");

		UIManager2 uiManager = Manager <UIManager2>.Get ();
		// Resuming clears every popup but pushes the small tutorial back if it was open.
		bool tutorialSmall = uiManager.IsPopupInStack("PopupTutorialSmall");
		uiManager.ClearPopups();
		if (tutorialSmall) {
            uiManager.PushPopup("PopupTutorialSmall");
        }
	}

	/// <summary>
	/// Leaves Menu as the only one of these four buttons shown.
	/// </summary>
	public void ShowMenuButton()
	{
		PauseButton.gameObject.SetActive(false);
		PlayButton.gameObject.SetActive(false);
		ExitButton.gameObject.SetActive(false);
		MenuButton.gameObject.SetActive(true);
	}
	
	public void HideMenuButton()
	{
		PauseButton.gameObject.SetActive(true);
		ExitButton.gameObject.SetActive(true);
		// Highscores is also hidden here, and PopupExit turns it back on.
		HighscoresButton.gameObject.SetActive(false);
		MenuButton.gameObject.SetActive(false);
	}
	
	void OnExitClick(Button kButton)
	{
		UIManager2 uiManager = Manager <UIManager2>.Get ();
		if(uiManager.IsPopupInStack("PopupExit"))
			return;
		
        GameAudioManager.Instance.PlaySound("click");

        if(! uiManager.BringPopupToFront("PopupExit"))
            uiManager.PushPopup("PopupExit");
        

    }
	
	void OnHighScoreClick(Button kButton)
	{
		UIManager2 uiManager = Manager <UIManager2>.Get ();
		if(uiManager.IsPopupInStack("PopupHighscores"))
			return;
		
		GameAudioManager.Instance.PlaySound ("click");
		uiManager.PushPopup("PopupHighscores");
	}

	void OnShowOrRemovePopup(UIPopup popup)
	{
		// On the reward page, any popup being shown or removed switches the bar to menu-only.
		if(Manager <UIManager2>.Get().ActivePageName == "RewardPage")
		{
			ShowMenuButton();
		}
	}

	void OnPause()
	{
		// On the start and help pages, the pause and play buttons are left unchanged.
		if(Manager <UIManager2>.Get().ActivePageName == "StartPage" || Manager <UIManager2>.Get().ActivePageName == "HelpPage")
			return;

		// Both buttons must be assigned before either is toggled.
		if(PauseButton != null && PlayButton != null)
			PauseButton.gameObject.SetActive(false);		
		
		if(PauseButton != null && PlayButton != null)
			PlayButton.gameObject.SetActive(true);
	}
	
	void OnResume()
	{
		if(Manager <UIManager2>.Get().ActivePageName == "StartPage" || Manager <UIManager2>.Get().ActivePageName == "HelpPage")
			return;

		if(PauseButton != null && PlayButton != null)
			PauseButton.gameObject.SetActive(true);	
		
		if(PauseButton != null && PlayButton != null)
			PlayButton.gameObject.SetActive(false);
	}
}
