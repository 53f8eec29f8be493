using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Boots the start's scenes on a save folder of the test's own and types commands, as a person would.
static class TestHost
{
	public static string NewSaveDir()
	{
		string dir = Path.Combine(Path.GetTempPath(), "game-tests", Path.GetRandomFileName());
		Directory.CreateDirectory(dir);
		return dir;
	}

	// Starts the game and runs until the presentation page is up; returns the screen.
	public static string Boot(string url = "", string saveDir = null)
	{
		FreshStatics();
		Host.Start(url, saveDir ?? NewSaveDir());
		return Host.Do("wait 6");
	}

	// Puts the mouse on the aim plane point whose launch (the game's preview: Utils' ballistics from the ball start)
	// drops the ball into the hoop, or `missBy` metres short of it. The arc peaks well above the hoop, so that the
	// ball comes down steeply through the rim instead of skimming its front; a shot that lands on the hoop's centre
	// needs no InputCorrection, so the plane the mouse hits is the one the shot uses.
	public static string AimAtBasket(float missBy = 0f)
	{
		Vector3 start = Object.FindObjectOfType<InputManager>().BallStartPos;
		Vector3 hoop = GameObject.FindGameObjectWithTag("Basket").transform.position;
		Vector3 ahead = hoop - start;
		ahead.y = 0;
		float distance = ahead.magnitude - missBy;
		Vector3 top = Vector3.up * (hoop.y - start.y + 1f + 0.25f * ahead.magnitude);
		float near = 0f, far = distance;
		for (int i = 0; i < 30; i++)
		{
			float mid = (near + far) / 2;
			Vector3? fall = Utils.PredictPosByY(start, Utils.ComputeStartVel(start, start + top + ahead.normalized * mid), hoop.y);
			Vector3 run = fall.Value - start;
			run.y = 0;
			if (run.magnitude < distance)
				near = mid;
			else
				far = mid;
		}
		Vector3 mouse = Camera.main.WorldToScreenPoint(start + top + ahead.normalized * near);
		return Host.Do(string.Format(CultureInfo.InvariantCulture, "mouse {0} {1}", mouse.x, mouse.y));
	}

	// A save folder holding the progress of an earlier run (Play already pressed once), plus `more`.
	public static string Progress(System.Action more = null)
	{
		string dir = NewSaveDir();
		FreshStatics();
		Host.Start("", dir);
		PlayerData.firstPlay = false;
		if (more != null)
			more();
		PlayerData.Save();
		return dir;
	}

	// Runs frames until `done` holds (at most `seconds`) and returns the screen.
	public static string Until(System.Func<bool> done, float seconds = 30f)
	{
		for (int i = 0; i < seconds * 60 && !done(); i++)
			Host.Do("wait 0.016");
		Assert.True(done(), "timed out at: " + Host.Screen());
		return Host.Screen();
	}

	public static string Do(params string[] commands)
	{
		string screen = null;
		foreach (string command in commands)
			screen = Host.Do(command);
		return screen;
	}

	// Each test is a new launch of the game: every static of the game's classes goes back to the value a new
	// process gives it, read once from a second, untouched copy of the game's assembly.
	static List<KeyValuePair<FieldInfo, object>> freshStatics;

	public static void FreshStatics()
	{
		if (freshStatics == null)
			freshStatics = ReadFreshStatics();
		foreach (KeyValuePair<FieldInfo, object> f in freshStatics)
			f.Key.SetValue(null, f.Value is System.Array ? ((System.Array)f.Value).Clone() : f.Value);
	}

	static List<KeyValuePair<FieldInfo, object>> ReadFreshStatics()
	{
		const BindingFlags all = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		List<KeyValuePair<FieldInfo, object>> list = new List<KeyValuePair<FieldInfo, object>>();
		Assembly game = typeof(GameManager).Assembly;
		AssemblyLoadContext context = new AssemblyLoadContext("fresh-statics", true);
		Assembly copy = context.LoadFromAssemblyPath(game.Location);
		foreach (System.Type type in game.GetTypes())
		{
			System.Type twin = copy.GetType(type.FullName);
			if (type.ContainsGenericParameters || twin == null)
				continue;
			foreach (FieldInfo field in type.GetFields(all))
			{
				if (field.IsLiteral || field.IsInitOnly)
					continue;
				object value = twin.GetField(field.Name, all).GetValue(null);
				if (value != null && field.FieldType.IsEnum)
					value = System.Enum.ToObject(field.FieldType, System.Convert.ToInt64(value, CultureInfo.InvariantCulture));
				if (value == null || field.FieldType.IsInstanceOfType(value))
					list.Add(new KeyValuePair<FieldInfo, object>(field, value));
			}
		}
		context.Unload();
		return list;
	}
}
