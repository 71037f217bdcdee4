using System.Collections.Generic;
using ni.game.based;
using ni.game.based.text;
using ni.game.logic;
using ni.utils.calc;
using ni.utils.str;
using UnityEngine;

namespace ni.ui.controls
{
	/// <summary>
	/// One row of icons and texts placed left to right, each centred on the row's middle line.
	/// The row hangs right and down from its position and is as wide as its items.
	/// </summary>
	public class FormattedLine : NIContainer
	{
		/// <summary>
		/// The row height, equal to the label height step of the popups, so rows line up with
		/// their labels.
		/// </summary>
		public const float LINE_HEIGHT = 0.36f;
		private const float ITEM_SPACING = 0.05f;

		private readonly List<BaseObject> myItems = new List<BaseObject>();
		private float myWidth;

		public FormattedLine() : base()
		{
			myNeedRepack = false;
		}

		/// <summary>
		/// Adds the icon of a resource mesh, scaled to fit the row height.
		/// </summary>
		public void addIcon(Str iconName)
		{
			MeshAnimatorObject icon = createObject<MeshAnimatorObject>(null, false);
			icon.name = "icon" + myItems.Count;
			icon.loadFromResource(iconName);
			icon.setSequence(icon.myMeshAnimator.getDefaultSequence());
			Vector3 size = icon.getAABBSize();
			float scale = Mathf.Min(LINE_HEIGHT / (size.x > 0f ? size.x : 1f), LINE_HEIGHT / (size.y > 0f ? size.y : 1f));
			icon.transform.localScale = new Vector3(scale, scale, 1f);
			icon.TransformDataComponent.setScale(scale, scale);
			Bounds bounds = icon.myMeshAnimator.calculateFrameAABB();
			addItem(icon, size.x * scale, -bounds.center.x * scale, -bounds.center.y * scale);
		}

		/// <summary>
		/// Adds the icon of a game variable, looked up by the variable's name.
		/// </summary>
		public void addIcon(CalcVarBase variable)
		{
			addIcon(LogicHelper.getIconName(variable.getName()));
		}

		public void addText(string text, Str fontStyle)
		{
			TextObjectTMP textObject = createObject<TextObjectTMP>();
			textObject.name = "text" + myItems.Count;
			textObject.setFontStyle(fontStyle);
			textObject.setAlignment(NITextAlignmentOptions.Left);
			textObject.setTextAsIs(text);
			addItem(textObject, textObject.getTextWidth(), 0f, 0f);
		}

		/// <summary>
		/// Removes every item; the row keeps its place but becomes empty.
		/// </summary>
		public void clear()
		{
			for (int i = 0; i < myItems.Count; i++)
			{
				myItems[i].destroy();
			}
			myItems.Clear();
			myWidth = 0f;
			setControlWidth(0f);
			setControlHeight(LINE_HEIGHT);
		}

		private void addItem(BaseObject item, float width, float shiftX, float shiftY)
		{
			if (myItems.Count > 0)
			{
				myWidth += ITEM_SPACING;
			}
			addChild(item, new Vector3(myWidth + shiftX, -LINE_HEIGHT / 2f + shiftY, 0f), true);
			myItems.Add(item);
			myWidth += width;
			setControlWidth(myWidth);
			setControlHeight(LINE_HEIGHT);
		}

		public override Bounds calculateFrameAABB()
		{
			Bounds bounds = new Bounds();
			bounds.min = new Vector3(0f, -getControlHeight(), 0f);
			bounds.max = new Vector3(getControlWidth(), 0f, 0f);
			return bounds;
		}
	}
}
