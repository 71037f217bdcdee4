using App.Jobs;
using ni.game.based.text;
using ni.serialization;
using ni.ui;
using UnityEngine;

namespace ni.game.based.ui
{
	/// <summary>
	/// A one-line text field shown in its "Text" child. A click on its box (myWindowWidth by
	/// myWindowHeight) focuses it; while focused it takes the characters typed each frame
	/// (Input.inputString) up to maxLength, backspace deletes, enter or a click elsewhere ends
	/// the editing. Every change reaches the change delegate.
	/// </summary>
	public class NIEditBox : NIContainer
	{
		public delegate void OnValueChangeDelegate(string value);

		private static NIEditBox ourFocused;

		private string myValue = string.Empty;
		private int myMaxLength = int.MaxValue;
		private OnValueChangeDelegate myOnValueChangeDelegate;
		private BoxCollider myBoxCollider;

		protected override void onCreated()
		{
			base.onCreated();
			myBoxCollider = addComponent<BoxCollider>();
			myBoxCollider.size = new Vector3(getWindowWidth(), getWindowHeight(), 0f);
			registerHoverCollider(myBoxCollider);
			registerForUpdates();
			showValue();
			addDestroyHandler(delegate
			{
				if (ourFocused == this)
				{
					ourFocused = null;
				}
			});
		}

		public string getValue()
		{
			return myValue;
		}

		public void setValue(string value, bool callDelegate)
		{
			myValue = value ?? string.Empty;
			if (myValue.Length > myMaxLength)
			{
				myValue = myValue.Substring(0, myMaxLength);
			}
			showValue();
			if (callDelegate && myOnValueChangeDelegate != null)
			{
				myOnValueChangeDelegate(myValue);
			}
		}

		public void setMaxLength(int maxLength)
		{
			myMaxLength = maxLength;
			setValue(myValue, false);
		}

		public void setOnValueChangeDelegate(OnValueChangeDelegate onValueChangeDelegate)
		{
			myOnValueChangeDelegate = onValueChangeDelegate;
		}

		/// <summary>
		/// Takes the typing away from any other box.
		/// </summary>
		public void focus()
		{
			if (canFocus())
			{
				ourFocused = this;
			}
		}

		/// <summary>
		/// A box that cannot take focus only shows its value.
		/// </summary>
		protected virtual bool canFocus()
		{
			return true;
		}

		protected override void onMouseDown(bool isRButton = false)
		{
			if (!isRButton && GameContext.Windows.getTopCollision().collider == myBoxCollider)
			{
				focus();
			}
		}

		protected override void onUpdateEvent()
		{
			base.onUpdateEvent();
			if (ourFocused != this)
			{
				return;
			}
			if (GameContext.Windows.isAnyClicked() && GameContext.Windows.getTopCollision().collider != myBoxCollider)
			{
				ourFocused = null;
				return;
			}
			string typed = Input.inputString;
			if (string.IsNullOrEmpty(typed))
			{
				return;
			}
			string value = myValue;
			foreach (char c in typed)
			{
				if (c == '\b')
				{
					if (value.Length > 0)
					{
						value = value.Substring(0, value.Length - 1);
					}
				}
				else if (c == '\n' || c == '\r')
				{
					ourFocused = null;
					break;
				}
				else if (value.Length < myMaxLength)
				{
					value += c;
				}
			}
			if (value != myValue)
			{
				setValue(value, true);
			}
		}

		private void showValue()
		{
			TextObjectTMP text = getChildByName<TextObjectTMP>("Text");
			if (text != null)
			{
				text.setTextAsIs(myValue);
			}
		}

		/// <summary>
		/// File keys: value, maxLength.
		/// </summary>
		protected override void _unSerializeImpl(JsonSerializer serializer, bool callOnCreate)
		{
			base._unSerializeImpl(serializer, false);
			myMaxLength = serializer.getInt("maxLength", int.MaxValue);
			myValue = serializer.getString("value", string.Empty);
			if (callOnCreate)
			{
				onCreated();
			}
		}
	}
}
