/*
 * An authors window that only moves its back button to the bottom left through EgyptUIHelper.
 */
using ni.ui;
using UnityEngine;

namespace egypt.ui
{	
	public class EgyptAuthorsWindow : AuthorsWindow
	{
		protected override void setBackButtonPosition()
		{
			EgyptUIHelper.setLeftBottomButtonPosition(myBackButtonMesh);
		}
	}	
}
