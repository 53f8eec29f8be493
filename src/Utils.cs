using UnityEngine;

/// <summary>
/// Ballistics of the ball under Physics.gravity (taken as vertical).
/// </summary>
public static class Utils
{
	// Smallest rise used when the target is not above the start, so the result stays finite.
	private const float MIN_RISE = 0.01f;

	/// <summary>
	/// The launch velocity whose highest point is target. The rise gives the vertical speed,
	/// sqrt(2 g h), and the time to the top, which the horizontal speed covers exactly.
	/// </summary>
	public static Vector3 ComputeStartVel(Vector3 start, Vector3 target)
	{
		float g = -Physics.gravity.y;
		float rise = Mathf.Max(target.y - start.y, MIN_RISE);

		float vy = Mathf.Sqrt(2.0f * g * rise);
		float t = vy / g;

		return new Vector3((target.x - start.x) / t, vy, (target.z - start.z) / t);
	}

	/// <summary>
	/// Where the ball is after t seconds: start + vel t + gravity t^2 / 2.
	/// </summary>
	public static Vector3 PredictTrajectoryAtTime(Vector3 start, Vector3 vel, float t)
	{
		return start + vel * t + Physics.gravity * (0.5f * t * t);
	}

	/// <summary>
	/// The point at height y on the falling branch of the flight, or null when the flight never
	/// reaches that height.
	/// </summary>
	public static Vector3? PredictPosByY(Vector3 start, Vector3 vel, float y)
	{
		// Solves start.y + vel.y t + gravity.y t^2 / 2 = y; with gravity pointing down the later
		// root is the falling one.
		float a = 0.5f * Physics.gravity.y;
		float b = vel.y;
		float c = start.y - y;

		float discriminant = b * b - 4.0f * a * c;
		if (a >= 0.0f || discriminant < 0.0f)
		{
			return null;
		}

		float t = (-b - Mathf.Sqrt(discriminant)) / (2.0f * a);
		if (t < 0.0f)
		{
			return null;
		}

		return PredictTrajectoryAtTime(start, vel, t);
	}
}
