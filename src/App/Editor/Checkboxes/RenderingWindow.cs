/*
 * Draggable editor window that stacks the render-settings and hue-colouring panels for the
 * selected entity, and keeps its position in SettingsStorage. The position is restored on creation
 * and saved again on every drag event. ResetWindowPosition moves the window back to a default near
 * the top-left of the camera view. ClearAndReset hides the panels, then re-adds each one that
 * accepts the current selection.
 */
using App.Cheats;
using App.DebugTools;
using App.Jobs;
using ni.camera;
using ni.game.based;
using ni.game.based.text;
using ni.utils.str;
using UnityEngine;
using Control = App.Cheats.CheatCommands;

namespace App.Editor.Checkboxes
{
	public class RenderingWindow : ComponentStack
	{
		private RenderSettingsPanel renderSettingsPanel;
		private HueColoringPanel hueColoringPanel;
		/// <summary>
		/// These are the SettingsStorage keys for the saved window position.
		/// </summary>
		private string positionXKey = "RenderingWindowPositionX";
		private string positionYKey = "RenderingWindowPositionY";
		
		protected override void onCreated()
		{
			base.onCreated();
			// If nothing is saved, x defaults to two window widths right of the camera's left-top
			// point, and y to half a window height below it. For example, left-top (-10,5) and
			// size (3,4) give (-4,3). The values are written back straight away, so storage holds
			// a position after the first creation.
			var tempPositionX = SettingsStorage.GetFloat( positionXKey, CameraUtils.getLeftTopPoint().x + getWindowSize().x * 2f );
			var tempPositionY = SettingsStorage.GetFloat( positionYKey, CameraUtils.getLeftTopPoint().y - getWindowSize().y / 2f );
			transform.position = new Vector3( tempPositionX, tempPositionY, transform.position.z );
			SettingsStorage.SetFloat( positionXKey, tempPositionX, true );
			SettingsStorage.SetFloat( positionYKey, tempPositionY, true );
			renderSettingsPanel = BaseObject.createObject<RenderSettingsPanel>();
			addChild( renderSettingsPanel, default( Vector3 ), ignoreResize: false );
			renderSettingsPanel.setActive( isActive: false );
			hueColoringPanel = BaseObject.createObject<HueColoringPanel>();
			addChild( hueColoringPanel, default( Vector3 ), ignoreResize: false );
			hueColoringPanel.setActive( isActive: false );
		}

		public override void Clear()
		{
			base.Clear();
			foreach ( var item in Components )
			{
				item.setActive( isActive: false );
			}
			Components.Clear();
		}

		public override void ClearAndReset()
		{
			Clear();
			// This is the y where the first panel of the stack is placed.
			StackOffset = 5.15f;
			var currentEditItem = Control.GetEditorSession().GetSelectedEntity();
			if ( currentEditItem != null )
			{
				if ( renderSettingsPanel.Bind( currentEditItem ) )
				{
					Add( renderSettingsPanel );
				}
				if ( hueColoringPanel.ShowForEntity( currentEditItem ) )
				{
					Add( hueColoringPanel );
				}
			}
		}
		
		/// <summary>
		/// The screen position is converted to world space. x is clamped between the left and right
		/// camera edges, and y between the bottom and top edges; z is kept. Only the window's
		/// origin is clamped, not its edges.
		/// </summary>
		protected override void onDrag( Vector3 oldPosition, Vector3 position )
		{
			var tempTargetPosX = GameContext.MainCamera().ScreenToWorldPoint( position ).x;
			if ( tempTargetPosX > CameraUtils.getRightTopPoint().x )
			{
				tempTargetPosX = CameraUtils.getRightTopPoint().x;
			}
			else if ( tempTargetPosX < CameraUtils.getLeftTopPoint().x )
			{
				tempTargetPosX = CameraUtils.getLeftTopPoint().x;
			}
			var tempTargetPosY = GameContext.MainCamera().ScreenToWorldPoint( position ).y;
			if ( tempTargetPosY > CameraUtils.getRightTopPoint().y )
			{
				tempTargetPosY = CameraUtils.getRightTopPoint().y;
			}
			else if ( tempTargetPosY < CameraUtils.getLeftBottomPoint().y )
			{
				tempTargetPosY = CameraUtils.getLeftBottomPoint().y;
			}
			transform.position = new Vector3( tempTargetPosX, tempTargetPosY, transform.position.z );
			SettingsStorage.SetFloat( positionXKey, tempTargetPosX, true );
			SettingsStorage.SetFloat( positionYKey, tempTargetPosY, true );
		}
		
		/// <summary>
		/// Uses the same default formula as onCreated and overwrites the saved position.
		/// </summary>
		public void ResetWindowPosition()
		{
			var tempPositionX = CameraUtils.getLeftTopPoint().x + getWindowSize().x * 2f;
			var tempPositionY = CameraUtils.getLeftTopPoint().y - getWindowSize().y / 2f;
			transform.position = new Vector3( tempPositionX, tempPositionY, transform.position.z );
			SettingsStorage.SetFloat( positionXKey, tempPositionX, true );
			SettingsStorage.SetFloat( positionYKey, tempPositionY, true );
		}
	}
}
