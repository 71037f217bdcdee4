/*
 * Lays out component panels as a vertical stack. Add places each panel below the previous one by
 * subtracting its height from a running offset. Clear deactivates and forgets the panels, and
 * ClearAndReset also returns the offset to the top.
 */
using ni.game.based.ui;
using ni.utils.str;

namespace App.DebugTools
{
	public class ComponentStack : ni.ui.UIWindowBase
	{
		protected float StackOffset;
		protected System.Collections.Generic.List<global::App.LevelEditor.ComponentPanelBase> Components = new System.Collections.Generic.List<global::App.LevelEditor.ComponentPanelBase>();
		public ComponentStack()
		: base()
		{
		}

		public virtual void ClearAndReset()
		{
			this.Clear();
			this.StackOffset = 0f;
		}

		public virtual void Clear()
		{
			foreach (global::App.LevelEditor.ComponentPanelBase component in this.Components) {
				component.reset();
				component.setActive(false);
			}

			this.Components.Clear();
		}

		public void Add(global::App.LevelEditor.ComponentPanelBase component)
		{
			// Count is read before the panel is added, so the third panel gets z = -0.1 + 2 × 0.01
			// = -0.08. Its y is the offset left by earlier heights, for example -5 after panels of
			// height 2 and 3.
			component.transform.localPosition = new UnityEngine.Vector3(0, this.StackOffset, -0.1f + (Components.Count * 0.01f));
			this.Components.Add(component);
			component.setActive(true);
			this.StackOffset -= component.GetHeight();
		}

		public virtual void SetAllFolded(bool folded = true)
		{
			foreach (global::App.LevelEditor.ComponentPanelBase component in this.Components) {
				component.SetFolded(folded);
			}
		}
	}
}
