/*
 * Keeps a float within its bounds and shows it with up to two decimals. onCreated wires the
 * buttons to step, which moves the value unless the control is read-only; setValue clamps it,
 * redraws the text and, on request, reports it to the change delegate. Deserialization sets the
 * bounds and step before clamping the value, then runs onCreated.
 */
using System.Globalization;
using ni.game.based.text;
using ni.serialization;
using ni.ui;
using UnityEngine;

namespace ni.game.based.ui
{
	/// <summary>
	/// A number stepped between bounds by its "UpButton" and "DownButton" and shown in its
	/// "ValueText". File keys: value, minValue, maxValue, step.
	/// </summary>
	public class NISpinControl : NIContainer
	{
		public delegate void OnValueChangeDelegate(float value);

		private float myValue;
		/// <summary>
		/// With the float extremes as defaults the value is in effect unbounded until bounds are
		/// set or read from the file.
		/// </summary>
		private float myMinValue = float.MinValue;
		private float myMaxValue = float.MaxValue;
		private float myStep = 1f;
		private bool myReadOnly;
		private OnValueChangeDelegate myOnValueChangeDelegate;
		private NIButton myUpButton;
		private NIButton myDownButton;

		protected override void onCreated()
		{
			base.onCreated();
			myUpButton = getChildByName<NIButton>("UpButton");
			if (myUpButton != null)
			{
				// The listener reads myStep at click time, so a step read later still applies.
				myUpButton.addListener(delegate { step(myStep); });
			}
			myDownButton = getChildByName<NIButton>("DownButton");
			if (myDownButton != null)
			{
				myDownButton.addListener(delegate { step(-myStep); });
			}
			showValue();
		}

		private void step(float delta)
		{
			if (!myReadOnly)
			{
				// A step past a bound stops at it: value 9.5, step 1, max 10 gives 10. The
				// delegate runs even when clamping leaves the value unchanged.
				setValue(myValue + delta, true);
			}
		}

		public float getValue()
		{
			return myValue;
		}

		/// <summary>
		/// The value is kept within the bounds; the change delegate runs only when asked to.
		/// </summary>
		public void setValue(float value, bool callDelegate)
		{
			myValue = Mathf.Clamp(value, myMinValue, myMaxValue);
			showValue();
			if (callDelegate && myOnValueChangeDelegate != null)
			{
				myOnValueChangeDelegate(myValue);
			}
		}

		public void setMaxValue(float maxValue)
		{
			myMaxValue = maxValue;
			// Re-clamps without the delegate, so lowering the max from 10 to 5 while showing 8
			// silently shows 5.
			setValue(myValue, false);
		}

		public void setReadOnly(bool readOnly)
		{
			myReadOnly = readOnly;
			if (myUpButton != null)
			{
				myUpButton.setEnabled(!readOnly);
			}
			if (myDownButton != null)
			{
				myDownButton.setEnabled(!readOnly);
			}
		}

		public void setOnValueChangeDelegate(OnValueChangeDelegate onValueChangeDelegate)
		{
			myOnValueChangeDelegate = onValueChangeDelegate;
		}

		private void showValue()
		{
			TextObjectTMP text = getChildByName<TextObjectTMP>("ValueText");
			if (text != null)
			{
				// "0.##" with the invariant culture shows 2.5 as "2.5" and 1/3 as "0.33", always
				// with a dot.
				text.setTextAsIs(myValue.ToString("0.##", CultureInfo.InvariantCulture));
			}
		}

		protected override void _unSerializeImpl(JsonSerializer serializer, bool callOnCreate)
		{
			// The base gets false so that onCreated runs once, after this class's fields are read.
			base._unSerializeImpl(serializer, false);
			myMinValue = serializer.getFloat("minValue", float.MinValue);
			myMaxValue = serializer.getFloat("maxValue", float.MaxValue);
			myStep = serializer.getFloat("step", 1f);
			myValue = Mathf.Clamp(serializer.getFloat("value", 0f), myMinValue, myMaxValue);
			if (callOnCreate)
			{
				onCreated();
			}
		}
	}
}
