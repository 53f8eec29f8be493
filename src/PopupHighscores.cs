/*
 * Highscores popup. Awake translates its labels once, and OnShow rewinds the entry animation to
 * its first frame. Each mode button asks the manager component on the GameManagers object to show
 * the table for a numeric mode id and its label. Back pops the popup and sets the UI input layer
 * to 0.
 */
using UnityEngine;

public class PopupHighscores : MonoBehaviour
{
	public Button ButtonBeginnerScores;
	public Button ButtonProScores;
	public Button ButtonHellScores;
	public Button ButtonTrueHellScores;
	public Button ButtonTimeAttackScores;
	public Button ButtonBack;
	public UITextField TextFieldHighscores;
	
	void Awake()
	{
		GameManager gameMgr = Manager<GameManager>.Get ();
		
		// The labels are set only once, in Awake, from localization keys written in braces.
		gameMgr.Localization.TranslateText(ButtonBeginnerScores.GetTextField(), "{play_beginner}");
		gameMgr.Localization.TranslateText(ButtonProScores.GetTextField(), "{play_pro}");
		gameMgr.Localization.TranslateText(ButtonHellScores.GetTextField(), "{play_hell}");
		gameMgr.Localization.TranslateText(ButtonTrueHellScores.GetTextField(), "{play_truehell}");
		gameMgr.Localization.TranslateText(ButtonTimeAttackScores.GetTextField(), "{play_timeattack}");
		gameMgr.Localization.TranslateText(ButtonBack.GetTextField(), "{back}");
		
		gameMgr.Localization.TranslateText(TextFieldHighscores, "{highscore_title}");
	}
	
	void OnShow(UIPopup pPopup)
	{
		Animation pAnimation = gameObject.GetComponentInChildren<Animation>();
		if (pAnimation != null)
		{
			// Setting normalizedTime to 0 and sampling applies the clip's first frame at once, so
			// the popup appears in its starting pose.
			pAnimation["HelpPage_ENTER"].normalizedTime = 0;
			pAnimation.Sample();
		}
	}
	
	void OnBackClick(Button kButton)
	{
		GameAudioManager.Instance.PlaySound("click");

		UIManager2 uiManager = Manager <UIManager2>.Get ();
		uiManager.PopPopup ();
		uiManager.inputLayer = 0;
	}
	
	void OnBeginnerClick(Button kButton)
	{
		GameAudioManager.Instance.PlaySound("click");

		// GameManagers is looked up again on every click rather than kept in a field.
		GameObject kGameManagers = GameObject.FindGameObjectWithTag("GameManagers");
		NorronorAPIManager apiManager = kGameManagers.GetComponent<NorronorAPIManager>();
		// The mode ids run 1 to 5 across the buttons: beginner 1, pro 2, inferno 3, blazing
		// inferno 4 and time attack 5.
		apiManager.ShowHighscores( new NorronorAPIManager.HighscoreData(1, "BEGINNER") );
	}
	
	void OnProClick(Button kButton)
	{
		GameAudioManager.Instance.PlaySound("click");

		GameObject kGameManagers = GameObject.FindGameObjectWithTag("GameManagers");
		NorronorAPIManager apiManager = kGameManagers.GetComponent<NorronorAPIManager>();
		apiManager.ShowHighscores( new NorronorAPIManager.HighscoreData(2, "PRO") );
	}
	
	void OnHellClick(Button kButton)
	{
		GameAudioManager.Instance.PlaySound("click");

		GameObject kGameManagers = GameObject.FindGameObjectWithTag("GameManagers");
		NorronorAPIManager apiManager = kGameManagers.GetComponent<NorronorAPIManager>();
		apiManager.ShowHighscores( new NorronorAPIManager.HighscoreData(3, "INFERNO") );
	}
	
	void OnTrueHellClick(Button kButton)
	{
		GameAudioManager.Instance.PlaySound("click");

		GameObject kGameManagers = GameObject.FindGameObjectWithTag("GameManagers");
		NorronorAPIManager apiManager = kGameManagers.GetComponent<NorronorAPIManager>();
		apiManager.ShowHighscores( new NorronorAPIManager.HighscoreData(4, "BLAZING INFERNO") );
	}
	
	void OnTimeAttackClick(Button kButton)
	{
		GameAudioManager.Instance.PlaySound("click");

		GameObject kGameManagers = GameObject.FindGameObjectWithTag("GameManagers");
		NorronorAPIManager apiManager = kGameManagers.GetComponent<NorronorAPIManager>();
		apiManager.ShowHighscores( new NorronorAPIManager.HighscoreData(5, "TIME ATTACK") );
	}
	
	void Update(){
	
	}
}
