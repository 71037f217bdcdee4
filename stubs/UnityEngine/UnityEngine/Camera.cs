// Stand-in for the Unity engine: Camera, its projection math (nothing is drawn).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Screen space is pixels from the bottom left; the camera looks along its transform's +z.
	/// Render and targetTexture draw nothing.
	/// </summary>
	public class Camera : Behaviour
	{
		private static readonly List<Camera> s_Cameras = new List<Camera>();
		private float m_Aspect = -1f;

		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public int cullingMask { get; set; } = -1;
		public Color backgroundColor { get; set; } = new Color(0.192f, 0.302f, 0.475f, 0f);
		public RenderTexture targetTexture { get; set; }

		/// <summary>The enabled camera of an active object tagged "MainCamera".</summary>
		public static Camera main
		{
			get
			{
				foreach (Camera c in s_Cameras)
					if (!c.m_Destroyed && c.enabled && c.gameObject.activeInHierarchy && c.gameObject.IsInScene && c.gameObject.CompareTag("MainCamera")) return c;
				return null;
			}
		}

		public int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
		public int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;

		/// <summary>Width over height of the target, unless set.</summary>
		public float aspect
		{
			get => m_Aspect > 0f ? m_Aspect : (float)pixelWidth / pixelHeight;
			set => m_Aspect = value;
		}

		/// <summary>Half the view's height at distance z (constant when orthographic).</summary>
		private float HalfHeight(float z) => orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f) * z;

		/// <summary>position.z is the distance in front of the camera.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float halfHeight = HalfHeight(position.z);
			var view = new Vector3(
				(position.x / pixelWidth * 2f - 1f) * halfHeight * aspect,
				(position.y / pixelHeight * 2f - 1f) * halfHeight,
				position.z);
			return transform.position + transform.rotation * view;
		}

		/// <summary>The z of the result is the distance in front of the camera.</summary>
		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 view = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float halfHeight = HalfHeight(view.z);
			return new Vector3(
				(view.x / (halfHeight * aspect) + 1f) * 0.5f * pixelWidth,
				(view.y / halfHeight + 1f) * 0.5f * pixelHeight,
				view.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position) =>
			ScreenToWorldPoint(new Vector3(position.x * pixelWidth, position.y * pixelHeight, position.z));

		/// <summary>From the near plane through the screen point.</summary>
		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 origin = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			Vector3 direction = orthographic ? transform.forward : origin - transform.position;
			return new Ray(origin, direction);
		}

		public void Render()
		{
		}

		internal override void OnAttached() => s_Cameras.Add(this);

		internal override void ReleaseComponent()
		{
			s_Cameras.Remove(this);
			base.ReleaseComponent();
		}
	}
}
