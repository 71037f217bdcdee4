/*
 * Draws a frame around the camera view from mesh animation parts, shared per resource name. A
 * placed BorderTiled is a proxy that holds resource names. initialize looks up or builds the
 * single real border for that name in a static map and reparents it under the proxy, so proxies
 * with the same name share one set of meshes. The real border holds either two mirrored halves or
 * a nine-slot frame whose missing slots are mirrored copies of others, plus optional top and
 * bottom extras. setSizeAndPosition fits these to the camera edges, again on each resolution
 * change while shown, and hide parks the real border under a shared holder.
 */
using Alignments;
using App.Editor.Events;
using App.Jobs;
using ni.animation;
using ni.animation.mesh;
using ni.camera;
using ni.events;
using ni.game.based;
using ni.game.logic;
using ni.game.tutorial;
using ni.serialization;
using ni.utils;
using ni.utils.str;
using ScreenEvents;
using UnityEngine;

namespace ni.ui.borders
{
    public class BorderTiled : BaseObject
    {
        /// <summary>
        /// One real border per resource name; an entry whose object is no longer alive is replaced
        /// on the next initialize.
        /// </summary>
        private static readonly LookupMap<Str, BorderTiled> myBordersMap = new LookupMap<Str, BorderTiled>();
        /// <summary>
        /// Created lazily by getHolder as the parent for parked real borders.
        /// </summary>
        private static BaseObject myBordersHolder;

        /// <summary>
        /// Slots 1 to 9 form the nine-slot frame laid out like a keypad, with 1 at top-left and 9
        /// at bottom-right. Slots 0 and 10 are the two halves of the cut frame, and 11 and 12 are
        /// the top and bottom extras.
        /// </summary>
        private const int partsArraySize = 13;

        private static readonly Str str_part0 = Str.create("part0");
        private static readonly Str str_part1 = Str.create("part1");
        private static readonly Str str_part2 = Str.create("part2");
        private static readonly Str str_part3 = Str.create("part3");
        private static readonly Str str_part4 = Str.create("part4");
        private static readonly Str str_part6 = Str.create("part6");
        private static readonly Str str_part7 = Str.create("part7");
        private static readonly Str str_part8 = Str.create("part8");
        private static readonly Str str_part9 = Str.create("part9");

        /// <summary>
        /// These five arrays are indexed by slot and are filled only on a real border. Widths and
        /// heights are the unscaled frame bounds, and the sign arrays hold the 1 or -1 mirroring
        /// given to createPart.
        /// </summary>
        private readonly MeshAnimator[] myParts = new MeshAnimator[partsArraySize];
        private readonly float[] myPartOriginalWidths = new float[partsArraySize];
        private readonly float[] myPartOriginalHeights = new float[partsArraySize];
        private readonly float[] myPartScaleSignsX = new float[partsArraySize];
        private readonly float[] myPartScaleSignsY = new float[partsArraySize];

        /// <summary>
        /// On a proxy, this is the shared real border it currently shows; on the real border itself
        /// it is left unset.
        /// </summary>
        private BorderTiled _myRealBorder;
        private IListenerHolder myScreenResizeListener;
        private Str myResName;
        /// <summary>
        /// Set in initialize only when that resource exists and the real border is first built;
        /// otherwise it keeps the value read in _unSerializeImpl.
        /// </summary>
        private Str myTopUpResName;
        private Str myBottomUpResName;
        /// <summary>
        /// True only for the shared objects created inside initialize; proxies leave it false.
        /// </summary>
        private bool isRealBorder;

        public BorderTiled()
        {
        }

        /// <summary>
        /// The names come from _unSerializeImpl, which reads them before calling this.
        /// </summary>
        protected override void onCreated()
        {
            initialize(myResName, myTopUpResName, myBottomUpResName);
            show();
        }

        /// <summary>
        /// Unity calls this whenever the object is enabled, so a proxy that is enabled again pulls
        /// its parked border back as a child.
        /// </summary>
        private void OnEnable()
        {
            updateBorderResources();
        }

        /// <summary>
        /// Does nothing for an empty name or for the real border. A proxy with no border yet builds
        /// one and lays it out. A proxy that already has a border only reattaches it, without a new
        /// layout.
        /// </summary>
        public void updateBorderResources()
        {
            if (Str.isNullOrEmpty(myResName))
                return;

            if (isRealBorder == false)
            {
                if (_myRealBorder == null)
                {
                    initialize(myResName, myTopUpResName, myBottomUpResName);
                    setSizeAndPosition();
                }

                if (_myRealBorder != null)
                    addChild(_myRealBorder, Vector3.zero);
            }
        }

        /// <summary>
        /// An empty name, or one AnimatorRegistry does not know, clears myResName and returns.
        /// Later updateBorderResources and setSizeAndPosition calls on this proxy then return
        /// early.
        /// </summary>
        public void initialize(Str name, Str topUpName = null, Str bottomUpName = null)
        {
            if (Str.isNullOrEmpty(name))
            {
                myResName = Str.Empty;
                return;
            }

            if (AnimatorRegistry.isObjectExists(name, null) == false)
            {
                myResName = Str.Empty;
                return;
            }

            myResName = name;

            _myRealBorder = myBordersMap.Get(name);
            if (_myRealBorder == null || _myRealBorder.isAlive() == false)
            {
                // _myRealBorder must be set before any createPart call, because createPart writes
                // into the arrays of _myRealBorder rather than this proxy's.
                _myRealBorder = createObject<BorderTiled>(null, false);
                _myRealBorder.name = name.String;
                _myRealBorder.isRealBorder = true;

                myBordersMap.Put(name, _myRealBorder);

                // A part0 sequence selects the cut frame: the same mesh goes in slot 0 and,
                // flipped in X, in slot 10.
                if (AnimatorRegistry.isObjectExists(name, str_part0))
                {
                    createPart(0, myResName, str_part0,
                        1.0f, 1.0f);

                    createPart(10, myResName, str_part0,
                        -1.0f, 1.0f);
                }
                else
                {
                    // Otherwise each partN sequence that exists goes straight into slot N, so a
                    // resource with all of part1 to part9 needs no mirroring.
                    for (int i = 1; i <= 9; i++)
                    {
                        Str correctName = Str.create("part" + i);
                        if (AnimatorRegistry.isObjectExists(name, correctName))
                            createPart(i, myResName, correctName, 1.0f, 1.0f);
                    }

                    // Missing slots are filled with mirrored copies of others. Each edge takes its
                    // opposite edge flipped, and each corner tries one partner when that sequence
                    // exists and otherwise another. With only part1 and part9 as corners, slot 3
                    // gets part1 flipped in X and slot 7 gets part1 flipped in Y.
                    if (_myRealBorder.myParts[1] == null && AnimatorRegistry.isObjectExists(name, str_part3))
                        createPart(1, myResName, str_part3, -1.0f, 1.0f);
                    if (_myRealBorder.myParts[1] == null)
                        createPart(1, myResName, str_part7, 1.0f, -1.0f);

                    if (_myRealBorder.myParts[2] == null)
                        createPart(2, myResName, str_part8, 1.0f, -1.0f);

                    if (_myRealBorder.myParts[3] == null && AnimatorRegistry.isObjectExists(name, str_part1))
                        createPart(3, myResName, str_part1, -1.0f, 1.0f);
                    if (_myRealBorder.myParts[3] == null)
                        createPart(3, myResName, str_part9, 1.0f, -1.0f);

                    if (_myRealBorder.myParts[4] == null)
                        createPart(4, myResName, str_part6, -1.0f, 1.0f);

                    if (_myRealBorder.myParts[6] == null)
                        createPart(6, myResName, str_part4, -1.0f, 1.0f);

                    if (_myRealBorder.myParts[7] == null && AnimatorRegistry.isObjectExists(name, str_part1))
                        createPart(7, myResName, str_part1, 1.0f, -1.0f);
                    if (_myRealBorder.myParts[7] == null)
                        createPart(7, myResName, str_part9, -1.0f, 1.0f);

                    if (_myRealBorder.myParts[8] == null)
                        createPart(8, myResName, str_part2, 1.0f, -1.0f);

                    if (_myRealBorder.myParts[9] == null && AnimatorRegistry.isObjectExists(name, str_part7))
                        createPart(9, myResName, str_part7, -1.0f, 1.0f);
                    if (_myRealBorder.myParts[9] == null)
                        createPart(9, myResName, str_part3, 1.0f, -1.0f);
                }

                // The extras are built only when the shared border is first created, so a later
                // proxy with the same main name but different extra names gets the original
                // extras.
                if (Str.isNullOrEmpty(topUpName) == false &&
                    AnimatorRegistry.isObjectExists(topUpName, null))
                {
                    createPart(11, topUpName, SystemStrings.str_idle0,
                        1.0f, 1.0f);

                    myTopUpResName = topUpName;
                }

                if (Str.isNullOrEmpty(bottomUpName) == false &&
                    AnimatorRegistry.isObjectExists(bottomUpName, null))
                {
                    createPart(12, bottomUpName, SystemStrings.str_idle0,
                        1.0f, 1.0f);

                    myBottomUpResName = bottomUpName;
                }
            }

            // Runs on both the new and the reused path, so the border ends up under whichever
            // proxy called last.
            addChild(_myRealBorder, Vector3.zero);
        }

        /// <summary>
        /// A proxy with no border, for example after initialize rejected its name, does nothing
        /// here.
        /// </summary>
        public void show()
        {
            if (_myRealBorder != null)
            {
                addChild(_myRealBorder, Vector3.zero);
                _myRealBorder.setSizeAndPosition();
                _myRealBorder.setActive(true);
                _myRealBorder.listenScreenSizeEvent(true);
            }
        }

        /// <summary>
        /// Parks the shared border, which hides it for every proxy that uses the same resource
        /// name.
        /// </summary>
        public void hide()
        {
            if (_myRealBorder != null)
                _myRealBorder.freeRealBorder();
        }

        /// <summary>
        /// Runs on a proxy but fills a slot of the real border. Bounds are measured after the
        /// sequence is set and before scaling, so the stored sizes are unscaled, and Abs keeps them
        /// positive. If the created object is not a MeshAnimator, the slot stays empty.
        /// </summary>
        private void createPart(int partIndex, Str resName, Str sequenceName,
            float scaleX = 1.0f, float scaleY = 1.0f)
        {
            MeshAnimator meshAnimator = AnimatorRegistry.createFromResource(resName, false, true) as MeshAnimator;

            if (meshAnimator != null)
            {
                meshAnimator.setSequence(sequenceName, false);
                meshAnimator.name = "part" + partIndex;

                _myRealBorder.myParts[partIndex] = meshAnimator;

                Bounds partBounds = meshAnimator.calculateFrameAABB(false);
                _myRealBorder.myPartOriginalWidths[partIndex] = Mathf.Abs((partBounds.max - partBounds.min).x);
                _myRealBorder.myPartOriginalHeights[partIndex] = Mathf.Abs((partBounds.max - partBounds.min).y);

                _myRealBorder.addChild(meshAnimator, Vector3.zero);
                meshAnimator.TransformDataComponent.setScaleX(scaleX);
                meshAnimator.TransformDataComponent.setScaleY(scaleY);
                meshAnimator.TransformDataComponent.isDirty = true;

                // Kept so later layout can rescale a part without losing its mirror direction.
                _myRealBorder.myPartScaleSignsX[partIndex] = scaleX;
                _myRealBorder.myPartScaleSignsY[partIndex] = scaleY;

                RendererHolder2 bordersTagComponent = meshAnimator.getEntity().GetComponent<RendererHolder2>(RendererHolder2.TypeIndex);
                bordersTagComponent.renderer = meshAnimator.rendererHolder;
            }
        }

        /// <summary>
        /// Built once and added to the scene root, so parked borders sit under it rather than under
        /// any proxy.
        /// </summary>
        private static BaseObject getHolder()
        {
            if (myBordersHolder == null)
            {
                myBordersHolder = createObject<BaseObject>(null, true);
                myBordersHolder.name = "BordersHolder";
                GameContext.AddRootChild(myBordersHolder);
            }
            return myBordersHolder;
        }

        /// <summary>
        /// Besides parking and deactivating the object, it clears the tutorial darken tint on its
        /// entity.
        /// </summary>
        private void freeRealBorder()
        {
            if (isRealBorder)
            {
                getHolder().addChild(this, Vector3.zero);
                ni.game.tutorial.TutorialManager.setDarkenHSBA(getEntity(), false);
                setActive(false);
                listenScreenSizeEvent(false);
            }
        }

        /// <summary>
        /// Only the real border listens. The first enable creates the listener and later ones
        /// resume it, so show and hide do not stack handlers. The update registration is paired
        /// with the listener in the same way.
        /// </summary>
        private void listenScreenSizeEvent(bool isEnabled)
        {
            if (isRealBorder)
            {
                if (isEnabled)
                {
                    if (myScreenResizeListener == null)
                    {
                        myScreenResizeListener = GameContext.Events.registerListener<ResolutionChangedEvent>(delegate (ResolutionChangedEvent evt)
                        {
                            // Lays out only when isActiveDeeply holds; a border that was hidden is
                            // laid out again by show.
                            if (isActiveDeeply())
                                setSizeAndPosition();
                        });
                    }
                    else
                        myScreenResizeListener.listen();

                    registerForUpdates();
                }
                else if (myScreenResizeListener != null)
                {
                    myScreenResizeListener.unlisten();
                    unRegisterForUpdates();
                }
            }
        }

        /// <summary>
        /// On a proxy this forwards to the shared border, and it returns if the proxy has no name
        /// or no border; only the real border does the math. Each corner is placed so its outer
        /// edge sits on the camera edge: with minX -5 and a corner 1 wide, its centre goes to -4.5.
        /// </summary>
        private void setSizeAndPosition()
        {
            if (isRealBorder == false && Str.isNullOrEmpty(myResName))
                return;

            if (_myRealBorder != null)
            {
                _myRealBorder.setSizeAndPosition();
                return;
            }

            if (isRealBorder == false)
                return;

            float myCameraMinX = CameraUtils.getMinX();
            float myCameraMinY = CameraUtils.getMinY();
            float myCameraMaxX = CameraUtils.getMaxX();
            float myCameraMaxY = CameraUtils.getMaxY();

            MeshAnimator leftCutPart = myParts[0];
            MeshAnimator rightCutPart = myParts[10];
            // For the cut frame, each half is scaled to maxX wide and centred at plus or minus
            // maxX/2. With maxX 5 and an original width of 2.5, the scale is 2 and the halves sit
            // at -2.5 and 2.5. The stored sign keeps slot 10 mirrored.
            if (leftCutPart != null && rightCutPart != null)
            {
                float partOriginalScaleX = myPartOriginalWidths[0];
                if (partOriginalScaleX > 0)
                {
                    float fitScale = myCameraMaxX / partOriginalScaleX;
                    Vector3 currentScale = leftCutPart.transform.localScale;
                    leftCutPart.transform.localScale = new Vector3(myPartScaleSignsX[0] * fitScale, currentScale.y, currentScale.z);
                    leftCutPart.transform.localPosition = new Vector3(-(myCameraMaxX / 2f), 0f, 0f);
                    leftCutPart.TransformDataComponent.isDirty = false;

                    currentScale = rightCutPart.transform.localScale;
                    rightCutPart.transform.localScale = new Vector3(myPartScaleSignsX[10] * fitScale, currentScale.y, currentScale.z);
                    rightCutPart.transform.localPosition = new Vector3((myCameraMaxX / 2f), 0f, 0f);
                    rightCutPart.TransformDataComponent.isDirty = false;
                }
            }
            else
            {
                MeshAnimator topLeftCorner = myParts[1];
                if (topLeftCorner != null)
                {
                    topLeftCorner.transform.localPosition = new Vector3(myCameraMinX + (myPartOriginalWidths[1] / 2f),
                        myCameraMaxY - (myPartOriginalHeights[1] / 2f), 0);
                    topLeftCorner.TransformDataComponent.isDirty = false;
                }

                MeshAnimator topHorizontalBorder = myParts[2];
                if (topHorizontalBorder != null)
                {
                    topHorizontalBorder.transform.localPosition = new Vector3(0, myCameraMaxY - (myPartOriginalHeights[2] / 2f), 0);

                    // The top edge fills the width the two top corners leave. With maxX 5 and
                    // corners 1 wide, the width is 10 - 1 - 1 = 8, and an original width of 2
                    // gives a scale of 4. The total is based on twice maxX rather than on maxX -
                    // minX.
                    float newWidth = (CameraUtils.getMaxX() * 2) - myPartOriginalWidths[1] - myPartOriginalWidths[3];
                    fitToWidth(topHorizontalBorder, newWidth / myPartOriginalWidths[2]);
                }

                MeshAnimator topRightCorner = myParts[3];
                if (topRightCorner != null)
                {
                    topRightCorner.transform.localPosition = new Vector3(myCameraMaxX - (myPartOriginalWidths[3] / 2f),
                        myCameraMaxY - (myPartOriginalHeights[3] / 2f), 0);
                    topRightCorner.TransformDataComponent.isDirty = false;
                }

                MeshAnimator leftVerticalBorder = myParts[4];
                if (leftVerticalBorder != null)
                {
                    leftVerticalBorder.transform.localPosition = new Vector3(myCameraMinX + (myPartOriginalWidths[4] / 2f), 0, 0);

                    // Vertical edges are sized the same way, from the heights of the corners above
                    // and below them.
                    float newHeight = (CameraUtils.getMaxY() * 2) - myPartOriginalHeights[1] - myPartOriginalHeights[7];
                    fitToHeight(leftVerticalBorder, newHeight / myPartOriginalHeights[4]);
                }

                MeshAnimator rightVerticalBorder = myParts[6];
                if (rightVerticalBorder != null)
                {
                    rightVerticalBorder.transform.localPosition = new Vector3(myCameraMaxX - (myPartOriginalWidths[6] / 2f), 0, 0);

                    float newHeight = (CameraUtils.getMaxY() * 2) - myPartOriginalHeights[3] - myPartOriginalHeights[9];
                    fitToHeight(rightVerticalBorder, newHeight / myPartOriginalHeights[6]);
                }

                MeshAnimator bottomLeftCorner = myParts[7];
                if (bottomLeftCorner != null)
                {
                    bottomLeftCorner.transform.localPosition = new Vector3(myCameraMinX + (myPartOriginalWidths[7] / 2f),
                        myCameraMinY + (myPartOriginalHeights[7] / 2f), 0);
                    bottomLeftCorner.TransformDataComponent.isDirty = false;
                }

                MeshAnimator bottomHorizontalBorder = myParts[8];
                if (bottomHorizontalBorder != null)
                {
                    bottomHorizontalBorder.transform.localPosition = new Vector3(0, myCameraMinY + (myPartOriginalHeights[8] / 2f), 0);

                    float widthNewDesired = (CameraUtils.getMaxX() * 2) - myPartOriginalWidths[7] - myPartOriginalWidths[9];
                    fitToWidth(bottomHorizontalBorder, widthNewDesired / myPartOriginalWidths[8]);
                }

                MeshAnimator bottomRightCorner = myParts[9];
                if (bottomRightCorner != null)
                {
                    bottomRightCorner.transform.localPosition = new Vector3(myCameraMaxX - (myPartOriginalWidths[9] / 2f),
                        myCameraMinY + (myPartOriginalHeights[9] / 2f), 0);
                    bottomRightCorner.TransformDataComponent.isDirty = false;
                }
            }

            // The extras sit at top and bottom centre, offset by -0.01 in z from the frame parts.
            MeshAnimator topUpPart = myParts[11];
            if (topUpPart != null)
            {
                topUpPart.transform.localPosition = new Vector3(0, myCameraMaxY - (myPartOriginalHeights[11] / 2f), -0.01f);
                topUpPart.TransformDataComponent.isDirty = false;
            }

            MeshAnimator bottomUpPart = myParts[12];
            if (bottomUpPart != null)
            {
                bottomUpPart.transform.localPosition = new Vector3(0, myCameraMinY + (myPartOriginalHeights[12] / 2f), -0.01f);
                bottomUpPart.TransformDataComponent.isDirty = false;
            }

            // Resets the border's own scale so the camera-space sizes set above are not scaled
            // again by it.
            transform.localScale = Vector3.one;
        }

        /// <summary>
        /// Scales in X on both the transform and TransformDataComponent. Tiling is the scale
        /// divided by its floor: scale 4 gives 1, and scale 4.5 gives 4.5 / 4 = 1.125. Darken is
        /// reapplied when tutorial darken mode is on, and the collider is updated to the new size.
        /// </summary>
        private void fitToWidth(MeshAnimator meshAnimator, float scaleX)
        {
            Vector3 currentScale = meshAnimator.transform.localScale;
            meshAnimator.transform.localScale = new Vector3(scaleX, currentScale.y, currentScale.z);

            meshAnimator.TransformDataComponent.setScaleX(scaleX);
            meshAnimator.TransformDataComponent.isDirty = false;
            float textureRepeatValueX = scaleX / Mathf.Floor(scaleX);
            meshAnimator.rendererHolder.tiling(textureRepeatValueX, 1.0f);
            if (TutorialManager.isDarkenMode)
                meshAnimator.rendererHolder.setDarken(true, false);
            meshAnimator.updateCollider();
        }

        /// <summary>
        /// Same steps as fitToWidth, on the Y axis.
        /// </summary>
        private void fitToHeight(MeshAnimator meshAnimator, float scaleY)
        {
            Vector3 currentScale = meshAnimator.transform.localScale;
            meshAnimator.transform.localScale = new Vector3(currentScale.x, scaleY, currentScale.z);

            meshAnimator.TransformDataComponent.setScaleY(scaleY);
            meshAnimator.TransformDataComponent.isDirty = false;
            float textureRepeatValueY = scaleY / Mathf.Floor(scaleY);
            meshAnimator.rendererHolder.tiling(1.0f, textureRepeatValueY);
            if (TutorialManager.isDarkenMode)
                meshAnimator.rendererHolder.setDarken(true, false);
            meshAnimator.updateCollider();
        }

        /// <summary>
        /// Passes false to the base so onCreated runs only after the resource names below are read,
        /// and then only if the caller asked for it.
        /// </summary>
        protected override void _unSerializeImpl(JsonSerializer serializer, bool callOnCreate)
        {
            base._unSerializeImpl(serializer, false);

            unSerializeTransformData(serializer);
            myResName = serializer.getStr("resName", Str.Empty);
            myTopUpResName = serializer.getStr("topUpResName", Str.Empty);
            myBottomUpResName = serializer.getStr("bottomUpResName", Str.Empty);

            if (callOnCreate)
                onCreated();
        }

        /// <summary>
        /// The keys match those read in _unSerializeImpl.
        /// </summary>
        public override void serialize(JsonSerializer serializer)
        {
            serializeTransformData(serializer);
            base.serialize(serializer);

            serializer.add("resName", myResName);
            serializer.add("topUpResName", myTopUpResName);
            serializer.add("bottomUpResName", myBottomUpResName);
        }
    }
}
