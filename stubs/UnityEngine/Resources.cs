// Stand-in for the Unity engine: Resources.Load of sound placeholders under Application.dataPath/Resources.
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, AudioClip> s_Loaded = new Dictionary<string, AudioClip>();

		/// <summary>An AudioClip (1 s) named by the last path segment when a file
		/// Application.dataPath/Resources/PATH.* exists, else null. The same clip is returned for the same file.</summary>
		public static Object Load(string path)
		{
			if (string.IsNullOrEmpty(path)) return null;
			string full = Path.Combine(Application.dataPath, "Resources", path.Replace('\\', '/'));
			string dir = Path.GetDirectoryName(full), stem = Path.GetFileName(full);
			if (dir == null || stem.Length == 0 || !Directory.Exists(dir)) return null;
			string[] files = Directory.GetFiles(dir, stem + ".*");
			if (files.Length == 0) return null;
			System.Array.Sort(files, System.StringComparer.Ordinal);
			AudioClip clip;
			if (!s_Loaded.TryGetValue(files[0], out clip) || clip == null)
				s_Loaded[files[0]] = clip = new AudioClip(stem, 1f);
			return clip;
		}
	}
}
