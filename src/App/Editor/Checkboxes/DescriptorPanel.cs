/*
 * Properties panel for the entity selected in the editor session. onCreated builds every sub-panel
 * once as a hidden child. ClearAndReset hides them all, then appends each panel that accepts the
 * selected entity, working down from StackOffset. Dot panels appear only when the entity has a
 * DotRegistry component. When no single entity is returned but several are selected, only the
 * flip-buttons row is shown.
 */
using App.Cheats;
using App.DebugTools;
using App.Editor.Events;
using App.LevelEditor;
using ni.game.based;
using ni.ui;
using Control = App.Cheats.CheatCommands;

namespace App.Editor.Checkboxes
{
	public class DescriptorPanel : PropertiesWindowBase
	{
		private DescriptorIndicatorPanel descriptorIndicators;
		private LayerComponentPanel layerPanel;
		private DotsListPanel dotsListPanel;
		private GlobalDotPanel globalDotPanel;
		private DotPropertiesWindow dotPropertiesWindow;
		private MeshAnimatorPanel2 meshAnimatorPanel;
		private AdditionalPropertiesPanel additionalPanel;
		private NameComponentPanel namePanel;
		private TransformPanel transformPanel;
		private FlipButtonsPanel flipButtonsPanel;
		private ni.game.based.ui.NICheckbox decorCheckbox;
		private ni.game.based.text.TextObjectTMP decorLabel;

		protected override void onCreated()
		{
			base.onCreated();
			// The decor checkbox and its label stay hidden until setupDecorCheckbox finds a
			// SerializerHolder.
			decorCheckbox = getChildByName<ni.game.based.ui.NICheckbox>( "DecorCheckbox" );
			decorCheckbox.setActive( isActive: false );
			decorLabel = getChildByName<ni.game.based.text.TextObjectTMP>( "DecorLabel" );
			decorLabel.setActive( isActive: false );
			descriptorIndicators = BaseObject.createObject<DescriptorIndicatorPanel>();
			addChild( descriptorIndicators, default( UnityEngine.Vector3 ), ignoreResize: false );
			descriptorIndicators.setActive( isActive: false );
			layerPanel = BaseObject.createObject<LayerComponentPanel>();
			addChild( layerPanel, default( UnityEngine.Vector3 ), ignoreResize: false );
			layerPanel.setActive( isActive: false );
			meshAnimatorPanel = BaseObject.createObject<MeshAnimatorPanel2>();
			addChild( meshAnimatorPanel, default( UnityEngine.Vector3 ), ignoreResize: false );
			meshAnimatorPanel.setActive( isActive: false );
			dotsListPanel = BaseObject.createObject<DotsListPanel>();
			addChild( dotsListPanel, default( UnityEngine.Vector3 ), ignoreResize: false );
			dotsListPanel.setActive( isActive: false );
			globalDotPanel = BaseObject.createObject<GlobalDotPanel>();
			addChild( globalDotPanel, default( UnityEngine.Vector3 ), ignoreResize: false );
			globalDotPanel.setActive( isActive: false );
			dotPropertiesWindow = BaseObject.createObject<DotPropertiesWindow>();
			addChild( dotPropertiesWindow, default( UnityEngine.Vector3 ), ignoreResize: false );
			dotPropertiesWindow.setActive( isActive: false );
			additionalPanel = BaseObject.createObject<AdditionalPropertiesPanel>();
			addChild( additionalPanel, default( UnityEngine.Vector3 ), ignoreResize: false );
			additionalPanel.setActive( isActive: false );
			namePanel = BaseObject.createObject<NameComponentPanel>();
			addChild( namePanel, default( UnityEngine.Vector3 ), ignoreResize: false );
			namePanel.setActive( isActive: false );
			transformPanel = BaseObject.createObject<TransformPanel>();
			addChild( transformPanel, default( UnityEngine.Vector3 ), ignoreResize: false );
			transformPanel.setActive( isActive: false );
			flipButtonsPanel = BaseObject.createObject<FlipButtonsPanel>();
			addChild( flipButtonsPanel, default( UnityEngine.Vector3 ), ignoreResize: false );
			flipButtonsPanel.setActive( isActive: false );
		}

		/// <summary>
		/// Hides every stacked panel and empties Components, but keeps the panel objects for reuse.
		/// The decor listeners are removed because setupDecorCheckbox adds a new listener on each
		/// reset. Without this, old handlers would pile up and keep writing to earlier serializers.
		/// </summary>
		public override void Clear()
		{
			base.Clear();
			setTextAsIs( "TitleText", string.Empty );
			decorCheckbox.setActive( isActive: false );
			decorCheckbox.removeAllListeners();
			decorLabel.setActive( isActive: false );
			descriptorIndicators.setActive( isActive: false );
			foreach ( var item in Components )
			{
				item.setActive( isActive: false );
			}
			Components.Clear();
		}

		public override void ClearAndReset()
		{
			Clear();
			// This is the y where the first panel goes; each stacked panel lowers it by its own
			// height.
			StackOffset = 4.3f;
			var currentEditItem = Control.GetEditorSession().GetSelectedEntity(); 
			// The flip row is reached only when GetSelectedEntity returns null. A non-null entity
			// shows its own panels, whatever the selection count.
			if ( currentEditItem != null )
			{
				setupDecorCheckbox();
				showDescriptorIndicators();
				// Bind, SyncFromSpot and TryBindEntity return whether the panel applies to the
				// entity. A panel is added only when its call returns true, in the order written
				// here.
				if ( transformPanel.Bind( currentEditItem ) )
				{
					Add( transformPanel );
				}
				if ( layerPanel.SyncFromSpot( currentEditItem ) )
				{
					Add( layerPanel );
				}
				// The dot panels are placed between the layer panel and the name panel.
				addDotPanels();
				if ( namePanel.Bind( currentEditItem ) )
				{
					Add( namePanel );
				}
				if ( meshAnimatorPanel.TryBindEntity( currentEditItem ) )
				{
					Add( meshAnimatorPanel );
				}
				if ( additionalPanel.Bind( currentEditItem ) )
				{
					Add( additionalPanel );
				}
			}
			else if ( Control.GetEditorSession().GetSelectionCount() > 1 )
			{
				AddLastRow();
			}
		}

		public void updateDescriptorIndicators()
		{
			descriptorIndicators.RefreshIndicators();
		}
		
		public void updateTransformProperty()
		{
			if ( transformPanel != null )
			{
				transformPanel.updatePosition();
			}
		}

		private void showDescriptorIndicators()
		{
			descriptorIndicators.RefreshIndicators();
			// The indicators are placed on the decor checkbox's row, at x 0.46.
			descriptorIndicators.transform.localPosition = new UnityEngine.Vector3( 0.46f, decorCheckbox.transform.localPosition.y, -0.1f );
			descriptorIndicators.setActive( isActive: true );
		}

		private void addDotsList()
		{
			var item = Control.GetEditorSession().GetSelectedEntity();
			if ( item != null && item.HasEntityComponent( DotRegistry.TypeIndex ) )
			{
				var dotRegistry = item.GetComponent<DotRegistry>( DotRegistry.TypeIndex );
				if ( dotRegistry != null )
				{
					// The list panel is filled with the result of AddDots on a new, empty list.
					dotsListPanel.RefreshDots( dotRegistry.AddDots( new System.Collections.Generic.List<ni.game.spots.Dot>() ) );
					// Depth is -0.1 plus 0.01 for each panel already stacked. For example, the
					// third panel (Count 2) gets z -0.08.
					dotsListPanel.transform.localPosition = new UnityEngine.Vector3( 0f, StackOffset, -0.1f + ( Components.Count * 0.01f ) );
					Components.Add( dotsListPanel );
					dotsListPanel.setActive( isActive: true );
					StackOffset -= dotsListPanel.GetHeight();
				}
			}
		}

		private void addDotPanels()
		{
			addDotsList();
			
			var dot = Control.GetEditorSession().selectedDot;
			// Both a selected dot and a DotRegistry on the entity are required. The entity is
			// non-null here because ClearAndReset checked it first.
			if ( dot != null && Control.GetEditorSession().GetSelectedEntity().HasEntityComponent( DotRegistry.TypeIndex ) )
			{
				// The global dot panel is stacked first and the dot properties window below it,
				// and both show the same dot.
				globalDotPanel.ShowDot( dot );
				globalDotPanel.transform.localPosition = new UnityEngine.Vector3( 0f, StackOffset, -0.1f + ( Components.Count * 0.01f ) );
				Components.Add( globalDotPanel );
				globalDotPanel.setActive( isActive: true );
				StackOffset -= globalDotPanel.GetHeight();	
				dotPropertiesWindow.ShowDot( dot );
				dotPropertiesWindow.transform.localPosition = new UnityEngine.Vector3( 0f, StackOffset, -0.1f + ( Components.Count * 0.01f ) );
				Components.Add( dotPropertiesWindow );
				dotPropertiesWindow.setActive( isActive: true );
				StackOffset -= dotPropertiesWindow.GetHeight();
			}
		}

		/// <summary>
		/// The selected entity must be non-null, as ClearAndReset ensures. The title is set to the
		/// serializer's object type. The listener captures this holder and copies the checkbox
		/// state into isDecor on every click.
		/// </summary>
		private void setupDecorCheckbox()
		{
			var item = Control.GetEditorSession().GetSelectedEntity();
			var serializerHolder = item.GetComponent<SerializerHolder>( SerializerHolder.TypeIndex );
			if ( serializerHolder != null )
			{
				setTextAsIs( "TitleText", serializerHolder.serializer.getObjectType().String );
				decorCheckbox.setActive( isActive: true );
				decorLabel.setActive( isActive: true );
				decorCheckbox.setChecked( serializerHolder.serializer.isDecor );
				decorCheckbox.addListener( delegate( ni.game.based.ui.NIButtonBase button )
				{
					serializerHolder.serializer.isDecor = decorCheckbox.isChecked();
				} );
			}
		}
		
		/// <summary>
		/// The selection count is checked again here, so calling this with one or no selected items
		/// does nothing.
		/// </summary>
		public void AddLastRow()
		{
			if ( Control.GetEditorSession().GetSelectionCount() > 1 )
			{
				flipButtonsPanel.transform.localPosition = new UnityEngine.Vector3( 0f, StackOffset, -0.1f + ( Components.Count * 0.01f ) );
				Components.Add( flipButtonsPanel );
				flipButtonsPanel.setActive( isActive: true );
				StackOffset -= flipButtonsPanel.GetHeight();
			}
		}
	}
}
