// Stand-in for the Unity engine: Transform (hierarchy, local and world pose with scale, LookAt, Rotate, Find).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Stores only the local pose and recomputes world position, rotation and scale from the
	/// parents on every read; reparenting moves the object between its parent's children list and
	/// the engine's root set.
	/// </summary>
	public enum Space
	{
		World = 0,
		Self = 1
	}

	public sealed class Transform : Component, IEnumerable
	{
		internal Transform parentT;
		internal readonly List<Transform> children = new List<Transform>();
		Vector3 localPos;
		Quaternion localRot = Quaternion.identity;
		Vector3 localScl = Vector3.one;

		internal void SetLocal(Vector3 p, Quaternion r, Vector3 s)
		{
			localPos = p;
			localRot = r;
			localScl = s;
		}

		public Vector3 localPosition { get => localPos; set => localPos = value; }
		public Quaternion localRotation { get => localRot; set => localRot = value; }
		public Vector3 localScale { get => localScl; set => localScl = value; }

		public Vector3 position
		{
			get => parentT == null ? localPos : parentT.TransformPoint(localPos);
			set => localPos = parentT == null ? value : parentT.InverseTransformPoint(value);
		}

		public Quaternion rotation
		{
			get => parentT == null ? localRot : parentT.rotation * localRot;
			set => localRot = parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value;
		}

		// Product of the scales up the chain (exact without rotated, non-uniform parents).
		public Vector3 lossyScale => parentT == null ? localScl : Vector3.Scale(parentT.lossyScale, localScl);

		public Vector3 forward => rotation * Vector3.forward;
		public Vector3 right => rotation * Vector3.right;
		public Vector3 up => rotation * Vector3.up;

		// Keeps the world pose; null makes it a root of the loaded scenes.
		public Transform parent
		{
			get => parentT;
			set
			{
				Transform np = Object.IsNull(value) ? null : value;
				if (ReferenceEquals(np, parentT))
					return;
				for (Transform t = np; t != null; t = t.parentT)
					if (ReferenceEquals(t, this))
					{
						Debug.LogError("Cannot parent '" + name + "' under its own descendant");
						return;
					}
				Vector3 wp = position, ws = lossyScale;
				Quaternion wr = rotation;
				bool wasActive = gameObject.activeInHierarchy;
				if (parentT != null)
					parentT.children.Remove(this);
				else
					Engine.RemoveRoot(gameObject);
				parentT = np;
				if (np != null)
					np.children.Add(this);
				else
					Engine.AddRoot(gameObject);
				position = wp;
				rotation = wr;
				localScl = np == null ? ws : Divide(ws, np.lossyScale);
				Engine.ActiveChanged(gameObject, wasActive);
			}
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while (t.parentT != null)
					t = t.parentT;
				return t;
			}
		}

		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];

		// Direct children, inactive ones included.
		public Transform Find(string name)
		{
			// A path such as "a/b" is matched here as one whole name and finds nothing, unlike
			// Unity, whose Find follows the slashes down through descendants.
			foreach (Transform c in children)
				if (c.name == name)
					return c;
			return null;
		}

		public Transform FindChild(string name) => Find(name);

		public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

		// Local to world, scale included.
		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 v = localRot * Vector3.Scale(localScl, p) + localPos;
			return parentT == null ? v : parentT.TransformPoint(v);
		}

		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 v = parentT == null ? p : parentT.InverseTransformPoint(p);
			return Divide(Quaternion.Inverse(localRot) * (v - localPos), localScl);
		}

		static Vector3 Divide(Vector3 a, Vector3 b) =>
			new Vector3(b.x == 0f ? 0f : a.x / b.x, b.y == 0f ? 0f : a.y / b.y, b.z == 0f ? 0f : a.z / b.z);

		public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);

		public void LookAt(Vector3 worldPosition, Vector3 worldUp)
		{
			Vector3 dir = worldPosition - position;
			if (dir.sqrMagnitude > 1E-12f)
				rotation = Quaternion.LookRotation(dir, worldUp);
		}

		public void Rotate(Vector3 eulerAngles, Space relativeTo)
		{
			Quaternion q = Quaternion.Euler(eulerAngles);
			if (relativeTo == Space.Self)
				localRot = localRot * q;
			else
				rotation = q * rotation;
		}

		// Local space.
		public void Rotate(Vector3 axis, float angle)
		{
			localRot = localRot * Quaternion.AngleAxis(angle, axis);
		}
	}
}
