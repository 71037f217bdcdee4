// Stand-in for the Unity engine: MeshFilter, Renderer, MeshRenderer and LineRenderer (data only, nothing is drawn).
namespace UnityEngine
{
	public sealed class MeshFilter : Component
	{
		private Mesh m_Mesh;
		private bool m_OwnsMesh;

		public Mesh sharedMesh
		{
			get => m_Mesh;
			set
			{
				m_Mesh = value;
				m_OwnsMesh = false;
			}
		}

		/// <summary>As in Unity: the filter's own mesh, copied from a shared one on first use.</summary>
		public Mesh mesh
		{
			get
			{
				if (m_Mesh == null) m_Mesh = new Mesh();
				else if (!m_OwnsMesh)
				{
					Mesh copy = Object.Instantiate(m_Mesh);
					copy.name = m_Mesh.name + " Instance";
					m_Mesh = copy;
				}
				m_OwnsMesh = true;
				return m_Mesh;
			}
			set
			{
				m_Mesh = value;
				m_OwnsMesh = true;
			}
		}

		internal override void OnCopied() => m_OwnsMesh = false;
	}

	public class Renderer : Component
	{
		private Material m_Material;
		private bool m_OwnsMaterial;

		public bool enabled { get; set; } = true;

		public Material sharedMaterial
		{
			get => m_Material;
			set
			{
				m_Material = value;
				m_OwnsMaterial = false;
			}
		}

		/// <summary>As in Unity: the renderer's own material, copied from a shared one on first use.</summary>
		public Material material
		{
			get
			{
				if (m_Material != null && !m_OwnsMaterial)
				{
					Material copy = new Material(m_Material);
					copy.name = m_Material.name + " (Instance)";
					m_Material = copy;
					m_OwnsMaterial = true;
				}
				return m_Material;
			}
			set
			{
				m_Material = value;
				m_OwnsMaterial = true;
			}
		}

		internal override void OnCopied() => m_OwnsMaterial = false;

		/// <summary>The world box around what the renderer shows.</summary>
		public Bounds bounds
		{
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
	}

	public class MeshRenderer : Renderer
	{
		internal override Bounds LocalBounds => GetComponent<MeshFilter>()?.sharedMesh?.bounds ?? default;
	}

	public sealed class LineRenderer : Renderer
	{
		private Vector3[] m_Positions = { Vector3.zero, new Vector3(0f, 0f, 1f) };

		public float startWidth { get; set; } = 1f;
		public float endWidth { get; set; } = 1f;

		public int positionCount
		{
			get => m_Positions.Length;
			set => System.Array.Resize(ref m_Positions, value);
		}

		public void SetPosition(int index, Vector3 position) => m_Positions[index] = position;

		/// <summary>
		/// The line's box here covers its points only: startWidth and endWidth are ignored, and
		/// Renderer.bounds then moves the box through the transform. In Unity, the line's width
		/// widens the box, and with useWorldSpace, which is on by default, the positions are
		/// already world points.
		/// </summary>
		internal override Bounds LocalBounds
		{
			get
			{
				if (m_Positions.Length == 0) return default;
				var b = new Bounds(m_Positions[0], Vector3.zero);
				foreach (Vector3 p in m_Positions) b.Encapsulate(p);
				return b;
			}
		}
	}
}
