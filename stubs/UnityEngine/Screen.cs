// Stand-in for the Unity engine: the screen (fixed size, cursor flag).
namespace UnityEngine
{
	public static class Screen
	{
		public static int width { get { return 960; } }
		public static int height { get { return 600; } }
		public static bool showCursor { get; set; } = true;
	}
}
