using System.Collections.Generic;
using App.Cheats;
using Effects;
using ni.utils.str;

namespace App.Editor.Events
{
	/// <summary>
	/// The tweens running on an entity's object, by name, so they can be found again, replayed
	/// and stopped; all are stopped when the entity is released.
	/// </summary>
	public class TweenComponent : IComponent
	{
		public static readonly int TypeIndex = TypeRegistry.GetEntry(typeof(TweenComponent)).GetIndex();

		private readonly Dictionary<Str, Tween> tweens = new Dictionary<Str, Tween>();

		public Tween getTween(Str key)
		{
			Tween tween;
			tweens.TryGetValue(key, out tween);
			return tween;
		}

		/// <summary>
		/// Stores the tween under key. A different tween stored there before is stopped first,
		/// unless destroyPrevious is false, when it is only forgotten.
		/// </summary>
		public void addTween(Str key, Tween tween, bool destroyPrevious = true)
		{
			Tween previous = getTween(key);
			if (destroyPrevious && previous != null && previous != tween)
			{
				stop(previous);
			}
			tweens[key] = tween;
		}

		/// <summary>
		/// Stops the tween stored under key, without its completion callback, and forgets it.
		/// </summary>
		public void destroyTween(Str key)
		{
			Tween tween = getTween(key);
			if (tween != null)
			{
				tweens.Remove(key);
				stop(tween);
			}
		}

		private static void stop(Tween tween)
		{
			TweenManager.Remove(tween);
			tween.destroy(true);
		}

		public override void Reset()
		{
			foreach (Tween tween in tweens.Values)
			{
				stop(tween);
			}
			tweens.Clear();
		}
	}
}
