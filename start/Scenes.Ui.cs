/*
 * Builds the ui scene's object tree in code: UiScene.Build makes a parent-less UIRoot, then calls
 * one helper per area (language selector, nav bars, each page and popup), and every helper creates
 * children and straight away stores them in the public fields of the script it just added, so
 * those scripts hold their references without searching the tree. UiKit holds the pieces those
 * helpers share: a page or popup is a node plus UIPage or UIPopup, a text is TextMesh plus
 * UITextField, and a button is a 2D collider, sprite and Button carrying a message name. Art is
 * blank: textures are 1x1, meshes are empty, and only their names differ. Build reaches outside
 * the scene once, when LoadingPage hands the page to GameManager; the localization table comes
 * through StartupScene.Xml.
 */
using System.Collections.Generic;
using UnityEngine;

// The `ui` scene (loaded additively by GameManager.Start, kept across loads): one root with UIManager2 and
// AdvRootBehaviour holding the camera, the language selector, the nav bars, the fader, the pages and the popups.
// Awake order matters (reference/scenes.md 0.2): LanguageSelector, then PopupReminder, then PresentationPage
// (whose Awake calls GameManager.UiLoaded); the objects are created in that order. Pages and popups start
// inactive unless their Awake must run at load; UIManager2.Start hides every page and popup anyway.
static class UiScene
{
	/// <summary>
	/// Only records Build under the scene name "ui"; no object exists until that builder is
	/// invoked.
	/// </summary>
	public static void Register()
	{
		Engine.RegisterScene("ui", Build);
	}

	static void Build()
	{
		// Everything else built here hangs under this root, so deactivating or moving it affects
		// the whole ui.
		GameObject ui = SceneKit.Node("UIRoot");
		ui.AddComponent<UIManager2>();
		ui.AddComponent<AdvRootBehaviour>();

		GameObject cam = SceneKit.Node("UICameraUnity", ui);
		cam.transform.position = new Vector3(0, 2000, 0);
		cam.AddComponent<Camera>();

		LanguageSelector(ui);

		// Arguments are pausesGame false and active true: of the popups made in Build, only this
		// one starts active. TextField_Remind takes the text's GameObject, not the UITextField
		// that Text returns.
		GameObject reminder = UiKit.Popup("PopupReminder", ui, false, true);
		reminder.AddComponent<PopupReminder>().TextField_Remind = UiKit.Text("TextField_Remind", reminder, "{tutorial_target}").gameObject;

		GameObject presentation = UiKit.Page("PresentationPage", ui, true);
		PresentationPage pp = presentation.AddComponent<PresentationPage>();
		pp.ButtonPlay = UiKit.Btn("ButtonPlay", presentation, "OnPlayButtonClick", "{play}");
		pp.ButtonMoregames = UiKit.Btn("ButtonMoregames", presentation, "OnMoreGamesButtonClick", "{moregames}");
		// This button is not stored on PresentationPage; only its message name links it to a
		// handler.
		UiKit.Btn("ButtonNorronor", presentation, "OnNorronorButtonClick");

		// One routine builds both bars; only the name passed decides which of their buttons start
		// hidden.
		NavBar(ui, "NavBarStartPage");
		NavBar(ui, "NavBarInGame");

		// The Fader component sits on the parent, while the SpriteRenderer it is pointed at sits
		// on the child fadeGo.
		GameObject fader = SceneKit.Node("Fader", ui);
		GameObject fade = SceneKit.Node("fadeGo", fader);
		fade.AddComponent<SpriteRenderer>();
		fader.AddComponent<Fader>().fadeGo = fade;

		StartPage(ui);
		HelpPage(ui);
		LoadingPage(ui);
		GameHud(ui);
		RewardPage(ui);
		// BlankPage gets UIPage and nothing else: no script, no children.
		UiKit.Page("BlankPage", ui);

		// Tutorial chooses by name: "PopupTutorial" pauses the game and has the reach-target text;
		// "PopupTutorialSmall" does not pause and gets the small-text and spacebar objects
		// instead.
		Tutorial(ui, "PopupTutorial");
		Tutorial(ui, "PopupTutorialSmall");
		// Pause and exit pass true for pausesGame; the language, highscores and unlock popups pass
		// false.
		GameObject pause = UiKit.Popup("PopupPause", ui, true);
		pause.AddComponent<PopupPause>().TextField_Pause = UiKit.Text("TextField_Pause", pause, "{ingame_paused}").gameObject;
		UiKit.Btn("ResumeButton", pause, "OnResumeClick");
		GameObject exit = UiKit.Popup("PopupExit", ui, true);
		exit.AddComponent<PopupExit>().TextField_Quit = UiKit.Text("TextField_Quit", exit, "{ingame_quit}").gameObject;
		UiKit.Btn("ConfirmButton", exit, "OnConfirmButtonClick");
		UiKit.Btn("CancelButton", exit, "OnCancelButtonClick");
		Highscores(ui);
		GameObject language = UiKit.Popup("PopupLanguage", ui, false);
		language.AddComponent<PopupLanguage>();
		// Both flag buttons send the same "OnFlagSelectClick"; in this build they differ only by
		// their object names "en" and "it".
		UiKit.Btn("en", language, "OnFlagSelectClick");
		UiKit.Btn("it", language, "OnFlagSelectClick");
		UiKit.Btn("CancelButton", language, "OnCancelButtonClick");
		GameObject unlocked = UiKit.Popup("PopupUnlocked", ui, false);
		// A 3 s default clip without events; PopupUnlock is added after the Animation on the same
		// object.
		UiKit.Anim(unlocked, "PopupUnlockAnimation", 3f);
		PopupUnlock pu = unlocked.AddComponent<PopupUnlock>();
		// The three fields start with empty text, the default of Text.
		pu.TextFieldMode = UiKit.Text("TextFieldMode", unlocked);
		pu.TextFieldChar = UiKit.Text("TextFieldChar", unlocked);
		pu.TextFieldBoth = UiKit.Text("TextFieldBoth", unlocked);
	}

	// LanguageSelector [LocalizationUtils, LocalizationsManager, LanguageSelector] -> FlagButton -> FlagStates -> en, it.
	static void LanguageSelector(GameObject ui)
	{
		GameObject go = SceneKit.Node("LanguageSelector", ui);
		go.AddComponent<LocalizationUtils>();
		LocalizationsManager strings = go.AddComponent<LocalizationsManager>();
		// StartupScene.Xml reads the file with File.ReadAllText, so a missing localization.xml
		// makes the whole ui build throw here.
		strings.Xml = StartupScene.Xml("localization");
		// Wired in the inspector: the strings' first load reaches the texts registered before it (PopupReminder).
		strings.Listeners.Add(go);
		// Inside UiScene the bare name LanguageSelector resolves to the method of that name, so
		// global:: is needed to reach the type and its nested Type enum.
		go.AddComponent<LanguageSelector>().SelectorType = global::LanguageSelector.Type.POPUP;
		// Btn returns the Button, hence .gameObject to parent FlagStates under it; FlagStates gets
		// one MeshRenderer per language, with materials "flag_en" and "flag_it".
		GameObject flags = SceneKit.Node("FlagStates", UiKit.Btn("FlagButton", go, "OnFlagClick").gameObject);
		foreach (string lang in new[] { "en", "it" })
			SceneKit.Node(lang, flags).AddComponent<MeshRenderer>().material = UiKit.Material("flag_" + lang);
	}

	// Both bars carry the same eight buttons plus the portal logo; each button's message goes to its own bar.
	// The start-page bar (shown with PresentationPage) leaves the in-game buttons hidden.
	static void NavBar(GameObject ui, string name)
	{
		GameObject go = SceneKit.Node(name, ui);
		NavBar bar = go.AddComponent<NavBar>();
		bar.PlayButton = UiKit.Btn("PlayButton", go, "OnPlayClick");
		bar.PauseButton = UiKit.Btn("PauseButton", go, "OnPauseClick");
		bar.MenuButton = UiKit.Btn("MenuButton", go, "");  // src has no handler for it (reference/messages.md §4)
		bar.ExitButton = UiKit.Btn("ExitButton", go, "OnExitClick");
		bar.HighscoresButton = UiKit.Btn("HighscoresButton", go, "OnHighScoreClick");
		bar.HelpButton = UiKit.Btn("HelpButton", go, "OnHelpClick");
		bar.SoundOffButton = UiKit.Btn("SoundOffButton", go, "OnSoundOffClick");
		bar.SoundOnButton = UiKit.Btn("SoundOnButton", go, "OnSoundOnClick");
		UiKit.Btn("NorronorButton", go, "OnNorronorClick");
		// On the start-page bar, Play, Pause, Exit and Highscores are deactivated, leaving Menu,
		// Help, both Sound buttons and Norronor active; the in-game bar keeps all nine buttons
		// active.
		if (name == "NavBarStartPage")
			foreach (Button b in new[] { bar.PlayButton, bar.PauseButton, bar.ExitButton, bar.HighscoresButton })
				b.gameObject.SetActive(false);
	}

	// StartPage: mode buttons, locks, character arrows, texts, and the selection character with Lock_Player.
	static void StartPage(GameObject ui)
	{
		// Page's default leaves StartPage inactive, so its Awake waits until the page is first
		// shown.
		GameObject go = UiKit.Page("StartPage", ui);
		StartPage sp = go.AddComponent<StartPage>();
		sp.TfChoosePlayer = UiKit.Text("TfChoosePlayer", go, "{choose_player}");
		sp.TfPlayerName = UiKit.Text("TfPlayerName", go);
		sp.TfUnlockText = UiKit.Text("TfUnlockText", go);
		sp.ButtonBeginner = UiKit.Btn("ButtonBeginner", go, "OnBeginnerClick", "{play_beginner}");
		sp.ButtonPro = UiKit.Btn("ButtonPro", go, "OnProClick", "{play_pro}");
		sp.ButtonHell = UiKit.Btn("ButtonHell", go, "OnHellClick", "{play_hell}");
		sp.ButtonTimeAttack = UiKit.Btn("ButtonTimeAttack", go, "OnTimeAttackClick", "{play_timeattack}");
		sp.ButtonTrueHell = UiKit.Btn("ButtonTrueHell", go, "OnTrueHellClick", "{play_truehell}");
		// Each lock is a MeshRenderer with the "lock" material plus a text child named after it:
		// "LockPro" gets "LockProText" showing "{unlock_pro}".
		sp.LockPro = Lock(go, "LockPro", "{unlock_pro}");
		sp.LockHell = Lock(go, "LockHell", "{unlock_hell}");
		sp.LockTimeAttack = Lock(go, "LockTimeAttack", "{unlock_timeattack}");
		sp.LockTrueHell = Lock(go, "LockTrueHell", "{unlock_truehell}");
		sp.ButtonArrowLeft = UiKit.Btn("ButtonArrowLeft", go, "OnArrowLeftClick");
		sp.ButtonArrowRight = UiKit.Btn("ButtonArrowRight", go, "OnArrowRightClick");
		// ButtonMoreGames and ButtonNorronor are not stored on StartPage; their messages are their
		// only link.
		UiKit.Btn("ButtonMoreGames", go, "OnMoreGamesClick");
		UiKit.Btn("ButtonNorronor", go, "OnNorronorButtonClick");
		SelectionCharacter(go);
		// Created after SelectionCharacter, so Lock_Player is the later sibling of
		// PlayerSelection.
		GameObject lockPlayer = SceneKit.Node("Lock_Player", go);
		lockPlayer.AddComponent<MeshFilter>().mesh = UiKit.Mesh("lock_quad");
		lockPlayer.AddComponent<MeshRenderer>().material = UiKit.Material("lock");
	}

	static GameObject Lock(GameObject page, string name, string text)
	{
		GameObject go = SceneKit.Node(name, page);
		go.AddComponent<MeshRenderer>().material = UiKit.Material("lock");
		UiKit.Text(name + "Text", go, text);
		return go;
	}

	// The start page's character: the rig of reference/scenes.md 1.3 (model -> ball, player -> heads, Bip01 chain).
	static void SelectionCharacter(GameObject page)
	{
		// Tagged "player_selection" and moved to local (0, -1.2, 3); every node under it keeps the
		// zero local position SceneKit.Node gives.
		GameObject go = SceneKit.Node("PlayerSelection", page, "player_selection");
		go.transform.localPosition = new Vector3(0, -1.2f, 3);
		GameObject model = SceneKit.Node("model", go);
		// The ball is tagged "player_ball"; its material carries a 1x1 texture named "ball".
		GameObject ball = SceneKit.Node("ball", model, "player_ball");
		ball.AddComponent<MeshFilter>().mesh = UiKit.Mesh("ball");
		ball.AddComponent<MeshRenderer>().material = UiKit.Material("ball", UiKit.Texture("ball"));
		GameObject player = SceneKit.Node("player", model);
		// The body has three material slots here (suit, skin, shoes); the hair material goes on
		// the hair parts below instead.
		UiKit.Skinned(SceneKit.Node("body", player), "mnb_pl_suit", "mnb_pl_skin", "mnb_pl_shoes");
		for (int i = 1; i <= 3; i++)
			UiKit.Skinned(SceneKit.Node("head" + i, player), "mnb_pl_face", "mnb_pl_skin_head");  // face first, as on the shooter
		// The nested calls run innermost first: Bip01 under player, then Bip01 Pelvis under it,
		// then Bip01 Spine, which is returned.
		GameObject spine = SceneKit.Node("Bip01 Spine", SceneKit.Node("Bip01 Pelvis", SceneKit.Node("Bip01", player)));
		// Each leg chain ends in its spring node; the returned spring is not kept.
		Chain(spine, "Bip01 L Thigh", "Bip01 L Calf", "Bip01 L Foot", "molla_L");
		Chain(spine, "Bip01 R Thigh", "Bip01 R Calf", "Bip01 R Foot", "molla_R");
		// Chain returns its last node, so head is "Bip01 Head", the parent of the band, beard,
		// moustache and hair parts.
		GameObject head = Chain(spine, "Bip01 Spine1", "Bip01 Spine2", "Bip01 Neck", "Bip01 Head");
		foreach (string part in new[] { "band", "beard", "moustache", "hair1", "hair2", "hair3", "hair4", "hair5" })
		{
			GameObject p = SceneKit.Node(part, head);
			p.AddComponent<MeshFilter>().mesh = UiKit.Mesh(part);
			// Parts whose name starts with "hair" share "mnb_pl_hair"; the rest use their own
			// name, e.g. "hair3" gets "mnb_pl_hair" and "beard" gets "beard".
			p.AddComponent<MeshRenderer>().material = UiKit.Material(part.StartsWith("hair") ? "mnb_pl_hair" : part);
		}
		// FillTextures runs right after the component is added, filling its null Texture fields;
		// unlike the shooter's, this FaceGfxConfiguration leaves isPlayer unset.
		UiKit.FillTextures(go.AddComponent<PlayerGfxConfiguration>());
		FaceGfxConfiguration face = go.AddComponent<FaceGfxConfiguration>();
		UiKit.Faces(face);
	}

	// Nested children, each under the one before; returns the last.
	static GameObject Chain(GameObject parent, params string[] names)
	{
		// Reassigning parent walks downward: for names a, b, c, a goes under the given parent, b
		// under a, c under b, and c is returned; with no names the given parent comes back
		// unchanged.
		foreach (string name in names)
			parent = SceneKit.Node(name, parent);
		return parent;
	}

	static void HelpPage(GameObject ui)
	{
		GameObject go = UiKit.Page("HelpPage", ui);
		HelpPage hp = go.AddComponent<HelpPage>();
		hp.TextField_MoveTheMouse = UiKit.Text("TextField_MoveTheMouse", go, "{help_trajectory}");
		hp.TextField_ClickToThrow = UiKit.Text("TextField_ClickToThrow", go, "{help_click}");
		hp.TextField_MakeItQuick = UiKit.Text("TextField_MakeItQuick", go, "{help_bonus}");
		hp.TextField_ReachTargetScore = UiKit.Text("TextField_ReachTargetScore", go, "{help_reach_target}");
		// Only the back button's label is stored, reached through the "Label" child that Btn makes
		// when a label is given.
		hp.TextField_BtBack = UiKit.Label(UiKit.Btn("ButtonBack", go, "OnBackHelpClick", "{back}"));
	}

	static void LoadingPage(GameObject ui)
	{
		GameObject go = UiKit.Page("LoadingPage", ui);
		LoadingPage lp = go.AddComponent<LoadingPage>();
		lp.TextField_Loading = UiKit.Text("TextField_Loading", go, "{loading}");
		// The percentage text starts at "0%".
		lp.LoadingTextNum = UiKit.Text("LoadingTextNum", go, "0%");
		lp.TextField_MoveTheMouse = UiKit.Text("TextField_MoveTheMouse", go, "{help_trajectory}");
		lp.TextField_ClickToThrow = UiKit.Text("TextField_ClickToThrow", go, "{help_click}");
		lp.TextField_MakeItQuick = UiKit.Text("TextField_MakeItQuick", go, "{help_bonus}");
		lp.TextField_ReachTargetScore = UiKit.Text("TextField_ReachTargetScore", go, "{help_reach_target}");
		UiKit.Btn("ButtonNorronor", go, "OnNorronorClick");
		// Runs after the page's texts are assigned, so GameManager receives a page whose fields
		// are already set.
		Manager<GameManager>.Get().LoadingPageUI = lp;  // the inspector link of reference/scenes.md 0.3
	}

	// GameHUD starts active so its Awake registers it in GameManager at load (UIManager2.Start hides it).
	static void GameHud(GameObject ui)
	{
		GameObject go = UiKit.Page("GameHUD", ui, true);
		GameHUD hud = go.AddComponent<GameHUD>();
		// The score group's texts are stored as GameObjects, while tfQuickShotBonusLabel further
		// down stays a UITextField.
		GameObject score = SceneKit.Node("HudScoreCombo", go);
		hud.HudScoreCombo = score;
		hud.tfScoreLabel = UiKit.Text("tfScoreLabel", score, "{hud_score}").gameObject;
		hud.tfScore = UiKit.Text("tfScore", score, "0").gameObject;
		hud.tfTargetScore = UiKit.Text("tfTargetScore", score).gameObject;
		hud.comboBg = UiKit.Sprite("comboBg", score);
		hud.tfComboLabel = UiKit.Text("tfComboLabel", score, "{hud_combo}").gameObject;
		hud.tfCombo = UiKit.Text("tfCombo", score, "-").gameObject;
		// A 0.4 s default clip on the combo text object itself, separate from the HUD's other
		// clips.
		UiKit.Anim(hud.tfCombo, "ComboTextBounce", 0.4f);
		GameObject session = SceneKit.Node("HudSessionTime", go);
		hud.HudSessionTime = session;
		hud.sessionTimeBg = UiKit.Sprite("sessionTimeBg", session);
		hud.tfSessionLabel = UiKit.Text("tfSessionLabel", session, "{hud_session}").gameObject;
		hud.tfSession = UiKit.Text("tfSession", session, "-").gameObject;
		hud.tfTimeLabel = UiKit.Text("tfTimeLabel", session, "{hud_time}").gameObject;
		hud.tfTime = UiKit.Text("tfTime", session).gameObject;
		GameObject bonus = SceneKit.Node("bonus", go);
		hud.bonus = bonus;
		hud.bonusBar = UiKit.Sprite("bonusBar", bonus);
		// The bar is scaled to 2 by 0.2 in x and y, depth unchanged.
		hud.bonusBar.transform.localScale = new Vector3(2, 0.2f, 1);
		hud.bonusTrail = UiKit.Sprite("bonusTrail", bonus);
		hud.bonusTime = UiKit.Sprite("bonusTime", bonus);
		hud.bonusCurrency = UiKit.Sprite("bonusCurrency", bonus);
		hud.bonusText = UiKit.Text("bonusText", bonus).gameObject;
		hud.tfQuickShotBonusLabel = UiKit.Text("tfQuickShotBonusLabel", bonus, "{quickshot_bonus}");
		// filmBars hangs directly under the HUD, outside the score, session and bonus groups.
		hud.filmBars = UiKit.Sprite("filmBars", go);
		UiKit.Anim(hud.filmBars, "FilmBarsEnter", 0.5f);
		GameObject flyer = SceneKit.Node("ComboFlyer", go);
		hud.ComboFlyer = flyer;
		// The flyer's texts sit under its "animation" child, which carries the 1.5 s "SvolazCombo"
		// clip.
		GameObject anim = SceneKit.Node("animation", flyer);
		UiKit.Anim(anim, "SvolazCombo", 1.5f);
		UiKit.Text("textField", anim);
		UiKit.Text("textFieldStroke", anim);
	}

	// RewardPage: RewardsPage, its Animation RewardAnim2 (the first in its children) and RewardAnimationSounds,
	// whose methods the clip's events call as the lines of the score sheet come in.
	static void RewardPage(GameObject ui)
	{
		GameObject go = UiKit.Page("RewardPage", ui);
		// The arguments after the length are read in name,time pairs: GameModeSound at 0.5 s,
		// CurrentScoreSound at 1.2 s, and so on up to CupSound at 4.7 s; every event falls inside
		// the 5 s clip.
		UiKit.Anim(go, "RewardAnim2", 5f, "GameModeSound", 0.5f, "CurrentScoreSound", 1.2f, "TimeSavedSound", 1.9f,
			"SessionSound", 2.6f, "PointsSound", 3.1f, "TotalScoreSound", 3.7f, "NewRecordSound", 4.3f, "CupSound", 4.7f);
		go.AddComponent<RewardAnimationSounds>();
		RewardsPage rp = go.AddComponent<RewardsPage>();
		rp.targetScoreBg = UiKit.Sprite("targetScoreBg", go);
		rp.tfTargetScoreLabel = UiKit.Text("tfTargetScoreLabel", go, "{reward_hud_target_score}").gameObject;
		rp.tfTargetScore = UiKit.Text("tfTargetScore", go).gameObject;
		rp.tfGameModeLabel = UiKit.Text("tfGameModeLabel", go).gameObject;
		rp.tfCurrentScoreLabel = UiKit.Text("tfCurrentScoreLabel", go, "{reward_current_score}").gameObject;
		rp.tfCurrentScore = UiKit.Text("tfCurrentScore", go).gameObject;
		rp.tfTimeSavedLabel = UiKit.Text("tfTimeSavedLabel", go, "{reward_timesaved}").gameObject;
		rp.tfTimeSaved = UiKit.Text("tfTimeSaved", go).gameObject;
		rp.tfTimeSavedScore = UiKit.Text("tfTimeSavedScore", go).gameObject;
		rp.tfModeBonusLabel = UiKit.Text("tfModeBonusLabel", go, "{reward_mode_bonus}").gameObject;
		rp.tfShots = UiKit.Text("tfShots", go).gameObject;
		rp.tfShotsScore = UiKit.Text("tfShotsScore", go).gameObject;
		rp.tfModeBonusScore = UiKit.Text("tfModeBonusScore", go).gameObject;
		rp.tfTotalScoreLabel = UiKit.Text("tfTotalScoreLabel", go, "{reward_total_score}").gameObject;
		rp.tfTotalScore = UiKit.Text("tfTotalScore", go).gameObject;
		rp.tfNewRecordLabel = UiKit.Text("tfNewRecordLabel", go, "{reward_new_record}").gameObject;
		rp.newRecord = UiKit.Sprite("newRecord", go);
		// btContinue is stored as the button's GameObject, not the Button.
		rp.btContinue = UiKit.Btn("btContinue", go, "OnContinueButtonClick", "{continue}").gameObject;
	}

	// PopupTutorial (help during a game) and PopupTutorialSmall (before the first shot, continued with Space,
	// a click or its button). The small one starts with the normal tutorial, the spacebar hint and the button shown.
	static void Tutorial(GameObject ui, string name)
	{
		// Exact name match: any name other than "PopupTutorialSmall" builds the full, pausing
		// version.
		bool small = name == "PopupTutorialSmall";
		GameObject go = UiKit.Popup(name, ui, !small);
		PopupTutorial pt = go.AddComponent<PopupTutorial>();
		GameObject normal = SceneKit.Node("TutorialObjectNormal", go);
		pt.TutorialObjectNormal = normal;
		pt.TextField_MoveTheMouse = UiKit.Text("TextField_MoveTheMouse", normal, "{help_trajectory}");
		pt.TextField_ClickToThrow = UiKit.Text("TextField_ClickToThrow", normal, "{help_click}");
		pt.TextField_MakeItQuick = UiKit.Text("TextField_MakeItQuick", normal, "{help_bonus}");
		// The small tutorial leaves TextField_ReachTargetScore unset.
		if (!small)
			pt.TextField_ReachTargetScore = UiKit.Text("TextField_ReachTargetScore", normal, "{help_reach_target}");
		pt.ButtonPlay = UiKit.Btn("ButtonPlay", go, "OnPlayButtonClick", "{back}");
		// The full tutorial ends here; the objects below exist only on the small one.
		if (!small)
			return;
		// TutorialObjectSmall starts inactive (no tag, active false), while SpacebarObject below
		// starts active.
		GameObject tiny = SceneKit.Node("TutorialObjectSmall", go, null, false);
		pt.TutorialObjectSmall = tiny;
		pt.TextField_Small = UiKit.Text("TextField_Small", tiny);
		GameObject space = SceneKit.Node("SpacebarObject", go);
		UiKit.Anim(space, "TextSpacebarAnim", 1f);
		pt.SpacebarObject = space;
		pt.TextField_ToContinue = UiKit.Text("TextField_ToContinue", space, "{spacebar_continue}");
	}

	static void Highscores(GameObject ui)
	{
		GameObject go = UiKit.Popup("PopupHighscores", ui, false);
		// The highscores popup gets a 0.5 s default clip named "HelpPage_ENTER".
		UiKit.Anim(go, "HelpPage_ENTER", 0.5f);
		PopupHighscores ph = go.AddComponent<PopupHighscores>();
		ph.TextFieldHighscores = UiKit.Text("TextFieldHighscores", go, "{highscore_title}");
		ph.ButtonBeginnerScores = UiKit.Btn("ButtonBeginnerScores", go, "OnBeginnerClick", "{play_beginner}");
		ph.ButtonProScores = UiKit.Btn("ButtonProScores", go, "OnProClick", "{play_pro}");
		ph.ButtonHellScores = UiKit.Btn("ButtonHellScores", go, "OnHellClick", "{play_hell}");
		ph.ButtonTrueHellScores = UiKit.Btn("ButtonTrueHellScores", go, "OnTrueHellClick", "{play_truehell}");
		ph.ButtonTimeAttackScores = UiKit.Btn("ButtonTimeAttackScores", go, "OnTimeAttackClick", "{play_timeattack}");
		ph.ButtonBack = UiKit.Btn("ButtonBack", go, "OnBackClick", "{back}");
	}
}

// Editor-like helpers of the ui scene: texts, buttons, pages, popups, clips, blank art.
static class UiKit
{
	public static GameObject Page(string name, GameObject ui, bool active = false)
	{
		// No tag is set; active picks whether the page starts shown.
		GameObject go = SceneKit.Node(name, ui, null, active);
		go.AddComponent<UIPage>();
		return go;
	}

	public static GameObject Popup(string name, GameObject ui, bool pausesGame, bool active = false)
	{
		GameObject go = SceneKit.Node(name, ui, null, active);
		// Every popup gets the UIPopup component; only its pausesGame flag varies between callers.
		go.AddComponent<UIPopup>().pausesGame = pausesGame;
		return go;
	}

	// A text: TextMesh + UITextField showing `text` (a {symbol} until the script translates it).
	public static UITextField Text(string name, GameObject parent, string text = "")
	{
		GameObject go = SceneKit.Node(name, parent);
		go.AddComponent<TextMesh>();
		UITextField field = go.AddComponent<UITextField>();
		field.text = text;
		return field;
	}

	// A button: BoxCollider2D + Button sending `message` upwards when clicked, with a label child when given.
	public static Button Btn(string name, GameObject parent, string message, string label = null)
	{
		GameObject go = SceneKit.Node(name, parent);
		// The BoxCollider2D and SpriteRenderer are added with default settings; no sprite is
		// assigned.
		go.AddComponent<BoxCollider2D>();
		go.AddComponent<SpriteRenderer>();
		Button button = go.AddComponent<Button>();
		button.message = message;
		if (label != null)
			Text("Label", go, label);
		return button;
	}

	// The label of a button made by Btn (GetTextField finds nothing while the page is inactive).
	public static UITextField Label(Button button)
	{
		// A button made without a label has no "Label" child, so Find returns null and this call
		// throws.
		return button.transform.Find("Label").GetComponent<UITextField>();
	}

	public static GameObject Sprite(string name, GameObject parent)
	{
		GameObject go = SceneKit.Node(name, parent);
		go.AddComponent<SpriteRenderer>();
		return go;
	}

	// An Animation whose default clip `clip` (length in s) plays on activation; events: name, time, name, time...
	public static Animation Anim(GameObject go, string clip, float length, params object[] events)
	{
		AnimationClip c = new AnimationClip { name = clip, length = length };
		// The bound i + 1 < Length drops a trailing name with no time: with three items, only the
		// first pair is used. Times must be boxed floats; a boxed int such as 1 fails the (float)
		// cast.
		for (int i = 0; i + 1 < events.Length; i += 2)
			c.AddEvent(new AnimationEvent { functionName = (string)events[i], time = (float)events[i + 1] });
		Animation anim = go.AddComponent<Animation>();
		anim.AddClip(c, clip);
		// Setting clip as well as adding it makes c the default clip, not merely one registered
		// under its name.
		anim.clip = c;
		return anim;
	}

	/// <summary>
	/// Blank 1x1 textures and empty meshes; only their names tell them apart.
	/// </summary>
	public static Texture2D Texture(string name) { Texture2D t = new Texture2D(1, 1); t.name = name; return t; }
	public static Mesh Mesh(string name) { Mesh m = new Mesh(); m.name = name; return m; }
	public static Material Material(string name, Texture texture = null)
	{
		Material m = new Material(name);
		// With no texture given, mainTexture is set to null.
		m.mainTexture = texture;
		return m;
	}

	// A skinned mesh with a blank mesh and one textured material per name, in order.
	public static void Skinned(GameObject go, params string[] materials)
	{
		// The blank mesh is named after the object; each material gets a texture of the same name,
		// e.g. "mnb_pl_suit" yields a material and a texture both called "mnb_pl_suit", kept in
		// argument order.
		SkinnedMeshRenderer r = go.AddComponent<SkinnedMeshRenderer>();
		r.sharedMesh = Mesh(go.name);
		Material[] m = new Material[materials.Length];
		for (int i = 0; i < m.Length; i++)
			m[i] = Material(materials[i], Texture(materials[i]));
		r.sharedMaterials = m;
	}

	// The six looks' face textures: default, happy and sad.
	public static void Faces(FaceGfxConfiguration face)
	{
		// Replaces any list already there; entry 0 holds "face1", "face1_happy" and "face1_sad",
		// entry 5 the "face6" set.
		face.faces = new List<FaceGfxConfiguration.FaceTextures>();
		for (int i = 1; i <= 6; i++)
			face.faces.Add(new FaceGfxConfiguration.FaceTextures { defaultTexture = Texture("face" + i), happyTexture = Texture("face" + i + "_happy"), sadTexture = Texture("face" + i + "_sad") });
	}

	// Gives every unset public Texture field of a component a blank texture named after the field.
	public static void FillTextures(Component c)
	{
		// GetFields() with no flags returns the public instance and static fields. Only fields
		// declared exactly as Texture match, so a Texture2D field is skipped; fields already set
		// are kept.
		foreach (System.Reflection.FieldInfo f in c.GetType().GetFields())
			if (f.FieldType == typeof(Texture) && f.GetValue(c) == null)
				f.SetValue(c, Texture(f.Name));
	}
}
