/*
 * Switches an entity's mesh animator to a configured sequence, and optionally its camera, once the
 * action's conditions pass. loadFromJson fills the settings. process then either forces the
 * switch, or first sets an in-length scaled by a chosen speed factor and switches directly or
 * after the entity's stop handler calls back. complete is called before process returns, even when
 * the switch itself waits on that callback.
 */
namespace ni.game.logic.actions
{
	using App.Editor.Events;
	using App.Jobs;
	using ni.animation.mesh;
	using ni.game.based;
	using ni.game.logic.features;
	using ni.serialization;
	using ni.utils;
	using ni.utils.str;
	using UnityEngine;
	
	public class ChangeMeshAnimator : ActionBase
	{
		private Str mySequence;
		
		/// <summary>
		/// -1 leaves the camera unchanged; process calls setCamera only for values of 0 or more.
		/// </summary>
		private int myIndexCamera = -1;
		
		private int myInLength;

		private bool myForceSwitchSequence;

		/// <summary>
		/// loadFromJson replaces this initializer with false when the JSON has no playOutAnimation
		/// key.
		/// </summary>
		private bool myPlayOutAnimation = true;

		private Str mySpeedCoeff;
		
		public ChangeMeshAnimator()
		{
		}

		public Str getSequence()
		{
			return this.mySequence;
		}

		public override ActionBase createInstance()
		{
			return new ChangeMeshAnimator();
		}

		public override void loadFromJson(JsonSerializer json)
		{
			base.loadFromJson(json);
			
			this.mySequence = json.getStr("sequence");
			this.myIndexCamera = json.getInt("camera", -1);
			this.myInLength = json.getInt("inLength", 0);
			this.myForceSwitchSequence = json.getBool("forceSwitchSequence", false);
			this.myPlayOutAnimation = json.getBool("playOutAnimation", false);
			this.mySpeedCoeff = json.getStr("speedCoeff", SystemStrings.str_none);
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
				MeshAnimationState meshAnimatorComponent = entity.GetComponent<MeshAnimationState>(MeshAnimationState.TypeIndex);
				if (meshAnimatorComponent != null)
				{
					if (!this.myForceSwitchSequence)
					{
						// An inLength of 0 leaves the animator's in-length untouched. Otherwise
						// the speed factor is multiplied in and the int cast truncates, so 333
						// with a factor of 1.5 gives 499. A speedCoeff other than the three
						// handled values sets nothing.
						if (this.myInLength != 0)
						{
							MeshAnimator meshAnimator = meshAnimatorComponent.meshAnimator;
							if (this.mySpeedCoeff == SystemStrings.str_none)
							{
								meshAnimator.setInSequenceLength(this.mySequence, this.myInLength);
							}
							else if (this.mySpeedCoeff == SystemStrings.str_worker)
							{
								meshAnimator.setInSequenceLength(this.mySequence, 
								                                 (int)(this.myInLength * EELevelObject.myWorkerJobSpeedCoeff));
							}
							else if (this.mySpeedCoeff == SystemStrings.str_character)
							{
								meshAnimator.setInSequenceLength(this.mySequence, 
								                                 (int)(this.myInLength * EELevelObject.myCharacterJobSpeedCoeff));
							}
						}
						
						if (this.myPlayOutAnimation)
						{
							StopHandlerComponent deltaTimeUpdaterComponent = entity.GetComponent<StopHandlerComponent>(StopHandlerComponent.TypeId);
							// The new sequence is set only inside the stop callback, after which
							// Play resumes the handler; the complete call below does not wait for
							// this callback.
							deltaTimeUpdaterComponent.StopWithCallback(delegate()
							                                                 {
								meshAnimatorComponent.meshAnimator.setSequence(this.mySequence, false);
								deltaTimeUpdaterComponent.Play();
							});
						}
						else
						{
							meshAnimatorComponent.meshAnimator.setSequence(this.mySequence, false);
						}
					}
					else
					{
						meshAnimatorComponent.meshAnimator.setSequence(this.mySequence, true);
					}
				}
				
				if (this.myIndexCamera >= 0)
				{
					EntityUtils.setCamera(entity, this.myIndexCamera);
				}
			}
			
			complete();
		}
	}
}
