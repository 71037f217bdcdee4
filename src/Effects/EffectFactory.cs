/*
 * Builds ready-made Tween objects for common visual effects: scale pulses, slides and arcs,
 * rotations, alpha fades, and colour shifts on renderers and text. Each factory reads the target's
 * starting state at the moment it is called and captures it in closures. It then returns either a
 * FloatTween whose callback maps the tweened value onto that captured state, or a TweenSequence
 * chaining several FloatTweens that share the same captured values. Many factories check their
 * target first and return FloatTween.GetDefault() when it is null, dead or lacks a
 * TransformComponent, so callers still get a tween. The isPooling flag is passed unchanged to the
 * tweens and sequences built from it.
 */
using UnityEngine;
using UnityEngine.UI;
using ni.animation;
using ni.game.based;
using ni.game.based.text;
using ni.utils;
using ni.utils.math;
using ni.utils.str;
using ni.utils.color;
using ScreenEvents;
using App.Cheats;
using App.Editor.Events;

namespace Effects
{
    /** Facade for Animation factories.  */
    public static class EffectFactory {
        public static readonly Str PulseScaleKey = Str.create("pulseScaleForBlockerEntityEffect");

        /** «Пульсация» — масштаб объекта меняется от 0.6 до 1.06,
         * затем (если withBounce) возвращается к 1.
         * @param target объект, который видоизменяем
         * @param duration длительность первой фазы
         * @param withBounce добавлять ли возврат от 1.06 к 1
         */
        public static Tween PulseScaleEffect(BaseObject target, bool isPooling, float duration, bool withBounce) {
            // Scale is read once here, so each tick sets the captured base times the tweened
            // factor rather than compounding. For example, a base of 2 shows 1.2 at the start,
            // 2.12 at the 1.06 peak and ends at 2. The object should be at its resting scale when
            // this is called, or the pulse settles around a different size.
            float scaleX = target.TransformDataComponent.getScaleX();
            float scaleY = target.TransformDataComponent.getScaleY();
            Tween[] steps;

            // With bounce, the effect overshoots to 1.06 over duration and then takes a fixed 0.1
            // s back to 1. Without it, a single step eases from 0.6 straight to 1 over duration.
            if (withBounce) {
                steps = new Tween[] {
                        new FloatTween(duration, 0.6f, 1.06f, EaseCurves2.EaseInOut, (object value) => {
                    float factor = (float)value;
                    // Each tick calls applyTransform after setScale, in the same order
                    // ShrinkScaleEffect uses after changing y.
                    target.TransformDataComponent.setScale(scaleX * factor, scaleY * factor);
                    target.TransformDataComponent.applyTransform();
                }, isPooling),
                        new FloatTween(0.1f, 1.06f, 1f, EaseCurves2.EaseInOut, (object value) => {
                    float factor = (float)value;
                    target.TransformDataComponent.setScale(scaleX * factor, scaleY * factor);
                    target.TransformDataComponent.applyTransform();
                }, isPooling)
                    };
            } else {
                steps = new Tween[] {
                        new FloatTween(duration, 0.6f, 1, EaseCurves2.EaseInOut, (object value) => {
                    float factor = (float)value;
                    target.TransformDataComponent.setScale(scaleX * factor, scaleY * factor);
                    target.TransformDataComponent.applyTransform();
                }, isPooling)
                    };
            }

            // The steps array is wrapped even when it holds a single tween, so both branches
            // return the same kind of sequence.
            return new TweenSequence(steps, isPooling);
        }

        /** Сдвиг объекта по оси Y: от -0.3 до исходного положения.
         */
        public static Tween ShrinkScaleEffect(BaseObject target, bool isPooling, float duration = 0.5f) {
            // baseY is the resting height captured now. Each tick writes baseY plus an offset that
            // runs from -0.3 up to 0, so the object starts 0.3 units lower and ends exactly where
            // it was when the tween was created.
            float baseY = target.TransformDataComponent.y;

            FloatTween tween = new FloatTween(duration, -0.3f, 0, EaseCurves2.EaseInOut, (object value) => {
                target.TransformDataComponent.y = baseY + (float)value;
                target.TransformDataComponent.applyTransform();
            }, isPooling);

            return new TweenSequence(tween, isPooling);
        }

        /**
         * «Загорание», «зажигание»:
         * объект появляется, увеличиваясь в размер, а затем
         * уменьшается до обычного размера, небольшой сдвиг по оси Y объекта.
         */
        public static Tween SinkEffect(BaseObject target, bool isPooling = false) {
            // Position is captured before the object is moved, so startPosition is the resting
            // spot the first step climbs back to.
            Vector3 startPosition = target.transform.localPosition;

            // The object is moved 0.3 units down at creation time, not when the tween starts. Both
            // the Unity transform and TransformDataComponent are set, so they agree before the
            // first tick.
            target.transform.localPosition = new Vector3(startPosition.x, startPosition.y - 0.3f, startPosition.z);

            target.TransformDataComponent.y = startPosition.y - 0.3f;

            Tween[] steps = new Tween[] {
                    new FloatTween(0.5f, 0f, 1f, EaseCurves.EaseOut,
                            (object value) => {
                                float progress = (float)value;
                                // progress maps 0..1 onto scale 0.6..1.06: at 0 the object is 0.6,
                                // at 0.5 it is 0.83, and at 1 it reaches the 1.06 overshoot the
                                // second step starts from. Scale here is absolute, not relative to
                                // the object's earlier scale.
                                float scale = 0.6f + 0.46f * progress;

                                target.transform.localScale = new Vector3(scale, scale, 1);
                                target.TransformDataComponent.setScale(scale, scale);

                                // offsetY goes from -0.3 to 0 with the same progress, so rising
                                // and growing finish together at the captured start position.
                                float offsetY = -0.3f + 0.3f * progress;
                                target.transform.localPosition = new Vector3(startPosition.x, startPosition.y + offsetY, startPosition.z);
                                target.TransformDataComponent.setPosition(startPosition.x, startPosition.y + offsetY);
                            }, false),
                    new FloatTween(0.1f, 1.06f, 1f, EaseCurves3.Calculate,
                            (object value) => {
                                // The second step eases the 1.06 overshoot back to an absolute
                                // scale of 1 over 0.1 s, touching only scale, not position.
                                float scale = (float)value;
                                target.transform.localScale = new Vector3(scale, scale, 1);
                                target.TransformDataComponent.setScale(scale, scale);
                            }, false)
                };

            // Both steps are built with pooling off, while the wrapping sequence uses the caller's
            // isPooling.
            return new TweenSequence(steps, isPooling);
        }


        /** 
         * "Появление из-за переднего плана" - эффект применяется к дочернему объекту "foreground"
         */
        public static Tween ForegroundEffect(BaseObject target) {
            // Only a direct lookup by the name "foreground" is made. The returned tween animates
            // that child, not target itself, and SinkEffect moves the child down as soon as it is
            // called.
            DisplayObject foreground = target.getChildByName<DisplayObject>("foreground");

            if (foreground != null) {
                return SinkEffect(foreground, false);
            } else {
                // When there is no child named "foreground", a tween from FloatTween.GetDefault() is
                // returned, so callers always receive a tween.
                return FloatTween.GetDefault();
            }
        }

        /** 
         * Тукание: битое, от 0.6 до 1.2 и обратно к 1
         */
        public static Tween ScaleXYEffect(Transform target, bool isPooling) {
            // A null Transform yields the default tween instead of a sequence, so callers need no
            // check of their own.
            if (target == null) {
                return FloatTween.GetDefault();
            }

            // Base scale is captured once. The first step goes from 0.6 to 1.2 times it over 0.5
            // s, and the second settles from 1.2 to 1 over 0.1 s. For a base of 1.5 that is 0.9,
            // then 1.8, then 1.5. The z scale is forced to 1.
            float scaleX = target.localScale.x;
            float scaleY = target.localScale.y;

            Tween[] steps = new Tween[] {
                    new FloatTween(0.5f, 0.6f, 1.2f, EaseCurves2.EaseInOut,
                            (object value) => {
                                float factor = (float)value;
                                target.localScale = new Vector3(scaleX * factor, scaleY * factor, 1);
                            }, isPooling),
                    new FloatTween(0.1f, 1.2f, 1f, EaseCurves3.Calculate,
                            (object value) => {
                                float factor = (float)value;
                                target.localScale = new Vector3(scaleX * factor, scaleY * factor, 1);
                            }, isPooling)
                };

            return new TweenSequence(steps, isPooling);
        }

        /**
         * Тукание: от 0.01 до 1
         */
        public static Tween ScaleXYDelayEffect(Transform target, bool isPooling, float duration = 0.5f) {

            Transform transform = target;
            if (transform == null) {
                return FloatTween.GetDefault();
            }

            // Base x and y are captured here. The single step grows from 0.01 of them to the full
            // base over duration, with z scale set to 1; a base of 2 starts at 0.02 and ends at 2.
            float scaleX = transform.localScale.x;
            float scaleY = transform.localScale.y;

            Tween[] steps = new Tween[] {
                    new FloatTween(duration, 0.01f, 1, EaseCurves.EaseOut,
                            (object value) => {
                                // This null test runs on every tick. A destroyed Unity object
                                // compares equal to null, so updates stop once the Transform is
                                // destroyed.
                                if (transform != null) {
                                    float factor = (float)value;
                                    transform.localScale = new Vector3(scaleX * factor, scaleY * factor, 1);
                                }
                            }, isPooling)
                };

            return new TweenSequence(steps, isPooling);
        }

        /**
         * Тукание: плавное, от 0.6 до 1
         */
        public static Tween ScaleWorldEffect(BaseObject target) {
            // The full local scale, including z, is captured. x and y are multiplied by a factor
            // running from 0.6 to 1 over 0.9 s, while z keeps its captured value. No sequence
            // wraps this tween and it is never pooled.
            Vector3 startScale = target.transform.localScale;

            return new FloatTween(0.9f, 0.6f, 1, EaseCurves.EaseOut,
                    (object value) => {
                        float factor = (float)value;
                        target.transform.localScale = new Vector3(startScale.x * factor, startScale.y * factor, startScale.z);
                    }, false);
        }

        /**
         * Тукание: плавное, от 1 до 0.01
         */
        public static Tween ScaleXYOnceEffect(Transform target, bool isPooling, float duration = 0.5f) {
            Transform transform = target;
            if (transform == null) {
                return FloatTween.GetDefault();
            }

            // The factor runs from 1 down to 0.01 of the captured scale, so the object ends nearly
            // invisible, but this code neither hides nor deactivates it.
            float scaleX = transform.localScale.x;
            float scaleY = transform.localScale.y;

            Tween[] steps = new Tween[] {
                    new FloatTween(duration, 1, 0.01f, EaseCurves.EaseOut,
                            (object value) => {
                                if (transform != null) {
                                    float factor = (float)value;
                                    transform.localScale = new Vector3(scaleX * factor, scaleY * factor, 1);
                                }
                            }, isPooling)
                };

            return new TweenSequence(steps, isPooling);
        }

        /**
         * Битое тукание сущности
         */
        public static Tween EntityScaleEffect(Entity entity, float from, float to, bool isPooling = false, float duration = 0.5f) {
            // Entities that fail EntityUtils.isEntityValid, and entities without a
            // TransformComponent, both get the default tween.
            if (!EntityUtils.isEntityValid(entity)) {
                return FloatTween.GetDefault();
            }
            TransformComponent transformData = entity.GetComponent<TransformComponent>(TransformComponent.TypeIndex);
            if (transformData == null) {
                return FloatTween.GetDefault();
            }
            // Scale is read from the component data, not the Unity transform, and from and to are
            // multipliers of it. For example, from 0.5 to 1 with a base of 2 runs 1 to 2. x and y
            // are written separately through setScaleX and setScaleY.
            float scaleX = transformData.getScaleX();
            float scaleY = transformData.getScaleY();
            // Returned as a bare FloatTween, not wrapped in a sequence.
            return new FloatTween(duration, from, to, EaseCurves2.EaseInOut, (object value) => {
                float factor = (float)value;
                transformData.setScaleX(scaleX * factor);
                transformData.setScaleY(scaleY * factor);
            }, isPooling);
        }

        /**
         * Битое тукание
         */
        public static Tween TransformScaleEffect(Transform target, float from, float to, bool isPooling = false, float duration = 0.5f) {
            Transform _transform = target;
            if (_transform == null) {
                return FloatTween.GetDefault();
            }

            // The from and to multipliers apply to the x and y captured here. z keeps its captured
            // value, unlike ScaleXYEffect, which forces it to 1.
            Vector3 startScale = _transform.localScale;

            return new FloatTween(duration, from, to, EaseCurves2.EaseInOut, (object value) => {
                if (_transform != null) {
                    float factor = (float)value;
                    _transform.localScale = new Vector3(startScale.x * factor, startScale.y * factor, startScale.z);
                }
            }, isPooling);
        }


        /**
         * Тукание с абсолютным значением масштаба
         */
        public static Tween UniformScaleEffect(Transform target, float from, float to, bool isPooling = false, float duration = 0.5f) {
            Transform _transform = target;
            if (_transform == null) {
                return FloatTween.GetDefault();
            }

            // Here from and to are absolute scales: from 0 to 2 gives local scale 0 up to (2, 2,
            // 1), whatever the object's scale was before.
            return new FloatTween(duration, from, to, EaseCurves2.EaseInOut, (object value) => {
                if (_transform != null) {
                    float scale = (float)value;
                    _transform.localScale = new Vector3(scale, scale, 1);
                }
            }, isPooling);
        }

        /**
         * Вращение вправо
         */
        public static FloatTween RotateZEffect(Transform target, bool isPooling = false, float turns = 1f, float duration = 0.8f) {
            // target must not be null, since it is dereferenced here. Euler angles are captured at
            // creation, and each tick adds value times 360 degrees to the captured z. So turns = 1
            // is one full turn and 0.5 is 180 degrees.
            Vector3 startAngles = target.localRotation.eulerAngles;
            Transform transform = target;

            return new FloatTween(duration, 0, turns, EaseCurves3.Calculate,
                    (object value) => {
                        transform.localRotation = Quaternion.Euler(startAngles.x, startAngles.y, startAngles.z + (float)value * 360);
                    }, isPooling);
        }

        /**
        * Вращение влево
        */
        public static FloatTween RotateNegZEffect(Transform target, bool isPooling = false, float turns = 1f, float duration = 0.8f) {
            Vector3 startAngles = target.localRotation.eulerAngles;
            Transform transform = target;

            return new FloatTween(duration, 0, turns, EaseCurves3.Calculate,
                    (object value) => {
                        // Same as RotateZEffect but subtracting, so the rotation runs the opposite
                        // way.
                        transform.localRotation = Quaternion.Euler(startAngles.x, startAngles.y, startAngles.z - (float)value * 360);
                    }, isPooling);
        }

        /**
         * Покачивание: поворот по оси Z от fromAngle до toAngle
         */
        public static FloatTween RotateEulerEffect(BaseObject target, float fromAngle, float toAngle, float duration = 0.8f, EaseFunction ease = null) {
            // A null ease falls back to EaseCurves3.Calculate, as in SlideEffect, AlphaEffect and
            // the renderer effects.
            if (ease == null) {
                ease = EaseCurves3.Calculate;
            }

            // Only x and y of these captured angles are used.
            Vector3 startAngles = target.transform.localRotation.eulerAngles;

            return new FloatTween(duration, fromAngle, toAngle, ease,
                    (object value) => {
                        // The z angle is set to the tweened value outright, not added to the
                        // captured z. fromAngle and toAngle are therefore absolute angles.
                        target.transform.localRotation = Quaternion.Euler(startAngles.x, startAngles.y, (float)value);
                    }, false);
        }

        /**
         * Пульсация (повышение и понижение размера объекта)
         */
        public static Tween SpinScaleEffect(BaseObject target) {
            // startScale x and y are multiplied by the eased value each tick, while z is set to 1.
            Vector3 startScale = target.transform.localScale;

            // The tween's own range is 1 to 1, so all visible motion comes from the ease function
            // ElasticEasing.EaseInOutCurve(1.2f, 0.5f).
            return new FloatTween(1.5f, 1f, 1f, global::App.Cheats.ElasticEasing.EaseInOutCurve(1.2f, 0.5f),
                    (object value) => {
                        if (target != null) {
                            float factor = (float)value;
                            target.transform.localScale = new Vector3(
                                startScale.x * factor,
                                startScale.y * factor,
                                1
                            );
                        }
                    }, false);
        }

        /**
         * Прямое перемещение в точку
         */
        public static FloatTween MovePositionEffect(Transform target, Vector3 destination, bool isPooling = false, float duration = 0.5f) {
            Transform transform = target;

            if (transform == null) {
                return FloatTween.GetDefault();
            }

            // The world position, not the local one, is captured once. Each tick interpolates
            // linearly from it toward destination with the eased progress.
            float startX = transform.position.x;
            float startY = transform.position.y;
            float startZ = transform.position.z;

            // The tween itself runs 0 to 1, while start and destination supply the coordinates, so
            // duration alone sets how long the move takes.
            return new FloatTween(duration, 0, 1, EaseCurves.EaseOut, (object value) => {
                float progress = (float)value;
                // x and y pass through NIMathUtils.roundXdigits with 2, while z is interpolated
                // without it.
                transform.position = new Vector3(
                    NIMathUtils.roundXdigits(startX + (destination.x - startX) * progress, 2),
                    NIMathUtils.roundXdigits(startY + (destination.y - startY) * progress, 2),
                    startZ + (destination.z - startZ) * progress
                );
            }, isPooling);
        }

        /**
         * Перемещение в точку по дуге
         */
        public static FloatTween HopPositionEffect(Transform target, Vector3 destination, bool isPooling = false, float duration = 0.5f) {
            Transform transform = target;

            if (transform == null) {
                return FloatTween.GetDefault();
            }

            float startX = transform.position.x;
            float startY = transform.position.y;
            float startZ = transform.position.z;

            return new FloatTween(duration, 0, 1, EaseCurves.EaseOut, (object value) => {
                float progress = (float)value;
                // Same line as MovePositionEffect, but y has 2*sin(pi*progress) subtracted. That
                // offset is zero at both ends, so the path starts and lands on the straight line.
                // At progress 0.5 the object sits 2 units below it.
                transform.position = new Vector3(
                    NIMathUtils.roundXdigits(startX + (destination.x - startX) * progress, 2),
                    NIMathUtils.roundXdigits(startY + (destination.y - startY) * progress - 2 * Mathf.Sin(Mathf.PI * progress), 2),
                    startZ + (destination.z - startZ) * progress
                );
            }, isPooling);
        }

        /**
         * Перемещение сущности в точку по дуге
         */
        public static FloatTween MoveDataPositionEffect(Entity entity, Vector3 destination, bool isPooling = false, float duration = 0.5f) {
            // Same validity and component checks as EntityScaleEffect, each giving the default
            // tween.
            if (!EntityUtils.isEntityValid(entity)) {
                return FloatTween.GetDefault();
            }

            TransformComponent transformData = entity.GetComponent<TransformComponent>(TransformComponent.TypeIndex);
            if (transformData == null) {
                return FloatTween.GetDefault();
            }

            float startX = transformData.x;
            float startY = transformData.y;
            // z is set to destination.z at creation time, before the tween runs, and is never
            // tweened; only x and y move.
            transformData.z = destination.z;

            return new FloatTween(duration, 0, 1, EaseCurves.EaseOut, (object value) => {
                float progress = (float)value;
                transformData.x = NIMathUtils.roundXdigits(startX + (destination.x - startX) * progress, 2);
                // Same downward sine offset as HopPositionEffect, written to the component's x and
                // y fields rather than a Transform. For example, from (0,0) to (4,0), at progress
                // 0.5 x is 2 and y is -2.
                transformData.y = NIMathUtils.roundXdigits(startY + (destination.y - startY) * progress - 2 * Mathf.Sin(Mathf.PI * progress), 2);
            }, isPooling);
        }

        /**
         * Перемещение сущности в точку по дуге со смещением по обеим осям
         */
        public static FloatTween HopDataPositionEffect(Entity entity, Vector3 destination, bool isPooling = false, float duration = 0.5f) {
            if (!EntityUtils.isEntityValid(entity)) {
                return FloatTween.GetDefault();
            }

            TransformComponent transformData = entity.GetComponent<TransformComponent>(TransformComponent.TypeIndex);
            if (transformData == null) {
                return FloatTween.GetDefault();
            }

            float startX = transformData.x;
            float startY = transformData.y;
            // As in MoveDataPositionEffect, z jumps to the destination depth immediately.
            transformData.z = destination.z;

            return new FloatTween(duration, 0, 1, EaseCurves.EaseOut, (object value) => {
                float progress = (float)value;
                // x also has 1.5*sin(pi*progress) subtracted, so the arc bows along both axes.
                // From (0,0) to (4,0), the point at progress 0.5 is (0.5, -2), and both offsets
                // vanish at 0 and 1.
                transformData.x = NIMathUtils.roundXdigits(startX + (destination.x - startX) * progress - 1.5f * Mathf.Sin(Mathf.PI * progress), 2);
                transformData.y = NIMathUtils.roundXdigits(startY + (destination.y - startY) * progress - 2 * Mathf.Sin(Mathf.PI * progress), 2);
            }, isPooling);
        }

        /**
         * Плавное перемещение
         */
        public static Tween SlideEffect(Transform target, Vector2 from,
                Vector2 to, bool isPooling = false, float duration = 0.5f, EaseFunction ease = null) {
            if (ease == null) {
                ease = EaseCurves3.Calculate;
            }

            // from and to are used as given rather than read from the transform, so the object
            // jumps to from on the first tick. Each tick rereads the current z and keeps it.
            Vector2 start = from;
            Vector2 end = to;
            Transform _transform = target;

            return new FloatTween(duration, 0f, 1f, ease, (object value) => {
                float progress = (float)value;
                _transform.position = new Vector3(
                    NIMathUtils.roundXdigits(start.x + (end.x - start.x) * progress, 2),
                    NIMathUtils.roundXdigits(start.y + (end.y - start.y) * progress, 2),
                    _transform.position.z
                );
            }, isPooling);
        }

        /**
         * Плавная смена альфы объекта
         */
        public static Tween AlphaEffect(IAlphable target, bool isPooling,
                float fromAlpha, float toAlpha, float duration = 0.5f, EaseFunction ease = null) {
            if (ease == null) {
                ease = EaseCurves3.Calculate;
            }

            // The value goes straight to setAlpha. The null test is on the reference captured at
            // creation and runs on every tick.
            return new FloatTween(duration, fromAlpha, toAlpha, ease, (object value) => {
                if (target != null) {
                    target.setAlpha((float)value);
                }
            }, isPooling);
        }

        /**
         * Меняет альфу и яркость цвета текста туда и обратно.
         */
        public static Tween TextColorEffect(TextObjectTMP textObject, bool isPooling, float duration = 0.5f, EaseFunction ease = null) {
            if (ease == null) {
                ease = EaseCurves3.Calculate;
            }

            // Colour and its HSV form are read once, so each cycle returns to the colour the text
            // had when this was called, overwriting any change made to it meanwhile.
            Color color = textObject.getTextMesh().color;
            Vector3 hsb = ColorUtil.rgb2hsv(color);
            float baseAlpha = color.a;
            float halfAlpha = 0.5f * baseAlpha;
            // alphaDelta is minus half the base alpha and brightnessDelta is minus 0.3 times the
            // base brightness. Progress 0 therefore means 1.3 times the brightness at full base
            // alpha, and progress 1 means base brightness at half alpha. With brightness 0.5 and
            // alpha 1, that is 0.65 and 1 at 0, then 0.5 and 0.5 at 1.
            float alphaDelta = halfAlpha - baseAlpha;
            float startBrightness = hsb.z * 1.3f;
            float brightness = hsb.z;
            float brightnessDelta = brightness - startBrightness;

            // Each step takes half of duration. The first runs progress 0 to 1 and the second 1 to
            // 0 with the same formula, so each loop ends on its start colour.
            Tween[] steps = new Tween[]{
                        new FloatTween(duration / 2, 0, 1, ease, (object value) => {
                            if (textObject != null)
                            {
                                float progress = (float)value;
                                // Hue and saturation stay at the captured values; only brightness
                                // and alpha move.
                                Color current = ColorUtil.hsv2rgb(hsb.x, hsb.y, startBrightness + brightnessDelta * progress);
                                current.a = baseAlpha + alphaDelta * progress;
                                textObject.getTextMesh().color = current;
                            }
                        }, isPooling),
                        new FloatTween(duration / 2, 1, 0, ease, (object value) => {
                            if (textObject != null)
                            {
                                float progress = (float)value;
                                Color current = ColorUtil.hsv2rgb(hsb.x, hsb.y, startBrightness + brightnessDelta * progress);
                                current.a = baseAlpha + alphaDelta * progress;
                                textObject.getTextMesh().color = current;
                            }
                        }, isPooling)
                    };

            // The sequence is set looping, as are the other there-and-back sequences in this
            // class.
            return new TweenSequence(steps, isPooling).SetLooping(true);
        }

        /**
         * Плавно меняем "черную" яркость перса (компонента B в HSBA).
         */
        public static Tween RendererAlphaEffect(RendererHolder renderer,
                bool isPooling, float from, float to, float duration = 0.5f, EaseFunction ease = null) {
            if (ease == null) {
                ease = EaseCurves3.Calculate;
            }

            // Only the third component of the base HSBA is replaced with the tweened value. The
            // other three are reread each tick, so changes made to them elsewhere are kept.
            return new FloatTween(duration, from, to, ease, (object value) => {
                if (renderer != null) {
                    Vector4 hsba = renderer.getHSBA();
                    renderer.setHSBA(new Vector4(hsba.x, hsba.y, (float)value, hsba.w));
                }
            }, isPooling);
        }

        /**
         * Плавно задаём effect HSBA перса пропорционально текущему значению
         */
        public static Tween HsbaEffect(RendererHolder renderer, bool isPooling, Vector3 target,
                float from, float to, float duration = 0.5f, EaseFunction ease = null) {
            if (ease == null) {
                ease = EaseCurves3.Calculate;
            }

            // The base HSBA is read once, only for its w; the method writes the effect HSBA, not
            // the base one.
            Vector4 hsba = renderer.getHSBA();

            return new FloatTween(duration, from, to, ease, (object value) => {
                float progress = (float)value;
                // Each channel is target times progress, so from 0 to 1 fades the effect in from
                // zero to target, and from 1 to 0 takes it out. For example, target (0, 0, 0.4) at
                // progress 0.5 gives (0, 0, 0.2, w).
                renderer.setEffectHSBA(new Vector4(
                                target.x * progress,
                                target.y * progress,
                                target.z * progress,
                                hsba.w)
                );
            }, isPooling);
        }

        /**
         * Плавно меняем 'Hue', 'Saturation', 'Value' текстуры перса
         * target - значения, которые будут применены при значении 1
         */
        public static Tween HsbaLerpEffect(RendererHolder renderer, bool isPooling, Vector3 target,
                float from, float to, float duration = 0.5f, EaseFunction ease = null) {
            if (ease == null) {
                ease = EaseCurves3.Calculate;
            }

            // The base HSBA captured here is the start of a linear blend toward target for the
            // first three channels, while w keeps its captured value. For example, brightness 0.2
            // toward target 1 is 0.6 at progress 0.5.
            Vector4 startHsba = renderer.getHSBA();

            return new FloatTween(duration, from, to, ease, (object value) => {
                float progress = (float)value;
                renderer.setHSBA(new Vector4(
                                startHsba.x + (target.x - startHsba.x) * progress,
                                startHsba.y + (target.y - startHsba.y) * progress,
                                startHsba.z + (target.z - startHsba.z) * progress,
                                startHsba.w)
                );
            }, isPooling);
        }

        /**
         * Плавно меняем effect RGBT перса
         */
        public static Tween RgbtEffect(RendererHolder renderer, bool isPooling, Vector4 target,
                float from, float to, float duration = 0.5f, EaseFunction ease = null) {
            if (ease == null) {
                ease = EaseCurves3.Calculate;
            }

            // Start values come from the base RGBT but are written to the effect RGBT each tick.
            // x, y and z are lerped toward target, and the captured start w is kept.
            Vector4 startRgbt = renderer.getRGBT();
            Vector4 endRgbt = target;

            return new FloatTween(duration, from, to, ease, (object value) => {
                float progress = (float)value;
                renderer.setEffectRGBT(new Vector4(
                                startRgbt.x + (endRgbt.x - startRgbt.x) * progress,
                                startRgbt.y + (endRgbt.y - startRgbt.y) * progress,
                                startRgbt.z + (endRgbt.z - startRgbt.z) * progress,
                                startRgbt.w)
                );
            }, isPooling);
        }

        /**
         * Битое тукание с затуханием
         */
        public static Tween FadeOutEffect(EntityBase entity, bool isPooling) {
            // Liveness here is checked through isAlive on EntityBase rather than
            // EntityUtils.isEntityValid.
            if (entity == null || !entity.isAlive()) {
                return FloatTween.GetDefault();
            }
            TransformComponent transformData = entity.GetComponent<TransformComponent>(TransformComponent.TypeIndex);
            if (transformData == null) {
                return FloatTween.GetDefault();
            }
            // view is the BaseObject behind the component; its rendererHolder is what the fade
            // writes to.
            BaseObject view = transformData.getBaseObject();
            float scaleX = transformData.getScaleX();
            float scaleY = transformData.getScaleY();
            // Whether a renderer exists is decided once here; if none is attached at creation, no
            // alpha change is made for the whole tween.
            bool hasRenderer = view.rendererHolder != null;

            // A single 0.5 s step grows the entity from 0.6 to 1.2 times its captured base scale,
            // and the sequence does not loop.
            Tween[] steps = new Tween[]{
                        new FloatTween(0.5f, 0.6f, 1.2f, EaseCurves2.EaseInOut, (object value) => {
                            float factor = (float)value;
                            if (transformData != null)
                            {
                                transformData.setScaleX(scaleX * factor);
                                transformData.setScaleY(scaleY * factor);
                            }
                            else
                            {
                                view.transform.localScale = new Vector3(scaleX * factor, scaleY * factor, 1);
                            }
                            if (hasRenderer)
                            {
                                // Alpha follows the scale factor: 1 at 0.6, 0.525 at 0.9 and 0.05
                                // at 1.2. The entity thus fades almost fully out while growing.
                                // Only the fourth HSBA component is changed.
                                float alpha = 1f - 0.95f * ((factor - 0.6f) / 0.6f);
                                Vector4 hsba = view.rendererHolder.getHSBA();
                                view.rendererHolder.setHSBA(new Vector4(hsba.x, hsba.y, hsba.z, alpha));
                            }
                        }, isPooling)
                    };

            return new TweenSequence(steps, isPooling);
        }

        /**
         * Битое тукание с изменением прозрачности
         */
        public static Tween FadeInEffect(EntityBase entity, float from, float to, bool changeAlpha, bool isPooling) {
            if (entity == null || !entity.isAlive()) {
                return FloatTween.GetDefault();
            }
            TransformComponent transformData = entity.GetComponent<TransformComponent>(TransformComponent.TypeIndex);

            if (transformData == null) {
                return FloatTween.GetDefault();
            }
            float scaleX = transformData.getScaleX();
            float scaleY = transformData.getScaleY();
            BaseObject view = transformData.getBaseObject();
            // fadeAlpha needs both the caller's flag and a renderer present at creation.
            bool fadeAlpha = changeAlpha && view.rendererHolder != null;

            // The first step grows from from to 5% past to over 0.5 s, and the second settles from
            // there back to to over 0.1 s. Both multiply the captured base scale.
            Tween[] steps = new Tween[]{
                           new FloatTween(0.5f, from, to * 1.05f, EaseCurves2.EaseInOut, (object value) =>
                            {
                                float factor = (float)value;
                                transformData.setScaleX(scaleX * factor);
                                transformData.setScaleY(scaleY * factor);
                                // The to != from test avoids dividing by zero when the range is
                                // empty; alpha is then left untouched.
                                if (fadeAlpha && to != from)
                                {
                                    // Alpha is the factor's position within from..to. With from
                                    // 0.5 and to 1, it is 0 at the start, 1 at 1 and 1.1 at the
                                    // 1.05 overshoot. It then returns to 1 as the second step
                                    // settles on to.
                                    float alpha = (factor - from) / (to - from);
                                    view.rendererHolder.setAlpha(alpha);
                                }
                            }, isPooling),
                           new FloatTween(0.1f, to * 1.05f, to, EaseCurves2.EaseInOut, (object value) =>
                            {
                                float factor = (float)value;
                                if (transformData != null)
                                {
                                    transformData.setScaleX(scaleX * factor);
                                    transformData.setScaleY(scaleY * factor);
                                }
                                else
                                {
                                    transformData.getBaseObject().transform.localScale = new Vector3(scaleX * factor, scaleY * factor, 1);
                                }
                                if (fadeAlpha && to != from)
                                {
                                    float alpha = (factor - from) / (to - from);
                                    view.rendererHolder.setAlpha(alpha);
                                }
                            }, isPooling),
                       };

            return new TweenSequence(steps, isPooling);
        }

        /**
         * Плавное перемещение данных трансформа сущности из точки from в точку to
         */
        public static Tween MoveDataEffect(EntityBase entity, Vector3 from, Vector3 to,
                bool isPooling = false, float duration = 0.5f, EaseFunction ease = null) {
            // The ease default here is EaseCurves2.EaseInOut, unlike the EaseCurves3.Calculate
            // default used elsewhere.
            Vector3 start = from;
            if (ease == null) {
                ease = EaseCurves2.EaseInOut;
            }
            if (entity == null || !entity.isAlive()) {
                return FloatTween.GetDefault();
            }
            TransformComponent transformData = entity.GetComponent<TransformComponent>(TransformComponent.TypeIndex);
            if (transformData == null) {
                return FloatTween.GetDefault();
            }
            // Position is start plus value times delta. With from (0,0,0) and to (2,4,0) at value
            // 0.5, the entity is at (1,2,0). z is tweened too, and from is used as given, so the
            // entity jumps there on the first tick.
            Vector3 delta = to - start;

            Tween[] steps = new Tween[]{
                        new FloatTween(duration, 0f, 1f, ease,
                            (object value) =>
                            {
                                transformData.setPosition(start + ((float)value * delta));
                            }, isPooling)
                    };

            return new TweenSequence(steps, isPooling);
        }

        /**
         * Тукание 1 → 1.2 → 1
         */
        public static Tween DoubleScaleEffect(EntityBase entity, bool isPooling) {
            if (entity == null || !entity.isAlive()) {
                return FloatTween.GetDefault();
            }
            TransformComponent transformData = entity.GetComponent<TransformComponent>(TransformComponent.TypeIndex);

            if (transformData == null) {
                return FloatTween.GetDefault();
            }
            float scaleX = transformData.getScaleX();
            float scaleY = transformData.getScaleY();

            // Each step lasts 0.5 s, going up from 1 to 1.2 times the captured base and back. The
            // sequence is set looping, so one cycle takes 1 s.
            Tween[] steps = new Tween[]{
                        new FloatTween(0.5f, 1f, 1.2f, EaseCurves2.EaseInOut, (object value) =>
                            {
                                float factor = (float)value;
                                transformData.setScaleX(scaleX * factor);
                                transformData.setScaleY(scaleY * factor);
                            }, isPooling),
                        new FloatTween(0.5f, 1.2f, 1f, EaseCurves2.EaseInOut, (object value) =>
                            {
                                float factor = (float)value;
                                transformData.setScaleX(scaleX * factor);
                                transformData.setScaleY(scaleY * factor);
                            }, isPooling)
                    };

            return new TweenSequence(steps, isPooling).SetLooping(true);
        }

        /**
         * Тукание масштаба сущности от normalScale к peakScale и обратно
         */
        public static Tween DoubleScaleDataEffect(Entity entity, bool isPooling, float normalScale = 1f, float peakScale = 1.2f, float duration = 1) {
            if (!EntityUtils.isEntityValid(entity)) {
                return FloatTween.GetDefault();
            }

            TransformComponent transformData = entity.GetComponent<TransformComponent>(TransformComponent.TypeIndex);
            if (transformData == null) {
                return FloatTween.GetDefault();
            }
            float scaleX = transformData.getScaleX();
            float scaleY = transformData.getScaleY();

            // duration covers a full up-and-down cycle, with each step taking half. With the
            // defaults, a base scale of 2 goes to 2.4 in 0.5 s and back to 2 in 0.5 s, looping.
            Tween[] steps = new Tween[] {
                    new FloatTween(duration / 2f, normalScale, peakScale, EaseCurves2.EaseInOut, (object value) => {
                        float factor = (float)value;
                        transformData.setScaleX(scaleX * factor);
                        transformData.setScaleY(scaleY * factor);
                    }, isPooling),
                    new FloatTween(duration / 2f, peakScale, normalScale, EaseCurves2.EaseInOut, (object value) => {
                        float factor = (float)value;
                        transformData.setScaleX(scaleX * factor);
                        transformData.setScaleY(scaleY * factor);
                    }, isPooling),
                };

            return new TweenSequence(steps, isPooling).SetLooping(true);
        }

        /**
         * Тукание масштаба от normalScale к peakScale и обратно
         *
         * @param normalScale Обычное значение (по умолчанию 1)
         * @param peakScale Максимальное значение (по умолчанию 1.2)
         * @param duration Общая длительность (по умолчанию 1)
         */
        public static Tween StretchEffect(Transform target, bool isPooling, float normalScale = 1f, float peakScale = 1.2f, float duration = 1) {
            Transform transform = target;
            if (transform == null) {
                return FloatTween.GetDefault();
            }

            // Same looping cycle as DoubleScaleDataEffect, but on a Transform's local scale, with
            // z kept at its captured value and a null test on each tick.
            Vector3 startScale = transform.localScale;
            Tween[] steps = new Tween[] {
                    new FloatTween(duration / 2f, normalScale, peakScale, EaseCurves2.EaseInOut,
                            (object value) => {
                                if (transform != null) {
                                    float factor = (float)value;
                                    transform.localScale = new Vector3(startScale.x * factor, startScale.y * factor, startScale.z);
                                }
                            }, isPooling),
                    new FloatTween(duration / 2f, peakScale, normalScale, EaseCurves2.EaseInOut,
                            (object value) => {
                                if (transform != null) {
                                    float factor = (float)value;
                                    transform.localScale = new Vector3(startScale.x * factor, startScale.y * factor, startScale.z);
                                }
                            }, isPooling),
                };

            return new TweenSequence(steps, isPooling).SetLooping(true);
        }

        /**
         * Битое тукание
         */
        public static Tween StretchDataEffect(EntityBase entity, bool isPooling) {
            if (entity == null || !entity.isAlive()) {
                return FloatTween.GetDefault();
            }
            TransformComponent transformData = entity.GetComponent<TransformComponent>(TransformComponent.TypeIndex);

            if (transformData == null) {
                return FloatTween.GetDefault();
            }
            float scaleX = transformData.getScaleX();
            float scaleY = transformData.getScaleY();

            // Two 0.1 s steps go up to 1.4 times the base and back, with no looping, giving a
            // quick 0.2 s pop.
            Tween[] steps = new Tween[] {
                    new FloatTween(0.1f, 1f, 1.4f, EaseCurves2.EaseInOut, (object value) =>
                            {
                                float factor = (float)value;
                                transformData.setScaleX(scaleX * factor);
                                transformData.setScaleY(scaleY * factor);
                            },
                            isPooling),
                    new FloatTween(0.1f, 1.4f, 1f, EaseCurves2.EaseInOut, (object value) =>
                            {
                                float factor = (float)value;
                                transformData.setScaleX(scaleX * factor);
                                transformData.setScaleY(scaleY * factor);
                            },
                            isPooling)
                };

            return new TweenSequence(steps, isPooling);
        }

        /**
         * Тукание с адаптацией по размеру объекта
         */
        public static Tween TripleScaleEffect(EntityBase entity, bool isPooling) {
            if (entity == null || !entity.isAlive()) {
                return FloatTween.GetDefault();
            }

            TransformComponent transformData = entity.GetComponent<TransformComponent>(TransformComponent.TypeIndex);
            if (transformData == null) {
                return FloatTween.GetDefault();
            }

            float scaleX = transformData.getScaleX();
            float scaleY = transformData.getScaleY();

            // These defaults apply when the larger side of the bounds is at most 1 unit.
            float minScale = 0.8f;
            float maxScale = 1.1f;

            // The larger side of the view's calculateMaxAABB bounds sets the scales, so the
            // squeeze is 0.2 units and the swell 0.1 units of absolute size. Width 2 gives 0.9 and
            // 1.05; width 4 gives 0.95 and 1.025. Equal sides take the height branch.
            Bounds bounds = transformData.getBaseObject().calculateMaxAABB();
            float width = bounds.max.x - bounds.min.x;
            float height = bounds.max.y - bounds.min.y;

            if (width > height) {
                if (width > 1) {
                    minScale = (width - 0.2f) / width;
                    maxScale = (width + 0.1f) / width;
                }
            } else {
                if (height > 1) {
                    minScale = (height - 0.2f) / height;
                    maxScale = (height + 0.1f) / height;
                }
            }

            // Three steps total 0.4 s: squeeze from 1 to minScale in 0.1 s, swell to maxScale in
            // 0.2 s, then settle back to 1 in 0.1 s.
            Tween[] steps = new Tween[] {
                    new FloatTween(0.1f, 1f, minScale, EaseCurves2.EaseInOut, (object value) =>
                            {
                                float factor = (float)value;
                                transformData.setScaleX(scaleX * factor);
                                transformData.setScaleY(scaleY * factor);
                            }, isPooling),
                    new FloatTween(0.2f, minScale, maxScale, EaseCurves2.EaseInOut, (object value) =>
                            {
                                float factor = (float)value;
                                transformData.setScaleX(scaleX * factor);
                                transformData.setScaleY(scaleY * factor);
                            }, isPooling),
                    new FloatTween(0.1f, maxScale, 1.0f, EaseCurves2.EaseInOut, (object value) =>
                            {
                                float factor = (float)value;
                                transformData.setScaleX(scaleX * factor);
                                transformData.setScaleY(scaleY * factor);
                            }, isPooling)
                };

            return new TweenSequence(steps, isPooling);
        }

        /**
         * Вспышка яркости (effect HSBA) объекта
         */
        public static Tween GlowEffect(BaseObject target, bool isPooling) {
            if (target == null) {
                return FloatTween.GetDefault();
            }

            // GlowRendererEffect handles a null rendererHolder by returning FloatTween.GetDefault(), so
            // this method returns a tween in every case.
            return GlowRendererEffect(target.rendererHolder, isPooling);
        }

        /**
         * Вспышка яркости (effect HSBA): от 0 до 0.4 и обратно
         */
        public static Tween GlowRendererEffect(RendererHolder renderer, bool isPooling) {
            if (renderer == null) {
                return FloatTween.GetDefault();
            }

            // One 0.5 s step raises the effect brightness from 0 to 0.4 and a second lowers it
            // back. With looping set, each flash takes 1 s.
            Tween[] steps = new Tween[] {
                    new FloatTween(0.5f, 0f, 0.4f, EaseCurves2.EaseInOut,
                            (object value) => {
                                // The effect HSBA is reread every tick and only its third
                                // component is replaced, so x, y and w keep whatever values they
                                // hold at that moment.
                                Vector4 hsba = renderer.getEffectHSBA();
                                renderer.setEffectHSBA(
                                        new Vector4(hsba.x, hsba.y, (float)value, hsba.w)
                                    );
                            }, isPooling),
                    new FloatTween(0.5f, 0.4f, 0f, EaseCurves2.EaseInOut,
                            (object value) => {
                                Vector4 hsba = renderer.getEffectHSBA();
                                renderer.setEffectHSBA(
                                        new Vector4(hsba.x, hsba.y, (float)value, hsba.w)
                                    );
                            }, isPooling)
                };

            return new TweenSequence(steps, isPooling).SetLooping(true);
        }
    }
}
