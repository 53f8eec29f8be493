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

	// Puts the mouse where the game's own preview (Utils' ballistics from the ball start to the aim point on
	// the aim plane) drops the ball closest to the hoop's centre, or `missBy` metres beyond it.
	public static string AimAtBasket(float missBy = 0f)
	{
		InputManager input = Object.FindObjectOfType<InputManager>();
		Vector3 hoop = GameObject.FindGameObjectWithTag("Basket").transform.position;
		int mask = 1 << LayerMask.NameToLayer("aimPlane");
		float best = float.MaxValue;
		Vector3 bestMouse = Vector3.zero;
		for (int x = 0; x < Screen.width; x += 6)
			for (int y = 0; y < Screen.height; y += 6)
			{
				RaycastHit hit;
				if (!Physics.Raycast(Camera.main.ScreenPointToRay(new Vector3(x, y, 0)), out hit, 100, mask)
					|| hit.point.y <= hoop.y)
					continue;
				Vector3 start = input.BallStartPos;
				Vector3? fall = Utils.PredictPosByY(start, Utils.ComputeStartVel(start, hit.point), hoop.y);
				if (fall == null)
					continue;
				Vector3 off = fall.Value - hoop;
				off.y = 0;
				float miss = Mathf.Abs(off.magnitude - missBy);
				if (miss < best)
				{
					best = miss;
					bestMouse = new Vector3(x, y, 0);
				}
			}
		return Host.Do("mouse " + bestMouse.x + " " + bestMouse.y);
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
