// Stand-in for the Unity engine: Material and Shader, shader properties kept as data (nothing is drawn).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		private Dictionary<string, object> m_Properties;

		public Material(Shader shader)
		{
			this.shader = shader;
			m_Properties = new Dictionary<string, object>();
			name = shader != null ? shader.name : string.Empty;
		}

		public Material(Material source)
		{
			shader = source.shader;
			m_Properties = new Dictionary<string, object>(source.m_Properties);
			name = source.name;
		}

		public Shader shader { get; set; }

		public Color color
		{
			get => GetColor("_Color");
			set => SetColor("_Color", value);
		}

		public Texture mainTexture
		{
			get => GetTexture("_MainTex");
			set => SetTexture("_MainTex", value);
		}

		private T Get<T>(string name, T fallback) => m_Properties.TryGetValue(name, out object v) && v is T t ? t : fallback;

		public void SetFloat(string name, float value) => m_Properties[name] = value;
		public float GetFloat(string name) => Get(name, 0f);
		public void SetInt(string name, int value) => m_Properties[name] = (float)value;
		public int GetInt(string name) => (int)Get(name, 0f);
		public void SetColor(string name, Color value) => m_Properties[name] = (Vector4)value;
		public Color GetColor(string name) => Get(name, Vector4.zero);
		public void SetVector(string name, Vector4 value) => m_Properties[name] = value;
		public Vector4 GetVector(string name) => Get(name, Vector4.zero);
		public void SetVectorArray(string name, List<Vector4> values) => m_Properties[name] = values.ToArray();
		public void SetTexture(string name, Texture value) => m_Properties[name] = value;
		public Texture GetTexture(string name) => Get<Texture>(name, null);

		internal override void InitClone(Object original)
		{
			base.InitClone(original);
			m_Properties = new Dictionary<string, object>(m_Properties);
		}
	}

	public sealed class Shader : Object
	{
		private static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

		private Shader(string name)
		{
			this.name = name;
		}

		/// <summary>The shader of that name (one object per name).</summary>
		public static Shader Find(string name)
		{
			// Any name gives a shader here, made on first use, whereas Unity's Shader.Find gives
			// null for a name it cannot find.
			if (!s_Shaders.TryGetValue(name, out Shader shader)) s_Shaders[name] = shader = new Shader(name);
			return shader;
		}
	}
}
