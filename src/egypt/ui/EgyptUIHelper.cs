/*
 * Static layout helpers for the Egypt UI: each positions an element against the current camera
 * edges read from CameraUtils, changing only x where possible and keeping the other coordinates.
 * It also resolves icon names: a level's briefing icon, and a small-icon substitute for some large
 * action icons looked up in a fixed table. The map window calls these on creation and again after
 * a screen-size change, so the results follow the resolution.
 */
using System.Collections.Generic;
using Effects;
using ni.camera;
using ni.game.based;
using ni.game.based.text;
using ni.game.based.ui;
using ni.ui;
using ni.utils.math;
using ni.utils.str;
using UnityEngine;

namespace egypt.ui
{
    /// <summary>
    /// Хэлпер для установки позиций UI-элементов
    /// </summary>
    public static class EgyptUIHelper
    {
        /// <summary>
        /// Maps ten large action icon names to small source icon names; names not in the table are
        /// used unchanged by getCustomSmallIconName.
        /// </summary>
        private static readonly Dictionary<Str, Str> customIconsDictionary =  new Dictionary<Str, Str>
		{
			{ Str.create("actionlargeico13"), Str.create("sourcesico2")  },
			{ Str.create("actionlargeico14"), Str.create("sourcesico7")  },
			{ Str.create("actionlargeico15"), Str.create("sourcesico0")  },
			{ Str.create("actionlargeico16"), Str.create("sourcesico19") },
			{ Str.create("actionlargeico17"), Str.create("sourcesico25") },
			{ Str.create("actionlargeico18"), Str.create("sourcesico12") },
			{ Str.create("actionlargeico19"), Str.create("sourcesico14") },
			{ Str.create("actionlargeico20"), Str.create("sourcesico15") },
			{ Str.create("actionlargeico21"), Str.create("sourcesico16") },
			{ Str.create("actionlargeico22"), Str.create("sourcesico17") },
		};

        /// <summary>
        /// Prefers the level's own window icon; when that is null or empty, the name is built from
        /// the level number, so level 7 gives "levelbriefingico7".
        /// </summary>
        public static Str getlevelIcon(EgyptLevel egyptLevel)
        {
            string levelWindowIcon = egyptLevel.getLevelWindowIcon();
            if (!string.IsNullOrEmpty(levelWindowIcon))
            {
                return Str.create(levelWindowIcon);
            }

            return Str.create(("levelbriefingico" + egyptLevel.getLevelNum()));
        }
        
        public static void setLogoPosition(MeshAnimatorObject logo)
        {
            if (logo != null)
            {
                Vector3 pos = logo.transform.localPosition;
                // Puts the logo's left edge on the camera's left edge by adding half the logo
                // width, rounded to 2 decimals.
                logo.transform.localPosition = new Vector3(NIMathUtils.roundXdigits(CameraUtils.getMinX() + logo.getBoundsSize().x / 2f, 2), pos.y,
                    pos.z);
            }
        }
        
        public static void setSmallLogoPosition(MeshAnimatorObject logo)
        {
            if (logo != null)
            {
                Vector3 pos = logo.transform.localPosition;
                // Fixed offset of 2.38 from the left camera edge instead of the logo's own width.
                logo.transform.localPosition = new Vector3(NIMathUtils.roundXdigits(CameraUtils.getMinX() + 2.38f, 2), 
                    pos.y, pos.z);
            }
        }
        
        public static void setLevelCraftPanelPosition(LevelCraftPanel levelCraftPanel)
        {
            if (levelCraftPanel != null)
            {
                Vector3 pos = levelCraftPanel.gameObject.transform.localPosition;
                // The panel's origin is placed on the right camera edge at y 0, keeping only its
                // z.
                levelCraftPanel.gameObject.transform.localPosition = new Vector3(CameraUtils.getMaxX(), 0f, pos.z);
            }
        }
        
        public static void setBottomPanelPositionAndSize(Multiline backgroundMultiline, TextObjectTMP infoText, float minPartWidth = -1)
        {
            if (backgroundMultiline != null)
            {
                if (minPartWidth < 0)
                {
                    // Default minimum width for the middle part. Example: a 16:9 half-width of
                    // 8.89 gives (8.89 - 6.32) * 2 = 5.14.
                    minPartWidth = (CameraUtils.getMaxX16x9() - 2.2f - 4.12f) * 2f;
                }
                // The stretchable part grows with the text, minus 5.6 taken up by the other parts,
                // but never shrinks below the minimum.
                var textWidth = System.Math.Max(infoText.getTextWidth() - 5.6f, minPartWidth);
                backgroundMultiline.setPartWidth(2, textWidth);
                backgroundMultiline.applyModifications();
                // Shifts the bar left by half its width so that it is centred horizontally.
                backgroundMultiline.transform.position = PositionUtils.WithX(backgroundMultiline.transform.position, -backgroundMultiline.getWindowWidth()/2);
            }

            if (infoText != null)
            {
                // Text x is set to half the bar's width, relative to the text's parent.
                infoText.transform.localPosition = PositionUtils.WithX(infoText.transform.localPosition, backgroundMultiline.getWindowWidth()/2);
            }
        }
        
        public static void setLeftBottomButtonPosition(NIButtonMesh button)
        {
            if (button != null)
            {
                Vector3 pos = button.transform.localPosition;
                // Inset 1.6 from the left edge, mirrored by setRightBottomButtonPosition on the
                // right; both round x to 2 decimals and keep y and z.
                button.transform.localPosition = new Vector3(NIMathUtils.roundXdigits(CameraUtils.getMinX() + 1.6f, 2),
                    pos.y, pos.z);
            }
        }

        public static void setRightBottomButtonPosition(NIButtonMesh button)
        {
            if (button != null)
            {
                Vector3 pos = button.transform.localPosition;
                button.transform.localPosition = new Vector3(NIMathUtils.roundXdigits(CameraUtils.getMaxX() - 1.6f, 2), pos.y, pos.z);
            }
        }

        public static Str getCustomSmallIconName(Str iconName)
        {
            if (customIconsDictionary.ContainsKey(iconName))
            {
                return customIconsDictionary[iconName];
            }
            return iconName;
        }
    }
}
