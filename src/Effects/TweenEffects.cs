/*
 * Builds two tween effects for display objects. The first scales an object up to its start size
 * while fading it in. The second grows a target past full size, settles it back and slides it up
 * into place. CreatePulseTween only builds and returns its tween, so the caller must run it.
 * ShowPopup registers its own tweens with TweenManager and destroys them when the scale sequence
 * completes.
 */
using App.Jobs;
using ni.game.based;
using ScreenEvents;
using UnityEngine;

namespace Effects
{
	public class TweenEffects
	{
		public TweenEffects()
		{
		}

		public static Tween CreatePulseTween(ref DisplayObject p_display)
		{
			// A lambda cannot capture a ref parameter, so the object is copied to a local first;
			// reassigning the caller's variable later does not reach the tween.
			DisplayObject display = p_display;
			float _scaleXStart = p_display.transform.localScale.x;
			float _scaleYStart = p_display.transform.localScale.y;
			float _scaleStart = 0.9f;
			float _scaleEnd = 1f;
			float _alphaStart = 0f;
			float _alphaEnd = 1f;
			Tween[] array = new Tween[]
			{
				new FloatTween(1f, 0.9f, 1f, new EaseFunction(EaseCurves.EaseOut), delegate(object pp_value)
				{
					if (display != null)
					{
						float num = (float)pp_value;
						display.transform.localScale = new Vector3(_scaleXStart * num, _scaleYStart * num, 1f);
						// Maps the scale value between 0.9 and 1 onto an alpha between 0 and 1; at
						// num 0.95, alpha is (0.95 - 0.9) / 0.1 = 0.5.
						float alpha = _alphaStart + (_alphaEnd - _alphaStart) * (num - _scaleStart) / (_scaleEnd - _scaleStart);
						display.setAlpha(alpha);
					}
				}, false)
			};
			return new TweenSequence(array, false);
		}

		public static void ShowPopup(BaseObject target, Vector3 position = default(Vector3), Callback onComplete = null)
		{
			// The target starts at 0.6, the scale sequence's start value, and 0.3 below its
			// resting position, where the slide starts, so the first frame does not jump.
			target.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
			target.transform.localPosition = new Vector3(position.x, position.y - 0.3f, position.z);
			Tween[] array = new Tween[]
			{
				new FloatTween(0.5f, 0.6f, 1.06f, new EaseFunction(EaseCurves.EaseOut), delegate(object value)
				{
					float num = (float)value;
					if (target != null)
					{
						target.transform.localScale = new Vector3(num, num, target.transform.localScale.z);
					}
				}, false),
				new FloatTween(0.1f, 1.06f, 1f, new EaseFunction(EaseCurves3.Calculate), delegate(object value)
				{
					float num = (float)value;
					if (target != null)
					{
						target.transform.localScale = new Vector3(num, num, target.transform.localScale.z);
					}
				}, false)
			};
			Tween tween = TweenManager.Add(new TweenSequence(array, false));
			Tween tween2 = TweenManager.Add(new FloatTween(0.5f, -0.3f, 0f, null, delegate(object value)
			{
				if (target != null)
				{
					target.transform.localPosition = new Vector3(position.x, position.y + (float)value, position.z);
				}
			}, false));
			// Only the scale sequence's completion ends the effect: it destroys both tweens,
			// including the slide, and then runs the caller's callback.
			tween.SetOnComplete(new TweenCallback(delegate
			{
				tween.destroy(false);
				tween2.destroy(false);
				if (onComplete != null)
				{
					onComplete();
				}
			}));
		}
	}
}
