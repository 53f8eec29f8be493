/*
 * Drives the start menu: it shows each game mode's button or its lock overlay from the unlock
 * counters in PlayerData, translates their labels, starts a game of the chosen type on click, and
 * cycles through a ring of six selectable characters. OnEnterStartPage sets up the navigation
 * bars, rewinds the enter animation and then calls SetupButtons, while OnExitStartPage broadcasts
 * OnStartPageEnded from the level root. The arrow handlers wrap the selection index and call
 * UpdatePlayerSelection, which saves the choice and disables every mode button while a locked
 * character is shown. The two collider methods switch the 2D colliders of the active child buttons
 * off, and back on for buttons not in the Disabled state.
 */
using UnityEngine;

public class StartPage : MonoBehaviour
{
	public Button ButtonBeginner;
	public Button ButtonPro;
	public Button ButtonHell;
	public Button ButtonTimeAttack;
	public Button ButtonTrueHell;
	public Button ButtonArrowLeft;
	public Button ButtonArrowRight;
	
	public GameObject LockPro;
	public GameObject LockHell;
	public GameObject LockTimeAttack;
	public GameObject LockTrueHell;
	
	public UITextField TfUnlockText;
	public UITextField TfPlayerName;
	public UITextField TfChoosePlayer;
	Vector3 m_kToolTipOffset;
	
	// Player Selection
	GameObject m_pPlayer;
	GameObject m_kPlayerLock;
	/// <summary>
	/// Index into PlayerData.playersUnlocked, seeded in Awake from the saved PlayerData.playerId
	/// and kept within 0 to TOT_PLAYERS - 1 by the arrow handlers.
	/// </summary>
	int m_iPlayerSelectionIndex;
	int TOT_PLAYERS = 6;
	
	
	void Awake()
	{
		// The selection object is found by tag and the lock by name, so both must already be in
		// the scene when Awake runs.
		m_pPlayer = GameObject.FindGameObjectWithTag("player_selection");
		m_kPlayerLock = GameObject.Find("Lock_Player");
		m_iPlayerSelectionIndex = PlayerData.playerId;
	}
	
	void SetupButtons()
	{
		// A counter of zero or less shows the lock and hides the button, and a positive counter
		// does the reverse, so exactly one object of each pair is active.
		LockPro.gameObject.SetActive(PlayerData.proUnlocked <= 0);
		LockHell.gameObject.SetActive(PlayerData.hellUnlocked <= 0);
		LockTimeAttack.gameObject.SetActive(PlayerData.timeAttackUnlocked <= 0);
		LockTrueHell.gameObject.SetActive(PlayerData.trueHellUnlocked <= 0);
		
		ButtonPro.gameObject.SetActive(PlayerData.proUnlocked > 0);
		ButtonHell.gameObject.SetActive(PlayerData.hellUnlocked > 0);
		ButtonTimeAttack.gameObject.SetActive(PlayerData.timeAttackUnlocked > 0);
		ButtonTrueHell.gameObject.SetActive(PlayerData.trueHellUnlocked > 0);
		
		GameManager gameManager = Manager<GameManager>.Get();
		gameManager.Localization.TranslateText(ButtonBeginner.GetTextField(),"{play_beginner}");
		gameManager.Localization.TranslateText(ButtonPro.GetTextField(), "{play_pro}");
		gameManager.Localization.TranslateText(ButtonTimeAttack.GetTextField(),"{play_timeattack}");
		gameManager.Localization.TranslateText(ButtonHell.GetTextField(), "{play_hell}");
		gameManager.Localization.TranslateText(ButtonTrueHell.GetTextField(), "{play_truehell}");
		
		gameManager.Localization.TranslateText(LockPro.GetComponentInChildren<UITextField>(),"{unlock_pro}");
		gameManager.Localization.TranslateText(LockTimeAttack.GetComponentInChildren<UITextField>(), "{unlock_timeattack}");
		gameManager.Localization.TranslateText(LockHell.GetComponentInChildren<UITextField>(), "{unlock_hell}");
		gameManager.Localization.TranslateText(LockTrueHell.GetComponentInChildren<UITextField>(), "{unlock_truehell}");
		
		gameManager.Localization.TranslateText(TfChoosePlayer.GetComponentInChildren<UITextField>(), "{choose_player}");
	}
	
	void OnEnterStartPage(UIPage kPage)
	{
		Debug.Log("[ UI ] : ---------------------------- > StartPage::OnEnterStartPage");
		GameManager gameManager = Manager<GameManager>.Get();
		
		// The in-game bar is activated and ShowMenuButton is called before the menu button itself
		// is hidden, so this page ends up with that bar but without its menu button.
		gameManager.NavBarInGame.gameObject.SetActive(true);
		gameManager.NavBarInGame.ShowMenuButton();
		
		gameManager.NavBarInGame.MenuButton.gameObject.SetActive(false);
		gameManager.NavBarStartPage.gameObject.SetActive(false);
		
		if(animation)
		{
			// Setting the enter clip to time zero and sampling applies its first pose at once,
			// before SetupButtons runs.
			animation["StartPageAnimation_ENTER"].normalizedTime = 0;
			animation.Sample();
		}
		SetupButtons();
	}
	
	void Update()
	{
	
	}
	
	void OnExitStartPage(UIPage kPage)
	{
		Debug.Log("[ UI ] : ---------------------------- > StartPage::OnExitStartPage");
		// DontRequireReceiver lets the broadcast pass without an error when no object handles
		// OnStartPageEnded.
		LevelRoot.Instance.BroadcastMessage("OnStartPageEnded",SendMessageOptions.DontRequireReceiver);
	}
	
	void OnNorronorButtonClick(Button kButton)
	{
		GameAudioManager.Instance.PlaySound("click");
		Application.ExternalEval("window.open('http://www.publisher.example','_blank')");
	}
	
	void OnBeginnerClick(Button kButton)
	{
		GameAudioManager.Instance.PlaySound("click");
		Manager<GameManager>.Get().StartGame(GameManager.GameTypes.EASY);
	}
	
	void OnProClick(Button kButton)
	{
		GameAudioManager.Instance.PlaySound("click");
		Manager<GameManager>.Get().StartGame(GameManager.GameTypes.PRO);
	}
	
	void OnTimeAttackClick(Button kButton)
	{
		GameAudioManager.Instance.PlaySound("click");
		Manager<GameManager>.Get().StartGame(GameManager.GameTypes.TIME_ATTACK);
	}
	
	void OnHellClick(Button kButton)
	{
		GameAudioManager.Instance.PlaySound("click");
		Manager<GameManager>.Get().StartGame(GameManager.GameTypes.HELL);
	}
	
	void OnTrueHellClick(Button kButton)
	{
		GameAudioManager.Instance.PlaySound("click");
		Manager<GameManager>.Get().StartGame(GameManager.GameTypes.TRUE_HELL);
	}
	
	void OnMoreGamesClick(Button kButton)
	{
		GameAudioManager.Instance.PlaySound("click");
		Application.ExternalEval("window.open('http://www.publisher.example','_blank')");
	}
	
	void OnArrowLeftClick(Button kButton)
	{
		GameAudioManager.Instance.PlaySound("offgame_swish");
		
		
		// The decrement happens before the test, so from 0 the index becomes -1 and wraps to 5.
		if(--m_iPlayerSelectionIndex < 0)
			m_iPlayerSelectionIndex = TOT_PLAYERS - 1;
			
		UpdatePlayerSelection();
	}
	
	void OnArrowRightClick(Button kButton)
	{
		GameAudioManager.Instance.PlaySound("offgame_swish");
		
		
		// The increment happens before the test, so from 5 the index becomes 6 and wraps to 0.
		if(++m_iPlayerSelectionIndex == TOT_PLAYERS)
			m_iPlayerSelectionIndex = 0;
			
		UpdatePlayerSelection();
	}
	
	public void UpdatePlayerSelection()
	{
		// The choice is written back first, so it is kept even when the method returns early for
		// lack of a PlayerGfxConfiguration.
		PlayerData.playerId = m_iPlayerSelectionIndex;
		
		// A character counts as unlocked when its counter is positive.
		bool isUnlocked =  PlayerData.playersUnlocked[m_iPlayerSelectionIndex] > 0;
		
		m_kPlayerLock.SetActive(!isUnlocked);
			
		PlayerGfxConfiguration pGfx = m_pPlayer.GetComponent<PlayerGfxConfiguration>();
		Debug.Log("********************** pGfx " + pGfx);
		
		if(pGfx == null)
		{
			return;
		}
		pGfx.ConfigurePlayerGfx(m_iPlayerSelectionIndex);
		m_pPlayer.GetComponent<FaceGfxConfiguration>().SetHappyFace();
		
		pGfx.SetLockedTexture(!isUnlocked);
		
		TfPlayerName.text = pGfx.GetPlayerName(m_iPlayerSelectionIndex);
		
		LocalizationsManager translator = Manager<LocalizationsManager>.Get();
		// The key is built from the index, so index 3 gives "{unlock_character_look_3}".
		TfUnlockText.text = translator.GetString("{unlock_character_look_"+m_iPlayerSelectionIndex+"}");
		
		// A locked character sets all five mode buttons to Disabled, and an unlocked one sets them
		// all back to Up.
		ButtonBeginner.State =  isUnlocked ?  Button.StateType.Up : Button.StateType.Disabled;
		ButtonPro.State = isUnlocked ?  Button.StateType.Up : Button.StateType.Disabled;
		ButtonHell.State = isUnlocked ?  Button.StateType.Up : Button.StateType.Disabled;;
		ButtonTrueHell.State = isUnlocked ?  Button.StateType.Up : Button.StateType.Disabled;;
		ButtonTimeAttack.State = isUnlocked ?  Button.StateType.Up : Button.StateType.Disabled;
	}
	
	public void EnableButtonsColliders()
	{
		Button[] buttons = GetComponentsInChildren<Button>();
		
		foreach(Button button in buttons)
		{
			// Inactive buttons are skipped, and a button in the Disabled state has its collider
			// left off.
			if(button.gameObject.activeSelf)
				button.gameObject.collider2D.enabled = (button.State != Button.StateType.Disabled);
		}
	}
	
	public void DisableButtonsColliders()
	{
		Button[] buttons = GetComponentsInChildren<Button>();
		
		foreach(Button button in buttons)
		{
			if(button.gameObject.activeSelf)
				button.gameObject.collider2D.enabled = false;
		}
	}
}
