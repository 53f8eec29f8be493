// Stand-in for the Unity engine: Component, Behaviour and MonoBehaviour (coroutines, messages, Unity 4 shortcuts).
using System.Collections;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject owner;

		public GameObject gameObject => owner;
		public Transform transform => owner.transform;

		public override string name
		{
			get => owner.name;
			set => owner.name = value;
		}

		/// <summary>
		/// Any string is stored as the tag here, where Unity throws for a tag that is not defined.
		/// </summary>
		public string tag
		{
			get => owner.tag;
			set => owner.tag = value;
		}

		/// <summary>
		/// A plain string comparison, so an undefined tag gives false here, unlike Unity, which
		/// throws.
		/// </summary>
		public bool CompareTag(string tag) => owner.CompareTag(tag);

		/// <summary>
		/// The Component constraint rules out interface types, which Unity's GetComponent&lt;T&gt;
		/// accepts.
		/// </summary>
		public T GetComponent<T>() where T : Component => owner.GetComponent<T>();
		public T GetComponentInChildren<T>() where T : Component => owner.GetComponentInChildren<T>();
		public T[] GetComponentsInChildren<T>() where T : Component => owner.GetComponentsInChildren<T>();

		public void SendMessage(string methodName) => owner.SendMessage(methodName);
		public void SendMessage(string methodName, object value) => owner.SendMessage(methodName, value);
		public void SendMessage(string methodName, SendMessageOptions options) => owner.SendMessage(methodName, options);
		public void SendMessage(string methodName, object value, SendMessageOptions options) => owner.SendMessage(methodName, value, options);
		public void SendMessageUpwards(string methodName) => owner.SendMessageUpwards(methodName);
		public void SendMessageUpwards(string methodName, object value) => owner.SendMessageUpwards(methodName, value);
		public void SendMessageUpwards(string methodName, SendMessageOptions options) => owner.SendMessageUpwards(methodName, options);
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) => owner.SendMessageUpwards(methodName, value, options);
		public void BroadcastMessage(string methodName) => owner.BroadcastMessage(methodName);
		public void BroadcastMessage(string methodName, object value) => owner.BroadcastMessage(methodName, value);
		public void BroadcastMessage(string methodName, SendMessageOptions options) => owner.BroadcastMessage(methodName, options);
		public void BroadcastMessage(string methodName, object value, SendMessageOptions options) => owner.BroadcastMessage(methodName, value, options);

		public Animation animation => owner.animation;
		public Rigidbody rigidbody => owner.rigidbody;
		public Collider collider => owner.collider;
		public Renderer renderer => owner.renderer;
		public Camera camera => owner.camera;
		public ParticleSystem particleSystem => owner.particleSystem;
		public Collider2D collider2D => owner.collider2D;

		// Hook: the object became active in hierarchy inside a scene (scene build, Instantiate, SetActive(true),
		// AddComponent at runtime), after Awake and OnEnable.
		internal virtual void OnActivated() { }

		// Hook: on the clone, after Instantiate's generic field copy; source is the original component.
		internal virtual void OnCloned(Component source) { }
	}

	public class Behaviour : Component
	{
		internal bool enabledFlag = true;

		// A disabled behaviour gets no Start/Update/LateUpdate but still receives messages.
		public bool enabled
		{
			get => enabledFlag;
			set
			{
				if (enabledFlag == value)
					return;
				enabledFlag = value;
				if (this is MonoBehaviour mb)
					Engine.EnabledChanged(mb);
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, started, enableNotified;

		// Runs synchronously up to the first yield.
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null)
				return null;
			if (!owner.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			return Coroutines.Start(this, routine);
		}

		// A parameterless IEnumerator method of this name, of any access.
		public Coroutine StartCoroutine(string methodName)
		{
			// Only a parameterless method is looked up; Unity also offers a StartCoroutine
			// overload that passes one argument.
			System.Reflection.MethodInfo m = Messages.Magic(GetType(), methodName);
			if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			return StartCoroutine(Messages.Invoke(this, m, null) as IEnumerator);
		}
	}
}
