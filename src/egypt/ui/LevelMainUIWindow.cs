/*
 * Runs the in-level HUD. onCreated builds the status, tasks, craft and main panels, the level
 * border and the info popup once. initialize then positions and wires them for each level.
 * Resource gain and loss events spawn pooled floating labels that rise, fade and go back to
 * per-resource stacks. Gameplay listeners and tweens are kept in lists so the LevelUnLoadedEvent
 * handler can release them, recall every label still in flight and re-register its own
 * subscriptions. The window also puts hover selectors on entities and stacks god-box question
 * scrolls vertically.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ni.events;
using ni.game.based;
using ni.game.logic;
using ni.game.logic.workqueue;
using ni.utils.math;
using ni.utils.str;
using ni.game.logic.actions;
using ni.utils;
using ni.game.gameresources.events;
using ni.utils.calc;
using ni.ui;
using ni.ui.borders;
using ni.camera;
using Alignments;
using Effects;
using ScreenEvents;
using App.Jobs;
using App.Editor.Events;
using App.DebugTools;

namespace egypt.ui
{
	public class LevelMainUIWindow : UIWindowBase
	{
		// private var
		private LevelStatusPanel myLevelStatusPanel;
		private LevelTasksPanel myLevelTasksPanel;
		private LevelCraftPanel myLevelCraftPanel;
		public LevelMainPanel myLevelMainPanel;

		public EgyptLevelInfoPopup2 myEgyptLevelInfoPopup;

		private EgyptLevel                myLevelObject;
		private BorderTiled               myLevelBorder;

		/// <summary>
		/// toggleShowUI and toggleShowBorder flip these stored states; the border is shown only
		/// when myShowBorder and myIsBorderEnabled are both true.
		/// </summary>
		private Boolean myShowUI     = true;
		private Boolean myShowBorder = true;
		private Boolean myIsBorderEnabled;
		/// <summary>
		/// God-box slot n sits at local y = 3 + n * -1.3, so slots 0, 1 and 2 are at 3, 1.7 and
		/// 0.4.
		/// </summary>
		private const float myGodBoxY0 = 3f;
		private const float myGodBoxYStep = -1.3f;

		/// <summary>
		/// Labels taken from the pools and not yet returned; the unload handler walks this set to
		/// push every in-flight label back.
		/// </summary>
		private readonly HashSet<FlyingResourceCountWindow> myBusyFlyingResources = new HashSet<FlyingResourceCountWindow>();
		/// <summary>
		/// Idle labels, one stack per resource name. getFlyingResourcePool creates the stacks
		/// lazily, and onCreated pre-fills each with ten labels.
		/// </summary>
		LookupMap<Str, Stack<FlyingResourceCountWindow>> myFlyingResPool = new LookupMap<Str, Stack<FlyingResourceCountWindow>>();
		WorkerIconsTooltip myWorkerIconsTooltip;
		BaseObject myFlyingResourcesHolder;
		/// <summary>
		/// Subscriptions made through GameContext.Events in initialize; unlike the listenEvents
		/// ones, they are released one by one in the unload handler.
		/// </summary>
		List<ni.events.IListenerHolder> myGameplayListeners;
		/// <summary>
		/// Tweens started for flying labels, so they can be removed from TweenManager on level
		/// unload.
		/// </summary>
		List<Tween> myGameplayTweens;
		List<QuestionScrollWindow> myGodBoxesList;

		/// <summary>
		/// onCreated must run first, because this appends to myGameplayListeners, which onCreated
		/// creates. Each call registers a fresh set of gameplay listeners, and the unload handler
		/// releases them.
		/// </summary>
		public void initialize()
		{
			myLevelObject = LevelObject.getLevelObject() as EgyptLevel;
			
			if (myLevelStatusPanel != null)
			{
				myLevelStatusPanel.setPosition();
			}

			if (myLevelMainPanel != null)
			{
				myLevelMainPanel.setPosition();
			}
			setLevelTasksPanelPosition();
			EgyptUIHelper.setLevelCraftPanelPosition(myLevelCraftPanel);
			setupLevelBorder();
			
			if (myLevelTasksPanel!=null)
				myLevelTasksPanel.initialize();
			
			if (myLevelStatusPanel!=null)
				myLevelStatusPanel.initialize();

			if (myLevelObject!=null && myLevelTasksPanel!=null)
				myLevelTasksPanel.setLevelNumberText(myLevelObject.getLevelName());


			if (myWorkerIconsTooltip == null)
			{
				myWorkerIconsTooltip = WorkerIconsTooltip.getWorkerIconsTooltip();
			}
			// The tooltip follows the first worker base found, 0.58 above it, with z set to the
			// grid layer's z minus 90. With no worker base it is hidden and no amount listener is
			// registered.
			var worker = UnitWorkQueue.getWorkerBases (SystemStrings.str_worker);
			if (worker != null && worker.Count > 0)
			{
				var wbv = worker [0].myWorkerBaseEntity.GetComponent<TransformComponent> (TransformComponent.TypeIndex).getBaseObject ().transform.position;
				var lo = LevelObject.getLevelObject ();
				myWorkerIconsTooltip.transform.position = new Vector3 (wbv.x, wbv.y + 0.58f, lo.getGridLayer().transform.position.z - 90);
				myWorkerIconsTooltip.setIconsCount(UnitWorkQueue.getWorkersAtBaseCount (SystemStrings.str_worker));
				myWorkerIconsTooltip.setActive(true);
				// Only amount changes for the worker role update the icon count.
				myGameplayListeners.Add (GameContext.Events.registerListener<WorkersAmountAtBaseChangedEvent> ((evt) => {
											if (evt.ROLE == SystemStrings.str_worker)
											{
												myWorkerIconsTooltip.setIconsCount (evt.AMOUNT);
											}
				}));
			}
			else
			{
				myWorkerIconsTooltip.setActive (false);
			}

			myGameplayListeners.Add (GameContext.Events.registerListener<ResourcesAddedEvent> ((evt) => {
				createFlyingResources (evt.RESOURCES, evt.POSITION, "+");
			}));
			myGameplayListeners.Add (GameContext.Events.registerListener<ResourcesRemovedEvent> ((evt) => {
				createFlyingResources (evt.RESOURCES, evt.POSITION, "-");
			}));
			// Refreshes the border's resource display whenever gameplay is paused.
			myGameplayListeners.Add (GameContext.Events.registerListener<GameplayPauseEvent> ((evt) => {
				myLevelBorder.updateBorderResources ();
			}));
			// Each level starts with an empty god-box list, so slot numbering restarts at 0.
			myGodBoxesList = new List<QuestionScrollWindow> ();
		}

		/// <summary>
		/// Shows one floating label per resource at targetPosition. The text is the prefix plus the
		/// value as an integer, so "+" and 5 give "+5". Labels start hidden and appear staggered:
		/// the ticker job for index i is delayed by 300 * i, so three resources appear at 0, 300
		/// and 600. Each label's z is the grid layer's z minus 90 minus its zIndex.
		/// </summary>
		private void createFlyingResources (List<CalcVarBase> resources, Vector3 targetPosition, string textPrefix)
		{
			var lo = LevelObject.getLevelObject ();
			for (var i = 0; i < resources.Count; ++i)
			{
				var resource = resources [i];
				var tooltip = getFlyingResourceWindow (resource);
				tooltip.setResourceCount (textPrefix + StringUtils.formatAsInt (resource.getValue ()));
				tooltip.transform.position = new Vector3 (targetPosition.x, targetPosition.y, lo.getGridLayer().transform.position.z - 90 - tooltip.zIndex);
				tooltip.setActive (false);

				// Once shown, the label moves to targetPosition.y + 1, then a FloatTween drives
				// its alpha; on completion the label goes back to its pool.
				GameContext.SecondaryTicker.Add (300 * i, () => {
					// A level unload in between has already put the label back into its pool.
					if (!myBusyFlyingResources.Contains (tooltip))
						return;
					tooltip.setActive (true);
					tooltip.setAlpha (1f);
					Tween tween = new TweenSequence (new FloatTween[] {
									EffectFactory.MovePositionEffect (tooltip.transform, PositionUtils.WithY (tooltip.transform.position, targetPosition.y + 1f), true, 0.8f),
									new FloatTween (0.25f, 1f, 0f, EaseCurves3.Calculate, (object value) => {
										tooltip.setAlpha ((float)value);
									}, false)
								}, true);
					tween.SetOnComplete(() => {
						freeFlyingResourceWindow (resource.getName (), tooltip);
					});
					// Recorded so the unload handler can remove it from TweenManager if it is
					// still running.
					myGameplayTweens.Add (tween);
					TweenManager.Add (tween);
				}, "FlyingResourceCountJob", false, 0);
			}
		}

		/// <summary>
		/// Returns the idle stack for a resource name, creating and storing an empty one on first
		/// use.
		/// </summary>
		private Stack<FlyingResourceCountWindow> getFlyingResourcePool (Str resName)
		{
			var pool = myFlyingResPool.Get(resName);
			if (pool == null)
			{
				pool = new Stack<FlyingResourceCountWindow> ();
				myFlyingResPool.Put(resName, pool);
			}
			return pool;
		}

		/// <summary>
		/// Builds a new hidden label parented to myFlyingResourcesHolder. It uses the resource's
		/// second icon, or the first icon when that one is null or empty.
		/// </summary>
		private FlyingResourceCountWindow createFlyingResourceWindow (CalcVarBase resource)
		{
			var window = BaseObject.createObject<FlyingResourceCountWindow> ();
			window.setResourceName (resource.getName());
			var resModel = GameContext.BootManager ().getGameDataModel ().getResource (resource.getName ());
			var icon = resModel.getIcon2 ();
			if (Str.isNullOrEmpty(icon))
				icon = resModel.getIcon();
			window.setResourceIcon (icon);
			window.setResourceCount ("0");
			window.setActive(false);
			myFlyingResourcesHolder.addChild (window);
			return window;
		}
		/// <summary>
		/// Pops an idle label for the resource, or creates one when the stack is empty, so the pool
		/// grows on demand. Either way the label counts as busy until freeFlyingResourceWindow
		/// returns it.
		/// </summary>
		private FlyingResourceCountWindow getFlyingResourceWindow (CalcVarBase resource)
		{
			var pool = getFlyingResourcePool (resource.getName());
			FlyingResourceCountWindow window;
			if (pool.Count == 0)
			{
				window = createFlyingResourceWindow (resource);
			}
			else
			{
				window = pool.Pop ();
			}

			myBusyFlyingResources.Add (window);
			return window;
		}
		/// <summary>
		/// Hides the label and pushes it onto the stack for resourceName. That name must be the one
		/// the label was created for, or the pools stop being per-resource.
		/// </summary>
		private void freeFlyingResourceWindow (Str resourceName, FlyingResourceCountWindow window)
		{
			var pool = getFlyingResourcePool (resourceName);
			window.setActive(false);
			pool.Push (window);
			myBusyFlyingResources.Remove (window);
		}
		protected override void onCreated()
		{
			base.onCreated();

			// Pre-creates ten hidden labels for every resource variable, so early resource events
			// pop labels instead of building them.
			myFlyingResourcesHolder = BaseObject.createObject<BaseObject> ();
			myFlyingResourcesHolder.name = "FlyingResourcesHolder";
			GameContext.AddRootChild (myFlyingResourcesHolder);
			var resources = GameContext.GameLogic.getVariables (SystemStrings.str_resource);
			for (var i = 0; i < resources.Count; ++i)
			{
				var resource = resources [i];
				var pool = getFlyingResourcePool (resource.getName ());
				for (var j = 0; j < 10; ++j)
				{
					var window = createFlyingResourceWindow (resource);
					pool.Push (window);
				}
			}

			// Each panel is created as a control, loaded from its layout file and parented to this
			// window; initialize positions and initializes them later.
			myLevelStatusPanel = GameContext.Windows.createAsControl<LevelStatusPanel>("LevelMainUIWindow_LevelStatusPanel");
			myLevelStatusPanel.loadFromFile(EgyptStrings.str_LevelStatusPanelPath);
			addChild(myLevelStatusPanel);

			myLevelTasksPanel = GameContext.Windows.createAsControl<LevelTasksPanel>("LevelMainUIWindow_LevelTasksPanel");
			myLevelTasksPanel.loadFromFile(EgyptStrings.str_LevelTasksPanelPath);
			addChild(myLevelTasksPanel);

			myLevelCraftPanel = GameContext.Windows.createAsControl<LevelCraftPanel>("LevelMainUIWindow_LevelCraftPanel");
			myLevelCraftPanel.loadFromFile(EgyptStrings.str_LevelCraftPanelPath);
			addChild(myLevelCraftPanel);

			myLevelMainPanel = GameContext.Windows.createAsControl<LevelMainPanel>("LevelMainUIWindow_LevelMainPanel");
			myLevelMainPanel.loadFromFile(EgyptStrings.str_LevelMainPanelPath);
			addChild(myLevelMainPanel);

			myLevelBorder = BaseObject.createObject<BorderTiled>(null, false);
			myLevelBorder.name = "LevelMainUIWindow_LevelBorder";
			addChild(myLevelBorder);
			myLevelBorder.initialize(Str.create("border1"),
									 Str.create("borderup2"));

			myEgyptLevelInfoPopup = BaseObject.createObject<EgyptLevelInfoPopup2>();
			myEgyptLevelInfoPopup.hideNow();
			GameContext.AddRootChild (myEgyptLevelInfoPopup);
			// Both lists must exist before initialize runs, since its listeners and the label jobs
			// add to them.
			myGameplayListeners = new List<IListenerHolder> ();
			myGameplayTweens = new List<Tween> ();
			// Hover listeners are attached here only when no editor is running. Otherwise
			// LevelLoadedEvent attaches them after the next unload.
			if (!GameContext.IsEditorRunning ()) {
				initListeners ();
			}
			// Registers the unload handler. The handler registers itself again, because it starts
			// by clearing every listenEvents subscription.
			listenEvents<LevelUnLoadedEvent> ((evt) => {
				listenLevelUnLoadedEvent();
			});
			ProgressBarControl.growPool (10, "UnitWorkProgressBarControl");
		}
		/// <summary>
		/// unlistenAllEvents drops every listenEvents subscription, hover ones included. This
		/// handler therefore registers itself again, plus a LevelLoadedEvent listener that restores
		/// hover listeners outside the editor. Each unload clears the previous LevelLoadedEvent
		/// listener first, so only one is ever active.
		/// </summary>
		private void listenLevelUnLoadedEvent () {
			unlistenAllEvents ();
			listenEvents<LevelUnLoadedEvent> ((evt) => {
				listenLevelUnLoadedEvent();
			});

			listenEvents<LevelLoadedEvent> ((evt) => {
				if (!GameContext.IsEditorRunning ()) {
					initListeners ();
				}
			});
			// Busy labels are copied out first because freeFlyingResourceWindow removes from
			// myBusyFlyingResources, and changing a HashSet while enumerating it throws.
			List<FlyingResourceCountWindow> removes = new List<FlyingResourceCountWindow> ();
			foreach (var busyWnd in myBusyFlyingResources)
			{
				removes.Add (busyWnd);
			}
			for (var i = 0; i < removes.Count; ++i)
			{
				var busyWnd = removes [i];
				freeFlyingResourceWindow (busyWnd.getResourceName (), busyWnd);
			}
			myBusyFlyingResources.Clear ();

			// Releases the gameplay subscriptions made in initialize; null entries are skipped.
			for (var i = 0; i < myGameplayListeners.Count; ++i)
			{
				if (myGameplayListeners [i] != null)
					myGameplayListeners [i].unlisten ();
			}
			myGameplayListeners.Clear ();
			for (var i = 0; i < myGameplayTweens.Count; ++i)
			{
				if (myGameplayTweens [i] != null)
					TweenManager.Remove (myGameplayTweens [i]);
			}
			myGameplayTweens.Clear ();
			if (myWorkerIconsTooltip != null)
				myWorkerIconsTooltip.hideNow ();
		}
		/// <summary>
		/// Hover enter adds the hover selector. Leaving, destruction, hiding and a check mark all
		/// remove it, so it doesn't stay on an entity that can no longer be hovered. The
		/// questionScroll:Away action turns hovering back on for god-box scrolls, which addGodBox
		/// turns off.
		/// </summary>
		private void initListeners () {
			listenEvents<EntityHoverEnterEvent>((EntityHoverEnterEvent evt) => {
				processEnterHover(evt.entity);
			});

			listenEvents<EntityHoverLeaveEvent>((EntityHoverLeaveEvent evt) => {
				processLeaveHover(evt.entity);
			});

			listenEvents<EntityDestroyedEvent>((EntityDestroyedEvent evt) => {
				processLeaveHover((Entity)evt.destroyedEntity);
			});

			listenEvents<EntityShowHideEvent>((EntityShowHideEvent evt) => {
				if (!evt.myIsShow) {
					processLeaveHover(evt.myEntity.getEntity());
				}
			});

			listenEvents<CheckMarkEvent>((evt) => {
				processLeaveHover(evt.targetEntity);
			});

			listenEvents<ActionEvent>(delegate (ActionEvent evt) {
				if (evt.ACTION == "questionScroll:Away") {
					setGodBoxScrollsHoverable(true);
				}
			});
		}

		public void toggleShowUI()
		{
			showUI(!myShowUI);
		}

		/// <summary>
		/// Shows or hides all four panels. When shown, the window is registered as a HUD window;
		/// when hidden, the info popup is hidden and the window unregistered. The border follows
		/// isShow.
		/// </summary>
		public void showUI(Boolean isShow)
		{
			myShowUI = isShow;
			
			if (myLevelStatusPanel != null)
			{
				myLevelStatusPanel.setActive(myShowUI);
			}

			if (myLevelTasksPanel != null)
			{
				myLevelTasksPanel.setActive(myShowUI);
			}

			if (myLevelMainPanel != null)
			{
				myLevelMainPanel.setActive(myShowUI);
			}

			if (myLevelCraftPanel != null)
			{
				myLevelCraftPanel.setActive(myShowUI);
			}

			if (isShow)
			{
				GameContext.Windows.addWindow(this, WindowType.HUD);
			}
			else
			{
				myEgyptLevelInfoPopup.hidePopup();
				GameContext.Windows.removeWindow(this);
			}
			showBorder(isShow);
			setActive(isShow);
		}


		public void toggleShowBorder()
		{
			showBorder(!myShowBorder);
		}

		/// <summary>
		/// The border is shown only when the requested state and myIsBorderEnabled are both true; a
		/// null border is left alone.
		/// </summary>
		public void showBorder(Boolean isShow)
		{
			myShowBorder = isShow;

			if (myLevelBorder != null)
			{
				if (myShowBorder && myIsBorderEnabled)
				{
					myLevelBorder.show();
				}
				else
				{
					myLevelBorder.hide();
				}
			}
		}

		/// <summary>
		/// Anchors the tasks panel to the camera's top-left at x = minX + 3.51 and y = maxY - 0.71,
		/// each truncated to two digits, keeping z.
		/// </summary>
		private void setLevelTasksPanelPosition()
		{
			if (myLevelTasksPanel != null)
			{
				Vector3 pos = myLevelTasksPanel.gameObject.transform.localPosition;
				myLevelTasksPanel.gameObject.transform.localPosition = new Vector3(NIMathUtils.truncate2digits(CameraUtils.getMinX() + 3.51f),
																				   NIMathUtils.truncate2digits(CameraUtils.getMaxY() - 0.71f),
																				   pos.z);
			}
		}

		/// <summary>
		/// Marks the border enabled and shows it, whatever myShowBorder holds, until the next
		/// showBorder call.
		/// </summary>
		private void setupLevelBorder()
		{
			if (myLevelBorder != null)
			{
				myIsBorderEnabled = true;
				if (myIsBorderEnabled)
				{
					myLevelBorder.show();
				}
				else
				{
					myLevelBorder.hide();
				}
			}
		}
		/// <summary>
		/// Re-anchors the panels after a resolution change, using the same calls initialize makes.
		/// </summary>
		protected override void onChangeScreenSize(ResolutionChangedEvent evt)
		{
			base.onChangeScreenSize(evt);

			if (myLevelStatusPanel != null)
			{
				myLevelStatusPanel.setPosition();
			}
			if (myLevelMainPanel != null)
			{
				myLevelMainPanel.setPosition();
			}
			setLevelTasksPanelPosition();
			EgyptUIHelper.setLevelCraftPanelPosition(myLevelCraftPanel);
		}

		/// <summary>
		/// Entities already marked in the work queue or under construction get no hover selector.
		/// </summary>
		private void processEnterHover(Entity entity)
		{
			if (!UnitWorkQueue.isEntityMarked(entity) && !EntityUtils.isUnderConstruction(entity))
			{
				ObjectSelector.addObjectSelector (SystemStrings.str_ObjectSelectorHover, entity);
			}
		}

		private void processLeaveHover(Entity entity)
		{
			removeHoverSelector (entity);
		}

		private void setGodBoxScrollsHoverable (Boolean isHoverable)
		{
			for (var i = 0; i < myGodBoxesList.Count; ++i)
			{
				myGodBoxesList [i].QuestionScroll.setHoverable (isHoverable);
			}
		}
		public void removeHoverSelector(Entity entity)
		{
			ObjectSelector.removeObjectSelector(SystemStrings.str_ObjectSelectorHover, entity);
		}

		/// <summary>
		/// Puts the new box in the next free slot; with two boxes present, TargetY = 3 + 2 * -1.3 =
		/// 0.4. The static IsClosing flag is reset when the list was empty. Hovering is turned off
		/// on every scroll, the new one included, until a questionScroll:Away action.
		/// </summary>
		public void addGodBox(QuestionScrollWindow godBox)
		{
			hideAllPopups ();
			godBox.TargetY = myGodBoxY0 + myGodBoxesList.Count * myGodBoxYStep;
			if (myGodBoxesList.Count == 0)
				QuestionScrollWindow.IsClosing = false;
			myGodBoxesList.Add (godBox);
			setGodBoxScrollsHoverable (false);
			godBox.PlayAppearAnimation ();
		}

		/// <summary>
		/// Removes the box and moves the rest to the slots of their new indexes, so removing the
		/// first of three sends the others to 3 and 1.7.
		/// </summary>
		public void removeGodBox (QuestionScrollWindow godBox)
		{
			myGodBoxesList.Remove (godBox);
			moveGodBoxes ();
		}
		public void moveGodBoxes() {
			for (int i = 0; i < myGodBoxesList.Count; i++) {
				myGodBoxesList [i].MoveTo (PositionUtils.WithY (myGodBoxesList [i].transform.localPosition, myGodBoxY0 + i * myGodBoxYStep));
			}
		}
		public void hideAllPopups () {
			
		}
	}
}
