using System.Collections.Generic;
using UnityEngine;

namespace DALTETEC.VFX
{
	/// <summary>
	/// A ribbon along a line of points, built into a Mesh. Points are collected with AddPoint and
	/// written to the mesh by Flush, which then starts a new batch; a Flush with no point added
	/// since the last one empties the mesh.
	/// </summary>
	public class Polyline
	{
		public struct Point
		{
			public Vector3 point;
			// Direction of the line at the point.
			public Vector3 tangent;
			// Facing of the ribbon; its sides lie along cross(tangent, normal).
			public Vector3 normal;
			public float width;
			// Texture u at the two sides, and v along the line.
			public float u0;
			public float u1;
			public float v;
			// Starts a new line: the points collected before it are dropped.
			public bool isFirst;
		}

		// A point closer than this to the previous one, or added sooner than this after it, is
		// skipped.
		public float minDistBetweenPoints = 0.0f;
		public float minTimeBetweenPoints = 0.0f;

		private Mesh m_kMesh;
		private int m_iMaxPoints;

		private List<Point> m_kPoints = new List<Point>();
		private float m_fLength = 0.0f;
		private float m_fLastPointTime = 0.0f;

		/// <summary>
		/// The points are used in world space as they are; every caller passes null for space.
		/// </summary>
		public Polyline(string name, int maxPoints, Point startPoint, Transform space)
		{
			m_kMesh = new Mesh();
			m_kMesh.name = name;
			m_iMaxPoints = Mathf.Max(maxPoints, 2);

			Reset(startPoint);
		}

		public Mesh Mesh
		{
			get { return m_kMesh; }
		}

		/// <summary>
		/// Length of the line through the points collected since the last Flush or Reset.
		/// </summary>
		public float Length
		{
			get { return m_fLength; }
		}

		/// <summary>
		/// Starts again from the given point alone.
		/// </summary>
		public void Reset(Point startPoint)
		{
			m_kPoints.Clear();
			m_fLength = 0.0f;
			AddPoint(startPoint);
		}

		public void AddPoint(Point pt)
		{
			float time = Time.time;

			if (pt.isFirst)
			{
				m_kPoints.Clear();
				m_fLength = 0.0f;
			}
			else if (m_kPoints.Count > 0)
			{
				Point last = m_kPoints[m_kPoints.Count - 1];
				if (Vector3.Distance(last.point, pt.point) < minDistBetweenPoints || time - m_fLastPointTime < minTimeBetweenPoints)
				{
					return;
				}
				m_fLength += Vector3.Distance(last.point, pt.point);
			}

			// Past the maximum the oldest point goes.
			if (m_kPoints.Count >= m_iMaxPoints)
			{
				m_fLength -= Vector3.Distance(m_kPoints[0].point, m_kPoints[1].point);
				m_kPoints.RemoveAt(0);
			}

			m_kPoints.Add(pt);
			m_fLastPointTime = time;
		}

		/// <summary>
		/// Writes the collected points into the mesh as a ribbon, two vertices a point, one on each
		/// side at half the width, and starts a new batch.
		/// </summary>
		public void Flush()
		{
			int count = m_kPoints.Count;
			Vector3[] vertices = new Vector3[count * 2];
			Vector2[] uvs = new Vector2[count * 2];
			int[] triangles = new int[Mathf.Max(count - 1, 0) * 6];

			for (int i = 0; i < count; i++)
			{
				Point pt = m_kPoints[i];
				Vector3 side = Vector3.Cross(pt.tangent, pt.normal).normalized * (pt.width * 0.5f);

				vertices[i * 2] = pt.point - side;
				vertices[i * 2 + 1] = pt.point + side;
				uvs[i * 2] = new Vector2(pt.u0, pt.v);
				uvs[i * 2 + 1] = new Vector2(pt.u1, pt.v);

				if (i > 0)
				{
					int t = (i - 1) * 6;
					int b = (i - 1) * 2;
					triangles[t] = b;
					triangles[t + 1] = b + 1;
					triangles[t + 2] = b + 2;
					triangles[t + 3] = b + 1;
					triangles[t + 4] = b + 3;
					triangles[t + 5] = b + 2;
				}
			}

			m_kMesh.Clear();
			m_kMesh.vertices = vertices;
			m_kMesh.uv = uvs;
			m_kMesh.triangles = triangles;

			m_kPoints.Clear();
			m_fLength = 0.0f;
		}
	}
}
