/*
 * Holds the base component for game and UI objects, together with the pooled Entity that mirrors
 * each one. createObject adds the component to a new GameObject, then constructBaseObject builds
 * the Entity, whose TransformComponent and ClickComponent point back here. Once registerForUpdates
 * flags the click component, _update turns collider raycasts and mouse button state into raycast,
 * hover, wheel, click and drag events, each sent through WindowEvent.fireEvent and also forwarded
 * to a separate window events handler if one is set. A logical child list, kept beside the Unity
 * transform hierarchy, drives JSON serialization, event dispatch and the auto-resize and layout
 * pass built on AlignmentHolder calc vars. Two static fields hold the single hovered object and
 * the single dragged object, so every instance's hover and drag logic shares them, and teardown
 * runs through one DestroyGuard closure.
 */
using System;
using System.Collections.Generic;

using App.Editor.Events;
using App.Jobs;
using Alignments;
using CommandQueues;
using Effects;
using Modifiers;
using Serialization.Values;
using ni.animation;
using ni.animation.mesh;
using ni.events;
using ni.game.based.text;
using ni.ui;
using ni.ui.alignment;
using ni.ui.dragdrop;
using ni.serialization;
using ni.utils.calc;
using ni.utils.debug;
using ni.utils.str;
using ni.utils.material;

using UnityEngine;

using IComponent = App.Cheats.IComponent;

namespace ni.game.based
{
    public class BaseObject : MonoBehaviour, ISerializable, IDisplayElement, IWindowControl
    {
        public static readonly Str str_splineAnimator = Str.create("splineAnimator");
        public static readonly Str str_meshAnimator = Str.create("meshAnimator");
        /// <summary>
        /// Shared empty list returned by getParts for objects without parts; every instance returns
        /// the same list, so callers must only read it.
        /// </summary>
        private static readonly List<SequencePart> EMPTY = new List<SequencePart>();

        public Applier APPLIER;
        public bool enableAtRuntime { get; set; } = true;
        
        /// <summary>
        /// -1 means the size was never set: getWindowWidth/Height then report 0,
        /// serializeTransformData omits the key, and the first setWindowWidth/Height call only
        /// records the size without shifting anything.
        /// </summary>
        private float myWindowWidth = -1;
        private float myWindowHeight = -1;

        /// <summary>
        /// Created in constructBaseObject and stays null before it runs, so an object not built
        /// through createObject has no teardown or liveness state.
        /// </summary>
        private DestroyGuard myDestroyer;
       
        /// <summary>
        /// The static placeholder below is initialised before any instance exists, so declaring it
        /// after this field is harmless.
        /// </summary>
        protected Str myName = str_noname;
        private static readonly Str str_noname = Str.create("<noname>");
        
        protected int myIdleSequence = -1;
        protected int myCurrentCamera = 6;
        protected readonly LookupMap<Str, BaseObject> myReferences = new LookupMap<Str, BaseObject>();

        private Callback myActiveChangedListener; // Called after when the active state really changed

        /// <summary>
        /// Invoked from the event lambdas in _update and _mouseLeave after the matching virtual
        /// hook; when myWindowEventsHandler is another object, that object's own delegates of the
        /// same kind fire as well.
        /// </summary>
        private Callback myOnHoverEnterDelegate;
        private Callback myOnHoverLeaveDelegate;
        private Callback myOnRaycastEnterDelegate;
        private Callback myOnRaycastLeaveDelegate;
        private Callback myOnUpdateDelegate;
        private FloatDelegate myOnMouseWheelDelegate;

        /// <summary>
        /// Mirrors the last value passed to setActive; _update does only a reactivation check while
        /// it is false.
        /// </summary>
        private bool myIsActive = true;
        private bool myVisible = true;
        private bool myEnabled = true;
        private Color gColor = Color.white;
        List<IListenerHolder> myEventCallbacks;
        public DragDropHelper DDHelper = new DragDropHelper();
        /// <summary>
        /// The *MousePressed flags hold the global button state seen on the previous
        /// processMouseInput call, so press and release edges can be found; the *ObjectPressed
        /// flags record that a press began while the mouse was over this object, which gates
        /// mouse-up and drag.
        /// </summary>
        private bool myMouseEntered;
        private bool myLBMousePressed;
        private bool myRBMousePressed;
        private bool myLBObjectPressed;
        private bool myRBObjectPressed;

        /// <summary>
        /// The collider registered with GameContext.Windows; _update tests it for hits and does no
        /// hover or mouse-button work while it is null.
        /// </summary>
        private Collider myHoverCollider;
        private bool myUseAlphaWithCollider;
        private bool myStopAnimationOnLoad;
        /// <summary>
        /// Mouse point from the previous drag check; each call measures the drag delta from here
        /// and then overwrites it.
        /// </summary>
        private Vector3 myDragMousesPosition;
        private bool myDragProcess;

        /// <summary>
        /// Shared by every instance, so only one object drags at a time: a drag starts only while
        /// this is null, and the owner clears it when its drag ends.
        /// </summary>
        private static BaseObject myDraggedObject = null;

        /// <summary>
        /// Receives fired window events; constructBaseObject sets it to this. When another object
        /// is set, each event runs this object's hook and then that object's hook, so a container
        /// can react to events from its parts.
        /// </summary>
        private BaseObject myWindowEventsHandler = null;

        private Entity myEntity;
        
        private ClickComponent myUpdaterComponent;
        
        private TransformComponent myTransformDataComponent;
        
        /// <summary>
        /// Logical tree kept by addChild and removeChild; it is separate from the Unity transform
        /// tree, which getParent and getParentWindow walk instead.
        /// </summary>
        private BaseObject myParent;
        private LinkedList<BaseObject> myChildren;
        
        /// <summary>
        /// Only the mouse-up, mouse-down and drag-stop dispatchers are assigned, by
        /// processMouseInput on first need, and then reused on every later call.
        /// </summary>
        private WindowEvent.Dispatcher mouseUpHandler;
        private WindowEvent.Dispatcher mouseDownHandler;
        private WindowEvent.Dispatcher mouseDragHandler;
        private WindowEvent.Dispatcher mouseDragStartHandler;
        private WindowEvent.Dispatcher mouseDragStopHandler;
        private WindowEvent.Dispatcher mouseEnterHandler;
        private WindowEvent.Dispatcher mouseLeaveHandler;
        private WindowEvent.Dispatcher mouseWheelHandler;
        private WindowEvent.Dispatcher raycastEnterHandler;
        private WindowEvent.Dispatcher raycastLeaveHandler;
        
        // var for lambdas.
        private Vector3 _sys_mouse;
        private Vector3 _sys_diff;
        /// <summary>
        /// Written by processMouseInput before it fires; the cached handlers read the button from
        /// this field instead of capturing it, which is what lets each handler be built only once.
        /// </summary>
        private bool _sys_isRB;
        
        protected PartTypeEnum myPartType;
        
        /// <summary>
        /// Children with this set are skipped by layout, widthDelegate and heightDelegate, and
        /// addChild does not feed them into the auto-resize rules.
        /// </summary>
        private bool myIgnoredChildForResize;
        private WindowsLayer myWindowsLayer;
        /// <summary>
        /// Extra objects that dispatchEventInChildren visits after the logical children, for
        /// objects that must receive dispatched events without being in the child list.
        /// </summary>
        private List<BaseObject> myObjectsForDispatchPump;

        private static BaseObject MOUSE_ENTERED_OBJECT = null; // object under mouse cursor
        /// <summary>
        /// Set to true only inside the MOUSE_ENTER handler and passed to the MOUSE_LEAVE fire call,
        /// so the leave can depend on whether an enter was actually delivered.
        /// </summary>
        private bool wasMouseEnteredEvent;
        /// <summary>
        /// Collision result from the previous _update; only a change in it fires RAYCAST_ENTER or
        /// RAYCAST_LEAVE, so each transition fires once.
        /// </summary>
        private bool myWasRaycastCollision;

        /// <summary>
        /// Parts whose world z updateUpPartsPosition corrects; set by subclasses.
        /// </summary>
        protected List<SequencePart> myUpParts;
        
        private RendererHolder myRendererHolder;
        private AlignmentHolder myAlignmentHolder;
        private Vector3[] points;
        /// <summary>
        /// The two rules exist only once AutoResize has been switched on; addChild and removeChild
        /// edit their source lists.
        /// </summary>
        private bool myAutoResize;
        private CalcRule myWidthRule;
        private CalcRule myHeightRule;
        
        /// <summary>
        /// Plain layouts run between the two repacks in layout(); tail layouts run after the second
        /// repack and so see the final size.
        /// </summary>
        private List<Layout> myLayouts;
        private List<Layout> myTailLayouts;
        /// <summary>
        /// Layout bounds in this object's own space; calculateMaxAABB, widthDelegate,
        /// heightDelegate and the width and height listeners all overwrite it.
        /// </summary>
        private Bounds myMaxAABB = new Bounds();
        /// <summary>
        /// Both flags are read by layout(): the first decides whether repack runs around the plain
        /// layouts, the second whether children are laid out recursively.
        /// </summary>
        protected bool myNeedRepack = true;
        protected bool myNeedInternalLayout = true;

        public Callback myLBClickDelegate;
        public Callback myRBClickDelegate;
        private List<BaseObject> mySubordinates;
        /// <summary>
        /// Set by onMouseDown and consumed by onMouseUp, so a click needs a down and an up on this
        /// object; onDrag clears the left one to turn a successful drag into a non-click.
        /// </summary>
        private bool myLBWasDown;
        private bool myRBWasDown;
        /// <summary>
        /// Decides the bounds path: windows keep stored bounds, composites union their parts, and
        /// all others use calculateFrameAABB.
        /// </summary>
        private bool myIsComposite;
        private bool myIsWindow;
        private int mySequenceFrameCount = 0;
        /// <summary>
        /// When true, onMouseDown and onMouseUp accept input only if HoverContext.instance's
        /// TransformComponent points back at this object.
        /// </summary>
        private bool myCheckMeshAnimationSystem = true;
        
        public ActionList<KeyFrameCommand> myCommands;
        /// <summary>
        /// Unity builds MonoBehaviours through AddComponent, so the real setup is in
        /// constructBaseObject, called from createObject; the constructor only turns child-first
        /// dispatch off.
        /// </summary>
        protected BaseObject() {
            DispatchChildren = false;
        }

        /// <summary>
        /// Builds the pooled Entity, attaches components that link back to this object, registers
        /// the entity once all components are present, and sets up the one teardown closure.
        /// Subclass setup runs last in onBaseObjectConstructed, when the entity is complete.
        /// </summary>
        private void constructBaseObject() {
            myWindowEventsHandler = this;
            myEntity = GameContext.ParticlePool.CreateEntity();
            myEntity.AddComponent(GameContext.ParticlePool.CreateComponent<RendererHolder2>());
            myEntity.AddComponent(GameContext.ParticlePool.CreateComponent<TweenComponent>());
            myEntity.AddComponent(GameContext.ParticlePool.CreateComponent<ParticlesIndex>());
            myTransformDataComponent = myEntity.AddComponent<TransformComponent>(GameContext.ParticlePool.CreateComponent<TransformComponent>());
            myTransformDataComponent.setBaseObject(this);
            myTransformDataComponent.isDirty = false;
            myUpdaterComponent = myEntity.AddComponent<ClickComponent>(GameContext.ParticlePool.CreateComponent<ClickComponent>());
            myUpdaterComponent.baseObject = this;
            GameContext.ParticlePool.Register(myEntity);
            // Teardown order matters: the object first leaves its parent, which also strips it
            // from the parent's auto-resize sources, then drops its alignment rules, cleans up
            // components, releases the entity to the pool, and finally runs onDestroyEvent.
            myDestroyer = new DestroyGuard(() => {
                if (myParent != null) {
                    myParent.removeChild(this);
                }
                if (myAlignmentHolder != null) {
                    myAlignmentHolder.removeAlignmentRules();
                }
                
                // Component cleanup runs only while the entity is alive: feature callbacks are
                // unbound, the toggleable effect is applied, and then OnDispose is called on every
                // component. The entity is released to the pool whether it was alive or not.
                if (myEntity.isAlive()) {
                    FeatureCallbacks bcomponent = myEntity.GetComponent<FeatureCallbacks>(FeatureCallbacks.TypeIndex);
                    if (bcomponent != null) {
                        bcomponent.descriptor.unbind(myEntity);
                    }
                    ToggleableEffect onUpdateSys = myEntity.GetComponent<ToggleableEffect>(ToggleableEffect.TypeIndex);
                    if (onUpdateSys != null) {
                        onUpdateSys.apply(myEntity);
                    }

                    ComponentList<IComponent> components = myEntity.getComponents();
                    for (int i = 0; i < components.GetCount(); i++) {
                        components[i].OnDispose();
                    }
                }
                GameContext.ParticlePool.Release(myEntity);
                
                onDestroyEvent();
            });

            onBaseObjectConstructed(myEntity);
        }
        
        protected virtual void onBaseObjectConstructed(Entity thisEntity) {
            
        }

        /// <summary>
        /// Default returns the registered hover collider; subclasses override this to supply the
        /// collider that addCollider registers.
        /// </summary>
        public virtual Collider getCollider()
        {
            return myHoverCollider;
        }

        /// <summary>
        /// The collider is read through getCollider before updateCollider runs, then registered
        /// with the listener (this when none is given), and the object is flagged for updates so
        /// _update starts testing it.
        /// </summary>
        public virtual void addCollider(BaseObject listener = null)
        {
            Collider coll = getCollider();
            updateCollider();
            registerHoverCollider(coll, listener);
            registerForUpdates();
        }

        /// <summary>
        /// Inverse of addCollider: unregisters the hover collider and takes the object off the
        /// updater list, which stops hover and click processing.
        /// </summary>
        public virtual void removeCollider()
        {
            clearHoverCollider();
            unRegisterForUpdates();
        }

        public virtual void updateCollider() { }
        
        public RendererHolder rendererHolder {
            get {
                return myRendererHolder;
            }
            set {
                myRendererHolder = value;
            }
        }

        /// <summary>
        /// Setting a technical type (hotzone or bounds) makes the renderer fully transparent, so
        /// the rendererHolder must already be set; calculateMaxAABB also skips such parts.
        /// </summary>
        public PartTypeEnum PartType 
        {
            get {
                return myPartType;
            }
            set 
            {
                myPartType = value;
                if(isTechPartType(myPartType)) {
                    myRendererHolder.setAlpha(0f);
                }
            }
        }

        public static bool isTechPartType(PartTypeEnum partType) {
            if(partType == PartTypeEnum.hotzone
                || partType == PartTypeEnum.bounds) {
                return true;
            }

            return false;
        }
        
        /// <summary>
        /// Created on first use, so callers always get a list, empty when there are no children.
        /// </summary>
        public LinkedList<BaseObject> getChildren() {
            if (myChildren == null) {
                myChildren = new LinkedList<BaseObject>();
            }
            return myChildren;
        }

        /// <summary>
        /// Visits logical children in insertion order and calls functor only on those of type T;
        /// with deep set it recurses into every child whatever its type. A false from functor stops
        /// the whole walk, and the false passes up through every recursion level. Example: children
        /// A (a T) and B (not a T, holding T child C); deep gives f(A) then f(C).
        /// </summary>
        public bool forEachChildren<T>(ChildVisitor functor, bool deep = false) where T : BaseObject
        {
            Guard.NullArgument(functor, "functor");
            LinkedList<BaseObject> children = getChildren();
            LinkedList<BaseObject>.Enumerator piter = children.GetEnumerator();
            while (piter.MoveNext()) {
                BaseObject child = piter.Current;
                T type = child as T;
                if (type != null) {
                    if (!functor(child)) {
                        return false;
                    }
                }
                // Позволяем рекурсию в любом случае, потому что нет никакой гарантии,
                // что вы найдете нужный тип в ребенке
                if (deep) {
                    if (!child.forEachChildren<T>(functor, deep)) {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Created lazily; holds every listener registered through listenEvents so
        /// unlistenAllEvents can reach them at teardown.
        /// </summary>
        List<IListenerHolder> getEventCallbacks()
        {
            if (myEventCallbacks == null)
            {
                myEventCallbacks = new List<IListenerHolder>();
            }
            return myEventCallbacks;
        }
        
        public TransformComponent TransformDataComponent {
            get {
                return myTransformDataComponent;
            }
        }
        
        /// <summary>
        /// These wrappers hide the inherited members; the gameObject wrapper is private, so outside
        /// code reaches the same object through _sys_gameObject or the inherited property.
        /// </summary>
        new public Transform transform {
            get {
                return base.transform;
            }
        }

        public Transform _sys_transform {
            get {
                return base.transform;
            }
        }

        new GameObject gameObject {
            get {
                return base.gameObject;
            }
        }

        public GameObject _sys_gameObject {
            get {
                return base.gameObject;
            }
        }
        
        /// <summary>
        /// Both overloads add Unity components to this object's GameObject, not components to the
        /// pooled Entity.
        /// </summary>
        new public T AddComponent<T>() where T : Component {
            return base.gameObject.AddComponent<T>();
        }
        
        new public Component AddComponent(Type componentType) {
            return base.gameObject.AddComponent(componentType);
        }
        
        public Entity getEntity() {
            return myEntity;
        }
        
        /// <summary>
        /// Appends rather than replaces, so every handler passed here runs after each real change
        /// of the active state.
        /// </summary>
        public void setActiveChangedListener(Callback handler) {
            myActiveChangedListener += handler;
        }
        
        public void setWindowEventsHandler(BaseObject windowEventsHandler) {
            myWindowEventsHandler = windowEventsHandler;
        }

        /// <summary>
        /// Any previously registered collider is unregistered first, so each object has at most one
        /// hover collider; passing null only clears it.
        /// </summary>
        public void registerHoverCollider(Collider collider, BaseObject listener = null)
        {
            clearHoverCollider();
            myHoverCollider = collider;
            if (myHoverCollider != null) {
                if (listener == null) {
                    listener = this;
                }
                GameContext.Windows.registerCollider(myHoverCollider, listener);
            }
        }

        public Collider getHoverCollider()
        {
            return myHoverCollider;
        }

        /// <summary>
        /// Unregistering before nulling keeps the window manager from holding a collider this
        /// object no longer owns; a second call does nothing.
        /// </summary>
        public void clearHoverCollider()
        {
            if (myHoverCollider != null) {
                GameContext.Windows.unRegisterCollider(myHoverCollider);
                myHoverCollider = null;
            }
        }

        public bool useAlphaWithCollider
        {
            get
            {
                return myUseAlphaWithCollider;
            }
            set
            {
                myUseAlphaWithCollider = value;
            }
        }

        /// <summary>
        /// Property name differs from its field; it reads and writes myStopAnimationOnLoad.
        /// </summary>
        public bool stopAnimation
        {
            get
            {
                return myStopAnimationOnLoad;
            }
            set
            {
                myStopAnimationOnLoad = value;
            }
        }

        public bool isAlive() {
            return myDestroyer.isAlive();
        }

        /// <summary>
        /// Calls unlisten on every stored holder but keeps the list.
        /// </summary>
        public void unlistenAllEvents()
        {
            List<IListenerHolder> eventCallbacks = getEventCallbacks();
            for (int i = 0; i < eventCallbacks.Count; i++) {
                eventCallbacks[i].unlisten();
            }
        }

        /// <summary>
        /// Frees the HSBA material, ends any hover this object holds so the shared
        /// MOUSE_ENTERED_OBJECT does not keep pointing at it, stops updates and event listening,
        /// unregisters the collider and leaves its windows layer. Overrides need to call this base
        /// to keep that cleanup.
        /// </summary>
        protected virtual void onDestroyEvent()
        {
            if (rendererHolder != null) {
                MaterialUtils.freeMaterialHSBA(rendererHolder.Renderer.sharedMaterial);
            }
            if (MOUSE_ENTERED_OBJECT == this) {
                _mouseLeave();
            }
            unRegisterForUpdates();
            
            unlistenAllEvents();
            
            clearHoverCollider();
            if (myWindowsLayer != null) {
                myWindowsLayer.removeWindow(this);
            }
        }
        
        public virtual void reset()
        {
            onResetEvent();
        }

        public virtual void onWindowOnTopEvent() {
            
        }

        protected virtual void onResetEvent()
        {

        }

        protected virtual void onUpdateEvent()
        {

        }

        /// <summary>
        /// Returns true only when this call ran the teardown; once the guard reports it is no
        /// longer alive, later calls return false and do nothing.
        /// </summary>
        private bool _callDestroyer()
        {
            if (myDestroyer != null && myDestroyer.isAlive()) {
                myDestroyer.destroy();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Unity message sent when the GameObject is destroyed; it runs teardown for objects
        /// destroyed directly through Unity. After destroy() it finds the guard no longer alive and
        /// does nothing.
        /// </summary>
        private void OnDestroy()
        {
            _callDestroyer();
        }

        /// <summary>
        /// Only sets a flag on the ClickComponent; the updater list reads it to decide whether
        /// _update runs for this object.
        /// </summary>
        public void registerForUpdates () {
            myUpdaterComponent.runAtUpdatersList = true;
        }
        
        public void unRegisterForUpdates () {
            myUpdaterComponent.runAtUpdatersList = false;
        }

        /// <summary>
        /// On activation the entity's darken state is synced with TutorialManager's current mode;
        /// while darken mode is on, the call is repeated on the BaseObjects of the direct Unity
        /// child transforms, so nested objects pick up the same state.
        /// </summary>
        protected virtual void onSetActive(bool isActive)
        {
            if (isActive) {
                ni.game.tutorial.TutorialManager.setDarkenHSBA(myEntity, ni.game.tutorial.TutorialManager.isDarkenMode);
            }
            if (ni.game.tutorial.TutorialManager.isDarkenMode) {
                for (int i = 0; i < transform.childCount; i++) {
                    BaseObject baseObject = transform.GetChild(i).gameObject.GetComponent<BaseObject>();
                    if(baseObject != null) {
                        baseObject.onSetActive(isActive);
                    }
                }
            }
        }

        /// <summary>
        /// Dead objects are ignored. SetActive is applied even when the value is unchanged, but
        /// onSetActive and the listeners run only on a real change, for example true to false, not
        /// false to false.
        /// </summary>
        public void setActive(bool isActive)
        {
            if (!isAlive()) {
                return;
            }
            bool wasActive = myIsActive;
            myIsActive = isActive;
            gameObject.SetActive(myIsActive);
            if (wasActive != myIsActive) {
                onSetActive(myIsActive);
                if (myActiveChangedListener != null) {
                    myActiveChangedListener();
                }
            }
        }

        public void removeOnRaycastEnterDelegate(Callback onRaycastEnterDelegate) {
            myOnRaycastEnterDelegate -= onRaycastEnterDelegate;
        }
        
        public void addOnRaycastEnterDelegate(Callback onRaycastEnterDelegate) {
            myOnRaycastEnterDelegate += onRaycastEnterDelegate;
        }
        
        public void removeOnRaycastLeaveDelegate(Callback onRaycastLeaveDelegate) {
            myOnRaycastLeaveDelegate -= onRaycastLeaveDelegate;
        }
        
        public void addOnRaycastLeaveDelegate(Callback onRaycastLeaveDelegate) {
            myOnRaycastLeaveDelegate += onRaycastLeaveDelegate;
        }
        
        /// <summary>
        /// Delegate + and - add or remove one invocation, and removing one that was never added
        /// leaves the chain as it was; the clear methods drop all handlers at once.
        /// </summary>
        public void addOnHoverEnterDelegate(Callback onHoverEnterDelegate)
        {
            myOnHoverEnterDelegate = myOnHoverEnterDelegate + onHoverEnterDelegate;
        }

        public void removeOnHoverEnterDelegate(Callback onHoverEnterDelegate)
        {
            myOnHoverEnterDelegate = myOnHoverEnterDelegate - onHoverEnterDelegate;
        }

        public void clearOnHoverEnterDelegate()
        {
            myOnHoverEnterDelegate = null;
        }

        public void addOnHoverLeaveDelegate(Callback onHoverLeaveDelegate)
        {
            myOnHoverLeaveDelegate = myOnHoverLeaveDelegate + onHoverLeaveDelegate;
        }

        public void removeOnHoverLeaveDelegate(Callback onHoverLeaveDelegate)
        {
            myOnHoverLeaveDelegate = myOnHoverLeaveDelegate - onHoverLeaveDelegate;
        }

        public void clearOnHoverLeaveDelegate()
        {
            myOnHoverLeaveDelegate = null;
        }

        /// <summary>
        /// Unlike the hover delegates, this and the wheel setter replace any earlier handler.
        /// </summary>
        public void setOnUpdateDelegate(Callback onUpdateDelegate)
        {
            myOnUpdateDelegate = onUpdateDelegate;
        }

        public void setOnMouseWheelDelegate(FloatDelegate onMouseWheelDelegate)
        {
            myOnMouseWheelDelegate = onMouseWheelDelegate;
        }

        protected virtual void onRaycastEnter()
        {

        }

        protected virtual void onRaycastLeave()
        {

        }

        /// <summary>
        /// The down flag for the button is read and cleared before any check, so an up that is
        /// rejected still cancels the pending click. A click delegate fires only if a down was
        /// recorded: down and up both accepted on this object, with no successful drag between
        /// them.
        /// </summary>
        protected virtual void onMouseUp(bool isRButton = false)
        {
            bool wasDown;
            if (isRButton) {
                wasDown = myRBWasDown;
                myRBWasDown = false;
            } else {
                wasDown = myLBWasDown;
                myLBWasDown = false;
            }
            // The hover context must exist and its TransformComponent must point back at this
            // object; otherwise the up is ignored.
            if (myCheckMeshAnimationSystem) {
                if (App.Cheats.HoverContext.instance == null) {
                    return;
                }
                TransformComponent transfData = App.Cheats.HoverContext.instance.GetComponent<TransformComponent>(TransformComponent.TypeIndex);
                if (transfData == null || transfData.getBaseObject() != this) {
                    return;
                }
            }

            if (wasDown) {
                if (isRButton) {
                    if (myRBClickDelegate != null) 
                        myRBClickDelegate();
                } else {
                    if (myLBClickDelegate != null)
                        myLBClickDelegate();
                }
            }
        }

        /// <summary>
        /// Records a pending click for the button, under the same hover-context check as onMouseUp.
        /// </summary>
        protected virtual void onMouseDown(bool isRButton = false)
        {
            if (myCheckMeshAnimationSystem) { 
                if (App.Cheats.HoverContext.instance == null) {
                    return;
                }
                TransformComponent transfData = App.Cheats.HoverContext.instance.GetComponent<TransformComponent>(TransformComponent.TypeIndex);
                if (transfData == null || transfData.getBaseObject() != this) {
                    return;
                }
            }

            if (isRButton) {
                myRBWasDown = true;
            } else {
                myLBWasDown = true;
            }
        }

        protected virtual void onMouseWheel(float wheel) {

        }
        
        protected virtual void onHoverEnter()
        {

        }

        protected virtual void onHoverLeave()
        {

        }

        /// <summary>
        /// Moves the object through the drag-drop helper when it is enabled; a true result clears
        /// the left-button down flag, so releasing after such a drag fires no left click.
        /// </summary>
        protected virtual void onDrag(Vector3 delta, Vector3 mouse)
        {
            if (DDHelper.Enabled) {
                if (DDHelper.drag(transform.position, delta, mouse)) {
                    myLBWasDown = false;
                }
            }
        }

        protected virtual void onStartDrag()
        {

        }

        protected virtual void onStopDrag()
        {
            if (DDHelper.Enabled) {
                DDHelper.stopDrag();
            }
        }

        /// <summary>
        /// True if this object or any descendant in the logical tree is hovered; the visitor
        /// returns false on the first hovered child, which ends the deep walk early.
        /// </summary>
        public bool isMouseHoveredDeeply()
        {
            if (myMouseEntered) {
                return true;
            }
            bool bResult = false;
            forEachChildren<BaseObject>(delegate (BaseObject child) {
                if (child.isMouseHovered()) {
                    bResult = true;
                    return false;
                }
                return true;
            }, true);
            return bResult;
        }

        public bool isMouseHovered()
        {
          return myMouseEntered;
        }

        /// <summary>
        /// Clears the shared hovered object before firing, then fires MOUSE_LEAVE with
        /// wasMouseEnteredEvent so the leave hooks and delegates of this object and of its events
        /// handler run. myMouseEntered is cleared after the fire call, whether or not the handler
        /// ran.
        /// </summary>
        private void _mouseLeave() {
            MOUSE_ENTERED_OBJECT = null; // null means the mouse is outside of the game

            WindowEvent.fireEvent(myWindowEventsHandler, WindowEventType.MOUSE_LEAVE, delegate () {
                wasMouseEnteredEvent = false;
                
                onHoverLeave();
                if (myWindowEventsHandler != this) {
                    myWindowEventsHandler.onHoverLeave();
                    if (myWindowEventsHandler.myOnHoverLeaveDelegate != null) {
                        myWindowEventsHandler.myOnHoverLeaveDelegate();
                    }
                }
                if (myOnHoverLeaveDelegate != null) {
                    myOnHoverLeaveDelegate();
                }
            }, wasMouseEnteredEvent);
            myMouseEntered = false;
        }

        public virtual void update(float deltaTime, float gameplayDeltaTime) {
            
        }
        
        /// <summary>
        /// Processes one tick for this object in a fixed order: raycast transitions, liveness and
        /// activity checks, hover ownership, mouse buttons, the update hook, then drag detection.
        /// </summary>
        public void _update() {
            RaycastHit rhit;
            // Queried before the liveness and activity checks, so raycast enter and leave
            // transitions are tracked even for inactive objects.
            bool isHasCollision = GameContext.Windows.hasCollision(myHoverCollider, out rhit);

            if(myWasRaycastCollision != isHasCollision) {
                myWasRaycastCollision = isHasCollision;
                if(isHasCollision) {
                    WindowEvent.fireEvent(myWindowEventsHandler, WindowEventType.RAYCAST_ENTER, () =>
                    {
                        onRaycastEnter();
                        if(myWindowEventsHandler != this) {
                            myWindowEventsHandler.onRaycastEnter();
                            if (myWindowEventsHandler.myOnRaycastEnterDelegate != null) {
                                myWindowEventsHandler.myOnRaycastEnterDelegate();
                            }
                        }
                        if (myOnRaycastEnterDelegate != null) {
                            myOnRaycastEnterDelegate();
                        }
                    });
                } else {
                    WindowEvent.fireEvent(myWindowEventsHandler, WindowEventType.RAYCAST_LEAVE, () =>
                    {
                        onRaycastLeave();
                        if(myWindowEventsHandler != this) {
                            myWindowEventsHandler.onRaycastLeave();
                            if (myWindowEventsHandler.myOnRaycastLeaveDelegate != null) {
                                myWindowEventsHandler.myOnRaycastLeaveDelegate();
                            }
                        }
                        if (myOnRaycastLeaveDelegate != null) {
                            myOnRaycastLeaveDelegate();
                        }
                    });
                }
            }

            // Nothing past this point runs once the guard has fired.
            if (!myDestroyer.isAlive()) return;

            // While marked inactive, the object only checks whether its GameObject is active in
            // the hierarchy again, and if so resyncs through setActive(true); it does no other
            // work in that call.
            if (!myIsActive) {
                if (isActiveDeeply()) {
                    setActive(true);
                }
                return;
            }

            if (myHoverCollider != null) {
                if (isHasCollision) {
                    if (!myMouseEntered) {
                        // Another object holds the hover. Its collider is re-tested and the hit
                        // with the smaller z wins: this hit at z 5 against the holder's at z 10
                        // takes the hover, while z 10 against 5 leaves the holder in place. A
                        // holder that is no longer hit or no longer active in the hierarchy always
                        // loses.
                        if (MOUSE_ENTERED_OBJECT != null) {
                            RaycastHit rhitChild;
                            bool _isHasCollision = GameContext.Windows.hasCollision(MOUSE_ENTERED_OBJECT.myHoverCollider, out rhitChild);

                            if (_isHasCollision) {
                                if (rhit.point.z < rhitChild.point.z) {
                                    _isHasCollision = false;
                                }
                            }

                            if (!_isHasCollision || !MOUSE_ENTERED_OBJECT.isActiveDeeply()) {
                                // mouse leave for a child object when a parent object is dispatcher (has event listeners)
                                MOUSE_ENTERED_OBJECT._mouseLeave();
                            } else {
                                // This object lost the contest, so it runs only its update hook
                                // and returns, skipping mouse-button processing and drag detection
                                // for this call.
                                onUpdateEvent();
                                if (myOnUpdateDelegate != null) {
                                    myOnUpdateDelegate();
                                }
                                return;
                            }
                        }
                        // Claims the hover before firing, so the enter handlers already see this
                        // object as the hovered one.
                        MOUSE_ENTERED_OBJECT = this;

                        WindowEvent.fireEvent(myWindowEventsHandler, WindowEventType.MOUSE_ENTER, () =>
                        {
                            wasMouseEnteredEvent = true;
                            onHoverEnter();
                            if (myWindowEventsHandler != this) {
                                myWindowEventsHandler.onHoverEnter();
                                if (myWindowEventsHandler.myOnHoverEnterDelegate != null) {
                                    myWindowEventsHandler.myOnHoverEnterDelegate();
                                }
                            }
                            if (myOnHoverEnterDelegate != null) {
                                myOnHoverEnterDelegate();
                            }
                        });
                        myMouseEntered = true;
                    } else {
                        // While hovered, MOUSE_WHEEL is fired on every call; the handler reads the
                        // wheel input and does nothing when it is exactly zero.
                        WindowEvent.fireEvent(myWindowEventsHandler, WindowEventType.MOUSE_WHEEL, () =>
                        {
                            float wheel = GameContext.Windows.getScrollWheelInput();
                            if (wheel != 0.0f) {
                                onMouseWheel(wheel);
                                if (myWindowEventsHandler != this) {
                                    myWindowEventsHandler.onMouseWheel(wheel);
                                    if (myWindowEventsHandler.myOnMouseWheelDelegate != null) {
                                        myWindowEventsHandler.myOnMouseWheelDelegate(wheel);
                                    }
                                }
                                if (myOnMouseWheelDelegate != null) {
                                    myOnMouseWheelDelegate(wheel);
                                }
                            }
                        });
                    }

                } else if (myMouseEntered) {
                    _mouseLeave();
                }
                // Button edges are skipped entirely while the UI has the mouse locked, so a press
                // or release during the lock is only seen as a change once the lock ends.
                if (!GameContext.Windows.isMouseLockedByUI()) {
                    processMouseInput(false, GameContext.Windows.isLBPressed(), myLBMousePressed, myLBObjectPressed);
                    processMouseInput(true, GameContext.Windows.isRBPressed(), myRBMousePressed, myRBObjectPressed);
                }
            }
            
            onUpdateEvent();
            if (myOnUpdateDelegate != null) {
                myOnUpdateDelegate();
            }
            
            // Any mouse movement while a button pressed on this object is held starts a drag, with
            // no threshold, provided no other object is dragging. The delta is measured from the position recorded at
            // mouse-down or in the last frame.
            if (myLBObjectPressed || myRBObjectPressed) {
                // Example: a press recorded at (100,50) and the mouse now at (103,50) give diff
                // (3,0). The first non-zero diff starts the drag and fires DRAG_START but no DRAG
                // for that movement; later movement fires DRAG. While another object drags,
                // movement is ignored, but the stored position still updates.
                Vector3 mouse = WindowManager.getMousePoint();
                Vector3 diff = mouse - myDragMousesPosition;
                myDragMousesPosition = mouse;

                if (diff.sqrMagnitude != 0) {
                    if (myDragProcess) {
                        WindowEvent.fireEvent(myWindowEventsHandler, WindowEventType.DRAG, () =>
                        {
                            onDrag(diff, mouse);
                            if (myWindowEventsHandler != this) {
                                myWindowEventsHandler.onDrag(diff, mouse);
                            }
                        });
                    } else if (myDraggedObject == null) {
                        myDragProcess = true;
                        myDraggedObject = this;

                        WindowEvent.fireEvent(myWindowEventsHandler, WindowEventType.DRAG_START, () => 
                        {
                            onStartDrag();
                            if (myWindowEventsHandler != this) {
                                myWindowEventsHandler.onStartDrag();
                            }
                        });
                    }
                }
            }
        }

        /// <summary>
        /// The pressed flags arrive by value, as snapshots taken before this call. A release fires
        /// MOUSE_UP only if the mouse is still over the object and the press began here; a press
        /// counts only while hovered and not already held. Example: left down while hovered fires
        /// MOUSE_DOWN and sets myLBObjectPressed; on the next call with the button up, wasPressed
        /// is true and isPressed false, so MOUSE_UP fires.
        /// </summary>
        private void processMouseInput(bool isRB, bool isPressed, bool wasPressed, bool objectPressed)
        {
            _sys_isRB = isRB;
            if (wasPressed && !isPressed) {
                if (myMouseEntered && objectPressed) {
                    if (mouseUpHandler == null)
                    {
                        mouseUpHandler = () =>
                        {
                            onMouseUp(_sys_isRB);
                            if (myWindowEventsHandler != this) {
                                myWindowEventsHandler.onMouseUp(_sys_isRB);
                            }
                        };
                    }
                    WindowEvent.fireEvent(myWindowEventsHandler, WindowEventType.MOUSE_UP, mouseUpHandler);
                }
                // The object-pressed flag is cleared on release even when the mouse has left the
                // object, so a press cannot outlive its button.
                if (_sys_isRB) {
                    myRBObjectPressed = false;
                } else {
                    myLBObjectPressed = false;
                }

                // A release of either button ends the current drag and frees the shared drag slot
                // before DRAG_STOP is fired.
                if (myDragProcess) {
                    myDragProcess = false;
                    myDraggedObject = null;

                    if (mouseDragStopHandler == null) {
                        mouseDragStopHandler = () =>
                        {
                            onStopDrag();
                            if (myWindowEventsHandler != this) {
                                myWindowEventsHandler.onStopDrag();
                            }
                        };
                    }
                    WindowEvent.fireEvent(myWindowEventsHandler, WindowEventType.DRAG_STOP, mouseDragStopHandler);
                }
            } 
            else if (!wasPressed && isPressed && myMouseEntered && !objectPressed) {
                if (mouseDownHandler == null)
                {
                    mouseDownHandler = () =>
                    {
                        onMouseDown(_sys_isRB);
                        if (myWindowEventsHandler != this)
                        {
                            myWindowEventsHandler.onMouseDown(_sys_isRB);
                        }
                    };
                }
                WindowEvent.fireEvent(myWindowEventsHandler, WindowEventType.MOUSE_DOWN, mouseDownHandler);
                
                if (_sys_isRB) {
                    myRBObjectPressed = true;
                } else {
                    myLBObjectPressed = true;
                }
                // Stores the drag origin at press time, so the first drag delta is measured from
                // where the button went down.
                myDragMousesPosition = WindowManager.getMousePoint();
            }
            // Always stores the current button state, so the next call compares against this one.
            if (_sys_isRB) {
                myRBMousePressed = isPressed;
            } else {
                myLBMousePressed = isPressed;
            }
        }
        
        public bool isActive()
        {
            return myIsActive;
        }

        /// <summary>
        /// Uses activeInHierarchy, which is false if any ancestor is inactive; Unity's overloaded
        /// null check also makes a destroyed GameObject count as inactive.
        /// </summary>
        public bool isActiveDeeply() {
            return gameObject != null && gameObject.activeInHierarchy;
        }
        
        /// <summary>
        /// Returns null and registers nothing when no event router exists; otherwise the holder is
        /// kept so teardown can unlisten it.
        /// </summary>
        public IListenerHolder listenEvents<TEvent>(EventCallback<TEvent> evt) where TEvent : AbstractEvent {
            EventRouter router = GameContext.Events;
            if (router != null) {
                IListenerHolder holder2 = router.registerListener(evt);
                getEventCallbacks().Add(holder2);
                return holder2;
            }
            return null;
        }
        
        /// <summary>
        /// type lets a caller create a subclass while typing the result as a base class; with null
        /// it falls back to TBaseObject. The cast throws if the created component is not a
        /// TBaseObject. onCreated runs after construction unless callOnCreate is false, which
        /// unSerializeChildren uses because unSerialize calls onCreated itself once data is loaded.
        /// </summary>
        public static TBaseObject createObject<TBaseObject>(Type type = null, bool callOnCreate = true) where TBaseObject : BaseObject
        {
            GameObject go = new GameObject("BaseObject");
            if (type == null) {
                type = typeof(TBaseObject);
            }
            go.name = type.Name;
            TBaseObject newBaseObject = (TBaseObject)go.AddComponent(type);
            newBaseObject.constructBaseObject();
            
            if (callOnCreate) {
                newBaseObject.onCreated();
            }
            return newBaseObject;
        }

        public TUnityComponent addComponent<TUnityComponent>() where TUnityComponent : Component
        {
            return gameObject.AddComponent<TUnityComponent>();
        }
        
        /// <summary>
        /// Runs onCreated for objects created with callOnCreate false.
        /// </summary>
        public void explicitOnCreated() {
            onCreated();
        }

        /// <summary>Updating due the particular business logic</summary>
        protected virtual void onCreated()
        {
        }

        /// <summary>
        /// Changes only the Unity transform parent, not the logical parent or child list, and does
        /// nothing on a dead object. SetParent with one argument keeps the world position, so the
        /// local position changes.
        /// </summary>
        public void _sys_setParent(Transform aTransform) {
            if (isAlive()) {
                gameObject.transform.SetParent(aTransform);
            }
        }

        public void _sys_setParent(GameObject aGameObject) {
            _sys_setParent(aGameObject.transform);
        }
        
        /// <summary>
        /// A null or dead parent is ignored, leaving the transform where it was.
        /// </summary>
        public void _sys_setParent(BaseObject baseObject) {
            if (baseObject != null && baseObject.isAlive()) {
                _sys_setParent(baseObject.gameObject);
            }
        }

        public bool IgnoredChildForResize {
            get {
                return myIgnoredChildForResize;
            }
            set {
                myIgnoredChildForResize = value;
            }
        }
        
        /// <summary>
        /// Re-adding an existing child skips the move but still applies the ignore flag and the
        /// sizing branch. A child owned elsewhere first leaves its old parent. With AutoResize the
        /// position argument is ignored and the child's width, height and absolute X/Y feed the
        /// size rules, which are recalculated at once; otherwise the child is placed at position in
        /// both its transform and its TransformComponent.
        /// </summary>
        public void addChild(BaseObject baseObject, Vector3 position = default(Vector3), bool ignoreResize = false) {
            baseObject.myIgnoredChildForResize = ignoreResize;
            LinkedList<BaseObject> children = getChildren();
            if (!children.Contains(baseObject)) {
                if (baseObject.myParent != null) {
                    baseObject.myParent.removeChild(baseObject);
                }
                baseObject._sys_setParent(this);
                children.AddLast(baseObject);
                baseObject.myParent = this;
            }
            
            if (AutoResize) {
                if (!ignoreResize) {
                    AlignmentHolder holder = baseObject.getAlignmentHolder();
                    myWidthRule.addSourceValue(holder.getWidthCalcVar(), false);
                    myWidthRule.addSourceValue(holder.getAbsoluteX(), false);
                    myHeightRule.addSourceValue(holder.getHeightCalcVar(), false);
                    myHeightRule.addSourceValue(holder.getAbsoluteY(), false);
                    myWidthRule.calculate();
                    myHeightRule.calculate();
                }
            } else {
                baseObject.transform.localPosition = position;
                baseObject.myTransformDataComponent.setPosition(position);
            }
        }

        /// <summary>
        /// A dead child's transform is not touched, but it still leaves the list. Under AutoResize
        /// the rules drop every source belonging to the child; the lists are walked backwards so
        /// RemoveAt does not shift entries that have not been checked yet. The rules are then
        /// recalculated without the child.
        /// </summary>
        public void removeChild(BaseObject baseObject) {
            LinkedList<BaseObject> children = getChildren();
            if (children.Contains(baseObject)) {
                if (baseObject.isAlive()) {
                    baseObject.gameObject.transform.SetParent(null);
                }
                children.Remove(baseObject);
                baseObject.myParent = null;
            }
            
            if (AutoResize) {
                AlignmentHolder holder = baseObject.getAlignmentHolder();
                List<CalcVarBase> list = myWidthRule.getSourceValues();
                for (int i = list.Count - 1; i >= 0; i--) {
                    CalcVarBase value = list[i];
                    if (value == holder.getWidthCalcVar() || value == holder.getAbsoluteX()) {
                        list.RemoveAt(i);
                    }
                }
				
                List<CalcVarBase> source2 = myHeightRule.getSourceValues();
                for (int j = source2.Count - 1; j >= 0; j--) {
                    CalcVarBase base3 = source2[j];
                    if ((base3 == holder.getHeightCalcVar()) || (base3 == holder.getAbsoluteY())) {
                        source2.RemoveAt(j);
                    }
                }
                myWidthRule.calculate();
                myHeightRule.calculate();
            }
        }

        #region ISerializable implementation
        /// <summary>
        /// isActive is written only when false and layer only when non-zero, matching the defaults
        /// _unSerializeImpl reads back. "class" holds the type name that unSerializeChildren passes
        /// to Type.GetType to recreate the object.
        /// </summary>
        public virtual void serialize(JsonSerializer serializer) {
            serializer.add("name", name);
            serializer.add("tag", tag);
            if (!myIsActive) {
                serializer.add("isActive", myIsActive);
            }
            if (gameObject.layer != 0) {
                serializer.add("layer", gameObject.layer);
            }
            serializer.add("class", GetType().ToString());
            serializeChildren(serializer);
        }

        /// <summary>
        /// Order: name, then tag only when non-empty, layer (default 0), active state (default
        /// true), children, and finally onCreated when requested, so subclass setup sees the loaded
        /// children.
        /// </summary>
        protected virtual void _unSerializeImpl(JsonSerializer serializer, bool callOnCreate) {
            name = serializer.getString("name", string.Empty);
            string tagAsString = serializer.getString("tag", string.Empty);
            if (!string.IsNullOrEmpty(tagAsString)) {
                tag = tagAsString;
            }
            gameObject.layer = serializer.getInt("layer", 0);
            setActive(serializer.getBool("isActive", true));
            unSerializeChildren(serializer);
            if (callOnCreate) {
                onCreated();
            }
        }
        
        public virtual void unSerialize(JsonSerializer serializer) {
            _unSerializeImpl(serializer, true);
        }

        /// <summary>
        /// Position, angles and scale are read from the TransformComponent, not the Unity
        /// transform; window sizes are written only when set.
        /// </summary>
        protected void serializeTransformData(JsonSerializer serializer) {
            Vector3 pos = myTransformDataComponent.getPosition();
            serializer.add("transform.position.x", pos.x);
            serializer.add("transform.position.y", pos.y);
            serializer.add("transform.position.z", pos.z);
            serializer.add("transform.localRotation.y", myTransformDataComponent.getXZAngle());
            serializer.add("transform.localRotation.z", myTransformDataComponent.getZAngle());
            serializer.add("transform.localScale.x", myTransformDataComponent.getScaleX());
            serializer.add("transform.localScale.y", myTransformDataComponent.getScaleY());
            
            if (myWindowWidth != -1) {
                serializer.add("myWindowWidth", myWindowWidth);
            }
            
            if (myWindowHeight != -1) {
                serializer.add("myWindowHeight", myWindowHeight);
            }
        }

        /// <summary>
        /// x and y come through getFloatRounded2 and z through getFloat; missing keys give position
        /// 0, scale 1 and rotation 0. The rotation keys are applied as world euler angles. The
        /// resulting transform values are then copied into the TransformComponent so both agree,
        /// and absent window sizes return to -1, meaning unset.
        /// </summary>
        protected void unSerializeTransformData(JsonSerializer serializer) {
            transform.localPosition = new Vector3(
                serializer.getFloatRounded2("transform.position.x", 0.0f), 
                serializer.getFloatRounded2("transform.position.y", 0.0f), 
                serializer.getFloat("transform.position.z", 0.0f));
            transform.localScale = new Vector3(
                serializer.getFloat("transform.localScale.x", 1.0f), 
                serializer.getFloat("transform.localScale.y", 1.0f), 
                serializer.getFloat("transform.localScale.z", 1.0f));
            transform.eulerAngles = new Vector3(
                serializer.getFloat("transform.localRotation.x", 0.0f),
                serializer.getFloat("transform.localRotation.y", 0.0f), 
                serializer.getFloat("transform.localRotation.z", 0.0f));
            myTransformDataComponent.setPosition(transform.localPosition);
            myTransformDataComponent.setScale(transform.localScale.x, transform.localScale.y);
            myTransformDataComponent.setXZAngle(transform.eulerAngles.y);
            myTransformDataComponent.setZAngle(transform.eulerAngles.z);
            
            myWindowWidth = serializer.getFloat("myWindowWidth", -1.0f);
            myWindowHeight = serializer.getFloat("myWindowHeight", -1.0f);
        }

        /// <summary>
        /// The children array is created only when at least one child exists, and only children
        /// that are DisplayObjects are written into it.
        /// </summary>
        private void serializeChildren(JsonSerializer serializer) {
            serializer.add("name", name);
            serializer.add("tag", tag);
            LinkedList<BaseObject> children = getChildren();
            if (children.First != null) {
                JsonSerializer.Array childArr = serializer.addArray("children");
                LinkedList<BaseObject>.Enumerator piter = children.GetEnumerator();
                while (piter.MoveNext()) {
                    DisplayObject child = piter.Current as DisplayObject;
                    if (child != null) {
                        child.serialize(childArr.addItem());
                    }
                }
            }
        }

        /// <summary>
        /// Each child is created from its stored class name without onCreated, added to this object
        /// first and then loaded, so its unSerialize sees its parent and runs onCreated at the end.
        /// An unknown class name gives null from Type.GetType, and createObject then falls back to
        /// plain BaseObject.
        /// </summary>
        private void unSerializeChildren(JsonSerializer serializer) {
            JsonSerializer.Array children = serializer.getArray("children");
            if (children != null) {
                for (int i = 0; i < children.size(); i++) {
                    JsonSerializer child = children.getItem(i);
                    string className = child.getString("class", string.Empty);
                    BaseObject newBaseObject = BaseObject.createObject<BaseObject>(Type.GetType(className), false);
                        
                    addChild(newBaseObject);
                    newBaseObject.unSerialize(child);
                }
            }
        }
        #endregion

        /// <summary>
        /// The key lets getHandlerAndRemove later take the handler back out of the guard.
        /// </summary>
        public void addDestroyHandler(HookHandler destroyHandler, Str key = null) {
            myDestroyer.addHandler(destroyHandler, key);
        }

        public void removeDestroyHandler(HookHandler destroyHandler) {
            myDestroyer.removeHandler(destroyHandler);
        }
        
        public HookHandler getHandlerAndRemove(Str key) {
            return myDestroyer.getHandlerAndRemove(key);
        }

        /// <summary>
        /// Teardown runs inside a try and any exception is sent to the error registry. The
        /// GameObject is handed to Unity's Destroy only when this call ran the teardown, so a
        /// second destroy() does nothing; the later OnDestroy message finds the guard already
        /// spent.
        /// </summary>
        public void destroy()
        {
            bool destroyed = false;
            try {
                destroyed = _callDestroyer();
            } catch(Exception e) {
                GameContext.Errors.registerException(e);
            }
            
            if (destroyed) {
                destroy(gameObject);
            }
        }
        
        public static void destroy(UnityEngine.Object obj, float timeDelayInSeconds = 0.0f)
        {
            UnityEngine.Object.Destroy(obj, timeDelayInSeconds);
        }

        /// <summary>
        /// Walks the Unity transform chain to the root and overwrites the result at each match, so
        /// it returns the outermost ancestor with a BaseObject, not the nearest. The logical Parent
        /// property can differ from it.
        /// </summary>
        public BaseObject getParent() {
            BaseObject parent = null;
            Transform pivot = transform.parent;
            while(pivot != null) {
                BaseObject pivotBaseObject = pivot.GetComponent<BaseObject>();
                if(pivotBaseObject != null) {
                    parent = pivotBaseObject;
                }
                pivot = pivot.parent;
            }
            return parent;
        }

        /// <summary>
        /// Same walk as getParent, so the outermost UIWindowBaseObject ancestor is returned.
        /// </summary>
        public UIWindowBaseObject getParentWindow()
        {
            UIWindowBaseObject parent = null;
            Transform pivot = transform.parent;
            while (pivot != null) {
                UIWindowBaseObject pivotBaseObject = pivot.GetComponent<UIWindowBaseObject>();
                if (pivotBaseObject != null) {
                    parent = pivotBaseObject;
                }
                pivot = pivot.parent;
            }
            return parent;
        }

        /// <summary>
        /// Example: a control named "ok" inside a window named "dialog" gives "dialog/ok"; with no
        /// window above it, just "ok".
        /// </summary>
        public string getFullnameAsWindowControl()
        {
            UIWindowBaseObject windowBaseObject = getParentWindow();
            if (windowBaseObject == null) {
                return gameObject.name;
            }
            return windowBaseObject.gameObject.name + "/" + gameObject.name;
        }
        
        /// <summary>
        /// Depth-first, pre-order search of the logical tree that returns the first match; it
        /// compares Unity GameObject names, not the Str from setName.
        /// </summary>
        public BaseObject findChildByNameDeep (string childName)
        {
            LinkedList<BaseObject> children = getChildren();
            LinkedList<BaseObject>.Enumerator piter = children.GetEnumerator();
            while (piter.MoveNext()) {
                BaseObject child = piter.Current;
                if (child.name == childName) {
                    return child;
                }
                
                BaseObject baseObject = child.findChildByNameDeep(childName);
                if (baseObject != null) {
                    return baseObject;
                }
            }   
            return null;
        }
        
        /// <summary>
        /// Example: "Root/Panel/Button" finds "Root" with GameObject.Find, which sees only active
        /// objects, then looks up each later segment under the previous one. Returns null as soon
        /// as a step fails.
        /// </summary>
        public static Transform _findChildByNameDeep(string childName) {
            string[] path = childName.Split(new char[] { '/' });
            GameObject go = GameObject.Find(path[0]);
            if (go == null) {
                return null;
            }
            Transform currentRoot = go.transform;
            for(int i = 1; i < path.Length && currentRoot != null; i++) {
                string tagName = path[i];
                currentRoot = PositionUtils.getChildByName(currentRoot, tagName);
            }
            return currentRoot;
        }

        public BaseObject getChildByName(string childName)
        {
            return findChildByNameDeep(childName);
        }

        public TControl getChildByName<TControl>(string childName) where TControl : BaseObject
        {
            return findChildByNameDeep(childName) as TControl;
        }
        
        /// <summary>
        /// Does nothing when no descendant has that name or the match is not a TextObjectTMP.
        /// </summary>
        public void setText(string childName, string text, string value = "") {
            TextObjectTMP textObject = findChildByNameDeep(childName) as TextObjectTMP;
            if (textObject != null) {
                textObject.setText(text, value);
            }
            
        }

        public void setTextAsIs(string childName, string text)
        {
            TextObjectTMP textObject = findChildByNameDeep(childName) as TextObjectTMP;
            if (textObject != null) {
                textObject.setTextAsIs(text);
            }
        }

        public void _setWindowLayer(WindowsLayer windowsLayer)
        {
            myWindowsLayer = windowsLayer;
        }

        /// <summary>
        /// List.Add allows duplicates, and Remove takes out only the first occurrence, so an object
        /// added twice needs two removes.
        /// </summary>
        public void addToDispatcherPump(BaseObject baseObject)
        {
            if (myObjectsForDispatchPump == null) {
                myObjectsForDispatchPump = new List<BaseObject>();
            }
            myObjectsForDispatchPump.Add(baseObject);
        }

        public void removeFromDispatcherPump(BaseObject baseObject)
        {
            if (myObjectsForDispatchPump == null) {
                return;
            }
            myObjectsForDispatchPump.Remove(baseObject);
        }
        
        /// <summary>
        /// Depth-first: each child gets dispatchEvent and then its own subtree, in list order,
        /// before the pump objects. The first true stops the search.
        /// </summary>
        public virtual bool dispatchEventInChildren(WindowEvent _event)
        {
            LinkedList<BaseObject> children = getChildren();
            LinkedList<BaseObject>.Enumerator piter = children.GetEnumerator();
            while (piter.MoveNext()) {
                BaseObject child = piter.Current;
                if (child.dispatchEvent(_event)) {
                    return true;
                }
                if (child.dispatchEventInChildren(_event)) {
                    return true;
                }
            }
            if (myObjectsForDispatchPump != null) {
                for (int i = 0; i < myObjectsForDispatchPump.Count; i++) {
                    BaseObject pumpChild = myObjectsForDispatchPump[i];
                    if (pumpChild.dispatchEvent(_event)) {
                        return true;
                    }
                    if (pumpChild.dispatchEventInChildren(_event)) {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Off by default from the constructor; when on, dispatchEvent offers the event to
        /// descendants before this object.
        /// </summary>
        public bool DispatchChildren {
            get;
            set;
        }
        
        /// <summary>
        /// With child-first dispatch, a descendant that takes the event wins. Otherwise the event
        /// is dispatched here if its target is this object or its window events handler, and true
        /// reports it was consumed.
        /// </summary>
        public virtual bool dispatchEvent(WindowEvent _event) {
            if (DispatchChildren && dispatchEventInChildren(_event)) {
                return true;
            }

            BaseObject eventTarget = _event.Target as BaseObject;
            if (eventTarget == myWindowEventsHandler || eventTarget == this) {
                _event.dispatch();
                return true;
            }
            return false;
        }
        
        protected virtual void onApplyModifications() { }
        
        public void applyModifications() {
            onApplyModifications();
        }

        /// <summary>
        /// Turns the centred local x into a left-edge coordinate measured from the parent window's
        /// left edge. Example: parent width 200, own width 50, local x 10 give 100 + (10 - 25) =
        /// 85. Without a window control parent, the parent half-width counts as 0.
        /// </summary>
        public virtual float getWindowX()
        {
            float position2 = 0f;
            if (transform.parent != null) {
                IWindowControl component = transform.parent.GetComponent<IWindowControl>();
                if (component != null) {
                    position2 = component.getWindowWidth() / 2f;
                }
            }
            return (position2 + (transform.localPosition.x - (getWindowWidth() / 2f)));
        }

        /// <summary>
        /// Y grows downward from the parent's top edge. Example: parent height 100, own height 20,
        /// local y 10 give 50 - (10 + 10) = 30.
        /// </summary>
        public virtual float getWindowY()
        {
            float position2 = 0f;
            if (transform.parent != null) {
                IWindowControl iw = transform.parent.GetComponent<IWindowControl>();
                if (iw != null) {
                    position2 = iw.getWindowHeight() / 2f;
                }
            }
            return (position2 - (transform.localPosition.y + (getWindowHeight() / 2f)));
        }

        /// <summary>
        /// Inverse of getWindowX, written to both the transform and the TransformComponent.
        /// Example: x 85, own width 50, parent width 200 give 85 + 25 - 100 = 10.
        /// </summary>
        public virtual void setWindowX(float x)
        {
            float position2 = 0f;
            if (transform.parent != null) {
                IWindowControl iw = transform.parent.gameObject.GetComponent<IWindowControl>();
                if (iw != null) {
                    position2 = iw.getWindowWidth() / 2f;
                }
            }
            transform.localPosition = new Vector3(x + (getWindowWidth() / 2f) - position2, transform.localPosition.y, transform.localPosition.z);
            TransformDataComponent.x = x + (getWindowWidth() / 2f) - position2;
        }

        /// <summary>
        /// Inverse of getWindowY. Example: y 30, own height 20, parent height 100 give -30 - 10 +
        /// 50 = 10.
        /// </summary>
        public virtual void setWindowY(float y)
        {
            float position2 = 0f;
            if (transform.parent != null) {
                IWindowControl iw = transform.parent.gameObject.GetComponent<IWindowControl>();
                if (iw != null) {
                    position2 = iw.getWindowHeight() / 2f;
                }
            }
            transform.localPosition = new Vector3(transform.localPosition.x, (-y - (getWindowHeight() / 2f)) + position2, transform.localPosition.z);
            TransformDataComponent.y = -y - (getWindowHeight() / 2f) + position2;
        }

        /// <summary>
        /// Once a width is set, resizing keeps the left edge from getWindowX fixed. Example: 100 to
        /// 140 gives x = -20, so the object moves 20 right and each child 20 left, and children
        /// keep their place on screen. Every direct child transform must carry a BaseObject.
        /// </summary>
        public virtual void setWindowWidth(float width)
        {
            if (myWindowWidth != -1) {
				float x = (myWindowWidth - width) / 2f;
				transform.localPosition = new Vector3 (transform.localPosition.x - x, transform.localPosition.y, transform.localPosition.z);
				for (int i = transform.childCount - 1; i >= 0; i--) {
					Transform child = transform.GetChild (i);
					child.localPosition = new Vector3 (child.localPosition.x + x, child.localPosition.y, child.localPosition.z);
					child.GetComponent<BaseObject> ().TransformDataComponent.x = child.GetComponent<BaseObject> ().TransformDataComponent.x + x;
				}
            }
            myWindowWidth = width;
        }

        /// <summary>
        /// Keeps the top edge from getWindowY fixed. Example: 100 to 140 gives y = -20, so the
        /// object moves 20 down and each child 20 up; every direct child needs a BaseObject.
        /// </summary>
        public virtual void setWindowHeight(float height)
        {
            if (myWindowHeight != -1)
            {
                float y = (myWindowHeight - height) / 2f;
                transform.localPosition = new Vector3 (transform.localPosition.x, transform.localPosition.y + y, transform.localPosition.z);
                for (int i = transform.childCount - 1; i >= 0; i--) {
                    Transform child = transform.GetChild (i);
                    child.localPosition = new Vector3 (child.localPosition.x, child.localPosition.y - y, child.localPosition.z);
                    child.GetComponent<BaseObject> ().TransformDataComponent.y = child.GetComponent<BaseObject> ().TransformDataComponent.y - y;
                }
            }
            this.myWindowHeight = height;
        }
        
        /// <summary>
        /// The three layer checks allow every layer by default; subclasses override them to refuse.
        /// </summary>
        public virtual bool canBeSetOnLayer(int layer)
        {
            return true;
        }
        
        public virtual bool childCanBeSetOnLayer(GameObject child, int layer)
        {
            return true;
        }
        
        public virtual bool canBeSetOnLayerForChildren(int layer)
        {
            return true;
        }
        
        /// <summary>
        /// Tests against the Renderer on the transform that was hit.
        /// </summary>
        public virtual bool testAlphaForHit(RaycastHit hit) {
            return testAlphaForHit(hit, hit.transform.GetComponent<Renderer>());
        }

        /// <summary>
        /// Maps the hit's texture UV to a pixel. Example: UV (0.5, 0.25) on a 256x128 texture reads
        /// pixel (128, 32). Only alpha exactly 0 counts as a miss; no renderer, no Texture2D, or a
        /// texture Unity cannot read (UnityException) count as a hit. Unity fills textureCoord only
        /// for mesh collider hits.
        /// </summary>
        public static bool testAlphaForHit(RaycastHit hit, Renderer rend)
        {
            if (rend != null) {
                Texture2D texture = rend.material.mainTexture as Texture2D;
                if (texture != null) {
                    Vector2 pixelUV = hit.textureCoord;
                    pixelUV.x *= texture.width;
                    pixelUV.y *= texture.height;

                    try {
                        Color color = texture.GetPixel((int)pixelUV.x, (int)pixelUV.y);
                        if (color.a == 0) {
                            return false;
                        }
                    } catch (UnityException) {
                        // ignore errors
                    }
                }
            }
            return true;
        }
        
        /// <summary>
        /// Reports 0 while the width is unset (-1); the height getter below does the same.
        /// </summary>
        public virtual float getWindowWidth() {
            if (myWindowWidth == -1) {
                return 0;
            }
            return myWindowWidth;
        }

        public virtual float getWindowHeight()
        {
            if (myWindowHeight == -1) {
                return 0;
            }
            return myWindowHeight;
        }
        
        /// <summary>
        /// Keeps layout bounds in step with the width calc var: min x stays, max x becomes min x
        /// plus the new width, and y and z are untouched. Example: min x -10 with width 50 gives
        /// max x 40. newValue must be a boxed float for the unboxing cast.
        /// </summary>
        protected virtual void absoluteWListener(CalcVarBase calcVar, IComparable oldValue, IComparable newValue) {
            Bounds bounds = getBoundsForLayout();
            Vector3 boundsMin = bounds.min;
            Vector3 boundsMax = bounds.max;
            float min = boundsMin.x;
            float max = min + (float)newValue;
            bounds.min = new Vector3(min, boundsMin.y, boundsMin.z);
            bounds.max = new Vector3(max, boundsMax.y, boundsMax.z);
            setMaxAABB(bounds);
        }

        /// <summary>
        /// Same as the width listener along y: min y stays and max y becomes min y plus the new
        /// height.
        /// </summary>
        protected virtual void absoluteHListener(CalcVarBase calcVar, IComparable oldValue, IComparable newValue) {
            Bounds bounds = getBoundsForLayout();
            Vector3 boundsMin = bounds.min;
            Vector3 boundsMax = bounds.max;
            float min = boundsMin.y;
            float max = min + (float)newValue;
            bounds.min = new Vector3(boundsMin.x, min, boundsMin.z);
            bounds.max = new Vector3(boundsMax.x, max, boundsMax.z);
            setMaxAABB(bounds);
        }
        
        /// <summary>
        /// Built on first use, it wires the absolute X/Y calc vars to this object's world position
        /// and the width/height calc vars to the bounds listeners, so alignment rules move the
        /// object and resize its bounds directly.
        /// </summary>
        public AlignmentHolder getAlignmentHolder() {
            if (myAlignmentHolder == null) {
                myAlignmentHolder = new AlignmentHolder();
                myAlignmentHolder.getAbsoluteX().RealValueGetter = absoluteXGetter;
                myAlignmentHolder.getAbsoluteX().RealValueSetter = absoluteXSetter;
                myAlignmentHolder.getAbsoluteY().RealValueGetter = absoluteYGetter;
                myAlignmentHolder.getAbsoluteY().RealValueSetter = absoluteYSetter;
                                              
                myAlignmentHolder.getWidthCalcVar().addValueListener(absoluteWListener);
                myAlignmentHolder.getHeightCalcVar().addValueListener(absoluteHListener);
            }
            return myAlignmentHolder;
        }

        /// <summary>
        /// Absolute X is the left edge of the layout bounds in world x, and the getter below
        /// inverts this setter. Example: min.x -25 and value 100 put position.x at 125, and the
        /// getter returns 125 - 25 = 100.
        /// </summary>
        private void absoluteXSetter(IComparable value) {
            transform.position = PositionUtils.WithX(transform.position, (float)value - getBoundsForLayout().min.x);
        }
        
        private IComparable absoluteXGetter() {
            return transform.position.x + getBoundsForLayout().min.x;
        }

        /// <summary>
        /// Absolute Y is the top edge, using max.y. Example: max.y 30 and value 100 put position.y
        /// at 70, and the getter returns 70 + 30 = 100.
        /// </summary>
        private void absoluteYSetter(IComparable value) {
            transform.position = PositionUtils.WithY(transform.position, (float)value - getBoundsForLayout().max.y);
        }

        private IComparable absoluteYGetter() {
            return transform.position.y + getBoundsForLayout().max.y;
        }

        public void addAlignmentRule(BaseObject linkedObject, CalcRule rule) 
        {
            getAlignmentHolder().addAlignmentRule(linkedObject.getAlignmentHolder(), rule);
        }
        
        public void removeAlignmentRules(BaseObject linkedObject)
        {
            getAlignmentHolder().removeAlignmentRules(linkedObject.getAlignmentHolder());
        }
        
        public bool hasAlignmentRule(BaseObject linkedObject) {
            return getAlignmentHolder().hasAlignmentRule(linkedObject.getAlignmentHolder());
        }
        
        protected CalcVarFloat getWidthCalcVar() {
            return getAlignmentHolder().getWidthCalcVar();
        }
        
        protected CalcVarFloat getHeightCalcVar() {
            return getAlignmentHolder().getHeightCalcVar();
        }
        
        public float getControlWidth() {
            return getAlignmentHolder().getWidthCalcVar().asFloat();
        }

        public float getControlHeight()
        {
            return getAlignmentHolder().getHeightCalcVar().asFloat();
        }
        
        /// <summary>
        /// Setting the calc var also runs absoluteWListener, which resizes the layout bounds; the
        /// height setter does the same through absoluteHListener.
        /// </summary>
        public void setControlWidth(float width) {
            getAlignmentHolder().getWidthCalcVar().setValue(width);
        }
        
        public void setControlHeight(float height) {
            getAlignmentHolder().getHeightCalcVar().setValue(height);
        }
        
        /// <summary>
        /// Seeds the size calc vars from the current layout bounds. With a future parent, the
        /// object first jumps to the parent's x/y, keeping its own z, and then takes the parent's
        /// absolute X/Y; the absolute setters then move it again so its layout edges line up with
        /// the parent's.
        /// </summary>
        public void setCalcVars (BaseObject futureParent = null) {
            Bounds bounds = getBoundsForLayout();
            AlignmentHolder holder = getAlignmentHolder();
            holder.getWidthCalcVar().setValue(bounds.max.x - bounds.min.x);
            holder.getHeightCalcVar().setValue(bounds.max.y - bounds.min.y);
            if (futureParent != null) {
                Vector3 position = this.transform.position;
                Vector3 position2 = futureParent.transform.position;
                this.transform.position = new Vector3(position2.x, position2.y, position.z);
                AlignmentHolder alignment2 = futureParent.getAlignmentHolder();
                holder.getAbsoluteX().setValue(alignment2.getAbsoluteX().asFloat());
                holder.getAbsoluteY().setValue(alignment2.getAbsoluteY().asFloat());
            }
        }
        
        /// <summary>
        /// Only records the color and allocates four points on first call; no drawing happens here.
        /// </summary>
        public virtual void drawGizmos(Color color) {
            gColor = color;
            if (points == null) {
                points = new Vector3[4];
            }
        }
        
        /// <summary>
        /// The rules are created only on a false-to-true change and are kept when switched off, so
        /// switching back on reuses them. AutoResize must be on before children are added for
        /// addChild to feed them in as sources.
        /// </summary>
        public bool AutoResize {
            get {
                return myAutoResize;
            }
            set {
                if(value && !myAutoResize) {
                    myWidthRule = new CalcRule(Str.Empty, getWidthCalcVar());
                    myWidthRule.delegateCalcFunction = delegate {
                        return widthDelegate();
                    };
                    myHeightRule = new CalcRule(Str.Empty, getHeightCalcVar());
                    myHeightRule.delegateCalcFunction = delegate {
                        return heightDelegate();
                    };
                }
                myAutoResize = value;
            }
        }

        /// <summary>
        /// Sets only the logical parent field, without touching the parent's child list or the
        /// transform.
        /// </summary>
        public BaseObject Parent {
            get {
                return myParent;
            }
            set {
                myParent = value;
            }
        }
        
        private List<Layout> getLayouts() {
            if (myLayouts == null) {
                myLayouts = new List<Layout>();
            }
            return myLayouts;
        }
        
        public void addLayout(Layout layout) {
            getLayouts().Add(layout);
        }
        
        private List<Layout> getTailLayouts() {
            if (myTailLayouts == null) {
                myTailLayouts = new List<Layout>();
            }
            return myTailLayouts;
        }
        
        public void addTailLayout(Layout layout) {
            getTailLayouts().Add(layout);
        }
            
        /// <summary>
        /// Does nothing without children. It seeds calc vars from the parent, lays out each
        /// non-ignored child when myNeedInternalLayout is set, and moves each child's left and top
        /// edge to 0 through the absolute setters. Repacking before the plain layouts gives them a
        /// current size, repacking again records the positions they produced, and tail layouts then
        /// see the final size.
        /// </summary>
        public virtual void layout() {
            LinkedList<BaseObject> children = getChildren();
            if (children.Count != 0) {
                setCalcVars(myParent);
                LinkedList<BaseObject>.Enumerator piter = children.GetEnumerator();
                while (piter.MoveNext()) {
                    BaseObject child = piter.Current;
                    if(child.IgnoredChildForResize)
                        continue;
                    bool hasSubLayouts = myNeedInternalLayout;
                    if(hasSubLayouts) {
                        child.layout();
                    }
                    child.getAlignmentHolder().getAbsoluteX().setValue(0);
                    child.getAlignmentHolder().getAbsoluteY().setValue(0);
                }
                if(myNeedRepack) {
                    repack();
                }
                List<Layout> listLayout = getLayouts();
                for (int i = 0; i < listLayout.Count; i++) {
                    listLayout[i].execute();
                }
                if(myNeedRepack) {
                    repack();
                }
                listLayout = getTailLayouts();
                for (int i = 0; i < listLayout.Count; i++) {
                    listLayout[i].execute();
                }
            }
        }

        /// <summary>
        /// Pushes the measured child extents into the width and height calc vars, which also
        /// resizes the bounds through the listeners.
        /// </summary>
        public void repack() {
            getWidthCalcVar().setValue(widthDelegate());
            getHeightCalcVar().setValue(heightDelegate());
        }
        
        /// <summary>
        /// Span of the non-ignored children along x, with this object's own left edge as the
        /// starting minimum. Example: own edge 0 and children at 10 (width 30) and 50 (width 20)
        /// give 0..70, width 70. With own edge 20 the span is 10..70, width 60, and the bounds move
        /// to start at -10. When every child is ignored, bounds are emptied and 0 is returned.
        /// </summary>
        private float widthDelegate() {
            LinkedList<BaseObject> children = getChildren();
            if (children.Count == 0) {
                return 0f;
            }
            int childrenCount = 0;
            AlignmentHolder holder = getAlignmentHolder();
            float minEdge = holder.getAbsoluteX().asFloat();
            float oldMinEdge = minEdge;
            float oldMaxEdge = Single.MinValue;
            LinkedList<BaseObject>.Enumerator piter = children.GetEnumerator();
            while (piter.MoveNext()) {
                BaseObject child = piter.Current;
                if(child.IgnoredChildForResize) 
                    continue;
                childrenCount++;
                AlignmentHolder childHolder = child.getAlignmentHolder();
                float localMin = childHolder.getAbsoluteX().asFloat();
                if (minEdge > localMin) {
                    minEdge = localMin;
                }
                float localMax = localMin + childHolder.getWidthCalcVar().asFloat();
                if (oldMaxEdge < localMax) {
                    oldMaxEdge = localMax;
                }
            }
            if (childrenCount == 0) {
                setMaxAABB(new Bounds());
                return 0f;
            }
            float width = oldMaxEdge - minEdge;
            Bounds bounds = getBoundsForLayout();
            float boundsMin_1 = bounds.min.y;
            float boundsMax_1 = bounds.max.y;
            float relativeX = minEdge - oldMinEdge;
            bounds.min = new Vector3(relativeX, boundsMin_1, 0.0f);
            bounds.max = new Vector3(relativeX + width, boundsMax_1, 0.0f);
            setMaxAABB(bounds);
            return width;
        }
        
        /// <summary>
        /// Children are measured downward by negating their absolute Y, starting from this object's
        /// own absolute Y. Example: own 0, children at 0 (height 20) and -30 (height 10) give
        /// extents 0..20 and 30..40, so height 40 and bounds y from -40 to 0, with the top at the
        /// origin.
        /// </summary>
        private float heightDelegate() {
            LinkedList<BaseObject> children = getChildren();
            if (children.Count == 0) {
                return 0f;
            }
            int childrenCount = 0;
            AlignmentHolder holder = getAlignmentHolder();
            float minEdge = holder.getAbsoluteY().asFloat();
            float oldMaxEdge = Single.MinValue;
            LinkedList<BaseObject>.Enumerator piter = children.GetEnumerator();
            while (piter.MoveNext()) {
                BaseObject child = piter.Current;
                if(child.IgnoredChildForResize) 
                    continue;
                childrenCount++;
                AlignmentHolder childHolder = child.getAlignmentHolder();
                float localMin = -childHolder.getAbsoluteY().asFloat();
                if (minEdge > localMin) {
                    minEdge = localMin;
                }
                float localMax = localMin + childHolder.getHeightCalcVar().asFloat();
                if (oldMaxEdge < localMax) {
                    oldMaxEdge = localMax;
                }
            }
            if (childrenCount == 0) {
                setMaxAABB(new Bounds());
                return 0f;
            }
            float width = oldMaxEdge - minEdge;
            Bounds bounds = getBoundsForLayout();
            float boundsMin_1 = bounds.min.x;
            float boundsMax_1 = bounds.max.x;
            bounds.min = new Vector3(boundsMin_1, -width, 0.0f);
            bounds.max = new Vector3(boundsMax_1, 0.0f, 0.0f);
            setMaxAABB(bounds);
            return width;
        }
        
        /// <summary>
        /// Asks every entity component to report itself; the framing lines go through _report,
        /// which outputs nothing.
        /// </summary>
        public virtual void report() {
            _report("***************************************");
            _report("name = " + name);
            Entity entity = getEntity();
            if (entity != null) {
                ComponentList<IComponent> components = entity.getComponents();
                for (int i = 0; i < components.GetCount(); i++) {
                    components[i].invokeReport();
                }
            }
            _report("***************************************");
        }

        private void _report(string msg) {

        }

        /// <summary>
        /// Windows return their stored bounds unchanged. A composite takes the union of its parts'
        /// bounds, each scaled by the part's local scale and offset by its local position, and
        /// skips technical parts. Example: a part at local x 10 with scale 2 and bounds -5..5
        /// covers 0..20. Other objects take calculateFrameAABB.
        /// </summary>
        public virtual Bounds calculateMaxAABB()
        {
            if (isWindow()) {
                return myMaxAABB;
            }
            if (myIsComposite) {
                List<SequencePart> list = getParts();
                float minX = Single.MaxValue;
                float minY = Single.MaxValue;
                float maxX = Single.MinValue;
                float maxY = Single.MinValue;
                for (int i = 0; i < list.Count; i++) {
                    BaseObject partObject = list[i].mySequencePart;
                    if (isTechPartType(partObject.PartType)) 
                        continue;
                    Vector3 partObjectLocalPosition = partObject.transform.localPosition;
                    Bounds partObjectMaxAABB = partObject.calculateMaxAABB();
                    float partObjectMinX = partObjectLocalPosition.x + partObjectMaxAABB.min.x * partObject.transform.localScale.x;
                    float partObjectMaxX = partObjectLocalPosition.x + partObjectMaxAABB.max.x * partObject.transform.localScale.x;
                    float partObjectMinY = partObjectLocalPosition.y + partObjectMaxAABB.min.y * partObject.transform.localScale.y;
                    float maxY1 = partObjectLocalPosition.y + partObjectMaxAABB.max.y * partObject.transform.localScale.y;
                    if (minX > partObjectMinX) {
                        minX = partObjectMinX;
                    }
                    if (maxX < partObjectMaxX) {
                        maxX = partObjectMaxX;
                    }
                    if (minY > partObjectMinY) {
                        minY = partObjectMinY;
                    }
                    if (maxY < maxY1)
                    {
                        maxY = maxY1;
                    }
                }
                Bounds bounds = new Bounds();
                bounds.min = new Vector3(minX, minY, 0.0f);
                bounds.max = new Vector3(maxX, maxY, 0.0f);
                setMaxAABB(bounds);
            } else {
                myMaxAABB = calculateFrameAABB();
            }
            return myMaxAABB;
        }

        /// <summary>
        /// Both setters here write the same field, so frame and max bounds share storage.
        /// </summary>
        protected void setMaxAABB(Bounds bounds)
        {
            myMaxAABB = bounds;
        }
        
        public virtual Bounds calculateFrameAABB() {
            return myMaxAABB;
        }
        
        protected void setFrameAABB(Bounds bounds)
        {
            myMaxAABB = bounds;
        }
        
        /// <summary>
        /// Composites measure their parts on every call; others return the frame bounds without
        /// recomputing.
        /// </summary>
        private Bounds getBoundsForLayout() {
            if (isComposite()) {
                return calculateMaxAABB();
            }
            return calculateFrameAABB();
        }

        /// <summary>
        /// set replaces the left-click handler while add appends to it; the right button has set
        /// only.
        /// </summary>
        public void setLBClickListener(Callback clickDelegate) {
            myLBClickDelegate = clickDelegate;
        }

        public void addLBClickListener(Callback clickDelegate) {
            myLBClickDelegate += clickDelegate;
        }

        public void removeLBClickListener(Callback clickDelegate)
        {
            myLBClickDelegate -= clickDelegate;
        }

        public void setRBClickListener(Callback clickDelegate)
        {
            myRBClickDelegate = clickDelegate;
        }

        public void enableDD(bool enableDragDrop)
        {
            DDHelper.Enabled = enableDragDrop;
        }

        public void setDDListeners(Callback startDD, DragDropHelper.DragDelegate dragDD, Callback stopDD)
        {
            DDHelper.myStartDragDelegate = startDD;
            DDHelper.myDragDelegate = dragDD;
            DDHelper.myStopDragDelegate = stopDD;
        }
        
        public void addSubordinate(BaseObject subordinate) {
            if (mySubordinates == null) {
                mySubordinates = new List<BaseObject>();
            }
            mySubordinates.Add(subordinate);
        }

        /// <summary>
        /// Turning this off lets mouse down and up count without HoverContext.instance having to
        /// point back at this object.
        /// </summary>
        public bool CheckMeshAnimationSystem {
            get {
                return myCheckMeshAnimationSystem;
            }
            set {
                myCheckMeshAnimationSystem = value;
            }
        }

        /// <summary>
        /// This Str name is separate from the Unity GameObject name, which the find methods and
        /// serialization use.
        /// </summary>
        public void setName(Str name)
        {
            myName = name;
        }

        public Str getName()
        {
            return myName;
        }
        
        /// <summary>
        /// The part and reference hooks below have empty defaults; composite subclasses override
        /// them, and getParts feeds calculateMaxAABB.
        /// </summary>
        public virtual BaseObject getPart(Str sequenceName) {
            return null;
        }
        
        protected bool isComposite()
        {
            return myIsComposite;
        }

        public void _sys_setComposite(bool isComposite)
        {
            myIsComposite = isComposite;
        }

        protected bool isWindow()
        {
            return myIsWindow;
        }

        public void _sys_setWindow(bool isWindow)
        {
            myIsWindow = isWindow;
        }

        
        public virtual void addReferencePart(Str referenceName, BaseObject part) {
        }
        
        public virtual void removeReferencePart(Str referenceName) {
        }
        
        public virtual BaseObject getReferencePart (Str referenceName) {
            return null;
        }
        
        public virtual List<SequencePart> getParts()
        {
            return EMPTY;
        }
        
        public virtual void addPart(Str partName, BaseObject part, Vector3 localPosition, PartTypeEnum partType = PartTypeEnum.normal, bool independent = false)
        {
        }
        
        public virtual void removePart (BaseObject part) {
        }

        /// <summary>
        /// Schedules one ticker task per up part, labelled with its index, that sets the part's
        /// world z to gridZPosition minus 79. upPart is declared inside the loop body, so each task
        /// captures its own part.
        /// </summary>
        public void updateUpPartsPosition(float gridZPosition)
        {
            if (myUpParts != null) {
                for (int i = 0; i < myUpParts.Count; i++) {
                    BaseObject upPart = myUpParts[i].mySequencePart;
                    GameContext.PrimaryTicker.Add(0, delegate () {
                        Vector3 position = upPart.transform.position;
                        upPart.transform.position = new Vector3(position.x, position.y, gridZPosition - 79f);
                    }, "up correction " + i);
                }
            }
        }
        
        /// <summary>
        /// The bounds getters scale the stored bounds by the TransformComponent's scale; the frame
        /// getters below add its x or y on top.
        /// </summary>
        public float getBoundsMaxX(TransformComponent tdc) {
            return calculateMaxAABB().max.x * tdc.getScaleX();
        }
        
        public float getBoundsMaxY(TransformComponent tdc) {
            return calculateMaxAABB().max.y * tdc.getScaleY();
        }
        
        public float getBoundsMinX(TransformComponent tdc) {
            return calculateMaxAABB().min.x * tdc.getScaleX();
        }

        public float getBoundsMinY(TransformComponent tdc) {
            return calculateMaxAABB().min.y * tdc.getScaleY();
        }

        public float getFrameRightX(TransformComponent tdc)
        {
            return tdc.x + getBoundsMaxX(tdc);
        }

        public float getFrameLeftX(TransformComponent tdc)
        {
            return tdc.x + getBoundsMinX(tdc);
        }

        public float getFrameTopY(TransformComponent tdc)
        {
            return tdc.y + getBoundsMaxY(tdc);
        }
        
        /// <summary>
        /// Equals tdc.x plus the midpoint of the scaled bounds. Example: x 100, min -10, max 30
        /// give 100 + 30 - 20 = 110.
        /// </summary>
        public float getFrameCenterX(TransformComponent tdc) {
            float max = getBoundsMaxX(tdc);
            float min = getBoundsMinX(tdc);
            return tdc.x + max - ((max - min) / 2);
        }
        
        public float getFrameCenterY(TransformComponent tdc) {
            float max = getBoundsMaxY(tdc);
            float min = getBoundsMinY(tdc);
            return tdc.y + max - ((max - min) / 2);
        }
        
        public float getFrameWidth(TransformComponent tdc) {
            return getBoundsMaxX(tdc) - getBoundsMinX(tdc);
        }
        
        public float getFrameHeight(TransformComponent tdc) {
            return getBoundsMaxY(tdc) - getBoundsMinY(tdc);
        }
        
        public int SequenceFrameCount {
            get {
                return mySequenceFrameCount;
            }
            set {
                mySequenceFrameCount = value;
            }
        }
        
        /// <summary>
        /// Setting Visible runs the same _sys_setEnabled hook as setEnabled, so subclasses can
        /// apply visibility and enabled state together.
        /// </summary>
        public bool Visible {
            get {
                return myVisible;
            }
            set {
                myVisible = value;

                _sys_setEnabled();
            }
        }
        
        /// <summary>
        /// Toggles the MeshCollider in myCollider, which is separate from the hover collider, then
        /// runs the shared _sys_setEnabled hook.
        /// </summary>
        public virtual void setEnabled(bool isEnabled) {
            myEnabled = isEnabled;
            if (myCollider != null) {
                myCollider.enabled = myEnabled;
            }
            _sys_setEnabled();
        }
        
        public virtual bool isEnabled() {
            return myEnabled;
        }

        protected virtual void _sys_setEnabled() {

        }
        
        public virtual Str getAnimatorType()
        {
            return null;
        }

        public int getDefaultSequence()
        {
            return myDefaultSequence;
        }

        protected int myDefaultSequence;
        
        /// <summary>
        /// Default returns true without invoking endOfAnimation; subclasses override it to take
        /// part in finalization.
        /// </summary>
        public virtual bool _sys_stopFinalization(Callback endOfAnimation)
        {
            return true;
        }

        protected MeshCollider myCollider;

        
    }
}
