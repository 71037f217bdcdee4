// Stand-in for the Unity engine: Mesh and CombineInstance, geometry kept as data (nothing is drawn).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>As in Unity, the array properties hand out and take copies.</summary>
	public sealed class Mesh : Object
	{
		internal Vector3[] m_Vertices = new Vector3[0];
		internal int[] m_Triangles = new int[0];
		internal Vector2[] m_UV = new Vector2[0];
		internal Vector3[] m_Normals = new Vector3[0];
		private Bounds m_Bounds;

		public Mesh()
		{
		}

		public Vector3[] vertices
		{
			get => (Vector3[])m_Vertices.Clone();
			set => m_Vertices = value != null ? (Vector3[])value.Clone() : new Vector3[0];
		}

		public int[] triangles
		{
			get => (int[])m_Triangles.Clone();
			set
			{
				// Only out-of-range indices are checked, whereas Unity also rejects a triangle
				// array whose length is not a multiple of three.
				foreach (int index in value ?? new int[0])
					if (index < 0 || index >= m_Vertices.Length)
					{
						Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices.");
						return;
					}
				m_Triangles = value != null ? (int[])value.Clone() : new int[0];
				RecalculateBounds();
			}
		}

		public Vector2[] uv
		{
			get => (Vector2[])m_UV.Clone();
			// This setter and the normals one take any length, whereas Unity logs an error when
			// the length differs from the vertex count.
			set => m_UV = value != null ? (Vector2[])value.Clone() : new Vector2[0];
		}

		public Vector3[] normals
		{
			get => (Vector3[])m_Normals.Clone();
			set => m_Normals = value != null ? (Vector3[])value.Clone() : new Vector3[0];
		}

		/// <summary>The box around the vertices as of the last RecalculateBounds (or triangles assignment).</summary>
		public Bounds bounds
		{
			get => m_Bounds;
			set => m_Bounds = value;
		}

		public void RecalculateBounds()
		{
			if (m_Vertices.Length == 0)
			{
				m_Bounds = default;
				return;
			}
			var b = new Bounds(m_Vertices[0], Vector3.zero);
			foreach (Vector3 v in m_Vertices) b.Encapsulate(v);
			m_Bounds = b;
		}

		public void Clear()
		{
			m_Vertices = new Vector3[0];
			m_Triangles = new int[0];
			m_UV = new Vector2[0];
			m_Normals = new Vector3[0];
			m_Bounds = default;
		}

		/// <summary>Appends the meshes into this one (vertices moved by each transform when useMatrices).</summary>
		public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes = true, bool useMatrices = true)
		{
			// mergeSubMeshes is ignored, so all triangles go into one list, whereas Unity with
			// false keeps a submesh per entry.
			var vertices = new List<Vector3>();
			var triangles = new List<int>();
			var uvs = new List<Vector2>();
			var normals = new List<Vector3>();
			foreach (CombineInstance ci in combine)
			{
				Mesh m = ci.mesh;
				if (m == null) continue;
				int offset = vertices.Count;
				foreach (Vector3 v in m.m_Vertices) vertices.Add(useMatrices ? ci.transform.MultiplyPoint3x4(v) : v);
				foreach (int t in m.m_Triangles) triangles.Add(t + offset);
				for (int i = 0; i < m.m_Vertices.Length; i++)
				{
					uvs.Add(i < m.m_UV.Length ? m.m_UV[i] : Vector2.zero);
					normals.Add(i < m.m_Normals.Length ? (useMatrices ? ci.transform.MultiplyVector(m.m_Normals[i]).normalized : m.m_Normals[i]) : Vector3.zero);
				}
			}
			m_Vertices = vertices.ToArray();
			m_Triangles = triangles.ToArray();
			m_UV = uvs.ToArray();
			m_Normals = normals.ToArray();
			RecalculateBounds();
		}

		internal override void InitClone(Object original)
		{
			base.InitClone(original);
			m_Vertices = (Vector3[])m_Vertices.Clone();
			m_Triangles = (int[])m_Triangles.Clone();
			m_UV = (Vector2[])m_UV.Clone();
			m_Normals = (Vector3[])m_Normals.Clone();
		}
	}

	public struct CombineInstance
	{
		public Mesh mesh { get; set; }
		public Matrix4x4 transform { get; set; }
	}
}
