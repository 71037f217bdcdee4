using UnityEngine;
using ni.camera.effects;

namespace ni.utils
{
	/// <summary>
	/// Blurs the camera's picture: the picture is scaled down DownSampleNum times and blurred
	/// BlurIterations times with a spread of BlurSpreadSize.
	/// </summary>
	public class RapidBlurEffect : BaseCameraEffect
	{
		public int DownSampleNum = 2;
		public float BlurSpreadSize = 3f;
		public int BlurIterations = 3;

		public override void updateOnAwake()
		{
			shader = Shader.Find("NI/RapidBlurEffect");
		}

		public override void updateShader()
		{
			material.SetFloat("_DownSampleValue", DownSampleNum);
			material.SetFloat("_BlurSpreadSize", BlurSpreadSize);
			material.SetFloat("_BlurIterations", BlurIterations);
		}
	}
}
