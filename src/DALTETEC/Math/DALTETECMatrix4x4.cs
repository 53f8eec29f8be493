using UnityEngine;

namespace DALTETEC.Math
{
	/// <summary>
	/// A frame given by its three axes and its origin.
	/// </summary>
	public class DALTETECMatrix4x4
	{
		public Vector3 xAxis = new Vector3(1.0f, 0.0f, 0.0f);
		public Vector3 yAxis = new Vector3(0.0f, 1.0f, 0.0f);
		public Vector3 zAxis = new Vector3(0.0f, 0.0f, 1.0f);
		public Vector3 position = new Vector3(0.0f, 0.0f, 0.0f);

		/// <summary>
		/// Transforms a point from the frame into world space: position + x xAxis + y yAxis + z zAxis.
		/// </summary>
		public static Vector3 operator *(DALTETECMatrix4x4 m, Vector3 v)
		{
			return m.position + m.xAxis * v.x + m.yAxis * v.y + m.zAxis * v.z;
		}
	}
}
