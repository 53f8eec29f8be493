using UnityEngine;

namespace DALTETEC.Core
{
	public static class StringUtils
	{
		/// <summary>
		/// Formats a time in seconds as "mm:ss", e.g. 120 gives "02:00"; with hundredths set it
		/// gives "mm:ss.hh", e.g. 65.5 gives "01:05.50". Parts are truncated, not rounded.
		/// </summary>
		public static string MillisecondsToTime(float seconds, bool hundredths)
		{
			int totalHundredths = Mathf.FloorToInt(Mathf.Max(seconds, 0.0f) * 100.0f + 0.001f);
			int minutes = totalHundredths / 6000;
			int secs = (totalHundredths / 100) % 60;

			string result = minutes.ToString("00") + ":" + secs.ToString("00");
			if (hundredths)
			{
				result += "." + (totalHundredths % 100).ToString("00");
			}
			return result;
		}
	}
}
