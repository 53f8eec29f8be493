/*
 * Drives the game from text commands. Main reads an optional --url argument, creates the save
 * folder and boots through Start, then hands each non-blank line of standard input to Do and
 * prints what it returns. Do splits the line into words, acts through Engine and Input, and ends
 * with Screen. Screen builds a text snapshot from UIManager2's page and popup stack, the language
 * flags, the nav bars and the flyers. In a "level" scene it also adds the game state, screen
 * pixels for aiming, the shot preview, the shooter and the court. Find, Section and Screen all see
 * only objects reached through active parents.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;

// The start program: does the host's part (scenes, page address, save folder), then runs commands from
// standard input and prints the screen after each (DESIGN §7). Logs go to standard error.
public static class Host
{
	/// <summary>
	/// Do returns this for any malformed or unknown command, and Main prints it in its argument
	/// error.
	/// </summary>
	const string Usage = "commands: wait S | click NAME (or PARENT/NAME) | mouse X Y | press | key NAME | blur | focus | screen";

	/// <summary>
	/// Engine.Reset comes first and Engine.Boot last, so the startup scene boots with the page
	/// address, the save folder and all three scene registrations already in place; a null url
	/// becomes "".
	/// </summary>
	public static void Start(string url, string saveDir)
	{
		Engine.Reset();
		Application.srcValue = url ?? "";
		Application.persistentDataPath = saveDir;
		StartupScene.Register();
		UiScene.Register();
		LevelScenes.Register();
		Engine.Boot("startup");
	}

	// Runs one command and returns the screen (or the usage line for an unknown command).
	public static string Do(string command)
	{
		// Empty entries are dropped, so "  wait   1.5 " gives ["wait", "1.5"], and a blank command
		// only prints the screen.
		string[] a = command.Trim().Split(new[] { ' ', '\t' }, System.StringSplitOptions.RemoveEmptyEntries);
		if (a.Length == 0)
			return Screen();
		string note = null;
		// Only the command word is lowercased. Click names keep their case, and key names are
		// matched ignoring case by Enum.TryParse.
		switch (a[0].ToLowerInvariant())
		{
			case "wait":
				float s;
				// Seconds are parsed in the invariant culture, so "0.5" works on any machine and
				// "0,5" returns the usage line.
				if (a.Length != 2 || !float.TryParse(a[1], NumberStyles.Float, CultureInfo.InvariantCulture, out s))
					return Usage;
				Engine.Run(s);
				break;
			case "click":
				if (a.Length != 2)
					return Usage;
				GameObject target = Find(a[1]);
				// A missing target is not an error: no step runs, and the note is printed above
				// the unchanged screen.
				if (target == null)
					note = "no active object " + a[1];
				else
				{
					Input.QueueClick(target);
					Engine.Step();
					Engine.Step();
				}
				break;
			case "mouse":
				float x, y;
				if (a.Length != 3 || !float.TryParse(a[1], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
					|| !float.TryParse(a[2], NumberStyles.Float, CultureInfo.InvariantCulture, out y))
					return Usage;
				Input.SetMousePosition(new Vector3(x, y, 0));
				Engine.Step();
				break;
			case "press":
				Input.QueueMouseDown();
				Engine.Step();
				Engine.Step();
				break;
			case "key":
				KeyCode key;
				// Enum.TryParse also accepts plain numbers, so IsDefined rejects a number that
				// names no KeyCode.
				if (a.Length != 2 || !System.Enum.TryParse(a[1], true, out key) || !System.Enum.IsDefined(typeof(KeyCode), key))
					return Usage;
				Input.QueueKeyDown(key);
				Engine.Step();
				Engine.Step();
				break;
			case "blur":
			case "focus":
				// blur passes true and focus passes false; each is followed by one step.
				Engine.SetApplicationPaused(a[0].ToLowerInvariant() == "blur");
				Engine.Step();
				break;
			case "screen":
				break;
			default:
				return Usage;
		}
		return note == null ? Screen() : note + "\n" + Screen();
	}

	// The active object of that name; "A/B/NAME" keeps the ones with ancestors named B, then A, above it.
	// Among several, one with a Button wins.
	static GameObject Find(string path)
	{
		// The last part is the object's own name and the earlier parts are ancestors. A later
		// match replaces the current one only if it has a Button and the current one has none. So
		// the first match found wins, unless a later match has a Button.
		string[] parts = path.Split('/');
		GameObject found = null;
		foreach (GameObject root in Engine.Roots)
			foreach (GameObject go in Active(root))
				if (go.name == parts[parts.Length - 1] && Under(go.transform.parent, parts, parts.Length - 2)
					&& (found == null || (found.GetComponent<Button>() == null && go.GetComponent<Button>() != null)))
					found = go;
		return found;
	}

	/// <summary>
	/// Walks up from the parent and uses up parts from right to left whenever an ancestor's name
	/// matches. Unmatched ancestors in between are skipped, so "A/B/N" needs a B above N and an A
	/// above that B. With a single part, i starts at -1 and the result is true at once.
	/// </summary>
	static bool Under(Transform t, string[] parts, int i)
	{
		for (; i >= 0 && t != null; t = t.parent)
			if (t.name == parts[i])
				i--;
		return i < 0;
	}

	// The object and its descendants that are active in hierarchy, depth first.
	static IEnumerable<GameObject> Active(GameObject go)
	{
		// The walk stops at any inactive object, so every object yielded has only active objects
		// between it and go.
		if (!go.activeSelf)
			yield break;
		yield return go;
		foreach (Transform child in go.transform)
			foreach (GameObject d in Active(child.gameObject))
				yield return d;
	}

	// The screen: level, page, popups, the visible texts and buttons of the page, popups, nav bars and
	// flyers; in a level also the game state and where the basket and the ball start are on screen.
	public static string Screen()
	{
		StringBuilder sb = new StringBuilder();
		UIManager2 ui = Manager<UIManager2>.Get();
		GameManager game = Manager<GameManager>.Get();
		List<GameObject> popups = new List<GameObject>();
		if (ui != null)
			foreach (GameObject go in Active(ui.gameObject))
				if (go.GetComponent<UIPopup>() != null)
					popups.Add(go);
		// Popups are collected in hierarchy order. Only the front popup is moved to the end, so
		// the "a > b" list ends with the top of the stack; the others keep hierarchy order rather
		// than stack order.
		if (ui != null && ui.FrontPopup != null && popups.Remove(ui.FrontPopup.gameObject))
			popups.Add(ui.FrontPopup.gameObject);
		List<string> names = popups.ConvertAll(p => p.name);
		sb.Append("== level ").Append(Application.loadedLevelName)
			.Append(" | page ").Append(ui == null || ui.ActivePageName == null ? "-" : ui.ActivePageName)
			.Append(" | popups ").Append(names.Count == 0 ? "-" : string.Join(" > ", names)).Append('\n');
		if (ui != null && ui.ActivePage != null)
			Section(sb, ui.ActivePage.gameObject);
		foreach (GameObject p in popups)
			Section(sb, p);
		// GameObject.Find returns only active objects, so the flags line appears only while the
		// selector is shown.
		GameObject selector = GameObject.Find("LanguageSelector");
		if (selector != null)
			Flags(sb, selector);
		if (game != null)
			foreach (NavBar bar in new[] { game.NavBarStartPage, game.NavBarInGame })
				if (bar != null)
					Section(sb, bar.gameObject);
		// Flyers are looked up only in scenes whose name starts with "level". A scene root counts
		// as a flyer when its name starts with one of the prefab names, which also matches
		// instantiated copies named "(Clone)".
		FlyersManager flyers = Application.loadedLevelName.StartsWith("level") ? Manager<FlyersManager>.Get() : null;
		if (flyers != null)
			foreach (GameObject root in Engine.Roots)
				if (IsFlyer(flyers, root))
					Section(sb, root);
		if (game != null && Application.loadedLevelName.StartsWith("level"))
			Level(sb, game);
		// Each section ends with '\n'; trimming removes the last one, so the caller's WriteLine
		// adds the only line break.
		return sb.ToString().TrimEnd('\n');
	}

	// "NAME: text, [Button] label, ..." for one visible object tree; empty texts are left out, a disabled
	// button says so and a lone lock picture shows as (NAME).
	static void Section(StringBuilder sb, GameObject top)
	{
		if (!top.activeInHierarchy)
			return;
		List<string> items = new List<string>();
		Collect(top.transform, items);
		sb.Append(top.name).Append(": ").Append(items.Count == 0 ? "-" : string.Join(", ", items)).Append('\n');
	}

	static void Collect(Transform t, List<string> items)
	{
		foreach (Transform c in t)
		{
			// Each child is checked with activeSelf; skipping an inactive child also skips
			// everything under it.
			if (!c.gameObject.activeSelf)
				continue;
			Button button = c.GetComponent<Button>();
			UITextField field = c.GetComponent<UITextField>();
			if (button != null)
			{
				UITextField label = button.GetTextField();
				items.Add("[" + c.name + "]" + (label == null || label.text == "" ? "" : " " + Flat(label.text))
					+ (button.State == Button.StateType.Disabled ? " (disabled)" : ""));
				// A button's subtree is not walked, so its label appears once, inside the button's
				// entry.
				continue;
			}
			// Only a childless object with a renderer, no text field and a name starting with
			// "Lock" is listed this way.
			if (field == null && c.childCount == 0 && c.name.StartsWith("Lock") && c.GetComponent<Renderer>() != null)
				items.Add("(" + c.name + ")");  // a lock drawn over a locked character
			if (field != null && field.text != "")
				items.Add(c.name + ": " + Flat(field.text));
			Collect(c, items);
		}
	}

	// The language flag button while the selector shows: which flag is lit (LanguageSelector.SetupButton).
	static void Flags(StringBuilder sb, GameObject selector)
	{
		List<string> lit = new List<string>();
		// A flag counts as lit when its renderer is enabled. Several lit flags are joined with
		// spaces, and none gives "-".
		GameObject flags = GameObject.Find("FlagStates");
		if (flags != null)
			foreach (Transform flag in flags.transform)
				if (flag.GetComponent<Renderer>() != null && flag.GetComponent<Renderer>().enabled)
					lit.Add(flag.name);
		sb.Append("LanguageSelector: [FlagButton] flag ").Append(lit.Count == 0 ? "-" : string.Join(" ", lit)).Append('\n');
	}

	/// <summary>
	/// "a\r\nb" becomes "a / b", so every entry stays on one line.
	/// </summary>
	static string Flat(string text) { return text.Replace("\r", "").Replace("\n", " / "); }

	static bool IsFlyer(FlyersManager m, GameObject go)
	{
		foreach (GameObject prefab in new[] { m.FlyerPrefabBig, m.FlyerPrefabSmall, m.FlyerPrefabText, m.FlyerPrefabLastShot })
			if (prefab != null && go.name.StartsWith(prefab.name))
				return true;
		return false;
	}

	static void Level(StringBuilder sb, GameManager game)
	{
		// GameplayTime is printed with one decimal, so 12.345 shows as "12.3".
		sb.Append("game ").Append(game.GameState).Append(" | mode ").Append(game.GameType)
			.Append(" | score ").Append(game.Score).Append(" | time ").Append(game.GameplayTime.ToString("0.0", CultureInfo.InvariantCulture))
			.Append(" | session ").Append(game.GetSession());
		CameraManager camera = Manager<CameraManager>.Get();
		if (camera != null)
			sb.Append(" | camera ").Append(camera.CamState);
		sb.Append('\n');
		Camera cam = Camera.main;
		if (cam == null)
			return;
		GameObject basket = GameObject.FindGameObjectWithTag("Basket");
		GameObject levels = GameObject.FindGameObjectWithTag("LevelsManager");
		InputManager input = levels == null ? null : levels.GetComponent<InputManager>();
		// These are the pixel coordinates the mouse command takes.
		sb.Append("aim: basket ").Append(basket == null ? "-" : Pixel(cam, basket.transform.position))
			.Append(" | ball start ").Append(input == null ? "-" : Pixel(cam, input.BallStartPos)).Append(" (mouse X Y, then press)\n");
		// What the player sees of the shot: the preview's arrow (a valid aim, with its dots) or cross, the ghost line
		// of a missed shot, and the ball in flight.
		GameObject ball = GameObject.FindGameObjectWithTag("Ball");
		BallTrajectory preview = ball == null ? null : ball.GetComponent<BallTrajectory>();
		List<string> seen = new List<string>();
		if (preview != null && preview.trajectoryArrow != null && preview.trajectoryArrow.activeSelf)
		{
			// Dots are counted as active scene roots whose names start with the dot prefab's name.
			int dots = 0;
			foreach (GameObject root in Engine.Roots)
				if (root.activeSelf && root.name.StartsWith(preview.DotPrefab.name))
					dots++;
			seen.Add("arrow " + Pixel(cam, preview.trajectoryArrow.transform.position) + ", " + dots + " dots");
		}
		else if (preview != null && preview.trajectoryCross != null && preview.trajectoryCross.activeSelf)
			seen.Add("cross " + Pixel(cam, preview.trajectoryCross.transform.position));
		if (preview != null && LevelRoot.Instance != null)
			foreach (Transform line in LevelRoot.Instance.Root)
			{
				MeshRenderer r = line.GetComponent<MeshRenderer>();
				MeshFilter f = line.GetComponent<MeshFilter>();
				// Polyline writes two vertices per point, so more than two vertices means at least
				// two points, that is at least one drawn segment. Every direct child of the level
				// root that matches adds its own "ghost line" entry.
				if (r != null && f != null && r.sharedMaterial == preview.PolylineGhostMaterial && f.sharedMesh.vertices.Length > 2)
					seen.Add("ghost line");
			}
		if (seen.Count > 0)
			sb.Append("preview: ").Append(string.Join(", ", seen)).Append('\n');
		if (ball != null && ball.GetComponent<Renderer>().enabled)
			sb.Append("ball: ").Append(Pixel(cam, ball.transform.position)).Append('\n');
		// The shooter's clip and face (default, happy or sad texture of the shown head).
		GameObject players = GameObject.FindGameObjectWithTag("Players");
		PlayerAnimation shooter = players == null ? null : players.GetComponent<PlayersManager>().playerGo.GetComponent<PlayerAnimation>();
		if (shooter != null && shooter.player != null)
		{
			string face = "-";
			// When several active heads have a texture, the last one found gives the face.
			foreach (SkinnedMeshRenderer head in shooter.player.GetComponentsInChildren<SkinnedMeshRenderer>())
				if (head.name.StartsWith("head") && head.gameObject.activeInHierarchy && head.material.mainTexture != null)
					face = head.material.mainTexture.name;
			sb.Append("shooter: ").Append(Playing(shooter.player.animation)).Append(" | face ").Append(face).Append('\n');
		}
		Court(sb, game);
	}

	// The opponents on court with their clips, and what the super shot adds: film bars and slow motion.
	static void Court(StringBuilder sb, GameManager game)
	{
		List<string> seen = new List<string>();
		PlayerJumpingAnimation jumper = Object.FindObjectOfType<PlayerJumpingAnimation>();
		PlayerBasketUpDownAnimation hanger = Object.FindObjectOfType<PlayerBasketUpDownAnimation>();
		PlayerBasketRotationAnimation sitter = Object.FindObjectOfType<PlayerBasketRotationAnimation>();
		if (jumper != null)
			Opponent(seen, jumper.name, jumper.playerGfx, jumper.player);
		if (hanger != null)
			Opponent(seen, hanger.name, hanger.playerGfx, hanger.player);
		if (sitter != null)
			Opponent(seen, sitter.name, sitter.playerGfx, sitter.player);
		if (game.gameHUD != null && game.gameHUD.filmBars != null && game.gameHUD.filmBars.activeInHierarchy)
			seen.Add("film bars");
		// Any multiplier below 1 shows, so 0.25 prints as "slow motion x0.25".
		if (TimeManager.Instance != null && TimeManager.Instance.MasterSource.TimeMultiplier < 1f)
			seen.Add("slow motion x" + TimeManager.Instance.MasterSource.TimeMultiplier.ToString("0.00", CultureInfo.InvariantCulture));
		if (seen.Count > 0)
			sb.Append("court: ").Append(string.Join(" | ", seen)).Append('\n');
	}

	static void Opponent(List<string> seen, string name, GameObject gfx, GameObject model)
	{
		// A hidden opponent is left out, even if its model is still animating.
		if (gfx == null || !gfx.activeInHierarchy)
			return;
		seen.Add(name + " " + Playing(model.animation));
	}

	// The names of the clips playing, or "-".
	static string Playing(Animation animation)
	{
		List<string> clips = new List<string>();
		// Every state of the Animation is checked, and each one playing is listed in enumeration
		// order.
		foreach (AnimationState s in animation)
			if (animation.IsPlaying(s.name))
				clips.Add(s.name);
		return clips.Count == 0 ? "-" : string.Join(" ", clips);
	}

	static string Pixel(Camera cam, Vector3 world)
	{
		// WorldToScreenPoint gives pixels from the bottom-left corner; x and y are rounded, and
		// depth is dropped.
		Vector3 p = cam.WorldToScreenPoint(world);
		return Mathf.RoundToInt(p.x) + " " + Mathf.RoundToInt(p.y);
	}

	public static int Main(string[] args)
	{
		// Number formatting is set to the invariant culture for the whole process, so scores and
		// times always print with "." as the decimal point.
		CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		string url = null;
		for (int i = 0; i < args.Length; i++)
		{
			// Any other argument, or --url with no value after it, prints the usage line and exits
			// with code 2.
			if (args[i] == "--url" && i + 1 < args.Length)
				url = args[++i];
			else
			{
				System.Console.Error.WriteLine("usage: Start [--url ADDRESS]   (" + Usage + ", one a line on standard input)");
				return 2;
			}
		}
		string save = Application.persistentDataPath;  // GAME_SAVE_DIR, or a folder in the user's home
		Directory.CreateDirectory(save);
		Start(url, save);
		string line;
		while ((line = System.Console.In.ReadLine()) != null)
		{
			// Blank lines get no output at all, not even a screen.
			if (line.Trim().Length == 0)
				continue;
			string output;
			// A failing command does not end the loop; the exception goes to standard error and
			// the current screen is printed in its place.
			try { output = Do(line); }
			catch (System.Exception e) { System.Console.Error.WriteLine(e); output = Screen(); }
			System.Console.Out.WriteLine(output);
			// Output is flushed after each answer, so a program reading through a pipe gets it
			// right away.
			System.Console.Out.Flush();
		}
		return 0;
	}
}
