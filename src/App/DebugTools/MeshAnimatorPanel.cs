/*
 * Builds an editor panel that shows and edits one MeshAnimator: its animation sequence, camera
 * index, frame rate, two color adjustments (HSBA and RGB with alpha), several flags and texture
 * tiling. onCreated loads the layout, looks up each control by name and attaches its handler.
 * LoadAnimator (or LoadFromEntity, which finds the animator on an entity) then binds the
 * meshAnimator field and copies the animator's current state into the controls. After that, the
 * handlers write each control change straight back to the bound animator. reset unbinds it, and
 * SetFolded locks or unlocks all controls together.
 */
using App.Cheats;
using App.Editor.Events;
using App.Jobs;
using App.LevelEditor;
using CommandQueues;
using ni.animation.mesh;
using ni.game.based.ui;
using ni.ui;
using ni.utils.str;
using UnityEngine;

namespace App.DebugTools
{
    public class MeshAnimatorPanel : ComponentPanelBase
    {
        /// <summary>
        /// Layout loaded in onCreated; every control name looked up there must exist in this
        /// layout.
        /// </summary>
        private static readonly Str PanelLayoutPath = Str.create("Data/Windows/MAEditorComponents/MeshAnimatorComponentPanelMAEditor");

        private NIDropDownList sequenceList;

        private NISpinControl orientationSpin;

        private NISpinControl fpsSpin;

        private NISpinControl hueSpin;

        private NISpinControl saturationSpin;

        private NISpinControl lightnessSpin;

        private NISpinControl alphaSpin;

        private NISpinControl redSpin;

        private NISpinControl greenSpin;

        private NISpinControl blueSpin;

        private NISpinControl rgbAlphaSpin;

        private NIButton colorPickerButton;

        private NICheckbox useAlphaWithColliderCheckbox;

        private NICheckbox enableAtRuntimeCheckbox;

        private NICheckbox stopAnimationCheckbox;

        private NICheckbox visibleCheckbox;

        private NICheckbox enableTilingCheckbox;

        private NISpinControl tilingScaleXSpin;

        private NISpinControl tilingScaleYSpin;

        /// <summary>
        /// The animator being edited. It is null before LoadAnimator and after reset, and every
        /// handler that touches it checks for null first.
        /// </summary>
        protected MeshAnimator meshAnimator;

        public MeshAnimatorPanel()
        {
        }

        protected override void onCreated()
        {
            // ComponentName is set before the window is created because it is passed as the
            // window's name.
            ComponentName = "MeshAnimatorComponent";
            Window = GameContext.Windows.createAsControl<UIWindowBaseObject>(ComponentName);
            // The layout is loaded and the window added as a child before the getChildByName
            // lookups below, so that those lookups can find the controls it contains.
            Window.loadFromFile(PanelLayoutPath);
            addChild(Window, default(Vector3), false);
            base.onCreated();
            sequenceList = getChildByName<NIDropDownList>("MeshAnimatorSequenceList");
            orientationSpin = getChildByName<NISpinControl>("OrientationSpinControl");
            fpsSpin = getChildByName<NISpinControl>("FpsSpinControl");
            hueSpin = getChildByName<NISpinControl>("HueSpinControl");
            saturationSpin = getChildByName<NISpinControl>("SaturationSpinControl");
            lightnessSpin = getChildByName<NISpinControl>("LightnessSpinControl");
            alphaSpin = getChildByName<NISpinControl>("AlphaSpinControl");
            redSpin = getChildByName<NISpinControl>("RedSpinControl");
            greenSpin = getChildByName<NISpinControl>("GreenSpinControl");
            blueSpin = getChildByName<NISpinControl>("BlueSpinControl");
            rgbAlphaSpin = getChildByName<NISpinControl>("RGBAlphaSpinControl");
            colorPickerButton = getChildByName<NIButton>("ColorPickerButton");
            useAlphaWithColliderCheckbox = getChildByName<NICheckbox>("UseAlphaWithColliderCheckbox");
            enableAtRuntimeCheckbox = getChildByName<NICheckbox>("EnableAtRuntimeCheckbox");
            stopAnimationCheckbox = getChildByName<NICheckbox>("StopAnimationCheckbox");
            visibleCheckbox = getChildByName<NICheckbox>("VisibleCheckbox");
            enableTilingCheckbox = getChildByName<NICheckbox>("EnableTilingCheckbox");
            tilingScaleXSpin = getChildByName<NISpinControl>("TilingScaleXSpinControl");
            tilingScaleYSpin = getChildByName<NISpinControl>("TilingScaleYSpinControl");
            sequenceList.setOnSelectItemDelegate(OnSequenceSelected);
            orientationSpin.setOnValueChangeDelegate(OnOrientationChanged);
            fpsSpin.setOnValueChangeDelegate(OnFpsChanged);
            hueSpin.setOnValueChangeDelegate(OnHueChanged);
            saturationSpin.setOnValueChangeDelegate(OnSaturationChanged);
            lightnessSpin.setOnValueChangeDelegate(OnLightnessChanged);
            alphaSpin.setOnValueChangeDelegate(OnAlphaChanged);
            redSpin.setOnValueChangeDelegate(OnRedChanged);
            greenSpin.setOnValueChangeDelegate(OnGreenChanged);
            blueSpin.setOnValueChangeDelegate(OnBlueChanged);
            rgbAlphaSpin.setOnValueChangeDelegate(OnRgbAlphaChanged);
            // Existing listeners on the picker button are cleared first, so OnColorPickerPressed
            // is its only listener after this; the checkboxes only have listeners added.
            colorPickerButton.removeAllListeners();
            colorPickerButton.addListener(OnColorPickerPressed);
            useAlphaWithColliderCheckbox.addListener(OnUseAlphaWithColliderToggled);
            enableAtRuntimeCheckbox.addListener(OnEnableAtRuntimeToggled);
            stopAnimationCheckbox.addListener(OnStopAnimationToggled);
            visibleCheckbox.addListener(OnVisibleToggled);
            enableTilingCheckbox.addListener(OnEnableTilingToggled);
            tilingScaleXSpin.setOnValueChangeDelegate(OnTilingScaleXChanged);
            tilingScaleYSpin.setOnValueChangeDelegate(OnTilingScaleYChanged);
        }

        /// <summary>
        /// Applies the chosen list index as the sequence. It then copies the animator's camera
        /// index back into the orientation spin and fires SequenceChangedEvent.
        /// </summary>
        private void OnSequenceSelected()
        {
            if (meshAnimator != null)
            {
                meshAnimator.setSequence(sequenceList.getSelectedItemIndex(), true);
                UpdateOrientation(meshAnimator);
                GameContext.Events.fireEvent(new SequenceChangedEvent());
            }
        }

        private void OnOrientationChanged(float value)
        {
            if (meshAnimator != null)
            {
                // The spin value is truncated to an int, so 2.7 becomes camera index 2.
                meshAnimator.setCameraIndex((int)value);
            }
        }

        private void OnFpsChanged(float value)
        {
            if (meshAnimator != null)
            {
                MeshAnimator animator = meshAnimator;
                if (animator != null)
                {
                    // FPS is also truncated, e.g. 29.9 becomes 29, and it applies only to the
                    // current sequence.
                    animator.setCurrentSequenceFPS((int)value);
                }
            }
        }

        /// <summary>
        /// setHSBA takes all four components at once, so the full vector is rebuilt. The new hue
        /// comes from the argument, and saturation, lightness and alpha are read from their spins,
        /// each passed through HsbaConverter. The three handlers that follow differ only in which
        /// component comes from the argument.
        /// </summary>
        private void OnHueChanged(float value)
        {
            if (meshAnimator != null)
            {
                float num = HsbaConverter.convertHue((int)value);
                float num2 = HsbaConverter.convertSaturation((int)saturationSpin.getValue());
                float num3 = HsbaConverter.convertLightness((int)lightnessSpin.getValue());
                float num4 = HsbaConverter.convertAlpha((int)alphaSpin.getValue());
                meshAnimator.rendererHolder.setHSBA(new Vector4(num, num2, num3, num4));
                GameContext.Events.fireEvent(new ColorChangedEvent());
            }
        }

        /// <summary>
        /// As OnHueChanged, with saturation taken from the argument.
        /// </summary>
        private void OnSaturationChanged(float value)
        {
            if (meshAnimator != null)
            {
                float num = HsbaConverter.convertHue((int)hueSpin.getValue());
                float num2 = HsbaConverter.convertSaturation((int)value);
                float num3 = HsbaConverter.convertLightness((int)lightnessSpin.getValue());
                float num4 = HsbaConverter.convertAlpha((int)alphaSpin.getValue());
                meshAnimator.rendererHolder.setHSBA(new Vector4(num, num2, num3, num4));
                GameContext.Events.fireEvent(new ColorChangedEvent());
            }
        }

        /// <summary>
        /// As OnHueChanged, with lightness taken from the argument.
        /// </summary>
        private void OnLightnessChanged(float value)
        {
            if (meshAnimator != null)
            {
                float num = HsbaConverter.convertHue((int)hueSpin.getValue());
                float num2 = HsbaConverter.convertSaturation((int)saturationSpin.getValue());
                float num3 = HsbaConverter.convertLightness((int)value);
                float num4 = HsbaConverter.convertAlpha((int)alphaSpin.getValue());
                meshAnimator.rendererHolder.setHSBA(new Vector4(num, num2, num3, num4));
                GameContext.Events.fireEvent(new ColorChangedEvent());
            }
        }

        /// <summary>
        /// As OnHueChanged, with alpha taken from the argument.
        /// </summary>
        private void OnAlphaChanged(float value)
        {
            if (meshAnimator != null)
            {
                float num = HsbaConverter.convertHue((int)hueSpin.getValue());
                float num2 = HsbaConverter.convertSaturation((int)saturationSpin.getValue());
                float num3 = HsbaConverter.convertLightness((int)lightnessSpin.getValue());
                float num4 = HsbaConverter.convertAlpha((int)value);
                meshAnimator.rendererHolder.setHSBA(new Vector4(num, num2, num3, num4));
                GameContext.Events.fireEvent(new ColorChangedEvent());
            }
        }

        /// <summary>
        /// Rebuilds the RGBT vector from the spins. Red, green and blue run on a 0–255 scale and
        /// are divided by 255, while alpha runs on 0–100 and is divided by 100. For example, red
        /// 128 gives 0.502 and alpha 50 gives 0.5. Unlike the HSBA handlers, no ColorChangedEvent
        /// is fired.
        /// </summary>
        private void OnRedChanged(float value)
        {
            if (meshAnimator != null)
            {
                float x = value / 255f;
                float num = greenSpin.getValue() / 255f;
                float num2 = blueSpin.getValue() / 255f;
                float num3 = rgbAlphaSpin.getValue() / 100f;
                meshAnimator.rendererHolder.setRGBT(new Vector4(x, num, num2, num3));
            }
        }

        /// <summary>
        /// Same scaling as OnRedChanged, with green taken from the argument.
        /// </summary>
        private void OnGreenChanged(float value)
        {
            if (meshAnimator != null)
            {
                float num = redSpin.getValue() / 255f;
                float num2 = value / 255f;
                float num3 = blueSpin.getValue() / 255f;
                float num4 = rgbAlphaSpin.getValue() / 100f;
                meshAnimator.rendererHolder.setRGBT(new Vector4(num, num2, num3, num4));
            }
        }

        /// <summary>
        /// Same scaling as OnRedChanged, with blue taken from the argument.
        /// </summary>
        private void OnBlueChanged(float value)
        {
            if (meshAnimator != null)
            {
                float num = redSpin.getValue() / 255f;
                float num2 = greenSpin.getValue() / 255f;
                float z = value / 255f;
                float num3 = rgbAlphaSpin.getValue() / 100f;
                meshAnimator.rendererHolder.setRGBT(new Vector4(num, num2, z, num3));
            }
        }

        /// <summary>
        /// Same scaling, with alpha taken from the argument and divided by 100 rather than 255.
        /// </summary>
        private void OnRgbAlphaChanged(float value)
        {
            if (meshAnimator != null)
            {
                float x = redSpin.getValue() / 255f;
                float num = greenSpin.getValue() / 255f;
                float z = blueSpin.getValue() / 255f;
                float w = value / 100f;
                meshAnimator.rendererHolder.setRGBT(new Vector4(x, num, z, w));
            }
        }

        private void OnColorPickerPressed(NIButtonBase button)
        {
            // Opens the picker seeded with the current spin values, scaled the same way as in the
            // RGB handlers. This runs even with no animator bound, and the chosen color comes back
            // through OnColorPicked.
            ColorPickerWindow.create(new Color(redSpin.getValue() / 255f, greenSpin.getValue() / 255f, blueSpin.getValue() / 255f, rgbAlphaSpin.getValue() / 100f), new ColorPickedCallback(OnColorPicked));
        }

        private void OnUseAlphaWithColliderToggled(NIButtonBase button)
        {
            if (meshAnimator != null)
            {
                // Like the other checkbox handlers, this reads the checkbox's own state rather
                // than the button argument.
                meshAnimator.useAlphaWithCollider = useAlphaWithColliderCheckbox.isChecked();
            }
        }

        private void OnEnableAtRuntimeToggled(NIButtonBase button)
        {
            if (meshAnimator != null)
            {
                meshAnimator.enableAtRuntime = enableAtRuntimeCheckbox.isChecked();
            }
        }

        private void OnStopAnimationToggled(NIButtonBase button)
        {
            if (meshAnimator != null)
            {
                meshAnimator.stopAnimation = stopAnimationCheckbox.isChecked();
                // The StopHandlerComponent on the animator's entity is fetched so that toggling
                // the flag also stops or plays the animation right away.
                StopHandlerComponent stopHandler = meshAnimator.getEntity().GetComponent<StopHandlerComponent>(StopHandlerComponent.TypeId);
                // Checking the box stops at once with no callback, while clearing it calls Play
                // instead.
                if (stopAnimationCheckbox.isChecked())
                {
                    stopHandler.StopWithCallback(null);
                }
                else
                {
                    stopHandler.Play();
                }
            }
        }

        private void OnVisibleToggled(NIButtonBase button)
        {
            if (meshAnimator != null)
            {
                meshAnimator.Visible = visibleCheckbox.isChecked();
            }
        }

        /// <summary>
        /// All three tiling handlers call ApplyTiling, which reads the checkbox and both scale
        /// spins, so any one change reapplies the whole tiling state.
        /// </summary>
        private void OnEnableTilingToggled(NIButtonBase button)
        {
            ApplyTiling();
        }

        private void OnTilingScaleXChanged(float value)
        {
            ApplyTiling();
        }

        private void OnTilingScaleYChanged(float value)
        {
            ApplyTiling();
        }

        /// <summary>
        /// The picked color is already in the 0–1 range and goes to setRGBT unchanged. It is then
        /// scaled back into the spins, e.g. r 0.5 becomes 127.5 and a 0.4 becomes 40. The spins are
        /// updated even when no animator is bound.
        /// </summary>
        private void OnColorPicked(Color color)
        {
            if (meshAnimator != null)
            {
                meshAnimator.rendererHolder.setRGBT(new Vector4(color.r, color.g, color.b, color.a));
            }
            redSpin.setValue(color.r * 255f, false);
            greenSpin.setValue(color.g * 255f, false);
            blueSpin.setValue(color.b * 255f, false);
            rgbAlphaSpin.setValue(color.a * 100f, false);
        }

        /// <summary>
        /// The parameter is passed as readOnly. Spins and the list get it through setReadOnly,
        /// while the button and checkboxes get the inverse through setEnabled.
        /// </summary>
        public override void SetFolded(bool readOnly)
        {
            base.SetFolded(readOnly);
            sequenceList.setReadOnly(readOnly);
            orientationSpin.setReadOnly(readOnly);
            fpsSpin.setReadOnly(readOnly);
            hueSpin.setReadOnly(readOnly);
            saturationSpin.setReadOnly(readOnly);
            lightnessSpin.setReadOnly(readOnly);
            alphaSpin.setReadOnly(readOnly);
            redSpin.setReadOnly(readOnly);
            greenSpin.setReadOnly(readOnly);
            blueSpin.setReadOnly(readOnly);
            rgbAlphaSpin.setReadOnly(readOnly);
            colorPickerButton.setEnabled(!readOnly);
            useAlphaWithColliderCheckbox.setEnabled(!readOnly);
            enableAtRuntimeCheckbox.setEnabled(!readOnly);
            stopAnimationCheckbox.setEnabled(!readOnly);
            visibleCheckbox.setEnabled(!readOnly);
            enableTilingCheckbox.setEnabled(!readOnly);
            tilingScaleXSpin.setReadOnly(readOnly);
            tilingScaleYSpin.setReadOnly(readOnly);
        }

        public override void reset()
        {
            base.reset();
            // Clearing the field turns every animator-writing handler into a no-op until the next
            // load.
            meshAnimator = null;
        }

        public bool LoadFromEntity(EntityBase entity)
        {
            // Returns false when the entity has no MeshAnimationState. Otherwise the result comes
            // from LoadAnimator with the state's animator.
            MeshAnimationState state = entity.GetComponent<MeshAnimationState>(MeshAnimationState.TypeIndex);
            if (state != null)
            {
                return LoadAnimator(state.meshAnimator);
            }
            return false;
        }

        /// <summary>
        /// The field is assigned first, so the animator stays bound even when UpdateFoldState
        /// returns true and the controls are left unrefreshed. A null animator clears the binding
        /// and returns false.
        /// </summary>
        public virtual bool LoadAnimator(MeshAnimator animator)
        {
            meshAnimator = animator;
            if (UpdateFoldState())
            {
                return true;
            }
            if (animator != null)
            {
                MeshAnimator sequenceAnimator = animator;
                // The list is filled with the animator's sequences before the current index is
                // selected, so the index refers to the new items.
                sequenceList.initialize(animator.getSequences());
                if (sequenceAnimator != null)
                {
                    sequenceList.setSelectedItemIndex(sequenceAnimator.getCurrentSequenceIndex());
                }
                UpdateOrientation(animator);
                if (sequenceAnimator != null)
                {
                    fpsSpin.setValue(sequenceAnimator.getCurrentSequenceFPS(), false);
                }
                // The stored HSBA vector is passed through the HsbaConverter functions to get the
                // spin values the HSBA handlers read back.
                Vector4 hSBA = animator.rendererHolder.getHSBA();
                hueSpin.setValue(HsbaConverter.convertHue(hSBA.x), false);
                saturationSpin.setValue(HsbaConverter.convertSaturation(hSBA.y), false);
                lightnessSpin.setValue(HsbaConverter.convertLightness(hSBA.z), false);
                alphaSpin.setValue(HsbaConverter.convertAlpha(hSBA.w), false);
                Vector4 rGBT = animator.rendererHolder.getRGBT();
                // This is the inverse of the RGB handlers' scaling. For example, a stored red of
                // 0.5 shows as 127.5 and a stored w of 0.25 shows as 25.
                redSpin.setValue(rGBT.x * 255f, false);
                greenSpin.setValue(rGBT.y * 255f, false);
                blueSpin.setValue(rGBT.z * 255f, false);
                rgbAlphaSpin.setValue(rGBT.w * 100f, false);
                // The checkboxes are set from the animator's current flag values.
                useAlphaWithColliderCheckbox.setChecked(animator.useAlphaWithCollider);
                enableAtRuntimeCheckbox.setChecked(animator.enableAtRuntime);
                stopAnimationCheckbox.setChecked(animator.stopAnimation);
                visibleCheckbox.setChecked(animator.Visible);
                MeshAnimator tilingAnimator = animator;
                if (tilingAnimator != null)
                {
                    // The checkbox reflects whether the renderer holder reports tiling. The scale
                    // spins are filled from the animator either way, so they show its scale values
                    // even when tiling is off.
                    enableTilingCheckbox.setChecked(tilingAnimator.rendererHolder.isTiled());
                    tilingScaleXSpin.setValue(tilingAnimator.getTilingScaleX(), false);
                    tilingScaleYSpin.setValue(tilingAnimator.getTilingScaleY(), false);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Does nothing when the orientation spin has not been looked up yet. It passes true to
        /// setValue, unlike the other setValue calls in this panel, which pass false.
        /// </summary>
        private void UpdateOrientation(MeshAnimator animator)
        {
            if (animator != null && orientationSpin != null)
            {
                orientationSpin.setValue(animator.getCameraIndex(), true);
            }
        }

        /// <summary>
        /// Public, so callers outside the panel can reapply tiling from the current controls.
        /// </summary>
        public void ApplyTiling()
        {
            if (meshAnimator != null)
            {
                MeshAnimator animator = meshAnimator;
                if (animator != null)
                {
                    // When checked, both spin values are passed to tiling. When unchecked,
                    // resetTiling is called and the scale spins are ignored.
                    if (enableTilingCheckbox.isChecked())
                    {
                        animator.tiling(tilingScaleXSpin.getValue(), tilingScaleYSpin.getValue());
                    }
                    else
                    {
                        animator.resetTiling();
                    }
                }
            }
        }
    }
}
