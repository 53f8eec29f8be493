/*
 * Runs the end-of-round results screen. On page entry it works out a total from the round score, a
 * time bonus and a per-session mode bonus, and fills in the labels. It then stores a new best
 * total for the mode, grants mode and character unlocks, and saves player data once. Unlock popups
 * wait on a stack while the reward animation is paused, and Update shows them one at a time. Once
 * the animation finishes, Update sends the total to a high-score board and shows the continue
 * button two seconds later. Pressing Space or the button returns to the start page.
 */
using DALTETEC.Core;
using System.Collections.Generic;
using UnityEngine;




public class RewardsPage : MonoBehaviour {

	public GameObject targetScoreBg;
	public GameObject tfTargetScoreLabel;
	public GameObject tfTargetScore;
	public GameObject tfGameModeLabel;

	public GameObject tfCurrentScoreLabel;
	public GameObject tfCurrentScore;
	public GameObject tfTimeSavedLabel;
	public GameObject tfTimeSaved;
	public GameObject tfTimeSavedScore;
	public GameObject tfModeBonusLabel;
	public GameObject tfShots;
	public GameObject tfShotsScore;
	public GameObject tfModeBonusScore;
	public GameObject tfNewRecordLabel;
	public GameObject tfTotalScoreLabel;
	public GameObject tfTotalScore;
	public GameObject newRecord;
	public GameObject btContinue;

	/// <summary>
	/// Holds the TotalTime at which the high score was sent, or -1 when no countdown is running.
	/// Update shows the continue button 2 seconds after this time.
	/// </summary>
	protected float cheatTimer = -1f;

	/// <summary>
	/// Holds the absolute MasterSource.TotalTime at which the next unlock popup is pushed, or -1
	/// when none is pending.
	/// </summary>
	protected float m_fUnlockTimer = -1f;

	/// <summary>
	/// Holds the unlock popups still to show, newest push first. It is created in Awake so
	/// OnEnterRewardPage can clear it on every visit.
	/// </summary>
	private Stack<PopupUnlock.UnlockType> m_kUnlockPopups;

	/// <summary>
	/// Holds the character number (1–5) unlocked this round, or -1. Only the first popup shown
	/// receives it, after which it is reset.
	/// </summary>
	private int playerUnlocked = -1;

    /// <summary>
    /// Makes SaveHighscore fire once per page visit. It is reset on entry, together with the value
    /// to submit.
    /// </summary>
    protected bool highScoreSent;
    protected int highScoreValue;

    private Animation uiAnim;

	void Awake() {
		m_kUnlockPopups = new Stack<PopupUnlock.UnlockType>();
	}

	void OnEnterRewardPage(UIPage kPage) {
		Debug.Log("[ UI ] : ---------------------------- > RewardsPage::OnEnterRewardPage");

		GameManager game = Manager<GameManager>.Get();

		game.NavBarInGame.gameObject.SetActive(false);

		uiAnim = GetComponentInChildren<Animation>();
		if(uiAnim) {
			// Starts the clip, rewinds it to time 0 and samples it, so the first frame's pose is
			// applied at once.
			uiAnim.Play("RewardAnim2");
			uiAnim["RewardAnim2"].normalizedTime = 0f;
			uiAnim.Sample();
		}

		// Refreshes every child text field before the specific fields below overwrite their text.
		UITextField[] texts = transform.GetComponentsInChildren<UITextField>();
		foreach(UITextField text in texts) {
			text.UpdateText();
		}

		int currentScore = game.Score;
		int timeSavedScore = 0;
		int shotScore = game.GetShotScore(game.GameType);
		// The bonus is the session count times the per-shot score: 12 sessions × 50 gives 600.
		int modeBonusScore = game.GetSession() * shotScore;
		int totalScore = 0;

		// TRUE_HELL has no target score, so its target row is hidden.
		bool showTarget = game.GameType != GameManager.GameTypes.TRUE_HELL;
		targetScoreBg.SetActive(showTarget);
		tfTargetScoreLabel.SetActive(showTarget);
		tfTargetScore.SetActive(showTarget);

		if(showTarget) {
			//Target Score
			game.Localization.TranslateText(tfTargetScoreLabel.GetComponent<UITextField>(), "{reward_hud_target_score}");
			// If GameType matches none of these four branches, the target text keeps its previous
			// value.
			if(game.GameType == GameManager.GameTypes.EASY)
				tfTargetScore.GetComponent<UITextField>().text = PlayerData.EASY_TARGETSCORE.ToString();
			else if(game.GameType == GameManager.GameTypes.PRO)
				tfTargetScore.GetComponent<UITextField>().text = PlayerData.PRO_TARGETSCORE.ToString();
			else if(game.GameType == GameManager.GameTypes.HELL)
				tfTargetScore.GetComponent<UITextField>().text = PlayerData.HELL_TARGETSCORE.ToString();
			else if(game.GameType == GameManager.GameTypes.TIME_ATTACK)
				tfTargetScore.GetComponent<UITextField>().text = PlayerData.TIMEATTACK_TARGETSCORE.ToString();
		}

		tfGameModeLabel.GetComponent<UITextField>().text = game.GetGameTypeLabel();

		//Current Score
		game.Localization.TranslateText(tfCurrentScoreLabel.GetComponent<UITextField>(), "{reward_current_score}");
		tfCurrentScore.GetComponent<UITextField>().text = currentScore.ToString();

		//Time Saved
		bool showTimesaved = game.GameType != GameManager.GameTypes.TRUE_HELL && game.GameType != GameManager.GameTypes.TIME_ATTACK;

		float timeSaved = game.GameplayTime;

		if(showTimesaved) {
			tfTimeSavedLabel.SetActive(true);
			tfTimeSaved.SetActive(true);
			tfTimeSavedScore.SetActive(true);

			Debug.Log("timeSaved " + timeSaved);
			// Each unit of GameplayTime is worth 200 points, floored: 3.7 gives 740. In TRUE_HELL
			// and TIME_ATTACK this bonus stays 0.
			timeSavedScore = Mathf.FloorToInt(timeSaved * 200f);
			game.Localization.TranslateText(tfTimeSavedLabel.GetComponent<UITextField>(), "{reward_timesaved}");
			tfTimeSaved.GetComponent<UITextField>().text = StringUtils.MillisecondsToTime(timeSaved, false);
			tfTimeSavedScore.GetComponent<UITextField>().text = timeSavedScore.ToString();
		} else {
			tfTimeSavedLabel.SetActive(false);
			tfTimeSaved.SetActive(false);
			tfTimeSavedScore.SetActive(false);
		}

		//Mode Bonus
		game.Localization.TranslateText(tfModeBonusLabel.GetComponent<UITextField>(), "{reward_mode_bonus}");
		tfShots.GetComponent<UITextField>().text = game.GetSession().ToString();
		tfShotsScore.GetComponent<UITextField>().text = shotScore.ToString();
		tfModeBonusScore.GetComponent<UITextField>().text = modeBonusScore.ToString();

		//Total Score
		totalScore = currentScore + timeSavedScore + modeBonusScore;

		// The total is the sum of the three parts above: 5000 + 740 + 600 = 6340.
		game.Localization.TranslateText(tfTotalScoreLabel.GetComponent<UITextField>(), "{reward_total_score}");
		tfTotalScore.GetComponent<UITextField>().text = totalScore.ToString();

		//New Record//
		bool isNewTotalScoreRecord = false;

		// The stored best for the mode is replaced only when the total is strictly higher, so a
		// tie is not a record. It is persisted by PlayerData.Save further down.
		switch(game.GameType) {
			case GameManager.GameTypes.EASY:
				if(PlayerData.GetEasyTotalScore() < totalScore) {
					isNewTotalScoreRecord = true;
					PlayerData.SetEasyTotalScore(totalScore);
				}
				break;
			case GameManager.GameTypes.PRO:
				if(PlayerData.GetProTotalScore() < totalScore) {
					isNewTotalScoreRecord = true;
					PlayerData.SetProTotalScore(totalScore);
				}
				break;
			case GameManager.GameTypes.TIME_ATTACK:
				if(PlayerData.GetTimeAttackTotalScore() < totalScore) {
					isNewTotalScoreRecord = true;
					PlayerData.SetTimeAttackTotalScore(totalScore);
				}
				break;
			case GameManager.GameTypes.HELL:
				if(PlayerData.GetHellTotalScore() < totalScore) {
					isNewTotalScoreRecord = true;
					PlayerData.SetHellTotalScore(totalScore);
				}
				break;
			case GameManager.GameTypes.TRUE_HELL:
				if(PlayerData.GetTrueHellTotalScore() < totalScore) {
					isNewTotalScoreRecord = true;
					PlayerData.SetTrueHellTotalScore(totalScore);
				}
				break;
		}

		newRecord.SetActive(isNewTotalScoreRecord);
		tfNewRecordLabel.SetActive(isNewTotalScoreRecord);
		// The label is translated even when it is hidden.
		game.Localization.TranslateText(tfNewRecordLabel.GetComponent<UITextField>(), "{reward_new_record}");


		// Each mode unlock needs a Finished round, the mode still locked, and the raw currentScore
		// (not the total) reaching the played mode's target. The chain runs
		// EASY→PRO→HELL→TIME_ATTACK→TRUE_HELL. Each flag needs a different GameType, so at most
		// one of them is true.
		bool proUnlock = (game.GameType == GameManager.GameTypes.EASY) &&
		(game.GameOverType == GameManager.GameOverTypes.Finished) &&
		(!PlayerData.ProUnlocked()) && (currentScore >= PlayerData.EASY_TARGETSCORE);

		bool hellUnlock = (game.GameType == GameManager.GameTypes.PRO) &&
		(game.GameOverType == GameManager.GameOverTypes.Finished) &&
		(!PlayerData.HellUnlocked()) && (currentScore >= PlayerData.PRO_TARGETSCORE);

		bool timeAttackUnlock = (game.GameType == GameManager.GameTypes.HELL) &&
		(game.GameOverType == GameManager.GameOverTypes.Finished) &&
		(!PlayerData.TimeAttackUnlocked()) && (currentScore >= PlayerData.HELL_TARGETSCORE);

		bool trueHellUnlock = (game.GameType == GameManager.GameTypes.TIME_ATTACK) &&
		(game.GameOverType == GameManager.GameOverTypes.Finished) &&
		(!PlayerData.TrueHellUnlocked()) && (currentScore >= PlayerData.TIMEATTACK_TARGETSCORE);

		// At most one character is unlocked per round. Characters 1–3 only need a Finished round.
		// Characters 4 and 5 also need the session count to be strictly above their threshold.
		playerUnlocked = -1;
		if (game.GameOverType == GameManager.GameOverTypes.Finished) {

			if (game.GameType == GameManager.GameTypes.EASY && !PlayerData.PlayerUnlocked(1)) {
				playerUnlocked = 1;

			} else if (game.GameType == GameManager.GameTypes.PRO && !PlayerData.PlayerUnlocked(2)) {
				playerUnlocked = 2;

			} else if (game.GameType == GameManager.GameTypes.HELL && !PlayerData.PlayerUnlocked(3)) {
				playerUnlocked = 3;

			} else if (game.GameType == GameManager.GameTypes.TIME_ATTACK && !PlayerData.PlayerUnlocked(4) && game.GetSession() > PlayerData.PLAYER4_TARGETSHOTS) {
				playerUnlocked = 4;

			} else if (game.GameType == GameManager.GameTypes.TRUE_HELL && !PlayerData.PlayerUnlocked(5) && game.GetSession() > PlayerData.PLAYER5_TARGETSHOTS) {
				playerUnlocked = 5;

			}
		}


		if (playerUnlocked > 0) {
			PlayerData.UnlockPlayer(playerUnlocked);
			Debug.Log("NEW PLAYER UNLOCKED!!! " + playerUnlocked);
		}

		// Discards anything left over from a previous visit.
		m_kUnlockPopups.Clear();

		// The stack is last-in first-out, so a popup pushed later is shown earlier.
		if(proUnlock) {
			m_kUnlockPopups.Push(PopupUnlock.UnlockType.PRO_UNLOCKED);
			PlayerData.UnlockPro();
		}

		if(timeAttackUnlock) {
			m_kUnlockPopups.Push(PopupUnlock.UnlockType.TIMEATTACK_UNLOCKED);
			PlayerData.UnlockTimeAttack();
		}

		if(hellUnlock) {
			m_kUnlockPopups.Push(PopupUnlock.UnlockType.HELL_UNLOCKED);
			PlayerData.UnlockHell();
		}

		if(trueHellUnlock) {
			m_kUnlockPopups.Push(PopupUnlock.UnlockType.TRUEHELL_UNLOCKED);
			PlayerData.UnlockTrueHell();
		}

		// The character popup is queued only when no mode popup exists. Otherwise the character
		// number is passed to the mode popup through SetPlayerUnlocked.
		if(m_kUnlockPopups.Count <= 0 && playerUnlocked > 0) {
			m_kUnlockPopups.Push(PopupUnlock.UnlockType.CHAR_UNLOCKED);
		}
		// Records and unlocks from above are written in this single save.
		PlayerData.Save();

		cheatTimer = -1f;
		m_fUnlockTimer = -1f;

		if(m_kUnlockPopups.Count > 0) {
			// Pauses the animation while popups are pending, and Update restores speed 1
			// afterwards. Because the high score is sent only when the clip ends, it also waits
			// for the popups.
			uiAnim["RewardAnim2"].speed = 0f;
		}
		// 1f is an absolute TotalTime, so if the clock has already passed 1 the first popup
		// appears on the next Update.
		m_fUnlockTimer = m_kUnlockPopups.Count > 0 ? 1f : -1f;

		game.Localization.TranslateText(btContinue.GetComponentInChildren<UITextField>(), "{continue}");
		// The button stays hidden until Update's two-second countdown completes.
		btContinue.SetActive(false);

        highScoreSent = false;
        highScoreValue = totalScore;
	}

	void OnExitRewardPage(UIPage kPage) {
		Debug.Log("[ UI ] : ---------------------------- > RewardsPage::OnExitRewardPage");
	}

	void OnContinueButtonClick(Button kButton) {
		GameAudioManager.Instance.PlaySound("click");
		

		// Turns the in-game navigation items back on before returning to the start page.
		Manager<GameManager>.Get().NavBarInGame.HighscoresButton.gameObject.SetActive(true);
		Manager<GameManager>.Get().NavBarInGame.HelpButton.State = Button.StateType.Normal;
		Manager<GameManager>.Get().ReturnToStartPage();
    }

	void Update() {
        // This runs once, when the reward clip reaches its end. For a GameType not listed below,
        // playerType stays 0 and the string stays empty.
        if(!highScoreSent && uiAnim["RewardAnim2"].normalizedTime >= 1f) {
            uint playerType = 0;
            string playerTypeString = string.Empty;

            GameManager g = Manager<GameManager>.Get();
            switch(g.GameType) {
                case GameManager.GameTypes.EASY:    playerType = 1; playerTypeString = "BEGINNER"; break;
                case GameManager.GameTypes.PRO:     playerType = 2; playerTypeString = "PRO"; break;
                case GameManager.GameTypes.HELL:    playerType = 3; playerTypeString = "INFERNO"; break;
                case GameManager.GameTypes.TIME_ATTACK:   playerType = 5; playerTypeString = "TIME ATTACK"; break;
                case GameManager.GameTypes.TRUE_HELL:   playerType = 4; playerTypeString = "BLAZING INFERNO"; break;
            }

            // playerType is the high-score board, numbered as PopupHighscores shows them.
            GameObject.FindGameObjectWithTag("GameManagers").GetComponent<NorronorAPIManager>().SaveHighscore(highScoreValue, playerType, playerTypeString);

            // Starts the two-second countdown that reveals the continue button.
            cheatTimer = TimeManager.Instance.MasterSource.TotalTime;
            highScoreSent = true;
        }
		UIManager2 manager = Manager<UIManager2>.Get();

		// 4 seconds another popup
		if(m_fUnlockTimer > 0f && TimeManager.Instance.MasterSource.TotalTime > m_fUnlockTimer) {
			manager.PushPopup("PopupUnlocked");
			// GameObject.Find only returns active objects, so this lookup relies on the popup
			// being active after PushPopup.
			PopupUnlock popup = GameObject.Find("PopupUnlocked").GetComponent<PopupUnlock>();
			popup.SetUnlockType(m_kUnlockPopups.Pop());
			popup.SetPlayerUnlocked(playerUnlocked);

			// Only the first popup shown carries the character unlock.
			playerUnlocked = -1;

			// The next popup comes 4 seconds after this one. After the last pop the timer becomes
			// -1.
			m_fUnlockTimer = m_kUnlockPopups.Count > 0 ? TimeManager.Instance.MasterSource.TotalTime + 4f : -1f;
		}

		// The animation resumes only when nothing is queued and the unlock popup has left the
		// stack.
		if(uiAnim["RewardAnim2"].speed < 1f && m_fUnlockTimer < 0f && !manager.IsPopupInStack("PopupUnlocked")) {
			uiAnim["RewardAnim2"].speed = 1f;
		}

		// 2 seconds then continue
		if(cheatTimer > 0f && TimeManager.Instance.MasterSource.TotalTime - cheatTimer >= 2f) {
			cheatTimer = -1f;
			ShowContinueButtons();
		}

		// Space acts like the button only while it is visible and no unlock popup is pending or
		// open.
		if(Input.GetKeyDown(KeyCode.Space) && btContinue.activeSelf && m_fUnlockTimer < 0f && !manager.IsPopupInStack("PopupUnlocked")) {
			OnContinueButtonClick(btContinue.GetComponent<Button>());
		}
	}

	void ShowContinueButtons() {
		btContinue.SetActive(true);
	}

	void UnlockInput() {
	}

	void LockInput() {
	}
}
