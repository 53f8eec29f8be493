// Stand-in for the Unity engine: GameObject (active flag, tag, layer, components, Find*, messages, Unity 4 shortcuts).
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfFlag = true;
		internal bool keepOnLoad;   // DontDestroyOnLoad
		internal bool isPrefabRoot; // Engine.CreatePrefab
		readonly Transform transformComponent;

		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }

		// An active root of the loaded scenes.
		public GameObject(string name) : this(name, true) { }

		internal GameObject(string name, bool register)
		{
			this.name = name;
			transformComponent = (Transform)AddRaw(typeof(Transform));
			if (register)
				Engine.AddRoot(this);
		}

		internal Component AddRaw(System.Type type)
		{
			Component c = (Component)System.Activator.CreateInstance(type, true);
			c.owner = this;
			components.Add(c);
			return c;
		}

		public Transform transform => transformComponent;
		public GameObject gameObject => this;
		public bool activeSelf => activeSelfFlag;

		public bool activeInHierarchy
		{
			get
			{
				if (destroyed)
					return false;
				for (Transform t = transformComponent; t != null; t = t.parentT)
					if (!t.gameObject.activeSelfFlag)
						return false;
				return true;
			}
		}

		// Part of the loaded scenes: not inside a prefab, not destroyed.
		internal bool InWorld => !destroyed && !transformComponent.root.gameObject.isPrefabRoot;

		// Activation runs Awake (first time), OnEnable and the components' OnActivated; Start comes before the next Update.
		// Deactivation stops the coroutines of the whole subtree.
		public void SetActive(bool value) => Engine.SetActive(this, value);

		public bool CompareTag(string tag) => this.tag == tag;

		// Awake runs at once at runtime on an active object; while a scene builder runs it waits for the scene's.
		public T AddComponent<T>() where T : Component => (T)Engine.AddComponent(this, typeof(T));

		// First component of T or of a subclass, or null.
		public T GetComponent<T>() where T : Component
		{
			foreach (Component c in components)
				if (c is T t)
					return t;
			return null;
		}

		// Self and descendants depth-first, active objects only.
		public T GetComponentInChildren<T>() where T : Component
		{
			List<T> list = new List<T>();
			if (activeInHierarchy)
				Collect(this, list);
			return list.Count > 0 ? list[0] : null;
		}

		public T[] GetComponentsInChildren<T>() where T : Component
		{
			List<T> list = new List<T>();
			if (activeInHierarchy)
				Collect(this, list);
			return list.ToArray();
		}

		static void Collect<T>(GameObject go, List<T> list) where T : Component
		{
			foreach (Component c in go.components)
				if (c is T t)
					list.Add(t);
			foreach (Transform child in go.transformComponent.children)
				if (child.gameObject.activeSelfFlag)
					Collect(child.gameObject, list);
		}

		// Messages: every MonoBehaviour of the object (BroadcastMessage: and of its active descendants).
		public void SendMessage(string methodName) => Messages.Send(this, methodName, null, false, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, object value) => Messages.Send(this, methodName, value, true, SendMessageOptions.RequireReceiver);
		public void SendMessage(string methodName, SendMessageOptions options) => Messages.Send(this, methodName, null, false, options);
		public void SendMessage(string methodName, object value, SendMessageOptions options) => Messages.Send(this, methodName, value, true, options);
		public void SendMessageUpwards(string methodName) => Messages.Upwards(this, methodName, null, false, SendMessageOptions.RequireReceiver);
		public void SendMessageUpwards(string methodName, object value) => Messages.Upwards(this, methodName, value, true, SendMessageOptions.RequireReceiver);
		public void SendMessageUpwards(string methodName, SendMessageOptions options) => Messages.Upwards(this, methodName, null, false, options);
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) => Messages.Upwards(this, methodName, value, true, options);
		public void BroadcastMessage(string methodName) => Messages.Broadcast(this, methodName, null, false, SendMessageOptions.RequireReceiver);
		public void BroadcastMessage(string methodName, object value) => Messages.Broadcast(this, methodName, value, true, SendMessageOptions.RequireReceiver);
		public void BroadcastMessage(string methodName, SendMessageOptions options) => Messages.Broadcast(this, methodName, null, false, options);
		public void BroadcastMessage(string methodName, object value, SendMessageOptions options) => Messages.Broadcast(this, methodName, value, true, options);

		// Unity 4 shortcuts: the first component of that type, or null.
		public Animation animation => GetComponent<Animation>();
		public Rigidbody rigidbody => GetComponent<Rigidbody>();
		public Collider collider => GetComponent<Collider>();
		public Renderer renderer => GetComponent<Renderer>();
		public Camera camera => GetComponent<Camera>();
		public ParticleSystem particleSystem => GetComponent<ParticleSystem>();
		public Collider2D collider2D => GetComponent<Collider2D>();

		// Searches active objects of the loaded scenes only.
		public static GameObject Find(string name)
		{
			foreach (GameObject go in Engine.ActiveObjects())
				if (go.name == name)
					return go;
			return null;
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			foreach (GameObject go in Engine.ActiveObjects())
				if (go.tag == tag)
					return go;
			return null;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject go in Engine.ActiveObjects())
				if (go.tag == tag)
					list.Add(go);
			return list.ToArray();
		}
	}
}
