using Alignments;
using App.Jobs;
using ni.serialization;
using ni.utils.str;
using TMPro;
using UnityEngine;

namespace ni.game.based.text
{
	/// <summary>
	/// Text shown through a TextMeshPro component on the object itself. The text is centred on the
	/// object's position; its size and colour come from a font style of GameContext.FontStyles.
	/// </summary>
	public class TextObjectTMP : DisplayObject
	{
		/// <summary>
		/// How much the colour is dimmed while the text is darkened by the tutorial fog.
		/// </summary>
		private const float DARKEN_FACTOR = 0.5f;

		/// <summary>
		/// Maximum text width in pixels (100 to a world unit); a wider text is scaled down to
		/// fit. 0 means no limit.
		/// </summary>
		public int myFitToWidth;

		private TextMeshPro myTextMesh;
		private string myText = string.Empty;
		private Str myFontStyle = Str.Empty;
		private float myFontSize = FontStyleConfig.DEFAULT_FONT_SIZE;
		private Color myBaseColor = Color.white;
		private NITextAlignmentOptions myAlignment = NITextAlignmentOptions.Center;
		private bool myIsDarken;

		public TextMeshPro getTextMesh()
		{
			if (myTextMesh == null)
			{
				myTextMesh = addComponent<TextMeshPro>();
				myTextMesh.enableWordWrapping = false;
				applyColor();
				applyLayout();
			}
			return myTextMesh;
		}

		public Transform getRectTransform()
		{
			return getTextMesh().transform;
		}

		/// <summary>
		/// Shows the localized text of a key such as "%loading%". A non-empty value fills the
		/// {0} slot of the localized text.
		/// </summary>
		public void setText(string text, string value = "")
		{
			if (string.IsNullOrEmpty(text))
			{
				setTextAsIs(string.Empty);
				return;
			}
			string localized = GameContext.Platform.Localize(text);
			if (!string.IsNullOrEmpty(value))
			{
				localized = string.Format(localized, value);
			}
			setTextAsIs(localized);
		}

		public void setTextAsIs(string text)
		{
			myText = text ?? string.Empty;
			getTextMesh().text = myText;
			applyLayout();
		}

		public string getText()
		{
			return myText;
		}

		/// <summary>
		/// The name must be one of FontStyles; a style missing from the config keeps the default
		/// size and colour.
		/// </summary>
		public void setFontStyle(Str fontStyle)
		{
			FontStyles.ParseFontStyle(fontStyle.String);
			myFontStyle = fontStyle;
			FontStyleConfig.Style style = GameContext.FontStyles != null ? GameContext.FontStyles.getStyle(fontStyle) : null;
			if (style != null)
			{
				myFontSize = style.fontSize;
				myBaseColor = style.color;
			}
			applyColor();
			applyLayout();
		}

		public void setAlignment(NITextAlignmentOptions alignment)
		{
			myAlignment = alignment;
			applyLayout();
		}

		/// <summary>
		/// Takes an AlignmentHelper name; left, justified and top-left kinds align left.
		/// </summary>
		public void setAlignment(string alignment)
		{
			switch (AlignmentHelper.ParseTextAlignment(alignment))
			{
				case AlignmentHelper.TextAlignment.Right:
					setAlignment(NITextAlignmentOptions.Right);
					break;
				case AlignmentHelper.TextAlignment.Center:
				case AlignmentHelper.TextAlignment.Top:
				case AlignmentHelper.TextAlignment.Bottom:
					setAlignment(NITextAlignmentOptions.Center);
					break;
				default:
					setAlignment(NITextAlignmentOptions.Left);
					break;
			}
		}

		public NITextAlignmentOptions getAlignment()
		{
			return myAlignment;
		}

		public override void setAlpha(float value)
		{
			base.setAlpha(value);
			applyColor();
		}

		/// <summary>
		/// Dims the text under the tutorial fog, or brings it back to full brightness.
		/// </summary>
		public void darkenText(bool isDarken = true)
		{
			myIsDarken = isDarken;
			applyColor();
		}

		public float getTextWidth()
		{
			return getTextMesh().preferredWidth;
		}

		public float getTextHeight()
		{
			return getTextMesh().preferredHeight;
		}

		public Bounds getBounds()
		{
			return getTextMesh().bounds;
		}

		private void applyColor()
		{
			float k = myIsDarken ? DARKEN_FACTOR : 1f;
			getTextMesh().color = new Color(myBaseColor.r * k, myBaseColor.g * k, myBaseColor.b * k, myBaseColor.a * getAlpha());
		}

		/// <summary>
		/// Sizes are kept in pixels and shown at PIXELS_PER_UNIT.
		/// </summary>
		private void applyLayout()
		{
			TextMeshPro mesh = getTextMesh();
			mesh.fontSize = myFontSize / PIXELS_PER_UNIT;
			switch (myAlignment)
			{
				case NITextAlignmentOptions.Left:
					mesh.alignment = TextAlignmentOptions.Left;
					break;
				case NITextAlignmentOptions.Right:
					mesh.alignment = TextAlignmentOptions.Right;
					break;
				default:
					mesh.alignment = TextAlignmentOptions.Center;
					break;
			}
			if (myFitToWidth > 0)
			{
				float maxWidth = myFitToWidth / PIXELS_PER_UNIT;
				if (mesh.preferredWidth > maxWidth)
				{
					mesh.fontSize = mesh.fontSize * maxWidth / mesh.preferredWidth;
				}
			}
		}

		public override void serialize(JsonSerializer serializer)
		{
			base.serialize(serializer);
			serializeTransformData(serializer);
			serializer.add("text", myText);
			if (!Str.isNullOrEmpty(myFontStyle))
			{
				serializer.add("fontStyle", myFontStyle);
			}
			serializer.add("alignment", myAlignment.ToString());
			if (myFitToWidth > 0)
			{
				serializer.add("fitToWidth", myFitToWidth);
			}
		}

		/// <summary>
		/// "text" may be a localization key; "alignment" is Left, Center or Right.
		/// </summary>
		protected override void _unSerializeImpl(JsonSerializer serializer, bool callOnCreate)
		{
			base._unSerializeImpl(serializer, false);
			unSerializeTransformData(serializer);
			myFitToWidth = serializer.getInt("fitToWidth", 0);
			string fontStyle = serializer.getString("fontStyle", string.Empty);
			if (!string.IsNullOrEmpty(fontStyle))
			{
				setFontStyle(Str.create(fontStyle));
			}
			setAlignment((NITextAlignmentOptions)System.Enum.Parse(typeof(NITextAlignmentOptions), serializer.getString("alignment", "Center")));
			setText(serializer.getString("text", string.Empty));
			if (callOnCreate)
			{
				onCreated();
			}
		}
	}
}
