// Stand-in for the Unity engine: Physics raycasts, RaycastHit and LayerMask.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct RaycastHit
	{
		internal Collider m_Collider;
		internal Vector3 m_Point;
		internal float m_Distance;
		internal Vector2 m_UV;

		public Collider collider => m_Collider;
		public Transform transform => m_Collider != null ? m_Collider.transform : null;
		public Vector3 point => m_Point;
		public float distance => m_Distance;
		/// <summary>The mesh UV at the hit (MeshCollider); zero for other colliders.</summary>
		public Vector2 textureCoord => m_UV;
	}

	/// <summary>
	/// Rays hit the enabled colliders of active scene objects whose layer is in the mask, nearest
	/// first; a ray starting inside a box does not hit it, as in Unity.
	/// </summary>
	public static class Physics
	{
		public const int IgnoreRaycastLayer = 1 << 2;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

		internal static readonly List<Collider> s_Colliders = new List<Collider>();

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			List<RaycastHit> hits = Cast(ray, maxDistance, layerMask);
			hitInfo = hits.Count > 0 ? hits[0] : default;
			return hits.Count > 0;
		}

		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
			Cast(ray, maxDistance, layerMask).ToArray();

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) =>
			Cast(new Ray(origin, direction), maxDistance, layerMask).ToArray();

		/// <summary>Fills results with the nearest hits (at most its length) and returns how many.</summary>
		public static int RaycastNonAlloc(Ray ray, RaycastHit[] results, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			List<RaycastHit> hits = Cast(ray, maxDistance, layerMask);
			int count = Math.Min(hits.Count, results.Length);
			for (int i = 0; i < count; i++) results[i] = hits[i];
			return count;
		}

		private static List<RaycastHit> Cast(Ray ray, float maxDistance, int layerMask)
		{
			var hits = new List<RaycastHit>();
			foreach (Collider c in s_Colliders.ToArray())
			{
				GameObject go = c.gameObject;
				if (!c.enabled || c.m_Destroyed || !go.activeInHierarchy || !go.IsInScene || (layerMask & (1 << go.layer)) == 0) continue;
				if (c.RaycastLocal(ray, maxDistance, out RaycastHit hit)) hits.Add(hit);
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits;
		}
	}

	public struct LayerMask
	{
		private static readonly string[] s_Names = new string[32];

		/// <summary>Unity's built-in layers and the project's own user layers, which the code names.</summary>
		static LayerMask()
		{
			s_Names[0] = "Default";
			s_Names[1] = "TransparentFX";
			s_Names[2] = "Ignore Raycast";
			s_Names[4] = "Water";
			s_Names[5] = "UI";
			s_Names[8] = "Offscreen";
			s_Names[9] = "Offscreen1";
			s_Names[10] = "CompoundButton";
			s_Names[11] = "SlideArea";
		}

		public int value;

		public static implicit operator int(LayerMask mask) => mask.value;
		public static implicit operator LayerMask(int intVal) => new LayerMask { value = intVal };

		/// <summary>The layer index of a name, -1 for a layer the project does not define.</summary>
		public static int NameToLayer(string layerName) => Array.IndexOf(s_Names, layerName);
	}
}
