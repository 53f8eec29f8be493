using System.IO;
using UnityEngine;

namespace DALTETEC.Core
{
	public static class CoreUtils
	{
		/// <summary>
		/// Resolves a path relative to the game's data folder; as a file:// URL when asUrl is set,
		/// for loading with WWW.
		/// </summary>
		public static string GetFullPath(string relativePath, bool asUrl)
		{
			string fullPath = Path.GetFullPath(Path.Combine(Application.dataPath, relativePath));
			if (!asUrl)
			{
				return fullPath;
			}
			return "file://" + fullPath;
		}
	}
}
