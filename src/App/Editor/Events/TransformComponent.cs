using System.Collections.Generic;
using App.Cheats;
using ni.animation;
using ni.game.based;
using ni.serialization;
using ni.utils.str;
using UnityEngine;

namespace App.Editor.Events
{
	/// <summary>
	/// Position, 2D scale and two angles of an entity's object (its base object). Reads give the
	/// object's current values and writes go straight to it. Without an object (or while it is
	/// gone) written values are kept, per axis, and applyTransform writes them once there is one;
	/// AnimationSystem does that every frame for the components with pending values.
	/// </summary>
	public class TransformComponent : IComponent
	{
		public static readonly int TypeIndex = TypeRegistry.GetEntry(typeof(TransformComponent)).GetIndex();

		private const int PendingX = 1;
		private const int PendingY = 2;
		private const int PendingZ = 4;
		private const int PendingScaleX = 8;
		private const int PendingScaleY = 16;
		private const int PendingZAngle = 32;
		private const int PendingXZAngle = 64;
		private const int PendingAll = 127;

		private static readonly Dictionary<Str, ObjectScale> headerInfos = new Dictionary<Str, ObjectScale>();

		private BaseObject baseObject;

		private Vector3 position;

		private float scaleX = 1f;

		private float scaleY = 1f;

		private float zAngle;

		private float xzAngle;

		private int pending;

		private Vector2 lastPosition;

		private int lastPositionFrame = -1;

		/// <summary>
		/// False when the position is meant in world space rather than in the parent's space.
		/// </summary>
		public bool isLocalSpace = true;

		/// <summary>
		/// Editor lock: offsetX and offsetY move the object only while this is set.
		/// </summary>
		public bool transformable;

		/// <summary>
		/// Set on a selection marker that has nothing in front of it.
		/// </summary>
		public bool isFirst;

		/// <summary>
		/// Set on the transform of an object made from animator data (a level object).
		/// </summary>
		public bool isAnimableObject;

		/// <summary>
		/// Set on the transform of a spline part of a composite.
		/// </summary>
		public bool hasPositionInChild;

		/// <summary>
		/// Forgets the cached header infos, so they are read again from the animator definitions.
		/// </summary>
		public static void Initialize()
		{
			headerInfos.Clear();
		}

		/// <summary>
		/// Default scale and angles of an object type, from the optional keys originalScaleX,
		/// originalScaleY, zAngle and xZAngle of its animator definition (1, 1, 0, 0 when absent).
		/// </summary>
		public static ObjectScale getHeaderInfo(Str objectName)
		{
			ObjectScale info;
			if (objectName != null && headerInfos.TryGetValue(objectName, out info))
			{
				return info;
			}
			info = new ObjectScale();
			JsonSerializer json = AnimatorRegistry.getJson(objectName);
			if (json != null)
			{
				info.originalScaleX = json.getFloat("originalScaleX", 1f);
				info.originalScaleY = json.getFloat("originalScaleY", 1f);
				info.zAngle = json.getFloat("zAngle", 0f);
				info.xZAngle = json.getFloat("xZAngle", 0f);
			}
			if (objectName != null)
			{
				headerInfos[objectName] = info;
			}
			return info;
		}

		/// <summary>
		/// A Unity Euler angle (0 to 360) as a signed angle, above -180 and up to 180.
		/// </summary>
		public static float ToAngle(float eulerAngle)
		{
			float angle = eulerAngle % 360f;
			if (angle > 180f)
			{
				angle -= 360f;
			}
			else if (angle <= -180f)
			{
				angle += 360f;
			}
			return angle;
		}

		public BaseObject getBaseObject()
		{
			return baseObject;
		}

		/// <summary>
		/// Binds the component to its object; pending changes are written to it on the next apply.
		/// </summary>
		public void setBaseObject(BaseObject target)
		{
			baseObject = target;
		}

		private Transform view
		{
			get
			{
				return baseObject != null ? baseObject._sys_transform : null;
			}
		}

		private bool isPending(int axis)
		{
			return (pending & axis) != 0;
		}

		public float x
		{
			get
			{
				Transform t = view;
				return t == null || isPending(PendingX) ? position.x : viewPosition(t).x;
			}
			set
			{
				rememberPosition();
				position.x = value;
				pending |= PendingX;
				applyTransform();
			}
		}

		public float y
		{
			get
			{
				Transform t = view;
				return t == null || isPending(PendingY) ? position.y : viewPosition(t).y;
			}
			set
			{
				rememberPosition();
				position.y = value;
				pending |= PendingY;
				applyTransform();
			}
		}

		public float z
		{
			get
			{
				Transform t = view;
				return t == null || isPending(PendingZ) ? position.z : viewPosition(t).z;
			}
			set
			{
				position.z = value;
				pending |= PendingZ;
				applyTransform();
			}
		}

		private Vector3 viewPosition(Transform t)
		{
			return isLocalSpace ? t.localPosition : t.position;
		}

		public Vector3 getPosition()
		{
			return new Vector3(x, y, z);
		}

		public void setPosition(Vector3 value)
		{
			setPosition(value.x, value.y, value.z);
		}

		public void setPosition(float newX, float newY, float newZ)
		{
			x = newX;
			y = newY;
			z = newZ;
		}

		public void setPosition(float newX, float newY)
		{
			x = newX;
			y = newY;
		}

		/// <summary>
		/// Where the object stood (x, y) before its position was first changed this frame.
		/// </summary>
		public Vector2 getLastPosition()
		{
			if (lastPositionFrame != Time.frameCount)
			{
				return new Vector2(x, y);
			}
			return lastPosition;
		}

		private void rememberPosition()
		{
			if (lastPositionFrame != Time.frameCount)
			{
				lastPosition = new Vector2(x, y);
				lastPositionFrame = Time.frameCount;
			}
		}

		public float offsetX
		{
			get
			{
				return x;
			}
			set
			{
				if (transformable)
				{
					x = value;
				}
			}
		}

		public float offsetY
		{
			get
			{
				return y;
			}
			set
			{
				if (transformable)
				{
					y = value;
				}
			}
		}

		public float getScaleX()
		{
			Transform t = view;
			return t == null || isPending(PendingScaleX) ? scaleX : t.localScale.x;
		}

		public float getScaleY()
		{
			Transform t = view;
			return t == null || isPending(PendingScaleY) ? scaleY : t.localScale.y;
		}

		public void setScaleX(float value)
		{
			scaleX = value;
			pending |= PendingScaleX;
			applyTransform();
		}

		public void setScaleY(float value)
		{
			scaleY = value;
			pending |= PendingScaleY;
			applyTransform();
		}

		public void setScale(float newScaleX, float newScaleY)
		{
			setScaleX(newScaleX);
			setScaleY(newScaleY);
		}

		/// <summary>
		/// -1 when the object is mirrored horizontally (negative x scale), otherwise 1.
		/// </summary>
		public float getFlipCoeff()
		{
			return getScaleX() < 0f ? -1f : 1f;
		}

		/// <summary>
		/// Rotation about z, in degrees.
		/// </summary>
		public float getZAngle()
		{
			Transform t = view;
			return t == null || isPending(PendingZAngle) ? zAngle : ToAngle(t.localEulerAngles.z);
		}

		public void setZAngle(float angle)
		{
			zAngle = angle;
			pending |= PendingZAngle;
			applyTransform();
		}

		/// <summary>
		/// Rotation about y (turning in the xz plane), in degrees.
		/// </summary>
		public float getXZAngle()
		{
			Transform t = view;
			return t == null || isPending(PendingXZAngle) ? xzAngle : ToAngle(t.localEulerAngles.y);
		}

		public void setXZAngle(float angle)
		{
			xzAngle = angle;
			pending |= PendingXZAngle;
			applyTransform();
		}

		/// <summary>
		/// Takes the y and z Euler angles; x has no counterpart here.
		/// </summary>
		public void setEulerRotation(Vector3 euler)
		{
			setXZAngle(euler.y);
			setZAngle(euler.z);
		}

		/// <summary>
		/// Whether written values still wait for the object. Setting false drops them; setting
		/// true takes the object's current values as written ones, to be written again on the
		/// next apply.
		/// </summary>
		public bool isDirty
		{
			get
			{
				return pending != 0;
			}
			set
			{
				if (value)
				{
					position = new Vector3(x, y, z);
					scaleX = getScaleX();
					scaleY = getScaleY();
					zAngle = getZAngle();
					xzAngle = getXZAngle();
					pending = PendingAll;
				}
				else
				{
					pending = 0;
				}
			}
		}

		/// <summary>
		/// Writes the pending values to the object. Without a living object they stay pending.
		/// </summary>
		public void applyTransform()
		{
			Transform t = view;
			if (t == null || pending == 0)
			{
				return;
			}
			Vector3 local = viewPosition(t);
			if (isPending(PendingX))
			{
				local.x = position.x;
			}
			if (isPending(PendingY))
			{
				local.y = position.y;
			}
			if (isPending(PendingZ))
			{
				local.z = position.z;
			}
			if (isLocalSpace)
			{
				t.localPosition = local;
			}
			else
			{
				t.position = local;
			}

			Vector3 scale = t.localScale;
			if (isPending(PendingScaleX))
			{
				scale.x = scaleX;
			}
			if (isPending(PendingScaleY))
			{
				scale.y = scaleY;
			}
			t.localScale = scale;

			if (isPending(PendingZAngle | PendingXZAngle))
			{
				Vector3 euler = t.localEulerAngles;
				if (isPending(PendingZAngle))
				{
					euler.z = zAngle;
				}
				if (isPending(PendingXZAngle))
				{
					euler.y = xzAngle;
				}
				t.localEulerAngles = euler;
			}
			pending = 0;
		}

		public override void Reset()
		{
			baseObject = null;
			position = Vector3.zero;
			scaleX = 1f;
			scaleY = 1f;
			zAngle = 0f;
			xzAngle = 0f;
			pending = 0;
			lastPositionFrame = -1;
			isLocalSpace = true;
			transformable = false;
			isFirst = false;
			isAnimableObject = false;
			hasPositionInChild = false;
		}
	}
}
