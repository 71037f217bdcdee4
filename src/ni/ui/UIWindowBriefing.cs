/*
 * Briefing window that, on creation, aligns its "ButtonBackground" child to the right edge of the
 * 16:9 area and adds an offscreen camera texture with a Gaussian blur. The blur radius and
 * brightness are driven by tweens, each step writing the new value and calling updateShader. A
 * destroy handler tears down the tweens and the texture with the window. Resolution changes only
 * realign the button.
 */
using UnityEngine;
using ni.game.based;
using ni.camera;
using App.LevelEditor;
using Effects;
using ScreenEvents;

namespace ni.ui {
  public class UIWindowBriefing : UIWindowBaseObject {

    protected override void onCreated() {
      base.onCreated();
      
      setNextButtonPosition();

      OffscreenCameraTexture cameraTex = createObject<OffscreenCameraTexture>(null, true);
      cameraTex.name = "BriefingCameraTexture";
      // Texture size is assigned before _onCreated is invoked by hand on the next lines.
      cameraTex.myTextureSizeX = 4;
      cameraTex.myTextureSizeY = 4;
      cameraTex._onCreated();
      // A mask of -1 has every bit set, so the camera renders all layers.
      cameraTex.getCamera().cullingMask = -1;
      addChild(cameraTex, new Vector3(0, 0, 0), false);

      GaussianBlurEffect blurComponent = cameraTex.AddComponent<GaussianBlurEffect>();
      blurComponent.Brightness = 1f;
      blurComponent.HorizontalStep = 0.5f;
      blurComponent.VerticalStep = 0.5f;
      blurComponent.Resolution = 2000;
      blurComponent.updateShader();

      PositionUtils.SetLocalPositionZ(cameraTex.transform, 11);

      // A two-step sequence: brightness goes from 1 to 1.05, then from 1.05 to 0.8.
      Tween[] brightnessTweenParts = new Tween[] {
        new FloatTween(0.5f, 1f, 1.05f, EaseCurves.EaseOut, v => {
          blurComponent.Brightness = (float)v;
          blurComponent.updateShader();
        }, false),
        new FloatTween(0.1f, 1.05f, 0.8f, EaseCurves.EaseOut, v => {
          blurComponent.Brightness = (float)v;
          blurComponent.updateShader();
        }, false)
      };

      Tween tweenBrightness = TweenManager.Add(new TweenSequence(brightnessTweenParts, false));
      // Blur radius goes from 0 to 30, with no easing curve.
      Tween tweenBlur = TweenManager.Add(new FloatTween(0.5f,        0f,   30f,        null, v => {
        blurComponent.Radius = (float)v;
        blurComponent.updateShader();
      }, false));
      
      // Registered last, once both tweens and the texture exist, so the closure can release all
      // three.
      addDestroyHandler(() => {
        tweenBlur.destroy(false);
        cameraTex.destroy();
        tweenBrightness.destroy(false);
      }, null);
    }

    protected override void onChangeScreenSize(ResolutionChangedEvent evt) {
      setNextButtonPosition();
    }

    private void setNextButtonPosition() {
      SpriteObject button = getChildByName<SpriteObject>("ButtonBackground");
      if (button != null) {
        // x = maxX - width/2 puts the button's right edge on the right bound of the 16:9 area.
        PositionUtils.SetLocalPositionX(button.transform, CameraUtils.getMaxX16x9() - button.getSize().x/2);
      }
    }
  }
}
