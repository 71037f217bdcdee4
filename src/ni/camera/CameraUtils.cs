using UnityEngine;
using App.Jobs;

namespace ni.camera
{
	/// <summary>
	/// Edges, aspect and layer masks of the main (orthographic) camera, in world units.
	/// </summary>
	public static class CameraUtils
	{
		public const float ASPECT_16_BY_9 = 16f / 9f;
		public const float ASPECT_4_BY_3 = 4f / 3f;
		public const float ASPECT_21_BY_9 = 21f / 9f;

		private static float myMainCameraSaturation = 0f;

		private static Camera getCamera()
		{
			return GameContext.MainCamera();
		}

		public static float getAspect()
		{
			return getCamera().aspect;
		}

		public static Vector3 getLeftTopPoint()
		{
			return getCamera().ViewportToWorldPoint(new Vector3(0f, 1f, 0f));
		}

		public static Vector3 getRightTopPoint()
		{
			return getCamera().ViewportToWorldPoint(new Vector3(1f, 1f, 0f));
		}

		public static Vector3 getLeftBottomPoint()
		{
			return getCamera().ViewportToWorldPoint(new Vector3(0f, 0f, 0f));
		}

		public static float getMinX()
		{
			return getLeftBottomPoint().x;
		}

		public static float getMaxX()
		{
			return getRightTopPoint().x;
		}

		public static float getMinY()
		{
			return getLeftBottomPoint().y;
		}

		public static float getMaxY()
		{
			return getRightTopPoint().y;
		}

		/// <summary>
		/// Edges of the 16:9 area centred on the camera; on wider screens the view reaches past
		/// them.
		/// </summary>
		public static float getMinX16x9()
		{
			Camera camera = getCamera();
			return camera.transform.position.x - camera.orthographicSize * ASPECT_16_BY_9;
		}

		public static float getMaxX16x9()
		{
			Camera camera = getCamera();
			return camera.transform.position.x + camera.orthographicSize * ASPECT_16_BY_9;
		}

		/// <summary>
		/// Keeps a box of the given width, centred on x, inside the view.
		/// </summary>
		public static float getClampedX(float x, float width)
		{
			return Mathf.Clamp(x, getMinX() + width / 2f, getMaxX() - width / 2f);
		}

		/// <summary>
		/// Keeps a box of the given height, whose top edge is y, inside the view.
		/// </summary>
		public static float getClampedY(float y, float height)
		{
			return Mathf.Clamp(y, getMinY() + height, getMaxY());
		}

		/// <summary>
		/// Sets the orthographic size for the screen's aspect: from 16:9 up to 21:9 (and wider) it
		/// is the given size; narrower screens, down to 4:3, get a larger size so the whole 16:9
		/// width stays in view.
		/// </summary>
		public static void adjustBetween_21x9_And_4x3(Camera camera, float size)
		{
			float aspect = Mathf.Clamp(camera.aspect, ASPECT_4_BY_3, ASPECT_21_BY_9);
			if (aspect < ASPECT_16_BY_9)
			{
				camera.orthographicSize = size * ASPECT_16_BY_9 / aspect;
			}
			else
			{
				camera.orthographicSize = size;
			}
		}

		/// <summary>
		/// Removes the named layer from the camera's culling mask; an unknown layer name changes
		/// nothing.
		/// </summary>
		public static void excludeLayer(Camera camera, string layerName)
		{
			int layer = LayerMask.NameToLayer(layerName);
			if (layer < 0)
			{
				return;
			}
			camera.cullingMask &= ~(1 << layer);
		}

		public static void setBackgroundAlpha(float alpha)
		{
			Camera camera = getCamera();
			Color color = camera.backgroundColor;
			color.a = alpha;
			camera.backgroundColor = color;
		}

		public static float getMainCameraSaturation()
		{
			return myMainCameraSaturation;
		}

		public static void setMainCameraSaturation(float saturation)
		{
			myMainCameraSaturation = saturation;
		}
	}
}
