/*
 * Animates one float from a start to an end value over a duration, passing each eased value to a
 * setter callback. update advances elapsed time, and Apply evaluates the easing function (linear
 * by default) at that time and hands the result to the setter. At the end Apply either resets for
 * looping or marks the tween complete and runs onComplete. To chains a new FloatTween that starts
 * where this one ends.
 */
namespace ScreenEvents
{
	using Effects;

	using UnityEngine;

	using System;
	using ni.utils.str;

	using App.Cheats;

	public class FloatTween : Tween
	{
		/// <summary>
		/// Shared placeholder that is already complete and discards every value.
		/// </summary>
		private static readonly FloatTween defaultInstance = new FloatTween();

		public FloatTween(float duration, float startValue, float endValue, EaseFunction easing, TweenValueCallback setter, bool unscaled = false)
		{
			this.easing = new EaseFunction(EaseCurves3.Calculate);
			if (easing != null)
			{
				this.easing = easing;
			}
			this.endValue = endValue;
			this.duration = duration;
			this.startValue = startValue;
			this.setter = setter;
			// change is fixed here, so easing functions receive a start and a distance rather than
			// a start and an end.
			this.change = this.endValue - startValue;
			this.unscaled = unscaled;
		}

		public FloatTween()
		{
			this.easing = new EaseFunction(EaseCurves3.Calculate);
			this.isComplete = true;
			this.setter = new TweenValueCallback(FloatTween.IgnoreValue);
		}

		private float elapsed;

		private float duration;

		private readonly float startValue;

		private readonly float change;

		private readonly float endValue;

		private float overflow;

		private bool isComplete;

		private readonly TweenValueCallback setter;

		private TweenCallback onComplete;

		private readonly bool unscaled;

		private bool looping;

		private Str tag;

		private readonly EaseFunction easing;

		private float lastTime;

		public Str GetTag()
		{
			return this.tag;
		}

		public void SetTag(Str tag)
		{
			this.tag = tag;
		}

		public static FloatTween GetDefault()
		{
			return FloatTween.defaultInstance;
		}

		public Tween SetLooping(bool looping)
		{
			this.looping = looping;
			return this;
		}

		public bool IsUnscaled()
		{
			return this.unscaled;
		}

		public void SetOnComplete(TweenCallback callback)
		{
			this.onComplete = callback;
		}

		public void SetDuration(float duration)
		{
			this.duration = duration;
		}

		public float GetDuration()
		{
			return this.duration;
		}

		public float GetStartValue()
		{
			return this.startValue;
		}

		public float GetEndValue()
		{
			return this.endValue;
		}

		public TweenValueCallback GetSetter()
		{
			return this.setter;
		}

		public EaseFunction GetEasing()
		{
			return this.easing;
		}

		public void Reset()
		{
			this.elapsed = 0f;
			this.overflow = 0f;
			this.isComplete = false;
		}

		public Tween To(float duration, object endValue, EaseFunction easing = null, TweenValueCallback setter = null)
		{
			if (setter == null)
			{
				setter = this.setter;
			}
			// The new tween starts at this tween's end value, not its current value. endValue must
			// be a boxed float, or the unboxing cast throws InvalidCastException.
			return new FloatTween(duration, this.endValue, (float)endValue, easing, setter, false);
		}

		public bool IsComplete()
		{
			return this.isComplete;
		}

		public float GetElapsed()
		{
			return this.elapsed;
		}

		public float GetOverflow()
		{
			return this.overflow;
		}

		/// <summary>
		/// The time left until the tween ends.
		/// </summary>
		public float dcy()
		{
			return this.duration - this.elapsed;
		}

		public void Complete(bool suppressCompletedDelegate = false)
		{
			this.elapsed = float.MaxValue;
			this.Apply(suppressCompletedDelegate);
		}

		public void update(bool suppressCompletedDelegate = false)
		{
			bool isUnscaled = this.IsUnscaled();
			// The flag marks gameplay tweens (the ones TweenManager.destroyGameplayTweens drops):
			// they follow the game clock, which stops while gameplay is paused; the others follow
			// the real clock.
			float time;
			if (isUnscaled)
			{
				time = ClickBlocker.getTime(true);
			}
			else
			{
				time = ClickBlocker.getTime(false);
			}
			float now = time;
			// Zero elapsed means the first update after creation or Reset: it counts one frame's
			// delta, and later calls add clock differences against lastTime.
			if (this.elapsed <= 0f)
			{
				this.elapsed = ClickBlocker.getDeltaTime(isUnscaled);
				this.lastTime = now;
			}
			else
			{
				float delta = now - this.lastTime;
				this.lastTime = now;
				this.elapsed += delta;
			}
			this.Apply(suppressCompletedDelegate);
		}

		private void Apply(bool suppressCompletedDelegate = false)
		{
			if (this.elapsed >= this.duration)
			{
				this.overflow = this.elapsed - this.duration;
				this.elapsed = this.duration;
				// The easing is evaluated at elapsed = duration, so the setter gets the curve's
				// final value (start+change for the linear default) even when the frame ran past
				// the end.
				this.setter(this.easing(this.elapsed, this.duration, this.startValue, this.change));
				if (this.looping)
				{
					// Reset zeroes overflow, so a looping tween drops the excess time and restarts
					// its curve on the next update.
					this.Reset();
				}
				else
				{
					this.isComplete = true;
					if (!suppressCompletedDelegate && this.onComplete != null)
					{
						this.onComplete();
					}
				}
			}
			else
			{
				// If the easing or setter throws during the run, the tween ends through
				// destroy(false), which runs onComplete if set, whatever suppressCompletedDelegate
				// says.
				try
				{
					this.setter(this.easing(this.elapsed, this.duration, this.startValue, this.change));
				}
				catch (Exception)
				{
					this.destroy(false);
				}
			}
		}

		public void destroy(bool suppressCompletedDelegate = false)
		{
			// Checking the old flag keeps onComplete from running a second time when destroy
			// follows a normal finish.
			bool wasComplete = this.isComplete;
			this.isComplete = true;
			if (!suppressCompletedDelegate && !wasComplete && this.onComplete != null)
			{
				this.onComplete();
			}
		}

		private static void IgnoreValue(object value)
		{
		}
	}
}
