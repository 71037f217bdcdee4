using Effects;
using ni.serialization;
using ni.ui;
using ScreenEvents;
using UnityEngine;

namespace ni.game.based.ui
{
	/// <summary>
	/// Progress bar on a mesh animator whose frames show the fill from empty (first frame) to
	/// full (last frame). The value runs from minValue to maxValue (0 to 1 unless set).
	/// </summary>
	public class NIProgressbarMesh : NIContainerMesh
	{
		/// <summary>
		/// How long an animated change takes, in seconds.
		/// </summary>
		private const float ANIMATION_TIME = 0.5f;

		private float myMinValue;
		private float myMaxValue = 1f;
		private float myValue;
		private FloatTween myValueTween;

		protected override void onCreated()
		{
			base.onCreated();
			addDestroyHandler(delegate { stopTween(); });
		}

		public float getMinValue()
		{
			return myMinValue;
		}

		public void setMinValue(float minValue)
		{
			myMinValue = minValue;
		}

		public float getMaxValue()
		{
			return myMaxValue;
		}

		public void setMaxValue(float maxValue)
		{
			myMaxValue = maxValue;
		}

		/// <summary>
		/// With animationRequired the bar runs from its shown value to the new one.
		/// </summary>
		public void setValue(float value, bool animationRequired)
		{
			stopTween();
			float from = myValue;
			myValue = Mathf.Clamp(value, Mathf.Min(myMinValue, myMaxValue), Mathf.Max(myMinValue, myMaxValue));
			if (animationRequired)
			{
				myValueTween = new FloatTween(ANIMATION_TIME, from, myValue, null, delegate(object shown)
				{
					showValue((float)shown);
				}, false);
				TweenManager.Add(myValueTween);
			}
			else
			{
				showValue(myValue);
			}
		}

		/// <summary>
		/// The value as a part of the range, 0 at minValue and 1 at maxValue.
		/// </summary>
		public float getNormalizedValue()
		{
			return myMaxValue == myMinValue ? 0f : Mathf.Clamp01((myValue - myMinValue) / (myMaxValue - myMinValue));
		}

		private void showValue(float value)
		{
			if (myMeshAnimator == null)
			{
				return;
			}
			float normalized = myMaxValue == myMinValue ? 0f : Mathf.Clamp01((value - myMinValue) / (myMaxValue - myMinValue));
			setFrame(Mathf.RoundToInt(normalized * Mathf.Max(0, myMeshAnimator.SequenceFrameCount - 1)));
		}

		private void stopTween()
		{
			if (myValueTween != null)
			{
				myValueTween.destroy(true);
				myValueTween = null;
			}
		}

		/// <summary>
		/// File keys: minValue, maxValue, value.
		/// </summary>
		protected override void _unSerializeImpl(JsonSerializer serializer, bool callOnCreate)
		{
			base._unSerializeImpl(serializer, false);
			myMinValue = serializer.getFloat("minValue", 0f);
			myMaxValue = serializer.getFloat("maxValue", 1f);
			myValue = serializer.getFloat("value", myMinValue);
			if (callOnCreate)
			{
				onCreated();
			}
			showValue(myValue);
		}
	}
}
