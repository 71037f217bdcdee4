/*
 * Builds, restores and saves editor entities that wrap a mesh or spline animator. A constructor
 * captures the animator name and optional start settings, either passed in or read from JSON, and
 * createEntity creates the animator through AnimatorRegistry, sets up the entity's components and
 * applies those settings. unSerialize reads a saved object onto that entity, and serialize writes
 * it back, leaving out values equal to the defaults unSerialize assumes. Both directions store
 * scale and angles relative to header values from TransformComponent.getHeaderInfo, and both read
 * the base object set on the transform, so they need the entity built first.
 */
using CommandQueues;
using ni.game.based;
using Serialization.Values;
using ni.animation;
using ni.animation.mesh;
using App.Editor.Events;
using App.Jobs;
using App.Cheats;
using ni.game;
using ni.game.logic;
using ni.utils.math;
using ni.utils.str;
using UnityEngine;

namespace ni.serialization
{
    public class MeshAnimatorSerializer : CommonSerializer
    {
        /// <summary>
        /// The animator created by createEntity, or the one taken from the transform in
        /// unSerialize; getMeshAnimator returns it.
        /// </summary>
        private BaseObject myMeshAnimator;

        private readonly Str myMeshAnimatorObjectName;
        /// <summary>
        /// Localized display name that createEntity gives to EntityNameIndex.TargetName; only the
        /// JSON constructor sets it, from "name.locale".
        /// </summary>
        private readonly Str myMeshAnimatorObjectNameLocale = Str.Empty;
        private readonly Str mySequenceName;
        /// <summary>
        /// Start FPS; createEntity applies it only when it is above 0, so the default 0 keeps
        /// whatever FPS the sequence already uses.
        /// </summary>
        private readonly int mySequenceFps;
        private readonly int myLayerNumber;
        /// <summary>
        /// Camera index used when none is given; serialize skips the "camera" key when the index
        /// equals 6, and both readers default to 6.
        /// </summary>
        private readonly int myCameraIndex = 6;
        private readonly bool myStopAnimation;
        /// <summary>
        /// Defaults to true, which matches serialize, since it writes the key only when the value
        /// is false.
        /// </summary>
        public readonly bool myUseAlphaWithCollider = true;

        private readonly bool myUseTiling;
        private readonly float myTilingScaleX;
        private readonly float myTilingScaleY;

        /// <summary>
        /// True unless the JSON constructor reads false; even then, createEntity still enables the
        /// object while the editor runs.
        /// </summary>
        private readonly bool myEnableAtRuntime = true;

        /// <summary>
        /// Set only by the JSON constructor and passed to setSequence as its force flag, so the
        /// other constructors leave it false.
        /// </summary>
        private readonly bool myForceSwitchingSequence;

        public MeshAnimatorSerializer(Str meshAnimatorObjectName)
        {
            myMeshAnimatorObjectName = meshAnimatorObjectName;
        }

        public MeshAnimatorSerializer(Str meshAnimatorObjectName, Str sequenceName)
        {
            myMeshAnimatorObjectName = meshAnimatorObjectName;
            mySequenceName = sequenceName;
        }

        public MeshAnimatorSerializer(Str meshAnimatorObjectName, Str sequenceName, int layerNumber)
        {
            myMeshAnimatorObjectName = meshAnimatorObjectName;
            mySequenceName = sequenceName;
            myLayerNumber = layerNumber;
        }

        /// <summary>
        /// Reads the same keys serialize writes, with defaults matching the values serialize omits:
        /// camera 6, useAlphaWithCollider and enableAtRuntime true, and tiling scales 1. A missing
        /// fps or layerNumber gives 0.
        /// </summary>
        public MeshAnimatorSerializer(JsonSerializer serializer)
        {
            myMeshAnimatorObjectName = serializer.getStr("name");
            myMeshAnimatorObjectNameLocale = serializer.getStr("name.locale");
            mySequenceName = serializer.getStr("sequenceName");
            myForceSwitchingSequence = true;
            myLayerNumber = serializer.getInt("layerNumber");
            mySequenceFps = serializer.getInt("fps");
            myCameraIndex = serializer.getInt("camera",6);
            myUseAlphaWithCollider = serializer.getBool("useAlphaWithCollider", true);
            myEnableAtRuntime = serializer.getBool("enableAtRuntime", true);
            myStopAnimation = serializer.getBool("stopAnimation");
            myUseTiling = serializer.getBool("useTiling");
            myTilingScaleX = serializer.getFloat("tilingScaleX", 1);
            myTilingScaleY = serializer.getFloat("tilingScaleY", 1);
        }

        public BaseObject getMeshAnimator()
        {
            return myMeshAnimator;
        }

        /// <summary>
        /// Applies a saved object onto an entity already built by createEntity: sequence and camera
        /// for mesh animators, then colors, hue ranges, name, tags, layer, transform, flags,
        /// blending and tiling, with dots last.
        /// </summary>
        public override void unSerialize(JsonSerializer serializer)
        {
            base.unSerialize(serializer);

            TransformComponent transform = myEntity.GetComponent<TransformComponent>(TransformComponent.TypeIndex);
            // Kept because the header lookup for scale and angles further down is keyed by this
            // saved name.
            Str meshAnimatorObjectName = serializer.getStr("name");

            myMeshAnimator = transform.getBaseObject();

            // Spline animators fail this cast, so sequence, FPS and camera are skipped for them.
            MeshAnimator meshAnimator = myMeshAnimator as MeshAnimator;
            if (meshAnimator != null)
            {
                try
                {
                    // If setSequence throws NullArgumentException for this name, the default
                    // sequence is set without forcing instead.
                    meshAnimator.setSequence(serializer.getStr("sequenceName"), myForceSwitchingSequence);
                } catch (NullArgumentException)
                {
                    meshAnimator.setSequence(myMeshAnimator.getDefaultSequence(), false);
                }

                // -1 marks the key as absent and keeps the current FPS; any stored value of 0 or
                // more is applied.
                int fps = serializer.getInt("fps", -1);
                if (fps > -1)
                {
                    meshAnimator.setCurrentSequenceFPS(fps);
                }

                int cameraIndex = serializer.getInt("camera", 6);
                meshAnimator.setCameraIndex(cameraIndex);
            }

            // Stored values are integers converted by HsbaConverter. Alpha defaults to 100 and the
            // others to 0, mirroring serialize, which writes hue, saturation and lightness only
            // when they are nonzero and alpha only when it is below 1.
            float hue = HsbaConverter.convertHue(serializer.getInt("hue"));
            float saturation = HsbaConverter.convertSaturation(serializer.getInt("saturation"));
            float lightness = HsbaConverter.convertLightness(serializer.getInt("lightness"));
            float alpha = HsbaConverter.convertAlpha(serializer.getInt("alpha", 100));
            myMeshAnimator.rendererHolder.setHSBA(new Vector4(hue, saturation, lightness, alpha));

            // Red, green and blue tints default to 1 and the alpha tint to 0, the same values
            // serialize leaves out.
            float redTint = serializer.getFloat("redTint", 1);
            float greenTint = serializer.getFloat("greenTint", 1);
            float blueTint = serializer.getFloat("blueTint", 1);
            float alphaTint = serializer.getFloat("alphaTint");
            myMeshAnimator.rendererHolder.setRGBT(new Vector4(redTint, greenTint, blueTint, alphaTint));

            // Each item becomes two vectors. The three-argument Vector4 gives (startHue,
            // targetHue, AAangle, 0), and the second carries finishHue with the saturation,
            // brightness and alpha multipliers; serializeRendererHolderData writes the same keys.
            JsonSerializer.Array hueChanges = serializer.getArray("hueChanges");
            if (hueChanges != null)
            {
                for (int i = 0; i < hueChanges.size(); i++)
                {
                    JsonSerializer hueRangeChangeSerializere = hueChanges.getItem(i);

                    myMeshAnimator.rendererHolder.addHueChange
                    (
                        new Vector4
                        (
                            hueRangeChangeSerializere.getFloat("startHue", 0),
                            hueRangeChangeSerializere.getFloat("targetHue", 0),
                            hueRangeChangeSerializere.getFloat("AAangle", 0)
                        ),
                        new Vector4
                        (
                            hueRangeChangeSerializere.getFloat("finishHue", 0),
                            hueRangeChangeSerializere.getFloat("saturationMultiplier", 0),
                            hueRangeChangeSerializere.getFloat("brightnessMultiplier", 0),
                            hueRangeChangeSerializere.getFloat("alphaMultiplier", 0)
                        )
                    );
                }
            }

            // BindEntity gets the stored name data and TargetName gets the localized name; an
            // absent key gives Str.Empty for both.
            EntityNameIndex componentSerializer = myEntity.GetComponent<EntityNameIndex>(EntityNameIndex.TypeIndex);
            componentSerializer.BindEntity(myEntity, serializer.getStr("nameComponentData"));
            componentSerializer.TargetName = serializer.getStr("name.locale");

            setObjectSelectorScale();

            EntityTagger labelComponentSerializer = myEntity.GetComponent<EntityTagger>(EntityTagger.TypeIndex);

            // The tag list is stored as one ';'-separated string, and empty pieces, such as those
            // from an absent key or a trailing ';', are skipped. For example, "a;b" adds tags a
            // and b.
            foreach (Str label in serializer.getStr("labelComponentData").split(';'))
            {
                if (!Str.isNullOrEmpty(label))
                {
                    labelComponentSerializer.AddTag(myEntity, label);
                }
            }

            LayerComponent layerComponent = myEntity.GetComponent<LayerComponent>(LayerComponent.TypeIndex);
            layerComponent.layerNumber = serializer.getInt("layerNumber");

            transform.x = serializer.getFloat("x");
            transform.y = serializer.getFloat("y");

            // Header info for the object name supplies the base scale and angles that the saved
            // values are relative to.
            ObjectScale objectInfo = TransformComponent.getHeaderInfo(meshAnimatorObjectName);

            // The saved scale is a factor on the original: with originalScaleX 2 and a stored 1.5
            // the transform gets 3, and an absent key gives 2. A product of 0 falls back to the
            // original scale.
            float scaleX = serializer.getFloat("scaleX", 1) * objectInfo.originalScaleX;
            if (scaleX == 0)
            {
                scaleX = objectInfo.originalScaleX;
            }

            float scaleY = serializer.getFloat("scaleY", 1) * objectInfo.originalScaleY;
            if (scaleY == 0)
            {
                scaleY = objectInfo.originalScaleY;
            }

            transform.setScale(scaleX, scaleY);
         
            // Saved angles are offsets, so the header angle is added back.
            transform.setZAngle(serializer.getFloat("angle") + objectInfo.zAngle);
            transform.setXZAngle(serializer.getFloat("xzAngle") + objectInfo.xZAngle);

            bool useAlphaWithCollider = serializer.getBool("useAlphaWithCollider", true);
            myMeshAnimator.useAlphaWithCollider = useAlphaWithCollider;

            bool enableAtRuntime = serializer.getBool("enableAtRuntime", true);
            myMeshAnimator.enableAtRuntime = enableAtRuntime;

            bool stopAnimation = serializer.getBool("stopAnimation");
            myMeshAnimator.stopAnimation = stopAnimation;

            if (stopAnimation)
            {
                StopHandlerComponent updateComponent = myEntity.GetComponent<StopHandlerComponent>(StopHandlerComponent.TypeId);
                updateComponent.StopWithCallback(null);
            }

            // isAdditive forces blending on; otherwise isBlending decides, and it is false when
            // absent.
            if (serializer.getBool("isAdditive"))
            {
                myMeshAnimator.rendererHolder.IsBlending = true;
            } else
            {
                myMeshAnimator.rendererHolder.IsBlending = serializer.getBool("isBlending");
            }

            // srcMode and dstMode default to 5 and 1, the same values serializeRendererHolderData
            // omits.
            myMeshAnimator.rendererHolder.SrcMode = serializer.getInt("srcMode", 5);
            myMeshAnimator.rendererHolder.DstMode = serializer.getInt("dstMode", 1);

            // When tiling is on, the data component gets the scale computed above before the
            // tiling factors are applied.
            bool useTiling = serializer.getBool("useTiling");
            if (useTiling)
            {
                float scaleTilingX = serializer.getFloat("tilingScaleX", 1);
                float scaleTilingY = serializer.getFloat("tilingScaleY", 1);
                myMeshAnimator.TransformDataComponent.setScale(scaleX, scaleY);
                meshAnimator.tiling(scaleTilingX, scaleTilingY);
            }

            // Runs last, after the transform and renderer have their saved values.
            unSerializeDots(serializer);
        }

        /// <summary>
        /// Looks up the selector registry entry by this serializer's object type and copies its X
        /// and Y scale to the entity's EntityTagger; both createEntity and unSerialize call it.
        /// </summary>
        private void setObjectSelectorScale()
        {
            SerializerHolder objectComponent = myEntity.GetComponent<SerializerHolder>(SerializerHolder.TypeIndex);
            Str objectTypeName = objectComponent.serializer.getObjectType();
            EntityTagger objectSelectorComponent = myEntity.GetComponent<EntityTagger>(EntityTagger.TypeIndex);
            ObjectSelectorRegistryItem objectSelectorRegistryItem = ObjectSelector.getObjectSelectorRegistryItem(objectTypeName);

            objectSelectorComponent.SetXScale(objectSelectorRegistryItem.ScaleX);
            objectSelectorComponent.SetYScale(objectSelectorRegistryItem.ScaleY);
        }

        /// <summary>
        /// Writes the entity in the key layout that unSerialize reads. Most keys are added only
        /// when they differ from the defaults unSerialize assumes, so an object with default
        /// settings saves few keys.
        /// </summary>
        public override void serialize(JsonSerializer serializer)
        {
            base.serialize(serializer);

            LayerComponent layerComponent = myEntity.GetComponent<LayerComponent>(LayerComponent.TypeIndex);
            TransformComponent transformC = myEntity.GetComponent<TransformComponent>(TransformComponent.TypeIndex);
            EntityNameIndex componentSerializer = myEntity.GetComponent<EntityNameIndex>(EntityNameIndex.TypeIndex);
            BaseObject sm = transformC.getBaseObject();
            Str meshAnimatorObjectName = sm.getName();
            MeshAnimator meshAnimator = sm as MeshAnimator;
            // The base object is either a MeshAnimator or is cast to SplineAnimator; any other
            // type throws InvalidCastException here.
            if (meshAnimator != null)
            {
                serializer.add("type", meshAnimator.getAnimatorType());
            } else
            {
                serializer.add("type", ((SplineAnimator)sm).getAnimatorType());
            }

            serializer.add("name", meshAnimatorObjectName);

            if (!Str.isNullOrEmpty(componentSerializer.Name))
            {
                serializer.add("nameComponentData", componentSerializer.Name.String);
            }

            if (!Str.isNullOrEmpty(componentSerializer.TargetName))
            {
                serializer.add("name.locale", componentSerializer.TargetName.String);
            }

            EntityTagger labelComponentSerializer = myEntity.GetComponent<EntityTagger>(EntityTagger.TypeIndex);
            // Joins tags with ';' and no trailing separator, so tags a and b give "a;b". No tags
            // give an empty string, and then the key is omitted.
            string label = string.Empty;
            System.Collections.Generic.List<Str> labels = labelComponentSerializer.tags;
            for (int i = 0; i < labels.Count; i++)
            {
                if (i == labels.Count -1)
                {
                    label += labels[i].String;
                } else
                {
                    label += labels[i].String + ";";
                }                
            }

            if (!string.IsNullOrEmpty(label))
            {
                serializer.add("labelComponentData", label);
            }

            if (meshAnimator != null)
            {
                serializer.add("sequenceName", meshAnimator.getCurrentSequenceName(false));

                int currentFPS = meshAnimator.getCurrentSequenceFPS();
                // Compared with the registry FPS for this object and sequence. The FPS is saved
                // when it differs from that value or, when the registry returns -1, from 30. For
                // example, registry 24 with current 24 saves nothing, while registry -1 with
                // current 25 saves 25.
                int fpsInRegistry = AnimatorRegistry.getFPSFromRegistry(sm.getName().String, meshAnimator.getCurrentSequenceName(false).String);

                if ((fpsInRegistry != -1 && currentFPS != fpsInRegistry) ||
                   (fpsInRegistry == -1 && currentFPS != 30))
                {
                    serializer.add("fps", meshAnimator.getCurrentSequenceFPS());
                }

                if (meshAnimator.getCameraIndex() != 6)
                {
                    serializer.add("camera", meshAnimator.getCameraIndex());
                }
            }

            // Always written, unlike the optional keys around it.
            serializer.add("layerNumber", layerComponent.layerNumber);

            // Positions are rounded to two digits and left out when they round to 0, matching the
            // 0 default on load.
            float x = NIMathUtils.roundXdigits(transformC.x, 2);
            if (x != 0)
            {
                serializer.add("x", x);
            }

            float y = NIMathUtils.roundXdigits(transformC.y, 2);
            if (y != 0)
            {
                serializer.add("y", y);
            }

            //when serialized, scales should always be calculated depending on default scale of the object
            ObjectScale objectInfo = TransformComponent.getHeaderInfo(meshAnimatorObjectName);

            // This is the inverse of the load step: the transform scale is divided by the header
            // scale, so a transform of 3 over an original of 2 saves 1.5, and a scale equal to the
            // original gives 1 and is omitted.
            float scaleX = transformC.getScaleX() / objectInfo.originalScaleX;
            if (scaleX != 1)
            {
                serializer.add("scaleX", scaleX);
            }

            float scaleY = transformC.getScaleY() / objectInfo.originalScaleY;
            if (scaleY != 1)
            {
                serializer.add("scaleY", scaleY);
            }

            // Angles are saved as offsets from the header angles and skipped when they are 0.
            float angle = transformC.getZAngle() - objectInfo.zAngle;
            if (angle != 0)
            {
                serializer.add("angle", angle);
            }

            float ang = transformC.getXZAngle() - objectInfo.xZAngle;
            if (ang != 0)
            {
                serializer.add("xzAngle", ang);
            }

            // Flags are written only when they differ from their load defaults of true, true and
            // false.
            if (!sm.useAlphaWithCollider)
            {
                serializer.add("useAlphaWithCollider", false);
            }

            if (!sm.enableAtRuntime)
            {
                serializer.add("enableAtRuntime", false);
            }

            if (sm.stopAnimation)
            {
                serializer.add("stopAnimation", true);
            }


            // Runtime HSBA values go back through HsbaConverter into the stored form. Hue,
            // saturation and lightness are written when nonzero, and alpha when it is below 1.
            Vector4 hueSettings = sm.rendererHolder.getHSBA();
            if (hueSettings.x != 0)
            {
                serializer.add("hue", HsbaConverter.convertHue(hueSettings.x));
            }
            if (hueSettings.y != 0)
            {
                serializer.add("saturation", HsbaConverter.convertSaturation(hueSettings.y));
            }
            if (hueSettings.z != 0)
            {
                serializer.add("lightness", HsbaConverter.convertLightness(hueSettings.z));
            }
            if (hueSettings.w < 1)
            {
                serializer.add("alpha", HsbaConverter.convertAlpha(hueSettings.w));
            }


            // Tints are written only when they differ from the load defaults of 1, 1, 1 and 0.
            Vector4 colorTint = sm.rendererHolder.getRGBT();
            if (colorTint.x != 1)
            {
                serializer.add("redTint", colorTint.x);
            }
            if (colorTint.y != 1)
            {
                serializer.add("greenTint", colorTint.y);
            }
            if (colorTint.z != 1)
            {
                serializer.add("blueTint", colorTint.z);
            }
            if (colorTint.w != 0)
            {
                serializer.add("alphaTint", colorTint.w);
            }

            serializeRendererHolderData(serializer, sm.rendererHolder);

            // Tiling is detected from the renderer; the factors come from the MeshAnimator and are
            // written only when they are not 1.
            if (sm.rendererHolder.isTiled())
            {
                serializer.add("useTiling", true);

                float tilingScaleX = (sm as MeshAnimator).getTilingScaleX();
                float tilingScaleY = (sm as MeshAnimator).getTilingScaleY();

                if (tilingScaleX != 1)
                {
                    serializer.add("tilingScaleX", tilingScaleX);
                }

                if (tilingScaleY != 1)
                {
                    serializer.add("tilingScaleY", tilingScaleY);
                }
            }

            serializeDots(serializer);
        }

        /// <summary>
        /// Shared writer for hue ranges and blend settings. The range list and color list are read
        /// in parallel by index, so the color list needs at least as many entries. A null range
        /// list writes no array, and an empty one writes an empty array.
        /// </summary>
        public static void serializeRendererHolderData(JsonSerializer serializer, RendererHolder rendererHolder)
        {
            System.Collections.Generic.List<Vector4> hueChange = rendererHolder.getHueRangesList();
            System.Collections.Generic.List<Vector4> hueChangeColors = rendererHolder.getHueRangeColorsList();

            if (hueChange != null)
            {
                JsonSerializer.Array hueChanges = serializer.addArray("hueChanges");

                for (int i = 0; i < hueChange.Count; i++)
                {
                    JsonSerializer hueRangeChangeSerializere = hueChanges.addItem();

                    hueRangeChangeSerializere.add("startHue", hueChange[i].x);
                    hueRangeChangeSerializere.add("targetHue", hueChange[i].y);
                    hueRangeChangeSerializere.add("AAangle", hueChange[i].z);
                    hueRangeChangeSerializere.add("finishHue", hueChangeColors[i].x);
                    hueRangeChangeSerializere.add("saturationMultiplier", hueChangeColors[i].y);
                    hueRangeChangeSerializere.add("brightnessMultiplier", hueChangeColors[i].z);
                    hueRangeChangeSerializere.add("alphaMultiplier", hueChangeColors[i].w);
                }
            }

            // Blend flags and modes are written only when they differ from the load defaults of
            // false, 5 and 1.
            if (rendererHolder.IsBlending)
            {
                serializer.add("isBlending", true);
            }

            if (rendererHolder.SrcMode != 5)
            {
                serializer.add("srcMode", rendererHolder.SrcMode);
            }

            if (rendererHolder.DstMode != 1)
            {
                serializer.add("dstMode", rendererHolder.DstMode);
            }
        }

        /// <summary>
        /// The copy carries only the object name; sequence, layer and the other captured settings
        /// fall back to their defaults.
        /// </summary>
        public override CommonSerializer create()
        {
            return new MeshAnimatorSerializer(myMeshAnimatorObjectName);
        }

        /// <summary>
        /// Creates the animator from the registry by name, builds its entity and then applies the
        /// settings captured by the constructor. The base object is put on the transform before
        /// later steps read it back, and setObjectSelectorScale comes last.
        /// </summary>
        public override Entity createEntity(Entity entity = null)
        {
            myMeshAnimator = AnimatorRegistry.createFromResource(myMeshAnimatorObjectName, true, false);
            MeshAnimator meshAnimator = myMeshAnimator as MeshAnimator;

            // The animator's own entity is passed to the base class; the component lookups below
            // all go through myEntity.
            base.createEntity(myMeshAnimator.getEntity());

            TransformComponent transform = myEntity.GetComponent<TransformComponent>(TransformComponent.TypeIndex);
            transform.setBaseObject(myMeshAnimator);
            transform.isAnimableObject = true;

            ClickComponent hueChangeComponent = myEntity.GetComponent<ClickComponent>(ClickComponent.TypeIndex);
            hueChangeComponent.createDot = true;

            EntityNameIndex componentSerializer = myEntity.GetComponent<EntityNameIndex>(EntityNameIndex.TypeIndex);
            componentSerializer.DefaultName = myMeshAnimatorObjectName;
            componentSerializer.TargetName = myMeshAnimatorObjectNameLocale;

            LayerComponent layerComponent = myEntity.GetComponent<LayerComponent>(LayerComponent.TypeIndex);
            layerComponent.layerNumber = myLayerNumber;

            // A dot registry taken from the particle pool is added and reset before addGlobalDots
            // runs.
            DotRegistry dotRegistry = myEntity.AddComponent<DotRegistry>(App.Jobs.GameContext.ParticlePool.CreateComponent<DotRegistry>());
            dotRegistry.Reset();

            addGlobalDots();

            FlagHolder ignoreGlobalScale = myEntity.GetComponent<FlagHolder>(FlagHolder.TypeIndex);
            ignoreGlobalScale.flag = true;

            myMeshAnimator._sys_transform.position = new Vector3(0, 0, 0.001f);

            if (meshAnimator != null)
            {

                // A named sequence is forced only when the serializer was built from JSON. If it
                // throws NullArgumentException, or no name was given, the default sequence is used
                // without forcing.
                if (!Str.isNullOrEmpty(mySequenceName))
                {
                    try {
                        meshAnimator.setSequence(mySequenceName, myForceSwitchingSequence);
                    } catch (NullArgumentException) {
                        meshAnimator.setSequence(myMeshAnimator.getDefaultSequence(), false);
                    }
                } else {
                    meshAnimator.setSequence(myMeshAnimator.getDefaultSequence(), false);
                }

                meshAnimator.setCameraIndex(myCameraIndex);

                if (mySequenceFps > 0)
                {
                    meshAnimator.setCurrentSequenceFPS(mySequenceFps);
                }
            }

            myMeshAnimator.useAlphaWithCollider = myUseAlphaWithCollider;
            myMeshAnimator.enableAtRuntime = myEnableAtRuntime;
            // The object is enabled while an editor runs even if it is not enabled at runtime.
            // Otherwise it is enabled only when myEnableAtRuntime is set.
            myMeshAnimator.setEnabled(App.Jobs.GameContext.IsEditorRunning() || myEnableAtRuntime);
            myMeshAnimator.stopAnimation = myStopAnimation;

            StopHandlerComponent updateComponent = myEntity.GetComponent<StopHandlerComponent>(StopHandlerComponent.TypeId);
            if (myStopAnimation)
            {
                updateComponent.StopWithCallback(null);
            } else
            {
                updateComponent.Play();
            }

            // A new entity starts at the header's original scale and angles, which correspond to
            // saved values of 1 and 0; applyTransform is called once they are all set.
            ObjectScale objInfo = TransformComponent.getHeaderInfo(myMeshAnimatorObjectName);

            float scaleX = objInfo.originalScaleX;
            float scaleY = objInfo.originalScaleY;

            transform.setScaleX(scaleX);
            transform.setScaleY(scaleY);
            transform.setZAngle(objInfo.zAngle);
            transform.setXZAngle(objInfo.xZAngle);
            transform.applyTransform();

            // Tiling factors come only from the JSON constructor; the other constructors leave
            // tiling off.
            if (myUseTiling)
            {
                (myMeshAnimator as MeshAnimator).tiling(myTilingScaleX, myTilingScaleY);
            }

            // Hover enter and hover leave each record this entity in their own HoverContext slot.
            myMeshAnimator.addOnHoverEnterDelegate(() =>
            {
                App.Cheats.HoverContext.onEnterHoveringObject = myEntity;
            });

            myMeshAnimator.addOnHoverLeaveDelegate(() =>
            {
                App.Cheats.HoverContext.onLeaveHoveringObject = myEntity;
            });

            setObjectSelectorScale();

            return myEntity;
        }

        /// <summary>
        /// Attaches the delegate as the left-button click listener of the base object held by the
        /// transform.
        /// </summary>
        public override void setClickDelegate(Callback clickDelegate)
        {
            TransformComponent transform = myEntity.GetComponent<TransformComponent>(TransformComponent.TypeIndex);
            transform.getBaseObject().setLBClickListener(clickDelegate);
        }

        /// <summary>
        /// Builds a summary with CRLF line ends: object type and layer, then, for mesh animators,
        /// the sequence name with line breaks stripped and the frame size, and finally the name
        /// when one is set.
        /// </summary>
        public override string getInfo()
        {
            LayerComponent layerComponent = myEntity.GetComponent<LayerComponent>(LayerComponent.TypeIndex);
            TransformComponent transform = myEntity.GetComponent<TransformComponent>(TransformComponent.TypeIndex);
            BaseObject baseObject = transform.getBaseObject();

            string info = getObjectType().String + "\r\n";
            info += "layer: " + layerComponent.layerNumber + "\r\n";

            MeshAnimator meshAnimator = baseObject as MeshAnimator;

            if (meshAnimator != null)
            {
                info += "sequence: " + meshAnimator.getCurrentSequenceName(false).replace("\n", string.Empty).replace("\r", string.Empty) + "\r\n";

                Vector3 scales = meshAnimator.transform.localScale;
                Bounds bounds = meshAnimator.calculateFrameAABB();
                // Frame size is the current frame's AABB extent times the local scale, so a width
                // of 2 at scale 1.5 reads 3.
                float width = (bounds.max.x - bounds.min.x) * scales.x;
                float height = (bounds.max.y - bounds.min.y) * scales.y;
                info += "frame size: " + width + " x " + height + "\r\n";
            }

            EntityNameIndex componentSerializer = myEntity.GetComponent<EntityNameIndex>(EntityNameIndex.TypeIndex);

            if (!Str.isNullOrEmpty(componentSerializer.Name))
            {
                info += "name: " + componentSerializer.Name + "\r\n";
            }

            return info;
        }
    }
}
