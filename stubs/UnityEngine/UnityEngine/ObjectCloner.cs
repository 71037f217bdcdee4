// Stand-in for the Unity engine: the copy Object.Instantiate makes of a GameObject tree.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Copies a tree: each object with its name, tag, layer, active flag and components, in order.
	/// Engine components are copied field by field; scripts as Unity serialises them (public or
	/// [SerializeField] fields, not [NonSerialized], static or readonly). References to objects
	/// inside the copied tree are pointed at their copies. The copy's root, named "(Clone)", goes
	/// to the active scene; then its scripts get Awake and OnEnable.
	/// </summary>
	internal static class ObjectCloner
	{
		internal static GameObject CloneTree(GameObject original, Transform parent, out Dictionary<Object, Object> map)
		{
			map = new Dictionary<Object, Object>();
			GameObject root = CopyObjects(original, map);
			root.name = original.name + "(Clone)";
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is Component source && !(source is Transform)) CopyFields(source, (Component)pair.Value, map);
			if (parent != null) root.transform.SetParent(parent, false);
			else SceneManagement.SceneManager.AddRoot(root, null);
			root.m_IsAsset = false;
			if (root.activeInHierarchy) root.PropagateActivation(true);
			return root;
		}

		/// <summary>The copy's objects and empty components, built as a loose (asset) tree: no messages yet.</summary>
		private static GameObject CopyObjects(GameObject source, Dictionary<Object, Object> map)
		{
			var copy = new GameObject(source.name, true) { tag = source.tag, layer = source.layer };
			copy.m_ActiveSelf = source.m_ActiveSelf;
			map[source] = copy;
			map[source.transform] = copy.transform;
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localRotation = source.transform.localRotation;
			copy.transform.localScale = source.transform.localScale;
			foreach (Component c in source.m_Components)
			{
				if (c is Transform || c.m_Destroyed) continue;
				var component = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.AttachComponent(component);
				if (component is MonoBehaviour mb) EngineLoop.RegisterBehaviour(mb);
				map[c] = component;
			}
			foreach (Transform child in source.transform.m_Children)
			{
				GameObject childCopy = CopyObjects(child.gameObject, map);
				childCopy.m_IsAsset = false;
				childCopy.transform.m_Parent = copy.transform;
				copy.transform.m_Children.Add(childCopy.transform);
			}
			return copy;
		}

		private static void CopyFields(Component source, Component target, Dictionary<Object, Object> map)
		{
			target.OnAttached();
			if (source is Behaviour behaviour) ((Behaviour)target).m_Enabled = behaviour.m_Enabled;
			bool engineType = source.GetType().Assembly == typeof(Object).Assembly;
			for (Type t = source.GetType(); t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!engineType && (!IsSerialized(f) || f.IsInitOnly)) continue;
					object value = f.GetValue(source);
					if (value is Object o && map.TryGetValue(o, out Object mapped)) value = mapped;
					f.SetValue(target, value);
				}
			}
			target.OnCopied();
		}

		private static bool IsSerialized(FieldInfo f) =>
			!f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false));
	}
}
