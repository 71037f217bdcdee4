/*
 * Plays a gift-discovery animation when a level's gift is reached for the first time. It spawns
 * the gift model from a resource pack named after the level's gift index at the triggering entity,
 * then chains tweens so the model grows, fades in, flies towards the right edge of the screen and
 * fades away. After that it sets the gift variable and destroys the temporary entity. The complete
 * callback is held back until the final fade ends, so anything waiting on this action waits for
 * the whole animation. Invalid entities, levels without a gift index, gifts already found and
 * failed conditions complete at once.
 */
using egypt.logic;
using UnityEngine;
using ni.animation.mesh;
using ni.camera;
using ni.game.based;
using ni.game.gameresources;
using ni.game.logic;
using ni.game.logic.actions;
using ni.game.logic.features;
using ni.serialization;
using ni.utils;
using ni.utils.calc;
using ni.utils.math;
using ni.utils.str;
using App.Editor.Events;
using App.Jobs;
using Effects;
using MeshAnimator = ni.animation.mesh.MeshAnimator;

namespace egypt.logic.actions
{
	public class OpenGiftAction : ActionBase
	{
		/// <summary>
		/// Keys under which each tween is registered on the spawned entity's tween component.
		/// </summary>
		private static readonly Str str_moveEntityTween = Str.create ("moveEntityTween");
		private static readonly Str str_moveEntityTween2 = Str.create ("moveEntityTween2");
		private static readonly Str str_alphaTween1 = Str.create ("alphaTween1");
		private static readonly Str str_alphaTween2 = Str.create ("alphaTween2");
		private static readonly Str str_arcMotionTween = Str.create ("arcMotionTween");
		private static readonly Str str_scaleTween1 = Str.create ("scaleTween1");
		private static readonly Str str_scaleTween2 = Str.create ("scaleTween2");

		public OpenGiftAction ()
		{
		}

		public override ActionBase createInstance ()
		{
			return new OpenGiftAction ();
		}

		public override void process (FeatureBase feature, Entity entity, Callback complete)
		{
			base.process (feature, entity, complete);
			if (!EntityUtils.isEntityValid (entity)) {
				complete ();
				return;
			}

			// The cast assumes the current level object is an EELevelObject.
			EELevelObject levelObject = (EELevelObject)LevelObject.getLevelObject ();
			Str giftIndex = levelObject.getLevelString (EgyptStrings.str_giftIndex);
			if (Str.isNullOrEmpty (giftIndex)) {
				complete ();
				return;
			}

			// Gifts already flagged as found in the current gameplay mode are skipped.
			if (EgyptLogicHelper.isGiftFound (giftIndex.String)) {
				complete ();
				return;
			}

			if (checkAllConditions (entity)) {
				// The pack name appends the gift index to a fixed prefix.
				Str giftResPackName = Str.create ("giftsofpharaoh" + giftIndex);
				Entity newEntity = (new MeshAnimatorSerializer (giftResPackName)).createEntity ();
				MeshAnimationState newMAC = newEntity.GetComponent<MeshAnimationState> (MeshAnimationState.TypeIndex);
				MeshAnimator newMeshAnimator = newMAC.meshAnimator;
				newMeshAnimator.setSequence (SystemStrings.str_idle0);
				TransformComponent newTransformComponent = newEntity.GetComponent<TransformComponent> (TransformComponent.TypeIndex);
				// The model goes onto the level's grid layer at the triggering entity's position
				// and starts at a tiny scale.
				levelObject.getGridLayer ().addChild (newTransformComponent.getBaseObject ());
				TransformComponent transform2 = entity.GetComponent<TransformComponent> (TransformComponent.TypeIndex);
				newTransformComponent.setPosition (transform2.getPosition ());
				newTransformComponent.setScale (0.05f, 0.05f);

				Vector3 TMPosition = transform2.getPosition ();
				const float TMCardHandScale = 0.65f;
				// The first stage runs three tweens that share the 0.65 argument: a rise of one
				// unit at a fixed depth of -260, a scale, and a fade-in.
				Tween tmpMoveTween = EffectFactory.MoveDataEffect (newEntity, new Vector3 (TMPosition.x, TMPosition.y, -260f), new Vector3 (TMPosition.x, TMPosition.y + 1.0f, -260f), true, TMCardHandScale, null);

				EntityUtils.addTweenToTweenComponent (newEntity, str_moveEntityTween, tmpMoveTween, false);
				TweenManager.Add (tmpMoveTween);

				Tween tm1scaleTween = EffectFactory.EntityScaleEffect (newEntity, 0f, 10f, true, TMCardHandScale);
				EntityUtils.addTweenToTweenComponent (newEntity, str_scaleTween1, tm1scaleTween, false);
				TweenManager.Add (tm1scaleTween);

				Tween tmpAlphaTween1 = EffectFactory.AlphaEffect (newMeshAnimator.rendererHolder, true, 0f, 1f, TMCardHandScale, null);
				EntityUtils.addTweenToTweenComponent (newEntity, str_alphaTween1, tmpAlphaTween1, false);
				// The fade-in's completion starts the next stage, so each stage begins only after
				// the one before it finishes.
				tmpAlphaTween1.SetOnComplete (new TweenCallback (delegate
					{
						// A looping particle trail is attached just in front of the model and
						// travels with it.
						ParticlesObject particlesObject = ParticlesEffects.tail(EgyptStrings.str_achievementslights, SystemStrings.str_idle0);
						newMAC.meshAnimator.addChild(particlesObject, new Vector3(0f, 0f, 0.01f), false);
						particlesObject.transform.localScale = new Vector3(1.8f, 1.8f, 1f);
						particlesObject.loop = true;
						particlesObject.play();

						// The flight target is 0.9 units left of the camera's maximum x, at height
						// 3.5 and the same -260 depth.
						Vector3 arcMotionFinishPosition = new Vector3((CameraUtils.getMaxX() - 0.9f), 3.5f, -260);

						Tween tm2FindingTween = EffectFactory.MoveDataPositionEffect(newEntity, arcMotionFinishPosition,
							true, 2f);
						// On arrival the trail stops looping and three tweens start with a 0.4
						// argument (fade out, drop to y 0, scale); only the fade's completion
						// finishes the action.
						tm2FindingTween.SetOnComplete (new TweenCallback (delegate
							{
								particlesObject.loop = false;

								float moveTME = 0.4f;

								//fade out movement
								Tween tmp2Fade = EffectFactory.AlphaEffect(newMAC.meshAnimator.rendererHolder,
									true, 1f, 0, moveTME, null);
								EntityUtils.addTweenToTweenComponent (newEntity, str_alphaTween2, tmp2Fade, false);
								tmp2Fade.SetOnComplete (new TweenCallback (delegate
									{
										// The gift's logic variable is set to 1 and the temporary
										// model removed before completion is signalled.
										EgyptLogicHelper.setGiftVariableValue(giftIndex.String, 1);
										GameContext.GameLogic.setVariableValue(Str.create("pharaongift" + giftIndex), 1);
										EntityUtils.destroyEntity (newEntity);
										complete ();
									}));
								TweenManager.Add (tmp2Fade);

								//move statue tween
								Tween tmpMoveTween2 = EffectFactory.MoveDataEffect (newEntity, arcMotionFinishPosition,
									new Vector3(arcMotionFinishPosition.x, 0, arcMotionFinishPosition.z), true, moveTME, EaseCurves3.Calculate);

								EntityUtils.addTweenToTweenComponent (newEntity, str_moveEntityTween2, tmpMoveTween2, false);
								TweenManager.Add (tmpMoveTween2);

								// the last tweens
								Tween tm3scaleTween = EffectFactory.EntityScaleEffect (newEntity, 1f, 1.5f, true, moveTME);

								EntityUtils.addTweenToTweenComponent (newEntity, str_scaleTween2, tm3scaleTween, false);

								TweenManager.Add (tm3scaleTween);
							}));

						EntityUtils.addTweenToTweenComponent (newEntity, str_arcMotionTween, tm2FindingTween, false);
						TweenManager.Add (tm2FindingTween);
					}));
				TweenManager.Add (tmpAlphaTween1);
			} else
				complete ();
		}
	}
}
