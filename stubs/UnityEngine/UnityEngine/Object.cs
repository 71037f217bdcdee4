// Stand-in for the Unity engine: Object, the base of everything the engine owns.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Base of engine objects. As in Unity, a destroyed object compares equal to null (==, !=,
	/// implicit bool) while the C# reference stays set.
	/// </summary>
	public class Object
	{
		private static int s_NextInstanceID = 1;

		private int m_InstanceID;
		private string m_Name = string.Empty;
		internal bool m_Destroyed;

		public Object()
		{
			m_InstanceID = s_NextInstanceID++;
		}

		public string name
		{
			get => GetName();
			set => SetName(value);
		}

		internal virtual string GetName() => m_Name;
		internal virtual void SetName(string value) => m_Name = value ?? string.Empty;

		public int GetInstanceID() => m_InstanceID;

		/// <summary>Destroys the object at the end of this frame, or t seconds of game time later.</summary>
		public static void Destroy(Object obj, float t)
		{
			if ((object)obj == null) return;
			EngineLoop.ScheduleDestroy(obj, t);
		}

		public static void Destroy(Object obj) => Destroy(obj, 0f);

		public static void DestroyImmediate(Object obj)
		{
			if ((object)obj == null || obj.m_Destroyed) return;
			obj.DestroyNow();
		}

		/// <summary>Tears the object down now; engine types with state of their own override it.</summary>
		internal virtual void DestroyNow()
		{
			m_Destroyed = true;
		}

		/// <summary>Keeps the root of the object's hierarchy alive across scene loads.</summary>
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go == null) return;
			SceneManagement.SceneManager.MoveToDontDestroyOnLoad(go.transform.root.gameObject);
		}

		public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original);

		public static Object Instantiate(Object original)
		{
			if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			if (original is GameObject go) return ObjectCloner.CloneTree(go, null, out _);
			if (original is Component component)
			{
				GameObject copy = ObjectCloner.CloneTree(component.gameObject, null, out Dictionary<Object, Object> map);
				return map[component];
			}
			Object clone = (Object)original.MemberwiseClone();
			clone.InitClone(original);
			return clone;
		}

		/// <summary>Gives a memberwise copy its own identity and Unity's "(Clone)" name.</summary>
		internal virtual void InitClone(Object original)
		{
			m_InstanceID = s_NextInstanceID++;
			m_Name = original.m_Name + "(Clone)";
			m_Destroyed = false;
		}

		public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

		/// <summary>The first live component of the type on an active object of a loaded scene.</summary>
		public static Object FindObjectOfType(Type type)
		{
			foreach (GameObject go in SceneManagement.SceneManager.AllSceneObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) return go;
				foreach (Component c in go.m_Components)
					if (type.IsInstanceOfType(c) && !c.m_Destroyed && (!(c is Behaviour b) || b.enabled)) return c;
			}
			return null;
		}

		internal bool IsAlive => !m_Destroyed;

		private static bool CompareBaseObjects(Object lhs, Object rhs)
		{
			bool lhsNull = (object)lhs == null || lhs.m_Destroyed;
			bool rhsNull = (object)rhs == null || rhs.m_Destroyed;
			if (lhsNull && rhsNull) return true;
			if (lhsNull || rhsNull) return false;
			return ReferenceEquals(lhs, rhs);
		}

		public static bool operator ==(Object x, Object y) => CompareBaseObjects(x, y);
		public static bool operator !=(Object x, Object y) => !CompareBaseObjects(x, y);
		public static implicit operator bool(Object exists) => !CompareBaseObjects(exists, null);

		public override bool Equals(object other)
		{
			if (other is Object o) return CompareBaseObjects(this, o);
			return other == null && m_Destroyed;
		}

		public override int GetHashCode() => m_InstanceID;

		public override string ToString() => name + " (" + GetType().FullName + ")";
	}
}
