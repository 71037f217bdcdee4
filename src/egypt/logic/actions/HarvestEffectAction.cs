/*
 * Flies a harvested entity to the main UI icon matching its role, then fades it out before
 * completing. The destination is looked up once per role and cached in a static dictionary shared
 * by all instances. On arrival an alpha fade runs, and only its end calls complete; an entity with
 * no destination completes at once.
 */
using System.Collections.Generic;
using ni;
using ni.game;
using ni.game.logic.actions;
using ni.game.based;
using ni.game.logic.features;
using ni.utils;
using ni.utils.str;
using ni.serialization;
using ni.game.logic;
using ni.utils.math;
using ni.game.logic.workqueue;
using App.Cheats;
using App.Editor.Events;
using App.Jobs;
using Effects;
using System;
using ni.events;
using ni.game.spots;
using ni.utils.calc;
using ScreenEvents;
using UnityEngine;
using ni.animation.mesh;
using ni.game.units;
using egypt;

namespace egypt.logic.actions
{
    public class HarvestEffectAction : ActionBase
    {
        public HarvestEffectAction()
        {
        }

        public override ActionBase createInstance()
        {
            return new HarvestEffectAction();
        }
        
        public override void process( FeatureBase feature, Entity entity, Callback complete)
        {
			base.process(feature, entity, complete);

            MeshAnimatorObject destinationObj = null;

            Str role = EntityUtils.getRole(entity);

            // Misses are cached too, so a role whose icon isn't found is not looked up again.
            if (myRoleFinishObjectDictionary.ContainsKey(role))
            {
                destinationObj = myRoleFinishObjectDictionary[role];
            }
            else
            {
                int underscoreIndex = role.String.IndexOf("_");

                if (underscoreIndex >= 0)
                {
                    // The role's text before the first underscore plus "Icon" names the UI child;
                    // for example "wood_small" looks up "woodIcon". A role without an underscore
                    // caches null.
                    string parentIconName = role.String.Substring(0, underscoreIndex) + "Icon";
                    destinationObj = EgyptBootManager.myLevelMainUIWindow.getChildByName<MeshAnimatorObject>(parentIconName);
                }

                myRoleFinishObjectDictionary.Add(role, destinationObj);
            }
            if (destinationObj != null)
            {
                TransformComponent tdc = entity.GetComponent<TransformComponent>(TransformComponent.TypeIndex);

                // A scale tween plays first; when it ends, a stretch effect takes over on the same
                // transform.
                Tween trainingTween = EffectFactory.EntityScaleEffect(entity, 1f, 0.7f, true, 0.2f);

                trainingTween.SetOnComplete(
                    delegate
                    {
                        Tween pulseTween = EffectFactory.StretchEffect(tdc.getBaseObject().transform, true, 1f, 1.2f, 1f);
                        EntityUtils.addTweenToTweenComponent(entity, str_pulseTween, pulseTween);
                        TweenManager.Add(pulseTween);
                    }
                );

                EntityUtils.addTweenToTweenComponent(entity, str_scaleTween, trainingTween);
                TweenManager.Add(trainingTween);

                Vector3 destiationWorldPos = destinationObj.transform.position;
                // Only x and y come from the UI icon; z is fixed at -260.
                Tween arcMotionTween = EffectFactory.HopDataPositionEffect(entity, new Vector3(destiationWorldPos.x, destiationWorldPos.y, -260), true, 1f);

                arcMotionTween.SetOnComplete(
                    delegate
                    {
                        Tween alphaTween = EffectFactory.AlphaEffect(tdc.getBaseObject().rendererHolder, true, 1f, 0f, 0.13f, null);
                        EntityUtils.addTweenToTweenComponent(entity, str_alphaTween, alphaTween);

                        alphaTween.SetOnComplete(
                            delegate
                            {
                                // complete is delayed until the fade ends, so callers see the
                                // action finish only after the whole animation.
                                complete();
                            }
                        );

                        TweenManager.Add(alphaTween);
                    }
                );

                EntityUtils.addTweenToTweenComponent(entity, str_arcMotionTween, arcMotionTween);
                TweenManager.Add(arcMotionTween);
            }
            else
            {
				complete();
            }
        }

        //!Members
        static readonly Str str_arcMotionTween = Str.create("arcMotionTween");
        static readonly Str str_pulseTween = Str.create("pulseTween");
        static readonly Str str_scaleTween = Str.create("scaleTween");
        static readonly Str str_alphaTween = Str.create("alphaTween");

        /// <summary>
        /// Static cache keyed by role, kept for the life of the program and shared by every
        /// instance.
        /// </summary>
        static Dictionary<Str, MeshAnimatorObject> myRoleFinishObjectDictionary = new Dictionary<Str, MeshAnimatorObject>();
    }
}
