using UnityEngine;

// Small helpers the scene builders share: they do what the editor does when a scene is made by hand.
static class SceneKit
{
	public static GameObject Node(string name, Transform parent = null, string tag = null, bool active = true)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
			go.transform.parent = parent;
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		if (tag != null)
			go.tag = tag;
		if (!active)
			go.SetActive(false);
		return go;
	}

	public static GameObject Node(string name, GameObject parent, string tag = null, bool active = true)
	{
		return Node(name, parent == null ? null : parent.transform, tag, active);
	}
}
