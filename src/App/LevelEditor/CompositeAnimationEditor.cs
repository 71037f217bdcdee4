/*
 * Edits a composite mesh animation: a root MeshAnimator (copiedParts), wrapped in the entity
 * originalParts, holds sequences of key frames that place child part animators. Each child part
 * gets its own pooled entity. LoadComposite clears the previous state, builds the root and its
 * parts from the registry's JSON, and gives every empty sequence default key frames. From then on,
 * SetCurrentFrame writes the current part transforms into the old frame through StoreCurrentFrame
 * before it moves the timeline. Part entities live in three collections that must change together:
 * cloneParts, myPartsOrder (depth order) and cloneDict (name to entity); the root appears only in
 * the last two, under mainPartName. Selection, keyboard nudges, drag handlers and a global click
 * listener all edit myActiveParts and the parts' TransformComponents, and SaveComposite serializes
 * the result to a file and re-registers it.
 */
using System.Collections.Generic;
using Alignments;
using App.Cheats;
using App.DebugTools;
using App.Editor.Checkboxes;
using App.Editor.Events;
using App.Jobs;
using ni.animation;
using ni.animation.mesh;
using ni.events;
using ni.ui;
using ni.ui.dragdrop;
using ni.utils.math;
using ni.utils.str;
using Serialization.Values;
using UnityEngine;

namespace App.LevelEditor
{
    public class CompositeAnimationEditor : DestroyGuard
    {
        /// <summary>
        /// Optional view the editor draws into. Most methods check it for null; without it,
        /// HasValidFrame is false, so frames are never stored.
        /// </summary>
        private SceneView scene;
        /// <summary>
        /// Entity of the root animator. A non-null value marks a loaded composite, and AddPart and
        /// SaveComposite do nothing without it. It is listed in cloneDict and myPartsOrder under
        /// mainPartName but not in cloneParts.
        /// </summary>
        private Entity originalParts;
        /// <summary>
        /// Entities for every part added or loaded, never the root. ClearParts destroys their base
        /// objects and releases them.
        /// </summary>
        private readonly List<Entity> cloneParts;
        /// <summary>
        /// Root animator, set as a side effect of CreateCopyPart. It owns all sequences and the
        /// part list that key frames refer to.
        /// </summary>
        private MeshAnimator copiedParts;
        private string myCategory;
        /// <summary>
        /// Current selection. Entries are expected to also be in cloneParts (or be the root), and
        /// the list itself does not reject duplicates.
        /// </summary>
        private readonly List<Entity> myActiveParts;
        /// <summary>
        /// Timeline frame being edited; -1 means none, which makes HasValidFrame false and
        /// StoreCurrentFrame a no-op.
        /// </summary>
        private int frame;
        /// <summary>
        /// Written to the saved file under "base". LoadComposite takes it from the JSON, falling
        /// back to the loaded sequence name.
        /// </summary>
        private Str baseSequenceName;
        /// <summary>
        /// Part names in depth order. updatePartsZ gives each name a Z relative to the index of
        /// mainPartName.
        /// </summary>
        private readonly List<Str> myPartsOrder;
        /// <summary>
        /// Name-to-entity lookup used when building key frames, so every name in a part's
        /// mySequenceName must be registered here.
        /// </summary>
        private readonly LookupMap<Str, Entity> cloneDict;

        /// <summary>
        /// Subscribes a ClickListener to mouse clicks and passes its StopListening to addHandler,
        /// so the subscription has a matching unlisten call tied to this object.
        /// </summary>
        public CompositeAnimationEditor(HookHandler hookHandler = null) : base(hookHandler)
        {
            ClickListener listener = new ClickListener();
            this.cloneParts = new List<Entity>();
            this.myCategory = "<No category>";
            this.myActiveParts = new List<Entity>();
            this.frame = -1;
            this.baseSequenceName = Str.Empty;
            this.myPartsOrder = new List<Str>();
            this.cloneDict = new LookupMap<Str, Entity>();
            // The listener needs its editor before any click arrives, because OnMouseClick reads
            // the editor's selection.
            listener.editor = this;
            listener.listenerHolder = GameContext.Events.registerListener<MouseClickEvent>(new EventCallback<MouseClickEvent>(listener.OnMouseClick));
            this.addHandler(new HookHandler(listener.StopListening), null);
        }

        public MeshAnimator GetAnimator()
        {
            return this.copiedParts;
        }

        public SceneView GetScene()
        {
            return this.scene;
        }

        public void SetScene(SceneView value)
        {
            this.scene = value;
        }

        public int GetFrame()
        {
            return this.frame;
        }

        public void SetFrame(int value)
        {
            this.frame = value;
        }

        public List<Str> GetPartNames()
        {
            return this.myPartsOrder;
        }

        /// <summary>
        /// Builds the save path from the animation name, for example "Walk" gives
        /// "Assets/Resources/Common/Animation/custom/WalkMA.txt".
        /// </summary>
        public static string BuildAnimationPath(string file)
        {
            return "Assets/Resources/Common/Animation/custom/" + file + "MA.txt";
        }

        public bool HasRootPart()
        {
            return !(this.originalParts == null);
        }

        /// <summary>
        /// Requires both a set frame and a scene, and then asks the scene whether that frame index
        /// is a composite layer. StoreCurrentFrame and the drag handlers check this first.
        /// </summary>
        public bool HasValidFrame()
        {
            if ((this.GetFrame() == -1 || this.scene == null))
            {
                return false;
            }

            return (this.scene.IsCompositeLayer(this.GetFrame()));
        }

        /// <summary>
        /// Z for a part about to be appended: one distanceS step further back than the last slot.
        /// Example with order [A, Main, B]: main index 1, count 3, so -0.0001 * (3 - 1) = -0.0002,
        /// which is what updatePartsZ gives the new part once it sits at index 3. If mainPartName
        /// is not in the list, IndexOf gives -1 and the step count becomes count + 1.
        /// </summary>
        private float GetNewPartDepth()
        {
            int mainPartIndex = myPartsOrder.IndexOf(mainPartName);
            return -distanceS * (myPartsOrder.Count - mainPartIndex);
        }

        /// <summary>
        /// Returns the single selected part; with zero or several selected it falls back to the
        /// root entity.
        /// </summary>
        public EntityBase GetSelectedPart()
        {
            if (myActiveParts.Count == 1)
            {
                return myActiveParts[0];
            }

            return originalParts;
        }

        public Entity FindPart(Str name)
        {
            return cloneDict.Get(name);
        }

        /// <summary>
        /// For every timeline row, looks up the root sequence named by the row text and adds a key
        /// frame for the part named by sequence at scenesIndex. A sequence with camera slots gets
        /// one key frame per non-null slot; a plain sequence gets one. addCamera tags each frame
        /// with the row's sequence name and slot index. copyTransform copies the row's checkbox
        /// into key frame visibility.
        /// </summary>
        public void AddKeyFramesForPart(Str sequence, ni.game.based.BaseObject part, int scenesIndex, bool copyTransform = false, bool addCamera = false)
        {
            if ((this.scene == null))
            {
                return;
            }

            List<ItemRowPanel> allParts = this.scene.GetTimeline().GetRows();
            EntityBase item = this.cloneDict.Get(sequence);
            for (int i = 0; (i < allParts.Count); i = (i + 1))
            {
                Sequence sequenceItem = this.copiedParts.getSequence(allParts[i].GetText());
                if ((sequenceItem.myCameras != null))
                {
                    for (int j = 0; (j < sequenceItem.myCameras.GetCount()); j = (j + 1))
                    {
                        if ((sequenceItem.myCameras.GetAt(j) != null))
                        {
                            KeyFrame kf = KeyFrameBuilder.CreateKeyFrame(sequence, item, scenesIndex);
                            if (addCamera)
                            {
                                kf.mySequence = allParts[i].GetText();
                                kf.myCamera = j;
                            }

                            KeyFrameBuilder.AddKeyFrameToSequence(kf, sequenceItem.myCameras.GetAt(j));
                            if (copyTransform)
                            {
                                // For camera sequences, the row's j-th child row stands for camera
                                // slot j, so its checkbox supplies that slot's visibility.
                                KeyFrameBuilder.SetKeyFrameVisibility(kf, ((ItemRowPanel)allParts[i].GetChildren()[j]).IsSelectChecked());
                            }
                        }
                    }
                }
                else
                {
                    KeyFrame keyFrame = KeyFrameBuilder.CreateKeyFrame(sequence, item, scenesIndex);
                    KeyFrameBuilder.AddKeyFrameToSequence(keyFrame, sequenceItem);
                    if (copyTransform)
                    {
                        KeyFrameBuilder.SetKeyFrameVisibility(keyFrame, allParts[i].IsSelectChecked());
                    }
                }
            }
        }

        /// <summary>
        /// Adds one key frame per part at frameIndex. When the timeline shows all cameras and the
        /// current sequence has camera slots, every non-null slot gets its own set tagged with its
        /// index. Otherwise the current sequence gets a set with no camera tag.
        /// </summary>
        public void AddFrameKeys(int frameIndex)
        {
            if ((copiedParts != null))
            {
                bool addCamera = false;
                if ((scene != null))
                {
                    addCamera = scene.GetTimeline().showAllCameras;
                }

                Sequence sequence = copiedParts.getSequence(this.copiedParts.getCurrentSequenceName(false));
                if ((sequence.myCameras == null || !(addCamera)))
                {
                    this.AddFrameKeysToSequence(frameIndex, copiedParts.getCurrentSequence(), -1);
                }
                else
                {
                    for (int k = 0; (k < sequence.myCameras.GetCount()); k = (k + 1))
                    {
                        if ((sequence.myCameras.GetAt(k) != null))
                        {
                            this.AddFrameKeysToSequence(frameIndex, sequence.myCameras.GetAt(k), k);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates one key frame per part of the root at frameIndex. With a camera index, the frame
        /// is tagged only if that part is a MeshAnimator whose own current sequence has a non-null
        /// slot at that index. Parts without such a slot stay untagged.
        /// </summary>
        private void AddFrameKeysToSequence(int frameIndex, Sequence sequence, int cameraIndex = -1)
        {
            List<SequencePart> partsList = copiedParts.getParts();
            for (int i = 0; (i < partsList.Count); i = (i + 1))
            {
                Str sequenceName = partsList[i].mySequenceName;
                KeyFrame item = KeyFrameBuilder.CreateKeyFrame(sequenceName, cloneDict.Get(sequenceName), frameIndex);
                if (cameraIndex != -1)
                {
                    MeshAnimator sequencePart = (object)partsList[i].mySequencePart as MeshAnimator;
                    if ((sequencePart != null))
                    {
                        Sequence cameraSequence = sequencePart.getSequence(sequencePart.getCurrentSequenceName(false));
                        if (((cameraSequence.myCameras != null) && (cameraSequence.myCameras.GetAt(cameraIndex) != null)))
                        {
                            item.myCamera = cameraIndex;
                        }
                    }
                }

                KeyFrameBuilder.AddKeyFrameToSequence(item, sequence);
            }
        }

        /// <summary>
        /// Writes the parts' current transforms into the key frames of the frame being edited. The
        /// transform components are refreshed from the scene objects first, so the written values
        /// match what is on screen.
        /// </summary>
        private void StoreCurrentFrame()
        {
            if (!this.HasValidFrame())
            {
                return;
            }

            bool addCamera = false;
            if ((scene != null))
            {
                addCamera = scene.GetTimeline().showAllCameras;
            }

            this.UpdateTransformProperty();
            List<SequencePart> partsList = this.copiedParts.getParts();
            Sequence sequence = copiedParts.getSequence(this.copiedParts.getCurrentSequenceName(false));
            // With cameras hidden, only the animator's active camera slot is written, if it
            // exists; otherwise the sequence itself is. With cameras shown, every non-null slot
            // gets the same pose tagged with its index.
            if ((sequence.myCameras == null || !(addCamera)))
            {
                if ((sequence.myCameras != null))
                {
                    int index = copiedParts.getCameraIndex();
                    if (sequence.myCameras.GetAt(index) != null)
                    {
                        sequence = sequence.myCameras.GetAt(index);
                    }
                }

                this.CreateFrame(partsList, sequence, -1);
            }
            else
            {
                for (int k = 0; (k < sequence.myCameras.GetCount()); k = (k + 1))
                {
                    if ((sequence.myCameras.GetAt(k) != null))
                    {
                        this.CreateFrame(partsList, sequence.myCameras.GetAt(k), k);
                    }
                }
            }
        }

        /// <summary>
        /// For each part, loads the part's key frames at the current frame into a scratch buffer.
        /// If none exist, a new key frame is built and appended to myKeyFrames, creating the list
        /// on first use. If some exist, each is stripped of tween parameters and refilled with the
        /// current transform, so storing a frame updates it in place instead of duplicating it.
        /// </summary>
        private void CreateFrame(List<SequencePart> partsList, Sequence sequence, int cameraIndex = -1)
        {
            ActionList<KeyFrame> tweenKeyBuffer = new ActionList<KeyFrame>(8);
            KeyFrame item = null;
            for (int i = 0; (i < partsList.Count); i = (i + 1))
            {
                Str sequenceName = partsList[i].mySequenceName;
                Str name = partsList[i].mySequenceName;
                sequence.loadKeyFrames(GetFrame(), name, tweenKeyBuffer);
                if (tweenKeyBuffer.IsEmpty())
                {
                    item = KeyFrameBuilder.CreateKeyFrame(sequenceName, cloneDict.Get(sequenceName), GetFrame());
                    if ((sequence.myKeyFrames == null))
                    {
                        sequence.myKeyFrames = new ActionList<KeyFrame>(8);
                    }

                    sequence.myKeyFrames.Add(item);
                }
                else
                {
                    for (int j = 0; (j < tweenKeyBuffer.GetCount()); j = (j + 1))
                    {
                        item = tweenKeyBuffer.GetAt(j);
                        item.clearTweenParameters();
                        KeyFrameBuilder.FillKeyFrame(item, sequenceName, cloneDict.Get(sequenceName), GetFrame());
                    }
                }

                // The camera tag goes on item, which at this point is the key frame just created
                // or the last one refilled for this part.
                if (cameraIndex != -1)
                {
                    MeshAnimator sequencePart = (object)partsList[i].mySequencePart as MeshAnimator;
                    if ((sequencePart != null))
                    {
                        Sequence cameraSequence = sequencePart.getSequence(sequencePart.getCurrentSequenceName(false));
                        if (((cameraSequence.myCameras != null) && (item != null) && (cameraSequence.myCameras.GetAt(cameraIndex) != null)))
                        {
                            item.myCamera = cameraIndex;
                        }
                    }
                }

                // The sequence's key frames are reset after each part, and the buffer is cleared
                // so the next part's lookup starts empty.
                copiedParts._resetKeyFrames(sequence);
                tweenKeyBuffer.Clear();
            }
        }

        /// <summary>
        /// Seeds frame 0 for sequences that have no key frames yet: one key frame per part, tagged
        /// with the sequence name. Camera slots get their slot index, and plain sequences get the
        /// fixed camera value 6. Sequences or slots that already hold key frames are left alone, so
        /// a loaded composite keeps its saved animation.
        /// </summary>
        private void CreateDefaultFrame(List<SequencePart> partsList)
        {
            ActionList<Str> allsequences = copiedParts.getSequences();
            for (int i = 0; (i < allsequences.GetCount()); i = (i + 1))
            {
                Sequence a = copiedParts.getSequence(allsequences.GetAt(i));
                if ((a.myCameras != null))
                {
                    for (int j = 0; (j < a.myCameras.GetCount()); j = (j + 1))
                    {
                        if ((a.myCameras.GetAt(j) != null && a.myCameras.GetAt(j).myKeyFrames == null))
                        {
                            for (int k = 0; (k < partsList.Count); k = (k + 1))
                            {
                                KeyFrame keyFrame = KeyFrameBuilder.CreateKeyFrame(partsList[k].mySequenceName, cloneDict.Get(partsList[k].mySequenceName), 0);
                                keyFrame.mySequence = allsequences.GetAt(i);
                                keyFrame.myCamera = j;
                                KeyFrameBuilder.AddKeyFrameToSequence(keyFrame, a.myCameras.GetAt(j));
                            }
                        }
                    }
                }
                else if ((a.myKeyFrames == null))
                {
                    for (int l = 0; (l < partsList.Count); l = (l + 1))
                    {
                        KeyFrame keyFrame = KeyFrameBuilder.CreateKeyFrame(partsList[l].mySequenceName, cloneDict.Get(partsList[l].mySequenceName), 0);
                        keyFrame.mySequence = allsequences.GetAt(i);
                        keyFrame.myCamera = 6;
                        KeyFrameBuilder.AddKeyFrameToSequence(keyFrame, a);
                    }
                }
            }
        }

        /// <summary>
        /// Removes the key frames at the given frame from the current sequence only; other
        /// sequences and camera slots are untouched. Does nothing before a composite is loaded.
        /// </summary>
        public void RemoveKeyFrames(int frame)
        {
            if ((this.copiedParts != null))
            {
                Sequence currentSequence = this.copiedParts.getCurrentSequence();
                currentSequence.removeKeyFrames(frame);
            }
        }

        /// <summary>
        /// Builds a pooled entity with the component set every part needs. It is not registered
        /// here; callers add animation and renderer components and then call Register.
        /// </summary>
        private static Entity CreateEmptyObject()
        {
            EntityBase entity = GameContext.ParticlePool.CreateEntity();
            entity.AddComponent(GameContext.ParticlePool.CreateComponent<EntityNameIndex>());
            entity.AddComponent(GameContext.ParticlePool.CreateComponent<TextHolder>());
            entity.AddComponent(GameContext.ParticlePool.CreateComponent<EntityTagger>());
            entity.AddComponent(GameContext.ParticlePool.CreateComponent<LayerComponent>());
            entity.AddComponent(GameContext.ParticlePool.CreateComponent<TransformComponent>());
            entity.AddComponent(GameContext.ParticlePool.CreateComponent<WorkDataComponent>());
            entity.AddComponent(GameContext.ParticlePool.CreateComponent<FlagHolder>());
            entity.AddComponent(GameContext.ParticlePool.CreateComponent<TweenComponent>());
            return (Entity)entity;
        }

        /// <summary>
        /// Builds the root entity from the named resource and makes its animator the new
        /// copiedParts, replacing any previous value. The animator is marked composite and set to
        /// its default sequence, and the entity's transform is bound to it.
        /// </summary>
        private Entity CreateCopyPart(Str sequence)
        {
            Entity result = CreateEmptyObject();
            MeshAnimationState m = result.AddComponent<MeshAnimationState>(GameContext.ParticlePool.CreateComponent<MeshAnimationState>());
            m.meshAnimator = (MeshAnimator)AnimatorRegistry.createFromResource(sequence, true, false);
            RendererHolder2 r = result.AddComponent<RendererHolder2>(GameContext.ParticlePool.CreateComponent<RendererHolder2>());
            r.renderer = m.meshAnimator.rendererHolder;
            this.copiedParts = m.meshAnimator;
            copiedParts._sys_setComposite(true);
            copiedParts.setSequence(copiedParts.getDefaultSequence(), false);
            TransformComponent v = result.GetComponent<TransformComponent>(TransformComponent.TypeIndex);
            v.setBaseObject(copiedParts);
            GameContext.ParticlePool.Register(result);
            return result;
        }

        /// <summary>
        /// Creates a new part from an animation resource and attaches it to the root. Returns null
        /// if no composite is loaded. The part's animation state starts disabled, and a collider is
        /// added only when a scene exists.
        /// </summary>
        public EntityBase AddPart(Str sequence, Str partName, ni.game.based.PartTypeEnum partType, bool useMousePosition = true)
        {
            if ((this.originalParts != null))
            {
                Entity result = CreateEmptyObject();
                TransformComponent v3 = result.GetComponent<TransformComponent>(TransformComponent.TypeIndex);
                MeshAnimationState m = result.AddComponent<MeshAnimationState>(GameContext.ParticlePool.CreateComponent<MeshAnimationState>());
                m.isEnabled = false;
                m.meshAnimator = (MeshAnimator)AnimatorRegistry.createFromResource(sequence, true, false);
                RendererHolder2 r = result.AddComponent<RendererHolder2>(GameContext.ParticlePool.CreateComponent<RendererHolder2>());
                r.renderer = m.meshAnimator.rendererHolder;
                v3.setBaseObject(m.meshAnimator);
                v3.transformable = true;
                MeshAnimator newPart = m.meshAnimator;
                GameContext.ParticlePool.Register(result);
                if ((scene != null))
                {
                    newPart.addCollider(null);
                }

                newPart.setSequence(newPart.getDefaultSequence(), false);
                string name = partName.String;
                int i = 0;
                // Makes the name unique among the root's parts by appending a counter. For
                // example, if "Arm" is taken, it tries "Arm0", then "Arm1", and so on.
                while ((this.copiedParts.getPart(Str.create(name)) != null))
                {
                    name = (partName.String + i++);
                }

                partName = Str.create(name);
                EntityNameIndex o = result.GetComponent<EntityNameIndex>(EntityNameIndex.TypeIndex);
                o.BindEntity(result, partName);
                Vector3 position = Vector3.zero;
                // A mouse-placed part takes the mouse's world position with a Z from
                // GetNewPartDepth, which is computed before the name is appended to myPartsOrder.
                // Otherwise it starts at the origin.
                if (useMousePosition)
                {
                    Vector3 mouse = WindowManager.getMousePoint();
                    mouse = GameContext.MainCamera().ScreenToWorldPoint(mouse);
                    position = (new Vector3(mouse.x, mouse.y, GetNewPartDepth()));
                }

                v3.setPosition(position);
                // The part is registered with the root before being made interactive and added to
                // cloneParts, myPartsOrder and cloneDict under the final unique name.
                copiedParts.addPart(partName, newPart, position, partType, true);
                this.SetAsClone(result, true);
                this.cloneParts.Add(result);
                this.myPartsOrder.Add(partName);
                this.cloneDict.Put(partName, result);
                return result;
            }

            return null;
        }

        /// <summary>
        /// Wraps a part that already exists in a loaded composite. Only MeshAnimator parts,
        /// including subclasses, get a MeshAnimationState. Tech parts have their alpha set to 100.
        /// The transform component is copied from the Unity transform: position, Z euler as the Z
        /// angle, Y euler as the XZ angle, and X and Y scale. It is left non-transformable until
        /// the part is selected.
        /// </summary>
        private void LoadPart(SequencePart sequencePart)
        {
            Entity result = CreateEmptyObject();
            if (sequencePart.mySequencePart.GetType().IsSubclassOf(typeof(MeshAnimator)) || sequencePart.mySequencePart.GetType() == typeof(MeshAnimator))
            {
                MeshAnimationState m = result.AddComponent<MeshAnimationState>(GameContext.ParticlePool.CreateComponent<MeshAnimationState>());
                m.isEnabled = false;
                m.meshAnimator = (object)sequencePart.mySequencePart as MeshAnimator;
            }

            RendererHolder2 r = result.AddComponent<RendererHolder2>(GameContext.ParticlePool.CreateComponent<RendererHolder2>());
            r.renderer = sequencePart.mySequencePart.rendererHolder;
            if (ni.game.based.BaseObject.isTechPartType(sequencePart.mySequencePart.PartType))
            {
                sequencePart.mySequencePart.rendererHolder.setAlpha(100f);
            }

            EntityNameIndex o = result.GetComponent<EntityNameIndex>(EntityNameIndex.TypeIndex);
            o.BindEntity(result, sequencePart.mySequenceName);
            TransformComponent v = result.GetComponent<TransformComponent>(TransformComponent.TypeIndex);
            v.setBaseObject(sequencePart.mySequencePart);
            v.setPosition(sequencePart.mySequencePart.transform.localPosition);
            Vector3 ls = sequencePart.mySequencePart.transform.localScale;
            v.setZAngle(TransformComponent.ToAngle(sequencePart.mySequencePart.transform.localEulerAngles.z));
            v.setXZAngle(TransformComponent.ToAngle(sequencePart.mySequencePart.transform.localEulerAngles.y));
            v.setScale(ls.x, ls.y);
            v.transformable = false;
            GameContext.ParticlePool.Register(result);
            cloneParts.Add(result);
            myPartsOrder.Add(sequencePart.mySequenceName);
            cloneDict.Put(sequencePart.mySequenceName, result);
            this.SetAsClone(result, true);
        }

        /// <summary>
        /// With add true, enables hover and binds the selection and drag callbacks through
        /// SpotUtility. With false, disables hover and binds nulls, so the part no longer reacts to
        /// the mouse. The handlers test the part's StopHandlerComponent before acting.
        /// </summary>
        private void SetAsClone(Entity part, bool add = true)
        {
            DragContext listener = new DragContext();
            listener.part = part;
            listener.owner = this;
            if (add)
            {
                DragHandlers mouseDownListener = new DragHandlers();
                mouseDownListener.context = listener;
                mouseDownListener.selection = listener.part.GetComponent<StopHandlerComponent>(StopHandlerComponent.TypeId);
                SpotUtility.SetHoverEnabled(listener.part, true);
                Entity result = listener.part;
                Callback mouseDownMethod = new Callback(mouseDownListener.OnSelectClick);
                Callback mouseUpMethod = new Callback(mouseDownListener.OnSelectHold);
                DragDropHelper.DragDelegate dragDelegateMethod = new DragDropHelper.DragDelegate(mouseDownListener.OnDragMove);
                // The fifth binding is DragHandlers.OnDragEnd, which turns hover back on for every
                // part; the last two are the empty static callbacks.
                Callback dragBeginMethod = new Callback(mouseDownListener.OnDragEnd);
                Callback dragChangeMethod = new Callback(OnDragChange);
                Callback dragEndMethod = new Callback(OnDragFinish);
                SpotUtility.BindInteraction(result, mouseDownMethod, mouseUpMethod, dragDelegateMethod, dragBeginMethod, dragChangeMethod, dragEndMethod);
            }
            else
            {
                SpotUtility.SetHoverEnabled(listener.part, false);
                SpotUtility.BindInteraction(listener.part, null, null, null, null, null, null);
            }
        }

        /// <summary>
        /// Clears without refreshing and then adds with a refresh, so the scene is redrawn once.
        /// </summary>
        public void SelectSingle(Entity part)
        {
            this.ClearSelection(false);
            this.AddToSelection(part, true);
        }

        /// <summary>
        /// Before making the part transformable, copies position, angles and scale from its scene
        /// object into the transform component, so edits start from the pose actually shown.
        /// </summary>
        public void AddToSelection(Entity part, bool update = true)
        {
            this.myActiveParts.Add(part);
            SpotUtility.SetSelector(part, true, null);
            TransformComponent v = part.GetComponent<TransformComponent>(TransformComponent.TypeIndex);
            v.setPosition(v.getBaseObject().transform.localPosition);
            Vector3 vect = v.getBaseObject().transform.localScale;
            v.setZAngle(TransformComponent.ToAngle(v.getBaseObject().transform.localEulerAngles.z));
            v.setXZAngle(TransformComponent.ToAngle(v.getBaseObject().transform.localEulerAngles.y));
            v.setScale(vect.x, vect.y);
            v.transformable = true;
            if (update)
            {
                this.RefreshScene();
            }
        }

        /// <summary>
        /// Hides the selector and locks the transform. Removing a part that is not selected only
        /// does the visual reset.
        /// </summary>
        public void RemoveFromSelection(Entity part, bool update = true)
        {
            SpotUtility.SetSelector(part, false, null);
            this.myActiveParts.Remove(part);
            TransformComponent v = part.GetComponent<TransformComponent>(TransformComponent.TypeIndex);
            v.transformable = false;
            if (update)
            {
                this.RefreshScene();
            }
        }

        /// <summary>
        /// Unselects every selected entity, then also sets transformable false on every part in
        /// cloneParts. The first loop is what covers a selected root, since the root is not in
        /// cloneParts.
        /// </summary>
        public void ClearSelection(bool update = true)
        {
            for (int i = 0; (i < this.myActiveParts.Count); i = (i + 1))
            {
                EntityBase selected = this.myActiveParts[i];
                SpotUtility.SetSelector(selected, false, null);
                TransformComponent t = selected.GetComponent<TransformComponent>(TransformComponent.TypeIndex);
                t.transformable = false;
            }

            this.myActiveParts.Clear();
            for (int i = 0; (i < this.cloneParts.Count); i = (i + 1))
            {
                TransformComponent v = this.cloneParts[i].GetComponent<TransformComponent>(TransformComponent.TypeIndex);
                v.transformable = false;
            }

            if (update)
            {
                this.RefreshScene();
            }
        }

        /// <summary>
        /// Rebuilds Z from myPartsOrder, with earlier names placed in front. Example with order [A,
        /// B, Main, C, D]: the main index is 2, so A gets 0.0002, B 0.0001, Main 0, C -0.0001 and D
        /// -0.0002. Only Z changes; X and Y stay. The selection is cleared with a refresh first.
        /// </summary>
        public void updatePartsZ()
        {
            ClearSelection(true);
            int mainPartIndex = myPartsOrder.IndexOf(mainPartName);
            copiedParts.transform.localPosition = new Vector3(copiedParts.transform.localPosition.x, copiedParts.transform.localPosition.y, 0f);
            for (int i = mainPartIndex - 1; (i >= 0); i = (i - 1))
            {
                ni.game.based.BaseObject part = cloneDict.Get(myPartsOrder[i]).GetComponent<TransformComponent>(TransformComponent.TypeIndex).getBaseObject();
                Vector3 where = new Vector3(part.transform.localPosition.x, part.transform.localPosition.y, (distanceS * (mainPartIndex - i)));
                part.transform.localPosition = where;
            }

            for (int j = mainPartIndex; (j < myPartsOrder.Count); j = (j + 1))
            {
                ni.game.based.BaseObject part = cloneDict.Get(myPartsOrder[j]).GetComponent<TransformComponent>(TransformComponent.TypeIndex).getBaseObject();
                Vector3 where = new Vector3(part.transform.localPosition.x, part.transform.localPosition.y, (-distanceS * (j - mainPartIndex)));
                part.transform.localPosition = where;
            }
        }

        /// <summary>
        /// Sorts names by descending Z through comprerZ, the same direction updatePartsZ uses, so
        /// sorting after a depth edit and then calling updatePartsZ keeps the order stable.
        /// </summary>
        public void SortPartsByDepth()
        {
            myPartsOrder.Sort(new System.Comparison<Str>(comprerZ));
        }

        /// <summary>
        /// Ctrl+S saves under the name in the toolbox field and the current category. Every key,
        /// including S, is then passed on for moving or deleting the selected parts.
        /// </summary>
        public void HandleKeyDown(KeyDownEvent a)
        {
            switch (a.myKeyCode)
            {
                case KeyCode.S:
                    if (GameContext.Windows.isAnyControlPressed())
                    {
                        SaveComposite(Str.create(scene.MyToolBox.nameField.getValue()), myCategory, true);
                    }

                    break;
            }

            moveSelectedParts(a);
        }

        /// <summary>
        /// Arrow and Delete handling runs only while GameContext.IsStartupDone is false.
        /// </summary>
        private void moveSelectedParts(KeyDownEvent a)
        {
            if (GameContext.IsStartupDone)
            {
                return;
            }

            // Walks a copy of the selection, because Delete removes the part from myActiveParts
            // and updatePartsZ clears the selection during the walk.
            List<Entity> selectedParts = new List<Entity>(myActiveParts);
            for (int i = (selectedParts.Count - 1); i >= 0; i = (i - 1))
            {
                Entity obj = selectedParts[i];
                TransformSelectedPart(a, obj);
            }
        }

        /// <summary>
        /// Arrow keys nudge the part by 0.01, or 0.1 with Shift, and refresh the scene's transform
        /// panel. Delete removes the part completely: it is unselected, its scene object is
        /// destroyed and detached from the root, its entity is released, and its name is dropped
        /// from myPartsOrder and cloneDict.
        /// </summary>
        private void TransformSelectedPart(KeyDownEvent a, Entity obj)
        {
            switch (a.myKeyCode)
            {
                case KeyCode.UpArrow:
                    this.MoveSelectedPart(obj, GameContext.Windows.isAnyShiftPressed(), 0f, 0.01f);
                    this.scene.updateTransformProperty();
                    break;
                case KeyCode.DownArrow:
                    this.MoveSelectedPart(obj, GameContext.Windows.isAnyShiftPressed(), 0f, -0.01f);
                    this.scene.updateTransformProperty();
                    break;
                case KeyCode.LeftArrow:
                    this.MoveSelectedPart(obj, GameContext.Windows.isAnyShiftPressed(), -0.01f, 0f);
                    this.scene.updateTransformProperty();
                    break;
                case KeyCode.RightArrow:
                    this.MoveSelectedPart(obj, GameContext.Windows.isAnyShiftPressed(), 0.01f, 0f);
                    this.scene.updateTransformProperty();
                    break;
                case KeyCode.Delete:
                    // Refreshes only when this is the last selected part, so deleting several
                    // parts does not redraw for each one.
                    RemoveFromSelection(obj, (myActiveParts.Count == 1));
                    TransformComponent v = obj.GetComponent<TransformComponent>(TransformComponent.TypeIndex);
                    v.getBaseObject().destroy();
                    this.copiedParts.removePart(v.getBaseObject());
                    // The name is read before the entity is released and is then used to remove it
                    // from myPartsOrder and cloneDict.
                    EntityNameIndex o = obj.GetComponent<EntityNameIndex>(EntityNameIndex.TypeIndex);
                    Str name = o.Name;
                    GameContext.ParticlePool.Release(obj);
                    this.cloneParts.Remove(obj);
                    this.myPartsOrder.Remove(name);
                    this.cloneDict.Remove(name);
                    // Closes the gap in depth and clears the selection. Later iterations still
                    // delete their parts, because the caller walks a copy of the list.
                    this.updatePartsZ();
                    this.scene.GetPartList().UpdateInfo();
                    this.RefreshScene();
                    break;
            }
        }

        /// <summary>
        /// Shift multiplies the step by ten. transformable is on only while the offsets are written
        /// and is left off afterwards, even for a selected part.
        /// </summary>
        private void MoveSelectedPart(EntityBase obj, bool shiftPressed, float dx, float dy)
        {
            if (shiftPressed)
            {
                dx = (dx * (10f));
                dy = (dy * (10f));
            }

            TransformComponent v = obj.GetComponent<TransformComponent>(TransformComponent.TypeIndex);
            v.transformable = true;
            v.offsetX = (v.offsetX + dx);
            v.offsetY = (v.offsetY + dy);
            v.transformable = false;
        }

        /// <summary>
        /// Affects only tech-type parts. Active shows them at alpha 0.5 and makes them clickable;
        /// inactive dims them to 0.1 and unbinds their mouse handling, so they cannot be picked.
        /// </summary>
        public void SetTechPartHighlight(bool activeState)
        {
            for (int q = 0; (q < cloneParts.Count); q = (q + 1))
            {
                TransformComponent v = cloneParts[q].GetComponent<TransformComponent>(TransformComponent.TypeIndex);
                RendererHolder2 r = cloneParts[q].GetComponent<RendererHolder2>(RendererHolder2.TypeIndex);
                if (ni.game.based.BaseObject.isTechPartType(v.getBaseObject().PartType))
                {
                    if (activeState)
                    {
                        r.renderer.setAlpha(0.5f);
                    }
                    else
                    {
                        r.renderer.setAlpha(0.1f);
                    }

                    this.SetAsClone(cloneParts[q], activeState);
                }
            }
        }

        /// <summary>
        /// Marks the scene for redraw. It needs a scene, unlike the methods that check for null.
        /// </summary>
        public void RefreshScene()
        {
            scene.SetDirty();
        }

        /// <summary>
        /// Destroys each part's scene object when present and releases its entity, then empties all
        /// part collections. It then releases the root entity and destroys the root animator,
        /// leaving HasRootPart false.
        /// </summary>
        public void ClearParts()
        {
            for (int i = 0; (i < cloneParts.Count); i = (i + 1))
            {
                EntityBase which = cloneParts[i];
                TransformComponent v = which.GetComponent<TransformComponent>(TransformComponent.TypeIndex);
                if (v.getBaseObject() != null)
                {
                    v.getBaseObject().destroy();
                }

                GameContext.ParticlePool.Release(which);
            }

            myActiveParts.Clear();
            cloneParts.Clear();
            myPartsOrder.Clear();
            cloneDict.Clear();
            if ((originalParts != null))
            {
                GameContext.ParticlePool.Release(originalParts);
                originalParts = null;
            }

            if ((copiedParts != null))
            {
                copiedParts.destroy();
                copiedParts = null;
            }
        }

        /// <summary>
        /// Loads a composite by name, first clearing any loaded one and the timeline.
        /// </summary>
        public void LoadComposite(Str sequence)
        {
            if (this.HasRootPart())
            {
                this.ClearParts();
                if ((scene != null))
                {
                    scene.GetTimeline().Clear();
                }
            }

            // There are three cases. No JSON gives an empty root built from "_sys_", and
            // baseSequenceName and myCategory keep their previous values. Composite JSON builds
            // the root from the sequence itself and loads its independent parts. Any other
            // animation becomes the only part of a new "_sys_" root.
            ni.serialization.JsonSerializer serializer = AnimatorRegistry.getJson(sequence);
            if ((serializer == null))
            {
                originalParts = this.CreateCopyPart(Str.create("_sys_"));
                EntityNameIndex o = originalParts.GetComponent<EntityNameIndex>(EntityNameIndex.TypeIndex);
                o.BindEntity(originalParts, mainPartName);
                myPartsOrder.Add(mainPartName);
                cloneDict.Put(mainPartName, originalParts);
            }
            else if (serializer.getBool("composite", false))
            {
                this.baseSequenceName = serializer.getStr("base");
                // A composite saved with an empty "base" uses its own name as the base.
                if ((this.baseSequenceName == Str.Empty))
                {
                    this.baseSequenceName = sequence;
                }

                originalParts = this.CreateCopyPart(sequence);
                myCategory = AnimatorRegistry.getCategory(sequence);
                EntityNameIndex o = originalParts.GetComponent<EntityNameIndex>(EntityNameIndex.TypeIndex);
                o.BindEntity(originalParts, mainPartName);
                myPartsOrder.Add(mainPartName);
                cloneDict.Put(mainPartName, originalParts);
                List<SequencePart> partsList = this.copiedParts.getParts();
                for (int i = 0; (i < partsList.Count); i = (i + 1))
                {
                    SequencePart p = partsList[i];
                    if (p.myIndependent)
                    {
                        this.LoadPart(p);
                    }
                }

                // Only sequences still lacking key frames get defaults, so frames loaded from the
                // file survive.
                this.CreateDefaultFrame(partsList);
            }
            else
            {
                Debug.Log(("create empty object with name: " + sequence + " and add as part object with name: " + sequence));
                originalParts = this.CreateCopyPart(Str.create("_sys_"));
                baseSequenceName = sequence;
                myCategory = AnimatorRegistry.getCategory(sequence);
                EntityNameIndex o = originalParts.GetComponent<EntityNameIndex>(EntityNameIndex.TypeIndex);
                o.BindEntity(originalParts, mainPartName);
                myPartsOrder.Add(mainPartName);
                cloneDict.Put(mainPartName, originalParts);
                // Only in this branch is the root entity itself given click and drag handling.
                this.SetAsClone(originalParts, true);
                EntityBase child = this.AddPart(sequence, sequence, ni.game.based.PartTypeEnum.normal, false);
                MeshAnimationState childState = child.GetComponent<MeshAnimationState>(MeshAnimationState.TypeIndex);
                childState.meshAnimator.setSequence(childState.meshAnimator.getDefaultSequence(), false);
                // The root copies the part's sequence layout so the timeline has a sequence for
                // each of the part's animations.
                AssetOne(copiedParts, childState.meshAnimator);
                copiedParts.setSequence(copiedParts.getDefaultSequence(), false);
                this.CreateDefaultFrame(copiedParts.getParts());
            }

            // The root entity's offsets are zeroed so the composite starts at its anchor.
            TransformComponent cp = originalParts.GetComponent<TransformComponent>(TransformComponent.TypeIndex);
            cp.offsetX = 0f;
            cp.offsetY = 0f;
            if ((scene != null))
            {
                scene.SetComposite(sequence.String);
                scene.GetRoot().addChild(copiedParts, default(Vector3), false);
                scene.GetTimeline().Reload();
                scene.ReloadResources();
                scene.Load(false);
            }

            if ((scene != null))
            {
                // Setting frame to -1 first makes the StoreCurrentFrame call inside
                // SetCurrentFrame skip, so nothing from a stale frame index is written into the
                // freshly loaded key frames.
                this.frame = -1;
                SetCurrentFrame(0);
            }
            else
            {
                // Without a scene, transforms are only synced; HasValidFrame is false, so the
                // StoreCurrentFrame call returns at once.
                UpdateTransformProperty();
                StoreCurrentFrame();
            }

            if ((scene != null))
            {
                this.RefreshScene();
                this.SetTechPartHighlight(SettingsStorage.GetBool("TechPartActive", true));
            }
        }

        /// <summary>
        /// Removes the idle0 sequence from the root, then gives the root a placeholder for each of
        /// the part's sequences, with the same name and camera layout. Each placeholder has one
        /// empty frame at 30 fps and records the part's real frame count in
        /// myFramesCountForComposite. For example, a 12-frame part sequence becomes a 1-frame root
        /// sequence with a count of 12. Null camera slots in the part stay unset.
        /// </summary>
        private static void AssetOne(MeshAnimator emptyObject, MeshAnimator p)
        {
            emptyObject._sys_removeSequence(ni.game.logic.SystemStrings.str_idle0);
            ActionList<Str> allSequences = p.getSequences();
            for (int i = 0; (i < allSequences.GetCount()); i = (i + 1))
            {
                Str sequenceName = allSequences.GetAt(i);
                Sequence sequence = p.getSequence(sequenceName);
                if ((sequence.myCameras != null))
                {
                    Sequence newSequence = new Sequence();
                    newSequence.myCameras = new ActionList<Sequence>(8);
                    for (int j = 0; (j < sequence.myCameras.GetCount()); j = (j + 1))
                    {
                        if ((sequence.myCameras.GetAt(j) != null))
                        {
                            newSequence.myCameras.Set(j, new Sequence());
                            newSequence.myCameras.GetAt(j).myFPS = 30;
                            newSequence.myCameras.GetAt(j).myFrames = new Frame[1];
                            Frame f = new Frame();
                            newSequence.myCameras.GetAt(j).myFrames[0] = f;
                            if ((sequence.myCameras.GetAt(j).myFrames != null))
                            {
                                newSequence.myCameras.GetAt(j).myFramesCountForComposite = sequence.myCameras.GetAt(j).myFrames.Length;
                            }
                        }
                    }

                    emptyObject._sys_addSequence(sequenceName, newSequence);
                }
                else
                {
                    Sequence newSequence = new Sequence();
                    newSequence.myFPS = 30;
                    newSequence.myFrames = new Frame[1];
                    Frame f = new Frame();
                    newSequence.myFrames[0] = f;
                    if ((sequence.myFrames != null))
                    {
                        newSequence.myFramesCountForComposite = sequence.myFrames.Length;
                    }

                    emptyObject._sys_addSequence(sequenceName, newSequence);
                }
            }
        }

        /// <summary>
        /// Camera sequences recurse into each slot under "name/index", for example "walk/0" and
        /// "walk/1". Null slots return at the null check. A leaf sequence becomes a 30 fps entry
        /// with one frame covering the whole quad (pivot 0.5, size 1, UV 0 to 1), plus a composite
        /// frame count if positive, plus a "keyframes" array.
        /// </summary>
        private void SerializeAnimation(AnimatorObjectSerializer animator, Sequence sequence, string sequenceName)
        {
            if ((sequence == null))
            {
                return;
            }

            if ((sequence.myCameras != null))
            {
                for (int i = 0; (i < sequence.myCameras.GetCount()); i = (i + 1))
                {
                    this.SerializeAnimation(animator, sequence.myCameras.GetAt(i), (sequenceName + "/" + i));
                }

                return;
            }

            AnimatorSequenceSerializer sequenceSerializer = new AnimatorSequenceSerializer(sequenceName, 30);
            animator.addSequence(sequenceSerializer);
            if ((sequence.myFramesCountForComposite > 0))
            {
                sequenceSerializer.setCompositeFrameCount(sequence.myFramesCountForComposite);
            }

            AnimatorFrameSerializer frameSerializer = new AnimatorFrameSerializer();
            frameSerializer.PX = 0.5f;
            frameSerializer.PY = 0.5f;
            frameSerializer.W = 1f;
            frameSerializer.H = 1f;
            frameSerializer.U = 0f;
            frameSerializer.V = 0f;
            frameSerializer.CU = 1f;
            frameSerializer.CV = 1f;
            sequenceSerializer.addFrame(frameSerializer);
            if (((sequence.myKeyFrames != null) && (sequence.myKeyFrames.GetCount() > 0)))
            {
                ni.serialization.JsonSerializer.Array keyframes = sequenceSerializer.Serializer.addArray("keyframes", null);
                for (int j = 0; (j < sequence.myKeyFrames.GetCount()); j = (j + 1))
                {
                    ni.serialization.JsonSerializer keyframe = keyframes.addItem();
                    KeyFrame kf = sequence.myKeyFrames.GetAt(j);
                    // Each key frame's myPart is resolved against the root animator and stored on
                    // the key frame before it is serialized.
                    kf.myPart = kf.getPart(copiedParts);
                    kf.serialize(keyframe);
                }
            }
        }

        /// <summary>
        /// Stores the frame being edited first, so unsaved transforms are included. Returns null
        /// when no composite is loaded, and a null category falls back to the loaded one.
        /// Sequences, the base name and every independent part, with its commands when it is a
        /// MeshAnimator, go into the serializer.
        /// </summary>
        public AnimatorObjectSerializer SaveComposite(Str animationName, string categoryName = null, bool saveToFile = true)
        {
            this.StoreCurrentFrame();
            if (originalParts == null)
            {
                return null;
            }

            if (categoryName == null)
            {
                categoryName = myCategory;
            }

            AnimatorSerializer root = new AnimatorSerializer(Str.Empty, AnimatorType.meshAnimator);
            AnimatorObjectSerializer animator = new AnimatorObjectSerializer(animationName, categoryName, true);
            root.addObject(animator);
            ActionList<Str> allSequences = copiedParts.getSequences();
            for (int i = 0; (i < allSequences.GetCount()); i = (i + 1))
            {
                Str sequenceName = allSequences.GetAt(i);
                Sequence sequence = this.copiedParts.getSequence(sequenceName);
                this.SerializeAnimation(animator, sequence, sequenceName.String);
            }

            animator.Serializer.add("base", baseSequenceName);
            List<SequencePart> parts = copiedParts.getParts();
            for (int i = 0; (i < parts.Count); i = (i + 1))
            {
                SequencePart p = parts[i];
                if (p.myIndependent)
                {
                    AnimatorPartSerializer partSerializer = new AnimatorPartSerializer(p.mySequencePart.getName().String, p.mySequenceName.String, p.mySequencePart.PartType);
                    animator.addPart(partSerializer);
                    MeshAnimator q = (object)p.mySequencePart as MeshAnimator;
                    if ((q != null))
                    {
                        ActionList<KeyFrameCommand> commands = q.myCommands;
                        if (((commands != null) && (commands.GetCount() > 0)))
                        {
                            ni.serialization.JsonSerializer.Array keyframes = partSerializer.Serializer.addArray("commands", null);
                            for (int o = 0; o < commands.GetCount(); o++)
                            {
                                commands.GetAt(o).serialize(keyframes.addItem());
                            }
                        }
                    }
                }
            }

            if (saveToFile)
            {
                string savePath = BuildAnimationPath(animationName.String);
                // An existing file is logged as an error and deleted, then replaced.
                if (System.IO.File.Exists(savePath))
                {
                    Debug.LogError(("file " + savePath + " already exists"));
                    System.IO.File.Delete(savePath);
                }

                root.writeToFile(savePath, true);
                // Version, format and a category copied from the "t" key are added after the file
                // is written. The serializer is then registered and the animations are
                // re-imported.
                animator.Serializer.add("ver", "1.0");
                animator.Serializer.add("format", "meshAnimator");
                animator.Serializer.add("category", animator.Serializer.getString("t", string.Empty));
                AnimatorRegistry.registerNewObject(animator.Serializer, null, false);
                AnimatorImporter.importAnimation(false);
            }

            return animator;
        }

        /// <summary>
        /// Drops the selection and all parts, ends the debug session, clears the editor-running
        /// flag and returns to the previous level or window. destroy runs last, after everything
        /// that still reads this editor's state.
        /// </summary>
        public void CloseEditor()
        {
            this.ClearSelection(false);
            this.ClearParts();
            CheatCommands.ClearDebugSession();
            GameContext.IsEditorRunning(false);
            GameContext.Levels.loadLevelOrWindow(GameContext.Levels.getPreviousStatePath(), 0);
            destroy();
        }

        /// <summary>
        /// Copies position, Z and XZ angles and X and Y scale from each part's scene object into
        /// its transform component. This covers every part in cloneParts, selected or not, and not
        /// the root.
        /// </summary>
        private void UpdateTransformProperty()
        {
            for (int i = 0; (i < cloneParts.Count); i = (i + 1))
            {
                EntityBase part = cloneParts[i];
                TransformComponent v = part.GetComponent<TransformComponent>(TransformComponent.TypeIndex);
                v.setPosition(v.getBaseObject().transform.localPosition);
                Vector3 vect = v.getBaseObject().transform.localScale;
                v.setZAngle(TransformComponent.ToAngle(v.getBaseObject().transform.localEulerAngles.z));
                v.setXZAngle(TransformComponent.ToAngle(v.getBaseObject().transform.localEulerAngles.y));
                v.setScale(vect.x, vect.y);
            }
        }

        /// <summary>
        /// Does nothing before a composite is loaded. Otherwise it saves the current frame,
        /// switches, stops the root's animation through its entity's StopHandlerComponent, and
        /// jumps the animator to the new frame. Transform components are then resynced from the
        /// posed scene objects, and the scene's part list is reordered.
        /// </summary>
        public void SetCurrentFrame(int frame)
        {
            if ((copiedParts != null))
            {
                this.StoreCurrentFrame();
                this.frame = frame;
                StopHandlerComponent stopHandler = copiedParts.getEntity().GetComponent<StopHandlerComponent>(StopHandlerComponent.TypeId);
                stopHandler.SetStopping(true);
                copiedParts.setFrame(frame);
                this.UpdateTransformProperty();
                if ((scene != null))
                {
                    scene.SetDirty();
                    scene.GetPartList().updateItemOrder();
                }
            }
        }

        public void RefreshCurrent()
        {
            this.StoreCurrentFrame();
        }

        /// <summary>
        /// Adds a new sequence to the root, either with eight camera slots each holding a default
        /// one-frame sequence, or as a single default sequence. One key frame per part is added at
        /// frame 0 on the top-level sequence object in both cases, and the timeline is reloaded,
        /// which needs a scene.
        /// </summary>
        public void AddSequence(string frameName, bool addCamera = true)
        {
            Str name = Str.create(frameName);
            Sequence sequence;
            if (addCamera)
            {
                sequence = new Sequence();
                sequence.myCameras = new ActionList<Sequence>(8);
                for (int i = 0; (i < 8); i = (i + 1))
                {
                    sequence.myCameras.Set(i, createDefaultFrame());
                }

                copiedParts._sys_addSequence(name, sequence);
            }
            else
            {
                sequence = createDefaultFrame();
                copiedParts._sys_addSequence(name, sequence);
            }

            List<SequencePart> parts = copiedParts.getParts();
            for (int i = 0; (i < parts.Count); i = (i + 1))
            {
                Str sequenceName = parts[i].mySequenceName;
                KeyFrameBuilder.AddKeyFrameToSequence(KeyFrameBuilder.CreateKeyFrame(sequenceName, cloneDict.Get(sequenceName), 0), sequence);
            }

            scene.GetTimeline().Reload();
        }

        /// <summary>
        /// A sequence with a single empty frame and no key frames; the FPS is not set here.
        /// </summary>
        private static Sequence createDefaultFrame()
        {
            Sequence sequenceData = new Sequence();
            sequenceData.myFrames = new Frame[1];
            Frame f = new Frame();
            sequenceData.myFrames[0] = f;
            return sequenceData;
        }

        /// <summary>
        /// Acts only when exactly one part is selected. The type string must be a PartTypeEnum
        /// name, since Enum.Parse throws for unknown names. Tech types get alpha 0.5, and other
        /// types leave alpha unchanged.
        /// </summary>
        public void SetPartType(Str type)
        {
            if ((this.myActiveParts.Count == 1))
            {
                TransformComponent v = this.myActiveParts[0].GetComponent<TransformComponent>(TransformComponent.TypeIndex);
                RendererHolder2 r = this.myActiveParts[0].GetComponent<RendererHolder2>(RendererHolder2.TypeIndex);
                v.getBaseObject().PartType = (ni.game.based.PartTypeEnum)System.Enum.Parse(typeof(ni.game.based.PartTypeEnum), type.String);
                if (ni.game.based.BaseObject.isTechPartType((ni.game.based.PartTypeEnum)System.Enum.Parse(typeof(ni.game.based.PartTypeEnum), type.String)))
                {
                    r.renderer.setAlpha(0.5f);
                }
            }
        }

        /// <summary>
        /// Name under which the root entity is stored in myPartsOrder and cloneDict, and the
        /// reference point for depth.
        /// </summary>
        private static readonly Str mainPartName = Str.create("Main");
        /// <summary>
        /// Z spacing between neighbouring parts in myPartsOrder.
        /// </summary>
        private static readonly float distanceS = 0.0001f;

        /// <summary>
        /// Bound as the drag-change callback in SetAsClone.
        /// </summary>
        private static void OnDragChange()
        {
        }

        /// <summary>
        /// Bound as the drag-end callback in SetAsClone.
        /// </summary>
        private static void OnDragFinish()
        {
        }

        /// <summary>
        /// Orders names by the descending local Z of their scene objects, with near-equal values
        /// counting as equal. For example, A at 0.0002 against B at -0.0001 returns -1, so A sorts
        /// first. Both names must be in cloneDict.
        /// </summary>
        private int comprerZ(Str a, Str o)
        {
            EntityBase compositePartA = cloneDict.Get(a);
            EntityBase compositePartB = cloneDict.Get(o);
            ni.game.based.BaseObject objectA = compositePartA.GetComponent<TransformComponent>(TransformComponent.TypeIndex).getBaseObject();
            ni.game.based.BaseObject objectB = compositePartB.GetComponent<TransformComponent>(TransformComponent.TypeIndex).getBaseObject();
            if (NIMathUtils.equal(objectA.transform.localPosition.z, objectB.transform.localPosition.z))
            {
                return 0;
            }

            if (objectA.transform.localPosition.z > objectB.transform.localPosition.z)
            {
                return -1;
            }

            return 1;
        }

        /// <summary>
        /// Holds the editor and the event subscription so the subscription can be removed through
        /// StopListening.
        /// </summary>
        private sealed class ClickListener
        {
            internal IListenerHolder listenerHolder;
            internal CompositeAnimationEditor editor;

            internal void OnMouseClick(MouseClickEvent e)
            {
                if (!GameContext.IsEditorRunning())
                {
                    return;
                }

                if (GameContext.Windows.isAnyAltPressed() || GameContext.Windows.isAnyControlPressed())
                {
                    return;
                }

                // A left click that hits nothing, or any other button, clears the selection. It
                // refreshes only when something was selected. Clicks are ignored while Alt or
                // Control is held, or while no editor is running.
                if (GameContext.Windows.isRaycastHitsEmpty() || !e.isLeftButtonClick)
                {
                    // Passing whether anything was selected makes a click on empty space redraw
                    // only when the selection actually changes.
                    this.editor.ClearSelection(this.editor.myActiveParts.Count != 0);
                }
            }

            internal void StopListening()
            {
                this.listenerHolder.unlisten();
            }
        }

        /// <summary>
        /// Pairs a part entity with the editor that owns it, for its handlers.
        /// </summary>
        private sealed class DragContext
        {
            internal Entity part;
            internal CompositeAnimationEditor owner;
        }

        /// <summary>
        /// Per-part mouse callbacks. selection is the part's StopHandlerComponent, whose IsStopping
        /// gates every handler except OnDragEnd.
        /// </summary>
        private sealed class DragHandlers
        {
            internal StopHandlerComponent selection;
            internal DragContext context;

            /// <summary>
            /// Needs a scene. Shift toggles the part in or out of the selection; a plain click
            /// makes it the only selected part.
            /// </summary>
            internal void OnSelectClick()
            {
                if ((this.context.owner.scene != null) && this.selection.IsStopping())
                {
                    if (GameContext.Windows.isAnyShiftPressed())
                    {
                        if (this.context.owner.myActiveParts.IndexOf(this.context.part) == -1)
                        {
                            this.context.owner.AddToSelection(this.context.part, true);
                        }
                        else
                        {
                            this.context.owner.RemoveFromSelection(this.context.part, true);
                        }
                    }
                    else
                    {
                        this.context.owner.ClearSelection(false);
                        this.context.owner.AddToSelection(this.context.part, true);
                    }
                }
            }

            /// <summary>
            /// Needs a valid frame. An unselected part is added, keeping the others, and made
            /// transformable. An already selected part collapses the selection to itself. Hover is
            /// then disabled on every unselected part so the drag does not highlight them;
            /// OnDragEnd turns it back on.
            /// </summary>
            internal void OnSelectHold()
            {
                if (this.selection.IsStopping() && this.context.owner.HasValidFrame())
                {
                    if (this.context.owner.myActiveParts.IndexOf(this.context.part) == -1)
                    {
                        this.context.owner.AddToSelection(this.context.part, true);
                        TransformComponent v = this.context.part.GetComponent<TransformComponent>(TransformComponent.TypeIndex);
                        v.transformable = true;
                    }
                    else
                    {
                        this.context.owner.SelectSingle(this.context.part);
                    }

                    for (int i = 0; i < this.context.owner.cloneParts.Count; i = (i + 1))
                    {
                        Entity cl = this.context.owner.cloneParts[i];
                        if (!this.context.owner.myActiveParts.Contains(cl))
                        {
                            SpotUtility.SetHoverEnabled(cl, false);
                        }
                    }
                }
            }

            /// <summary>
            /// Moves every selected part by the same delta through its offsets, so a group drag
            /// keeps relative positions. The transform panel is refreshed once per moved part.
            /// </summary>
            internal void OnDragMove(Vector3 delta)
            {
                if (this.selection.IsStopping() && this.context.owner.HasValidFrame())
                {
                    for (int i = 0; i < this.context.owner.myActiveParts.Count; i = (i + 1))
                    {
                        EntityBase cl = this.context.owner.myActiveParts[i];
                        TransformComponent v = cl.GetComponent<TransformComponent>(TransformComponent.TypeIndex);
                        v.offsetX = (v.offsetX + delta.x);
                        v.offsetY = (v.offsetY + delta.y);
                        this.context.owner.scene.updateTransformProperty();
                    }
                }
            }

            /// <summary>
            /// Re-enables hover on every part, undoing what OnSelectHold turned off.
            /// </summary>
            internal void OnDragEnd()
            {
                for (int i = 0; i < this.context.owner.cloneParts.Count; i = (i + 1))
                {
                    EntityBase cl = this.context.owner.cloneParts[i];
                    SpotUtility.SetHoverEnabled(cl, true);
                }
            }
        }
    }
}
