/*
 * Tests the game's rules directly, without booting scenes. It covers stage XML parsing into
 * per-game-type lists, localized string lookup and placeholder substitution, the language taken
 * from the page address, saving and reloading progress, launch ballistics, time formatting,
 * state-machine transition order, and the UI page and popup stack with its pause. Tests that touch
 * shared statics start from Engine.Reset, and set ForcedLang or the save folder themselves.
 */
using System.Collections.Generic;
using DALTETEC.Core;
using UnityEngine;
using Xunit;

// The rules the menu and game jobs rest on, class by class.
public class RulesTests
{
	/// <summary>
	/// Builds one Stage element where only distance, bonus and obstacle height vary; the angle
	/// range, bonus timeout and the other two frequencies stay the same for every stage.
	/// </summary>
	static string Stage(string distance, string bonus, string height)
	{
		return "<Stage><PositionDistance>" + distance + "</PositionDistance><PositionAngle>-30;-28</PositionAngle>"
			+ "<BonusType>" + bonus + "</BonusType><BonusTimeout>3</BonusTimeout><ObstacleJumpingFrequency>-1</ObstacleJumpingFrequency>"
			+ "<ObstacleHeightFrequency>" + height + "</ObstacleHeightFrequency><ObstacleSitguyFrequency>-1</ObstacleSitguyFrequency></Stage>";
	}

	[Fact]
	public void StageDocumentGivesRangesBonusesAndAllFiveTypes()
	{
		// The PRO stage gains an ObstacleFirstFrequency element by replacing its closing tag. The
		// ids "TIME ATTACK" and "TRUE HELL" carry spaces, while the enum names use underscores.
		string xml = "<Stages>"
			+ "<GameType id=\"EASY\">" + Stage("5;8", "NONE", "-1") + Stage("6", "TIME", "-1") + "</GameType>"
			+ "<GameType id=\"PRO\">" + Stage("7", "TIME CURRENCY", "0.2;0.8").Replace("</Stage>", "<ObstacleFirstFrequency>2;4</ObstacleFirstFrequency></Stage>") + "</GameType>"
			+ "<GameType id=\"HELL\">" + Stage("7", "HELP_TRAIL", "0.5") + "</GameType>"
			+ "<GameType id=\"TIME ATTACK\">" + Stage("9", "CURRENCY", "-1") + "</GameType>"
			+ "<GameType id=\"TRUE HELL\">" + Stage("10", "TIME", "-1") + Stage("11", "TIME", "-1") + "</GameType>"
			+ "</Stages>";

		// The result is keyed by each game type's enum value cast to uint, holding that type's
		// stages in document order.
		Dictionary<uint, List<StageInfo>> stages = XMLLoader.LoadStageXML(null, xml);

		GameManager.GameTypes[] types = { GameManager.GameTypes.EASY, GameManager.GameTypes.PRO, GameManager.GameTypes.HELL,
			GameManager.GameTypes.TIME_ATTACK, GameManager.GameTypes.TRUE_HELL };
		Assert.Equal(new[] { 2, 1, 1, 1, 2 }, System.Array.ConvertAll(types, t => stages[(uint)t].Count));
		StageInfo easy = stages[(uint)GameManager.GameTypes.EASY][0];
		// A distance range "5;8" is expanded in whole steps, endpoints included: 5, 6, 7, 8. The
		// angle "-30;-28" likewise gives three values.
		Assert.Equal(new[] { 5f, 6f, 7f, 8f }, easy.PositionDistance);
		Assert.Equal(new[] { -30f, -29f, -28f }, easy.PositionAngle);
		Assert.Equal(new[] { GameManager.BonusTypes.NONE }, easy.BonusType);
		Assert.Equal(new[] { GameManager.BonusTypes.TIME }, stages[(uint)GameManager.GameTypes.EASY][1].BonusType);
		StageInfo pro = stages[(uint)GameManager.GameTypes.PRO][0];
		// The text lists only TIME and CURRENCY, yet the parsed PRO stage is expected to hold
		// HELP_TRAIL between them.
		Assert.Equal(new[] { GameManager.BonusTypes.TIME, GameManager.BonusTypes.HELP_TRAIL, GameManager.BonusTypes.CURRENCY }, pro.BonusType);
		// Frequency ranges are not expanded: "0.2;0.8" keeps just its two endpoints.
		Assert.Equal(new[] { 0.2f, 0.8f }, pro.ObstacleHeightFrequency);
		Assert.Equal(new[] { 2f, 4f }, pro.ObstacleFirstFrequency);
		Assert.Equal(new[] { GameManager.BonusTypes.HELP_TRAIL }, stages[(uint)GameManager.GameTypes.HELL][0].BonusType);
		Assert.Equal(new[] { GameManager.BonusTypes.CURRENCY }, stages[(uint)GameManager.GameTypes.TIME_ATTACK][0].BonusType);
		Assert.Equal(11f, stages[(uint)GameManager.GameTypes.TRUE_HELL][1].PositionDistance[0]);
	}

	[Fact]
	public void StringsAreFoundPerLanguageAndSymbolsReplaced()
	{
		Engine.Reset();
		LocalizationsManager.ForcedLang = null;
		LocalizationsManager.CurrentLanguage = "it";
		LocalizationsManager strings = new GameObject("Strings").AddComponent<LocalizationsManager>();
		strings.Xml = new TextAsset("<Localizations><Language id=\"en\"><play>Play</play><back>Back</back></Language>"
			+ "<Language id=\"it\"><play>Gioca</play></Language></Localizations>");
		strings.Initialize();

		Assert.Equal("Play", strings.FindSymbol("en", "play"));
		// A symbol missing from a language returns an empty string; there is no fallback to the
		// English entry.
		Assert.Equal("", strings.FindSymbol("it", "back"));
		Assert.Equal("", strings.FindSymbol("fr", "play"));
		// GetString uses the current language set above. Unknown symbols such as {back} in Italian
		// and {xyz} stay in the text, braces included, instead of becoming empty.
		Assert.Equal("Gioca ora, {back} {xyz}", strings.GetString("{play} ora, {back} {xyz}"));
		strings.ChangeLanguage("en");
		Assert.Equal("Play / Back", strings.GetString("{play} / {back}"));
	}

	[Fact]
	public void AddressGivesTheEmbeddedLanguage()
	{
		Engine.Reset();
		LocalizationsManager.ForcedLang = null;
		GameObject go = new GameObject("LanguageSelector");
		go.AddComponent<LocalizationUtils>();
		go.AddComponent<LocalizationsManager>();
		LanguageSelector selector = go.AddComponent<LanguageSelector>();

		Application.srcValue = "http://host/game?mc_lang=it";
		Assert.Equal("it", selector.EmbeddedLanguage);
		// talbeza_lang wins over mc_lang, even though mc_lang comes later in the query.
		Application.srcValue = "http://host/game?x=1&talbeza_lang=de&mc_lang=it";
		Assert.Equal("de", selector.EmbeddedLanguage);
		// A parameter named plain "lang" is not read, so the result falls back to "en".
		Application.srcValue = "http://host/game?lang=it";
		Assert.Equal("en", selector.EmbeddedLanguage);
		// ForcedLang overrides the address; it is cleared again below so later tests read the
		// address.
		LocalizationsManager.ForcedLang = "en";
		Application.srcValue = "http://host/game?mc_lang=it";
		Assert.Equal("en", selector.EmbeddedLanguage);
		LocalizationsManager.ForcedLang = null;
	}

	[Fact]
	public void ProgressSavedIsLoadedBack()
	{
		Engine.Reset();
		Application.persistentDataPath = TestHost.NewSaveDir();
		PlayerData.Reset();
		PlayerData.firstPlay = false;
		PlayerData.UnlockPro();
		PlayerData.UnlockTimeAttack();
		PlayerData.UnlockPlayer(3);
		PlayerData.playerId = 3;
		PlayerData.SetCurrentScene(2);
		PlayerData.SetHellTotalScore(1234);
		PlayerData.SetFirstTutorialShown();
		PlayerData.HasPlayedTrueHell = true;
		PlayerData.Save();

		Engine.Reset();  // forgets the values in memory: the next read comes from the file
		PlayerData.Reset();
		// The scene and score are zeroed before loading, so the 2 and 1234 asserted below can only
		// come from the file.
		PlayerData.SetCurrentScene(0);
		PlayerData.SetHellTotalScore(0);
		PlayerData.Load();

		Assert.False(PlayerData.firstPlay);
		Assert.True(PlayerData.ProUnlocked() && PlayerData.TimeAttackUnlocked());
		Assert.False(PlayerData.HellUnlocked() || PlayerData.TrueHellUnlocked());
		// UnlockPlayer(3) sets index 3; index 0 is unlocked without any call in this test.
		Assert.Equal(new[] { 1, 0, 0, 1, 0, 0 }, PlayerData.playersUnlocked);
		Assert.Equal(3, PlayerData.playerId);
		Assert.Equal(2, PlayerData.GetCurrentScene());
		Assert.Equal(1234, PlayerData.GetHellTotalScore());
		Assert.True(PlayerData.FirstTutorialShown() && PlayerData.HasPlayedTrueHell);
	}

	[Fact]
	public void LaunchPeaksAtTargetAndFallsThroughHeight()
	{
		Vector3 start = new Vector3(0, 1, 0), target = new Vector3(3, 4, 2);
		Vector3 vel = Utils.ComputeStartVel(start, target);
		// Time to the apex: the vertical speed divided by gravity's magnitude, since gravity.y is
		// negative.
		float top = vel.y / -Physics.gravity.y;

		Vector3 peak = Utils.PredictTrajectoryAtTime(start, vel, top);
		// ComputeStartVel aims so that the target is the top of the arc, not merely a point on it.
		Assert.True((peak - target).magnitude < 1e-3f);
		Assert.True(Utils.PredictTrajectoryAtTime(start, vel, top * 0.9f).y < target.y);
		Assert.True(Utils.PredictTrajectoryAtTime(start, vel, top * 1.1f).y < target.y);

		// Starting at y 1, the arc crosses y 2 both rising and falling; the result is the falling
		// crossing.
		Vector3? fall = Utils.PredictPosByY(start, vel, 2);
		Assert.True(fall.HasValue);
		Assert.Equal(2f, fall.Value.y, 3);
		Assert.True(fall.Value.x > target.x && fall.Value.z > target.z);  // past the top: the falling branch
		// A height of 4.5 lies above the apex at 4, so no position exists and null comes back.
		Assert.Null(Utils.PredictPosByY(start, vel, 4.5f));
	}

	[Fact]
	public void TimeShowsMinutesAndSeconds()
	{
		// The argument is in seconds: 120 gives "02:00". 65.99 gives "01:05", so seconds are
		// truncated, not rounded; true adds hundredths.
		Assert.Equal("02:00", StringUtils.MillisecondsToTime(120, false));
		Assert.Equal("01:05", StringUtils.MillisecondsToTime(65.99f, false));
		Assert.Equal("00:07.25", StringUtils.MillisecondsToTime(7.25f, true));
	}

	class Machine : DALTETEC.Core.FSM.Object<Machine, int>
	{
		public List<string> calls = new List<string>();

		public Machine()
		{
			for (int s = 1; s <= 2; s++)
			{
				// The for variable is shared by every iteration, so each lambda needs its own
				// copy; without it all three callbacks would log state 3.
				int state = s;
				AddState(state, (m, t) => m.calls.Add("enter" + state), (m, t) => m.calls.Add("exec" + state), (m, t) => m.calls.Add("exit" + state));
			}
		}
	}

	[Fact]
	public void StateChangeExitsThenEnters()
	{
		Machine m = new Machine();
		m.State = 1;
		m.Update();
		m.State = 2;
		// Setting State runs enter at once, Update runs exec, and a change runs the old state's
		// exit before the new state's enter.
		Assert.Equal(new[] { "enter1", "exec1", "exit1", "enter2" }, m.calls);
		Assert.Equal(2, m.State);
	}

	class Receiver : MonoBehaviour
	{
		public List<string> got = new List<string>();
		void OnShow(UIPopup p) { got.Add("show " + p.name); }
		void OnHide(UIPopup p) { got.Add("hide " + p.name); }
		void OnEnter(UIPage p) { got.Add("enter " + p.name); }
		void OnExit(UIPage p) { got.Add("exit " + p.name); }
	}

	[Fact]
	public void PopupStackPausesWhileAPausingPopupIsIn()
	{
		Engine.Reset();
		TimeManager time = new GameObject("Managers").AddComponent<TimeManager>();
		GameObject root = new GameObject("UIRoot");
		List<string> got = new List<string>();
		foreach (string name in new[] { "PageA", "PageB", "Pause", "Note" })
		{
			GameObject go = new GameObject(name);
			go.transform.parent = root.transform;
			if (name.StartsWith("Page"))
				go.AddComponent<UIPage>();
			else
				go.AddComponent<UIPopup>().pausesGame = name == "Pause";
			// All four receivers share one list, so it records the global order of page and popup
			// messages.
			go.AddComponent<Receiver>().got = got;
		}
		UIManager2 ui = root.AddComponent<UIManager2>();

		ui.GoToPage("PageA");
		ui.GoToPage("PageB");
		Assert.Equal("PageB", ui.ActivePageName);
		Assert.False(root.transform.Find("PageA").gameObject.activeSelf);

		// Pushing a pausing popup pauses the master time source and sets timeScale to 0. Note,
		// which does not pause, keeps that pause in place when pushed on top.
		ui.PushPopup("Pause");
		ui.PushPopup("Note");
		Assert.True(time.MasterSource.IsPaused);
		Assert.Equal(0f, Time.timeScale);
		Assert.Equal("Note", ui.FrontPopup.name);
		// BringPopupToFront returns whether the popup was in the stack, and it sends no show or
		// hide message.
		Assert.True(ui.BringPopupToFront("Pause"));
		Assert.False(ui.BringPopupToFront("Nothing"));
		Assert.Equal("Pause", ui.FrontPopup.name);

		// Pops Pause, which is at the front after the reorder. With no pausing popup left, the
		// pause lifts and timeScale returns to 1.
		ui.PopPopup();
		Assert.False(ui.IsPopupInStack("Pause"));
		Assert.True(ui.IsPopupInStack("Note"));
		Assert.False(time.MasterSource.IsPaused);
		Assert.Equal(1f, Time.timeScale);
		ui.PushPopup("Pause");
		// ClearPopups hides from the front down, so "hide Pause" comes before "hide Note" in the
		// list below.
		ui.ClearPopups();
		Assert.Null(ui.FrontPopup);
		Assert.False(time.MasterSource.IsPaused);
		Assert.Equal(new[] { "enter PageA", "exit PageA", "enter PageB", "show Pause", "show Note", "hide Pause", "show Pause", "hide Pause", "hide Note" }, got);
	}
}
