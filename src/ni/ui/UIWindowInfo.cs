/*
 * Info window with head and body texts, plus an optional "OK_button" child. Pressing the button
 * runs the closed callback and then destroys the window. On creation it also attaches a border
 * control loaded from "border1".
 */
using ni.game.based;
using ni.ui.borders;
using App.Jobs;

namespace ni.ui {
  public class UIWindowInfo : UIWindowBaseObject {
    private Callback       myClosedDelegate;
    private UIBorderBase   myBorder;

    public UIWindowInfo() {}
    protected override void onCreated() {
      base.onCreated();
      
      ni.game.based.ui.NIButton okButton = getChildByName<ni.game.based.ui.NIButton>("OK_button");
      if (okButton != null) {
        // The closed callback runs before destroy, while the window still exists.
        okButton.addListener(delegate(ni.game.based.ui.NIButtonBase button) {
          if (myClosedDelegate != null)
            myClosedDelegate();
          destroy();
        });
      }
      
      myBorder = GameContext.Windows.createAsControl<UIBorder>("changePlayerWindowBorder");
      
      addChild(myBorder, default(UnityEngine.Vector3), false);
      myBorder.loadBorder("border1");
    }
    
    public void setHeadText(string text) {
      setText("headText", text, string.Empty);
    }
    
    public void setInfoText(string text) {
      setText("infoText", text, string.Empty);
    }
    
    public void setClosedDelegate(Callback closedDelegate) {
      // Replaces any earlier callback instead of adding to it.
      myClosedDelegate = closedDelegate;
    }
  }
}
