/*
 * Starts a timed visual tween, either a brightness pulse or a scale pulse, on an entity whose
 * conditions pass. The tween is stored in the entity's tween component under the effect name,
 * handed to TweenManager, and stopped by a SecondaryTicker job after the configured duration.
 * complete is called straight away, so the next action in a list does not wait for the effect to
 * end.
 */
using App.Editor.Events;
using App.Jobs;
using Effects;
using ni.events;
using ni.game.based;
using ni.game.logic.features;
using ni.serialization;
using ni.utils;
using ni.utils.str;
using UnityEngine;

namespace ni.game.logic.actions
{
    public class AddTweenEffectAction : ActionBase
    {
        public static readonly Str str_pulseBrightness = Str.create("pulseBrightness");
        public static readonly Str str_pulseScale = Str.create("pulseScale");
        private int myDuration = 0;
        private string myEffect = string.Empty;

        public AddTweenEffectAction() : base()
        {
        }

        public override ActionBase createInstance()
        {
            return new AddTweenEffectAction();
        }

        public override void loadFromJson(JsonSerializer actionJson)
        {
            base.loadFromJson(actionJson);

            // The duration defaults to 1000 and is passed as the ticker delay; an effect name
            // other than pulseBrightness or pulseScale makes process do nothing except call
            // complete.
            myDuration = actionJson.getInt("duration", 1000);
            myEffect = actionJson.getString("effect", string.Empty);
        }

        public override void process(FeatureBase feature, Entity entity, Callback complete)
        {
            base.process(feature, entity, complete);

            if (!EntityUtils.isEntityValid(entity))
            {
                complete();
                return;
            }

            if (checkAllConditions(entity))
            {
                switch (myEffect)
                {
                    case "pulseBrightness":
                        {
                            TransformComponent viewComponent = entity.GetComponent<TransformComponent>(TransformComponent.TypeIndex);
                            // The glow is applied to the TransformComponent's base object, so an
                            // entity without that component gets no effect.
                            if (viewComponent != null)
                            {
                                Tween pulseBrightnessTween = EffectFactory.GlowEffect(viewComponent.getBaseObject(), false);
                                EntityUtils.addTweenToTweenComponent(entity, str_pulseBrightness, pulseBrightnessTween);
                                TweenManager.Add(pulseBrightnessTween);
                                Job job = GameContext.SecondaryTicker.Add(myDuration, delegate
                                {
                                    if (pulseBrightnessTween != null)
                                    {
                                        pulseBrightnessTween.Complete(false);
                                        pulseBrightnessTween.destroy();
                                    }
                                }, "stopPulseBrightnessJob");
                                // If the object is destroyed before the timer fires, the pending
                                // stop job is cancelled, and the tween is completed and destroyed
                                // here instead.
                                viewComponent.getBaseObject().addDestroyHandler(delegate
                                {
                                    GameContext.SecondaryTicker.Cancel(job);
                                    if (pulseBrightnessTween != null)
                                    {
                                        pulseBrightnessTween.Complete(false);
                                        pulseBrightnessTween.destroy();
                                    }
                                });
                            }

                            break;
                        }

                    case "pulseScale":
                        {
                            // The scale pulse is built from the entity itself, so no
                            // TransformComponent is needed; unlike the brightness branch, its stop
                            // job also removes the tween from TweenManager, and no destroy handler
                            // is registered.
                            Tween pulseScaleTween = EffectFactory.DoubleScaleDataEffect(entity, true, 1f, 0.8f, 1f);
                            EntityUtils.addTweenToTweenComponent(entity, str_pulseScale, pulseScaleTween);
                            TweenManager.Add(pulseScaleTween);
                            GameContext.SecondaryTicker.Add(myDuration, delegate
                            {
                                if (pulseScaleTween != null)
                                {
                                    pulseScaleTween.Complete(false);
                                    TweenManager.Remove(pulseScaleTween);
                                    pulseScaleTween.destroy();
                                }
                            }, "stopPulseScaleJob");
                            break;
                        }
                }
            }

            complete();
        }

    }
}
