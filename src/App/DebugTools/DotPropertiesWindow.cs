/*
 * Editor panel for the dot currently selected in the editor session. onCreated loads the window
 * layout and hooks up three controls: a Z spinner, a free-text data field and a dot-type dropdown.
 * Each handler writes directly to the session's selectedDot. Data changes then rebuild the
 * selected entity's spots and refresh that dot. ShowDot fills the controls from a given dot. The
 * dropdown asks for confirmation before it replaces a typed data value that is not a registered
 * dot type.
 */
using Alignments;
using App.Cheats;
using App.Editor.Events;
using App.Jobs;
using App.LevelEditor;
using Effects;
using ni.game.based;
using ni.game.based.ui;
using ni.utils.str;
using UnityEngine;

namespace App.DebugTools
{
	public class DotPropertiesWindow : ComponentPanelBase
	{
		private static readonly Str windowPath = Str.create( "Data/windows/EditorLocalDotsProperties" );
		
		private NIEditBox dotInputField;
		private NIDropDownList dotsDataList;
		private NISpinControl positionZSpin;

		protected override void onCreated()
		{
			Window = GameContext.Windows.createAsControl<ni.ui.UIWindowBaseObject>( "EditorLocalDotsProperties" );
			Window.loadFromFile( windowPath );
			addChild( Window, default( Vector3 ), ignoreResize: false );
			
			positionZSpin = getChildByName<NISpinControl>( "PositionZSpin" );
			// The dot is looked up when the value changes, not taken from ShowDot, so the edit
			// goes to whatever dot is selected at that moment. If no dot is selected, nothing
			// happens.
			positionZSpin.setOnValueChangeDelegate( delegate( float value )
			{
				var spot = CheatCommands.GetEditorSession().selectedDot;
				if ( spot != null )
				{
					spot.myPosition = PositionUtils.WithZ( spot.myPosition, value );
				}
			} );
			
			dotInputField = getChildByName<NIEditBox>( "DotInputField" );
			dotInputField.setOnValueChangeDelegate( delegate( string value )
			{
				var spot = CheatCommands.GetEditorSession().selectedDot;
				if ( spot != null )
				{
					spot.myData = Str.create( value );
					// The spots are rebuilt from the selected entity before RefreshDot is called
					// on the edited dot.
					SpotUtility.ClearAndRebuildSpots( CheatCommands.GetEditorSession().GetSelectedEntity(), CheatCommands.GetEditorSession() );
					CheatCommands.GetEditorSession().RefreshDot( spot );
				}
			} );
			dotsDataList = getChildByName<NIDropDownList>( "DotsDataList" );
			dotsDataList.setOnSelectItemDelegate( onDropdownSelect );
		}

		public void ShowDot( ni.game.spots.Dot dot )
		{
			// The dropdown is repopulated from the registry on every call. ShowDot passes false as
			// setValue's second argument, while the dropdown handler passes true.
			dotsDataList.initialize( DotRegistry.GetDotTypes() );
			dotsDataList.setSelectedItem( dot.myData );
			dotInputField.setValue( dot.myData.String, false );
			positionZSpin.setValue( dot.myPosition.z, false );
		}

		private void onDropdownSelect()
		{
			// Confirmation is needed only when the text field is non-empty and its text is not one
			// of the registry's dot types. For example, a typed custom value opens the dialog,
			// while an empty field or a listed type is replaced at once.
			if ( !string.IsNullOrEmpty( dotInputField.getValue() ) && !DotRegistry.GetDotTypes().Contains( Str.create( dotInputField.getValue() ) ) )
			{
				var localWindow = GameContext.Windows.openWindowWithFog<ni.ui.ConfirmationWindowMesh>( AppConfig2.GetConfirmationWindowPath(), ni.ui.WindowType.System, null );
				localWindow.setFirstText( "%REPLACE_DOT_TYPE?%" );
				localWindow.setActionButtonText( "%YES_BTN%" );
				localWindow.setCancelButtonText( "%NO_BTN%" );
				// Confirming applies the same steps as the direct branch below and then destroys
				// the dialog.
				localWindow.setActionDelegate( delegate()
				{
					var spot = CheatCommands.GetEditorSession().selectedDot;
					if ( spot != null )
					{
						spot.myData = dotsDataList.getSelectedItem();
						dotInputField.setValue( dotsDataList.getSelectedItem().String, true );
						SpotUtility.ClearAndRebuildSpots( CheatCommands.GetEditorSession().GetSelectedEntity(), CheatCommands.GetEditorSession() );
						CheatCommands.GetEditorSession().RefreshDot( spot );
					}
					localWindow.destroy();
				} );
			}
			else
			{
				var spot = CheatCommands.GetEditorSession().selectedDot;
				if ( spot != null )
				{
					spot.myData = dotsDataList.getSelectedItem();
					dotInputField.setValue( dotsDataList.getSelectedItem().String, true );
					SpotUtility.ClearAndRebuildSpots( CheatCommands.GetEditorSession().GetSelectedEntity(), CheatCommands.GetEditorSession() );
					CheatCommands.GetEditorSession().RefreshDot( spot );
				}
			}
		}
	}
}
