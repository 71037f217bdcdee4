using UnityEngine;
using ni.game.based;
using ni.utils.material;

namespace ni.utils.mesh
{
	/// <summary>
	/// Builds the flat meshes of the sprites: plain meshes for animators, quads and circles.
	/// </summary>
	public static class MeshUtils
	{
		public static Mesh getMesh()
		{
			return new Mesh();
		}

		public static void freeMesh(Mesh mesh)
		{
			if (mesh != null)
			{
				Object.Destroy(mesh);
			}
		}

		/// <summary>
		/// Gives the object a width x height quad centred on it, with a mesh filter and a renderer
		/// whose material uses the HSBA shader.
		/// </summary>
		public static Mesh createPlaneMesh(BaseObject baseObject, float width, float height)
		{
			float halfWidth = width / 2f;
			float halfHeight = height / 2f;
			Mesh mesh = getMesh();
			mesh.name = baseObject.name;
			mesh.vertices = new Vector3[]
			{
				new Vector3(-halfWidth, -halfHeight, 0f),
				new Vector3(-halfWidth, halfHeight, 0f),
				new Vector3(halfWidth, halfHeight, 0f),
				new Vector3(halfWidth, -halfHeight, 0f)
			};
			mesh.uv = new Vector2[] { new Vector2(0f, 0f), new Vector2(0f, 1f), new Vector2(1f, 1f), new Vector2(1f, 0f) };
			mesh.triangles = new int[] { 0, 1, 2, 0, 2, 3 };
			mesh.RecalculateBounds();

			MeshFilter meshFilter = baseObject.gameObject.GetComponent<MeshFilter>();
			if (meshFilter == null)
			{
				meshFilter = baseObject.gameObject.AddComponent<MeshFilter>();
			}
			meshFilter.mesh = mesh;

			MeshRenderer meshRenderer = baseObject.gameObject.GetComponent<MeshRenderer>();
			if (meshRenderer == null)
			{
				meshRenderer = baseObject.gameObject.AddComponent<MeshRenderer>();
			}
			meshRenderer.material = MaterialUtils.allocMaterialHSBA(baseObject.name);
			return mesh;
		}

		/// <summary>
		/// A disc of the given radius: a centre vertex and one vertex per segment on the rim.
		/// </summary>
		public static Mesh createCircleMesh(int segments, float radius)
		{
			Vector3[] vertices = new Vector3[segments + 1];
			Vector2[] uv = new Vector2[segments + 1];
			int[] triangles = new int[segments * 3];
			vertices[0] = Vector3.zero;
			uv[0] = new Vector2(0.5f, 0.5f);
			for (int i = 0; i < segments; i++)
			{
				float angle = 2f * Mathf.PI * i / segments;
				float cos = Mathf.Cos(angle);
				float sin = Mathf.Sin(angle);
				vertices[i + 1] = new Vector3(cos * radius, sin * radius, 0f);
				uv[i + 1] = new Vector2(0.5f + cos * 0.5f, 0.5f + sin * 0.5f);
				// Clockwise seen from the camera, as the quads are.
				triangles[i * 3] = 0;
				triangles[i * 3 + 1] = (i + 1) % segments + 1;
				triangles[i * 3 + 2] = i + 1;
			}
			Mesh mesh = getMesh();
			mesh.vertices = vertices;
			mesh.uv = uv;
			mesh.triangles = triangles;
			mesh.RecalculateBounds();
			return mesh;
		}
	}
}
