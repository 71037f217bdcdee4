/*
 * Shows and edits one hue range as a UI row. Seven spin controls mirror hueRange (centre hue,
 * half-width, AA) and hueRangeColors (target hue, saturation, brightness, alpha). Each change
 * updates one component and passes both vectors, with the row's index, to the owning panel. The
 * colour picker buttons open a picker seeded from the row and write the picked colour back. The
 * pipette buttons make level entities pickable and start a ticker job that previews the hue under
 * the mouse. A left click then stores the final hue and ends the pipette.
 */
using UnityEngine;
using ni.ui;
using ni.game.based.ui;
using ni.utils.color;
using ni.utils.debug;
using ni.game.based;
using ni.events;
using ni.utils.str;
using Alignments;
using App.Cheats;
using App.Jobs;

namespace App.DebugTools
{
	public class HueRangeRow : UIWindowBaseObject
	{
        static readonly Str WINDOW_URI = Str.create("Data/windows/EditorColoringComponent");
        NISpinControl fromHueSpinControl;
		NISpinControl toHueSpinControl;
		NISpinControl rangeSpinControl;
		NISpinControl aaSpinControl;
		NISpinControl saturationChangeSpinControl;
		NISpinControl brightnessChangeSpinControl;
		NISpinControl alphaChangeSpinControl;
		NIButton fromColorPickerButton;
		NIButton toColorPickerButton;
		NIButton fromPipetteButton;
		NIButton toPipetteButton;
		NIButtonMesh deleteButton;

        /// <summary>
        /// This row's position in the owner's lists. It is used for every update and for deletion,
        /// and the owner rewrites it after removals.
        /// </summary>
        private int coloringComponentId;
		public Vector4 hueRange;
		public Vector4 hueRangeColors;
		public HueColoringPanel owner;

		private Job pipetteProcessJob;
		private IListenerHolder pipetteProcessListenerHolder;

		public HueRangeRow() : base()
		{
			
		}

		public int GetRowIndex()
		{
			return coloringComponentId;
		}

		public void SetRowIndex(int value)
		{
			coloringComponentId = value;
		}

		/// <summary>
		/// The layout is loaded before Initialize runs, because Initialize writes to the spin
		/// controls that onCreated looks up.
		/// </summary>
		public static HueRangeRow Create(Vector4 range, Vector4 rangeColors, int index, HueColoringPanel coloringPanelController)
		{
			var component = GameContext.Windows.createAsControl<HueRangeRow>("ColoringComponent");
			component.loadFromFile(WINDOW_URI);
			component.Initialize(range, rangeColors, index, coloringPanelController);
			return component;
		}

		/// <summary>
		/// The owner and index are stored before the controls are set, so any handler triggered by
		/// setValue already has them.
		/// </summary>
		private void Initialize(Vector4 range, Vector4 rangeColors, int index, HueColoringPanel controller)
		{
			this.hueRange = range;
			this.hueRangeColors = rangeColors;
			this.coloringComponentId = index;
			this.owner = controller;
			fromHueSpinControl.setValue(range.x, false);
			rangeSpinControl.setValue(range.y, false);
			aaSpinControl.setValue(range.z, false);
			toHueSpinControl.setValue(rangeColors.x, false);
			saturationChangeSpinControl.setValue(rangeColors.y, false);
			brightnessChangeSpinControl.setValue(rangeColors.z, false);
			alphaChangeSpinControl.setValue(rangeColors.w, false);
		}

		protected override void onCreated()
		{
			base.onCreated();
			fromHueSpinControl = getChildByName<NISpinControl>("FromHueSpinControl");
			toHueSpinControl = getChildByName<NISpinControl>("ToHueSpinControl");
			rangeSpinControl = getChildByName<NISpinControl>("RangeSpinControl");
			aaSpinControl = getChildByName<NISpinControl>("AASpinControl");
			saturationChangeSpinControl = getChildByName<NISpinControl>("SaturationMultiplierSpinControl");
			brightnessChangeSpinControl = getChildByName<NISpinControl>("BrightnessMultiplierSpinControl");
			alphaChangeSpinControl = getChildByName<NISpinControl>("AlphaMultiplierSpinControl");
			fromColorPickerButton = getChildByName<NIButton>("FromColorPickerButton");
			toColorPickerButton = getChildByName<NIButton>("ToColorPickerButton");
			fromPipetteButton = getChildByName<NIButton>("FromPipetteButton");
			toPipetteButton = getChildByName<NIButton>("ToPipetteButton");
			deleteButton = getChildByName<NIButtonMesh>("DeleteButton");

			fromHueSpinControl.setOnValueChangeDelegate(onFromHueSpinControlChanged);
			rangeSpinControl.setOnValueChangeDelegate(onRangeSpinControlChanged);
			aaSpinControl.setOnValueChangeDelegate(onAASpinControlChanged);
			toHueSpinControl.setOnValueChangeDelegate(onToHueSpinControlChanged);
			saturationChangeSpinControl.setOnValueChangeDelegate(onSaturationChangeHueSpinControlChanged);
			brightnessChangeSpinControl.setOnValueChangeDelegate(onBrightnessChangeHueSpinControlChanged);
			alphaChangeSpinControl.setOnValueChangeDelegate(onAlphaChangeHueSpinControlChanged);

			fromColorPickerButton.addListener(onFromColorPickerButtonClicked);
			toColorPickerButton.addListener(onToColorPickerButtonClicked);

			fromPipetteButton.addListener(onFromPipetteClicked);
			toPipetteButton.addListener(onToPipetteClicked);

			deleteButton.addListener(onDeleteClicked);
		}

		/// <summary>
		/// Marks every entity on every layer as pickable in the editor session. Does nothing
		/// without an EELevelObject.
		/// </summary>
		public void ApplyPipetteFilter()
		{
			var levelObject = ni.game.based.LevelObject.getLevelObject() as EELevelObject;
			if (levelObject == null)
				return;

			for (var layer = 0; layer < AppConfig2.GetLayersNumber(); layer++)
			{
				var entities = levelObject.getEntities(layer);
				for (var j = 0; j < entities.Count; j++)
				{
					CheatCommands.GetEditorSession().SetPickable(entities[j], true);
				}
			}
		}

		public void EndPipette()
		{
			CheatCommands.GetEditorSession().EndPipette();
		}

        /// <summary>
        /// Each handler updates one component of its vector and resends both vectors. The other
        /// components keep the row's stored values.
        /// </summary>
        private void onFromHueSpinControlChanged(float value)
        {
			hueRange.x = value;
			owner.updateHueChange(hueRange, hueRangeColors, coloringComponentId);
        }

		private void onRangeSpinControlChanged(float value)
        {
			hueRange.y = value;
			owner.updateHueChange(hueRange, hueRangeColors, coloringComponentId);
        }

		private void onAASpinControlChanged(float value)
        {
			hueRange.z = value;
			owner.updateHueChange(hueRange, hueRangeColors, coloringComponentId);
        }

		private void onToHueSpinControlChanged(float value)
        {
			hueRangeColors.x = value;
			owner.updateHueChange(hueRange, hueRangeColors, coloringComponentId);
        }

		private void onSaturationChangeHueSpinControlChanged(float value)
        {
			hueRangeColors.y = value;
			owner.updateHueChange(hueRange, hueRangeColors, coloringComponentId);
        }

		private void onBrightnessChangeHueSpinControlChanged(float value)
        {
			hueRangeColors.z = value;
			owner.updateHueChange(hueRange, hueRangeColors, coloringComponentId);
        }

		private void onAlphaChangeHueSpinControlChanged(float value)
        {
			hueRangeColors.w = value;
			owner.updateHueChange(hueRange, hueRangeColors, coloringComponentId);
        }

		private void onFromColorPickerButtonClicked(NIButtonBase button)
		{
			// The picker starts at the current centre hue with saturation 1 and value 0.5.
			ColorPickerWindow.create(ColorUtil.hsv2rgb(fromHueSpinControl.getValue() / 360f, 1, 0.5f), OnFromColorPickerValueChanged);
		}

		private void OnFromColorPickerValueChanged(Color value)
		{
			// Only the hue of the picked colour is used, converted to degrees.
			fromHueSpinControl.setValue(ColorUtil.rgb2hsv(value).x * 360, true);
		}

		/// <summary>
		/// Seeds the picker with the target hue and with the saturation and brightness percents
		/// mapped to 0..1 by from. For example, 0 percent becomes 0.5.
		/// </summary>
		private void onToColorPickerButtonClicked(NIButtonBase button)
		{
			var fromHue = toHueSpinControl.getValue() / 360f;
			var fromSaturation = from(saturationChangeSpinControl.getValue());
			var fromBrightness = from(brightnessChangeSpinControl.getValue());
			var basedColor = ColorUtil.hsv2rgb(fromHue, fromSaturation, fromBrightness);
			ColorPickerWindow.create(basedColor, OnToColorPickerValueChanged);
		}

		/// <summary>
		/// Sets all four colour values from the pick, updates the controls with false, then sends
		/// the change to the owner once.
		/// </summary>
		private void OnToColorPickerValueChanged(Color value)
		{
			var hsv = ColorUtil.rgb2hsv(value);
			hueRangeColors.x = hsv.x * 360;
			hueRangeColors.y = from2(hsv.y);
			hueRangeColors.z = from2(hsv.z);
			hueRangeColors.w = value.a * 100;

			toHueSpinControl.setValue(hueRangeColors.x, false);
			saturationChangeSpinControl.setValue(hueRangeColors.y, false);
			brightnessChangeSpinControl.setValue(hueRangeColors.z, false);
			alphaChangeSpinControl.setValue(hueRangeColors.w, false);

			owner.updateHueChange(hueRange, hueRangeColors, coloringComponentId);
		}

		private void onFromPipetteClicked(NIButtonBase button)
		{
			ApplyPipetteFilter();
			CheatCommands.GetEditorSession().SetPipetteActive(true);
			// Both pipette buttons share pipetteProcessJob and the listener holder. The ticker job
			// samples the hue on each run and only shows it on the spin control.
			pipetteProcessJob = GameContext.PrimaryTicker.Add(40, pipetteGrabProcess, "PipetteJob", true, 0);
			pipetteProcessListenerHolder = GameContext.Events.registerListener<MouseClickEvent>(onClickWhileGrabbing);
		}

		private void onToPipetteClicked(NIButtonBase button)
		{
			ApplyPipetteFilter();
			CheatCommands.GetEditorSession().SetPipetteActive(true);
			pipetteProcessJob = GameContext.PrimaryTicker.Add(40, pipetteGrabToProcess, "PipetteJob", true, 0);
			pipetteProcessListenerHolder = GameContext.Events.registerListener<MouseClickEvent>(onClickWhileGrabbingTo);
		}

		/// <summary>
		/// Raycasts through the mouse point and takes the hit with the smallest world z. It reads
		/// the pixel at that hit's texture coordinate from the renderer's main texture and returns
		/// its hue in degrees. Returns 0 when there is no hit, no renderer, no Texture2D, a fully
		/// transparent pixel or a failed read. Unity fills textureCoord only for mesh colliders.
		/// </summary>
		public static float SamplePipetteHue()
		{
			var ray = GameContext.MainCamera().ScreenPointToRay(WindowManager.getMousePoint());
			var hits = Physics.RaycastAll(ray, float.PositiveInfinity);
			RaycastHit closestHit = default(RaycastHit);

			if (hits.Length > 0)
			{
				closestHit = hits[0];
				var closestZ = float.PositiveInfinity;
				for (var i = 0; i < hits.Length; i++)
				{
					var currentHit = hits[i];
					if (closestZ > currentHit.point.z)
					{
						closestHit = currentHit;
						closestZ = currentHit.point.z;
					}
				}
			}

			if (closestHit.transform == null)
			{
				return 0f;
			}

			var mouseOverRenderer = closestHit.transform.GetComponent<Renderer>();
			if (mouseOverRenderer != null)
			{
				var texture2D = mouseOverRenderer.material.mainTexture as Texture2D;
				if (texture2D != null)
				{
					var uv = closestHit.textureCoord;
					// Scales UV 0..1 to pixels. UV (0.5, 0.25) on a 256 by 128 texture reads pixel
					// (128, 32).
					uv.x *= texture2D.width;
					uv.y *= texture2D.height;

					// GetPixel throws UnityException when the texture is not readable; that case
					// falls through to return 0.
					try
					{
						var color = texture2D.GetPixel((int)uv.x, (int)uv.y);
						if (color.a > 0)
						{
							var hsv = ColorUtil.rgb2hsv(color);
							return hsv.x * 360;
						}
					}
					catch (UnityEngine.UnityException)
					{
						// silent mode
					}
				}
			}
			return 0;
		}

		private void onDeleteClicked(NIButtonBaseMesh button)
		{
			owner.RemoveRow(coloringComponentId);
		}

		private void pipetteGrabProcess()
		{
			fromHueSpinControl.setValue(SamplePipetteHue(), false);
		}

		private void pipetteGrabToProcess()
		{
			toHueSpinControl.setValue(SamplePipetteHue(), false);
		}

		/// <summary>
		/// Only a left click ends sampling: the job is cancelled, the final hue is set with true,
		/// the pipette ends and this listener is removed. Other clicks leave the preview running.
		/// </summary>
		private void onClickWhileGrabbing(MouseClickEvent p)
		{
			if (p.isLeftButtonClick)
			{
				GameContext.PrimaryTicker.Cancel(pipetteProcessJob);
				fromHueSpinControl.setValue(SamplePipetteHue(), true);
				EndPipette();
				pipetteProcessListenerHolder.unlisten();
			}
		}

		private void onClickWhileGrabbingTo(MouseClickEvent p)
		{
			if (p.isLeftButtonClick)
			{
				GameContext.PrimaryTicker.Cancel(pipetteProcessJob);
				toHueSpinControl.setValue(SamplePipetteHue(), true);
				EndPipette();
				pipetteProcessListenerHolder.unlisten();
			}
		}

		/// <summary>
		/// Maps a percent in -100..100 to 0..1 centred on 0.5 for the picker, so 50 gives 0.75.
		/// from2 is the inverse: both of its branches compute (value - 0.5) * 200, so 0.25 gives
		/// -50.
		/// </summary>
		private static float from(float value)
        {
            return value / 200 + 0.5f;
        }

        private static float from2(float value)
        {
            if (value < 0.5f)
				return ((0.5f - value) * -200);
            return (value - 0.5f) * 200;
        }
	}
}
