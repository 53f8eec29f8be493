// Stand-in for the Unity engine: coroutines and the yield instructions (WaitForSeconds, WaitForEndOfFrame, AsyncOperation).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	// A coroutine that yields one waits while KeepWaiting is true (WWW and AsyncOperation override it).
	public abstract class YieldInstruction
	{
		internal virtual bool KeepWaiting => false;
	}

	// Scaled time.
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	// Resumes after LateUpdate of the current frame, once per frame.
	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal bool done;
		internal object waitingOn;
		internal int yieldFrame;
		internal double resumeAt;

		internal override bool KeepWaiting => !done;
	}

	public class AsyncOperation : YieldInstruction
	{
		internal int frames;

		internal AsyncOperation() { }

		public bool isDone { get; private set; }
		public float progress { get; internal set; }

		internal void Finish()
		{
			progress = 1f;
			isDone = true;
		}

		internal override bool KeepWaiting => !isDone;
	}

	internal static class Coroutines
	{
		static readonly List<Coroutine> running = new List<Coroutine>();

		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine c = new Coroutine { owner = owner, routine = routine };
			running.Add(c);
			Advance(c);
			return c;
		}

		static void Advance(Coroutine c)
		{
			bool more = false;
			try
			{
				more = c.routine.MoveNext();
			}
			catch (System.Exception e)
			{
				Debug.LogException(e);
			}
			if (!more)
				c.done = true;
			if (c.done)
				return;
			c.waitingOn = c.routine.Current;
			c.yieldFrame = Engine.Frame;
			if (c.waitingOn is WaitForSeconds w)
				c.resumeAt = Time.timeD + w.seconds;
		}

		static bool OwnerGone(Coroutine c)
		{
			if (!c.done && (Object.IsNull(c.owner) || !c.owner.gameObject.activeInHierarchy))
				c.done = true;
			return c.done;
		}

		// The coroutine step of the frame: everything except end-of-frame waits, never twice in one frame.
		internal static void RunFrame()
		{
			foreach (Coroutine c in running.ToArray())
			{
				if (OwnerGone(c) || c.waitingOn is WaitForEndOfFrame || Engine.Frame <= c.yieldFrame)
					continue;
				if (c.waitingOn is WaitForSeconds ? Time.timeD + 1e-9 < c.resumeAt : c.waitingOn is YieldInstruction y && y.KeepWaiting)
					continue;
				Advance(c);
			}
			running.RemoveAll(c => c.done);
		}

		// Those that yielded WaitForEndOfFrame before this step began.
		internal static void RunEndOfFrame()
		{
			foreach (Coroutine c in running.ToArray())
				if (c.waitingOn is WaitForEndOfFrame && !OwnerGone(c))
					Advance(c);
			running.RemoveAll(c => c.done);
		}

		internal static void StopAll(MonoBehaviour owner)
		{
			foreach (Coroutine c in running)
				if (ReferenceEquals(c.owner, owner))
					c.done = true;
		}

		internal static void ResetInternal()
		{
			foreach (Coroutine c in running)
				c.done = true;
			running.Clear();
		}
	}
}
