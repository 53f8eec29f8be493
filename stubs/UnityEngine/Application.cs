// Stand-in for the Unity engine: Application (scene loading, the hosting page, data paths).
namespace UnityEngine
{
	public static class Application
	{
		static string dataPathSet, persistentPathSet;

		// Name of the last non-additive load.
		public static string loadedLevelName { get; internal set; } = "";

		// Address of the hosting page (Unity 4 web player); the start sets it.
		public static string srcValue { get; set; } = "";

		public static string dataPath
		{
			get => dataPathSet ?? System.IO.Path.Combine(System.AppContext.BaseDirectory, "Assets");
			set => dataPathSet = value;
		}

		// Read from GAME_SAVE_DIR each time unless set, so a test can pick its folder through the environment.
		public static string persistentDataPath
		{
			get
			{
				if (persistentPathSet != null)
					return persistentPathSet;
				string env = System.Environment.GetEnvironmentVariable("GAME_SAVE_DIR");
				if (!string.IsNullOrEmpty(env))
					return env;
				return System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile), ".basket-arcade-save");
			}
			set => persistentPathSet = value;
		}

		public static void ExternalEval(string script) => Outside.Eval(script);
		public static void ExternalCall(string functionName, params object[] args) => Outside.Call(functionName, args);

		public static bool CanStreamedLevelBeLoaded(string levelName) => Engine.HasScene(levelName);

		// Built at the end of the current frame, beside what is loaded.
		public static void LoadLevelAdditive(string levelName) => Engine.QueueLoad(levelName, null);

		// Over the next frames: progress rises, then every object not under a DontDestroyOnLoad root is
		// destroyed, the scene is built, loadedLevelName is set and isDone becomes true.
		public static AsyncOperation LoadLevelAsync(string levelName)
		{
			AsyncOperation op = new AsyncOperation();
			if (!Engine.HasScene(levelName))
			{
				Debug.LogError("Level '" + levelName + "' couldn't be loaded because it is not registered");
				op.Finish();
				return op;
			}
			Engine.QueueLoad(levelName, op);
			return op;
		}
	}
}
