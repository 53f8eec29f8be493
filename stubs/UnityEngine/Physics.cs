// Stand-in for the Unity engine: physics (rigid bodies, colliders, contacts, triggers, raycasts, layers).
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Imitates Unity's physics with a simple fixed-step solver. Step moves each non-kinematic
	/// Rigidbody under gravity and queued forces in substeps. It pushes the body's colliders out of
	/// solid ones, using spheres that stand for each moving collider, and then sends enter messages
	/// for pairs that newly touch. Raycast tests rays against the same world-space shapes.
	/// </summary>
	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

	[System.Flags]
	public enum RigidbodyConstraints
	{
		None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8,
		FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64,
		FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
	}

	public struct Ray
	{
		Vector3 m_Origin, m_Direction;
		public Ray(Vector3 origin, Vector3 direction) { m_Origin = origin; m_Direction = direction.normalized; }
		public Vector3 origin { get { return m_Origin; } set { m_Origin = value; } }
		public Vector3 direction { get { return m_Direction; } set { m_Direction = value.normalized; } }
		public Vector3 GetPoint(float distance) { return m_Origin + m_Direction * distance; }
		public override string ToString() { return "Origin: " + m_Origin + ", Dir: " + m_Direction; }
	}

	/// <summary>
	/// Only point, distance and collider are filled; Unity's hit also carries a surface normal, the
	/// rigidbody and more.
	/// </summary>
	public struct RaycastHit
	{
		public Vector3 point { get; internal set; }
		public float distance { get; internal set; }
		public Collider collider { get; internal set; }
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	public struct LayerMask
	{
		// The project's layer table (Unity's built-in layers plus the game's own).
		static readonly Dictionary<string, int> s_Layers = new Dictionary<string, int> {
			{ "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 }, { "aimPlane", 8 } };

		int m_Mask;
		public int value { get { return m_Mask; } set { m_Mask = value; } }
		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
		public static implicit operator LayerMask(int mask) { LayerMask m = new LayerMask(); m.m_Mask = mask; return m; }
		/// <summary>
		/// Names are looked up in the fixed table above instead of the project's layer settings
		/// that Unity reads; any other name gives -1.
		/// </summary>
		public static int NameToLayer(string layerName)
		{
			int layer;
			return layerName != null && s_Layers.TryGetValue(layerName, out layer) ? layer : -1;
		}
	}

	public class Collision
	{
		internal Collision(Collider other) { collider = other; }
		public Collider collider { get; private set; }
		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return collider.transform; } }
	}

	public class Rigidbody : Component
	{
		public float mass = 1f;
		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public RigidbodyConstraints constraints { get; set; }
		public bool isKinematic { get; set; }
		public bool useGravity { get; set; } = true;
		internal Vector3 m_Accel;   // Force/Acceleration modes, applied over the next step

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			switch (mode)
			{
				// Impulse and VelocityChange change velocity at once, so the new value can be read
				// before the next step, unlike Unity, where the change appears only after the
				// physics step.
				case ForceMode.Impulse: velocity = velocity + force * (1f / mass); break;
				case ForceMode.VelocityChange: velocity = velocity + force; break;
				case ForceMode.Force: m_Accel = m_Accel + force * (1f / mass); break;
				default: m_Accel = m_Accel + force; break;
			}
		}
	}

	public abstract class Collider : Component
	{
		static int s_NextId;
		internal int m_Id = ++s_NextId;
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		internal abstract Physics.Shape GetShape();
		internal override void OnCloned(Component source) { m_Id = ++s_NextId; }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = new Vector3(1f, 1f, 1f);
		internal override Physics.Shape GetShape() { return Physics.Shape.Box(transform, center, size); }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		internal override Physics.Shape GetShape() { return Physics.Shape.Sphere(transform, center, radius); }
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		/// <summary>Axis of the capsule in local space: 0 = X, 1 = Y, 2 = Z.</summary>
		public int direction { get; set; } = 1;
		internal override Physics.Shape GetShape() { return Physics.Shape.Capsule(transform, center, radius, height, direction); }
	}

	// 2D colliders only gate mouse clicks on UI objects.
	public class Collider2D : Behaviour { }
	public class BoxCollider2D : Collider2D { }

	public static class Physics
	{
		public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

		/// <summary>
		/// Every contact uses these fixed values and no physic material is read; Unity's default
		/// material has no bounciness, so there a body does not bounce back like this.
		/// </summary>
		const float Restitution = 0.6f, Friction = 0.3f, BounceThreshold = 1f, MaxAngularVelocity = 7f, ContactSkin = 0.005f;
		const float MaxSlowdown = 0.3f; // a bounce keeps at least 70% of the sliding speed (the rest turns into spin)
		static HashSet<(Collider, Collider)> s_Contacts = new HashSet<(Collider, Collider)>();

		/// <summary>A collider in world space: an oriented box, or a segment a-b swept by radius r (a sphere when a == b).</summary>
		internal struct Shape
		{
			public bool box;
			public Vector3 c, ax, ay, az, h;   // box: center, world axes, half extents
			public Vector3 a, b; public float r; // swept sphere

			static Vector3 LossyScale(Transform t)
			{
				Vector3 s = t.lossyScale;
				return new Vector3(System.MathF.Abs(s.x), System.MathF.Abs(s.y), System.MathF.Abs(s.z));
			}

			public static Shape Box(Transform t, Vector3 center, Vector3 size)
			{
				Vector3 s = LossyScale(t); Quaternion q = t.rotation;
				Shape sh = new Shape { box = true, c = t.TransformPoint(center), ax = q * Vector3.right, ay = q * Vector3.up, az = q * Vector3.forward };
				sh.h = new Vector3(System.MathF.Abs(size.x) * s.x * 0.5f, System.MathF.Abs(size.y) * s.y * 0.5f, System.MathF.Abs(size.z) * s.z * 0.5f);
				return sh;
			}

			public static Shape Sphere(Transform t, Vector3 center, float radius)
			{
				Vector3 s = LossyScale(t); Vector3 c = t.TransformPoint(center);
				return new Shape { c = c, a = c, b = c, r = radius * System.MathF.Max(s.x, System.MathF.Max(s.y, s.z)) };
			}

			public static Shape Capsule(Transform t, Vector3 center, float radius, float height, int direction)
			{
				Vector3 s = LossyScale(t); Vector3 c = t.TransformPoint(center);
				float along = direction == 0 ? s.x : direction == 2 ? s.z : s.y;
				float across = direction == 0 ? System.MathF.Max(s.y, s.z) : direction == 2 ? System.MathF.Max(s.x, s.y) : System.MathF.Max(s.x, s.z);
				Vector3 axis = t.rotation * (direction == 0 ? Vector3.right : direction == 2 ? Vector3.forward : Vector3.up);
				float r = radius * across, half = System.MathF.Max(0f, height * along * 0.5f - r);
				return new Shape { c = c, a = c - axis * half, b = c + axis * half, r = r };
			}

			public void Translate(Vector3 d) { c = c + d; a = a + d; b = b + d; }
		}

		static Vector3 ClosestOnSegment(Vector3 a, Vector3 b, Vector3 p)
		{
			Vector3 ab = b - a; float len2 = Vector3.Dot(ab, ab);
			if (len2 < 1e-12f) return a;
			float t = Vector3.Dot(p - a, ab) / len2;
			return a + ab * (t < 0f ? 0f : t > 1f ? 1f : t);
		}

		/// <summary>Sphere (p, radius) against a shape: the push-out normal (from the shape to the sphere) and depth, if they overlap within skin.</summary>
		static bool SphereVs(Vector3 p, float radius, Shape s, float skin, out Vector3 normal, out float depth)
		{
			normal = Vector3.up; depth = 0f;
			if (s.box)
			{
				Vector3 d = p - s.c;
				float dx = Vector3.Dot(d, s.ax), dy = Vector3.Dot(d, s.ay), dz = Vector3.Dot(d, s.az);
				float qx = Clamp(dx, s.h.x), qy = Clamp(dy, s.h.y), qz = Clamp(dz, s.h.z);
				if (qx == dx && qy == dy && qz == dz)
				{
					// Center inside the box: leave by the nearest face.
					float fx = s.h.x - System.MathF.Abs(dx), fy = s.h.y - System.MathF.Abs(dy), fz = s.h.z - System.MathF.Abs(dz);
					if (fx <= fy && fx <= fz) { normal = s.ax * (dx < 0f ? -1f : 1f); depth = radius + fx; }
					else if (fy <= fz) { normal = s.ay * (dy < 0f ? -1f : 1f); depth = radius + fy; }
					else { normal = s.az * (dz < 0f ? -1f : 1f); depth = radius + fz; }
					return true;
				}
				Vector3 off = d - (s.ax * qx + s.ay * qy + s.az * qz);
				float dist = off.magnitude;
				if (dist >= radius + skin) return false;
				normal = off * (1f / dist); depth = radius - dist;
				return true;
			}
			Vector3 q = ClosestOnSegment(s.a, s.b, p);
			Vector3 v = p - q; float l = v.magnitude;
			if (l >= radius + s.r + skin) return false;
			if (l > 1e-6f) normal = v * (1f / l);
			depth = radius + s.r - l;
			return true;
		}

		static float Clamp(float v, float h) { return v < -h ? -h : v > h ? h : v; }

		/// <summary>The spheres that stand for a moving collider: exact for a sphere, a chain for a capsule, the bounding sphere for a box.</summary>
		static List<(Vector3 p, float r)> Spheres(Shape s)
		{
			List<(Vector3, float)> list = new List<(Vector3, float)>();
			// A box that moves is tested as its bounding sphere, so it stops at that sphere's
			// radius from other colliders instead of at its faces as in Unity.
			if (s.box) { list.Add((s.c, s.h.magnitude)); return list; }
			float len = (s.b - s.a).magnitude;
			int n = len < 1e-6f ? 1 : 1 + (int)System.MathF.Ceiling(len / System.MathF.Max(s.r, 1e-3f));
			for (int i = 0; i < n; i++) list.Add((n == 1 ? s.a : Vector3.Lerp(s.a, s.b, i / (float)(n - 1)), s.r));
			return list;
		}

		static bool Overlap(Shape body, Shape other, float skin, out Vector3 normal, out float depth)
		{
			normal = Vector3.up; depth = 0f; bool any = false;
			foreach ((Vector3 p, float r) in Spheres(body))
			{
				Vector3 n; float d;
				if (SphereVs(p, r, other, skin, out n, out d) && (!any || d > depth)) { normal = n; depth = d; any = true; }
			}
			return any;
		}

		static bool IsDynamic(Rigidbody rb)
		{
			return !rb.isKinematic && (rb.constraints & RigidbodyConstraints.FreezePosition) != RigidbodyConstraints.FreezePosition;
		}

		/// <summary>One fixed step: moves the free bodies under gravity, resolves their contacts with solid colliders,
		/// then sends OnTriggerEnter / OnCollisionEnter for the pairs that touch now and did not touch in the previous step.</summary>
		internal static void Step(float dt)
		{
			if (dt <= 0f) return;
			List<Collider> colliders = new List<Collider>();
			foreach (Collider c in Engine.ActiveComponents<Collider>()) if (c.enabled) colliders.Add(c);
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();

			foreach (Rigidbody rb in new List<Rigidbody>(Engine.ActiveComponents<Rigidbody>()))
			{
				GameObject go = rb.gameObject;
				List<Collider> own = new List<Collider>(), others = new List<Collider>();
				foreach (Collider c in colliders) (c.gameObject == go ? own : others).Add(c);
				bool dynamic = IsDynamic(rb);
				if (!dynamic) { rb.m_Accel = Vector3.zero; }
				if (own.Count == 0 && !dynamic) continue;

				Transform t = rb.transform;
				List<Shape> otherShapes = new List<Shape>(others.Count);
				foreach (Collider c in others) otherShapes.Add(c.GetShape());
				List<Shape> ownShapes = new List<Shape>(own.Count);
				float minRadius = 0.5f;
				foreach (Collider c in own) { Shape s = c.GetShape(); ownShapes.Add(s); minRadius = System.MathF.Min(minRadius, s.box ? System.MathF.Min(s.h.x, System.MathF.Min(s.h.y, s.h.z)) : s.r); }
				minRadius = System.MathF.Max(minRadius, 0.01f);

				Vector3 v = rb.velocity;
				int steps = 1;
				if (dynamic)
				{
					float travel = (v.magnitude + gravity.magnitude * dt) * dt;
					steps = System.Math.Clamp((int)System.MathF.Ceiling(travel / (0.4f * minRadius)), 1, 64);
				}
				float h = dt / steps;
				Vector3 accel = (rb.useGravity ? gravity : Vector3.zero) + rb.m_Accel;
				rb.m_Accel = Vector3.zero;

				for (int step = 0; step < steps; step++)
				{
					Vector3 move = Vector3.zero;
					if (dynamic)
					{
						v = Freeze(v + accel * h, rb.constraints);
						move = v * h;
						t.position = t.position + move;
						Rotate(rb, t, h);
					}
					for (int i = 0; i < ownShapes.Count; i++)
					{
						Shape body = ownShapes[i];
						body.Translate(move);
						for (int j = 0; j < otherShapes.Count; j++)
						{
							Collider a = own[i], b = others[j];
							bool trigger = a.isTrigger || b.isTrigger;
							if (!trigger && !dynamic) continue; // resting or kinematic bodies only meet triggers
							Vector3 n; float depth;
							if (!Overlap(body, otherShapes[j], ContactSkin, out n, out depth)) continue;
							now.Add(a.m_Id < b.m_Id ? (a, b) : (b, a));
							if (trigger || depth <= 0f) continue;
							// Push out along the contact normal, bounce the approaching part, slow the sliding part.
							t.position = t.position + n * depth;
							body.Translate(n * depth);
							for (int k = 0; k < ownShapes.Count; k++) if (k != i) { Shape o = ownShapes[k]; o.Translate(n * depth); ownShapes[k] = o; }
							float vn = Vector3.Dot(v, n);
							if (vn < 0f)
							{
								float e = -vn > BounceThreshold ? Restitution : 0f;
								Vector3 vt = v - n * vn;
								float vtm = vt.magnitude, slow = System.MathF.Min(vtm * MaxSlowdown, Friction * (1f + e) * -vn);
								if (vtm > 1e-6f) vt = vt * ((vtm - slow) / vtm);
								v = vt - n * (vn * e);
								// Contacts only damp spin here and never add any, whereas in Unity
								// friction at an off-center contact makes a body rotate.
								rb.angularVelocity = rb.angularVelocity * 0.9f;
							}
						}
						ownShapes[i] = body;
					}
				}
				if (dynamic) rb.velocity = v;
			}

			// Only enter messages are sent; there is no OnCollisionStay, OnCollisionExit,
			// OnTriggerStay or OnTriggerExit as Unity sends.
			List<(Collider, Collider)> entered = new List<(Collider, Collider)>();
			foreach ((Collider, Collider) pair in now) if (!s_Contacts.Contains(pair)) entered.Add(pair);
			s_Contacts = now;
			foreach ((Collider a, Collider b) in entered)
			{
				if (a.isTrigger || b.isTrigger)
				{
					Collider trig = a.isTrigger ? a : b, other = a.isTrigger ? b : a;
					Send(trig, "OnTriggerEnter", other);
					Send(other, "OnTriggerEnter", trig);
				}
				else
				{
					Send(a, "OnCollisionEnter", new Collision(b));
					Send(b, "OnCollisionEnter", new Collision(a));
				}
			}
		}

		static void Send(Collider target, string message, object arg)
		{
			if (target != null && target.gameObject != null)
				target.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
		}

		static Vector3 Freeze(Vector3 v, RigidbodyConstraints c)
		{
			if ((c & RigidbodyConstraints.FreezePositionX) != 0) v.x = 0f;
			if ((c & RigidbodyConstraints.FreezePositionY) != 0) v.y = 0f;
			if ((c & RigidbodyConstraints.FreezePositionZ) != 0) v.z = 0f;
			return v;
		}

		static void Rotate(Rigidbody rb, Transform t, float h)
		{
			if ((rb.constraints & RigidbodyConstraints.FreezeRotation) == RigidbodyConstraints.FreezeRotation) return;
			Vector3 w = rb.angularVelocity;
			float speed = w.magnitude;
			if (speed < 1e-6f) return;
			if (speed > MaxAngularVelocity) { w = w * (MaxAngularVelocity / speed); speed = MaxAngularVelocity; rb.angularVelocity = w; }
			t.rotation = Quaternion.AngleAxis(speed * h * 57.29578f, w * (1f / speed)) * t.rotation;
		}

		/// <summary>The nearest enabled collider on the mask's layers that the ray enters within distance (triggers included).</summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance = float.PositiveInfinity, int layerMask = -5)
		{
			hitInfo = new RaycastHit();
			float best = distance; bool found = false;
			foreach (Collider c in Engine.ActiveComponents<Collider>())
			{
				if (!c.enabled) continue;
				int layer = c.gameObject.layer;
				if (layer < 0 || layer > 31 || (layerMask & (1 << layer)) == 0) continue;
				float t;
				if (RayVs(ray.origin, ray.direction, c.GetShape(), out t) && t <= best)
				{
					best = t; found = true;
					hitInfo = new RaycastHit { point = ray.GetPoint(t), distance = t, collider = c };
				}
			}
			return found;
		}

		static bool RayVs(Vector3 o, Vector3 d, Shape s, out float t)
		{
			t = 0f;
			if (s.box)
			{
				float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
				Vector3 rel = o - s.c;
				for (int i = 0; i < 3; i++)
				{
					Vector3 axis = i == 0 ? s.ax : i == 1 ? s.ay : s.az;
					float half = i == 0 ? s.h.x : i == 1 ? s.h.y : s.h.z;
					float po = Vector3.Dot(rel, axis), pd = Vector3.Dot(d, axis);
					if (System.MathF.Abs(pd) < 1e-9f) { if (po < -half || po > half) return false; continue; }
					float t1 = (-half - po) / pd, t2 = (half - po) / pd;
					if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; }
					if (t1 > tmin) tmin = t1;
					if (t2 < tmax) tmax = t2;
					if (tmin > tmax) return false;
				}
				if (tmin < 0f) return false; // starts inside or behind
				t = tmin; return true;
			}
			// Swept sphere: the end spheres and the cylinder between them.
			bool hit = false; float best = float.PositiveInfinity, tt;
			if (RaySphere(o, d, s.a, s.r, out tt)) { best = tt; hit = true; }
			if (RaySphere(o, d, s.b, s.r, out tt) && tt < best) { best = tt; hit = true; }
			Vector3 ab = s.b - s.a; float len = ab.magnitude;
			if (len > 1e-6f)
			{
				Vector3 u = ab * (1f / len), m = o - s.a;
				Vector3 dp = d - u * Vector3.Dot(d, u), mp = m - u * Vector3.Dot(m, u);
				float A = Vector3.Dot(dp, dp), B = Vector3.Dot(mp, dp), C = Vector3.Dot(mp, mp) - s.r * s.r;
				float disc = B * B - A * C;
				if (A > 1e-12f && disc >= 0f)
				{
					tt = (-B - System.MathF.Sqrt(disc)) / A;
					float along = Vector3.Dot(m + d * tt, u);
					if (tt >= 0f && along >= 0f && along <= len && tt < best) { best = tt; hit = true; }
				}
			}
			t = best; return hit;
		}

		static bool RaySphere(Vector3 o, Vector3 d, Vector3 c, float r, out float t)
		{
			Vector3 m = o - c;
			float b = Vector3.Dot(m, d), cc = Vector3.Dot(m, m) - r * r, disc = b * b - cc;
			t = -b - System.MathF.Sqrt(System.MathF.Max(disc, 0f));
			return cc > 0f && disc >= 0f && t >= 0f;
		}
	}
}
