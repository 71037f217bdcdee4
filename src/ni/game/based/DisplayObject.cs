using App.Editor.Events;
using ni.utils;
using UnityEngine;

namespace ni.game.based
{
	/// <summary>
	/// A visible object of the display tree: window layers, panels, texts and meshes. Its alpha
	/// goes to its own renderer and down to its display children.
	/// </summary>
	public class DisplayObject : BaseObject, IAlphable
	{
		/// <summary>
		/// Texture and font pixels per world unit: the 1080-pixel-high view spans 10.8 units.
		/// </summary>
		public const float PIXELS_PER_UNIT = 100f;

		private float myAlpha = 1f;

		public DisplayObject() : base()
		{
		}

		public virtual void setAlpha(float value)
		{
			myAlpha = value;
			RendererHolder2 holder = getEntity().GetComponent<RendererHolder2>(RendererHolder2.TypeIndex);
			if (holder != null && holder.renderer != null)
			{
				holder.renderer.setAlpha(value);
			}
			else if (rendererHolder != null)
			{
				rendererHolder.setAlpha(value);
			}
			forEachChildren<DisplayObject>(delegate(BaseObject child)
			{
				((DisplayObject)child).setAlpha(value);
				return true;
			});
		}

		public float getAlpha()
		{
			return myAlpha;
		}

		protected virtual void setMaterial(Material material)
		{
			Renderer renderer = GetComponent<Renderer>();
			if (renderer != null)
			{
				renderer.sharedMaterial = material;
			}
		}

		protected virtual Material getMaterial()
		{
			Renderer renderer = GetComponent<Renderer>();
			return renderer != null ? renderer.sharedMaterial : null;
		}

		/// <summary>
		/// The settings carry no state yet, so a plain display object has nothing to apply.
		/// </summary>
		protected virtual void setMaterialSettings(MaterialSettings settings)
		{
		}
	}
}
