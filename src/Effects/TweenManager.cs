/*
 * Keeps the global list of running tweens, with a hash set beside it for fast duplicate checks.
 * Each call to update advances the tweens under a time budget and drops those that are complete or
 * null. Add, Remove and both cleanup loops change the list and the set together, which keeps the
 * two in step.
 */
using System;
using System.Collections.Generic;
using App.Cheats;

namespace Effects
{
	public static class TweenManager
	{
		public static Tween Add(Tween p_tween)
		{
			if (tweenSet.Contains(p_tween))
			{
				return p_tween;
			}
			tweens.Add(p_tween);
			tweenSet.Add(p_tween);
			return p_tween;
		}

		public static bool Contains(Tween p_tween)
		{
			return tweenSet.Contains(p_tween);
		}

		public static void Remove(Tween p_tween)
		{
			tweens.Remove(p_tween);
			tweenSet.Remove(p_tween);
		}

		public static int GetActiveCount()
		{
			return tweens.Count;
		}

		public static void destroyGameplayTweens()
		{
			// Walks backwards so that RemoveAt does not shift unvisited entries. It drops only
			// tweens whose IsUnscaled() is true, from both collections, and does not call destroy
			// on them.
			for (int i = tweens.Count - 1; i >= 0; i--)
			{
				Tween tween = tweens[i];
				if (tween.IsUnscaled())
				{
					tweens.RemoveAt(i);
					tweenSet.Remove(tween);
				}
			}
		}

		public static void update()
		{
			frameBudget.Restart();
			// currentIndex carries over between calls when the budget runs out. A spent index (0
			// or below) or one past the end after removals restarts the walk from the last tween.
			if (currentIndex <= 0 || currentIndex >= tweens.Count)
			{
				currentIndex = tweens.Count - 1;
			}
			while (currentIndex >= 0)
			{
				Tween tween = tweens[currentIndex];
				if (tween == null || tween.IsComplete())
				{
					tweens.RemoveAt(currentIndex);
					tweenSet.Remove(tween);
				}
				else
				{
					tween.update(false);
				}
				float elapsed = frameBudget.GetElapsedSeconds();
				// After 0.01 s the call returns before decrementing, so the next call resumes at
				// this same index.
				if (elapsed >= 0.01f)
				{
					return;
				}
				currentIndex--;
			}
			currentIndex = -1;
		}

		private static readonly List<Tween> tweens = new List<Tween>();
		private static readonly HashSet<Tween> tweenSet = new HashSet<Tween>();
		private static readonly FrameBudget frameBudget = new FrameBudget("TweenEngineWatcher");
		private static int currentIndex = 0;
	}
}
