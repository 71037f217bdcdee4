/*
 * Queues callbacks per feature and runs each queue once. InvokeFeature runs one feature's
 * callbacks and empties its queue, InvokeAll runs every queued feature and then clears the table,
 * and Reset runs all pending callbacks before dropping the descriptor.
 */
using App.Cheats;
using App.Jobs;

namespace App.Editor.Events
{
	public class FeatureCallbacks : IComponent
	{
		public ni.game.logic.GameObjectDescriptor descriptor;

		private System.Collections.Generic.Dictionary<ni.game.logic.features.FeatureBase, System.Collections.Generic.List<Callback>> callbacks = new System.Collections.Generic.Dictionary<ni.game.logic.features.FeatureBase, System.Collections.Generic.List<Callback>>();

		public void InvokeAll()
		{
			// Iterates a copy of the keys so callbacks that add a new feature do not change the
			// dictionary mid-loop; any such new queues are then discarded by the Clear without
			// running.
			System.Collections.Generic.List<ni.game.logic.features.FeatureBase> list = new System.Collections.Generic.List<ni.game.logic.features.FeatureBase>(callbacks.Keys);
			foreach (ni.game.logic.features.FeatureBase key in list)
			{
				this.InvokeFeature(key);
			}
			callbacks.Clear();
		}

		public void InvokeFeature(ni.game.logic.features.FeatureBase feature)
		{
			System.Collections.Generic.List<Callback> value;
			callbacks.TryGetValue(feature, out value);
			if (value != null)
			{
				// Count is read on each pass, so callbacks appended during the loop also run
				// before the Clear.
				for (int i = 0; i < value.Count; i++)
				{
					value[i]();
				}
				value.Clear();
			}
		}

		public void AddCallback(ni.game.logic.features.FeatureBase feature, Callback callback)
		{
			System.Collections.Generic.List<Callback> value;
			callbacks.TryGetValue(feature, out value);
			if (value == null)
			{
				value = new System.Collections.Generic.List<Callback>();
				callbacks[feature] = value;
			}
			value.Add(callback);
		}

		public override void Reset()
		{
			this.InvokeAll();
			descriptor = null;
		}

		public static int TypeIndex = TypeRegistry.GetEntry(typeof(FeatureCallbacks)).GetIndex();
	} 
}
