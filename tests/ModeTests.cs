using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;
using Xunit;

// The game modes and events of issue 6 (Time Attack, True Hell, super shot, obstacles), played as a person
// would: a save with the mode open, a mode button, then mouse and press; read the screen, the log and the state.
public class ModeTests
{
	static GameManager Game { get { return Manager<GameManager>.Get(); } }

	static CameraManager.CamStates Cam { get { return Manager<CameraManager>.Get().CamState; } }

	static string T(string symbol) { return Manager<LocalizationsManager>.Get().GetString(symbol); }

	static string Line(string screen, string name) { return ScreenText.Line(screen, name); }

	// A save of an earlier run (Play pressed, reminder seen) with `unlock` done, then booted.
	static string Boot(System.Action unlock = null)
	{
		string dir = TestHost.Progress(() =>
		{
			PlayerData.SetFirstTutorialShown();
			if (unlock != null)
				unlock();
		});
		TestHost.Boot("", dir);
		return dir;
	}

	// A stage document for one mode; a stage is "distance angle jumping height sitguy" in the data's units.
	static string Stages(string mode, params string[] stages)
	{
		StringBuilder sb = new StringBuilder("<Stages><GameType id=\"" + mode + "\">");
		foreach (string stage in stages)
		{
			string[] v = stage.Split(' ');
			sb.Append("<Stage><PositionDistance>" + v[0] + "</PositionDistance><PositionAngle>" + v[1] + "</PositionAngle>")
				.Append("<BonusType>NONE</BonusType><BonusTimeout>-1</BonusTimeout>")
				.Append("<ObstacleJumpingFrequency>" + v[2] + "</ObstacleJumpingFrequency><ObstacleHeightFrequency>" + v[3])
				.Append("</ObstacleHeightFrequency><ObstacleSitguyFrequency>" + v[4] + "</ObstacleSitguyFrequency></Stage>");
		}
		return sb.Append("</GameType></Stages>").ToString();
	}

	static bool Aiming() { return Game.GameState == GameManager.GameStates.Aiming; }

	// The next shot: waits for the aim and the camera's slide, aims at the hoop (or `missBy` short of it) and
	// presses; `inFlight` runs once the ball is on its way. Returns the clock's biggest one-frame rise meanwhile.
	static float Shoot(float missBy = 0f, System.Action inFlight = null)
	{
		TestHost.Until(Aiming);
		TestHost.Do("wait 1");
		TestHost.AimAtBasket(missBy);
		TestHost.Do("press");
		if (inFlight != null)
			inFlight();
		float rise = 0f;
		for (int i = 0; i < 1200 && Game.GameState == GameManager.GameStates.Shot; i++)
		{
			float before = Game.GameplayTime;
			Host.Do("wait 0.016");
			rise = Mathf.Max(rise, Game.GameplayTime - before);
		}
		return rise;
	}

	static float Distance()
	{
		Vector3 d = GameObject.FindGameObjectWithTag("Basket").transform.position - Game.PlayerPosition;
		d.y = 0;
		return d.magnitude;
	}

	static int Count(string log, string text)
	{
		return (log.Length - log.Replace(text, "").Length) / text.Length;
	}

	// Counts the stopped shots that the opponents report to the level root.
	class Probe : MonoBehaviour
	{
		public int obstacles;
		void OnObstacle(GameObject opponent) { obstacles++; }
	}

	static string Saved(string dir) { return File.ReadAllText(Path.Combine(dir, "playerprefs.txt")); }

	[Fact]
	public void TimeAttackAddsTimePerBasketCyclesItsStagesAndEndsOnRewardsThatUnlockTrueHellAndCharacter4()
	{
		using (TestLog log = new TestLog())
		{
			string dir = Boot(PlayerData.UnlockTimeAttack);
			Game.StageInfoXMLText = Stages("TIME ATTACK", "40 90 -1 -1 -1", "70 60 -1 -1 -1");
			string screen = TestHost.Do("click ButtonPlay", "click ButtonTimeAttack", "wait 6");
			Assert.StartsWith("== level level_2 | page BlankPage | popups PopupTutorialSmall", screen);
			Assert.Contains("TextField_Small: " + T("{tutorial_timeattack}"), screen);
			Assert.Contains("HasPlayedTimeAttack=1", Saved(dir));
			screen = TestHost.Do("click ButtonPlay");
			Assert.Contains("tfTargetScore: /2000", screen);
			Assert.Contains("tfTime: 00:30", screen);

			// Each basket adds 5.5 s (the flyer says +5); the two stages (4 and 7 from the hoop) come round again.
			while (Game.Score < 2000 || Game.GetSession() <= 5)
			{
				TestHost.Until(Aiming);
				bool super = Game.SuperShot;
				if (!super)
					Assert.Equal(Game.GetSession() % 2 == 1 ? 4f : 7f, Distance(), 1);
				int score = Game.Score;
				float rise = Shoot();
				Assert.True(Game.Score > score, "missed at: " + Host.Screen());
				if (!super)
				{
					Assert.InRange(rise, 5.45f, 5.5f);
					Assert.Contains("FlyerSmall(Clone): textField: +5 " + T("{flyer_time_bonus}"), Host.Screen());
				}
			}

			// A basket as the clock runs out clears a timeout already declared, and play goes on.
			for (TestHost.Until(Aiming); Game.SuperShot; TestHost.Until(Aiming))
				Shoot();
			int session = Game.GetSession();
			Shoot(0f, () =>
			{
				Game.GameplayTime = 0.1f;
				typeof(GameManager).GetField("gameOverType", BindingFlags.NonPublic | BindingFlags.Instance)
					.SetValue(Game, GameManager.GameOverTypes.Timeout);
			});
			Assert.Equal(GameManager.GameOverTypes.None, Game.GameOverType);
			TestHost.Until(Aiming);
			Assert.Equal(session + 1, Game.GetSession());

			// Under 11 s the time is red and `seconds` ticks once a whole second; then time is up.
			Assert.Equal(Color.red, Game.gameHUD.tfTime.GetComponent<UITextField>().color);
			int ticks = Count(log.Text, "[audio] play seconds");
			float from = Game.GameplayTime;
			TestHost.Do("wait 2");
			Assert.Equal((int)from - (int)Game.GameplayTime, Count(log.Text, "[audio] play seconds") - ticks);
			screen = TestHost.Until(() => Game.GameOverType == GameManager.GameOverTypes.Finished);
			Assert.Contains("FlyerText(Clone): textFieldStroke: " + T("{flyer_time_up}"), screen);

			// The final super shot, then the rewards: no time-saved lines; True Hell and character 4 unlocked.
			TestHost.Until(() => Cam == CameraManager.CamStates.finalSuperShot);
			Shoot(2f);
			screen = TestHost.Until(() => Manager<UIManager2>.Get().IsPopupInStack("PopupUnlocked"));
			Assert.Contains("| page RewardPage |", screen);
			Assert.DoesNotContain("tfTimeSaved", screen);
			Assert.Contains("PopupUnlocked: TextFieldBoth: " + T("{unlocked_truehell}"), screen);
			Assert.True(PlayerData.TrueHellUnlocked() && PlayerData.PlayerUnlocked(4));

			// The Time Attack tutorial showed once: the next game asks for Space only.
			TestHost.Until(() => GameObject.Find("btContinue") != null, 15);
			screen = TestHost.Do("click btContinue", "wait 6", "click ButtonTimeAttack", "wait 6");
			Assert.DoesNotContain(T("{tutorial_timeattack}"), screen);
			Assert.Contains("TextField_ToContinue: " + T("{spacebar_continue}"), screen);

			// Left to run out, that game too ticks its last ten seconds.
			int before = Count(log.Text, "[audio] play seconds");
			TestHost.Do("key Space");
			TestHost.Until(() => Game.GameOverType == GameManager.GameOverTypes.Finished, 40);
			Assert.Equal(10, Count(log.Text, "[audio] play seconds") - before);
			log.Clean();
		}
	}

	[Fact]
	public void TrueHellClockRunsOnlyWhileAimingResetsOnEachBasketAndElevenShotsUnlockCharacter5()
	{
		using (TestLog log = new TestLog())
		{
			string dir = Boot(PlayerData.UnlockTrueHell);
			Game.StageInfoXMLText = Stages("TRUE HELL", "40 80 -1 -1 -1", "50 100 -1 -1 -1");
			string screen = TestHost.Do("click ButtonPlay", "click ButtonTrueHell", "wait 6");
			Assert.StartsWith("== level level_3 | page BlankPage | popups PopupTutorialSmall", screen);
			Assert.Contains("TextField_Small: " + T("{tutorial_hell}"), screen);
			Assert.Contains("HasPlayedTrueHell=1", Saved(dir));
			screen = TestHost.Do("click ButtonPlay");
			Assert.Contains("tfTime: 00:05", screen);
			Assert.False(Game.gameHUD.tfTargetScore.activeSelf);
			Assert.Equal(5.8f, Game.GameplayTime);

			// The clock runs while aiming (after the first slide-in, outside a super shot); a basket sets it to 5.5 s
			// and it stands still until the next aim.
			while (Game.GetSession() <= 10)
			{
				TestHost.Until(Aiming);
				float aiming = Game.GameplayTime;
				TestHost.Do("wait 0.5");
				Assert.True(Game.GameplayTime < aiming || Game.SuperShot || Game.GetSession() == 1);
				int score = Game.Score;
				Shoot();
				Assert.True(Game.Score > score, "missed at: " + Host.Screen());
				if (!Game.SuperShot)
				{
					Assert.Equal(5.5f, Game.GameplayTime);
					TestHost.Do("wait 0.5");
					Assert.Equal(5.5f, Game.GameplayTime);
				}
			}

			// Time up ends the game: the final super shot, then the rewards without target or time saved.
			screen = TestHost.Until(() => Game.GameOverType == GameManager.GameOverTypes.Finished);
			Assert.Contains(T("{flyer_time_up}"), screen);
			TestHost.Until(() => Cam == CameraManager.CamStates.finalSuperShot);
			Shoot(2f);
			screen = TestHost.Until(() => Manager<UIManager2>.Get().IsPopupInStack("PopupUnlocked"));
			Assert.Contains("| page RewardPage |", screen);
			Assert.Null(GameObject.Find("tfTargetScore"));
			Assert.DoesNotContain("tfTimeSaved", screen);
			Assert.Contains("PopupUnlocked: TextFieldChar: " + T("{unlocked_character}"), screen);
			Assert.True(PlayerData.PlayerUnlocked(5));
			log.Clean();
		}
	}

	[Fact]
	public void FourBasketsInARowGiveASlowMotionSuperShotKeepingTheComboAndTheFinalOneEndsOnRewards()
	{
		using (TestLog log = new TestLog())
		{
			Boot();
			string plain = "50 90 -1 -1 -1";
			Game.StageInfoXMLText = Stages("EASY", plain, plain, plain, "50 90 -1 -1 60", plain, plain, plain, plain);
			TestHost.Do("click ButtonPlay", "click ButtonBeginner", "wait 6", "key Space");
			for (int i = 0; i < 3; i++)
				Shoot();
			Assert.StartsWith("court: PlayerBasketRotation ", Line(TestHost.Until(() => Aiming() && Game.GetSession() == 4), "court"));
			Shoot();
			AudioSource music = null;
			foreach (AudioSource source in GameAudioManager.Instance.GetComponentsInChildren<AudioSource>())
				if (source.loop)
					music = source;
			Assert.True(music.isPlaying);
			int combo = Game.ComboCounter;
			Assert.Equal(5, combo);

			// Not on the last stage: the bonus shot's flyer, music off, `last_chance`, intro camera and film bars;
			// the opponent is gone.
			string screen = TestHost.Until(() => Cam == CameraManager.CamStates.finalSuperShotIntro);
			Assert.Contains("FlyerLastShot(Clone): textField: " + T("{flyer_bonus_shot}"), screen);
			Assert.Equal("court: film bars", Line(screen, "court"));
			Assert.False(music.isPlaying);
			Assert.Contains("[audio] play last_chance", log.Text);

			// The super-shot stage: 20 straight in front of the hoop, no bonus, the clock held; slow motion in flight.
			TestHost.Until(Aiming);
			Assert.Equal(0f, Game.PlayerPosition.x, 2);
			Assert.Equal(20f, Distance(), 1);
			Assert.False(Game.gameHUD.bonus.activeSelf);
			float time = Game.GameplayTime;
			Shoot(2f, () =>
			{
				screen = TestHost.Until(() => TimeManager.Instance.MasterSource.TimeMultiplier == 0.35f, 3);
				Assert.Contains("camera followSuperShot", screen);
				Assert.Contains("slow motion x0.35", screen);
				Assert.Equal(0.02f * 0.35f, Time.fixedDeltaTime, 5);
			});
			Assert.Equal(time, Game.GameplayTime);
			Assert.Equal(combo, Game.ComboCounter);

			// Missed, play goes on: the halftime it held back, then stage 5 and four more baskets to the last stage.
			TestHost.Until(() => Cam == CameraManager.CamStates.halfTime);
			TestHost.Until(Aiming);
			Assert.Equal(5, Game.GetSession());
			for (int i = 0; i < 4; i++)
				Shoot();
			screen = TestHost.Until(() => Cam == CameraManager.CamStates.finalSuperShotIntro);
			Assert.Equal(GameManager.GameOverTypes.Finished, Game.GameOverType);
			Assert.Contains("FlyerLastShot(Clone): textField: " + T("{flyer_last_shot}"), screen);

			int score = Game.Score;
			combo = Game.ComboCounter;
			Shoot();
			Assert.Contains(Game.Score - score, new[] { 150, 300 });
			Assert.Equal(combo, Game.ComboCounter);
			Assert.Contains("[audio] play fireworks", log.Text);
			TestHost.Until(() => Manager<UIManager2>.Get().ActivePageName == "RewardPage");
			log.Clean();
		}
	}

	[Fact]
	public void EachOpponentShowsOnItsStagesAndActsAndAStoppedShotBringsTheObstacleCamera()
	{
		using (TestLog log = new TestLog())
		{
			Boot();
			Game.StageInfoXMLText = Stages("EASY", "50;80 60;120 -1 0.5;3 -1", "50 90 0.5;30 -1 -1", "50 90 -1 -1 0.5;30",
				"50 90 60 -1 -1", "50 90 -1 -1 -1", "50 90 -1 -1 -1");
			TestHost.Do("click ButtonPlay", "click ButtonBeginner", "wait 6", "key Space");
			Transform hoop = GameObject.FindGameObjectWithTag("BasketUpDownRoot").transform;
			Transform basket = GameObject.FindGameObjectWithTag("BasketRoot").transform;
			PlayerJumpingAnimation jumper = Object.FindObjectOfType<PlayerJumpingAnimation>();
			Animation hanger = Object.FindObjectOfType<PlayerBasketUpDownAnimation>().player.animation;
			GameObject shooter = Object.FindObjectOfType<PlayersManager>().playerGo;

			// Stage 1: the hanger pulls the hoop down; each shot it stops is reported and brings (by chance) the obstacle
			// camera, the hanger celebrates, the shooter is out of the picture and the clock and the next shot wait for it.
			Assert.Matches("^court: PlayerBasketUpDown \\w+$", Line(TestHost.Until(Aiming), "court"));
			Probe probe = LevelRoot.Instance.gameObject.AddComponent<Probe>();
			Vector3 spot = Vector3.zero;
			for (int tries = 0; Cam != CameraManager.CamStates.obstacle; tries++)
			{
				Assert.True(tries < 4, "no obstacle camera");
				TestHost.Until(() => hoop.localPosition.y < 1f);
				spot = Game.PlayerPosition;
				Shoot(1.5f);
				TestHost.Until(() => Cam == CameraManager.CamStates.obstacle || hanger.IsPlaying("AttachToBasketStay"));
				Assert.Equal(tries + 1, probe.obstacles);
			}
			Assert.Contains("[audio] play lower_basket", log.Text);
			Assert.Contains("court: PlayerBasketUpDown OpponentHappy", Host.Screen());
			Assert.False(shooter.activeSelf);
			float time = Game.GameplayTime;
			TestHost.Do("wait 2");
			Assert.Equal(CameraManager.CamStates.obstacle, Cam);
			Assert.Equal(time, Game.GameplayTime);
			TestHost.Until(() => Cam == CameraManager.CamStates.cameraTest && Aiming(), 1);
			Assert.True(shooter.activeSelf);
			Assert.Equal(spot, Game.PlayerPosition);  // the stopped shot is repeated from its spot
			Assert.Equal(1, Game.GetSession());
			TestHost.Until(() => hoop.localPosition.y < 1f);
			TestHost.Until(() => hoop.localPosition.y > 1.9f);
			Shoot();

			// Stage 2: the jumper alone, springing up between shooter and hoop.
			Assert.Equal("court: PlayerJumping JumpingStay", Line(TestHost.Until(() => Aiming() && Game.GetSession() == 2), "court"));
			TestHost.Until(() => jumper.transform.position.y > 1f);
			Assert.Contains("[audio] play big_spring", log.Text);
			TestHost.Until(() => jumper.transform.position.y == 0f);
			Shoot();

			// Stage 3: the sitter alone, turning the basket round and back with a shot on its way that hits no body (only
			// the jumper's stops a ball); the stopped shot is repeated until one scores, and the sitter is gone at halftime.
			Assert.Equal("court: PlayerBasketRotation RotatingBasketStay", Line(TestHost.Until(() => Aiming() && Game.GetSession() == 3), "court"));
			Animation sitter = Object.FindObjectOfType<PlayerBasketRotationAnimation>().player.animation;
			TestHost.Until(() => sitter.IsPlaying("RotatingBasket"));
			TestHost.AimAtBasket();
			TestHost.Do("press");
			TestHost.Until(() => Mathf.Abs(basket.rotation.eulerAngles.y - 90f) > 90f);
			Assert.Contains("[audio] play turn_basket01", log.Text);
			TestHost.Until(() => Mathf.Abs(basket.rotation.eulerAngles.y - 90f) < 0.1f);
			Assert.Contains("[audio] play turn_basket02", log.Text);
			Assert.DoesNotContain("[audio] play interception", log.Text);
			string screen = null;
			for (int tries = 0; Cam != CameraManager.CamStates.halfTime; tries++)
			{
				Assert.True(tries < 4, "no halftime");
				screen = TestHost.Until(() => Cam == CameraManager.CamStates.halfTime || Aiming());
				if (Aiming())
					Shoot();
			}
			Assert.Null(Line(screen, "court"));

			// Stage 4: the jumper shows again and is gone when the time is up.
			Assert.StartsWith("court: PlayerJumping ", Line(TestHost.Until(() => Aiming() && Game.GetSession() == 4), "court"));
			Game.GameplayTime = 0.05f;
			Assert.Null(Line(TestHost.Until(() => Cam == CameraManager.CamStates.happy), "court"));
			log.Clean();
		}
	}
}
