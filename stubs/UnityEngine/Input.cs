// Stand-in for the Unity engine: input fed by the start program (mouse position, presses and keys for one frame, clicks on objects).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode { None = 0, Return = 13, Escape = 27, Space = 32, P = 112 }

	public static class Input
	{
		static Vector3 s_MousePosition;
		static bool s_MouseQueued, s_MouseDown;
		static readonly HashSet<KeyCode> s_KeysQueued = new HashSet<KeyCode>(), s_KeysDown = new HashSet<KeyCode>();
		static readonly List<GameObject> s_Clicks = new List<GameObject>();

		/// <summary>Pixels, origin bottom-left.</summary>
		public static Vector3 mousePosition { get { return s_MousePosition; } }

		public static bool GetMouseButtonDown(int button) { return button == 0 && s_MouseDown; }
		public static bool GetKeyDown(KeyCode key) { return s_KeysDown.Contains(key); }

		// Start-facing: what the player does.
		public static void SetMousePosition(Vector3 position) { s_MousePosition = position; }
		/// <summary>The left button goes down during the next frame only.</summary>
		public static void QueueMouseDown() { s_MouseQueued = true; }
		/// <summary>The key goes down during the next frame only.</summary>
		public static void QueueKeyDown(KeyCode key) { s_KeysQueued.Add(key); }
		/// <summary>Next frame, OnMouseUpAsButton is sent to the object if it is active and has an enabled Collider or Collider2D.</summary>
		public static void QueueClick(GameObject target) { if (target != null) s_Clicks.Add(target); }

		/// <summary>Frame start: latches the queued presses and delivers the queued clicks.</summary>
		internal static void BeginFrame()
		{
			s_MouseDown = s_MouseQueued; s_MouseQueued = false;
			s_KeysDown.Clear(); s_KeysDown.UnionWith(s_KeysQueued); s_KeysQueued.Clear();
			if (s_Clicks.Count == 0) return;
			GameObject[] clicks = s_Clicks.ToArray();
			s_Clicks.Clear();
			foreach (GameObject go in clicks)
				if (go != null && Clickable(go))
					go.SendMessage("OnMouseUpAsButton", SendMessageOptions.DontRequireReceiver);
		}

		static bool Clickable(GameObject go)
		{
			foreach (Collider c in Engine.ActiveComponents<Collider>()) if (c.enabled && c.gameObject == go) return true;
			foreach (Collider2D c in Engine.ActiveComponents<Collider2D>()) if (c.enabled && c.gameObject == go) return true;
			return false;
		}

		/// <summary>Frame end: presses last one frame.</summary>
		internal static void EndFrame() { s_MouseDown = false; s_KeysDown.Clear(); }

		internal static void ResetInternal()
		{
			s_MousePosition = Vector3.zero;
			s_MouseQueued = s_MouseDown = false;
			s_KeysQueued.Clear(); s_KeysDown.Clear(); s_Clicks.Clear();
		}
	}
}
