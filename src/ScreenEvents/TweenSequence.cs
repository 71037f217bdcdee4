/*
 * Runs child tweens one after another, keeping an index to the current child. Each update goes to
 * that child; when it completes, the next child is reset and updated in the same call, so several
 * short children can finish in one frame. After the last child, the sequence either resets all
 * children to loop, or marks itself complete, runs onComplete and takes its overflow from the last
 * child. The Append, Then and To methods build the child list, chaining through the last child's
 * To.
 */
namespace ScreenEvents
{
	using Effects;

	using System;
	using System.Collections.Generic;
	using ni.utils.str;

	public class TweenSequence : Tween
	{
		public TweenSequence(bool unscaled = false)
		{
			this.unscaled = unscaled;
		}

		public TweenSequence(Tween tween, bool unscaled = false)
		{
			this.unscaled = unscaled;
			this.children.Add(tween);
		}

		public TweenSequence(Tween[] tweens, bool unscaled = false)
		{
			this.unscaled = unscaled;
			this.children.AddRange(tweens);
		}

		public Str GetTag()
		{
			return this.tag;
		}

		public void SetTag(Str tag)
		{
			this.tag = tag;
		}

		/// <summary>
		/// Returns the live list, so changes to it alter what the sequence runs.
		/// </summary>
		public List<Tween> GetChildren()
		{
			return this.children;
		}

		public bool IsUnscaled()
		{
			return this.unscaled;
		}

		/// <summary>
		/// Resets every child, not only the ones already reached, so a looping round replays each
		/// child from its start.
		/// </summary>
		public void Reset()
		{
			this.index = 0;
			this.overflow = 0f;
			this.isComplete = false;
			for (int i = 0; i < this.children.Count; i++)
			{
				this.children[i].Reset();
			}
		}

		/// <summary>
		/// Returns the appended tween for further setup, while Then returns the sequence for
		/// chaining; AppendTyped keeps the tween's static type.
		/// </summary>
		public Tween Append(Tween tween)
		{
			this.children.Add(tween);
			return tween;
		}

		public T AppendTyped<T>(T tween) where T : Tween
		{
			this.children.Add(tween);
			return tween;
		}

		public Tween SetLooping(bool looping)
		{
			this.looping = looping;
			return this;
		}

		public TweenSequence Then(Tween tween)
		{
			this.children.Add(tween);
			return this;
		}

		public TweenSequence ThenTo(float duration, object endValue, EaseFunction easing = null, TweenValueCallback setter = null)
		{
			this.AppendTo(duration, endValue, easing, setter);
			return this;
		}

		/// <summary>
		/// Needs at least one child: on an empty list the index is −1 and the indexer throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		public Tween AppendTo(float duration, object endValue, EaseFunction easing = null, TweenValueCallback setter = null)
		{
			Tween tween = this.children[this.children.Count - 1].To(duration, endValue, easing, setter);
			this.Append(tween);
			return tween;
		}

		/// <summary>
		/// Forces each remaining child to finish in turn through its own Complete, passing the
		/// suppress flag down. A looping sequence resets at the end instead of completing.
		/// </summary>
		public void Complete(bool suppressCompletedDelegate = false)
		{
			if (this.index < this.children.Count)
			{
				for (;;)
				{
					Tween current = this.children[this.index];
					current.Complete(suppressCompletedDelegate);
					// A child that stays incomplete after Complete stops the walk, and the
					// sequence stays on that child.
					if (!current.IsComplete())
					{
						break;
					}
					this.index++;
					if (this.index < this.children.Count)
					{
						this.children[this.index].Reset();
					}
					if (this.index != this.children.Count)
					{
						current.GetOverflow();
						continue;
					}
					if (this.looping)
					{
						this.Reset();
						return;
					}
					this.isComplete = true;
					if (!suppressCompletedDelegate && this.onComplete != null)
					{
						this.onComplete();
					}
					this.overflow = current.GetOverflow();
					return;
				}
			}
		}

		public void update(bool suppressCompletedDelegate = false)
		{
			// With addRemainder a looping sequence starts its next round within the same call.
			bool wrapped = false;
			// With no children the index test fails, so an empty sequence never completes through
			// update.
			if (this.index < this.children.Count)
			{
				for (;;)
				{
					Tween current = this.children[this.index];
					// Children always get false, so their own onComplete callbacks run even when
					// the sequence's callback is suppressed.
					current.update(false);
					if (!current.IsComplete())
					{
						break;
					}
					this.index++;
					if (this.index < this.children.Count)
					{
						// The next child is reset before its first update, so its clock reseeds
						// even if it ran before.
						this.children[this.index].Reset();
					}
					if (this.index != this.children.Count)
					{
						current.GetOverflow();
						continue;
					}
					if (this.looping)
					{
						this.Reset();
						// wrapped allows the extra round only once per call, so a sequence whose
						// children all finish at once cannot loop without end inside one update.
						if (this.addRemainder && !wrapped)
						{
							wrapped = true;
							continue;
						}
						return;
					}
					this.isComplete = true;
					if (!suppressCompletedDelegate && this.onComplete != null)
					{
						this.onComplete();
					}
					// The sequence's overflow is the last child's leftover time.
					this.overflow = current.GetOverflow();
					return;
				}
			}
		}

		public float GetOverflow()
		{
			return this.overflow;
		}

		public bool IsComplete()
		{
			return this.isComplete;
		}

		public void destroy(bool suppressCompletedDelegate = false)
		{
			// Only marks the sequence complete; the children are left as they are, and onComplete
			// does not run.
			this.isComplete = true;
		}

		public void SetOnComplete(TweenCallback callback)
		{
			this.onComplete = callback;
		}

		public void SetDuration(float duration)
		{
		}

		public TweenSequence setAddRemainder(bool addRemainder)
		{
			this.addRemainder = addRemainder;
			return this;
		}

		public Tween To(float duration, object endValue, EaseFunction easing = null, TweenValueCallback setter = null)
		{
			// Continues from the last child, as AppendTo does.
			return this.children[this.children.Count - 1].To(duration, endValue, easing, setter);
		}

		private int index;

		private bool isComplete;

		private float overflow;

		private bool looping;

		private bool addRemainder;

		private readonly bool unscaled;

		private TweenCallback onComplete;

		private Str tag;

		private readonly List<Tween> children = new List<Tween>();
	}
}
