/*
 * Builds a scrolling list of achievements when the window is created. onCreated finds the slide
 * area and the collected-count text, then calls setup. setup fills the slider's grid with one item
 * per achievement from AchieveManager and styles each item by whether it is completed. Ids with no
 * matching achievement get a placeholder message instead. Afterwards the collected-count text is
 * filled with "completed/total" and the slider is scrolled back to its start.
 */
using Effects;
using ni.animation;
using ni.events;
using UnityEngine;
using ni.ui;
using ni.game.based;
using ni.game.based.ui;
using ni.game.based.text;
using ni.game.achievements;

namespace egypt.ui
{
	public class AchievesWindow : UIWindowBase
	{
		NISlideArea mySlider;
		TextObjectTMP myCollectedText;
		
		/// <summary>
		/// HSBA value given to the logo and its back when an achievement is not completed;
		/// completed achievements get RendererHolder.DefaultHSBA instead.
		/// </summary>
		readonly Vector4 notCompletedAchieveHSBA = new Vector4(0, -5, 0, 0.65f);

        /// <summary>
        /// Gap in local units between the name and description blocks; it is added into the total
        /// height used to centre the pair.
        /// </summary>
        private const float lineSpacing = 0.4f;

		protected override void onCreated()
		{
			base.onCreated();

			mySlider = getChildByName<NISlideArea>("NISlideArea");

            myCollectedText = getChildByName<TextObjectTMP>("CollectedText");

			// setup uses mySlider and myCollectedText, so both lookups must run first.
			setup();
		}
		
		void setup()
		{
			IGridLayout grid = mySlider.getContentContainer();

			grid.setGridItemTemplate("Data/Windows/AchievesBoxItem");

			grid.setParameters(1, 0, 0.1f);
			// The callback runs once for each id from the count, and the achievement is looked up
			// under the key "achieve" + id.
			grid.setup((uint)AchieveManager.getAchievesCount(), delegate(int id, IWindowControl item)
			{
                Achieve achieve = AchieveManager.getAchieve("achieve" + id);

                BaseObject bo = (BaseObject)item;
				
				var logo = bo.getChildByName<MeshAnimatorObject>("achieveLogo");
                var logoBack = bo.getChildByName<MeshAnimatorObject>("achieveLogoBack");
				var textName = bo.getChildByName<TextObjectTMP>("achieveName");
				var textDesc = bo.getChildByName<TextObjectTMP>("achieveDesc");
				var cb = bo.getChildByName<NICheckboxMesh>("achieveCheckbox");

                if (achieve != null)
                {
                    textName.setText(achieve.getNameKey(), string.Empty);
                    textDesc.setText(achieve.getDescriptionKey(), string.Empty);

                    float lineHeight1 = textName.getTextHeight();
                    float lineHeight2 = textDesc.getTextHeight();

                    // Centres the two texts around y = 0. For example, heights 0.3 and 0.5 give a
                    // total of 1.2, so the name goes to 0.6 - 0.3 = 0.3 and the description to
                    // -0.6 + 0.5 = -0.1.
                    float totalHeight = lineHeight1 + lineHeight2 + lineSpacing;
                    
                    textName.transform.localPosition = PositionUtils.WithY(textName.transform.localPosition, totalHeight / 2 - lineHeight1);
                    textDesc.transform.localPosition = PositionUtils.WithY(textDesc.transform.localPosition, -totalHeight / 2 + lineHeight2);
                    
                    // The same y values are also written to TransformDataComponent, so it stays in
                    // step with the transform.
                    textName.TransformDataComponent.y = totalHeight / 2 - lineHeight1;
                    textDesc.TransformDataComponent.y = -totalHeight / 2 + lineHeight2;

                    // The logo, logo back and checkbox are null-checked, but the two text objects
                    // are used without a check.
                    if (logo != null)
                    {
                        logo.setMesh(achieve.getIcon());
                        logo.myMeshAnimator.rendererHolder.setHSBA(achieve.getCompleted() ? RendererHolder.DefaultHSBA : notCompletedAchieveHSBA);
                    }
                    if (logoBack != null)
                        logoBack.myMeshAnimator.rendererHolder.setHSBA(achieve.getCompleted() ? RendererHolder.DefaultHSBA : notCompletedAchieveHSBA);
					if (cb != null)
						cb.setChecked(achieve.getCompleted());
                }
                else
                {
                    textName.setTextAsIs("Achieve" + id + " is not defined");
                    textDesc.setTextAsIs("Achieve" + id + " is not defined");
                }

                // Puts the whole item hierarchy on the "SlideArea" layer.
                PositionUtils.SetChildLayerRecursively(bo.transform, LayerMask.NameToLayer("SlideArea"));
			});

			int collectedAchievesCount = AchieveManager.getCompletedAchievesCount();
			int totalAchievesCount = AchieveManager.getAchievesCount();
			// The current label text is used as a format string, and its {0} receives
			// "completed/total", for example "3/10".
			string strAchieves = myCollectedText.getText();

            myCollectedText.setText(string.Format(strAchieves, collectedAchievesCount + "/" + totalAchievesCount), string.Empty);

			mySlider.setContentPosition(0);
		}
		
		protected override void setBackButtonPosition()
		{
			EgyptUIHelper.setLeftBottomButtonPosition(myBackButtonMesh);
		}

		protected override void setLogoPosition()
		{
			EgyptUIHelper.setSmallLogoPosition(myLogo);
		}
	}	
}
