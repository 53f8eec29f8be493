// Stand-in for the Unity engine: the perspective camera (screen <-> world mapping, no rendering).
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		const float NearClip = 0.3f;

		/// <summary>Vertical field of view in degrees.</summary>
		public float fieldOfView { get; set; } = 60f;

		/// <summary>The first enabled camera on an active object tagged MainCamera, or null.</summary>
		public static Camera main
		{
			get
			{
				foreach (Camera c in Engine.ActiveComponents<Camera>())
					if (c.enabled && c.gameObject.CompareTag("MainCamera")) return c;
				return null;
			}
		}

		float TanHalf { get { return System.MathF.Tan(fieldOfView * 0.5f * 0.017453292f); } }
		static float Aspect { get { return Screen.width / (float)Screen.height; } }

		/// <summary>A ray from the near plane through a screen point (pixels, origin bottom-left).</summary>
		public Ray ScreenPointToRay(Vector3 position)
		{
			float tan = TanHalf;
			float x = (2f * position.x / Screen.width - 1f) * tan * Aspect;
			float y = (2f * position.y / Screen.height - 1f) * tan;
			Quaternion q = transform.rotation;
			Vector3 local = new Vector3(x, y, 1f);
			Vector3 dir = q * local;
			return new Ray(transform.position + dir * NearClip, dir);
		}

		/// <summary>Screen position in pixels (origin bottom-left); z is the distance in front of the camera.</summary>
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Quaternion q = transform.rotation;
			Vector3 d = position - transform.position;
			float lx = Vector3.Dot(d, q * Vector3.right), ly = Vector3.Dot(d, q * Vector3.up), lz = Vector3.Dot(d, q * Vector3.forward);
			float tan = TanHalf;
			if (System.MathF.Abs(lz) < 1e-6f) lz = 1e-6f;
			float x = (lx / (lz * tan * Aspect) + 1f) * 0.5f * Screen.width;
			float y = (ly / (lz * tan) + 1f) * 0.5f * Screen.height;
			return new Vector3(x, y, lz);
		}
	}
}
