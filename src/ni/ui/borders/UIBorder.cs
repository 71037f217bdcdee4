using ni.game.based;
using ni.utils.str;
using UnityEngine;

namespace ni.ui.borders
{
	/// <summary>
	/// Frames the screen with a tiled border that follows resolution changes.
	/// </summary>
	public class UIBorder : UIBorderBase
	{
		private BorderTiled myBorder;

		public override void loadBorder(string resName)
		{
			if (myBorder == null)
			{
				myBorder = createObject<BorderTiled>(null, false);
				myBorder.name = name + "_border";
				addChild(myBorder, Vector3.zero, false);
			}
			myBorder.initialize(Str.create(resName));
			myBorder.show();
		}
	}
}
