// Stand-in for the Unity engine: PlayerPrefs kept as key=value lines in Application.persistentDataPath/playerprefs.txt.
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
	/// <summary>
	/// Holds only ints, cached in memory and written as key=value lines to a text file only on
	/// Save, unlike Unity's platform-specific store, which also holds floats and strings.
	/// </summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, int> s_Values;
		static string s_LoadedFrom;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); } }

		static Dictionary<string, int> Values
		{
			get
			{
				string file = FilePath;
				if (s_Values != null && s_LoadedFrom == file) return s_Values;
				s_Values = new Dictionary<string, int>();
				s_LoadedFrom = file;
				if (File.Exists(file))
					foreach (string line in File.ReadAllLines(file))
					{
						int eq = line.LastIndexOf('=');
						int v;
						if (eq > 0 && int.TryParse(line.Substring(eq + 1), NumberStyles.Integer, CultureInfo.InvariantCulture, out v))
							s_Values[line.Substring(0, eq)] = v;
					}
				return s_Values;
			}
		}

		public static int GetInt(string key) { return GetInt(key, 0); }

		public static int GetInt(string key, int defaultValue)
		{
			int v;
			return Values.TryGetValue(key, out v) ? v : defaultValue;
		}

		public static void SetInt(string key, int value) { Values[key] = value; }

		/// <summary>Writes every value to the file (creates the folder).</summary>
		public static void Save()
		{
			Dictionary<string, int> values = Values;
			Directory.CreateDirectory(Application.persistentDataPath);
			List<string> lines = new List<string>();
			foreach (KeyValuePair<string, int> kv in values)
				lines.Add(kv.Key + "=" + kv.Value.ToString(CultureInfo.InvariantCulture));
			lines.Sort(System.StringComparer.Ordinal);
			File.WriteAllLines(FilePath, lines);
		}

		/// <summary>Forgets the cache: the next read loads the file again.</summary>
		internal static void ResetInternal() { s_Values = null; s_LoadedFrom = null; }
	}
}
