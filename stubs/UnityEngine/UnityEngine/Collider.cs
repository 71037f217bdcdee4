// Stand-in for the Unity engine: Collider, BoxCollider and MeshCollider (ray tests, no dynamics).
using System;

namespace UnityEngine
{
	public class Collider : Component
	{
		private bool m_Enabled = true;

		public bool enabled
		{
			get => m_Enabled;
			set => m_Enabled = value;
		}

		/// <summary>The world-space box around the collider.</summary>
		public Bounds bounds
		{
			// The box is computed even when the collider is disabled or its object inactive; in
			// those cases Unity gives an empty box.
			get
			{
				Bounds local = LocalBounds;
				Matrix4x4 m = transform.localToWorldMatrix;
				Vector3 lo = local.min, hi = local.max;
				var world = new Bounds(m.MultiplyPoint3x4(lo), Vector3.zero);
				for (int i = 1; i < 8; i++)
					world.Encapsulate(m.MultiplyPoint3x4(new Vector3((i & 1) != 0 ? hi.x : lo.x, (i & 2) != 0 ? hi.y : lo.y, (i & 4) != 0 ? hi.z : lo.z)));
				return world;
			}
		}

		internal virtual Bounds LocalBounds => default;

		/// <summary>Tests the ray in the collider's own space; distances stay world distances.</summary>
		internal bool RaycastLocal(Ray ray, float maxDistance, out RaycastHit hit)
		{
			hit = default;
			Matrix4x4 toLocal = transform.worldToLocalMatrix;
			Vector3 origin = toLocal.MultiplyPoint3x4(ray.origin);
			Vector3 direction = toLocal.MultiplyVector(ray.direction);
			if (!IntersectLocal(origin, direction, out float t, out Vector2 uv) || t < 0f || t > maxDistance) return false;
			hit.m_Collider = this;
			hit.m_Distance = t;
			hit.m_Point = ray.GetPoint(t);
			hit.m_UV = uv;
			return true;
		}

		/// <summary>t: the hit on origin + t * direction (direction not normalised).</summary>
		internal virtual bool IntersectLocal(Vector3 origin, Vector3 direction, out float t, out Vector2 uv)
		{
			t = 0f;
			uv = Vector2.zero;
			return false;
		}

		internal override void OnAttached() => Physics.s_Colliders.Add(this);

		internal override void ReleaseComponent()
		{
			Physics.s_Colliders.Remove(this);
			base.ReleaseComponent();
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; } = Vector3.zero;
		public Vector3 size { get; set; } = Vector3.one;

		internal override Bounds LocalBounds => new Bounds(center, size);

		internal override bool IntersectLocal(Vector3 origin, Vector3 direction, out float t, out Vector2 uv)
		{
			uv = Vector2.zero;
			t = 0f;
			Vector3 lo = center - size * 0.5f, hi = center + size * 0.5f;
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(direction[i]) < 1E-12f)
				{
					if (origin[i] < lo[i] || origin[i] > hi[i]) return false;
					continue;
				}
				float t1 = (lo[i] - origin[i]) / direction[i], t2 = (hi[i] - origin[i]) / direction[i];
				if (t1 > t2) (t1, t2) = (t2, t1);
				tmin = Math.Max(tmin, t1);
				tmax = Math.Min(tmax, t2);
				if (tmin > tmax) return false;
			}
			t = tmin;
			return tmin >= 0f;
		}
	}

	[Flags]
	public enum MeshColliderCookingOptions
	{
		None = 0,
		CookForFasterSimulation = 2,
		EnableMeshCleaning = 4,
		WeldColocatedVertices = 8,
		UseFastMidphase = 16
	}

	/// <summary>Rays hit the triangles of sharedMesh (both faces); the hit carries the mesh's UV there.</summary>
	public class MeshCollider : Collider
	{
		public Mesh sharedMesh { get; set; }

		public MeshColliderCookingOptions cookingOptions { get; set; } =
			MeshColliderCookingOptions.CookForFasterSimulation | MeshColliderCookingOptions.EnableMeshCleaning |
			MeshColliderCookingOptions.WeldColocatedVertices | MeshColliderCookingOptions.UseFastMidphase;

		internal override Bounds LocalBounds => sharedMesh != null ? sharedMesh.bounds : default;

		internal override void OnAttached()
		{
			base.OnAttached();
			// Unity gives a new mesh collider the mesh of the object's MeshFilter.
			sharedMesh = gameObject.GetComponent<MeshFilter>()?.sharedMesh;
		}

		/// <summary>
		/// Triangles of either winding are hit, because a negative det is kept; Unity's raycasts
		/// skip back faces unless Physics.queriesHitBackfaces is on.
		/// </summary>
		internal override bool IntersectLocal(Vector3 origin, Vector3 direction, out float t, out Vector2 uv)
		{
			t = float.PositiveInfinity;
			uv = Vector2.zero;
			Mesh mesh = sharedMesh;
			if (mesh == null) return false;
			Vector3[] v = mesh.m_Vertices;
			int[] tri = mesh.m_Triangles;
			Vector2[] uvs = mesh.m_UV;
			bool found = false;
			for (int i = 0; i + 2 < tri.Length; i += 3)
			{
				Vector3 a = v[tri[i]], b = v[tri[i + 1]], c = v[tri[i + 2]];
				// Moller-Trumbore.
				Vector3 e1 = b - a, e2 = c - a;
				Vector3 p = Vector3.Cross(direction, e2);
				float det = Vector3.Dot(e1, p);
				if (Math.Abs(det) < 1E-12f) continue;
				float inv = 1f / det;
				Vector3 s = origin - a;
				float u = Vector3.Dot(s, p) * inv;
				if (u < 0f || u > 1f) continue;
				Vector3 q = Vector3.Cross(s, e1);
				float w = Vector3.Dot(direction, q) * inv;
				if (w < 0f || u + w > 1f) continue;
				float hitT = Vector3.Dot(e2, q) * inv;
				if (hitT < 0f || hitT >= t) continue;
				t = hitT;
				found = true;
				if (uvs.Length == v.Length)
					uv = uvs[tri[i]] * (1f - u - w) + uvs[tri[i + 1]] * u + uvs[tri[i + 2]] * w;
			}
			return found;
		}
	}
}
