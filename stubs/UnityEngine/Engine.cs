// Stand-in for the Unity engine: the host side (frame loop, lifecycle, scenes, prefabs, destroys) that the start program drives.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Engine
	{
		public static float FrameStep = 1f / 60f;
		public static int Frame { get; private set; }

		sealed class PendingLoad
		{
			public string name;
			public AsyncOperation op; // null: additive
		}

		static readonly Dictionary<string, System.Action> scenes = new Dictionary<string, System.Action>();
		static readonly List<GameObject> roots = new List<GameObject>();   // roots of the loaded scenes, in order
		static readonly List<GameObject> prefabs = new List<GameObject>();
		static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
		static readonly List<(Object obj, double due)> destroys = new List<(Object, double)>();
		static readonly List<PendingLoad> loads = new List<PendingLoad>();
		static List<Component> wakeList = new List<Component>();
		static int building;
		static double physicsTime;

		// ---- Public hooks for the start program and the tests ----

		// Forgets everything so that a test can boot afresh in the same process.
		public static void Reset()
		{
			foreach (GameObject go in roots.ToArray())
				Kill(go, false);
			foreach (GameObject go in prefabs.ToArray())
				Kill(go, false);
			roots.Clear();
			prefabs.Clear();
			scenes.Clear();
			pendingStart.Clear();
			destroys.Clear();
			loads.Clear();
			wakeList = new List<Component>();
			building = 0;
			Coroutines.ResetInternal();
			Frame = 0;
			physicsTime = 0;
			Time.ResetInternal();
			Random.Seed(Random.DefaultSeed);
			Application.loadedLevelName = "";
			Guard(Input.ResetInternal);
			Guard(PlayerPrefs.ResetInternal);
			Guard(Outside.ResetInternal);
		}

		// The builder makes the scene's objects; no Awake/OnEnable/Start runs until it returns.
		public static void RegisterScene(string name, System.Action build) => scenes[name] = build;

		internal static bool HasScene(string name) => name != null && scenes.ContainsKey(name);

		// Loads the first scene at once, like Application.LoadLevel.
		public static void Boot(string scene)
		{
			if (!HasScene(scene))
				Debug.LogError("Scene '" + scene + "' is not registered");
			else
				LoadSingle(scene);
		}

		// A root outside any scene: never updated, found or messaged. Children parented under it belong to it.
		public static GameObject CreatePrefab(string name)
		{
			GameObject go = new GameObject(name, false) { isPrefabRoot = true };
			prefabs.Add(go);
			return go;
		}

		public static IEnumerable<GameObject> Roots => roots.ToArray();

		public static void Run(float seconds)
		{
			int frames = (int)System.Math.Ceiling(seconds / FrameStep - 1e-4);
			for (int i = 0; i < frames; i++)
				Step();
		}

		// One frame, in the order of the team contract.
		public static void Step()
		{
			Frame++;
			Guard(Input.BeginFrame);
			Time.Advance(FrameStep);

			physicsTime += Time.deltaTime;
			int steps = 0;
			float fixedStep = Time.fixedDeltaTime;
			while (fixedStep > 0f && physicsTime + 1e-9 >= fixedStep)
			{
				Guard(() => Physics.Step(fixedStep));
				physicsTime -= fixedStep;
				if (++steps >= 100)
				{
					physicsTime = 0;
					break;
				}
			}

			RunStarts();
			RunMagic("Update");
			Coroutines.RunFrame();
			float dt = Time.deltaTime;
			Guard(() => Animation.StepAll(dt));
			Guard(() => ParticleSystem.StepAll(dt));
			Guard(() => AudioSource.StepAll(FrameStep));
			RunMagic("LateUpdate");
			Coroutines.RunEndOfFrame();
			RunLoads();
			RunDestroys();
			Guard(Input.EndFrame);
		}

		// Sends OnApplicationPause(bool) to every MonoBehaviour on active objects.
		public static void SetApplicationPaused(bool paused)
		{
			foreach (MonoBehaviour mb in ActiveComponents<MonoBehaviour>())
			{
				System.Reflection.MethodInfo m = Messages.Magic(mb.GetType(), "OnApplicationPause", 1);
				if (m != null)
					Messages.Invoke(mb, m, new object[] { paused });
			}
		}

		// Live components of T on objects active in hierarchy in the loaded scenes.
		internal static IEnumerable<T> ActiveComponents<T>() where T : Component
		{
			List<T> list = new List<T>();
			foreach (GameObject go in ActiveObjects())
				foreach (Component c in go.components)
					if (c is T t && !c.destroyed)
						list.Add(t);
			return list;
		}

		// ---- Objects ----

		// Active objects of the loaded scenes, depth-first in hierarchy order.
		internal static List<GameObject> ActiveObjects()
		{
			List<GameObject> list = new List<GameObject>();
			foreach (GameObject root in roots.ToArray())
				CollectActive(root, list);
			return list;
		}

		static void CollectActive(GameObject go, List<GameObject> list)
		{
			if (go.destroyed || !go.activeSelfFlag)
				return;
			list.Add(go);
			foreach (Transform child in go.transform.children.ToArray())
				CollectActive(child.gameObject, list);
		}

		internal static void AddRoot(GameObject go)
		{
			if (go.isPrefabRoot)
			{
				if (!prefabs.Contains(go))
					prefabs.Add(go);
			}
			else if (!roots.Contains(go))
				roots.Add(go);
		}

		internal static void RemoveRoot(GameObject go)
		{
			roots.Remove(go);
			prefabs.Remove(go);
		}

		internal static Component AddComponent(GameObject go, System.Type type)
		{
			if (type == typeof(Transform))
				return go.transform;
			Component c = go.AddRaw(type);
			Created(new List<Component> { c });
			return c;
		}

		// New components (AddComponent, Instantiate): woken at once, or with the scene while a builder runs.
		internal static void Created(List<Component> comps)
		{
			if (building > 0)
				wakeList.AddRange(comps);
			else
				Activate(comps);
		}

		static bool Live(Component c) => !c.destroyed && c.gameObject.activeInHierarchy && c.gameObject.InWorld;

		// All Awakes first (once per behaviour), then OnEnable, then the components' OnActivated hooks.
		static void Activate(List<Component> comps)
		{
			foreach (Component c in comps)
				if (c is MonoBehaviour mb && !mb.awoken && Live(mb))
				{
					mb.awoken = true;
					pendingStart.Add(mb);
					Messages.CallMagic(mb, "Awake");
				}
			foreach (Component c in comps)
				if (c is MonoBehaviour mb && mb.awoken && mb.enabledFlag && !mb.enableNotified && Live(mb))
				{
					mb.enableNotified = true;
					Messages.CallMagic(mb, "OnEnable");
				}
			foreach (Component c in comps)
				if (Live(c))
					Guard(c.OnActivated);
		}

		internal static void SetActive(GameObject go, bool value)
		{
			if (go.activeSelfFlag == value)
				return;
			bool was = go.activeInHierarchy;
			go.activeSelfFlag = value;
			ActiveChanged(go, was);
		}

		// Runs activation or deactivation when the object's activeInHierarchy changed.
		internal static void ActiveChanged(GameObject go, bool was)
		{
			bool now = go.activeInHierarchy;
			if (was == now || building > 0 || !go.InWorld)
				return;
			List<Component> comps = new List<Component>();
			foreach (GameObject g in SubtreeBySelf(go))
				comps.AddRange(g.components);
			if (now)
			{
				Activate(comps);
				return;
			}
			foreach (Component c in comps)
				if (c is MonoBehaviour mb)
				{
					Coroutines.StopAll(mb);
					if (mb.enableNotified)
					{
						mb.enableNotified = false;
						Messages.CallMagic(mb, "OnDisable");
					}
				}
		}

		// The object and the descendants whose own flags are set.
		static List<GameObject> SubtreeBySelf(GameObject go)
		{
			List<GameObject> list = new List<GameObject> { go };
			for (int i = 0; i < list.Count; i++)
				foreach (Transform child in list[i].transform.children)
					if (child.gameObject.activeSelfFlag)
						list.Add(child.gameObject);
			return list;
		}

		internal static void EnabledChanged(MonoBehaviour mb)
		{
			if (building > 0 || !mb.awoken || !Live(mb))
				return;
			if (mb.enabledFlag && !mb.enableNotified)
			{
				mb.enableNotified = true;
				Messages.CallMagic(mb, "OnEnable");
			}
			else if (!mb.enabledFlag && mb.enableNotified)
			{
				mb.enableNotified = false;
				Messages.CallMagic(mb, "OnDisable");
			}
		}

		// ---- Frame steps ----

		// Start (void or IEnumerator) once, before the first Update, for enabled behaviours on active objects.
		static void RunStarts()
		{
			for (int pass = 0; pass < 10 && pendingStart.Count > 0; pass++)
			{
				bool any = false;
				foreach (MonoBehaviour mb in pendingStart.ToArray())
				{
					if (mb.destroyed || mb.started)
					{
						pendingStart.Remove(mb);
						continue;
					}
					if (!mb.enabledFlag || !Live(mb))
						continue;
					pendingStart.Remove(mb);
					mb.started = true;
					any = true;
					if (Messages.CallMagic(mb, "Start") is System.Collections.IEnumerator routine)
						mb.StartCoroutine(routine);
				}
				if (!any)
					break;
			}
		}

		static void RunMagic(string name)
		{
			foreach (MonoBehaviour mb in ActiveComponents<MonoBehaviour>())
			{
				System.Reflection.MethodInfo m = Messages.Magic(mb.GetType(), name);
				if (m != null && mb.started && mb.enabledFlag && Live(mb))
					Messages.Invoke(mb, m, null);
			}
		}

		// ---- Scenes ----

		internal static void QueueLoad(string name, AsyncOperation op) => loads.Add(new PendingLoad { name = name, op = op });

		// Additive loads are built at the end of the frame; an async load rises 0.3, 0.6, 0.9, then swaps the scene.
		static void RunLoads()
		{
			foreach (PendingLoad load in loads.ToArray())
			{
				if (load.op == null)
				{
					loads.Remove(load);
					Build(load.name);
				}
				else if (++load.op.frames < 4)
					load.op.progress = 0.3f * load.op.frames;
				else
				{
					loads.Remove(load);
					LoadSingle(load.name);
					load.op.Finish();
				}
			}
		}

		// Destroys every object not under a DontDestroyOnLoad root, then builds the scene.
		static void LoadSingle(string name)
		{
			foreach (GameObject go in roots.ToArray())
				if (!go.keepOnLoad)
					DestroyNow(go);
			Application.loadedLevelName = name;
			Build(name);
		}

		static void Build(string name)
		{
			if (!HasScene(name))
			{
				Debug.LogError("Scene '" + name + "' is not registered");
				return;
			}
			building++;
			try
			{
				scenes[name]();
			}
			catch (System.Exception e)
			{
				Debug.LogException(e);
			}
			finally
			{
				building--;
			}
			if (building == 0)
			{
				List<Component> comps = wakeList;
				wakeList = new List<Component>();
				Activate(comps);
			}
		}

		// ---- Destroys ----

		internal static void QueueDestroy(Object obj, float t)
		{
			if (!Object.IsNull(obj))
				destroys.Add((obj, Time.timeD + t));
		}

		static void RunDestroys()
		{
			List<Object> due = new List<Object>();
			destroys.RemoveAll(d =>
			{
				if (d.due > Time.timeD + 1e-9)
					return false;
				due.Add(d.obj);
				return true;
			});
			foreach (Object obj in due)
				DestroyNow(obj);
		}

		internal static void DestroyNow(Object obj)
		{
			if (Object.IsNull(obj))
				return;
			if (obj is GameObject go)
			{
				Kill(go, true);
				Transform t = go.transform;
				if (t.parentT != null)
					t.parentT.children.Remove(t);
				else
					RemoveRoot(go);
			}
			else if (obj is Transform)
				Debug.LogError("Destroying the Transform component is not permitted; destroy the GameObject instead");
			else if (obj is Component c)
			{
				KillComponent(c, true);
				c.gameObject.components.Remove(c);
			}
			else
				obj.destroyed = true;
		}

		// Marks a whole subtree destroyed and stops its coroutines (OnDisable runs unless the engine is reset).
		static void Kill(GameObject go, bool callbacks)
		{
			if (go.destroyed)
				return;
			foreach (Component c in go.components.ToArray())
				KillComponent(c, callbacks);
			go.destroyed = true;
			foreach (Transform child in go.transform.children.ToArray())
				Kill(child.gameObject, callbacks);
		}

		static void KillComponent(Component c, bool callbacks)
		{
			if (c is MonoBehaviour mb)
			{
				Coroutines.StopAll(mb);
				if (callbacks && mb.enableNotified && !mb.destroyed)
				{
					mb.enableNotified = false;
					Messages.CallMagic(mb, "OnDisable");
				}
			}
			c.destroyed = true;
		}

		static void Guard(System.Action action)
		{
			try
			{
				action();
			}
			catch (System.Exception e)
			{
				Debug.LogException(e);
			}
		}
	}
}
