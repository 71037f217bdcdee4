using UnityEngine;
using App.Jobs;

namespace Effects
{
	/// <summary>
	/// Small helpers for positions, transforms and components.
	/// </summary>
	public static class PositionUtils
	{
		public static Vector3 WithX(Vector3 vector, float x)
		{
			return new Vector3(x, vector.y, vector.z);
		}

		public static Vector3 WithY(Vector3 vector, float y)
		{
			return new Vector3(vector.x, y, vector.z);
		}

		public static Vector3 WithZ(Vector3 vector, float z)
		{
			return new Vector3(vector.x, vector.y, z);
		}

		/// <summary>
		/// The position moved up by the given amount (down when it is negative).
		/// </summary>
		public static Vector3 getShiftedUpBy(Vector3 position, float shift)
		{
			return new Vector3(position.x, position.y + shift, position.z);
		}

		public static void SetLocalPositionX(Transform transform, float x)
		{
			transform.localPosition = WithX(transform.localPosition, x);
		}

		public static void SetLocalPositionY(Transform transform, float y)
		{
			transform.localPosition = WithY(transform.localPosition, y);
		}

		public static void SetLocalPositionZ(Transform transform, float z)
		{
			transform.localPosition = WithZ(transform.localPosition, z);
		}

		/// <summary>
		/// Puts the whole tree at world depth z: the root gets that z and the descendants keep their
		/// offsets from it.
		/// </summary>
		public static void setZOrderRecursively(Transform transform, float z)
		{
			transform.position = WithZ(transform.position, z);
		}

		public static void SetChildLayerRecursively(Transform transform, int layer)
		{
			transform.gameObject.layer = layer;
			for (int i = 0; i < transform.childCount; i++)
			{
				SetChildLayerRecursively(transform.GetChild(i), layer);
			}
		}

		/// <summary>
		/// Centres the transform on the main camera and scales a square of the given side so it
		/// covers the whole view.
		/// </summary>
		public static void fitToCamera(Transform transform, float size)
		{
			Camera camera = GameContext.MainCamera();
			float height = camera.orthographicSize * 2f;
			float width = height * camera.aspect;
			Vector3 center = camera.transform.position;
			transform.position = new Vector3(center.x, center.y, transform.position.z);
			transform.localScale = new Vector3(width / size, height / size, transform.localScale.z);
		}

		/// <summary>
		/// The direct child with the given name, or null.
		/// </summary>
		public static Transform getChildByName(Transform transform, string childName)
		{
			for (int i = 0; i < transform.childCount; i++)
			{
				Transform child = transform.GetChild(i);
				if (child.name == childName)
				{
					return child;
				}
			}
			return null;
		}

		/// <summary>
		/// Makes child a child of parent.
		/// </summary>
		public static void SetParent(GameObject parent, GameObject child, bool worldPositionStays)
		{
			child.transform.SetParent(parent.transform, worldPositionStays);
		}

		public static T GetOrAddComponent<T>(GameObject gameObject) where T : Component
		{
			T component = gameObject.GetComponent<T>();
			if (component == null)
			{
				component = gameObject.AddComponent<T>();
			}
			return component;
		}

		public static T GetOrAddComponent<T>(Component owner) where T : Component
		{
			return GetOrAddComponent<T>(owner.gameObject);
		}
	}
}
