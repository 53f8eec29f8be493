/*
 * Title page: Awake tells GameManager the UI has loaded and translates its buttons, and each click
 * handler plays a sound before acting. Play starts an Easy game directly on the very first play
 * and goes to the start page afterwards. The link buttons open an external window through the
 * hosting web page and notify GameManager.
 */
using UnityEngine;

public class PresentationPage : MonoBehaviour
{
    public Button ButtonPlay;
    public Button ButtonMoregames;

    void Awake()
    {
        GameManager pManager = Manager<GameManager>.Get();
        pManager.UiLoaded();

        pManager.Localization.TranslateText(ButtonPlay.GetTextField(), "{play}");
        pManager.Localization.TranslateText(ButtonMoregames.GetTextField(), "{moregames}");
    }

	void OnEnterPresentationPage(UIPage kPage)
	{		
		Debug.Log("[ UI ] : ---------------------------- > PresentationPage::OnEnterPresentationPage");
		
		// Samples the page animation, if there is one, so its first pose is applied on entry.
		if(animation)
		{
            animation.Sample();
		}
	}

    void OnNorronorClick(Button kButton)
    {
        // Audio playing
        GameAudioManager.Instance.PlaySound("click");

        Application.ExternalEval("window.open('http://www.gameportal.example','_blank')");

        Manager<GameManager>.Get().OnNorronorBtnClick();
    }

	void OnExitPresentationPage(UIPage kPage)
	{		
		Debug.Log("[ UI ] : ---------------------------- > PresentationPage::OnExitPresentationPage");
	}
	
    /// <summary>
    /// Same steps as OnNorronorClick, for a button that sends this message name.
    /// </summary>
    void OnNorronorButtonClick(Button kButton)
	{
        // Audio playing
        GameAudioManager.Instance.PlaySound("click");

        Application.ExternalEval("window.open('http://www.gameportal.example','_blank')");

        Manager<GameManager>.Get().OnNorronorBtnClick();
	}
	
	void OnPlayButtonClick(Button kButton)
	{		
        // Audio playing
        GameAudioManager.Instance.PlaySound("click");

		GameManager pManager = Manager<GameManager>.Get();
		
        // firstPlay is cleared and saved before the game starts, so only the first click ever
        // skips the start page.
        if (PlayerData.firstPlay)
        {
            PlayerData.firstPlay = false;
            PlayerData.Save();

            pManager.StartGame(GameManager.GameTypes.EASY);
        }
        else
        {
            Manager<UIManager2>.Get().GoToPage("StartPage");
			
			// Sent after the page switch to every component under the level root; objects without
			// OnStartPageStarted are ignored.
			LevelRoot.Instance.BroadcastMessage("OnStartPageStarted", true, SendMessageOptions.DontRequireReceiver);
        }
	}

    void OnMoreGamesButtonClick(Button kButton)
    {
        // Audio playing
        GameAudioManager.Instance.PlaySound("click");

        // Same link handling as the other buttons, but reports OnMoreGamesBtnClick.
        Application.ExternalEval("window.open('http://www.gameportal.example','_blank')");

        Manager<GameManager>.Get().OnMoreGamesBtnClick();
    }
};
