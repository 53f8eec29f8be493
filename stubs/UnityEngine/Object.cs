// Stand-in for the Unity engine: Object (fake null, Instantiate with a deep clone, Destroy, DontDestroyOnLoad, FindObjectOfType).
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	/// <summary>
	/// Imitates Unity's Object. Destroyed objects compare equal to null. Instantiate clones a
	/// GameObject tree in three passes: it builds every object, then copies component fields with
	/// references into the clone remapped, then hands the new components to the engine. Destroy and
	/// its delayed form are queued to the engine.
	/// </summary>
	public class Object
	{
		string objectName = "";
		internal bool destroyed;

		public virtual string name
		{
			get => objectName;
			set => objectName = value;
		}

		// Unity's "fake null": a destroyed object compares equal to null and converts to false.
		internal static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

		public static bool operator ==(Object a, Object b)
		{
			if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
				return IsNull(a) && IsNull(b);
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !IsNull(o);

		public override bool Equals(object other) => other is Object o ? ReferenceEquals(this, o) : other == null && destroyed;
		public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);
		public override string ToString() => name + " (" + GetType().FullName + ")";

		public static Object Instantiate(Object original) => Cloner.Instantiate(original, false, Vector3.zero, Quaternion.identity);

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) =>
			Cloner.Instantiate(original, true, position, rotation);

		// At the end of the frame; children go too.
		public static void Destroy(Object obj) => Engine.QueueDestroy(obj, 0f);

		// After t seconds of scaled time.
		public static void Destroy(Object obj, float t) => Engine.QueueDestroy(obj, t);

		// Keeps the object's hierarchy through LoadLevelAsync while it is a root.
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (!IsNull(go))
				go.keepOnLoad = true;
		}

		// The first one on an active object of the loaded scenes, or null.
		public static T FindObjectOfType<T>() where T : Object
		{
			foreach (GameObject go in Engine.ActiveObjects())
			{
				if (go is T g)
					return g;
				foreach (Component c in go.components)
					if (c is T t && !c.destroyed)
						return t;
			}
			return null;
		}

		internal Object CloneShallow() => (Object)MemberwiseClone();
	}

	// Instantiate: clones a hierarchy with all its components. Every object exists before any Awake runs.
	internal static class Cloner
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static Object Instantiate(Object original, bool placed, Vector3 position, Quaternion rotation)
		{
			if (Object.IsNull(original))
				throw new System.ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null)
			{
				// Any other kind of object is copied field by field with MemberwiseClone, so the
				// objects and collections it refers to are shared with the original, whereas Unity
				// copies such assets through serialization.
				Object copy = original.CloneShallow();
				copy.name = original.name + "(Clone)";
				return copy;
			}

			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			List<Component> originals = new List<Component>();
			GameObject clone = CloneTree(source, null, map, originals);
			Dictionary<object, object> visited = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			foreach (Component c in originals)
				CopyComponent(c, (Component)map[c], map, visited);
			foreach (Component c in originals)
			{
				try { ((Component)map[c]).OnCloned(c); }
				catch (System.Exception e) { Debug.LogException(e); }
			}

			clone.name = source.name + "(Clone)";
			Transform t = clone.transform;
			t.localPosition = placed ? position : source.transform.position;
			t.localRotation = placed ? rotation : source.transform.rotation;
			t.localScale = source.transform.localScale;
			Engine.AddRoot(clone);

			List<Component> created = new List<Component>();
			foreach (Component c in originals)
				created.Add((Component)map[c]);
			Engine.Created(created);
			return map[original];
		}

		static GameObject CloneTree(GameObject s, Transform parent, Dictionary<Object, Object> map, List<Component> originals)
		{
			GameObject g = new GameObject(s.name, false);
			g.tag = s.tag;
			g.layer = s.layer;
			g.activeSelfFlag = s.activeSelfFlag;
			map[s] = g;
			Transform st = s.transform, gt = g.transform;
			map[st] = gt;
			originals.Add(st);
			gt.SetLocal(st.localPosition, st.localRotation, st.localScale);
			if (parent != null)
			{
				gt.parentT = parent;
				parent.children.Add(gt);
			}
			foreach (Component c in s.components)
			{
				if (c is Transform)
					continue;
				map[c] = g.AddRaw(c.GetType());
				originals.Add(c);
			}
			foreach (Transform child in st.children)
				CloneTree(child.gameObject, gt, map, originals);
			return g;
		}

		// All instance fields of the component's own classes; the engine's base classes keep their own state.
		static void CopyComponent(Component s, Component d, Dictionary<Object, Object> map, Dictionary<object, object> visited)
		{
			if (s is Transform)
				return;
			if (s is Behaviour sb)
				((Behaviour)d).enabledFlag = sb.enabledFlag;
			// Every instance field is copied, private and non-serialized ones included, whereas
			// Unity's serialization-based clone copies only public or [SerializeField] fields.
			for (System.Type t = s.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Fields))
					f.SetValue(d, CopyValue(f.GetValue(s), map, visited));
		}

		// Objects inside the clone are remapped; arrays, lists and [Serializable] plain classes are copied
		// with the same remap; anything else is shared.
		static object CopyValue(object v, Dictionary<Object, Object> map, Dictionary<object, object> visited)
		{
			if (v == null || v is string)
				return v;
			if (v is Object o)
				return map.TryGetValue(o, out Object m) ? m : o;
			System.Type type = v.GetType();
			bool plain = type.IsDefined(typeof(System.SerializableAttribute), false) && !type.IsPrimitive && !type.IsEnum
				&& !(type.Namespace ?? "").StartsWith("System") && type.Namespace != "UnityEngine";
			if (type.IsValueType && !plain)
				return v;
			if (visited.TryGetValue(v, out object done))
				return done;
			if (v is System.Array a && a.Rank == 1)
			{
				System.Array copy = System.Array.CreateInstance(type.GetElementType(), a.Length);
				visited[v] = copy;
				for (int i = 0; i < a.Length; i++)
					copy.SetValue(CopyValue(a.GetValue(i), map, visited), i);
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)System.Activator.CreateInstance(type);
				visited[v] = copy;
				foreach (object item in (IList)v)
					copy.Add(CopyValue(item, map, visited));
				return copy;
			}
			if (plain)
			{
				object copy = RuntimeHelpers.GetUninitializedObject(type);
				if (!type.IsValueType)
					visited[v] = copy;
				for (System.Type t = type; t != null && t != typeof(object) && t != typeof(System.ValueType); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(Fields))
						f.SetValue(copy, CopyValue(f.GetValue(v), map, visited));
				return copy;
			}
			return v;
		}
	}
}
