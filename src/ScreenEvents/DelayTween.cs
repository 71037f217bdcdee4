/*
 * Implements Tween as a plain wait: it tracks elapsed time against a duration and sets no values.
 * When the duration is reached it marks itself complete and runs onComplete. update advances the
 * clock, Apply checks for the end, Complete jumps straight there, and Reset rewinds so the next
 * update reseeds the clock. The start value and setter are used only by the FloatTween that To
 * creates.
 */
namespace ScreenEvents
{
	using Effects;

	using ni.utils.str;

	using App.Cheats;

	public class DelayTween : Tween
	{
		public DelayTween(float duration, float startValue = 0f, EaseFunction easing = null, TweenValueCallback setter = null, bool unscaled = false)
		{
			this.startValue = startValue;
			this.duration = duration;
			this.setter = setter;
			this.unscaled = unscaled;
		}

		public Str GetTag()
		{
			return this.tag;
		}

		public void SetTag(Str tag)
		{
			this.tag = tag;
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

		/// <summary>
		/// Looping is refused: this always throws instead of returning.
		/// </summary>
		public Tween SetLooping(bool looping)
		{
			throw new NullArgumentException("It leads to endless loop of delay");
		}

		public void Reset()
		{
			// Zero elapsed makes the next update take the reseeding branch.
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
			// The follow-up tween starts from this delay's startValue. endValue must be a boxed
			// float, since unboxing any other type throws InvalidCastException.
			return new FloatTween(duration, this.startValue, (float)endValue, easing, setter, false);
		}

		public bool IsComplete()
		{
			return this.isComplete;
		}

		public float GetOverflow()
		{
			return this.overflow;
		}

		public void Complete(bool suppressCompletedDelegate = false)
		{
			// float.MaxValue forces Apply's end branch. Overflow then holds a huge value rather
			// than real leftover time.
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
			// First update after construction or Reset: elapsed starts at one frame's delta and
			// lastTime is stamped, so later updates add clock differences.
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
				// Clamps elapsed to duration and keeps the excess in overflow.
				this.overflow = this.elapsed - this.duration;
				this.elapsed = this.duration;
				this.isComplete = true;
				if (!suppressCompletedDelegate && this.onComplete != null)
				{
					this.onComplete();
				}
			}
		}

		public void destroy(bool suppressCompletedDelegate = false)
		{
			// Marks the tween complete without running onComplete.
			this.isComplete = true;
		}

		private float elapsed;

		private float duration;

		private readonly float startValue;

		private float overflow;

		private bool isComplete;

		private readonly bool unscaled;

		private readonly TweenValueCallback setter;

		private TweenCallback onComplete;

		private Str tag;

		private float lastTime;
	}
}
