/*
 * Plays the game end to end through typed steps (click, key, mouse, press, wait) and checks the
 * returned screen text, the GameManager state, PlayerData, PlayerPrefs and the portal board.
 * StartEasy, Until and Shoot chain into one path: boot, wait out loading, start with Space, poll
 * frames until Aiming, aim with AimAtBasket, press, then poll until EndShot. PlayToTheEnd repeats
 * shots until RewardPage is active. Probe sits on the level root to count baskets and time shot
 * ends and set-ups. Each test runs inside a TestLog and ends with log.Clean, so a logged exception
 * or error fails it.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// A whole staged game, typed as a person would: level load, aiming and shooting, scoring, stages, the end,
// rewards, pause and quit; then read the screen, the game state, the save and the portal.
public class GameTests
{
	/// <summary>
	/// Looked up through Manager&lt;GameManager&gt; on every access rather than cached, so each
	/// read goes to whatever instance is registered at that moment.
	/// </summary>
	static GameManager Game { get { return Manager<GameManager>.Get(); } }

	/// <summary>
	/// Translates a "{symbol}" key with the current localization, so text assertions follow the
	/// language the boot picked instead of hard-coding English.
	/// </summary>
	static string T(string symbol) { return Manager<LocalizationsManager>.Get().GetString(symbol); }

	static string Line(string screen, string name) { return ScreenText.Line(screen, name); }

	/// <summary>
	/// Probe timestamps come from the master time source's total time, so the interval checks in
	/// the combo test are measured on that clock.
	/// </summary>
	static float Now { get { return TimeManager.Instance.MasterSource.TotalTime; } }

	// Records what the level root hears: the baskets and when shots end and the next ones are set up.
	class Probe : MonoBehaviour
	{
		public int baskets;
		public List<float> ended = new List<float>(), setups = new List<float>();
		/// <summary>
		/// These private handlers are reached only by messages sent by name to the level root, so
		/// their names and parameter types must match what the game sends; ended and setups pair up
		/// by index, one entry per shot.
		/// </summary>
		void OnBasket(bool perfect) { baskets++; }
		void OnLaunchEnded() { ended.Add(Now); }
		void OnSetup(StageInfo stage) { setups.Add(Now); }
	}

	// The first Play on a new save (Easy), started with Space; returns the screen once aiming and the first-shot
	// reminder has gone.
	static string StartEasy()
	{
		TestHost.Boot();
		// Loading takes about 4.5 s (30% right after the click, level_1 at 3.5 s, the tutorial a
		// second later, as the first test shows), so 6 s is enough before Space starts the
		// session.
		TestHost.Do("click ButtonPlay", "wait 6", "key Space");
		Until(GameManager.GameStates.Aiming);
		// Aiming begins about 0.9 s after the start and the reminder popup is gone a second later,
		// so this wait returns a screen with no popups.
		return TestHost.Do("wait 1");
	}

	// Runs frames until the game is in that state (at most 12 s); returns the screen.
	static string Until(GameManager.GameStates state)
	{
		return TestHost.Until(() => Game.GameState == state, 12f);
	}

	// Aims into the hoop (or missBy metres short), shoots, and returns the screen once the shot is decided.
	static string Shoot(float missBy = 0f)
	{
		// Tests pass 1.5 for a sure miss; in the combo test that shows the out flyer and clears
		// the combo.
		TestHost.AimAtBasket(missBy);
		TestHost.Do("press");
		return Until(GameManager.GameStates.EndShot);
	}

	static Ball TheBall { get { return GameObject.FindGameObjectWithTag("Ball").GetComponent<Ball>(); } }

	/// <summary>
	/// Gives the pixel position that the "mouse x y" step expects.
	/// </summary>
	static Vector3 Mouse(Vector3 world) { return Camera.main.WorldToScreenPoint(world); }

	// Plays every shot into the hoop, the final super shot too, until the rewards page shows.
	static void PlayToTheEnd()
	{
		// At most 400 rounds: shoot whenever aiming, otherwise let 0.25 s pass; the loop ends as
		// soon as RewardPage is the active page.
		for (int i = 0; i < 400 && Manager<UIManager2>.Get().ActivePageName != "RewardPage"; i++)
			if (Game.GameState == GameManager.GameStates.Aiming)
				Shoot();
			else
				Host.Do("wait 0.25");
	}

	[Fact]
	public void ModeButtonLoadsLevelWithTutorialAndAClickStartsTheSession()
	{
		using (TestLog log = new TestLog())
		{
			TestHost.Boot();
			string screen = TestHost.Do("click ButtonPlay");
			// The click starts the load from the start level at 30%; level_1 is only in place by
			// 3.5 s, at 90%.
			Assert.StartsWith("== level startup | page LoadingPage", screen);
			Assert.Contains("TextField_Loading: " + T("{loading}") + ", LoadingTextNum: 30%", screen);
			screen = TestHost.Do("wait 3.5");
			Assert.StartsWith("== level level_1 | page LoadingPage", screen);
			Assert.Contains("LoadingTextNum: 90%", screen);
			Assert.DoesNotContain("{", screen);

			screen = TestHost.Do("wait 1");
			Assert.StartsWith("== level level_1 | page BlankPage | popups PopupTutorialSmall", screen);
			Assert.Contains("[PauseButton], [ExitButton], [HelpButton]", Line(screen, "NavBarInGame"));
			Assert.Contains("game WaitStart | mode EASY | score 0 | time 120.0 | session 0 | camera slideshow", screen);
			Assert.Contains("[audio] play music_courtyard", log.Text);

			// A click on the logo corner does not start; one elsewhere does.
			Assert.Contains("camera slideshow", TestHost.Do("mouse 100 40", "press"));
			// (100, 40) lies in the logo corner of the 960 by 600 screen and is ignored; (500,
			// 300) is near the middle and starts session 1.
			screen = TestHost.Do("mouse 500 300", "press");
			Assert.Contains("| page GameHUD | popups PopupReminder", screen);
			// The 02:00 display is the 120.0 s of game time shown as minutes and seconds.
			Assert.Contains("tfSession: 1/6, tfTimeLabel: Time, tfTime: 02:00", Line(screen, "GameHUD"));
			Assert.Contains("tfScore: 0,", Line(screen, "GameHUD"));
			Assert.Equal("PopupReminder: TextField_Remind: " + T("{tutorial_target}"), Line(screen, "PopupReminder"));
			Assert.Contains("game WaitStart | mode EASY | score 0 | time 120.0 | session 1 | camera cameraTest", screen);
			// Together with the next step this places the start of aiming between 0.7 and 0.9 s
			// after the starting click.
			Assert.Contains("game WaitStart", TestHost.Do("wait 0.7"));
			Assert.Contains("game Aiming", TestHost.Do("wait 0.2"));
			Assert.Contains("| popups -", TestHost.Do("wait 1"));
			Assert.True(PlayerData.FirstTutorialShown());
			// The stub's GetInt reads the in-memory values, so this proves the key was set to 1,
			// not that it was written to disk.
			Assert.Equal(1, PlayerPrefs.GetInt("firstTutorialShown"));
			log.Clean();
		}
	}

	[Fact]
	public void ValidAimShowsArrowAndShootsAlongThePreviewInvalidShowsCross()
	{
		using (TestLog log = new TestLog())
		{
			StartEasy();
			InputManager input = Object.FindObjectOfType<InputManager>();
			Vector3 start = input.BallStartPos;
			Vector3 ahead = GameObject.FindGameObjectWithTag("Basket").transform.position - start;
			// Flattened and normalized, ahead is one metre along the ground toward the hoop, so
			// the wrong aims are one metre ahead and half a metre down, and 1.5 m back and one
			// metre up.
			ahead.y = 0;
			ahead.Normalize();
			foreach (Vector3 wrong in new[] { start + ahead - Vector3.up * 0.5f, start - ahead * 1.5f + Vector3.up })
			{
				Vector3 m = Mouse(wrong);
				Assert.Contains("preview: cross", TestHost.Do("mouse " + m.x + " " + m.y));
				Assert.Contains("game Aiming", TestHost.Do("press", "wait 1"));
			}
			Assert.DoesNotContain("play launch", log.Text);

			string screen = TestHost.AimAtBasket();
			Assert.Matches("preview: arrow [0-9]+ [0-9]+, [1-9][0-9]* dots", screen);
			screen = TestHost.Do("press");
			Assert.Contains("game Shot", screen);
			Assert.Contains("shooter: StartShoot", screen);
			// The expected launch velocity is derived from the same start and input points the
			// game aimed with.
			Vector3 velocity = Utils.ComputeStartVel(input.BallStartPos, input.LaunchInputPos);
			Ball ball = TheBall;
			// Steps single frames, at most 120, until the ball renders, the point where its
			// rigidbody velocity is compared within 0.01.
			for (int i = 0; i < 120 && !ball.renderer.enabled; i++)
				Engine.Step();
			Assert.True((ball.rigidbody.velocity - velocity).magnitude < 0.01f);
			Vector3 from = ball.transform.position;
			screen = TestHost.Do("wait 0.5");
			// Half a second later the ball must lie within 0.1 m of the predicted parabola from
			// where it was first seen.
			Vector3 expected = Utils.PredictTrajectoryAtTime(from, velocity, 0.5f);
			Assert.True((ball.transform.position - expected).magnitude < 0.1f, ball.transform.position + " vs " + expected);
			Assert.Contains("camera follow", screen);
			Assert.Contains("[audio] play launch", log.Clean());
		}
	}

	[Fact]
	public void ShooterReturnsToIdleWhenALongShootClipHasPlayedOnce()
	{
		using (TestLog log = new TestLog())
		{
			StartEasy();
			PlayerAnimation shooter = Object.FindObjectOfType<PlayerAnimation>();
			// Stretching the clip to 1.5 s shows that the return to idle follows the clip's
			// length: still Shoot at 1.4 s, idle by 1.6 s.
			shooter.player.animation["Shoot"].clip.length = 1.5f;
			TestHost.AimAtBasket();
			TestHost.Do("press");
			// Waits until the clip is running, so the following waits count from the clip's start.
			TestHost.Until(() => shooter.player.animation["Shoot"].time > 0f, 3f);
			Assert.Contains("shooter: Shoot |", TestHost.Do("wait 1.4"));
			Assert.Contains("shooter: IdleNoBall |", TestHost.Do("wait 0.2"));
			log.Clean();
		}
	}

	[Fact]
	public void BasketsScorePerfectOrGreatTimesComboAndAMissRepeatsTheSpot()
	{
		using (TestLog log = new TestLog())
		{
			StartEasy();
			Probe probe = LevelRoot.Instance.gameObject.AddComponent<Probe>();
			string screen = Shoot();
			Assert.Equal("FlyerBig(Clone): textField: " + T("{flyer_perfect}") + ", textFieldNumber: 100", Line(screen, "FlyerBig(Clone)"));
			// Perfect gives 100; the combo shown afterwards is X2, the multiplier for the next
			// basket.
			Assert.Contains("tfScore: 100, tfTargetScore: /700, tfComboLabel: Combo, tfCombo: X2", Line(screen, "GameHUD"));
			Assert.Equal(1, probe.baskets);
			Assert.Contains("[audio] play perfect", log.Text);
			Assert.Contains("[audio] play courtyard_exult", log.Text);

			// The ball lingers in the hoop (as HoopTrigger finds after 0.2 s): a great basket, 50 times the combo.
			Until(GameManager.GameStates.Aiming);
			TestHost.AimAtBasket();
			TestHost.Do("press");
			for (int i = 0; i < 120 && !TheBall.renderer.enabled; i++)
				Engine.Step();
			// Cleared only once the ball is in flight; score 100 + 50 × 2 = 200 and combo X3
			// follow.
			BasketTrigger.PerfectBasket = false;
			screen = Until(GameManager.GameStates.EndShot);
			Assert.Equal("FlyerBig(Clone): textField: " + T("{flyer_great}") + ", textFieldNumber: 50 X 2", Line(screen, "FlyerBig(Clone)"));
			Assert.Contains("tfScore: 200, tfTargetScore: /700, tfComboLabel: Combo, tfCombo: X3", Line(screen, "GameHUD"));
			Assert.Equal(2, probe.baskets);

			Until(GameManager.GameStates.Aiming);
			Vector3 spot = Game.PlayerPosition;
			// A miss keeps the shooter on the same spot and clears the combo, yet the session
			// counter still moves from 2/6 to 3/6 and the score stays 200.
			screen = Shoot(1.5f);
			Assert.Contains("FlyerText(Clone): textFieldStroke: " + T("{flyer_out}"), screen);
			Assert.Contains("tfCombo: -", Line(screen, "GameHUD"));
			screen = Until(GameManager.GameStates.Aiming);
			Assert.Equal(spot, Game.PlayerPosition);
			Assert.Contains("tfSession: 3/6", Line(screen, "GameHUD"));
			Assert.Contains("ghost line", Line(screen, "preview"));
			Assert.Equal(200, Game.Score);
			log.Clean();
		}
	}

	[Fact]
	public void ComboCapsAtSixWithFlyersHoopFireAndBackboardExplosion()
	{
		using (TestLog log = new TestLog())
		{
			StartEasy();
			Probe probe = LevelRoot.Instance.gameObject.AddComponent<Probe>();
			// Starting the combo at 5 gives 100 X 5 = 500 for this basket and X6 afterwards; the
			// next basket is 100 X 6 and the combo stays at X6.
			Game.ComboCounter = 5;
			string screen = Shoot();
			Assert.Contains("textFieldNumber: 100 X 5", Line(screen, "FlyerBig(Clone)"));
			Assert.Contains("tfCombo: X6", Line(screen, "GameHUD"));
			Assert.DoesNotContain("textFieldStroke", Line(screen, "GameHUD"));  // no combo flyer for the first basket
			ParticleSystem fire = GameObject.FindGameObjectWithTag("Basket").GetComponentInChildren<ParticleSystem>();
			Assert.True(fire != null && fire.isPlaying);
			Until(GameManager.GameStates.Aiming);
			// After a plain basket the next set-up comes 0.75 to 0.9 s after the shot ends; after
			// the backboard explosion it comes 2.2 to 2.35 s after.
			Assert.InRange(probe.setups[0] - probe.ended[0], 0.75f, 0.9f);

			screen = Shoot();
			Assert.Contains("textFieldNumber: 100 X 6", Line(screen, "FlyerBig(Clone)"));
			Assert.Contains("tfCombo: X6, ", Line(screen, "GameHUD"));
			Assert.Contains("textField: " + T("{flyer_great_2x}"), Line(screen, "GameHUD"));
			Assert.NotNull(GameObject.Find("BasketAnimated"));
			Assert.Null(GameObject.FindGameObjectWithTag("Backboard"));
			Assert.Contains("[audio] play breaking_basket", log.Text);
			Until(GameManager.GameStates.Aiming);
			Assert.InRange(probe.setups[1] - probe.ended[1], 2.2f, 2.35f);
			Assert.NotNull(GameObject.FindGameObjectWithTag("Backboard"));
			log.Clean();
		}
	}

	[Fact]
	public void StagesPlaceTheShooterAndGiveTheirBonusUnlessTheShotBeforeMissed()
	{
		// EASY in stages.xml: distance range (x10) and angle range around 90 of each stage.
		float[,] stages = { { 4, 5, 10 }, { 4.5f, 5.5f, 20 }, { 5, 6, 30 }, { 5, 6.5f, 40 }, { 5.5f, 7, 45 } };
		using (TestLog log = new TestLog())
		{
			string screen = StartEasy();
			Vector3 hoop = GameObject.FindGameObjectWithTag("Basket").transform.position;
			hoop.y = 0;
			// Stage n is session n/6; a miss replays the same stage, so n only advances on
			// baskets.
			for (int n = 1; n <= 5; n++)
			{
				screen = Until(GameManager.GameStates.Aiming);
				Assert.Contains("tfSession: " + n + "/6", Line(screen, "GameHUD"));
				Vector3 spot = Game.PlayerPosition - hoop;
				Assert.InRange(spot.magnitude, stages[n - 1, 0], stages[n - 1, 1]);
				// The angle is measured between the hoop-to-spot direction and -forward, with 0.01
				// degrees of slack for rounding.
				Assert.InRange(Vector3.Angle(-Vector3.forward, spot), 0, stages[n - 1, 2] + 0.01f);
				// Stages 2, 3 and 5 have a bonus; stage 2's is hidden when it comes again after a miss.
				Assert.Equal(n == 2 || n == 3 || n == 5, Line(screen, "GameHUD").Contains(T("{quickshot_bonus}")));
				if (n == 2)
				{
					Shoot(1.5f);
					Assert.DoesNotContain(T("{quickshot_bonus}"), Line(Until(GameManager.GameStates.Aiming), "GameHUD"));
				}
				if (n == 4)
					Assert.True(BallTrajectory.IsHelpEnabled());  // stage 3's help trail, for this shot
				// Baskets from stage 2's retry on are consecutive, so stages 3 to 5 score 100 X 2,
				// X 3 and X 4.
				screen = Shoot();
				string given = Line(screen, "FlyerSmall(Clone)");
				Assert.Equal(n == 3 ? "FlyerSmall(Clone): textField: " + T("{helptrail}") : n == 5 ? "FlyerSmall(Clone): textField: +200" : null, given);
			}
			Assert.Contains("[audio] play bonus_money", log.Text);
			// 100 (stage 1), 100 (2, after the miss), 200, 300, 400 and the money.
			Assert.Equal(1300, Game.Score);
			log.Clean();
		}
	}

	[Fact]
	public void FinishedGameHasHalftimeThenTheFinalSuperShotThenRewardsBelowTheTargetUnlockOnlyACharacter()
	{
		using (TestLog log = new TestLog())
		{
			StartEasy();
			// Each stage is missed once before its basket (so no combo, 6 x 100), and the final super shot is missed.
			string halftime = null, finished = null, lastShot = null;
			int shots = 0;
			for (int i = 0; i < 600 && Manager<UIManager2>.Get().ActivePageName != "RewardPage"; i++)
			{
				bool over = Game.GameOverType == GameManager.GameOverTypes.Finished;
				// Misses when over, or when shots is even before its increment; "over"
				// short-circuits first, so the final super shot is missed and not counted: 6
				// stages × (miss, basket) = 12 shots, each basket 100 after a cleared combo, 600
				// in all.
				string screen = Game.GameState != GameManager.GameStates.Aiming ? TestHost.Do("wait 0.1") : Shoot(over || shots++ % 2 == 0 ? 1.5f : 0f);
				if (halftime == null && screen.Contains("camera halfTime"))
					halftime = screen;
				if (finished == null && Game.GameOverType == GameManager.GameOverTypes.Finished)
					finished = screen;
				if (lastShot == null && over && Line(screen, "FlyerLastShot(Clone)") != null)
					lastShot = screen;
			}
			Assert.Contains("FlyerText(Clone): textFieldStroke: " + T("{flyer_half_way}"), halftime);
			Assert.Contains("tfSession: 3/6", Line(halftime, "GameHUD"));
			Assert.Contains("camera happy", finished);
			Assert.Matches("shooter: Happy[1-3] \\| face face1_happy", finished);
			Assert.Contains("FlyerLastShot(Clone): textField: " + T("{flyer_last_shot}"), lastShot);
			Assert.Contains("camera finalSuperShotIntro", lastShot);
			Assert.Equal(12, shots);

			string reward = TestHost.Do("wait 1.2");
			Assert.Contains("| page RewardPage | popups PopupUnlocked", reward);
			// 600 stays below the 700 target seen in the HUD, so the character unlocks but pro
			// does not.
			Assert.Contains("tfCurrentScore: 600,", Line(reward, "RewardPage"));
			Assert.Contains(T("{unlocked_character}"), Line(reward, "PopupUnlocked"));
			Assert.DoesNotContain(T("{unlocked_pro}"), Line(reward, "PopupUnlocked"));
			Assert.True(PlayerData.PlayerUnlocked(1) && !PlayerData.ProUnlocked());
			log.Clean();
		}
	}

	[Fact]
	public void TimeRunningOutWhileAimingEndsSadWithoutUnlocks()
	{
		using (TestLog log = new TestLog())
		{
			TestHost.Boot();
			// The tutorial popup's own play button starts the session here instead of Space.
			TestHost.Do("click ButtonPlay", "wait 6", "click PopupTutorialSmall/ButtonPlay");
			// At 119.9 s the display already reads 00:00 while the game still waits for a shot;
			// one more second ends it with Timeout.
			string screen = TestHost.Do("wait 119.9");
			Assert.Contains("game Aiming", screen);
			Assert.Contains("tfTime: 00:00", Line(screen, "GameHUD"));
			screen = TestHost.Do("wait 1");
			Assert.Equal(GameManager.GameOverTypes.Timeout, Game.GameOverType);
			Assert.Contains("FlyerText(Clone): textFieldStroke: " + T("{flyer_time_up}"), screen);
			Assert.Contains("game HappySad", screen);
			Assert.Contains("camera happy", screen);
			Assert.Matches("shooter: Sad[12] \\| face face1_sad", screen);
			screen = TestHost.Do("wait 4");
			Assert.Contains("| page RewardPage | popups -", screen);
			Assert.Contains("tfTimeSaved: 00:00, tfTimeSavedScore: 0,", Line(screen, "RewardPage"));
			Assert.False(PlayerData.ProUnlocked());
			Assert.False(PlayerData.PlayerUnlocked(1));
			Assert.Contains("[audio] play courtyard_jingle_negative", log.Clean());
		}
	}

	[Fact]
	public void RewardsAddTimeAndModeBonusSaveTheBestUnlockProAtTheTargetAndContinueToStartPage()
	{
		using (TestLog log = new TestLog())
		{
			// A save with firstPlay off and an easy total of 100 is written first, then the game
			// boots on that same folder; Play then leads to a mode choice, hence the
			// ButtonBeginner click.
			string dir = TestHost.NewSaveDir();
			TestHost.FreshStatics();
			Host.Start("", dir);
			PlayerData.firstPlay = false;
			PlayerData.SetEasyTotalScore(100);
			PlayerData.Save();
			TestHost.Boot("", dir);
			TestHost.Do("click ButtonPlay", "click ButtonBeginner", "wait 6", "key Space");
			PlayToTheEnd();
			string screen = Host.Screen();
			// The time bonus is 200 points per second left, rounded down: 31.27 s gives 6254; with
			// a score of 800 the total is 800 + 6254 + 600 = 7654.
			int score = Game.Score, time = Mathf.FloorToInt(Game.GameplayTime * 200f), total = score + time + 600;
			Assert.True(score >= 700);
			Assert.Contains(string.Format("tfCurrentScore: {0}, tfTimeSavedLabel: {1}, tfTimeSaved: {2}, tfTimeSavedScore: {3}, "
				+ "tfModeBonusLabel: {4}, tfShots: 6, tfShotsScore: 100, tfModeBonusScore: 600, tfTotalScoreLabel: {5}, tfTotalScore: {6}, tfNewRecordLabel: {7}",
				score, T("{reward_timesaved}"), DALTETEC.Core.StringUtils.MillisecondsToTime(Game.GameplayTime, false), time,
				T("{reward_mode_bonus}"), T("{reward_total_score}"), total, T("{reward_new_record}")), Line(screen, "RewardPage"));
			// The stored easy total replaces the preset 100, which is why the new record label
			// shows.
			Assert.Equal(total, PlayerPrefs.GetInt("easy_ts"));

			screen = TestHost.Do("wait 1.2");
			Assert.Contains(T("{unlocked_pro}"), Line(screen, "PopupUnlocked"));
			Assert.Contains(T("{unlocked_character}"), Line(screen, "PopupUnlocked"));
			Assert.True(PlayerData.ProUnlocked() && PlayerData.PlayerUnlocked(1));
			// Nothing reaches the portal while the unlock popup is up.
			Assert.Empty(Outside.Board(1));

			// The sheet plays on once the popup has gone; the total goes to the portal, the button 2 s later.
			for (int i = 0; i < 200 && Outside.Board(1).Count == 0; i++)
				Host.Do("wait 0.1");
			Assert.Equal(new[] { total }, Outside.Board(1));
			// Space before the button appears does not leave the page.
			Assert.DoesNotContain("[btContinue]", TestHost.Do("wait 1.8", "key Space"));
			screen = TestHost.Do("wait 0.3");
			Assert.Contains("[btContinue] " + T("{continue}"), Line(screen, "RewardPage"));
			screen = TestHost.Do("key Space", "wait 6");
			Assert.StartsWith("== level startup | page StartPage | popups -", screen);
			Assert.Contains("[HighscoresButton], [HelpButton]", Line(screen, "NavBarInGame"));
			log.Clean();
		}
	}

	[Fact]
	public void PauseByKeyButtonOrBlurStopsBallClockSoundAndClicks()
	{
		using (TestLog log = new TestLog())
		{
			StartEasy();
			TestHost.AimAtBasket();
			// Pressing while paused by P does nothing; after the second P the held aim shoots at
			// once.
			string screen = TestHost.Do("key P", "press", "wait 1");
			Assert.Contains("| popups PopupPause", screen);
			Assert.Equal("PopupPause: TextField_Pause: " + T("{ingame_paused}") + ", [ResumeButton]", Line(screen, "PopupPause"));
			Assert.Contains("game Aiming", screen);
			Assert.DoesNotContain("play launch", log.Text);
			Assert.Contains("game Shot", TestHost.Do("key P", "press"));
			TestHost.Do("wait 1");

			Ball ball = TheBall;
			GameObject net = GameObject.Find("Cloth").transform.GetChild(0).gameObject;
			SurfaceReflection reflection = Object.FindObjectOfType<SurfaceReflection>();
			// Two pause routes, each with its own way back: the nav bar pause and play buttons,
			// and losing focus followed by the popup's resume button.
			foreach (string[] pair in new[] { new[] { "click NavBarInGame/PauseButton", "click NavBarInGame/PlayButton" }, new[] { "blur", "click ResumeButton" } })
			{
				screen = TestHost.Do(pair[0]);
				Vector3 at = ball.transform.position;
				float time = Game.GameplayTime;
				Assert.True(TimeManager.Instance.MasterSource.IsPaused);
				Assert.Contains("[PlayButton], [ExitButton]", Line(screen, "NavBarInGame"));
				Assert.False(net.activeSelf);
				Assert.False(reflection.enabled);
				TestHost.Do("wait 1");
				Assert.Equal(at, ball.transform.position);
				// Game time is frozen while paused; after resuming it drops below the paused
				// value, since it counts down.
				Assert.Equal(time, Game.GameplayTime);
				Assert.DoesNotContain(LevelRoot.Instance.GetComponentsInChildren<AudioSource>(), s => s.isPlaying);
				if (pair[0] == "blur")
					Assert.Contains("| popups PopupPause", TestHost.Do("focus", "wait 0.5"));  // focus back: still paused

				screen = TestHost.Do(pair[1], "wait 0.2");
				Assert.Contains("| popups -", screen);
				Assert.Contains("[PauseButton], [ExitButton]", Line(screen, "NavBarInGame"));
				Assert.NotEqual(at, ball.transform.position);
				Assert.True(Game.GameplayTime < time);
				Assert.True(net.activeSelf && reflection.enabled);
				Assert.Contains(LevelRoot.Instance.GetComponentsInChildren<AudioSource>(), s => s.isPlaying);
			}
			log.Clean();
		}
	}

	[Fact]
	public void ExitAsksFirstCancelPlaysOnConfirmReturnsToStartPage()
	{
		using (TestLog log = new TestLog())
		{
			StartEasy();
			string screen = TestHost.Do("click NavBarInGame/ExitButton");
			Assert.Contains("| popups PopupExit", screen);
			Assert.Equal("PopupExit: TextField_Quit: " + T("{ingame_quit}") + ", [ConfirmButton], [CancelButton]", Line(screen, "PopupExit"));
			float time = Game.GameplayTime;
			screen = TestHost.Do("click CancelButton", "wait 1");
			Assert.Contains("| page GameHUD | popups -", screen);
			// Cancel resumes play: over the one-second wait game time falls by more than 0.9 s.
			Assert.True(Game.GameplayTime < time - 0.9f);
			Assert.Contains("preview: arrow", TestHost.AimAtBasket());

			screen = TestHost.Do("click NavBarInGame/ExitButton", "click ConfirmButton", "wait 6");
			Assert.StartsWith("== level startup | page StartPage | popups -", screen);
			Assert.Contains("[HighscoresButton]", Line(screen, "NavBarInGame"));

			// Back on the start page, losing focus pauses the music and regaining it resumes it, as on first boot.
			TestHost.Do("blur");
			Assert.DoesNotContain(GameAudioManager.Instance.GetComponentsInChildren<AudioSource>(), s => s.isPlaying);
			TestHost.Do("focus");
			Assert.Contains(GameAudioManager.Instance.GetComponentsInChildren<AudioSource>(), s => s.isPlaying);
			log.Clean();
		}
	}
}
