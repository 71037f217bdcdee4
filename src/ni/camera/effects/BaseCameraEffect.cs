using UnityEngine;
using ni.serialization;

namespace ni.camera.effects
{
	/// <summary>
	/// A post effect on a camera: a subclass picks its shader in updateOnAwake and pushes its
	/// fields to the material in updateShader. The stand-in draws nothing, so the material only
	/// holds the values.
	/// </summary>
	public abstract class BaseCameraEffect : MonoBehaviour
	{
		protected Shader shader;
		private Material myMaterial;

		protected Material material
		{
			get
			{
				if (myMaterial == null)
				{
					myMaterial = new Material(shader);
					myMaterial.name = GetType().Name;
				}
				return myMaterial;
			}
		}

		protected virtual void Awake()
		{
			updateOnAwake();
		}

		public abstract void updateOnAwake();

		public abstract void updateShader();

		protected virtual void onCreated()
		{
			updateShader();
		}

		public virtual void serialize(JsonSerializer serializer)
		{
			serializer.add("enabled", enabled);
		}

		public void unSerialize(JsonSerializer serializer)
		{
			_unSerializeImpl(serializer, true);
		}

		protected virtual void _unSerializeImpl(JsonSerializer serializer, bool reinitialize)
		{
			enabled = serializer.getBool("enabled", true);
			if (reinitialize)
			{
				onCreated();
			}
		}

		protected virtual void OnDestroy()
		{
			if (myMaterial != null)
			{
				Destroy(myMaterial);
			}
		}
	}
}
