/*
 * Builds a panel from a window layout file and wires two buttons named FlipXButton and
 * FlipYButton. Neither button changes anything directly. A click fires a synthetic key-down event
 * through the game event bus: Home for the X button and End for the Y button. Whatever already
 * listens for those keys then does the work.
 */
using UnityEngine;
using ni.ui;
using ni.game.based.ui;
using ni.utils.str;
using App.Jobs;
using App.LevelEditor;

namespace App
{
	namespace DebugTools
	{
        public class FlipButtonsPanel:ComponentPanelBase
        {
            private static Str              ARCH    =   Str.create("Data/Windows/EditorMultipleSelectedObjectsPanel");
            
            private NIButton            flipXButton;
            private NIButton            flipYButton;
            
            public                          FlipButtonsPanel()                                                      {}
            protected override void         onCreated()
            {
                // The window is created under whatever ComponentName holds at this point, because
                // this method never assigns it.
                Window  =   GameContext.Windows.createAsControl<UIWindowBaseObject>(ComponentName);
                Window.loadFromFile(ARCH);
                addChild(Window);
                
                // getChildByName can return null when the loaded layout lacks a button of that
                // name. Such a button is simply left unwired, so the panel still works with one
                // button or none.
                flipXButton                 =       getChildByName<NIButton>("FlipXButton");
                if(flipXButton!=null)       flipXButton.addListener     (delegate(NIButtonBase b){
                                                                            GameContext.Events.fireEvent(new KeyDownEvent(KeyCode.Home));
                                                                        });
                flipYButton                 =       getChildByName<NIButton>("FlipYButton");
                if(flipYButton!=null)       flipYButton.addListener     (delegate(NIButtonBase b){
                                                                            GameContext.Events.fireEvent(new KeyDownEvent(KeyCode.End));
                                                                        });
            }
        }
    }
}
