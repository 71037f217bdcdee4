/*
 * Shows a tooltip-style text box placed near the first object listed by TutorialManager and kept
 * inside the camera view. onSetup sets the text stored earlier by setBoxText, resizes the box's
 * middle part to fit it, centres the text, places the box and plays a popup tween. Because of
 * this, setBoxText and setTargetDistance only take effect when called before setup. Each update
 * pushes the box's local z to -1.
 */
using App.Jobs;
using Effects;
using ni.camera;
using ni.game.based;
using ni.game.based.text;
using ni.game.tutorial;
using ni.ui;
using ni.ui.tooltip;
using ni.utils.str;
using UnityEngine;

namespace ni.game.briefings
{
    public class DialogBox : TooltipBase
    {
        private string myText;
        private TextObjectTMP myTooltipText;
        private Multiline myTooltip;
        /// <summary>
        /// Distance in world units from the target to the box centre, measured along the line
        /// toward the camera corner farthest from the target.
        /// </summary>
        private float myTargetToBoxDistance = 7;
        private static readonly Str strDialogTooltipPath = Str.create("Data/Windows/DialogTooltip");

        public DialogBox(): base()
        {
        }

        protected override BaseObject getContent()
        {
            UIWindowBaseObject window = GameContext.Windows.createAsControl<UIWindowBaseObject>(strDialogTooltipPath.String);
            window.loadFromFile(strDialogTooltipPath);

            return window;
        }

        protected override void onCreated()
        {
            base.onCreated();

            // Needed so that onUpdateEvent runs every update and keeps the z offset applied.
            registerForUpdates();
        }

        public void setBoxText(string text)
        {
            myText = text;
        }

        public void setTargetDistance(float distance)
        {
            myTargetToBoxDistance = distance;
        }

        private Vector3 getFirstTargetPosition()
        {
            // Returns the position of the first non-null entry; if every entry is null, the origin
            // is used as the target.
            for (int i = 0; i < TutorialManager.getObjects().Count; i++)
            {
                BaseObject targetObject = TutorialManager.getObjects()[i];
                if (targetObject != null)
                {
                    return targetObject.transform.position;
                }
            }

            return Vector3.zero;
        }

        protected override void onUpdateEvent()
        {
            base.onUpdateEvent();

            // Box is lift up above all objects using updateZ method.
            PositionUtils.SetLocalPositionZ(transform, -1);
        }

        protected override void onSetup(BaseObject tooltipOwner)
        {
            myTooltipText = this.getChildByName<TextObjectTMP>("TooltipText");
            myTooltip = getTooltipMainWindow();
            
            if (!string.IsNullOrEmpty(myText) && myTooltip != null)
            {
                myTooltipText.setText(myText);
            }
            resizeBox();

            // Puts the text at the window's centre, half the width right and half the height down
            // from the transform, which setBoxPosition places at the window's top-left corner.
            myTooltipText.transform.localPosition = new Vector3(getWindowWidth() / 2f, -getWindowHeight() / 2f, myTooltipText.transform.localPosition.z);
            setBoxPosition();
            TweenEffects.ShowPopup(myTooltip, myTooltip.transform.localPosition, null);
        }

        private void resizeBox()
        {
            // Part 2 is stretched by the text size less fixed margins and never goes below 0: a
            // text width of 3.0 gives 1.84, and a width of 1.0 gives 0.
            float multilineWidth = Mathf.Max(0, myTooltipText.getTextWidth() - 1.16f);
            myTooltip.setPartWidth(2, multilineWidth);
            myTooltip.setPartHeight(2, Mathf.Max(myTooltipText.getTextHeight() - 0.42f, 0));

            applyModifications();
        }

        private void setBoxPosition()
        {
            if (TutorialManager.getObjects().Count == 0)
            {
                setBoxPosition(0, 0);
            }
            else
            {
                // With the target at (2, 1) and a view of x -10..10 and y -5..5, the farthest
                // corner is (-10, -5), the unit direction is about (-0.89, -0.45), and a distance
                // of 7 puts the box centre near (-4.26, -2.13) before clamping.
                Vector3 targetPosition = getFirstTargetPosition();
                Vector3 outerPoint = getOutermostPoint(targetPosition);

                Vector3 boxPosition = targetPosition + (outerPoint - targetPosition).normalized * myTargetToBoxDistance;

                setBoxPosition(boxPosition.x, boxPosition.y);
            }
        }

        private Vector3 getOutermostPoint(Vector3 target)
        {
            Vector3[] cornerPoints = new Vector3[]
            {
                new Vector3(CameraUtils.getMinX(), CameraUtils.getMinY(), target.z),
                new Vector3(CameraUtils.getMinX(), CameraUtils.getMaxY(), target.z),
                new Vector3(CameraUtils.getMaxX(), CameraUtils.getMinY(), target.z),
                new Vector3(CameraUtils.getMaxX(), CameraUtils.getMaxY(), target.z)
            };

            // Only a strictly larger squared distance replaces the current pick, so on ties the
            // corner earlier in the array wins.
            Vector3 topRightCoord = cornerPoints[0];
            float sqDistance = 0;

            for (int i = 0; i < cornerPoints.Length; i++)
            {
                float currentDistance = (target - cornerPoints[i]).sqrMagnitude;
                if (currentDistance > sqDistance)
                {
                    sqDistance = currentDistance;
                    topRightCoord = cornerPoints[i];
                }
            }

            return topRightCoord;
        }

        private void setBoxPosition(float x, float y)
        {
            // Clamps the centre so the whole box stays within the camera bounds; with a box width
            // of 4 and minX of -10, x = -9 becomes -8.
            x = Mathf.Clamp(x, CameraUtils.getMinX() + getWindowWidth() / 2, CameraUtils.getMaxX() - getWindowWidth() / 2);
            y = Mathf.Clamp(y, CameraUtils.getMinY() + getWindowHeight() / 2, CameraUtils.getMaxY() - getWindowHeight() / 2);

            // Converts the centre to the top-left corner by moving half the width left and half
            // the height up, so a centre x of -8 puts the transform at x = -10.
            transform.position = PositionUtils.WithY(PositionUtils.WithX(transform.position, x - getWindowWidth() / 2),
                                             y + getWindowHeight() / 2);
        }
    }
}
