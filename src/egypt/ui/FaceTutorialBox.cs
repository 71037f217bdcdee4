/*
 * Shows a tutorial box whose content is a single face mesh. When the tutorial has text, setup also
 * opens a tooltip popup with that text, tilts it 10 degrees, places it above the face and plays a
 * scale tween on it, then positions the box.
 */
using App.Jobs;
using Effects;
using ni.game.based;
using ni.game.tutorial;
using ni.ui;
using ni.utils.str;
using UnityEngine;

namespace egypt.ui
{
	public class FaceTutorialBox : TutorialBox
	{
		private static readonly Str str_DataWindows_FaceTutorialPopup = Str.create("Data/Windows/FaceTutorialPopup");
		
		//---------------------------------------------------------------
		//    Constructor
		//---------------------------------------------------------------
		
		public FaceTutorialBox() : base()
		{
		}
		
		//---------------------------------------------------------------
		//    Setup
		//---------------------------------------------------------------

		protected override BaseObject getContent()
		{
			MeshAnimatorObject face = createObject<MeshAnimatorObject>();
			face.setMesh(Str.create("gamemapava0"));
			face.name = "Face";
			return face;
		}
		
		/// <summary>
		/// Content is added first so the popup can be parented to it; null or empty text skips the
		/// popup.
		/// </summary>
		public override void setup(BaseObject tooltipOwner)
		{
			BaseObject content = getContent();
			
			addChild(content);
			
			if(!string.IsNullOrEmpty(myText))
			{
				// Popup
				FaceTutorialPopup popup = GameContext.Windows.openWindow<FaceTutorialPopup>(str_DataWindows_FaceTutorialPopup, WindowType.Tooltip);
				popup.transform.localRotation = Quaternion.Euler(0f, 0f, 10f);
				popup.TransformDataComponent.isDirty = true;
				popup.TransformDataComponent.setZAngle(10f);
				popup.setText(myText);

				// The y offset grows with the popup's own height, so a taller popup is lifted
				// further: height 1.5 gives 2.2. A z of -0.1 puts it in front of the face.
				content.addChild(popup, new Vector3(0f, 0.7f + popup.getSize().y, -0.1f));

				Tween tween = EffectFactory.ShrinkScaleEffect(popup, false, 0.5f);
				TweenManager.Add(tween);
				// Ends the tween together with the popup.
				popup.addDestroyHandler(() =>
				{
					tween.destroy(false);
				});
			}
			
			setBoxPosition();
		}
	}
}
