using System;
using App.Jobs;
using ni.ui;
using UnityEngine;

namespace ni.game.based.ui
{
	/// <summary>
	/// A view of myWindowWidth by myWindowHeight, centred on its position, over a grid of items
	/// that can be longer than the view. setContentPosition scrolls from the top (0) to the
	/// bottom (1); the mouse wheel scrolls too.
	/// </summary>
	public class NISlideArea : NIContainer
	{
		private GridContainer myContent;
		private float myContentPosition;
		private BoxCollider myBoxCollider;

		/// <summary>
		/// The grid of items; its top edge is the top of the view when scrolled to 0.
		/// </summary>
		public class GridContainer : NIContainer, IGridLayout
		{
			private string myTemplatePath;
			private int myColumns = 1;
			private int myRows;
			private float myRowSpacing;
			private float myColumnSpacing;
			private float myContentHeight;

			public void setGridItemTemplate(string templatePath)
			{
				myTemplatePath = templatePath;
			}

			public void setParameters(int columns, int rows, float rowSpacing, float columnSpacing = 0f)
			{
				myColumns = Math.Max(1, columns);
				myRows = rows;
				myRowSpacing = rowSpacing;
				myColumnSpacing = columnSpacing;
			}

			/// <summary>
			/// Items are laid left to right from the grid's top left corner, each centred in its
			/// cell; with a row limit the items past it are not built.
			/// </summary>
			public void setup(uint count, Action<int, IWindowControl> setupItem)
			{
				float left = -getWindowWidth() / 2f;
				float y = 0f;
				int built = myRows > 0 ? (int)Math.Min(count, (uint)(myRows * myColumns)) : (int)count;
				float rowHeight = 0f;
				for (int i = 0; i < built; i++)
				{
					int column = i % myColumns;
					if (column == 0 && i > 0)
					{
						y -= rowHeight + myRowSpacing;
					}
					BaseObject item = GameContext.Windows.loadWindowControl<BaseObject>(myTemplatePath);
					item.name = "item" + i;
					setupItem(i, item);
					float width = item.getWindowWidth();
					rowHeight = item.getWindowHeight();
					addChild(item, new Vector3(left + column * (width + myColumnSpacing) + width / 2f, y - rowHeight / 2f, 0f), false);
				}
				myContentHeight = built > 0 ? -y + rowHeight : 0f;
			}

			public float getContentHeight()
			{
				return myContentHeight;
			}
		}

		protected override void onCreated()
		{
			base.onCreated();
			myContent = createObject<GridContainer>();
			myContent.name = "Content";
			myContent.setWindowWidth(getWindowWidth());
			addChild(myContent, new Vector3(0f, getWindowHeight() / 2f, 0f), false);

			myBoxCollider = addComponent<BoxCollider>();
			myBoxCollider.size = new Vector3(getWindowWidth(), getWindowHeight(), 0f);
			registerHoverCollider(myBoxCollider);
			registerForUpdates();
		}

		public IGridLayout getContentContainer()
		{
			return myContent;
		}

		/// <summary>
		/// 0 shows the top of the content, 1 its bottom; a content shorter than the view does not
		/// move.
		/// </summary>
		public void setContentPosition(float position)
		{
			myContentPosition = Mathf.Clamp01(position);
			float offset = myContentPosition * Mathf.Max(0f, myContent.getContentHeight() - getWindowHeight());
			Vector3 local = new Vector3(0f, getWindowHeight() / 2f + offset, myContent.transform.localPosition.z);
			myContent.transform.localPosition = local;
			myContent.TransformDataComponent.setPosition(local);
		}

		/// <summary>
		/// A wheel notch (0.1) scrolls a tenth of the view's height.
		/// </summary>
		protected override void onMouseWheel(float wheel)
		{
			float scrollable = myContent.getContentHeight() - getWindowHeight();
			if (scrollable > 0f)
			{
				setContentPosition(myContentPosition - wheel * getWindowHeight() / scrollable);
			}
		}
	}
}
