/*
 * Loads its five spins from a window file and gives each one a handler. Each handler writes one
 * value into the bound TransformComponent and then calls applyTransform, so the object moves while
 * the spin changes. Bind shows scale and angle itself. Position goes through updatePosition, which
 * the editor can also call after the object was moved by other means. While no transform is bound,
 * every handler does nothing.
 */
using App.Cheats;
using App.Editor.Events;
using App.LevelEditor;
using ni.game.based.ui;
using ni.ui;
using ni.utils.str;
using UnityEngine;
using GameContext = App.Jobs.GameContext;

namespace App.DebugTools
{
	/// <summary>
	/// Position, scale and rotation of the selected object or part; every change is written to
	/// its TransformComponent at once.
	/// </summary>
	public class TransformPanel : ComponentPanelBase
	{
		private static readonly Str windowPath = Str.create("Data/Windows/EditorTransformPanel");

		private NISpinControl positionXSpin;
		private NISpinControl positionYSpin;
		private NISpinControl scaleXSpin;
		private NISpinControl scaleYSpin;
		private NISpinControl angleSpin;
		/// <summary>
		/// Null before the first Bind, after reset, and after a Bind on an entity without a
		/// transform.
		/// </summary>
		private TransformComponent boundTransform;

		protected override void onCreated()
		{
			ComponentName = "TransformComponent";
			Window = GameContext.Windows.createAsControl<UIWindowBaseObject>(ComponentName);
			Window.loadFromFile(windowPath);
			addChild(Window, default(Vector3), false);
			base.onCreated();
			positionXSpin = getChildByName<NISpinControl>("PositionXSpin");
			positionYSpin = getChildByName<NISpinControl>("PositionYSpin");
			scaleXSpin = getChildByName<NISpinControl>("ScaleXSpin");
			scaleYSpin = getChildByName<NISpinControl>("ScaleYSpin");
			angleSpin = getChildByName<NISpinControl>("AngleSpin");
			positionXSpin.setOnValueChangeDelegate(OnPositionXChanged);
			positionYSpin.setOnValueChangeDelegate(OnPositionYChanged);
			scaleXSpin.setOnValueChangeDelegate(OnScaleXChanged);
			scaleYSpin.setOnValueChangeDelegate(OnScaleYChanged);
			angleSpin.setOnValueChangeDelegate(OnAngleChanged);
		}

		public override void reset()
		{
			base.reset();
			boundTransform = null;
		}

		/// <summary>
		/// False when the entity has no transform. A folded panel keeps the transform but does not
		/// refresh its spins.
		/// </summary>
		public bool Bind(EntityBase entity)
		{
			// The field is assigned before the null test, so a failed Bind also drops the
			// previously bound transform, and the handlers stop writing to it.
			boundTransform = entity.GetComponent<TransformComponent>(TransformComponent.TypeIndex);
			if (boundTransform == null)
			{
				return false;
			}
			if (UpdateFoldState())
			{
				return true;
			}
			// Uses the same path that refreshes the position after a drag, so both show the
			// position the same way.
			updatePosition();
			scaleXSpin.setValue(boundTransform.getScaleX(), false);
			scaleYSpin.setValue(boundTransform.getScaleY(), false);
			angleSpin.setValue(boundTransform.getZAngle(), false);
			return true;
		}

		/// <summary>
		/// Shows the position again after the object was dragged or nudged.
		/// </summary>
		public void updatePosition()
		{
			if (boundTransform != null)
			{
				// Position is read straight from the x and y fields, while scale and angle come
				// through getters.
				positionXSpin.setValue(boundTransform.x, false);
				positionYSpin.setValue(boundTransform.y, false);
			}
		}

		private void OnPositionXChanged(float value)
		{
			if (boundTransform != null)
			{
				// Position is written to the field, while the other values go through setters;
				// either way applyTransform follows at once.
				boundTransform.x = value;
				boundTransform.applyTransform();
			}
		}

		private void OnPositionYChanged(float value)
		{
			if (boundTransform != null)
			{
				boundTransform.y = value;
				boundTransform.applyTransform();
			}
		}

		private void OnScaleXChanged(float value)
		{
			if (boundTransform != null)
			{
				boundTransform.setScaleX(value);
				boundTransform.applyTransform();
			}
		}

		private void OnScaleYChanged(float value)
		{
			if (boundTransform != null)
			{
				boundTransform.setScaleY(value);
				boundTransform.applyTransform();
			}
		}

		private void OnAngleChanged(float value)
		{
			if (boundTransform != null)
			{
				// Only the angle around Z is edited; the panel offers no other rotation axis.
				boundTransform.setZAngle(value);
				boundTransform.applyTransform();
			}
		}
	}
}
