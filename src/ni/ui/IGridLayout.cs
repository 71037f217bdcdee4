using System;

namespace ni.ui
{
	/// <summary>
	/// Lays out items built from one window control file in a grid, row by row.
	/// </summary>
	public interface IGridLayout
	{
		/// <summary>
		/// The window file whose first foreground child is the item.
		/// </summary>
		void setGridItemTemplate(string templatePath);

		/// <summary>
		/// Items per row, the row limit (0: as many rows as needed), the gap between rows and the
		/// gap between items of a row.
		/// </summary>
		void setParameters(int columns, int rows, float rowSpacing, float columnSpacing = 0f);

		/// <summary>
		/// Builds count items; each is handed to setupItem with its index, then placed.
		/// </summary>
		void setup(uint count, Action<int, IWindowControl> setupItem);
	}
}
