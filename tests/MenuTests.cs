/*
 * These menu tests use xUnit and drive the game through TestHost. Boot starts it, optionally with
 * an address and a save folder. Do runs clicks, waits and keys, then returns a screen dump, which
 * Line splits by object name. Tests that open a TestLog read its text and call Clean before the
 * using block disposes it. Each save folder from NewSaveDir or Progress can be passed to Boot
 * again, so a later boot reads what an earlier run saved.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The menu jobs, typed as a person would: boot, click, wait, then read the screen, the log and the save.
public class MenuTests
{
	/// <summary>
	/// Expected texts go through the localization manager, so they follow whichever language is
	/// loaded, not a fixed string.
	/// </summary>
	static string T(string symbol) { return Manager<LocalizationsManager>.Get().GetString(symbol); }

	/// <summary>
	/// A null result means the named object has no line on the screen, as for a hidden language
	/// selector or nav bar.
	/// </summary>
	static string Line(string screen, string name) { return ScreenText.Line(screen, name); }

	/// <summary>
	/// The Play test attaches Probe under the level root. The list keeps every firstTime argument
	/// in the order the calls arrive.
	/// </summary>
	class Probe : MonoBehaviour
	{
		public List<bool> started = new List<bool>();
		/// <summary>
		/// Unity calls this by message name. No code in this document calls it directly.
		/// </summary>
		void OnStartPageStarted(bool firstTime) { started.Add(firstTime); }
	}

	[Fact]
	public void BootAddsManagersOnceAndReturningToStartupAddsNoSecond()
	{
		using (TestLog log = new TestLog())
		{
			TestHost.Boot();
			// Exactly one object tagged Managers exists after boot. The assertion after the trip
			// back to startup checks this count again.
			Assert.Single(GameObject.FindGameObjectsWithTag("Managers"));
			Assert.Null(GameObject.Find("SplashQuad"));
			Assert.Equal("Play", T("{play}"));

			// Play and six seconds lead to the start page. From there, exit and confirm return to
			// the startup level.
			TestHost.Do("click ButtonPlay", "wait 6");
			string screen = TestHost.Do("click NavBarInGame/ExitButton", "click ConfirmButton", "wait 6");

			Assert.StartsWith("== level startup | page StartPage | popups -", screen);
			Assert.Single(GameObject.FindGameObjectsWithTag("Managers"));
			log.Clean();
		}
	}

	[Fact]
	public void LanguagePopupChangesTextsAndFlagAndTracksSwitches()
	{
		using (TestLog log = new TestLog())
		{
			// The address query picks Italian, so after Cancel the Play button still reads Gioca.
			TestHost.Boot("http://host/game?mc_lang=it");
			Assert.Contains("| popups PopupLanguage", TestHost.Do("click FlagButton"));
			string screen = TestHost.Do("click PopupLanguage/CancelButton");
			Assert.Contains("| popups -", screen);
			Assert.Contains("[ButtonPlay] Gioca", screen);

			// Choosing the English flag closes the popup and switches both button texts. The click
			// is also logged as a tracking event.
			screen = TestHost.Do("click FlagButton", "click en");
			Assert.Contains("| popups -", screen);
			Assert.Contains("[ButtonPlay] Play, [ButtonMoregames] More games", screen);
			Assert.Contains("basketballjamshots_click_en_flag", log.Text);

			// Going back to the address language shows the Italian flag and logs a
			// return-to-original event instead of a flag click.
			screen = TestHost.Do("click FlagButton", "click it");
			Assert.Contains("[ButtonPlay] Gioca, [ButtonMoregames] Altri giochi", screen);
			Assert.Equal("LanguageSelector: [FlagButton] flag it", Line(screen, "LanguageSelector"));
			Assert.Contains("basketballjamshots_return_to_original_language", log.Clean());
		}
	}

	[Fact]
	public void SwitchSelectorAlternatesEnglishAndAddressLanguage()
	{
		TestHost.Boot("http://host/game?mc_lang=it");
		// SWITCH makes each flag click toggle the language with no popup. The flag shows the
		// language the next click selects: with English on screen it reads it, with Italian it
		// reads en.
		Object.FindObjectOfType<LanguageSelector>().SelectorType = LanguageSelector.Type.SWITCH;

		string screen = TestHost.Do("click FlagButton");
		Assert.Contains("| popups -", screen);
		Assert.Contains("[ButtonPlay] Play", screen);
		Assert.Equal("LanguageSelector: [FlagButton] flag it", Line(screen, "LanguageSelector"));

		screen = TestHost.Do("click FlagButton");
		Assert.Contains("[ButtonPlay] Gioca", screen);
		Assert.Equal("LanguageSelector: [FlagButton] flag en", Line(screen, "LanguageSelector"));
	}

	[Fact]
	public void ForcedAndUnknownCodesGiveEnglishWithoutSelector()
	{
		using (TestLog log = new TestLog())
		{
			// A kr code gives English texts, no selector line and a version-only event. Boot
			// returns the first screen, so no Do call is needed.
			string screen = TestHost.Boot("http://host/game?mc_lang=kr");
			Assert.Contains("[ButtonPlay] Play", screen);
			Assert.Null(Line(screen, "LanguageSelector"));
			Assert.Contains("basketballjamshots_kr_version_only", log.Text);

			// A different query key with the unknown code zz also falls back to English without a
			// selector, but logs a non-English event instead.
			screen = TestHost.Boot("http://host/game?talbeza_lang=zz");
			Assert.Contains("[ButtonPlay] Play", screen);
			Assert.Null(Line(screen, "LanguageSelector"));
			Assert.Contains("basketballjamshots_non_en", log.Clean());
		}
	}

	[Fact]
	public void PlayStartsEasyGameFirstThenOpensStartPage()
	{
		// A fresh folder means no saved progress, so the first Play skips the start page.
		string dir = TestHost.NewSaveDir();
		TestHost.Boot("", dir);
		// Play first shows LoadingPage. After six seconds the easy level_1 is running.
		Assert.Contains("| page LoadingPage |", TestHost.Do("click ButtonPlay"));
		string screen = TestHost.Do("wait 6");
		Assert.StartsWith("== level level_1", screen);
		Assert.Contains("| mode EASY |", screen);

		// Booting the same folder again shows the first run was saved: Play now opens the start
		// page. The probe then gets exactly one call, with true.
		TestHost.Boot("", dir);
		GameObject probe = new GameObject("Probe");
		probe.transform.parent = LevelRoot.Instance.transform;
		List<bool> started = probe.AddComponent<Probe>().started;
		screen = TestHost.Do("click ButtonPlay");
		Assert.StartsWith("== level startup | page StartPage |", screen);
		Assert.Equal(new[] { true }, started);
	}

	[Fact]
	public void MoreGamesAndPortalLogoOpenThePageAndTrack()
	{
		using (TestLog log = new TestLog())
		{
			TestHost.Boot();
			TestHost.Do("click ButtonMoregames", "click PresentationPage/ButtonNorronor");

			string text = log.Clean();
			// Split yields one more piece than there are matches, so two window opens give three
			// pieces and a count of 2.
			Assert.Equal(2, text.Split("[page] window.open(").Length - 1);
			Assert.Contains("[track] http://ads.example/track/basketballjamshots_moregames_button", text);
			Assert.Contains("[track] http://ads.example/track/basketballjamshots_norronorlogo_button", text);
		}
	}

	[Fact]
	public void ArrowsWrapAndLockedCharacterDisablesModes()
	{
		// Progress builds a save with only Pro unlocked, then boots from it.
		TestHost.Boot("", TestHost.Progress(PlayerData.UnlockPro));
		string page = Line(TestHost.Do("click ButtonPlay"), "StartPage");
		// Character names count from 1 while unlock texts count from 0, so character 1 pairs with
		// look_0.
		Assert.Contains("TfPlayerName: " + T("{character_name_1}") + ", TfUnlockText: " + T("{unlock_character_look_0}"), page);
		Assert.DoesNotContain("(Lock_Player)", page);

		// Left from the first character wraps to character 6. It is locked, so both mode buttons
		// are disabled, and clicking Beginner leaves the player on the startup start page.
		page = Line(TestHost.Do("click ButtonArrowLeft"), "StartPage");
		Assert.Contains("TfPlayerName: " + T("{character_name_6}") + ", TfUnlockText: " + T("{unlock_character_look_5}"), page);
		Assert.Contains("(Lock_Player)", page);
		Assert.Contains("[ButtonBeginner] Beginner (disabled)", page);
		Assert.Contains("[ButtonPro] Pro (disabled)", page);
		Assert.StartsWith("== level startup | page StartPage |", TestHost.Do("click ButtonBeginner", "wait 1"));

		// Right from character 6 wraps back to character 1, which is unlocked and enables the
		// modes again.
		page = Line(TestHost.Do("click ButtonArrowRight"), "StartPage");
		Assert.Contains("TfPlayerName: " + T("{character_name_1}"), page);
		Assert.Contains("[ButtonBeginner] Beginner, ", page);
		Assert.DoesNotContain("(Lock_Player)", page);
	}

	[Fact]
	public void ModesShowLocksUntilUnlockedAndStartTheirLevel()
	{
		// With Pro and Time Attack unlocked, neither shows a lock text. Hell and True Hell show
		// lock texts, and the Hell button is absent.
		TestHost.Boot("", TestHost.Progress(() => { PlayerData.UnlockPro(); PlayerData.UnlockTimeAttack(); }));
		string page = Line(TestHost.Do("click ButtonPlay"), "StartPage");
		Assert.Contains("[ButtonPro] Pro", page);
		Assert.Contains("[ButtonTimeAttack] Time Attack", page);
		Assert.DoesNotContain("LockProText", page);
		Assert.Contains("LockHellText: " + T("{unlock_hell}"), page);
		Assert.Contains("LockTrueHellText: " + T("{unlock_truehell}"), page);
		Assert.DoesNotContain("[ButtonHell]", page);

		// Time Attack starts level_2 in TIME_ATTACK mode, not level_1.
		string screen = TestHost.Do("click ButtonTimeAttack", "wait 6");
		Assert.StartsWith("== level level_2", screen);
		Assert.Contains("| mode TIME_ATTACK |", screen);
	}

	[Fact]
	public void HelpReturnsToItsPageAndRestoresNavBars()
	{
		using (TestLog log = new TestLog())
		{
			TestHost.Boot("", TestHost.Progress());
			string screen = TestHost.Do("click HelpButton");
			Assert.Contains("TextField_MoveTheMouse: " + T("{help_trajectory}"), Line(screen, "HelpPage"));
			Assert.Contains("[ButtonBack] " + T("{back}"), Line(screen, "HelpPage"));
			// On the help page the start-page bar swaps its help button for a menu button.
			Assert.Equal("NavBarStartPage: [MenuButton], [SoundOnButton], [NorronorButton]", Line(screen, "NavBarStartPage"));

			// Back returns to the page help was opened from, here the presentation page, and
			// restores the help button.
			screen = TestHost.Do("click ButtonBack");
			Assert.Contains("| page PresentationPage |", screen);
			Assert.Equal("NavBarStartPage: [HelpButton], [SoundOnButton], [NorronorButton]", Line(screen, "NavBarStartPage"));
			Assert.Null(Line(screen, "NavBarInGame"));

			// Help opened from the start page uses the in-game bar instead. Back then returns
			// there with highscores and help in their start-page order.
			screen = TestHost.Do("click ButtonPlay", "click HelpButton");
			Assert.Contains("| page HelpPage |", screen);
			Assert.Equal("NavBarInGame: [MenuButton], [HighscoresButton], [SoundOnButton], [NorronorButton]", Line(screen, "NavBarInGame"));

			screen = TestHost.Do("click ButtonBack");
			Assert.Contains("| page StartPage |", screen);
			Assert.Equal("NavBarInGame: [HighscoresButton], [HelpButton], [SoundOnButton], [NorronorButton]", Line(screen, "NavBarInGame"));
			Assert.Null(Line(screen, "NavBarStartPage"));
			log.Clean();
		}
	}

	[Fact]
	public void HighscoreButtonsShowTheirModeBoards()
	{
		using (TestLog log = new TestLog())
		{
			TestHost.Boot("", TestHost.Progress());
			// Scores are saved straight through the portal manager on the GameManagers object. The
			// third argument names the board each score goes to.
			NorronorAPIManager portal = GameObject.FindGameObjectWithTag("GameManagers").GetComponent<NorronorAPIManager>();
			portal.SaveHighscore(120, 5, "TIME ATTACK");
			portal.SaveHighscore(300, 5, "TIME ATTACK");
			portal.SaveHighscore(900, 1, "BEGINNER");

			string screen = TestHost.Do("click ButtonPlay", "click HighscoresButton");
			Assert.Contains("| popups PopupHighscores", screen);
			Assert.Equal("PopupHighscores: TextFieldHighscores: High scores, [ButtonBeginnerScores] Beginner, [ButtonProScores] Pro, "
				+ "[ButtonHellScores] Inferno, [ButtonTrueHellScores] Blazing Inferno, [ButtonTimeAttackScores] Time Attack, [ButtonBack] Back",
				Line(screen, "PopupHighscores"));

			TestHost.Do("click ButtonBeginnerScores", "click ButtonProScores", "click ButtonHellScores", "click ButtonTrueHellScores", "click ButtonTimeAttackScores");
			string text = log.Clean();
			// Boards are numbered in button order. Time Attack lists 300 before 120, so the
			// highest score comes first whatever the save order. Boards with nothing saved log no
			// scores.
			foreach (string board in new[] { "board 1: 1. 900 (BEGINNER)", "board 2: no scores (PRO)", "board 3: no scores (INFERNO)",
				"board 4: no scores (BLAZING INFERNO)", "board 5: 1. 300 2. 120 (TIME ATTACK)" })
				Assert.Contains("[portal] " + board, text);

			Assert.Contains("| popups -", TestHost.Do("click PopupHighscores/ButtonBack"));
		}
	}

	[Fact]
	public void SoundOffPausesSavesAndSilencesUntilSoundOn()
	{
		using (TestLog log = new TestLog())
		{
			TestHost.Boot();
			AudioSource[] sources = GameAudioManager.Instance.GetComponentsInChildren<AudioSource>();
			// At boot the playing source is the interface track, which later assertions reuse as
			// the music source.
			AudioSource music = System.Array.Find(sources, s => s.isPlaying);
			Assert.Equal("interface", music.clip.name);

			string screen = TestHost.Do("click SoundOnButton");
			Assert.Equal("NavBarStartPage: [HelpButton], [SoundOffButton], [NorronorButton]", Line(screen, "NavBarStartPage"));
			Assert.DoesNotContain(sources, s => s.isPlaying);
			// The default of 1 means a 0 can only come from a stored value. The later check uses a
			// default of 0 for the same reason.
			Assert.Equal(0, PlayerPrefs.GetInt("AudioEnabled", 1));

			// Only log text written after this point is searched, so earlier play lines do not
			// count.
			int before = log.Text.Length;
			TestHost.Do("click HelpButton", "click ButtonBack");
			Assert.DoesNotContain("[audio] play", log.Text.Substring(before));

			screen = TestHost.Do("click SoundOffButton");
			Assert.Equal("NavBarStartPage: [HelpButton], [SoundOnButton], [NorronorButton]", Line(screen, "NavBarStartPage"));
			Assert.True(music.isPlaying);
			Assert.Equal(1, PlayerPrefs.GetInt("AudioEnabled", 0));
			log.Clean();
		}
	}

	[Fact]
	public void StoppedMusicStaysStoppedWhenSoundComesBackOn()
	{
		using (TestLog log = new TestLog())
		{
			TestHost.Boot();
			GameAudioManager audio = GameAudioManager.Instance;
			AudioSource music = System.Array.Find(audio.GetComponentsInChildren<AudioSource>(), s => s.isPlaying);

			// Music stopped before sound goes off is not restarted when sound comes back on.
			audio.StopMusic();
			TestHost.Do("click SoundOnButton", "click SoundOffButton");
			Assert.False(music.isPlaying);

			// The same holds when the track is stopped while sound is off.
			audio.PlayMusic("interface");
			TestHost.Do("click SoundOnButton");
			audio.StopMusic();
			TestHost.Do("click SoundOffButton");
			Assert.False(music.isPlaying);

			// A track started while the sound is off plays once it is on.
			TestHost.Do("click SoundOnButton");
			audio.PlayMusic("interface");
			TestHost.Do("click SoundOffButton");
			Assert.True(music.isPlaying);
			log.Clean();
		}
	}

	[Fact]
	public void FadesTakeTheirTimeAndEndWithStopOrANewTrack()
	{
		using (TestLog log = new TestLog())
		{
			TestHost.Boot();
			GameAudioManager audio = GameAudioManager.Instance;
			AudioSource[] sources = audio.GetComponentsInChildren<AudioSource>();
			AudioSource music = System.Array.Find(sources, s => s.isPlaying);

			audio.PlaySoundWithFade("perfect", 0.5f);
			AudioSource fading = System.Array.Find(sources, s => s.isPlaying && s.clip.name == "perfect");
			// Halfway through a 0.5 s fade the volume is near 0.5. The range allows for frame
			// timing, and after 0.55 s in all the source has stopped.
			TestHost.Do("wait 0.25");
			Assert.InRange(fading.volume, 0.45f, 0.55f);
			TestHost.Do("wait 0.3");
			Assert.False(fading.isPlaying);

			// Stopping every source ends the fades, so a source taken again for a new sound keeps its volume.
			audio.PlaySoundWithFade("perfect", 0.5f);
			fading = System.Array.Find(sources, s => s.isPlaying && s.clip.name == "perfect");
			audio.StopAllSources();
			// PlaySound takes the same source that was fading, which the isPlaying check shows,
			// and its volume stays at 1.
			audio.PlaySound("perfect");
			Assert.True(fading.isPlaying);
			TestHost.Do("wait 0.25");
			Assert.Equal(1f, fading.volume);

			// A track started during a fade-out plays on at full volume.
			audio.FadeOutMusic(1f);
			TestHost.Do("wait 0.5");
			audio.PlayMusic("interface");
			// The fade-out would have ended 1 s after it started. Waiting 1.5 s in all would
			// therefore catch it, so full volume shows the new track cancelled it.
			TestHost.Do("wait 1");
			Assert.True(music.isPlaying);
			Assert.Equal(1f, music.volume);
			log.Clean();
		}
	}

	[Fact]
	public void AudioOffAtStartTakesTheSavedChoiceAndCanBeTurnedOn()
	{
		using (TestLog log = new TestLog())
		{
			// A manager that is off in the inspector, set up as GameAudioManager sets itself up.
			System.Func<string, AudioManager> offInInspector = name =>
			{
				AudioManager manager = new GameObject(name).AddComponent<AudioManager>();
				manager.SOUNDS_PATH = "Sounds";
				// Two sources are enough for the looping music and one sound. Initialize runs by
				// hand because the component is added at run time.
				manager.AUDIO_SOURCES = 2;
				manager.Initialize();
				return manager;
			};
			TestHost.Boot();
			// The saved choice is set to off before the manager is made, so PlayMusic stays
			// silent. The music source is then found by its loop flag because nothing is playing.
			PlayerPrefs.SetInt("AudioEnabled", 0);
			AudioManager audio = offInInspector("Audio");
			audio.PlayMusic("interface");
			AudioSource music = System.Array.Find(audio.GetComponentsInChildren<AudioSource>(), s => s.loop);
			Assert.False(music.isPlaying);

			// Turning audio on starts the music that was requested while it was off.
			audio.ToggleAudio();
			Assert.True(music.isPlaying);
			audio.PlaySound("click");
			Assert.Contains(audio.GetComponentsInChildren<AudioSource>(), s => s.isPlaying && s.clip.name == "click");

			PlayerPrefs.SetInt("AudioEnabled", 1);
			// With a saved 1, a new manager reports audio on even though it is off in the
			// inspector.
			Assert.True(offInInspector("SavedAudio").AudioEnabled);
			log.Clean();
		}
	}

	[Fact]
	public void ProgressAndChosenCharacterSurviveRestart()
	{
		// One folder is shared by three boots, so each boot reads what the run before it saved.
		string dir = TestHost.NewSaveDir();
		TestHost.Boot("", dir);
		// What a finished game leaves in memory; the first Play saves it.
		PlayerData.UnlockHell();
		PlayerData.UnlockPlayer(2);
		PlayerData.SetHellTotalScore(1600);
		PlayerData.SetFirstTutorialShown();
		TestHost.Do("click ButtonPlay", "wait 6");

		TestHost.Boot("", dir);
		// After the reboot firstPlay is false, and the unlocks and the Hell score came back from
		// the save.
		Assert.False(PlayerData.firstPlay);
		Assert.True(PlayerData.HellUnlocked() && PlayerData.PlayerUnlocked(2) && PlayerData.FirstTutorialShown());
		Assert.Equal(1600, PlayerData.GetHellTotalScore());
		string page = Line(TestHost.Do("click ButtonPlay"), "StartPage");
		Assert.Contains("[ButtonHell]", page);
		// Two right arrows move from character 1 to character 3. Starting a Beginner game saves
		// that choice.
		TestHost.Do("click ButtonArrowRight", "click ButtonArrowRight", "click ButtonBeginner", "wait 6");

		TestHost.Boot("", dir);
		// Player ids count from 0, so id 2 shows as character_name_3. It was unlocked by
		// UnlockPlayer(2), hence no lock.
		Assert.Equal(2, PlayerData.playerId);
		page = Line(TestHost.Do("click ButtonPlay"), "StartPage");
		Assert.Contains("TfPlayerName: " + T("{character_name_3}") + ",", page);
		Assert.DoesNotContain("(Lock_Player)", page);
	}
}
