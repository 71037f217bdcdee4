/*
 * Changes an entity's transform, animation speed and colour, either at once or by tweening over a
 * duration. loadFromJson records each parameter together with a flag saying whether the JSON
 * supplied it, and process touches only flagged parameters. With a duration of 0, the values are
 * written immediately and complete is called. Otherwise, start values and deltas are captured
 * once, a FloatTween drives every flagged parameter, and complete is called from the tween's
 * completion callback.
 */
namespace ni.game.logic.actions
{
	using App.Editor.Events;
	using App.Jobs;
	using CommandQueues;
	using Effects;
	using ni.animation;
	using ni.animation.mesh;
	using ni.events;
	using ni.game.logic.features;
	using ni.serialization;
	using ni.utils;
	using ScreenEvents;
	using UnityEngine;
	
	public class ChangeParametersAction : ActionBase
	{
		/// <summary>
		/// Each value field is paired with an is...Changed flag taken from the JSON reader's return
		/// value; only flagged values are applied.
		/// </summary>
		private int myFPS;		
		private bool isFPSChanged;
		
		private float myScaleX;		
		private float myScaleY;
		private bool isScaleXChanged;
		private bool isScaleYChanged;
		
		private float myAngle;
		private bool isAngleChanged;
		private float myXZAngle;
		private bool isXZAngleChanged;
		
		private float myHue;
		private bool isHueChanged;
		private float mySaturation;
		private bool isSaturationChanged;
		private float myLightness;
		private bool isLightnessChanged;
		private float myAlpha;
		private bool isAlphaChanged;

		/// <summary>
		/// The four tints share one flag: if any tint key is present, all four are applied, and
		/// missing ones take the defaults 1, 1, 1 and 0.
		/// </summary>
		private float myRedTint;
		private float myGreenTint;
		private float myBlueTint;
		private float myAlphaTint;
		private bool isRGBTChanged;

		private float myXOffset;
		private bool isXOffsetChanged;
		private float myYOffset;
		private bool isYOffsetChanged;
		private float myZOffset;
		private bool isZOffsetChanged;
		
		/// <summary>
		/// Ease curve name resolved by getTweenFunction. myDuration is in milliseconds, and 0 means
		/// apply instantly.
		/// </summary>
		private string myTween;
		private int myDuration;

		/// <summary>
		/// When set, a flagged scale keeps the sign of the current scale, so a mirrored entity
		/// stays mirrored; see getResultScaleX.
		/// </summary>
		private bool myKeepFlip;
		
		public ChangeParametersAction()
		{
		}

		public override ActionBase createInstance()
		{
			return new ChangeParametersAction();
		}

		public override void loadFromJson(JsonSerializer json)
		{
			base.loadFromJson(json);

			this.isFPSChanged = json.getInt("fps", out this.myFPS, 0);
			
			this.isScaleXChanged = json._getFloat("scaleX", out this.myScaleX, 1f);
			this.isScaleYChanged = json._getFloat("scaleY", out this.myScaleY, 1f);

			this.isAngleChanged = json._getFloat("angle", out this.myAngle, 0f);
			this.isXZAngleChanged = json._getFloat("xzAngle", out this.myXZAngle, 0f);

			this.isXOffsetChanged = json._getFloat("xOffset", out this.myXOffset, 0f);
			this.isYOffsetChanged = json._getFloat("yOffset", out this.myYOffset, 0f);
			this.isZOffsetChanged = json._getFloat("zOffset", out this.myZOffset, 0f);
			
			// Colour inputs are read as ints and converted by HsbaConverter into the values placed
			// in the renderer's HSBA vector; alpha defaults to 100 when absent.
			int hue = 0;
			this.isHueChanged = json.getInt("hue", out hue, 0);
			this.myHue = HsbaConverter.convertHue(hue);
			
			int saturation = 0;
			this.isSaturationChanged = json.getInt("saturation", out saturation, 0);
			this.mySaturation = HsbaConverter.convertSaturation(saturation);
			
			int lightness = 0;
			this.isLightnessChanged = json.getInt("lightness", out lightness, 0);
			this.myLightness = HsbaConverter.convertLightness(lightness);
			
			int alpha = 0;
			this.isAlphaChanged = json.getInt("alpha", out alpha, 100);
			this.myAlpha = HsbaConverter.convertAlpha(alpha);
			
			this.isRGBTChanged = json._getFloat("redTint", out this.myRedTint, 1f);
			this.isRGBTChanged |= json._getFloat("greenTint", out this.myGreenTint, 1f);
			this.isRGBTChanged |= json._getFloat("blueTint", out this.myBlueTint, 1f);
			this.isRGBTChanged |= json._getFloat("alphaTint", out this.myAlphaTint, 0f);
			
			this.myTween = json.getString("tween", "EaseExponential.easeOut");
			this.myDuration = json.getInt("duration", 0);

			this.myKeepFlip = json.getBool("keepFlip", false);
		}

		public override void process(FeatureBase feature, Entity entity, Callback complete)
		{
			base.process(feature, entity, complete);
			
			if (!EntityUtils.isEntityValid(entity))
			{
				complete();
				return;
			}
			
			if (this.checkAllConditions(entity))
			{
				TransformComponent tdc = entity.GetComponent<TransformComponent>(TransformComponent.TypeIndex);
				MeshAnimationState meshAnimatorC = entity.GetComponent<MeshAnimationState>(MeshAnimationState.TypeIndex);
				MeshAnimator meshAnimator = meshAnimatorC.meshAnimator;
				
				// Captured before either branch, so channels that are not flagged keep their
				// current HSBA values.
				Vector4 oldHSBA = meshAnimator.rendererHolder.getHSBA();
				Vector4 newRGBT = new Vector4(this.myRedTint, this.myGreenTint, this.myBlueTint, this.myAlphaTint);
				
				// Start values and deltas are computed once here, and the tween callback
				// interpolates from them rather than rereading the components each step.
				if (this.myDuration != 0)
				{
					float oldScaleX = tdc.getScaleX();
					float oldScaleY = tdc.getScaleY();
					float deltaScaleX = (this.getResultScaleX(tdc) - oldScaleX);
					float deltaScaleY = (this.getResultScaleY(tdc) - oldScaleY);
					float deltaAngle = (this.myAngle - tdc.getZAngle());
					float deltaXZAngle = (this.myXZAngle - tdc.getXZAngle());
					int deltaFPS = (this.myFPS - meshAnimator.getCurrentSequenceFPS());

					float deltaHue = (this.myHue - oldHSBA.x);
					float deltaSaturation = (this.mySaturation - oldHSBA.y);
					float deltaLightness = (this.myLightness - oldHSBA.z);
					float deltaAlpha = (this.myAlpha - oldHSBA.w);

					float oldX = tdc.x;
					float oldY = tdc.y;
					float oldZ = tdc.z;

					Vector4 deltaRGBT = newRGBT - meshAnimator.rendererHolder.getRGBT();

					// The tween is built with 1 and 0 as its end values. Every formula below gives
					// the start value at v = 1 and the target at v = 0. For an angle going from 30
					// to 90, deltaAngle is 60, and v = 0.5 gives 90 - 30 = 60.
					Tween tween = new FloatTween(this.myDuration / 1000f, 1f, 0f, this.getTweenFunction(this.myTween), delegate(object value)
					{
						var v = (float) value;
						if (this.isFPSChanged)
						{
							// FPS is interpolated in ints. Going from 24 toward 12, deltaFPS is
							// -12, and v = 0.5 gives 12 - (-6) = 18.
							var newFPS = this.myFPS - (int) (deltaFPS * v);
							meshAnimator.setCurrentSequenceFPS(newFPS);
						}
						
						// Both axes move together. When only one axis is flagged, the other is
						// held at its captured start value.
						if (this.isScaleXChanged && this.isScaleYChanged)
						{
							var newScaleX = oldScaleX + deltaScaleX * (1f - v);
							var newScaleY = oldScaleY + deltaScaleY * (1f - v);
							tdc.setScale(newScaleX, newScaleY);
						}
						else if (this.isScaleXChanged)
						{
							float deltaValue = deltaScaleX * v;
							var newValue = oldScaleX + deltaScaleX - deltaValue;
							tdc.setScale(newValue, oldScaleY);
						}
						else if (this.isScaleYChanged)
						{
							float deltaValue = deltaScaleY * v;
							var newValue = oldScaleY + deltaScaleY - deltaValue;
							tdc.setScale(oldScaleX, newValue);
						}
						
						if (this.isAngleChanged)
						{
							float deltaValue = deltaAngle * v;
							var newValue = this.myAngle - deltaValue;
							tdc.setZAngle(newValue);
						}
						
						if (this.isXZAngleChanged)
						{
							float deltaValue = deltaXZAngle * v;
							var newValue = this.myXZAngle - deltaValue;
							tdc.setXZAngle(newValue);
						}

						// Offsets are relative to the position captured at the start, so at v = 0
						// the entity sits at that position plus the offsets. All three offsets are
						// applied together, and an unflagged one adds its default of 0.
						if (this.isXOffsetChanged || this.isYOffsetChanged || this.isZOffsetChanged)
						{
							float oldXDeltaValue = this.myXOffset * (1f - v);
							float oldYDeltaValue = this.myYOffset * (1f - v);
							float oldZDeltaValue = this.myZOffset * (1f - v);
							tdc.setPosition(oldX + oldXDeltaValue, oldY + oldYDeltaValue, oldZ + oldZDeltaValue);
						}

						// Every channel is computed, but only flagged ones replace the captured
						// start values in the vector written back.
						if (this.isHueChanged || this.isSaturationChanged || this.isLightnessChanged || this.isAlphaChanged)
						{
							float deltaHueValue = deltaHue * v;
							var newHSBAHueValue = this.myHue - deltaHueValue;

							float deltaSaturationValue = deltaSaturation * v;
							var newHSBASaturationValue = this.mySaturation - deltaSaturationValue;

							float deltaLightnessValue = deltaLightness * v;
							var newHSBALightnessValue = this.myLightness - deltaLightnessValue;

							float deltaAlphaValue = deltaAlpha * v;
							var newHSBAAlphaValue = this.myAlpha - deltaAlphaValue;
							
							var newHSBA = new Vector4(this.isHueChanged ? newHSBAHueValue : 
								                          oldHSBA.x,
							                          this.isSaturationChanged ? newHSBASaturationValue : 
								                          oldHSBA.y,
							                          this.isLightnessChanged ? newHSBALightnessValue : 
								                          oldHSBA.z,
							                          this.isAlphaChanged ? newHSBAAlphaValue : 
								                          oldHSBA.w);
							meshAnimator.rendererHolder.setHSBA(newHSBA);
						}
						
						// All four tint components move together from the captured renderer tint
						// to newRGBT.
						if (this.isRGBTChanged)
						{							
							Vector4 deltaRGBTValue = deltaRGBT * v;
							var newRGBTValue = newRGBT - deltaRGBTValue;
							meshAnimator.rendererHolder.setRGBT(newRGBTValue);
						}
					}, true);
					
					// complete runs from the tween's completion callback rather than at the end of
					// process.
					tween.SetOnComplete(delegate()
					                          {
						complete();
					});
					
					// If the animator's destroy handlers run first, an unfinished tween is
					// completed and destroyed, so it is not left running against that animator.
					meshAnimator.addDestroyHandler(
						new HookHandler(delegate()
						                {
						if (!tween.IsComplete())
						{
							tween.Complete(false);
							tween.destroy(false);
						}
					}), null);
					
					tween.Reset();
					TweenManager.Add(tween);
				}
				else
				{
					if (this.isFPSChanged)
					{
						meshAnimator.setCurrentSequenceFPS(this.myFPS);
					}
					
					if (this.isScaleXChanged || this.isScaleYChanged)
					{
						// Both axes are written even if only one is flagged; the getResultScale
						// methods return the current scale for an unflagged axis.
						tdc.setScale(this.getResultScaleX(tdc), this.getResultScaleY(tdc));
					}
					
					if (this.isAngleChanged)
					{
						tdc.setZAngle(this.myAngle);
					}
					
					if (this.isXZAngleChanged)
					{
						tdc.setXZAngle(this.myXZAngle);
					}

					if (this.isXOffsetChanged || this.isYOffsetChanged || this.isZOffsetChanged)
					{
						// Offsets are added to the current position, so running the action again
						// shifts the entity again.
						tdc.setPosition(tdc.x + this.myXOffset, 
						                tdc.y + this.myYOffset,
						                tdc.z + this.myZOffset);
					}

					if (this.isHueChanged || this.isSaturationChanged || this.isLightnessChanged || this.isAlphaChanged)
					{
						var newHSBA = new Vector4(this.isHueChanged ? this.myHue : 
							                          oldHSBA.x,
						                          this.isSaturationChanged ? this.mySaturation : 
							                          oldHSBA.y,
						                          this.isLightnessChanged ? this.myLightness : 
							                          oldHSBA.z,
						                          this.isAlphaChanged ? this.myAlpha : 
							                          oldHSBA.w);
						meshAnimator.rendererHolder.setHSBA(newHSBA);
					}

					if (this.isRGBTChanged)
					{
						meshAnimator.rendererHolder.setRGBT(newRGBT);
					}
					
					complete();
				}
			}
			else
			{
				complete();
			}
		}

		/// <summary>
		/// Maps the tween name from JSON to an ease function. An unknown name falls back to the
		/// same function as EaseLinear.easeNone.
		/// </summary>
		private EaseFunction getTweenFunction(string tweenString)
		{
			switch (tweenString)
			{
			case "EaseExponential.easeIn":
				return EaseCurves.EaseIn;
			case "EaseExponential.easeOut":
				return EaseCurves.EaseOut;
			case "EaseExponential.easeInOut":
				return EaseCurves.EaseInOut;
			case "EaseExponential.easeOutIn":
				return EaseCurves.EaseOutIn;
			case "EaseQuadratic.easeIn":
				return EaseCurves2.EaseIn;
			case "EaseQuadratic.easeOut":
				return EaseCurves2.EaseOut;
			case "EaseQuadratic.easeInOut":
				return EaseCurves2.EaseInOut;
			case "EaseQuadratic.easeOutIn":
				return EaseCurves2.EaseOutIn;
			case "EaseLinear.easeNone":
				return EaseCurves3.Calculate;
			}
			return EaseCurves3.Calculate;
		}

		/// <summary>
		/// Returns the target X scale for a flagged axis, or else the current one. With myKeepFlip
		/// set and a current scale of -2, a myScaleX of 3 yields -3.
		/// </summary>
		private float getResultScaleX(TransformComponent tdc)
		{
			if(this.isScaleXChanged)
			{
				if (this.myKeepFlip && tdc.getScaleX() < 0f)
				{
					return -this.myScaleX;
				}
				return this.myScaleX;
			}
			return tdc.getScaleX();
		}

		/// <summary>
		/// Same rule as getResultScaleX, applied to the Y axis.
		/// </summary>
		private float getResultScaleY(TransformComponent tdc)
		{
			if(this.isScaleYChanged)
			{
				if (this.myKeepFlip && tdc.getScaleY() < 0f)
				{
					return -this.myScaleY;
				}
				return this.myScaleY;
			}
			return tdc.getScaleY();
		}
	}
}
