/*
 * Shows a small resource icon with a count text to its right. Each new instance takes a zIndex
 * from a shared counter. The public static map holds stacks of instances keyed by Str.
 * setResourceIcon must run before setAlpha, because setAlpha reads the icon's renderer.
 */
using System;
using System.Collections.Generic;

using ni.game.based;
using ni.game.based.ui;
using ni.utils.str;
using UnityEngine;
using Alignments;
using Effects;

using text = ni.game.based.text;

namespace ni.ui
{
	public class FlyingResourceCountWindow : DisplayObject
	{
		private static int z_index = 0;
		public float zIndex;

		public static LookupMap<Str, Stack<FlyingResourceCountWindow>> flyingResPool = new LookupMap<Str, Stack<FlyingResourceCountWindow>>();

		private MeshAnimatorObject myResourceIcon;
		private text.TextObjectTMP myResourceCount;
		private Str myResourceIconName = Str.Empty;
		private Str myResourceName = Str.Empty;

		private readonly static Str str_FlyingResourceCountWindowFontStyle = Str.create("BipsNormalLightBlue26_OutlineBlue");

		protected override void onCreated()
		{
			// The counter cycles 1, 2, … 50, then 0, then 1 again.
			z_index += 1;
			if (z_index > 50)
			{
				z_index = 0;
			}

			zIndex = z_index;

			myResourceCount = BaseObject.createObject<text.TextObjectTMP>();
			addChild(myResourceCount);
			myResourceCount.name = "ResourceCount";
			PositionUtils.SetLocalPositionX(myResourceCount.getRectTransform(), 1.0f);
			myResourceCount.setAlignment("Right");

			myResourceCount.setFontStyle(str_FlyingResourceCountWindowFontStyle);
		}

		public void setResourceIcon(Str resName)
		{
			// The icon is rebuilt only when the resource name changes, and the old icon is
			// destroyed first.
			if (!myResourceIconName.Equals(resName))
			{
				if (myResourceIcon != null)
				{
					myResourceIcon.destroy();
				}

				myResourceIconName = resName;
				myResourceIcon = BaseObject.createObject<MeshAnimatorObject>(null, false);
				myResourceIcon.name = "ResourceIcon";
				myResourceIcon.loadFromResource(resName);
				myResourceIcon.setSequence(myResourceIcon.myMeshAnimator.getDefaultSequence());
				addChild(myResourceIcon);

				Bounds aabb = myResourceIcon.myMeshAnimator.calculateFrameAABB();
				Vector3 size = myResourceIcon.getAABBSize();

				float aabbX = size.x;
				float aabbY = size.y;

				// A zero size is replaced by 1 so the scale division below cannot divide by zero.
				if (aabbX == 0.0f)
				{
					aabbX = 1.0f;
				}

				if (aabbY == 0.0f)
				{
					aabbY = 1.0f;
				}

				// Fits the icon in a 0.6-unit square. For example, a size of 1.2×0.6 gives
				// min(0.5, 1.0) = 0.5.
				float scale = Mathf.Min(0.6f / aabbX, 0.6f / aabbY);
				myResourceIcon.transform.localScale = new Vector3(scale, scale, 1.0f);
				myResourceIcon.TransformDataComponent.setScale(scale, scale);

				float shiftX = -0.3f;
				// Moves the frame's bounding box centre to the origin, then shifts it left by 0.3.
				// The transform and TransformDataComponent receive the same values.
				Vector3 pos = new Vector3(shiftX - aabb.center.x * scale, -aabb.center.y * scale, 0.0f);
				myResourceIcon.transform.localPosition = pos;
				myResourceIcon.TransformDataComponent.setPosition(pos);
			}
		}

		public void setResourceCount(string resourceCountText)
		{
			// Moves the count to x 0.25, replacing the 1.0 set in onCreated.
			myResourceCount.transform.localPosition = new Vector3(0.25f, 0.0f, 0.0f);
			myResourceCount.setTextAsIs(resourceCountText);
		}

		public override void setAlpha(float value)
		{
			// Keeps hue, saturation and brightness and replaces only the fourth component, alpha.
			Vector4 hsba = myResourceIcon.myMeshAnimator.rendererHolder.getHSBA();
			myResourceIcon.myMeshAnimator.rendererHolder.setHSBA(new Vector4(hsba.x, hsba.y, hsba.z, value));
			myResourceCount.setAlpha(value);
		}

		public void setResourceName(Str resourceName)
		{
			myResourceName = resourceName;
		}

		public Str getResourceName()
		{
			return myResourceName;
		}
	}
}
