/*
 * Fixed unit vectors along the z and y axes, kept in read-only static fields.
 */
using UnityEngine;

namespace DALTETEC.Math
{
	public static class DALTETECVector3
	{
		public static readonly Vector3 forward = new Vector3(0.0f, 0.0f, 1.0f);
		public static readonly Vector3 up = new Vector3(0.0f, 1.0f, 0.0f);
	}
}
