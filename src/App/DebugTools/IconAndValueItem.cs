/*
 * Provides a reusable UI control that shows a mesh icon next to a formatted integer, recycled
 * through a static pool shared by every instance. Create pops a pooled item or, when the pool is
 * empty, creates one and loads its layout from the data path, then sets the icon mesh and the
 * value text. Release hands the item back: it is reparented under a single holder object at the
 * root, pushed onto the pool, reset to unit scale and deactivated.
 */
namespace App.DebugTools {
    using App.Jobs;
    using ni.ui;
    using System.Collections.Generic;
    using ni.game.based;
    using ni.game.logic;
    using ni.utils.debug;
    using ni.utils.math;
    using ni.utils.str;
    using UnityEngine;
    using ni.game.based.text;

    public class IconAndValueItem : UIWindowBase {
        private ni.game.based.MeshAnimatorObject myIcon;
        private TextObjectTMP myValueText;
        /// <summary>
        /// Built once by GetHolder on first Release and reused for every released item.
        /// </summary>
        private static ni.game.based.BaseObject itemsHolder;
        private static System.Collections.Generic.Stack<IconAndValueItem> itemPool = new System.Collections.Generic.Stack<IconAndValueItem>();
        private static readonly ni.utils.str.Str strItemPath = ni.utils.str.Str.create("Data/Windows/GodBoxIconAndValueItem");
        public IconAndValueItem()
            : base() {
        }
        protected override void onCreated() {
            base.onCreated();
            this.myIcon = base.getChildByName<ni.game.based.MeshAnimatorObject>("bonusIcon");
            this.myValueText = base.getChildByName<TextObjectTMP>("bonusValue");
        }
        public static IconAndValueItem Create(ni.utils.str.Str iconName, int value) {
            IconAndValueItem item;
            if (itemPool.Count == 0) {
                item = GameContext.Windows.createAsControl<IconAndValueItem>("IconAndValueItem");
                item.loadFromFile(strItemPath);
            } else {
                item = itemPool.Pop();
            }
            item.myIcon.setMesh(iconName);
            item.myValueText.setTextAsIs(ni.utils.str.StringUtils.formatInt(value));
            return item;
        }
        private static ni.game.based.BaseObject GetHolder() {
            if (itemsHolder == null) {
                itemsHolder = ni.game.based.BaseObject.createObject<ni.game.based.BaseObject>(null, true);
                itemsHolder.name = "IconAndValueItemsHolder";
                GameContext.AddRootChild(itemsHolder);
            }
            return itemsHolder;
        }
        public void Release() {
            // Reparenting first detaches the item from whatever layout showed it, so pooled items
            // sit under the shared holder instead.
            IconAndValueItem.GetHolder().addChild(this, default(UnityEngine.Vector3), false);
            IconAndValueItem.itemPool.Push(this);
            this.transform.localScale = UnityEngine.Vector3.one;
            this.setActive(false);
        }
        public float GetWidth() {
            float size = this.myIcon.getBoundsSize().x;
            // Icon width, plus text width, plus the gap from the icon's right edge (its center
            // plus half its width) to the text's local x; e.g. icon width 1 at x 0 and text at x
            // 0.8 with width 2 give 1 + 2 + 0.3 = 3.3.
            return size + this.myValueText.getTextWidth() + (this.myValueText.transform.localPosition.x - (this.myIcon.transform.localPosition.x + size / 2));
        }
    }
}
