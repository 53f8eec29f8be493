/*
 * Drives the in-game heads-up display: score and target score, time, session and combo readouts, a
 * timed quick-shot bonus with a shrinking bar, a combo flyer and cinematic film bars. Awake
 * registers the component with GameManager and captures the bar width and the default time colour.
 * Initialize arms the bonus for a stage, and each Update shrinks the bar until the deadline hides
 * the bonus. OnEnter resets every readout when the page opens, and the public Update* methods
 * rewrite single readouts. The static bonus fields let other code read the bonus state.
 */
using UnityEngine;
using DALTETEC.Core;

public class GameHUD : MonoBehaviour
{
    public GameObject sessionTimeBg;
    public GameObject comboBg;
    public GameObject ComboFlyer;
	
	public GameObject filmBars;

    public GameObject tfTargetScore;
    public GameObject tfScoreLabel;
    public GameObject tfScore;

    public GameObject tfTimeLabel;
    public GameObject tfTime;

    public GameObject tfSessionLabel;
    public GameObject tfSession;

    public GameObject tfComboLabel;
    public GameObject tfCombo;

    public GameObject bonus;
    public GameObject bonusBar;
    public GameObject bonusTrail;
    public GameObject bonusTime;
    public GameObject bonusCurrency;
    public GameObject bonusText;
    /// <summary>
    /// Full horizontal scale of the bonus bar, captured in Awake before UpdateBonus starts
    /// rescaling it; UpdateBonus treats it as the width for ten seconds left.
    /// </summary>
    private float bonusBarWidth;
    public UITextField tfQuickShotBonusLabel;

    public GameObject HudScoreCombo;
    public GameObject HudSessionTime;

    private float prevPowerArrowInitialPosX;

    /// <summary>
    /// Last colour state applied to the time readout, so UpdateTime recolours only when the
    /// requested state changes.
    /// </summary>
    private bool timeIsRed;
    private int balls = GameManager.MAX_BALLS;
    /// <summary>
    /// Time a failed ball was recorded, or -1 when none is pending; Update waits one second past
    /// it, then calls UpdateBalls and resets it to -1.
    /// </summary>
    private float ballFailedCrossTime = -1;

    private GameManager.BonusTypes currentBonusType;

    /// <summary>
    /// Mirrors whether the bonus group is active; set by Initialize and refreshed every frame by
    /// UpdateBonus.
    /// </summary>
    public static bool IsBonusActive;
    /// <summary>
    /// Master-clock time at which the bonus expires, set in Initialize.
    /// </summary>
    private float bonusDeadline;
	
	/// <summary>
	/// One-shot flag: when set, the next Initialize hides the bonus and clears the flag.
	/// </summary>
	public static bool HasMissedShot = false;

    void Awake()
    {
        // Registers this HUD with GameManager so that manager can reach it.
        Manager<GameManager>.Get().gameHUD = this;

        bonusBarWidth = bonusBar.transform.localScale.x;

        // Captured here, before any red state is applied, so UpdateTime can restore the default
        // colour.
        oldTimeColor = tfTime.GetComponent<UITextField>().color;
    }

    public static GameManager.BonusTypes ActiveBonusType;

    public void Initialize(StageInfo kStageInfo)
    {
        Debug.Log("GameHUD::Initialize");

        // Bonus type and timeout come from the stage info; the type is also published in the
        // static ActiveBonusType.
        GameManager.BonusTypes bonusType = StageInfo.GetValue<GameManager.BonusTypes>(ref kStageInfo.BonusType);
        ActiveBonusType = bonusType;
        float bonusTimeout = StageInfo.GetValue<float>(ref kStageInfo.BonusTimeout);

        // CHECK IF BONUS HAS TO BE VISIBLE OR NOT (BEFORE POOOF ANIMATION)
        bonus.SetActive(true);
        // Each icon child is shown only for its own bonus type; for NONE all three stay hidden and
        // the whole group is hidden just below.
        bonusTrail.SetActive(bonusType == GameManager.BonusTypes.HELP_TRAIL);
        bonusTime.SetActive(bonusType == GameManager.BonusTypes.TIME);
        bonusCurrency.SetActive(bonusType == GameManager.BonusTypes.CURRENCY);
        currentBonusType = bonusType;

        if (bonusType == GameManager.BonusTypes.NONE)
        {
            bonus.SetActive(false);
        }
        else
        {
            tfQuickShotBonusLabel.text = Manager<LocalizationsManager>.Get().GetString("{quickshot_bonus}");
        }

        // A missed shot hides the bonus for this stage whatever its type, and the flag is consumed
        // so it affects only one Initialize.
        if (HasMissedShot)
        {
            HasMissedShot = false;
            bonus.SetActive(false);
        }

        // Read after the branches above, so it reflects the final visibility.
        IsBonusActive = bonus.activeSelf;
        // The deadline adds 2.5 seconds to the stage timeout; for example a timeout of 7.5 puts
        // the deadline 10 seconds ahead, which UpdateBonus draws as a full-width bar.
        bonusDeadline = TimeManager.Instance.MasterSource.TotalTime + bonusTimeout + 2.5f;
    }

    void UpdateBonus()
    {
        // The bar scales linearly with the seconds left: with bonusBarWidth 2 and 5 seconds left,
        // the x scale is 5 * 2 / 10 = 1, half the full width.
        float timeLeft = bonusDeadline - TimeManager.Instance.MasterSource.TotalTime;

        bonusBar.transform.localScale = new Vector3(((timeLeft * bonusBarWidth) / 10f), bonusBar.transform.localScale.y, bonusBar.transform.localScale.z);

        if (Mathf.Round(timeLeft) % 1 != 0) return;

        // Once the deadline passes, the bonus group is hidden and IsBonusActive follows it.
        if (timeLeft <= 0) bonus.SetActive(false);
        IsBonusActive = bonus.activeSelf;
    }

    public void UpdateSession(string text)
    {
        tfSession.GetComponent<UITextField>().text = text;
    }

    public void UpdateCombo(string text)
    {
        tfCombo.GetComponent<UITextField>().text = text;
    }

    public void PlayComboBounceAnimation()
    {
        // Rewinds the ComboTextBounce state to its start before playing, so a new combo restarts
        // the bounce even while the previous one is still running.
        tfCombo.animation.Sample();
        tfCombo.animation["ComboTextBounce"].normalizedTime = 0.0f;
        tfCombo.animation.Play();
    }

    Color oldTimeColor;

    public void UpdateTime(float gameplayTime, bool isRed)
    {
        UITextField time = tfTime.GetComponent<UITextField>();
        // Negative times show a placeholder instead of a formatted time.
        time.text = (gameplayTime >= 0.0f) ? StringUtils.MillisecondsToTime(gameplayTime, false) : "- - : - -";

        // Colour is changed only when the red state flips, and ApplyParameters is called so the
        // text field picks up the new colour.
        if (timeIsRed != isRed)
        {
            timeIsRed = isRed;
            time.color = isRed ? Color.red : oldTimeColor;
            time.ApplyParameters();
        }
    }

    public void UpdateScore(int score)
    {
        tfScore.GetComponent<UITextField>().text = score.ToString();
    }

    void OnEnter(UIPage kPage)
    {
        Debug.Log("[ UI ] : ---------------------------- > GameHUD::OnEnter");

        GameManager pManager = Manager<GameManager>.Get();

        // Ball count and failure timer are reset on every entry so a new round starts clean.
        balls = GameManager.MAX_BALLS;

        // True Hell shows no target score; the other listed game types show "/" plus their target
        // from PlayerData, and any other type keeps whatever text the field already had.
        bool showTargetScore = pManager.GameType != GameManager.GameTypes.TRUE_HELL;
        tfTargetScore.SetActive(showTargetScore);
        if (showTargetScore)
        {
            if (pManager.GameType == GameManager.GameTypes.EASY)
            {
                tfTargetScore.GetComponent<UITextField>().text =
                    "/" + PlayerData.EASY_TARGETSCORE.ToString();
            }
            else if (pManager.GameType == GameManager.GameTypes.PRO)
            {
                tfTargetScore.GetComponent<UITextField>().text =
                    "/" + PlayerData.PRO_TARGETSCORE.ToString();
            }
            else if (pManager.GameType == GameManager.GameTypes.HELL)
            {
                tfTargetScore.GetComponent<UITextField>().text =
                    "/" + PlayerData.HELL_TARGETSCORE.ToString();
            }
            else if (pManager.GameType == GameManager.GameTypes.TIME_ATTACK)
            {
                tfTargetScore.GetComponent<UITextField>().text =
                    "/" + PlayerData.TIMEATTACK_TARGETSCORE.ToString();
            }
        }

        pManager.Localization.TranslateText(tfScoreLabel.GetComponent<UITextField>(), "{hud_score}");
        tfScore.GetComponent<UITextField>().text = "0";

        // The time readout is always shown here; the flag keeps the label, the value and their
        // text in step.
        bool showTime = true;

        tfScoreLabel.SetActive(true);
        tfScore.SetActive(true);
		// Restores both HUD groups and hides any film bars left by an earlier EnableFilmBars.
		DisableFilmBars(true);
        sessionTimeBg.SetActive(true);
        comboBg.SetActive(true);
        tfSessionLabel.SetActive(true);
        tfSession.SetActive(true);
        tfComboLabel.SetActive(true);
        tfCombo.SetActive(true);
        tfTimeLabel.SetActive(showTime);
        tfTime.SetActive(showTime);

        if (showTime)
        {
            pManager.Localization.TranslateText(tfTimeLabel.GetComponent<UITextField>(), "{hud_time}");
            tfTime.GetComponent<UITextField>().text = StringUtils.MillisecondsToTime(pManager.GameplayTime, false);
        }

        pManager.Localization.TranslateText(tfSessionLabel.GetComponent<UITextField>(), "{hud_session}");
        tfSession.GetComponent<UITextField>().text = "-";

        pManager.Localization.TranslateText(tfComboLabel.GetComponent<UITextField>(), "{hud_combo}");
        tfCombo.GetComponent<UITextField>().text = "0";

        balls = GameManager.MAX_BALLS;
        ballFailedCrossTime = -1;

        // timeIsRed is not reset on entry, so passing false restores the normal colour if the
        // previous round ended red.
        UpdateTime(pManager.GameplayTime, false);
    }

    void OnExit(UIPage kPage)
    {		
        Debug.Log("[ UI ] : ---------------------------- > GameHUD::OnExit");

        // Sends StopRallenty to every component under the level root; objects without that method
        // are ignored.
        LevelRoot.Instance.BroadcastMessage("StopRallenty", SendMessageOptions.DontRequireReceiver);
    }

    void FinalSuperShotIntro()
    {
        // Hides the score/combo and session/time groups; DisableFilmBars(true) or OnEnter shows
        // them again.
        HudScoreCombo.SetActive(false);
        HudSessionTime.SetActive(false);
    }

    void UpdateBalls(int _balls)
    {
    }

    /// <summary>
    /// Returns a fixed English phrase for the current bonus type, or an empty string when there is
    /// no bonus or the type is none of the three listed.
    /// </summary>
    public string FindBonusName()
    {
        if (currentBonusType == GameManager.BonusTypes.HELP_TRAIL)
        {
            return "Help Trail for next shot !";
        }
        else if (currentBonusType == GameManager.BonusTypes.CURRENCY)
        {
            return "Extra Score !!";
        }
        else if (currentBonusType == GameManager.BonusTypes.TIME)
        {
            return "Extra Time !!";
        }
        return string.Empty;
    }

    /// <summary>
    /// Hides the bonus and HUD groups and plays FilmBarsEnter; with atEnd true the clip jumps to
    /// its last frame and is sampled, so the bars appear already fully in.
    /// </summary>
    public void EnableFilmBars(bool atEnd)
    {
		bonus.SetActive(false);
		HudScoreCombo.SetActive(false);
		HudSessionTime.SetActive(false);
		filmBars.SetActive(true);
		filmBars.animation.clip = filmBars.animation["FilmBarsEnter"].clip;
		if (atEnd)
			filmBars.animation["FilmBarsEnter"].normalizedTime = 1.0f;
		filmBars.animation.Sample();
		filmBars.animation.Play();
    }

	/// <summary>
	/// Hides the film bars; the HUD groups come back only when showHud is true.
	/// </summary>
	public void DisableFilmBars(bool showHud)
	{
		if(showHud)
		{
			HudScoreCombo.SetActive(true);
			HudSessionTime.SetActive(true);
		}
		filmBars.SetActive(false);
	}
	
	public void ShowComboFlyer(string strText)
	{
		// Every text field under the flyer gets the same text, then SvolazCombo is rewound and
		// played again.
		UITextField[] kTextFieldsArray = ComboFlyer.GetComponentsInChildren<UITextField>();
		
		for(int i=0, iLenght = kTextFieldsArray.Length; i < iLenght; ++i)
		{
			kTextFieldsArray[i].text = strText;
		}
		
		Animation flyerAnimation = ComboFlyer.GetComponentInChildren<Animation>();
		flyerAnimation["SvolazCombo"].normalizedTime = 0.0f;
		flyerAnimation.Sample();
		flyerAnimation.Play();
	}
	
	void Update()
	{
		// Runs every frame, so the bonus bar shrinks continuously against the master clock.
		UpdateBonus();

		// Fires once per recorded failure, one second after it, then disarms by setting the time
		// back to -1.
		if (ballFailedCrossTime > 0 && (TimeManager.Instance.MasterSource.TotalTime - ballFailedCrossTime) > 1.0f)
		{
			ballFailedCrossTime = -1;
			UpdateBalls(balls);
		}
	}
};
