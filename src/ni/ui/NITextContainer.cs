using ni.game.based;
using ni.game.based.text;
using UnityEngine;

namespace ni.ui
{
	/// <summary>
	/// A container sized to its one text: the width is the text width and the height is the text
	/// height rounded up to whole HeightSteps (one step at least). The box hangs right and down
	/// from the container's position and the text sits in it by its alignment.
	/// </summary>
	public class NITextContainer : NIContainer
	{
		private TextObjectTMP myText;

		public float HeightStep { get; set; }

		public NITextContainer() : base()
		{
			// The size comes from the text, not from packing the children.
			myNeedRepack = false;
		}

		public TextObjectTMP Text
		{
			get
			{
				if (myText == null)
				{
					myText = createObject<TextObjectTMP>();
					myText.name = "Text";
					addChild(myText, Vector3.zero, true);
				}
				return myText;
			}
		}

		public void initSize()
		{
			applyAlignment();
		}

		/// <summary>
		/// Measures the text again, resizes the container and places the text in it.
		/// </summary>
		public void applyAlignment()
		{
			TextObjectTMP text = Text;
			float width = text.getTextWidth();
			float height = text.getTextHeight();
			if (HeightStep > 0f)
			{
				height = Mathf.Max(1f, Mathf.Ceil(height / HeightStep)) * HeightStep;
			}
			setControlWidth(width);
			setControlHeight(height);

			float x;
			switch (text.getAlignment())
			{
				case NITextAlignmentOptions.Left:
					x = 0f;
					break;
				case NITextAlignmentOptions.Right:
					x = width;
					break;
				default:
					x = width / 2f;
					break;
			}
			Vector3 position = new Vector3(x, -height / 2f, text.transform.localPosition.z);
			text.transform.localPosition = position;
			text.TransformDataComponent.setPosition(position);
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
