// Stand-in for the Unity engine: Debug, which writes every log line to standard error.
namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message) => Write("", message);
		public static void LogWarning(object message) => Write("[warning] ", message);
		public static void LogError(object message) => Write("[error] ", message);

		// Type, message and the innermost frame: enough to find the fault without flooding the log.
		public static void LogException(System.Exception e)
		{
			string where = "";
			if (e.StackTrace != null)
			{
				string[] lines = e.StackTrace.Split('\n');
				where = lines.Length > 0 ? " " + lines[0].Trim() : "";
			}
			Write("[exception] ", e.GetType().Name + ": " + e.Message + where);
		}

		static void Write(string prefix, object message)
		{
			System.Console.Error.WriteLine(prefix + (message == null ? "Null" : message.ToString()));
		}
	}
}
