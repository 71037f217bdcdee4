using UnityEngine;
using ni.camera.effects;

namespace ni.camera
{
	/// <summary>
	/// Tints the camera's picture towards Color by Alpha (0 leaves it unchanged); used to shade
	/// the screen while a level loads.
	/// </summary>
	public class ShadeTint : BaseCameraEffect
	{
		public Color Color = Color.black;
		public float Alpha = 0f;

		public override void updateOnAwake()
		{
			shader = Shader.Find("NI/ShadeTint");
		}

		public override void updateShader()
		{
			material.SetColor("_Color", Color);
			material.SetFloat("_Alpha", Alpha);
		}
	}
}
