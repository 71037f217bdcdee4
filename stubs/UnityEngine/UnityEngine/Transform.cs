// Stand-in for the Unity engine: Transform, position, rotation and scale in a parent/children tree.
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform m_Parent;
		internal readonly List<Transform> m_Children = new List<Transform>();
		private Vector3 m_LocalPosition = Vector3.zero;
		private Quaternion m_LocalRotation = Quaternion.identity;
		private Vector3 m_LocalScale = Vector3.one;

		internal Transform()
		{
		}

		public Vector3 localPosition
		{
			get => m_LocalPosition;
			set => m_LocalPosition = value;
		}

		public Quaternion localRotation
		{
			get => m_LocalRotation;
			set => m_LocalRotation = Quaternion.Normalize(value);
		}

		public Vector3 localScale
		{
			get => m_LocalScale;
			set => m_LocalScale = value;
		}

		public Vector3 localEulerAngles
		{
			get => m_LocalRotation.eulerAngles;
			set => m_LocalRotation = Quaternion.Euler(value);
		}

		public Vector3 position
		{
			get => m_Parent == null ? m_LocalPosition : m_Parent.localToWorldMatrix.MultiplyPoint3x4(m_LocalPosition);
			set => m_LocalPosition = m_Parent == null ? value : m_Parent.worldToLocalMatrix.MultiplyPoint3x4(value);
		}

		public Quaternion rotation
		{
			get => m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation;
			set => localRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value;
		}

		public Vector3 eulerAngles
		{
			get => rotation.eulerAngles;
			set => rotation = Quaternion.Euler(value);
		}

		/// <summary>World scale: the product of the local scales up the tree.</summary>
		public Vector3 lossyScale => m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale);

		public Vector3 right => rotation * Vector3.right;
		public Vector3 forward => rotation * Vector3.forward;

		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 local = Matrix4x4.TRS(m_LocalPosition, m_LocalRotation, m_LocalScale);
				return m_Parent == null ? local : m_Parent.localToWorldMatrix * local;
			}
		}

		public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;

		public Vector3 TransformPoint(Vector3 position) => localToWorldMatrix.MultiplyPoint3x4(position);
		public Vector3 InverseTransformPoint(Vector3 position) => worldToLocalMatrix.MultiplyPoint3x4(position);

		public Transform parent
		{
			get => m_Parent;
			set => SetParent(value, true);
		}

		public Transform root
		{
			get
			{
				Transform t = this;
				while (t.m_Parent != null) t = t.m_Parent;
				return t;
			}
		}

		public int childCount => m_Children.Count;

		public Transform GetChild(int index) => m_Children[index];

		/// <summary>
		/// Enumerates a copy of the children taken at the start, so reparenting or removing
		/// children inside the loop skips none of them. Unity's enumerator reads the live children
		/// by index as it goes.
		/// </summary>
		public IEnumerator GetEnumerator() => m_Children.ToArray().GetEnumerator();

		public void SetParent(Transform parent) => SetParent(parent, true);

		/// <summary>
		/// Moves the object under parent (null: a root of its scene), at the end of its children;
		/// with worldPositionStays the world position, rotation and scale are kept.
		/// </summary>
		public void SetParent(Transform parent, bool worldPositionStays)
		{
			if (parent == m_Parent) return;
			for (Transform t = parent; t != null; t = t.m_Parent)
				if (t == this)
				{
					Debug.LogError("Cannot make a transform the parent of itself or of an ancestor.");
					return;
				}
			Vector3 worldPos = position;
			Quaternion worldRot = rotation;
			Vector3 worldScale = lossyScale;
			bool wasActive = m_GameObject.activeInHierarchy;
			bool wasInScene = m_GameObject.IsInScene;
			SceneData scene = root.gameObject.m_Scene;

			if (m_Parent != null) m_Parent.m_Children.Remove(this);
			else SceneManager.RemoveRoot(m_GameObject);
			m_Parent = parent;
			if (parent != null)
			{
				parent.m_Children.Add(this);
				m_GameObject.m_IsAsset = false;
			}
			else if (!wasInScene) m_GameObject.m_IsAsset = true;
			else SceneManager.AddRoot(m_GameObject, scene);

			if (worldPositionStays)
			{
				position = worldPos;
				rotation = worldRot;
				// Scale is kept axis by axis, as world scale over the parent's lossy scale, with
				// no account of rotation. A zero parent axis gives 0. Under a rotated,
				// non-uniformly scaled parent, Unity's result can differ.
				Vector3 parentScale = parent == null ? Vector3.one : parent.lossyScale;
				m_LocalScale = new Vector3(
					parentScale.x != 0f ? worldScale.x / parentScale.x : 0f,
					parentScale.y != 0f ? worldScale.y / parentScale.y : 0f,
					parentScale.z != 0f ? worldScale.z / parentScale.z : 0f);
			}

			bool nowActive = m_GameObject.activeInHierarchy;
			if (wasActive != nowActive || wasInScene != m_GameObject.IsInScene) m_GameObject.PropagateActivation(nowActive);
		}

		/// <summary>A direct child by name; a name with '/' walks down a path of children.</summary>
		public Transform Find(string n)
		{
			Transform current = this;
			foreach (string part in n.Split('/'))
			{
				if (part.Length == 0) continue;
				Transform next = null;
				foreach (Transform child in current.m_Children)
					if (child.name == part)
					{
						next = child;
						break;
					}
				if (next == null) return null;
				current = next;
			}
			return current;
		}

		public void SetSiblingIndex(int index)
		{
			if (m_Parent == null)
			{
				SceneManager.SetRootIndex(m_GameObject, index);
				return;
			}
			List<Transform> siblings = m_Parent.m_Children;
			siblings.Remove(this);
			siblings.Insert(System.Math.Max(0, System.Math.Min(index, siblings.Count)), this);
		}

		/// <summary>Unhooks a destroyed object from its parent or its scene.</summary>
		internal void DetachForDestroy()
		{
			if (m_Parent != null) m_Parent.m_Children.Remove(this);
			else SceneManager.RemoveRoot(m_GameObject);
		}
	}
}
