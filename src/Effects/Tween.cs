using ni.utils.str;

namespace Effects
{
	/// <summary>
	/// A value animated over time: FloatTween, DelayTween and TweenSequence. TweenManager updates
	/// each registered tween once per frame until it is complete.
	/// </summary>
	public interface Tween
	{
		Str GetTag();

		void SetTag(Str tag);

		bool IsUnscaled();

		void SetOnComplete(TweenCallback callback);

		void SetDuration(float duration);

		Tween SetLooping(bool looping);

		void Reset();

		Tween To(float duration, object endValue, EaseFunction easing = null, TweenValueCallback setter = null);

		bool IsComplete();

		float GetOverflow();

		void Complete(bool suppressCompletedDelegate = false);

		void update(bool suppressCompletedDelegate = false);

		void destroy(bool suppressCompletedDelegate = false);
	}
}
