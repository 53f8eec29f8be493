/*
 * Runs a basketball shooting game as a singleton manager: it loads the additive ui scene and
 * localization, loads stage scenes, and plays each session as a series of shots. Each frame,
 * Update advances stadium flash effects, the pause key and the gameplay clock. Shot outcome
 * messages (OnLaunchRequest, OnBasket, OnMissed, OnBallLost, OnLaunchEnded) update score, combo
 * and time, and set nextBallTime, after which HandleNextShot picks a super shot, a repeat, the
 * next stage or game over. Level-wide events go out as messages broadcast to LevelRoot, and the
 * managers found by tag in OnLevelStarted_Managers must be set before any gameplay method runs.
 * Super shots save the combo counters first and restore them afterwards, so the streak carries
 * past them.
 */
using UnityEngine;
using System.Collections;

public class GameManager : Manager<GameManager>
{
	/// <summary>
	/// When true, Start reads the stage XML from a file path through WWW instead of using the
	/// assigned StageInfoXML asset.
	/// </summary>
	public static bool DEBUG_VERSION = false;
	
	/// <summary>
	/// Ball count that NewSession restores; OnBallLost flags a NoBalls game over once ballCount is
	/// zero or below.
	/// </summary>
	public static int MAX_BALLS = 5;
	/// <summary>
	/// Cap for comboCounter after a regular basket; a regular basket made while already at the cap
	/// explodes the backboard instead of lighting the fire effect.
	/// </summary>
	public static int MAX_COMBO = 6;

	/// <summary>
	/// Scene names indexed by LoadLevelAsync(uint); StartGame stores 0, 1 or 2 as the current
	/// scene, one for each entry.
	/// </summary>
	public static string[] LevelNames = new string[] { "level_1", "level_2", "level_3" };

	/// <summary>
	/// Endpoints posted by TrackEvent: UiLoaded picks one by embedded language, OnLanguageChanged
	/// fires on the second and third language changes, and the button handlers fire on clicks.
	/// </summary>
	private const string track_en_version_only = "http://ads.example/track/basketballjamshots_en_version_only";
	private const string track_non_en = "http://ads.example/track/basketballjamshots_non_en";
	private const string track_click_en_flag = "http://ads.example/track/basketballjamshots_click_en_flag";
	private const string track_return_to_original_language = "http://ads.example/track/basketballjamshots_return_to_original_language";
	private const string track_cs_version_only = "http://ads.example/track/basketballjamshots_cs_version_only";
	private const string track_jp_version_only = "http://ads.example/track/basketballjamshots_jp_version_only";
	private const string track_in_version_only = "http://ads.example/track/basketballjamshots_in_version_only";
	private const string track_kr_version_only = "http://ads.example/track/basketballjamshots_kr_version_only";
	private const string track_moregames_button = "http://ads.example/track/basketballjamshots_moregames_button";
	private const string track_norronorlogo_button = "http://ads.example/track/basketballjamshots_norronorlogo_button";
		
	// Game Managers Prefab
	public GameObject basketFireFx = null;
	public GameObject basketExplosionFx = null;
	public GameObject fireworksFx = null;
	public GameObject basketFx = null;

	// Game
	private UIManager2 uiManager = null;
	/// <summary>
	/// One-based stage counter for the session, raised by NewShot only for non-repeat shots; it
	/// drives both the HUD and the stage index.
	/// </summary>
	private int currentSessionShot = 0;
	/// <summary>
	/// Counts launches in OnLaunchRequest; super shot launches are not counted.
	/// </summary>
	private int shotCount = 0;
	private int ballCount = MAX_BALLS;
	/// <summary>
	/// Score multiplier for baskets, kept from 1 to MAX_COMBO; a miss or a lost ball outside a
	/// super shot resets it to 1.
	/// </summary>
	private int comboCounter = 1;
	/// <summary>
	/// Follows the same streak but is capped at MAX_COMBO + 1, so OnBasket's flyer choice can reach
	/// the ultra combo case that comboCounter never reaches.
	/// </summary>
	private int comboCounterForFlyers = 1;
	/// <summary>
	/// Snapshots taken by StartSuperShot. OnBasket, OnMissed and OnBallLost restore them while
	/// superShot is set, so a super shot neither grows nor breaks the streak.
	/// </summary>
	private int comboCounterBeforeSuperShot = 1;
	private int comboCounterForFlyersBeforeSuperShot = 1;
	/// <summary>
	/// -1 means the hurry-up countdown is off. Otherwise it holds the last whole second for which
	/// the "seconds" tick played.
	/// </summary>
	private int hurryupTimeCounter = -1;
	private BonusTypes currentBonusType = BonusTypes.NONE;
	private GameTypes gameType = GameTypes.EASY;
	private CameraManager cameraManager = null;
	private Vector3 shootDirection;
	private GameStates gameState = GameStates.WaitStart;
	private InputManager inputManager = null;
	private FlyersManager flyersManager = null;
	private Ball ball = null;
	private GameObject basket = null;
	/// <summary>
	/// True when the last shot gave no result. NewShot then reloads the previous stage index, and
	/// ComputePlayerPosition reuses the previous spot.
	/// </summary>
	private bool repeatShot = false;
	/// <summary>
	/// Distance and angle of the last non-repeat shot around the basket; ComputePlayerPosition
	/// reads them back for repeat shots.
	/// </summary>
	private float prevShotDistance = 0.0f;
	private float prevShotAngle = 0.0f;
	/// <summary>
	/// Two-step flag for the help trail bonus. OnLaunchEnded sets it when help is on at the end of
	/// a shot, and disables help at the end of the following shot, so the trail lasts one more
	/// shot.
	/// </summary>
	private bool resetTrailBonus = false;
	/// <summary>
	/// Remaining seconds on the clock. UpdateGameplay counts it down; OnBasket and GiveBonus add
	/// time to it.
	/// </summary>
	private float gameplayTime = 0.0f;
	private float gameplayTimeAtStart = 0.0f;
	private GameOverTypes gameOverType = GameOverTypes.None;
	private LevelsManager levelsManager = null;
	private int score = 0;
	private int prevLevelIndex = 0;
	private bool firstFrame = true;
	/// <summary>
	/// While true, NewShot leaves gameState and the camera unchanged, so the first shot of a
	/// session waits for FirstBallReady to switch to Aiming.
	/// </summary>
	private bool firstShot = true;
	private bool lastChancePlayed = false;
	private GameAudioManager soundsManager = null;
	private TexShiftManager texShiftManager = null;
	/// <summary>
	/// True while remaining time is 11 seconds or less; passed to the HUD with every time update.
	/// </summary>
	private bool timeIsRed = false;
	/// <summary>
	/// Picked by RandomizeSadAnim (0 or 1) and RandomizeHappyAnim (0 to 2), since Random.Range with
	/// ints excludes the upper bound.
	/// </summary>
	private int sadAnimType = 0;
	private int happyAnimType = 0;
	private Vector3 playerPosition;
	
	/// <summary>
	/// superShot runs from PrepareSuperShot until HandleNextShot clears it. superShotDone records
	/// that the super shot scored. superShotFinal marks a super shot started with finalShot set.
	/// </summary>
	private bool superShot = false;
	private bool superShotDone = false;
	private bool superShotFinal = false;
	/// <summary>
	/// Baskets in a row, not counting super shots. When it reaches 4, HandleNextShot starts a super
	/// shot and resets it to 0.
	/// </summary>
	private int consecutiveShots = 0;

	/// <summary>
	/// Master clock time at which UpdateGameplay calls HandleNextShot; any value of zero or below
	/// means no next shot is pending.
	/// </summary>
	private float nextBallTime = -1.0f;
	private GameObject basketAnimated = null;
	private GameObject basketBackBoard = null;
	private GameObject basketRoot = null;
	/// <summary>
	/// Instance of basketFireFx, created the first time it is needed, parented to the basket and
	/// reused after that.
	/// </summary>
	private ParticleSystem basketFireFxEffect = null;

	// Public
	public Material[] crowdMaterials = null;
	public TextAsset StageInfoXML;
	public string StageInfoXMLText;
	public NavBar NavBarInGame;
	public NavBar NavBarStartPage;
	public Fader fader;
	public GameHUD gameHUD;
	public LoadingPage LoadingPageUI;
	public bool enableTime = true;
	
	
	// Localization
	public LocalizationsManager localizationsManager;
	public LanguageSelector languageSelector;
	public LocalizationUtils Localization;
	/// <summary>
	/// Starts at -1, so the first language change brings it to 0; OnLanguageChanged tracks only
	/// counts 1 and 2.
	/// </summary>
	private int languageChangeCount = -1;
	/// <summary>
	/// Set by UiLoaded; Start polls it after loading the ui scene additively.
	/// </summary>
	private bool uiLoaded = false;



	public int ComboCounter
    {
		get { return this.comboCounter;}
		set { this.comboCounter = value;}
	}
	
	public GameStates GameState
    {
		get { return this.gameState; }
	}

	public Ball Ball
    {
		get { return this.ball; }
	}
	
	public Vector3 PlayerPosition {
		get {
			return this.playerPosition;
		}
	}
	
	public bool IsRepeatShot
    {
		get { return this.repeatShot; }
	}
	
	public float GameplayTime 
	{
		get { return this.gameplayTime; }
		set { this.gameplayTime = value;}
	}
	
	public float GameplayTimeAtStart {
		get {
			return this.gameplayTimeAtStart;
		}
	}

	public GameTypes GameType {
		get {
			return gameType;
		}
		set {
			gameType = value;
		}
	}
	
	public bool SuperShot {
		get {
			return superShot;
		}
	}
	
	public bool SuperShotDone {
		get {
			return superShotDone;
		}
	}
	
	public bool SuperShotFinal {
		get {
			return superShotFinal;
		}
	}
	
	public bool FirstShot {
		get {
			return firstShot;
		}
	}
	
	public GameOverTypes GameOverType {
		get {
			return gameOverType;
		}
	}
	
	public int GetSession() {
		return currentSessionShot;
	}
	
	public int ShotCount
    {
		get { return this.shotCount; }
	}
	
	public int GetBalls() {
		return ballCount;
	}

	public int SadAnimType {
		get {
			return sadAnimType;
		}
	}

	public int HappyAnimType {
		get {
			return happyAnimType;
		}
	}
	
	/// <summary>
	/// Returns the localized label for the current mode, or an empty string for a value the switch
	/// does not list.
	/// </summary>
	public string GetGameTypeLabel()
    {
		string label = string.Empty;
		switch (gameType) {
		case GameTypes.EASY:
			label = localizationsManager.GetString("{play_beginner}");
			break;
		case GameTypes.PRO:
			label= localizationsManager.GetString("{play_pro}");
			break;
		case GameTypes.TIME_ATTACK:
			label = localizationsManager.GetString("{play_timeattack}");
			break;
		case GameTypes.TRUE_HELL:
			label = localizationsManager.GetString("{play_truehell}");
			break;
		case GameTypes.HELL:
			label = localizationsManager.GetString("{play_hell}");
			break;
		}
		
		return label;
	}
	
	/// <summary>
	/// Fixed score for the given mode; the parameter hides the gameType field, and unlisted values
	/// give 0.
	/// </summary>
	public int GetShotScore(GameTypes gameType) {
		int shotScore = 0;
		switch(gameType) {
		case GameTypes.EASY:
			shotScore = 100;
			break;
		case GameTypes.PRO:
			shotScore = 150;
			break;
		case GameTypes.HELL:
			shotScore = 200;
			break;
		case GameTypes.TRUE_HELL:
			shotScore = 300;
			break;
		case GameTypes.TIME_ATTACK:
			shotScore = 250;
			break;
		}
		
		return shotScore;
	}
	
	/// <summary>
	/// True until ReturnToStartPage runs. It chooses between PresentationPage and StartPage in
	/// Start and is passed along with OnStartPageStarted.
	/// </summary>
	private bool firstTimeInStartPage = true;

	public bool FirstTimeInStartPage {
		get {
			return firstTimeInStartPage;
		}
	}
	
	public int Score
    {
		get { return this.score; }
	}
	
	/// <summary>
	/// Ends the combo streak, or restores the pre-super-shot counters during a super shot. With no
	/// balls left it marks NoBalls, which HandleNextShot acts on later.
	/// </summary>
	private void OnBallLost() {
		Debug.Log("********* OnBallLost superShot " + superShot + " comboCounterBeforeSuperShot " + comboCounterBeforeSuperShot);
		if (superShot) {
			comboCounterForFlyers = comboCounterForFlyersBeforeSuperShot;
			comboCounter = comboCounterBeforeSuperShot;
		} else {
			comboCounter = 1;
			comboCounterForFlyers = 1;
		}
		UpdateCombo(comboCounter);
		if (ballCount <= 0) {
			// Last shot result
			gameOverType = GameOverTypes.NoBalls;
		}
	}
	
	/// <summary>
	/// During a super shot the fire effect keeps running and the saved combo is restored. Otherwise
	/// the effect is cleared and the streak drops to 1. Either way consecutiveShots restarts, so a
	/// super shot needs four fresh baskets.
	/// </summary>
	private void OnMissed() {
		Debug.Log("********* OnMissed superShot " + superShot + " comboCounterBeforeSuperShot " + comboCounterBeforeSuperShot);
		if (!superShot) {
			ClearBasketFiredEffect();
		}
		
		consecutiveShots = 0;
		
		gameHUD.bonus.SetActive(false);
		
		flyersManager.CreateTextFlyer(localizationsManager.GetString("{flyer_out}"));
		
		Debug.Log("ON MISSED");
		
		soundsManager.SendMessage("PlayCrowdBallOut");
		
		GameHUD.HasMissedShot = true;
		if (superShot) {
			comboCounterForFlyers = comboCounterForFlyersBeforeSuperShot;
			comboCounter = comboCounterBeforeSuperShot;
		} else {
			comboCounter = 1;
			comboCounterForFlyers = 1;
		}
		UpdateCombo(comboCounter);
		
		BallTrajectory trajectory = ball.GetComponent<BallTrajectory>();
		// On EASY, outside super shots, the missed path is drawn as a ghost before the trajectory
		// is reset.
		if (gameType == GameTypes.EASY && !superShot) {
			trajectory.DrawGhost();
		}
		trajectory.ResetTrajectory();
	}
	
	/// <summary>
	/// Swaps the static backboard for the animated one. OnLaunchEnded checks whether the backboard
	/// is inactive to give the next shot a longer delay, and NewShot, PrepareSuperShot and
	/// StartSuperShot swap them back.
	/// </summary>
	private void StartBasketExplosion() {
		basketBackBoard.SetActive(false);
		basketAnimated.SetActive(true);
		
		Animation anim = basketAnimated.GetComponentInChildren<Animation>();
		// Rewinding to time 0 and sampling makes the clip restart from its first frame even if it
		// played before; it then runs at half speed.
		anim["animated_backb_anim"].normalizedTime = 0.0f;
		anim["animated_backb_anim"].speed = 0.5f;
		anim.Sample();
		anim.Play();
		
		GameAudioManager.Instance.PlaySound("breaking_basket");
	} 
	
	/// <summary>
	/// Does nothing when no prefab is assigned; otherwise the effect is created once, 0.165 units
	/// below the basket origin in local space, then replayed.
	/// </summary>
	public void StartBasketFiredEffect() {
		if (basketFireFx == null) {
			return;
		}
		
		if (basketFireFxEffect == null) {		
			basketFireFxEffect = (Instantiate(basketFireFx) as GameObject).GetComponent<ParticleSystem>();
			basketFireFxEffect.transform.parent = basket.transform;
			basketFireFxEffect.transform.localPosition = -Vector3.up * 0.165f;
		}
		
		basketFireFxEffect.Play();
	}
	
	public void StopBasketFiredEffect() {
		if (basketFireFx == null) {
			return;
		}
		
		if (basketFireFxEffect == null) {
			return;
		}
		
		basketFireFxEffect.Stop();
	}
	
	/// <summary>
	/// Unlike StopBasketFiredEffect, this also removes particles already emitted, so the fire
	/// disappears at once.
	/// </summary>
	public void ClearBasketFiredEffect() {
		if (basketFireFx == null) {
			return;
		}
		
		if (basketFireFxEffect == null) {
			return;
		}
		
		basketFireFxEffect.Stop();
		basketFireFxEffect.Clear();
	}
	
	/// <summary>
	/// Scores a basket. A regular basket adds 50 times the combo, doubled when perfect; a super
	/// shot adds a flat 150, or 300 when perfect. For example, a perfect regular basket at combo 3
	/// adds 300, shows "100 X 3" and raises the combo to 4.
	/// </summary>
	public void OnBasket(bool perfect)
    {
		Debug.Log("********* OnBasket superShot " + superShot + " comboCounterBeforeSuperShot " + comboCounterBeforeSuperShot);
		if (!superShot) {
			consecutiveShots++;
		}
		
		// The explosion plays on a scored super shot, or on a regular basket made at MAX_COMBO.
		// Starting from 1, the fifth basket in a row (combo 5) lights the fire and the sixth
		// (combo 6) explodes.
		bool explosionEnabled = false;
		
		if (superShot) {
			superShotDone = true;
			explosionEnabled = true;
		
			if (fireworksFx != null) {
				Transform t = (Instantiate(fireworksFx) as GameObject).transform;
				t.transform.position = new Vector3(basketRoot.transform.position.x, 0.0f, basketRoot.transform.position.z);
				Destroy(t.gameObject, 2.95f);
				
				GameAudioManager.Instance.PlaySound("fireworks");
			}
		} else {
			if (comboCounter >= MAX_COMBO) {
				explosionEnabled = true;
			}
		}
		
		if (explosionEnabled) {
			ClearBasketFiredEffect();
		} else {
			if (comboCounter >= 5) {
				StartBasketFiredEffect();
			}
		}
		
		if (explosionEnabled) {
			if (basketExplosionFx != null) {
				Transform t = (Instantiate(basketExplosionFx) as GameObject).transform;
				// The explosion is placed in world space 0.075 above the basket and outlives a
				// reset of the basket; the plain basket effect is parented to the basket instead.
				t.transform.position = basket.transform.position + Vector3.up * 0.075f;
				Destroy(t.gameObject, 5.5f);
			}
			
			StartBasketExplosion();
		} else {
			if (basketFx != null) {
				Transform t = (Instantiate(basketFx) as GameObject).transform;
				t.transform.parent = basket.transform;
				t.transform.localPosition = Vector3.up * 0.075f;
				Destroy(t.gameObject, 5.5f);
			}
		}
		
		int cScoreBase = 50 * (perfect ? 2 : 1);
		if (superShot) {
			cScoreBase = (perfect ? 300 : 150);
		}
		// cScore is the new total, not the increment; UpdateScore stores it below.
		int cScore = score + (cScoreBase * (superShot ? 1 : comboCounter));
		
		string mult = string.Empty;
		if (!superShot) {
			if (comboCounter > 1) {
				mult = " X " + comboCounter;
				soundsManager.PlayComboSnd(comboCounter);
			}
			
			// Uses the flyer counter from before it is raised. At the cap of 7, one of three ultra
			// combo strings is picked, since Random.Range(1, 4) gives 1 to 3.
			if (comboCounterForFlyers == 2) {
			   gameHUD.ShowComboFlyer(localizationsManager.GetString("{flyer_great_2x}"));
			} else if (comboCounterForFlyers == 3) {
			   gameHUD.ShowComboFlyer(localizationsManager.GetString("{flyer_perfect_3x}"));
			} else if (comboCounterForFlyers == 4) {
			   gameHUD.ShowComboFlyer(localizationsManager.GetString("{flyer_ballonfire_4x}"));
			} else if (comboCounterForFlyers == 5) {
				gameHUD.ShowComboFlyer(localizationsManager.GetString("{flyer_hooponfire_5x}"));
			} else if (comboCounterForFlyers == 6) {
				gameHUD.ShowComboFlyer(localizationsManager.GetString("{flyer_bomb_6x}"));
			} else if (comboCounterForFlyers >= 7) {
		 		int id = Random.Range(1, 4);
				gameHUD.ShowComboFlyer(localizationsManager.GetString("{flyer_ultracombo" + id + "}"));
			}
		}

		if (perfect) {
			flyersManager.CreateBigFlyer((cScoreBase).ToString() + mult, FlyersManager.FlyerType.PERFECT_SHOT);
		} else {
			flyersManager.CreateBigFlyer((cScoreBase).ToString() + mult, FlyersManager.FlyerType.GREAT_SHOT);
		}
		
		// Crowd reaction grows with the pre-increment combo: exult up to 2, then combo levels 1, 2
		// and 3 for combos 3, 4 and 5 or more.
		if (comboCounter <= 2) {
			soundsManager.SendMessage("PlayCrowdExult");
		} else if (comboCounter == 3) {
			soundsManager.SendMessage("PlayCrowdCombo", 1);
		} else if (comboCounter == 4) {
			soundsManager.SendMessage("PlayCrowdCombo", 2);
		} else if (comboCounter >= 5) {
			soundsManager.SendMessage("PlayCrowdCombo", 3);
		}
		
		// A super shot restores the saved counters. A regular basket raises both counters, each
		// clamped to its own cap.
		if (superShot) {
			comboCounter = comboCounterBeforeSuperShot;
			comboCounterForFlyers = comboCounterForFlyersBeforeSuperShot;
		} else {
			comboCounter ++;
			comboCounter = Mathf.Min(comboCounter, MAX_COMBO);
			
			comboCounterForFlyers ++;
			comboCounterForFlyers = Mathf.Min(comboCounterForFlyers, MAX_COMBO + 1);
		}
		
		UpdateCombo(comboCounter);
		
		gameHUD.PlayComboBounceAnimation();
		
		UpdateScore(cScore);
		// TIME_ATTACK adds 5.5 seconds per regular basket although the flyer shows +5. TRUE_HELL
		// resets the clock to 5.5 seconds. Both clear a pending Timeout, so a basket landing after
		// time ran out keeps the game going.
		if (gameType == GameTypes.TIME_ATTACK) {
			if (!SuperShot) {
				hurryupTimeCounter = -1;
				float cTimeAdd = 5.0f;
				gameplayTime += cTimeAdd + 0.5f;
				if (gameOverType == GameOverTypes.Timeout) {
					gameOverType = GameOverTypes.None;
				}
				string text = "+" + cTimeAdd + " " + localizationsManager.GetString("{flyer_time_bonus}");
				flyersManager.CreateSmallFlyer(text);
			}
		} else if (gameType == GameTypes.TRUE_HELL && !SuperShot) {
			hurryupTimeCounter = -1;
			gameplayTime = 5.5f;
			if (gameOverType == GameOverTypes.Timeout) {
				gameOverType = GameOverTypes.None;
			}
			gameHUD.UpdateTime(gameplayTime, timeIsRed);
		}
		ball.ShootResult = perfect ? Ball.ShootResultInfo.perfect_basket : Ball.ShootResultInfo.basket;
		
		// A bonus shown on the HUD is granted only when a basket is scored.
		if (GameHUD.IsBonusActive) {
			GiveBonus(GameHUD.ActiveBonusType);
		}
		
		ball.gameObject.GetComponent<BallTrajectory>().ResetGhost();
		gameState = GameStates.EndShot;
	}
	
	private void AnimateCrowd() {
		
	}
	
	private void StopCrowd() {
		
	}
	
	private void UpdateScore(int newScore) {
		score = newScore;
		gameHUD.UpdateScore(score);
	}
	
	/// <summary>
	/// Returns a ground-level point (y = 0) around the basket, using world axes. Distance is the
	/// stage value divided by 10, and the angle is clamped by CalculateAngle. For example, distance
	/// 200 and angle 90 give 20 units at yaw 0, straight back along -Z from the basket. Repeat
	/// shots reuse the stored values, so the player stands on the same spot.
	/// </summary>
	public Vector3 ComputePlayerPosition(StageInfo kStageInfo) {
		
		if (repeatShot) {
			return new Vector3(basket.transform.position.x, 0.0f, basket.transform.position.z) + Quaternion.AngleAxis(prevShotAngle, Vector3.up) * (-Vector3.forward * prevShotDistance);
		} else {
			prevShotDistance = StageInfo.GetValue<float>(ref kStageInfo.PositionDistance) / 10.0f;
			prevShotAngle = StageInfo.GetValue<float>(ref kStageInfo.PositionAngle);
			
			prevShotAngle = CalculateAngle(prevShotAngle);
			
			return new Vector3(basket.transform.position.x, 0.0f, basket.transform.position.z) + Quaternion.AngleAxis(prevShotAngle, Vector3.up) * (-Vector3.forward * prevShotDistance);
		}
	}
	
	/// <summary>
	/// Clamps to the range 1 to 179, then subtracts 90, so the result is -89 to 89. For example, 0
	/// gives -89, 90 gives 0 and 200 gives 89.
	/// </summary>
	private float CalculateAngle(float fAngle) {
		float fAngleFixed = fAngle;
		
		if( fAngleFixed >= 180.0f )
		{
			fAngleFixed = 179.0f;	
		}
		if( fAngleFixed <= 0 )
		{
			fAngleFixed = 1.0f;	
		}
		
		fAngleFixed -= 90.0f;
		return fAngleFixed;
	}
	
	private void RandomizeSadAnim() {
		sadAnimType = Random.Range(0, 2);
	}
	
	private void RandomizeHappyAnim() {
		happyAnimType = Random.Range(0, 3);
	}
	
	private void StartGameplay() {
		Debug.Log("start gameplay di gamemanager");
		NewShot(false);
	}
	
	/// <summary>
	/// Sets the starting clock for each mode and records it as gameplayTimeAtStart; a mode not
	/// listed keeps the current time.
	/// </summary>
	private void InitializeSession() {
		switch (gameType) {
		case GameTypes.EASY:
			gameplayTime = 120.0f;
			break;
		case GameTypes.PRO:
			gameplayTime = 120.0f;
			break;
		case GameTypes.HELL:
			gameplayTime = 120.0f;
			break;
		case GameTypes.TIME_ATTACK:
			gameplayTime = 30.0f;
			break;
		case GameTypes.TRUE_HELL:
			gameplayTime = 5.8f;
			break;
		}
		gameplayTimeAtStart = gameplayTime;
	}

	
	/// <summary>
	/// Resets score, balls, counters and super shot flags for a fresh session. It relies on
	/// basketAnimated and basketBackBoard being found already, which OnLevelStarted_Managers does
	/// first.
	/// </summary>
	private void NewSession() {
		Debug.Log("NEW SESSION  camera manager == null ? " +(cameraManager == null));
		InitializeSession();
		
		gameOverType = GameOverTypes.None;
		ballCount = MAX_BALLS;
		score = 0;
		currentSessionShot = 0;
		shotCount = 0;
		comboCounter = 1;
		comboCounterForFlyers = 1;
		gameState = GameStates.WaitStart;
		repeatShot = false;
		firstShot = true;
		superShot = false;
		superShotDone = false;
		superShotFinal = false;
		consecutiveShots = 0;
		hurryupTimeCounter = -1;
		
		basketAnimated.SetActive(false);
		basketBackBoard.SetActive(true);
		
		LevelRoot.Instance.BroadcastMessage("OnStartSlideShow");
		
		lastChancePlayed = false;
	}
	
	/// <summary>
	/// Clears shot and super shot state like NewSession does, but leaves score, time, balls and
	/// combo as they are.
	/// </summary>
	private void OnReset() {
		gameState = GameStates.WaitStart;
		repeatShot = false;
		firstShot = true;
		superShot = false;
		superShotDone = false;
		superShotFinal = false;
		consecutiveShots = 0;
		
		timeIsRed = false;
		
		StopCrowd();
	}
	
	/// <summary>
	/// Staged modes show "current/max", such as "3/10"; TIME_ATTACK and TRUE_HELL show only the
	/// count; a super shot shows "-".
	/// </summary>
	private void UpdateSession()
    {
		string sessionString = null;
		if (gameType != GameTypes.TIME_ATTACK && gameType != GameTypes.TRUE_HELL) {
			sessionString = currentSessionShot + "/" + levelsManager.GetMaxLevel(gameType).ToString();
		} else {
			sessionString = currentSessionShot.ToString();
		}
		
		if (superShot) {
			sessionString = "-";
		}
		
		gameHUD.UpdateSession(sessionString);
	}
	
	/// <summary>
	/// A multiplier of 1 or less shows "-"; otherwise it shows, for example, "X4".
	/// </summary>
	private void UpdateCombo(int _comboCounter) {
		string cmbString = "X" + _comboCounter;
		if (_comboCounter <= 1) {
			cmbString = "-";
		}
		gameHUD.UpdateCombo(cmbString);
	}
	
	private void UpdateInterfacesFirstTime() {
		UpdateScore(score);
		UpdateSession();
		UpdateCombo(comboCounter);
	}
	
	private void Freeze() {
		gameState = GameStates.WaitStart;
	}
	
	private void FirstBallReady() {
		BallTrajectory.DisableHelp();
		
		gameState = GameStates.Aiming;
	}
	
	/// <summary>
	/// Loads the stage for the next shot, places the player and broadcasts OnSetup. Past the last
	/// stage, the index wraps back to stage 1: with 10 stages, shot 12 gives ((12 - 1) % 10) + 1 =
	/// 2. Repeat shots reuse prevLevelIndex instead.
	/// </summary>
	private void NewShot(bool repeat) {
		Debug.Log("****************** NEW SHOT" + repeat + " currentSessionShot " + currentSessionShot);
		repeatShot = repeat;
		
		basketBackBoard.SetActive(true);
		basketAnimated.SetActive(false);
		
		inputManager.OnNewShot();
		
		if (ball != null) {
			BallTrajectory trajectory = ball.GetComponent<BallTrajectory>();
			if (trajectory != null) {
				trajectory.ResetTrajectory();
			}
		}

		if (!repeat) {
			currentSessionShot ++;
			UpdateCombo(comboCounter);
		}
		
		UpdateSession();
		
		int currLevelIndex = -1;
		int maxLevel = levelsManager.GetMaxLevel(gameType);
		if (currentSessionShot > maxLevel) {
			if (!repeat) {
				currLevelIndex = ((currentSessionShot - 1) % maxLevel) + 1;
			} else {
				currLevelIndex = prevLevelIndex;
			}
		} else {
			currLevelIndex = currentSessionShot;
		}
		prevLevelIndex = currLevelIndex;
		
		levelsManager.LoadStage(gameType, currLevelIndex);
		
		StageInfo kStageInfo = levelsManager.GetStageInfo();
		gameHUD.Initialize(kStageInfo);
		
		// Cloth is disabled while the basket is moved and placed, and enabled again afterwards.
		GameObject cloth = GameObject.FindGameObjectWithTag("Cloth");

		ClothController clothController = cloth.GetComponent<ClothController>();
		clothController.DisableCloth();
		
		// The basket root is set to a 90° yaw and the up-down root to a fixed local height before
		// the player position is computed and OnSetup goes out. For a repeat shot both are put
		// back afterwards, so the basket stays where it was.
		float shotAngle = 90.0f;
		Quaternion basketRootOldRotation = basketRoot.transform.rotation;
		basketRoot.transform.rotation = Quaternion.AngleAxis(shotAngle, Vector3.up);
		
		GameObject basketUpDown = GameObject.FindGameObjectWithTag("BasketUpDownRoot");
		Vector3 oldPos = basketUpDown.transform.localPosition;
        basketUpDown.transform.localPosition = new Vector3(basketUpDown.transform.localPosition.x, 1.97122f, basketUpDown.transform.localPosition.z);
		
		playerPosition = ComputePlayerPosition(kStageInfo);
		LevelRoot.Instance.BroadcastMessage("OnSetup", kStageInfo);
		
		if (IsRepeatShot) {
			basketUpDown.transform.localPosition = oldPos;
			basketRoot.transform.rotation  = basketRootOldRotation;
		}

		clothController.EnableCloth();
		
		// On the first shot of a session, state and camera are left for FirstBallReady and the
		// start sequence to handle.
		if (!firstShot) {
			gameState = GameStates.Aiming;
		}
		
		if (!firstShot) {
			cameraManager.SendMessage("OnIdleCamera", repeat);
		}
		
		if (ballCount == 1 && !lastChancePlayed) {
			lastChancePlayed = true;
		}
		
		StopCrowd();
		soundsManager.SendMessage("PlayCrowdClap", comboCounter);
		
		firstShot = false;
		// The reminder popup appears only once; the flag is saved at once in PlayerData.
		if (!PlayerData.FirstTutorialShown()) {
			uiManager.PushPopup("PopupReminder");
			PlayerData.SetFirstTutorialShown();
			PlayerData.Save();
		}
	}
	
	/// <summary>
	/// Prepares the super shot.
	/// </summary>
	public void PrepareSuperShot() {
		Debug.Log("****************** PrepareSuperShot comboCounter " + comboCounter);
		
		basketBackBoard.SetActive(true);
		basketAnimated.SetActive(false);
		
		superShot = true;
		superShotDone = false;
		
		repeatShot = false;
		inputManager.OnNewShot();
		
		if (ball != null) {
			BallTrajectory trajectory = ball.GetComponent<BallTrajectory>();
			if (trajectory != null) {
				trajectory.ResetTrajectory();
			}
		}
		
		// One-off stage for the super shot: distance 200 becomes 20 units, and angle 90 becomes
		// yaw 0 (straight in front). With no obstacles and no bonus, and with repeatShot cleared,
		// ComputePlayerPosition recomputes from these values.
		StageInfo kStageInfo = new StageInfo();
		kStageInfo.PositionDistance = new float []{ 200.0f };
		kStageInfo.PositionAngle = new float []{ 90.0f };
		kStageInfo.ObstacleHeightFrequency = new float []{ -1.0f };
		kStageInfo.ObstacleJumpingFrequency = new float []{ -1.0f };
		kStageInfo.ObstacleSitguyFrequency = new float []{ -1.0f };
		kStageInfo.BonusType = new GameManager.BonusTypes[] { BonusTypes.NONE };
		kStageInfo.BonusTimeout = new float []{ -1 };
		gameHUD.Initialize(kStageInfo);
		
		GameObject cloth = GameObject.FindGameObjectWithTag("Cloth");

		ClothController clothController = cloth.GetComponent<ClothController>();
		clothController.DisableCloth();
		
		float shotAngle = 90.0f;
		Quaternion basketRootOldRotation = basketRoot.transform.rotation;
		basketRoot.transform.rotation = Quaternion.AngleAxis(shotAngle, Vector3.up);
		
		GameObject basketUpDown = GameObject.FindGameObjectWithTag("BasketUpDownRoot");
		Vector3 oldPos = basketUpDown.transform.localPosition;
        basketUpDown.transform.localPosition = new Vector3(basketUpDown.transform.localPosition.x, 1.97122f, basketUpDown.transform.localPosition.z);
		
		clothController.EnableCloth();
		
		playerPosition = ComputePlayerPosition(kStageInfo);
		LevelRoot.Instance.BroadcastMessage("OnSetup", kStageInfo);
		
		// Unlike NewShot, the super shot goes straight to Aiming and does not advance
		// currentSessionShot.
		gameState = GameStates.Aiming;
			
		cameraManager.SendMessage("OnSuperShotCamera");
		
		gameHUD.UpdateTime(-1.0f, false);
		
		StopCrowd();
		soundsManager.SendMessage("PlayCrowdClap", comboCounter);
	}
	
	/// <summary>
	/// Runs once a gameplay scene is ready, through SendMessage from LoadLevel, or from Start when
	/// the game starts in a non-startup scene. Managers and basket parts must be found by tag
	/// before NewSession, which uses them.
	/// </summary>
	private void OnLevelStarted_Managers() {
		Debug.Log("********************************************** OnLevelStarted_Managers received");
		
		LevelRoot.Instance.Initialize();
		LevelRoot.Instance.gameObject.BroadcastMessage("OnLevelStarted");
		
		// Managers
		levelsManager = GameObject.FindGameObjectWithTag("LevelsManager").GetComponent<LevelsManager>();
		levelsManager.InitializeLevels();
		cameraManager = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<CameraManager>();
		inputManager = GameObject.FindGameObjectWithTag("LevelsManager").GetComponent<InputManager>();
		flyersManager = Manager<FlyersManager>.Get();
		ball = GameObject.FindGameObjectWithTag("Ball").GetComponent<Ball>();
		basket = GameObject.FindGameObjectWithTag("Basket");
		soundsManager = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<GameAudioManager>();
		basketAnimated = GameObject.FindGameObjectWithTag("BasketAnimated");
		// The animated backboard stays hidden until StartBasketExplosion shows it.
		basketAnimated.SetActive(false);
		
		basketBackBoard = GameObject.FindGameObjectWithTag("Backboard");
		basketRoot = GameObject.FindGameObjectWithTag("BasketRoot");

		Debug.Log("--------------------------------------------------");
		Debug.Log("*-*-*-*-*-*-*-*- STARTING GAME *-*-*-*-*--*-*-*-*-");
		Debug.Log("--------------------------------------------------");
		LevelRoot.Instance.BroadcastMessage("FreezeAll");
		NewSession();
		
		soundsManager.SendMessage("EnableIngameSounds", true);
		soundsManager.SendMessage("PlayIngameMusic");
		
		uiManager.GoToPage("BlankPage");
		uiManager.PushPopup("PopupTutorialSmall");
		
		NavBarInGame.gameObject.SetActive(true);
		NavBarInGame.HideMenuButton();
		NavBarInGame.HelpButton.State = Button.StateType.Normal;
	}
	
	private void OnStartPageStarted_Managers() {
		LevelRoot.Instance.Initialize();
	}
	
	/// <summary>
	/// Opens the pause popup only on the GameHUD page, or while waiting in the slideshow camera. It
	/// does nothing when the front popup already pauses the game, and raises an existing pause
	/// popup instead of pushing a second one.
	/// </summary>
	private void OnPause() {
		
		if (uiManager == null || uiManager.ActivePageName == null) {
			return;
		}
		
		if (uiManager.ActivePageName != "GameHUD") {
			if (GameState != GameStates.WaitStart) {
				return;
			} else {
				if (cameraManager == null || cameraManager.CamState != CameraManager.CamStates.slideshow) {
					return;
				}
			}
		}
		
		if (uiManager.FrontPopup != null && uiManager.FrontPopup.pausesGame) {
			return;
		}
		
		if (!uiManager.BringPopupToFront("PopupPause")) {
			uiManager.PushPopup("PopupPause");
		}
	}
	
	/// <summary>
	/// Super shot launches are handed to the camera manager and are not counted. The trajectory is
	/// hidden while the ball flies.
	/// </summary>
	private void OnLaunchRequest() {
		if (superShot) {
			cameraManager.SuperShotLaunchRequest();
		} else {
			shotCount ++;
		}
		
		gameState = GameStates.Shot;
		
		ball.gameObject.GetComponent<BallTrajectory>().SetEnabled(false);
	}
	
	/// <summary>
	/// Cancels the pending next shot; UpdateGameplay does not call HandleNextShot until
	/// OnLaunchEnded schedules it again.
	/// </summary>
	public void NotifyObstacleCam() {
		nextBallTime = -1.0f;
	}
	
	/// <summary>
	/// Schedules HandleNextShot 0.8 seconds after the shot ends, or 2.25 seconds (3.0 in a super
	/// shot) when the backboard exploded. For a non-final super shot, music resumes after 3.6
	/// seconds if it scored, else 1.5.
	/// </summary>
	private void OnLaunchEnded() {
		
		if ( superShot && !superShotFinal ) {
			GameAudioManager.Instance.ResumeIngameMusicDelayed(superShotDone ? 3.6f : 1.5f);
		}
		gameState = GameStates.EndShot;
		
		// The order matters: help left on from the previous shot is turned off first, then help
		// still on now is marked for turning off after the next shot.
		if (resetTrailBonus) {
			BallTrajectory.DisableHelp();
			resetTrailBonus = false;
		}
		if (BallTrajectory.IsHelpEnabled()) {
			resetTrailBonus = true;
		}
		
		float currTime = TimeManager.Instance.MasterSource.TotalTime;
		nextBallTime = (currTime) + 0.8f;
		
		if (!basketBackBoard.activeSelf) {
			if (superShot) {
				nextBallTime = currTime + 3.0f;
			} else {
				nextBallTime = currTime + 2.25f;
			}
		}
		
		if (superShot) {
			GameAudioManager.Instance.OnSuperShotResult(superShotDone);
		}
	}
	
	/// <summary>
	/// Decides what follows a shot. TIME_ATTACK and TRUE_HELL turn NoBalls or Timeout into
	/// Finished. Four baskets in a row start a super shot, except on the last stage of a staged
	/// mode. A shot with no result repeats the stage, and reaching the last stage finishes the
	/// game.
	/// </summary>
	private void HandleNextShot() {
		
		ball.gameObject.GetComponent<BallTrajectory>().SetEnabled(false);
		
		int maxLevel = levelsManager.GetMaxLevel(gameType);
		Debug.Log(
			"************************************* maxLevel " + maxLevel + " currentSessionShot " + currentSessionShot
		);

		if (gameType == GameTypes.TIME_ATTACK || gameType == GameTypes.TRUE_HELL) {
			if (gameOverType == GameOverTypes.NoBalls || gameOverType == GameOverTypes.Timeout) {
				Debug.Log("************************************************** GameOverTypes.Finished");
				gameOverType = GameOverTypes.Finished;
			}
		}
		
		bool isSuperShotStarted = false;
		
		if (gameOverType == GameOverTypes.None) {
			if (consecutiveShots >= 4) {
				if (gameType != GameTypes.TIME_ATTACK && gameType != GameTypes.TRUE_HELL) {
					if (currentSessionShot != maxLevel) {
						isSuperShotStarted = true;
						consecutiveShots = 0;
						StartSuperShot(false);
					}
				} else {
					isSuperShotStarted = true;
					consecutiveShots = 0;
					StartSuperShot(false);
				}
			}
			
			if (!isSuperShotStarted) {
				gameHUD.DisableFilmBars(true);

				// Any recorded result, or any super shot, moves on to a new stage; a shot with no
				// result is repeated.
				if (ball.ShootResult != Ball.ShootResultInfo.nothing || superShot) {
					repeatShot = false;
					if (gameType != GameTypes.TIME_ATTACK && gameType != GameTypes.TRUE_HELL) {
						// Halfway point, for example stage 5 of 10 or 5 of 11. The cutscene
						// broadcast replaces the new shot, and the early return also skips the
						// game over switch and the trajectory re-enable below.
						if (currentSessionShot == Mathf.FloorToInt(maxLevel * 0.5f)) {
							flyersManager.CreateTextFlyer(localizationsManager.GetString("{flyer_half_way}"));
							LevelRoot.Instance.gameObject.BroadcastMessage("OnHalfTimeCutScene");
							superShot = false;
							return;
						} else if (currentSessionShot >= maxLevel) {
							gameOverType = GameOverTypes.Finished;
						}
					}
				} else {
					repeatShot = true;
				}

				superShot = false;
				
				if (gameOverType == GameOverTypes.None) {
					NewShot(repeatShot);
				}
			}
		}
		
		switch (gameOverType) {
		case GameOverTypes.Finished:
			RandomizeHappyAnim();
			LevelRoot.Instance.gameObject.BroadcastMessage("OnFinished");
			break;
		case GameOverTypes.NoBalls:
			RandomizeSadAnim();
			LevelRoot.Instance.gameObject.BroadcastMessage("OnNoBalls");
			break;
		case GameOverTypes.Timeout:
			RandomizeSadAnim();
			LevelRoot.Instance.gameObject.BroadcastMessage("OnTimeout");
			break;
		}
		
		// The trajectory comes back only when play goes on; a super shot intro or game over moves
		// to HappySad.
		if (gameOverType == GameOverTypes.None && !isSuperShotStarted) {
			ball.gameObject.GetComponent<BallTrajectory>().SetEnabled(true);
		} else {
			gameState = GameStates.HappySad;
		}
	}
	
	/// <summary>
	/// Saves the combo counters and plays the intro. superShot itself is set only in
	/// PrepareSuperShot, so the saved values are what OnBasket, OnMissed and OnBallLost restore
	/// afterwards.
	/// </summary>
	public void StartSuperShot(bool finalShot) {
		basketBackBoard.SetActive(true);
		basketAnimated.SetActive(false);
		
		comboCounterBeforeSuperShot = comboCounter;
		comboCounterForFlyersBeforeSuperShot = comboCounterForFlyers;
		superShotFinal = finalShot;
		
		ball.gameObject.GetComponent<BallTrajectory>().SetEnabled(false);
		ball.gameObject.GetComponent<BallTrajectory>().ResetGhost();
		
		GameAudioManager.Instance.StopMusic();
		GameAudioManager.Instance.PlaySound("last_chance");
		
		LevelRoot.Instance.gameObject.BroadcastMessage("FinalSuperShotIntro");
		
		flyersManager.CreateLastShotFlyer(finalShot);
	}
	
	/// <summary>
	/// Loads PlayerData before Start and StartGame read or write it.
	/// </summary>
	void Awake()
    {
		languageChangeCount =-1;
		PlayerData.Load();
    }
	
	/// <summary>
	/// Called once the ui scene is up, which ends Start's wait. It wires localization and registers
	/// this object as a language listener. Embedded cs, jp, in or kr, and any code outside the
	/// listed set, force English and hide the selector. Listed non-English codes keep the default
	/// language, while "en" is tracked on its own. Every branch sends one tracking request.
	/// </summary>
	public void UiLoaded()
    {
		uiLoaded = true;
		
		Localization = GameObject.Find("LanguageSelector").GetComponent<LocalizationUtils>();
		localizationsManager = GameObject.Find("LanguageSelector").GetComponent<LocalizationsManager>();
		languageSelector = GameObject.Find("LanguageSelector").GetComponent<LanguageSelector>();
		
		localizationsManager.Initialize();
        localizationsManager.Listeners.Add(this.gameObject);
        localizationsManager.Listeners.Add(Localization.gameObject);
		
        languageSelector.Initialize();
		
		string strLanEmbeddedName = languageSelector.EmbeddedLanguage;
		// An English default hides the selector whatever the embedded language is.
		if (languageSelector.DefaultLanguage == "en")
        {
			languageSelector.gameObject.SetActive(false);
		}
		
		string strDefaultLang  = languageSelector.DefaultLanguage;
		
		if (strLanEmbeddedName == "cs")
        {
			strDefaultLang = "en";
						
			LocalizationsManager.ForcedLang = "en";
			LocalizationsManager.CurrentLanguage = "en";
			
			languageSelector.gameObject.SetActive(false);
			
			StartCoroutine(TrackEvent(track_cs_version_only));
		}
		else if (strLanEmbeddedName == "jp")
        {
			strDefaultLang = "en";
						
			LocalizationsManager.ForcedLang = "en";
			LocalizationsManager.CurrentLanguage = "en";
			
			languageSelector.gameObject.SetActive(false);
			
			StartCoroutine(TrackEvent(track_jp_version_only));
		}
		else if (strLanEmbeddedName == "in")
        {
			strDefaultLang = "en";
			
			LocalizationsManager.ForcedLang = "en";
			LocalizationsManager.CurrentLanguage = "en";
			
			
			languageSelector.gameObject.SetActive(false);
			
			StartCoroutine(TrackEvent(track_in_version_only));
		}
		else if (strLanEmbeddedName == "kr")
        {
			strDefaultLang = "en";
						
			LocalizationsManager.ForcedLang = "en";
			LocalizationsManager.CurrentLanguage = "en";
			
			languageSelector.gameObject.SetActive(false);
			
			StartCoroutine(TrackEvent(track_kr_version_only));
		}
		else if (strLanEmbeddedName != "en" && strLanEmbeddedName != "es" && strLanEmbeddedName != "it" && strLanEmbeddedName != "fr" && strLanEmbeddedName != "de" && strLanEmbeddedName != "ro" && strLanEmbeddedName != "br" && strLanEmbeddedName != "tr" && strLanEmbeddedName != "pl" && strLanEmbeddedName != "pt" && strLanEmbeddedName != "ru" && strLanEmbeddedName != "hu" && strLanEmbeddedName != "se")
        {
			strDefaultLang = "en";
						
			LocalizationsManager.ForcedLang = "en";
			LocalizationsManager.CurrentLanguage = "en";
			
			
			languageSelector.gameObject.SetActive(false);
			
			StartCoroutine(TrackEvent(track_non_en));
		}
		else if (strLanEmbeddedName == "es" || strLanEmbeddedName == "it" || strLanEmbeddedName == "fr" || strLanEmbeddedName == "de" || strLanEmbeddedName == "ro" || strLanEmbeddedName == "br" || strLanEmbeddedName == "tr" || strLanEmbeddedName == "pl" || strLanEmbeddedName == "pt" || strLanEmbeddedName == "ru" || strLanEmbeddedName == "hu" || strLanEmbeddedName == "se") {
			
			StartCoroutine(TrackEvent(track_non_en));
			
		}
        else {
			StartCoroutine(TrackEvent(track_en_version_only));
		}
		
        // Runs for every branch, so English is applied whenever a branch above set strDefaultLang.
        localizationsManager.ChangeLanguage(strDefaultLang);
    }

	/// <summary>
	/// Language change handler. Count 1 with English records a switch to English, and count 2 with
	/// another language records a switch back.
	/// </summary>
	void OnLanguageChanged(string strLang)
    {
		languageChangeCount ++;
		if (languageChangeCount == 1 && strLang.Equals("en")) {
			StartCoroutine(TrackEvent(track_click_en_flag));
			
		}else if(languageChangeCount == 2 && !strLang.Equals("en")){
		    StartCoroutine(TrackEvent(track_return_to_original_language));
		}
	}
	
	////////////// MORE GAMES / CLICK OUT TRACKING STARTS HERE
	public void OnNorronorBtnClick(){
			StartCoroutine(TrackEvent(track_norronorlogo_button));
	
	}
	
	public void OnMoreGamesBtnClick(){
		StartCoroutine(TrackEvent(track_moregames_button));
	}
	
	/// <summary>
	/// NONE turns the flashes off; every other value sets the base frame delay in
	/// CalculateNextFlashDelay.
	/// </summary>
	public enum StadiumFlashesSpeed
	{
		NONE = 0,
		LOW,
		NORMAL,
		HIGH,
		VERY_HIGH,
		SUPER,
	}
	public enum StadiumFlashesCategory
	{
		ALL_STADIUM = 0,
	}
	
	public GameObject SplashScreen;
	
	public StadiumFlashesSpeed FlashesSpeed;
	public StadiumFlashesCategory FlashesCategory;
	/// <summary>
	/// Counted in frames, not seconds, so the flash rate follows the frame rate.
	/// </summary>
	private int m_iFlashDelay = 100;
	private int m_iFlashTimer = 0;
	
	/// <summary>
	/// Startup order: read the stage XML, show the splash, load the ui scene additively, wait for
	/// UiLoaded, and then open the start or gameplay flow depending on the loaded scene.
	/// </summary>
	IEnumerator Start()
    {
		uiLoaded = false;
		
        if (DEBUG_VERSION) {
            WWW www = new WWW(DALTETEC.Core.CoreUtils.GetFullPath(@"Xml/stages.xml", true));
            yield return www;
            
            yield return new WaitForEndOfFrame();
            StageInfoXMLText = www.text;
        }
        else
        {
            StageInfoXMLText =  StageInfoXML.text;
        }
		
		// The splash is placed at a fixed world position and destroyed one frame after the UI
		// reports it is loaded.
		GameObject go = Instantiate(SplashScreen, new Vector3(-1.818178f, 2003.064f, 7.479674f), Quaternion.identity) as GameObject;
		
		while (!Application.CanStreamedLevelBeLoaded("ui")) {
			yield return new WaitForEndOfFrame();
		}
		
		Application.LoadLevelAdditive("ui");
		while(!uiLoaded) {
			yield return new WaitForEndOfFrame();
		}
		
		yield return new WaitForEndOfFrame();
		
		Destroy(go);
		
		uiManager = Manager<UIManager2>.Get();
		
		if (Application.loadedLevelName.Equals("startup"))
        {
			if (firstTimeInStartPage) {
				if (GameAudioManager.Instance != null) {
					GameAudioManager.Instance.PlayMusic("interface");
				}
				uiManager.GoToPage("PresentationPage");
			} else {
				uiManager.GoToPage("StartPage");
			}
			
			OnStartPageStarted_Managers();
			
		} else {
			uiManager.GoToPage("GameHUD");

			OnLevelStarted_Managers();
		}
    }
	
    /// <summary>
    /// HELL and TRUE_HELL share scene 2, and TIME_ATTACK uses scene 1. The scene index is saved
    /// before the asynchronous load uses it as an index into LevelNames.
    /// </summary>
    public void StartGame(GameTypes eType)
    {
		GameType = eType;

		GameAudioManager.Instance.PlaySound("click");

		if (eType == GameTypes.EASY) {
			PlayerData.SetCurrentScene(0);
		}
		else if (eType == GameTypes.PRO) {
			PlayerData.SetCurrentScene(1);
		}
		else if (eType == GameTypes.HELL || eType == GameTypes.TRUE_HELL) {
			PlayerData.SetCurrentScene(2);
		}
		else if (eType == GameTypes.TIME_ATTACK) {
			//nel caso della time attack gioca sempre con lo scenario del livello pro
			PlayerData.SetCurrentScene(1);
		}
		PlayerData.Save();
		
		uiManager.GoToPage("LoadingPage");
		NavBarStartPage.gameObject.SetActive(false);
		LoadLevelAsync((uint)PlayerData.GetCurrentScene());
	}

    /// <summary>
    /// Resets the level and switches to interface music. From a gameplay scene it loads startup;
    /// already in startup it only shows StartPage. firstTimeInStartPage is cleared first, so false
    /// is what gets broadcast.
    /// </summary>
    public void ReturnToStartPage()
    {
		LevelRoot.Instance.BroadcastMessage("OnReset");

		GameAudioManager.Instance.StopSound("intro");
		GameAudioManager.Instance.StopAllSources();
		GameAudioManager.Instance.PlayMusic("interface");

		firstTimeInStartPage = false;

		if (!Application.loadedLevelName.Equals("startup"))
        {
			uiManager.GoToPage("BlankPage");
			LoadLevelAsync("startup");
		}
		else
        {
			uiManager.GoToPage("StartPage");
			
			LevelRoot.Instance.BroadcastMessage("OnStartPageStarted", firstTimeInStartPage, SendMessageOptions.DontRequireReceiver);
		}
    }

    public void ShowReward()
    {
		uiManager.GoToPage("RewardPage");
		NavBarInGame.HelpButton.State = Button.StateType.Disabled;
		NavBarInGame.ShowMenuButton();
    }

    /// <summary>
    /// Closes the popup over the HUD and starts the first shot through NewShot(false). Because
    /// firstShot is still true, the state stays WaitStart until FirstBallReady.
    /// </summary>
    public void StartGameplaySession()
    {
		GameAudioManager.Instance.StopSound("intro");


		uiManager.PopPopup();
		uiManager.GoToPage("GameHUD");
		StartGameplay();
		LevelRoot.Instance.BroadcastMessage("OnPrepareFirstShot");
		
	}
	
	/// <summary>
	/// Skips scoring and broadcasts the finished event directly with the chosen animation.
	/// </summary>
	public void CheatEndGood(int happyAnim) {
		happyAnimType = happyAnim;
		LevelRoot.Instance.gameObject.BroadcastMessage("OnFinished");
	}
	
	public void CheatEndBad(int sadAnim) {
		sadAnimType = sadAnim;
		LevelRoot.Instance.gameObject.BroadcastMessage("OnTimeout");
	}
	
	/// <summary>
	/// Pressing P closes the pause popup when it is in front, raises it when it is buried in the
	/// stack, and opens it otherwise.
	/// </summary>
	private void UpdateInput()
    {
		if (cameraManager == null) {
			return;
		}
		if (uiManager.ActivePageName.Equals("GameHUD") || cameraManager.CamState == CameraManager.CamStates.slideshow)
        {
			#region PAUSE
			if (Input.GetKeyDown(KeyCode.P))
            {
				if ( uiManager.IsPopupInStack("PopupPause") )
                {
					if ( "PopupPause" == uiManager.FrontPopup.name)
                    {
						uiManager.PopPopup();
					}
					else
                    {
						uiManager.BringPopupToFront("PopupPause");
					}
				}
				else
                {
					uiManager.PushPopup("PopupPause");
				}
			}
			#endregion
		}
	}
	
	/// <summary>
	/// Only extends a pending next shot; with none pending, the delay is ignored.
	/// </summary>
	public void NexShotAdditiveDelay(float t) {
		if (nextBallTime > 0.0f) {
			nextBallTime += t;
		}
	}
	
	private void UpdateGameplay() {
		
		float currTime = TimeManager.Instance.MasterSource.TotalTime;
		
		if (firstFrame) {
			firstFrame = false;
		}
		
		if (gameState == GameStates.WaitStart) {
			return;
		}
		
		// Reset to -1 before the call so HandleNextShot runs once; while the camera is in the
		// obstacle state, the call is held back.
		if (nextBallTime > 0.0f && currTime > nextBallTime && cameraManager.CamState != CameraManager.CamStates.obstacle) {
			
			nextBallTime = -1;
			
			HandleNextShot();
		}
		
		if (gameOverType == GameOverTypes.None) {
			// In TRUE_HELL the clock runs only while aiming or shooting; in other modes it runs
			// whenever the game is not over. It stops during obstacle, halfTime and happy camera
			// states, when enableTime is off, and during super shots.
			if (gameState == GameStates.Aiming || gameState == GameStates.Shot || gameType != GameTypes.TRUE_HELL) {
				if (cameraManager.CamState != CameraManager.CamStates.obstacle && cameraManager.CamState != CameraManager.CamStates.halfTime 
					&& cameraManager.CamState != CameraManager.CamStates.happy 
					&& enableTime ) {
					
					if (!superShot) {
						gameplayTime -= TimeManager.Instance.MasterSource.DeltaTime;
					}
	
					// Time running out while the ball flies does not end the game. The timeout is
					// declared on the first frame spent aiming with no time left.
					if (gameplayTime <= 0) {
						gameplayTime = 0;
						if (gameState == GameStates.Aiming) {
							Debug.Log("TIME OUT!!");
							flyersManager.CreateTextFlyer(localizationsManager.GetString("{flyer_time_up}"));
							gameOverType = GameOverTypes.Timeout;
						}
					}
	
					// Below 11 seconds the counter starts at the whole second. Each drop below it
					// plays a tick: from 10.9 the counter is 10, and reaching 9.99 ticks and sets
					// 9. It stops after the tick that sets 0. Going back above 11 seconds turns it
					// off.
					if (gameplayTime <= 11.0f && !timeIsRed) {
						timeIsRed = true;
					}
					if (gameplayTime <= 11.0f && hurryupTimeCounter < 0) {
						hurryupTimeCounter = (int) gameplayTime;	
					}
					if (gameplayTime > 11.0f && timeIsRed) {
						timeIsRed = false;
						hurryupTimeCounter = -1;
					}
					
					gameHUD.UpdateTime(gameplayTime, timeIsRed);
					
					if (hurryupTimeCounter > 0 && (int) gameplayTime < hurryupTimeCounter) {
						hurryupTimeCounter = (int) gameplayTime;	
						GameAudioManager.Instance.PlaySound("seconds");	
					}
				}
			}
		}
		
		// In staged modes a timeout while aiming ends the game at once. TIME_ATTACK and TRUE_HELL
		// go through HandleNextShot, which reports it as Finished.
		if (!superShot) {
			if (gameOverType == GameOverTypes.Timeout && gameState == GameStates.Aiming) {
				if (gameType != GameTypes.TIME_ATTACK && gameType != GameTypes.TRUE_HELL) {
					Debug.Log("TIME OUT AIMING");
					RandomizeSadAnim();
					ball.gameObject.GetComponent<BallTrajectory>().SetEnabled(false);
					LevelRoot.Instance.gameObject.BroadcastMessage("OnTimeout");
					
					gameState = GameStates.HappySad;
				} else {
					HandleNextShot();
				}
			}
		}
	}
	
	void Update()
    {
		UpdateStadiumFlashes();
		
		UpdateInput();
		
		UpdateGameplay();
		
	}
	
	/// <summary>
	/// Frame-counted timer: when the count passes the delay, it picks a new random delay and plays
	/// one randomly chosen tagged flash particle system.
	/// </summary>
	private void UpdateStadiumFlashes()
	{
		if(FlashesSpeed == StadiumFlashesSpeed.NONE)
			return;
		
		if((++m_iFlashTimer) > m_iFlashDelay)
		{
			m_iFlashTimer = 0;
			m_iFlashDelay = CalculateNextFlashDelay();
			
			if(FlashesCategory == StadiumFlashesCategory.ALL_STADIUM)
			{
				GameObject[] goFlashes = GameObject.FindGameObjectsWithTag("FxStadiumFlash");
				
				if(goFlashes.Length > 0)
				{
					GameObject goFlash = goFlashes[ UnityEngine.Random.Range(0, goFlashes.Length) ];
					goFlash.GetComponent<ParticleSystem>().Play();
				}
			}else{//the others types are only "in view" -> so I need to find the right objects...
				GameObject[] goFlashes = GameObject.FindGameObjectsWithTag("FxStadiumFlashInView");
				
				//I need a little more delay now.. that zoomed cameras go around quickly the stadium
				if(goFlashes.Length > 0)
				{
					// Integer division: with 4 flashes in view this adds 15 frames, and with more
					// than 60 it adds nothing.
					m_iFlashDelay+= 60/goFlashes.Length;
					GameObject goFlash = goFlashes[ UnityEngine.Random.Range(0, goFlashes.Length) ];
					goFlash.GetComponent<ParticleSystem>().Play();
				}
				
			}

		}
	}
	
	/// <summary>
	/// Returns the base delay plus a random amount from 0 up to, but not including, the base. LOW
	/// gives 50 to 99 frames and SUPER gives 3 to 5.
	/// </summary>
	private int CalculateNextFlashDelay()
	{
		int iDelayBase = 0;
		if(FlashesSpeed == StadiumFlashesSpeed.LOW)
		{
			iDelayBase = 50;
		}else if(FlashesSpeed == StadiumFlashesSpeed.NORMAL)
		{
			iDelayBase = 25;
		}else if(FlashesSpeed == StadiumFlashesSpeed.HIGH)
		{
			iDelayBase = 12;
		}else if(FlashesSpeed == StadiumFlashesSpeed.VERY_HIGH)
		{
			iDelayBase = 8;
		}else if(FlashesSpeed == StadiumFlashesSpeed.SUPER)
		{
			iDelayBase = 3;
		}

		iDelayBase+= UnityEngine.Random.Range(0, iDelayBase);
		return iDelayBase;
	}
	
	public void LoadLevelAsync(uint uIndex)
    {
		// An index beyond LevelNames throws IndexOutOfRangeException.
		StartCoroutine(LoadLevel(GameManager.LevelNames[uIndex]));
	}
	
	public void LoadLevelAsync(string strLevelName)
    {
		StartCoroutine(LoadLevel(strLevelName));
    }

	/// <summary>
	/// Fades out only when going to startup. It waits until the scene can stream, moves uiManager
	/// and the tagged Managers object to the scene root, and shows load progress as a percentage.
	/// Gameplay scenes are held until at least 4 seconds of real time have passed, then the
	/// matching start handler runs and the screen fades in.
	/// </summary>
	private IEnumerator LoadLevel(string name)
    {
		float startLoadingTime = Time.realtimeSinceStartup;
		if(name == "startup")
        {
			fader.StartFadeOut(1.0f, -1.0f);
		}

		while (!Application.CanStreamedLevelBeLoaded(name))
		{
			yield return new WaitForEndOfFrame();
		}


		// Both objects are detached from their parents to the scene root before the single-scene
		// load starts.
		uiManager.transform.parent = null;
		GameObject.FindGameObjectWithTag("Managers").transform.parent = null;
		AsyncOperation asyncOp = Application.LoadLevelAsync(name);
		
		while (!asyncOp.isDone)
		{
			int perc = Mathf.RoundToInt(asyncOp.progress * 100.0f);

			if(LoadingPageUI == null)
			{
				LoadingPageUI = GameObject.Find("LoadingPage").GetComponent<LoadingPage>();
			}
			
			LoadingPageUI.LoadingTextNum.text = perc.ToString() + "%";
			LoadingPageUI.LoadingTextNum.UpdateText();
			
			yield return new WaitForEndOfFrame();
		}
		
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		
		if (!name.Equals("startup"))
        {
			gameState = GameManager.GameStates.WaitStart;
			
			while (Time.realtimeSinceStartup - startLoadingTime < 4.0f)
			{
				yield return new WaitForEndOfFrame();
			}
		}

		if (name.Equals("startup"))
        {
			uiManager.GoToPage("StartPage");
			OnStartPageStarted_Managers();
			LevelRoot.Instance.BroadcastMessage("OnStartPageStarted", firstTimeInStartPage, SendMessageOptions.DontRequireReceiver);
		}
		else
        {
			GameObject.FindGameObjectWithTag("GameManagers").SendMessage("OnLevelStarted_Managers");
		}
		
		fader.StartFadeIn(1.0f, 1.0f);
		
		
	}
	
	/// <summary>
	/// Passing a body makes WWW send a POST; the one-byte body is only a placeholder payload, and
	/// the response is never read.
	/// </summary>
	IEnumerator TrackEvent(string evt){
		byte[] bytes = new byte[1];
		WWW wwwEvent = new WWW(evt, bytes);
		Debug.Log("LAUNCH EVENT: "+evt);
		yield return wwwEvent;
	}
	
	public enum BonusTypes
    {
		NONE = 0,
		TIME,
		HELP_TRAIL,
		CURRENCY,
	}
	
	/// <summary>
	/// HELP_TRAIL turns on the trajectory help and clears resetTrailBonus, so the help lasts
	/// through the next shot. TIME adds 10 seconds and clears a pending Timeout. CURRENCY adds 200
	/// points. Any type hides the HUD bonus.
	/// </summary>
	public void GiveBonus(BonusTypes eType)
    {
		if (eType == BonusTypes.HELP_TRAIL)
        {
			
			flyersManager.CreateSmallFlyer(localizationsManager.GetString("{helptrail}"));
			
			BallTrajectory.EnableHelp();
			resetTrailBonus = false;
		}else if (eType == BonusTypes.TIME)
        {
			hurryupTimeCounter = -1;
			gameplayTime += 10.0f;
			if (gameOverType == GameOverTypes.Timeout)
            {
				gameOverType = GameOverTypes.None;
			}
			flyersManager.CreateSmallFlyer("+ 10 " + localizationsManager.GetString("{flyer_time_bonus}"));
		}else if (eType == BonusTypes.CURRENCY)
        {
			int cBonus = 200;
			
			UpdateScore(score + cBonus);
			
			flyersManager.CreateSmallFlyer("+" + cBonus);
			
			GameAudioManager.Instance.PlaySound("bonus_money");
		}
		
		gameHUD.bonus.SetActive(false);
	}
	
	/// <summary>
	/// Shot cycle: WaitStart until the first ball is ready, then Aiming, Shot after launch, EndShot
	/// on basket or landing, and back to Aiming or on to HappySad at game over.
	/// </summary>
	public enum GameStates
    {
		WaitStart,
		Slideshow,
		Aiming,
		Shot,
		EndShot,
		HappySad,
	}
	
	/// <summary>
	/// EASY, PRO and HELL are staged modes with a 120 second clock. TRUE_HELL and TIME_ATTACK run
	/// endless stages against a short clock that baskets refill.
	/// </summary>
	public enum GameTypes
    {
		EASY = 0,
		PRO = 1,
		HELL = 2,
		TRUE_HELL = 3,
		TIME_ATTACK = 4,
	}
	
	/// <summary>
	/// None while play continues. HandleNextShot broadcasts the matching end event for each of the
	/// other values.
	/// </summary>
	public enum GameOverTypes
    {
		None,
		Timeout,
		NoBalls,
		Finished,
	}
}
