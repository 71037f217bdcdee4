/*
 * Loads its controls from a window file and gives each control a handler that writes straight into
 * the RendererHolder of the bound entity's object. Bind reads the holder into the controls,
 * scaling as it goes. HSBA values are shown as stored. The RGB parts, stored as 0..1, are shown as
 * 0..255, and the tint strength, also 0..1, is shown as a percent. The handlers reverse that
 * scaling when they write back. Each handler does nothing while rendererHolder is null.
 */
using App.Cheats;
using App.Editor.Events;
using App.LevelEditor;
using ni.animation;
using ni.game.based.ui;
using ni.ui;
using ni.utils.str;
using UnityEngine;
using GameContext = App.Jobs.GameContext;

namespace App.DebugTools
{
	/// <summary>
	/// Colour and blending of the selected object's renderer: hue, saturation, brightness and
	/// alpha as stored (HSBA), the tint in 0..255 with its strength in percent (RGBT), and the
	/// blending switch with its source and destination modes. Every change is applied at once.
	/// </summary>
	public class RenderSettingsPanel : ComponentPanelBase
	{
		private static readonly Str windowPath = Str.create("Data/Windows/EditorRenderSettingsPanel");

		private NISpinControl hueSpin;
		private NISpinControl saturationSpin;
		private NISpinControl brightnessSpin;
		private NISpinControl alphaSpin;
		private NISpinControl redSpin;
		private NISpinControl greenSpin;
		private NISpinControl blueSpin;
		private NISpinControl tintSpin;
		private NICheckbox blendingCheckbox;
		private NISpinControl srcModeSpin;
		private NISpinControl dstModeSpin;
		/// <summary>
		/// Null before the first Bind, after reset, and after a Bind on an object without a
		/// renderer.
		/// </summary>
		private RendererHolder rendererHolder;

		protected override void onCreated()
		{
			ComponentName = "RenderSettings";
			Window = GameContext.Windows.createAsControl<UIWindowBaseObject>(ComponentName);
			Window.loadFromFile(windowPath);
			addChild(Window, default(Vector3), false);
			base.onCreated();
			// The controls are looked up only after the window file is loaded and added, since
			// they are children of that window.
			hueSpin = getChildByName<NISpinControl>("HueSpin");
			saturationSpin = getChildByName<NISpinControl>("SaturationSpin");
			brightnessSpin = getChildByName<NISpinControl>("BrightnessSpin");
			alphaSpin = getChildByName<NISpinControl>("AlphaSpin");
			redSpin = getChildByName<NISpinControl>("RedSpin");
			greenSpin = getChildByName<NISpinControl>("GreenSpin");
			blueSpin = getChildByName<NISpinControl>("BlueSpin");
			tintSpin = getChildByName<NISpinControl>("TintSpin");
			blendingCheckbox = getChildByName<NICheckbox>("BlendingCheckbox");
			srcModeSpin = getChildByName<NISpinControl>("SrcModeSpin");
			dstModeSpin = getChildByName<NISpinControl>("DstModeSpin");
			// The four HSBA spins share one handler that reads all four spins, so changing any one
			// of them writes the whole vector; the RGBT spins work the same way.
			hueSpin.setOnValueChangeDelegate(OnHsbaChanged);
			saturationSpin.setOnValueChangeDelegate(OnHsbaChanged);
			brightnessSpin.setOnValueChangeDelegate(OnHsbaChanged);
			alphaSpin.setOnValueChangeDelegate(OnHsbaChanged);
			redSpin.setOnValueChangeDelegate(OnRgbtChanged);
			greenSpin.setOnValueChangeDelegate(OnRgbtChanged);
			blueSpin.setOnValueChangeDelegate(OnRgbtChanged);
			tintSpin.setOnValueChangeDelegate(OnRgbtChanged);
			blendingCheckbox.addListener(OnBlendingToggled);
			srcModeSpin.setOnValueChangeDelegate(OnSrcModeChanged);
			dstModeSpin.setOnValueChangeDelegate(OnDstModeChanged);
		}

		public override void reset()
		{
			base.reset();
			rendererHolder = null;
		}

		/// <summary>
		/// False when the object has no renderer; a folded panel keeps the renderer without
		/// refreshing its controls.
		/// </summary>
		public bool Bind(EntityBase entity)
		{
			TransformComponent transform = entity.GetComponent<TransformComponent>(TransformComponent.TypeIndex);
			// The renderer is reached through the TransformComponent's base object; a missing
			// transform or base object counts as no renderer.
			rendererHolder = transform != null && transform.getBaseObject() != null ? transform.getBaseObject().rendererHolder : null;
			if (rendererHolder == null)
			{
				return false;
			}
			if (UpdateFoldState())
			{
				return true;
			}
			Vector4 hsba = rendererHolder.getHSBA();
			hueSpin.setValue(hsba.x, false);
			saturationSpin.setValue(hsba.y, false);
			brightnessSpin.setValue(hsba.z, false);
			alphaSpin.setValue(hsba.w, false);
			Vector4 rgbt = rendererHolder.getRGBT();
			// A stored red of 0.5 shows as 127.5, and a tint of 0.25 shows as 25.
			redSpin.setValue(rgbt.x * 255f, false);
			greenSpin.setValue(rgbt.y * 255f, false);
			blueSpin.setValue(rgbt.z * 255f, false);
			tintSpin.setValue(rgbt.w * 100f, false);
			blendingCheckbox.setChecked(rendererHolder.IsBlending);
			srcModeSpin.setValue(rendererHolder.SrcMode, false);
			dstModeSpin.setValue(rendererHolder.DstMode, false);
			return true;
		}

		private void OnHsbaChanged(float value)
		{
			if (rendererHolder != null)
			{
				// HSBA values go back unscaled, exactly as the spins show them.
				rendererHolder.setHSBA(new Vector4(hueSpin.getValue(), saturationSpin.getValue(), brightnessSpin.getValue(), alphaSpin.getValue()));
			}
		}

		private void OnRgbtChanged(float value)
		{
			if (rendererHolder != null)
			{
				// Reverses the display scaling: red 255 gives 1.0, and tint 50 gives 0.5.
				rendererHolder.setRGBT(new Vector4(redSpin.getValue() / 255f, greenSpin.getValue() / 255f, blueSpin.getValue() / 255f, tintSpin.getValue() / 100f));
			}
		}

		private void OnBlendingToggled(NIButtonBase checkbox)
		{
			if (rendererHolder != null)
			{
				// The new state is read from the checkbox itself, not from the handler's argument.
				rendererHolder.IsBlending = blendingCheckbox.isChecked();
			}
		}

		private void OnSrcModeChanged(float value)
		{
			if (rendererHolder != null)
			{
				// The cast truncates toward zero, so a spin value of 2.7 sets mode 2.
				rendererHolder.SrcMode = (int)value;
			}
		}

		private void OnDstModeChanged(float value)
		{
			if (rendererHolder != null)
			{
				rendererHolder.DstMode = (int)value;
			}
		}
	}
}
