/*
 * Tooltip whose content window is loaded from a fixed data path and whose frame is resized to fit
 * its text. initialize attaches the tooltip to the owner when one is given, stores the text and
 * then runs onSetup with that owner.
 */
namespace egypt.ui {
    using App.Jobs;
    using ni.game.based;
    using ni.animation;
    using ni.ui;
    using ni.ui.tooltip;
    using UnityEngine;
    using ni.utils.str;

    public class InfoTooltip : TextTooltip {
        private static readonly Str strInfoTooltipPath = Str.create("Data/Windows/InfoTooltip");
        public InfoTooltip()
            : base() {
        }
        protected override BaseObject getContent() {
            UIWindowBaseObject uIWindowBaseObject = GameContext.Windows.createAsControl<UIWindowBaseObject>(InfoTooltip.strInfoTooltipPath.String);
            uIWindowBaseObject.loadFromFile(InfoTooltip.strInfoTooltipPath);
            return uIWindowBaseObject;
        }
        protected override void resizeTooltip() {
            if (!string.IsNullOrEmpty(base.myText) && this.myTextObject != null) {
                float x = this.myTextObject.getTextWidth();
                float y = this.myTextObject.getTextHeight();
                // Part 2 is sized to the text size minus fixed margins, clamped at zero, so text
                // 0.5 wide gives width 0. Nothing is resized when there is no text or no text
                // object.
                this.getTooltipMainWindow().setPartWidth(2, Mathf.Max(0f, x - 0.68f));
                this.getTooltipMainWindow().setPartHeight(2, Mathf.Max(0f, y - 0.2f));
                this.applyModifications();
            }
        }
        public void initialize(string text, BaseObject owner) {
            if (owner != null) {
                owner.addChild(this, default(Vector3), false);
            }
            base.myText = text;
            this.onSetup(owner);
        }
    }
}
