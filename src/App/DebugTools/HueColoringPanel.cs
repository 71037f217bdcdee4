/*
 * Edits a renderer's hue-range recolouring as a stack of rows, one row per range. When shown, it
 * reads the renderer's lists and converts them to editor units: hue centre, half-width and AA in
 * degrees, then target hue in degrees and saturation, brightness and alpha in percent. It builds
 * one row per entry. Two parallel editor lists and the row list share indices. A row reports edits
 * by index through updateHueChange. Every edit, add or removal converts the whole editor lists
 * back to renderer units and writes them to the renderer.
 */
using ni.ui;
using UnityEngine;
using System.Collections.Generic;
using ni.game.based.ui;
using ni.utils.debug;
using ni.game.based;
using ni.events;
using ni.utils.str;
using ni.utils.color;
using App.Cheats;
using App.Editor.Events;
using App.Jobs;
using App.LevelEditor;

namespace App.DebugTools
{
    public class HueColoringPanel : ComponentPanelBase
	{
        static readonly Str WINDOW_URI = Str.create("Data/Windows/EditorColoringPanel");
        /// <summary>
        /// Vertical step between rows. Rows stack downward from yMinimum, so the third row sits at
        /// -1.05 - 2 * 1.6 = -4.25.
        /// </summary>
        const float backgroundHeight = 1.6f;
        const float yMinimum = -1.05f;

        NIButtonMesh addButton;
        DisplayObject coloringContainer;
        /// <summary>
        /// Y position for the next row. Each added row advances it, and recalculateButtonsPosition
        /// rebuilds it after a removal.
        /// </summary>
        float yPosition = yMinimum;
        readonly List<HueRangeRow> components = new List<HueRangeRow>();
        private BaseObject container;
        private List<Vector4> hueRangesList;
        private List<Vector4> hueRangeColorsList;

        /// <summary>
        /// The window layout is loaded and attached before the child lookups below, which find the
        /// add button and the row container inside it.
        /// </summary>
        protected override void onCreated()
        {
            // Assemble the panel file.
            ComponentName = "ColoringPanel";
            Window = GameContext.Windows.createAsControl<UIWindowBaseObject>(ComponentName);
            Window.loadFromFile(WINDOW_URI);
            addChild(Window, default(Vector3), false);

            base.onCreated();
            addButton = getChildByName<NIButtonMesh>("AddColoringButton");
            coloringContainer = getChildByName<DisplayObject>("ColoringContainer");
            addButton.addListener(onAddButtonClicked);
        }

        /// <summary>
        /// Destroys all rows and empties both editor lists in place, keeping the list objects. Also
        /// drops the container link.
        /// </summary>
        public override void reset()
        {
            base.reset();
            yPosition = yMinimum;
            container = null;

            for (var i = 0; i < components.Count; i++)
            {
                components[i].destroy();
            }

            components.Clear();

            if (hueRangesList != null)
                hueRangesList.Clear();
            if (hueRangeColorsList != null)
                hueRangeColorsList.Clear();
        }

        public bool ShowForEntity(EntityBase entity) {
            reset();
            // Uses the object behind the entity's TransformComponent. An entity without one
            // returns false and leaves the panel empty.
            var spotInfo = entity.GetComponent<TransformComponent>(TransformComponent.TypeIndex);
            if (spotInfo != null)
                return ShowForObject(spotInfo.getBaseObject());

            return false;
        }

        public bool ShowForObject(ni.game.based.BaseObject inContainer)
        {
            reset();
            container = inContainer;
            // When UpdateFoldState returns true, the method returns true without building any
            // rows.
            if (UpdateFoldState())
                return true;
            
            if (container != null
                && container.rendererHolder != null)
            {
                // Both conversions read the renderer's range list, because turning a stored hue
                // shift into an absolute target hue needs each range's centre.
                hueRangesList = from2(container.rendererHolder.getHueRangesList());
                hueRangeColorsList = from2(container.rendererHolder.getHueRangesList(), container.rendererHolder.getHueRangeColorsList());

                if (hueRangesList != null)
                {
                    for (var i = 0; i < hueRangesList.Count; i++)
                    {
                        var coloringComponent = HueRangeRow.Create(hueRangesList[i], hueRangeColorsList[i], i, this);
                        components.Add(coloringComponent);
                        coloringContainer.addChild(coloringComponent, new Vector3(0f, yPosition, 0f), false);
                        yPosition -= backgroundHeight;
                    }
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Converts editor units back to renderer units. Centre ± (half-width + AA) gives start and
        /// end in 0..1, wrapped past 0 or 1. For the add button's default (0, 10, 5), that is
        /// 15/360 ≈ 0.042 either side of 0: start 0.958, end 0.042, AA 5/360. A null or empty list
        /// sets both outputs to null.
        /// </summary>
        private static void from(List<Vector4> hueRangesList, List<Vector4> hueRangeColorsList, out List<Vector4> ranges, out List<Vector4> colors)
        {
            if (hueRangesList == null || hueRangesList.Count == 0)
            {
                ranges = null;
                colors = null;
                return;
            }

            ranges = new List<Vector4>();
            colors = new List<Vector4>();

            for (var i = 0; i < hueRangesList.Count; i++)
            {
                var hueCenter = hueRangesList[i].x / 360f;
                var hueHalfWidth = (hueRangesList[i].y + hueRangesList[i].z) / 360f;

                // The renderer stores hue as a shift from the range centre, and shifts over 180
                // become negative. Target 300 on centre 0 gives -60.
                var colorHueChange = hueRangeColorsList[i].x - hueRangesList[i].x;
                var colorSaturationChange = from(hueRangeColorsList[i].y);
                var colorBrightnessChange = from(hueRangeColorsList[i].z);
                var colorAlphaChange = hueRangeColorsList[i].w / 100f;

                if (colorHueChange > 180)
                    colorHueChange -= 360;

                var rangeStart = hueCenter - hueHalfWidth;
                var rangeEnd = hueCenter + hueHalfWidth;

                if (rangeStart < 0f)
                    rangeStart += 1f;
                if (rangeEnd > 1f)
                    rangeEnd -= 1f;

                ranges.Add(new Vector4(rangeStart, rangeEnd, hueRangesList[i].z / 360f));
                colors.Add(new Vector4(colorHueChange, colorSaturationChange, colorBrightnessChange, colorAlphaChange));
            }
        }

        /// <summary>
        /// Converts a percent to a multiplier: -100..0 maps to 0..1 and 0..100 maps to 1..5. So -50
        /// gives 0.5 and 50 gives 3. from2(float) is the inverse.
        /// </summary>
        private static float from(float value)
        {
            if (value < 0)
                return (1 + value / 100f);
            
            return (1 + value / 100f * 4);
        }

        private static float from2(float value)
        {
            if (value < 1)
                return (value - 1) * 100f;
            
            return (value - 1) / 4f * 100f;
        }

        /// <summary>
        /// Converts renderer ranges (start, end, AA in 0..1) to editor degrees. An end below start
        /// means the range crosses 0. Example: start 0.9, end 0.1 becomes end 1.1; the centre is
        /// 360, folded to 0; the half-width is (0.1 - AA) * 360.
        /// </summary>
        private static List<Vector4> from2(List<Vector4> hueRangesList)
        {
            if (hueRangesList == null)
                return null;

            var ranges = new List<Vector4>();

            for (var i = 0; i < hueRangesList.Count; i++)
            {
                var fromTwo = hueRangesList[i].x;
                var toTwo = hueRangesList[i].y;
                if (toTwo < fromTwo)
                    toTwo += 1;
                var hueCenter = (fromTwo + toTwo) / 2 * 360;
                var hueHalfWidth = ((toTwo - fromTwo) / 2 - hueRangesList[i].z) * 360;
                if (hueCenter >= 360)
                    hueCenter -= 360;
                
                ranges.Add(new Vector4(hueCenter ,hueHalfWidth, hueRangesList[i].z * 360));
            }

            return ranges;
        }

        /// <summary>
        /// Adds each stored shift to its range's centre and folds the result into 0..360. The range
        /// list is indexed by the colour index, so it must be at least as long as the colour list.
        /// </summary>
        private static List<Vector4> from2(List<Vector4> hueRangesList, List<Vector4> hueColorChanges)
        {
            if (hueColorChanges == null)
                return null;

            var colors = new List<Vector4>();

            for (var i = 0; i < hueColorChanges.Count; i++)
            {
                var from = hueRangesList[i].x;
                var to = hueRangesList[i].y;
                if (to < from)
                    to += 1;
                var hueCenter = (from + to) / 2 * 360;

                var x = hueCenter + hueColorChanges[i].x;
                if (x < 0)
                    x += 360;
                else if (x >= 360)
                    x -= 360;

                var colorSaturationChange = from2(hueColorChanges[i].y);
                var colorBrightnessChange = from2(hueColorChanges[i].z);
                var colorAlphaChange = hueColorChanges[i].w * 100f;

                colors.Add(new Vector4(x, colorSaturationChange, colorBrightnessChange, colorAlphaChange));
            }

            return colors;
        }

        /// <summary>
        /// A row calls this with its current index. The entry at that index is replaced, then every
        /// range is resent.
        /// </summary>
        public void updateHueChange(Vector4 range, Vector4 rangeColors, int index)
        {
            hueRangesList[index] = range;
            hueRangeColorsList[index] = rangeColors;
            updateShader();
        }

        public void updateShader()
        {
            List<Vector4> ranges;
            List<Vector4> colors;
            from(hueRangesList, hueRangeColorsList, out ranges, out colors);
            container.rendererHolder.setHueRangeList(ranges, colors);
        }

        /// <summary>
        /// Removes the entry at the same index from all three parallel lists. The remaining rows
        /// are then renumbered and re-stacked so each index matches its position, and only then is
        /// the renderer updated.
        /// </summary>
        public void RemoveRow(int index)
        {
            hueRangesList.RemoveAt(index);
            hueRangeColorsList.RemoveAt(index);
            components[index].destroy();
            components.RemoveAt(index);
            recalculateButtonsPosition();
            updateShader();
        }

        private void recalculateButtonsPosition()
        {
            yPosition = yMinimum;
            for (var i = 0; i < components.Count; i++)
            {
                components[i].transform.localPosition = new Vector3(0f, yPosition, 0f);
                components[i].SetRowIndex(i);
                yPosition -= backgroundHeight;
            }
        }

        /// <summary>
        /// Creates the lists here when the renderer had none. The new row gets a default range
        /// around hue 0 and target hue 300, with saturation and brightness unchanged and full
        /// alpha. It is sent to the renderer immediately.
        /// </summary>
        private void onAddButtonClicked(NIButtonBaseMesh button)
        {
            var hueStart = new Vector4(0, 10, 5, 0);
            var hueColorChange = new Vector4(300, 0, 0, 100);

            if (hueRangesList == null)
                hueRangesList = new List<Vector4>();
            if (hueRangeColorsList == null)
                hueRangeColorsList = new List<Vector4>();

            hueRangesList.Add(hueStart);
            hueRangeColorsList.Add(hueColorChange);

            var coloringComponent = HueRangeRow.Create(hueStart, hueColorChange, hueRangesList.Count - 1, this);
            components.Add(coloringComponent);
            coloringContainer.addChild(coloringComponent, new Vector3(0f, yPosition, 0f), false);
            yPosition -= backgroundHeight;
            updateShader();
        }
    }
}
