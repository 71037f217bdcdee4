// Stand-in for the Unity engine: GameObject, a node of the scene graph holding components.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> m_Components = new List<Component>();
		internal bool m_ActiveSelf = true;
		/// <summary>The scene a root object belongs to (children belong to their root's scene).</summary>
		internal SceneData m_Scene;
		/// <summary>A loaded asset (prefab): in no scene, it gets no messages.</summary>
		internal bool m_IsAsset;
		private bool m_BeingDestroyed;
		private string m_Tag = "Untagged";
		private int m_Layer;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, false)
		{
		}

		public GameObject(string name, params Type[] components) : this(name, false)
		{
			foreach (Type t in components) AddComponent(t);
		}

		/// <summary>A scene object (placed in the active scene) or, with asset, a loaded prefab.</summary>
		internal GameObject(string name, bool asset)
		{
			this.name = name;
			m_IsAsset = asset;
			AttachComponent(new Transform());
			if (!asset) SceneManager.AddRoot(this, null);
		}

		public Transform transform => (Transform)m_Components[0];

		public GameObject gameObject => this;

		public Scene scene => transform.root.gameObject.m_Scene?.AsScene() ?? default;

		public string tag
		{
			get => m_Tag;
			// Any string is accepted and null becomes "Untagged". This stub keeps no list of
			// defined tags, unlike Unity, which throws a UnityException when the tag has not been
			// defined.
			set => m_Tag = value ?? "Untagged";
		}

		public int layer
		{
			get => m_Layer;
			set
			{
				if (value < 0 || value > 31)
				{
					Debug.LogError("A game object can only be in one layer. The layer needs to be in the range [0...31]");
					return;
				}
				m_Layer = value;
			}
		}

		public bool CompareTag(string tag) => m_Tag == tag;

		public bool activeSelf => m_ActiveSelf;

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = transform; t != null; t = t.m_Parent)
					if (!t.gameObject.m_ActiveSelf) return false;
				return true;
			}
		}

		/// <summary>True when the object lives in a scene (not a loaded prefab asset).</summary>
		internal bool IsInScene => !transform.root.gameObject.m_IsAsset;

		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value) return;
			bool wasActive = activeInHierarchy;
			m_ActiveSelf = value;
			if (wasActive != activeInHierarchy) PropagateActivation(!wasActive);
		}

		/// <summary>Sends Awake/OnEnable or OnDisable down the part of the tree whose state changed.</summary>
		internal void PropagateActivation(bool nowActive)
		{
			if (!IsInScene || m_Destroyed || activeInHierarchy != nowActive) return;
			foreach (Component c in m_Components.ToArray())
			{
				if (!(c is MonoBehaviour mb) || mb.m_Destroyed) continue;
				if (nowActive) mb.Activate();
				else mb.Deactivate();
			}
			foreach (Transform child in transform.m_Children.ToArray())
				if (child.gameObject.m_ActiveSelf) child.gameObject.PropagateActivation(nowActive);
		}

		internal void AttachComponent(Component component)
		{
			component.m_GameObject = this;
			m_Components.Add(component);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

		public Component AddComponent(Type componentType)
		{
			if (componentType == null) throw new ArgumentNullException(nameof(componentType));
			if (!typeof(Component).IsAssignableFrom(componentType) || componentType.IsAbstract)
				throw new ArgumentException("AddComponent asking for invalid type " + componentType);
			if (componentType == typeof(Transform)) return null;
			var component = (Component)Activator.CreateInstance(componentType, true);
			AttachComponent(component);
			component.OnAttached();
			if (component is MonoBehaviour mb)
			{
				EngineLoop.RegisterBehaviour(mb);
				if (IsInScene && activeInHierarchy) mb.Activate();
			}
			return component;
		}

		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

		public Component GetComponent(Type type)
		{
			foreach (Component c in m_Components)
				if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}

		public T[] GetComponents<T>()
		{
			var list = new List<T>();
			foreach (Component c in m_Components)
				if (!c.m_Destroyed && c is T t) list.Add(t);
			return list.ToArray();
		}

		public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			T[] all = GetComponentsInChildren<T>(includeInactive);
			return all.Length > 0 ? all[0] : default;
		}

		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

		/// <summary>This object's and its descendants' components, depth first.</summary>
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var list = new List<T>();
			CollectInChildren(transform, includeInactive, list);
			return list.ToArray();
		}

		private static void CollectInChildren<T>(Transform t, bool includeInactive, List<T> list)
		{
			if (!includeInactive && !t.gameObject.activeInHierarchy) return;
			foreach (Component c in t.gameObject.m_Components)
				if (!c.m_Destroyed && c is T found) list.Add(found);
			foreach (Transform child in t.m_Children) CollectInChildren(child, includeInactive, list);
		}

		public T GetComponentInParent<T>()
		{
			for (Transform t = transform; t != null; t = t.m_Parent)
			{
				if (!t.gameObject.activeInHierarchy) continue;
				foreach (Component c in t.gameObject.m_Components)
					if (!c.m_Destroyed && c is T found) return found;
			}
			return default;
		}

		/// <summary>
		/// The first active object of a loaded scene with the name; a name with '/' is a path
		/// (a leading '/' anchors it at a root).
		/// </summary>
		public static GameObject Find(string name)
		{
			if (name == null) return null;
			if (name.IndexOf('/') < 0)
			{
				foreach (GameObject go in SceneManager.AllSceneObjects())
					if (go.name == name && go.activeInHierarchy) return go;
				return null;
			}
			bool rootOnly = name.StartsWith("/");
			string path = name.TrimStart('/');
			int slash = path.IndexOf('/');
			string first = slash < 0 ? path : path.Substring(0, slash);
			string rest = slash < 0 ? null : path.Substring(slash + 1);
			foreach (GameObject go in SceneManager.AllSceneObjects())
			{
				if (go.name != first || (rootOnly && go.transform.m_Parent != null)) continue;
				Transform t = rest == null ? go.transform : go.transform.Find(rest);
				if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
			}
			return null;
		}

		internal override void DestroyNow()
		{
			if (m_Destroyed || m_BeingDestroyed) return;
			MarkBeingDestroyed();
			bool wasActive = IsInScene && activeInHierarchy;
			if (wasActive) NotifyDisable();
			NotifyDestroy();
			transform.DetachForDestroy();
			MarkDestroyed();
		}

		private void MarkBeingDestroyed()
		{
			m_BeingDestroyed = true;
			foreach (Transform child in transform.m_Children) child.gameObject.MarkBeingDestroyed();
		}

		private void NotifyDisable()
		{
			foreach (Component c in m_Components.ToArray())
				if (c is MonoBehaviour mb && !mb.m_Destroyed) mb.Deactivate();
			foreach (Transform child in transform.m_Children.ToArray())
				if (child.gameObject.m_ActiveSelf) child.gameObject.NotifyDisable();
		}

		private void NotifyDestroy()
		{
			foreach (Component c in m_Components.ToArray())
				if (c is MonoBehaviour mb && !mb.m_Destroyed) mb.SendDestroy();
			foreach (Transform child in transform.m_Children.ToArray()) child.gameObject.NotifyDestroy();
		}

		private void MarkDestroyed()
		{
			foreach (Transform child in transform.m_Children.ToArray()) child.gameObject.MarkDestroyed();
			foreach (Component c in m_Components) c.ReleaseComponent();
			m_Destroyed = true;
		}
	}
}
