// Stand-in for the Unity engine: WWW (file:// reads the file at once; http(s) goes to the tracking stand-in: logged, no network).
using System.IO;

namespace UnityEngine
{
	public class WWW : YieldInstruction
	{
		public WWW(string url) : this(url, null) { }

		public WWW(string url, byte[] postData)
		{
			this.url = url;
			text = "";
			if (url != null && url.StartsWith("file://", System.StringComparison.OrdinalIgnoreCase))
			{
				string path = new System.Uri(url).LocalPath;
				if (File.Exists(path)) text = File.ReadAllText(path);
				else error = "Couldn't open file " + path;
			}
			else if (url != null && (url.StartsWith("http://", System.StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", System.StringComparison.OrdinalIgnoreCase)))
				System.Console.Error.WriteLine("[track] " + url);
			else
				error = "Unsupported URL " + url;
			isDone = true;
		}

		public string url { get; private set; }
		public string text { get; private set; }
		public string error { get; private set; }
		public bool isDone { get; private set; }

		internal override bool KeepWaiting { get { return !isDone; } }

		/// <summary>Decodes %XX escapes and '+' as a space.</summary>
		public static string UnEscapeURL(string s)
		{
			return s == null ? null : System.Uri.UnescapeDataString(s.Replace('+', ' '));
		}
	}
}
