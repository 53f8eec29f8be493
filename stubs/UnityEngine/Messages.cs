// Stand-in for the Unity engine: messages by name (SendMessage, SendMessageUpwards, BroadcastMessage) and the
// reflection lookup of magic methods (Awake, Start, Update, ...) that the frame loop shares.
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}

	internal static class Messages
	{
		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<(System.Type, string), MethodInfo[]> cache = new Dictionary<(System.Type, string), MethodInfo[]>();

		// The methods of that name declared by the most-derived class that declares any (private ones of base
		// classes included), or null. The engine's own classes are not searched.
		internal static MethodInfo[] Lookup(System.Type type, string name)
		{
			if (cache.TryGetValue((type, name), out MethodInfo[] found))
				return found;
			for (System.Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				List<MethodInfo> here = new List<MethodInfo>();
				foreach (MethodInfo m in t.GetMethods(Declared))
					if (m.Name == name && !m.ContainsGenericParameters)
						here.Add(m);
				if (here.Count > 0)
				{
					found = here.ToArray();
					break;
				}
			}
			cache[(type, name)] = found;
			return found;
		}

		// A magic method with that many parameters, or null.
		internal static MethodInfo Magic(System.Type type, string name, int parameters = 0)
		{
			MethodInfo[] ms = Lookup(type, name);
			if (ms != null)
				foreach (MethodInfo m in ms)
					if (m.GetParameters().Length == parameters)
						return m;
			return null;
		}

		// Calls a method and logs any exception, as Unity does for every callback. Returns its result.
		internal static object Invoke(Object target, MethodInfo m, object[] args)
		{
			try
			{
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException ?? e);
			}
			catch (System.Exception e)
			{
				Debug.LogException(e);
			}
			return null;
		}

		internal static object CallMagic(MonoBehaviour mb, string name)
		{
			MethodInfo m = Magic(mb.GetType(), name);
			return m == null ? null : Invoke(mb, m, null);
		}

		// Delivers to every MonoBehaviour of one object; returns how many had a method of that name.
		static int Deliver(GameObject go, string name, object arg, bool hasArg)
		{
			if (Object.IsNull(go) || !go.activeInHierarchy || !go.InWorld)
				return 0;
			int receivers = 0;
			foreach (Component c in go.components.ToArray())
			{
				if (!(c is MonoBehaviour mb) || mb.destroyed)
					continue;
				MethodInfo[] ms = Lookup(mb.GetType(), name);
				if (ms == null)
					continue;
				receivers++;
				MethodInfo pick = null;
				object[] args = null;
				foreach (MethodInfo m in ms)
				{
					ParameterInfo[] ps = m.GetParameters();
					if (hasArg && ps.Length == 1 && (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg)))
					{
						pick = m;
						args = new object[] { arg };
						break;
					}
					if (ps.Length == 0 && pick == null)
						pick = m;
				}
				if (pick == null)
					Debug.LogError("Failed to call function " + name + " of class " + mb.GetType().Name + ": the parameters do not match");
				else
					Invoke(mb, pick, args);
			}
			return receivers;
		}

		static void Require(int receivers, string kind, string name, SendMessageOptions options)
		{
			if (receivers == 0 && options == SendMessageOptions.RequireReceiver)
				Debug.LogError(kind + " " + name + " has no receiver!");
		}

		internal static void Send(GameObject go, string name, object arg, bool hasArg, SendMessageOptions options)
		{
			Require(Deliver(go, name, arg, hasArg), "SendMessage", name, options);
		}

		internal static void Upwards(GameObject go, string name, object arg, bool hasArg, SendMessageOptions options)
		{
			int n = 0;
			for (Transform t = go.transform; t != null; t = t.parentT)
				n += Deliver(t.gameObject, name, arg, hasArg);
			Require(n, "SendMessageUpwards", name, options);
		}

		internal static void Broadcast(GameObject go, string name, object arg, bool hasArg, SendMessageOptions options)
		{
			Require(BroadcastTree(go, name, arg, hasArg), "BroadcastMessage", name, options);
		}

		// The object, then its children depth-first in hierarchy order; inactive subtrees are skipped.
		static int BroadcastTree(GameObject go, string name, object arg, bool hasArg)
		{
			if (Object.IsNull(go) || !go.activeInHierarchy)
				return 0;
			int n = Deliver(go, name, arg, hasArg);
			foreach (Transform child in go.transform.children.ToArray())
				n += BroadcastTree(child.gameObject, name, arg, hasArg);
			return n;
		}
	}
}
