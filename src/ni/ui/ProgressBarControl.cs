using System.Collections.Generic;
using App.Jobs;
using ni.game.based;
using ni.game.based.ui;
using ni.utils.str;

namespace ni.ui
{
	/// <summary>
	/// A progress bar shown over a game object, taken from a pool per window control file
	/// (Data/Windows/&lt;name&gt;, whose control holds an NIProgressbarMesh "ProgressBar") and
	/// given back when done. Values run from 0 to 1.
	/// </summary>
	public class ProgressBarControl : DisplayObject
	{
		private static readonly Dictionary<string, Stack<ProgressBarControl>> ourPools = new Dictionary<string, Stack<ProgressBarControl>>();

		/// <summary>
		/// A counter from 1 to 50 that wraps to 0, so bars taken one after another sit at
		/// different depths.
		/// </summary>
		private static int ourZIndex;

		public float zIndex;

		private string myPoolName;
		private NIProgressbarMesh myProgressBar;

		protected override void onCreated()
		{
			base.onCreated();
			ourZIndex += 1;
			if (ourZIndex > 50)
			{
				ourZIndex = 0;
			}
			zIndex = ourZIndex;
			myProgressBar = getChildByName<NIProgressbarMesh>("ProgressBar");
		}

		public void setValue(float value, bool animationRequired)
		{
			if (myProgressBar != null)
			{
				myProgressBar.setValue(value, animationRequired);
			}
		}

		public float getNormalizedCurrentValue()
		{
			return myProgressBar != null ? myProgressBar.getNormalizedValue() : 0f;
		}

		private static Stack<ProgressBarControl> getPool(string name)
		{
			Stack<ProgressBarControl> pool;
			if (!ourPools.TryGetValue(name, out pool))
			{
				pool = new Stack<ProgressBarControl>();
				ourPools.Add(name, pool);
			}
			return pool;
		}

		private static ProgressBarControl create(string name)
		{
			ProgressBarControl control = GameContext.Windows.loadWindowControl<ProgressBarControl>("Data/Windows/" + name);
			control.myPoolName = name;
			control.setActive(false);
			return control;
		}

		/// <summary>
		/// Adds count new hidden bars to the pool.
		/// </summary>
		public static void growPool(int count, string name)
		{
			Stack<ProgressBarControl> pool = getPool(name);
			for (int i = 0; i < count; i++)
			{
				pool.Push(create(name));
			}
		}

		/// <summary>
		/// A pooled bar destroyed meanwhile (with its scene) is skipped. The bar comes back at
		/// full alpha and empty, still hidden.
		/// </summary>
		public static ProgressBarControl getFromPool(string name)
		{
			Stack<ProgressBarControl> pool = getPool(name);
			ProgressBarControl control = null;
			while (control == null && pool.Count > 0)
			{
				ProgressBarControl pooled = pool.Pop();
				if (pooled != null && pooled.isAlive())
				{
					control = pooled;
				}
			}
			if (control == null)
			{
				control = create(name);
			}
			control.setAlpha(1f);
			control.setValue(0f, false);
			return control;
		}

		public static void pushToPool(ProgressBarControl control)
		{
			control.setActive(false);
			getPool(control.myPoolName).Push(control);
		}
	}
}
