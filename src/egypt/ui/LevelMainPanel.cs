/*
 * Drives the in-level bottom panel, which shows one of three views: the level's task list, a
 * selected building's info with menu buttons and profit items, or an "in progress" view with a
 * live progress bar. A level-loaded event fills up to five task rows and enables a set of
 * game-event listeners, and a level-unloaded event disables them. Those listeners react to events
 * about the targeted entity and then call initialize, refreshPanel or the clearPanel,
 * freeTargetEntity, setType(Tasks) sequence. Every caller of setType clears the panel first, and
 * clearPanel resets the type to None. Shared state is the target entity, the current view type,
 * and a text/icon pair whose presence selects the in-progress view.
 */
using System.Collections.Generic;
using UnityEngine;

using ni.ui;
using ni.camera;
using ni.game.based;
using ni.game.based.text;
using ni.game.based.ui;
using ni.utils;
using ni.utils.str;
using ni.utils.calc;
using ni.game.logic;
using ni.game.logic.features;
using ni.game.logic.actions;
using ni.utils.math;
using ni.events;
using ni.game.logic.workqueue;
using ni.game.tutorial;

using egypt.logic;
using egypt.logic.features;

using Alignments;
using App.Cheats;
using App.Editor.Events;
using App.Jobs;
using Effects;
using Serialization.Values;
using StringUtils = ni.utils.str.StringUtils;

namespace egypt.ui
{
    /// <summary>
    /// Child controls are looked up by name in onCreated, so the loaded layout must contain
    /// children named InfoHeader, InfoHeaderBackground, InfoText, InfoTextBig, Icon, FrescoIcon,
    /// BustIcon, IconStars, ProgressBarBlock, ProgressBar, ProgressBarIcon, ProgressBarIconBack1
    /// and ProgressBarText.
    /// </summary>
    public class LevelMainPanel : UIWindowBase
    {
        /// <summary>
        /// The view currently shown. clearPanel sets None, and refreshPanel turns None into Tasks
        /// when it rebuilds.
        /// </summary>
        public enum Enum
        {
            None = 0,
            Tasks = 1,
            FeaturesMenu = 2,
            InProgress = 3
        }

        /// <summary>
        /// Layout file loaded into each of the five task rows created in onCreated.
        /// </summary>
        private static readonly Str str_LevelMainPanelTaskItemPath = Str.create("Data/Windows/LevelMainPanelTaskItem");

        /// <summary>
        /// Fallback icon mesh, used when the entity has no role icon or the level has no level
        /// icon.
        /// </summary>
        private static readonly Str str_defaultPanelIcon = Str.create("largeicoherobase0");

        /// <summary>
        /// Star meshes for upgrade levels 1, 2 and 3 in that order. showBuildingMainInfo shows no
        /// stars for any other level.
        /// </summary>
        private static readonly Str str_buildinglevelico0 = Str.create("buildinglevelico0");
        private static readonly Str str_buildinglevelico1 = Str.create("buildinglevelico1");
        private static readonly Str str_buildinglevelico2 = Str.create("buildinglevelico2");

        /// <summary>
        /// Task row font styles. They are switched when a task's completion state changes.
        /// </summary>
        private static Str unCompletedTaskFont = Str.create("BrushtypeSemiboldNormalDarkBrown24");
        private static Str completedTaskFont = Str.create("BrushtypeSemiboldNormalLightBrown24");


        /// <summary>
        /// Fresco overlay meshes. getFrescoIcon maps house number N and upgrade level 1/2/3 to
        /// suffix Na/Nb/Nc. The palace mesh exists only for upgrade level 1.
        /// </summary>
        private static readonly Str str_largeicohousefresko1a = Str.create("largeicohousefresko1a");
        private static readonly Str str_largeicohousefresko1b = Str.create("largeicohousefresko1b");
        private static readonly Str str_largeicohousefresko1c = Str.create("largeicohousefresko1c");
        private static readonly Str str_largeicohousefresko2a = Str.create("largeicohousefresko2a");
        private static readonly Str str_largeicohousefresko2b = Str.create("largeicohousefresko2b");
        private static readonly Str str_largeicohousefresko2c = Str.create("largeicohousefresko2c");
        private static readonly Str str_largeicohousefresko3a = Str.create("largeicohousefresko3a");
        private static readonly Str str_largeicohousefresko3b = Str.create("largeicohousefresko3b");
        private static readonly Str str_largeicohousefresko3c = Str.create("largeicohousefresko3c");
        private static readonly Str str_largeicohousefresko4a = Str.create("largeicohousefresko4a");
        private static readonly Str str_largeicohousefresko4b = Str.create("largeicohousefresko4b");
        private static readonly Str str_largeicohousefresko4c = Str.create("largeicohousefresko4c");
        private static readonly Str str_largeicopalacefresko1 = Str.create("largeicopalacefresko1");

        /// <summary>
        /// Bust overlay meshes, keyed the same way as the fresco meshes but through getBustIcon.
        /// </summary>
        private static readonly Str str_largeicohousebust1a = Str.create("largeicohousebust1a");
        private static readonly Str str_largeicohousebust1b = Str.create("largeicohousebust1b");
        private static readonly Str str_largeicohousebust1c = Str.create("largeicohousebust1c");
        private static readonly Str str_largeicohousebust2a = Str.create("largeicohousebust2a");
        private static readonly Str str_largeicohousebust2b = Str.create("largeicohousebust2b");
        private static readonly Str str_largeicohousebust2c = Str.create("largeicohousebust2c");
        private static readonly Str str_largeicohousebust3a = Str.create("largeicohousebust3a");
        private static readonly Str str_largeicohousebust3b = Str.create("largeicohousebust3b");
        private static readonly Str str_largeicohousebust3c = Str.create("largeicohousebust3c");
        private static readonly Str str_largeicohousebust4a = Str.create("largeicohousebust4a");
        private static readonly Str str_largeicohousebust4b = Str.create("largeicohousebust4b");
        private static readonly Str str_largeicohousebust4c = Str.create("largeicohousebust4c");
        private static readonly Str str_largeicopalacebust1 = Str.create("largeicopalacebust1");

        /// <summary>
        /// Names of game-logic variables read by getBuildingResourceProfit. These hold the favor
        /// and people bonus for a fresco or bust, with separate values for the palace.
        /// </summary>
        private static readonly Str str_favor_fresko_delta = Str.create("favor_fresko_delta");
        private static readonly Str str_favor_bust_delta = Str.create("favor_bust_delta");
        private static readonly Str str_people_bust_delta = Str.create("people_bust_delta");
        private static readonly Str str_favor_palace_fresko_delta = Str.create("favor_palace_fresko_delta");
        private static readonly Str str_favor_palace_bust_delta = Str.create("favor_palace_bust_delta");
        private static readonly Str str_people_palace_bust_delta = Str.create("people_palace_bust_delta");


        private TextObjectTMP myInfoHeaderText;
        private Multiline myInfoHeaderBackground;
        /// <summary>
        /// Background width captured once at creation, before any resizing. setInfoHeaderText
        /// measures the extra width needed against this baseline.
        /// </summary>
        private float myInfoHeaderBackgroundOriginalWidth;
        private TextObjectTMP myInfoText;
        private TextObjectTMP myInfoTextBig;

        private MeshAnimatorObject myIcon;
        private Tween myIconTween;

        /// <summary>
        /// Overlay icons drawn on top of the main building icon. They are shown only when the
        /// building has that decoration and a matching mesh exists.
        /// </summary>
        private MeshAnimatorObject myFrescoIcon;
        private MeshAnimatorObject myBustIcon;
        private MeshAnimatorObject myIconStars;

        /// <summary>
        /// Entity the panel describes. It is set only through setTargetEntity and reset to null by
        /// freeTargetEntity. Most listeners compare event entities to it by reference.
        /// </summary>
        private Entity myTargetEntity;
        /// <summary>
        /// Buttons taken from a pool by MenuButtonComponent.getOrCreate. freeMenuButtons returns
        /// them to the pool on every clearPanel.
        /// </summary>
        private List<MenuButtonComponent> myMenuButtons;
        /// <summary>
        /// Pending delayed close scheduled by a left click outside the panel. While it is non-null,
        /// further clicks schedule nothing, and setType cancels it so a freshly built view is not
        /// torn down.
        /// </summary>
        private Job myCloseJob;

        private Enum myCurrentPanelType;
        /// <summary>
        /// The five task rows created once in onCreated and reused for every level.
        /// </summary>
        private List<LevelTasksPanel.TaskUIContainer> myTaskUIContainers;

        /// <summary>
        /// Repeating secondary-ticker job that copies progress into myProgressBar. It is created on
        /// the first InProgress view and kept afterwards. clearPanel cancels it, and later
        /// InProgress views call Resume on this same job instead of adding another.
        /// </summary>
        private Job myProgressbarUpdateJob;
        /// <summary>
        /// Delay-action job of the target entity. It is the second progress source, read only when
        /// no work progress bar exists.
        /// </summary>
        private Job myDelayProgressbarActionJob;
        /// <summary>
        /// Work progress bar of the target entity. It is the preferred progress source for the
        /// update job.
        /// </summary>
        private ProgressBarControl myWorkProgressBar;

        private MeshAnimatorObject myProgressBarBlock;
        private NIProgressbarMesh myProgressBar;
        private MeshAnimatorObject myProgressBarIcon;
        private MeshAnimatorObject myProgressBarIconBack1;
        private Tween myProgressBarIconTween;
        private TextObjectTMP myProgressBarText;

        /// <summary>
        /// Text and icon resource for the progress block. When both are non-empty, initialize picks
        /// the InProgress view. Delay, checkmark and start-work events set them; features-menu,
        /// finish-work and completion handlers clear them.
        /// </summary>
        private Str myProgressBarStr;
        private Str myProgressBarIconRes;

        /// <summary>
        /// Listener holders. Each is registered on the first level load, re-enabled with listen()
        /// on later loads, and disabled with unlisten() on unload, so handlers are never registered
        /// twice.
        /// </summary>
        private IListenerHolder myFeaturesMenuEventListenerHolder;
        private IListenerHolder myMouseClickEventListenerHolder;
        private IListenerHolder myEntityBindActionEventListenerHolder;
        private IListenerHolder myEntityAddedEventListenerHolder;
        private IListenerHolder myDelayProgressbarListenerHolder;
        private IListenerHolder myCheckMarkEventListenerHolder;
        private IListenerHolder myChangeObjNameEventListenerHolder;
        private IListenerHolder myStartWorkOnItemEventListenerHolder;
        private IListenerHolder myFinishWorkOnItemEventListenerHolder;
        private IListenerHolder myChangeWorkersCountInProductionBuildingEventListenerHolder;
        private IListenerHolder myEntityRemovedEventListenerHolder;
        private IListenerHolder myMenuButtonHoverEventListenerHolder;

        /// <summary>
        /// Pooled resource items currently shown. List order sets their left-to-right order in the
        /// centered row built by showCurrentProfit. Hover balloons and crosses are applied to every
        /// entry.
        /// </summary>
        private readonly List<ResourceItem> myUsedResourceItems = new List<ResourceItem>();
        /// <summary>
        /// Worker-count item for production buildings. It is kept out of myUsedResourceItems, so
        /// the centering layout and the hover previews do not include it. It sits at the fixed
        /// position below.
        /// </summary>
        private ResourceItem myWorkersInBuildingResourceItem;
        private static readonly Vector3 myWorkersInBuildingResourceItemPosition = new Vector3(0.14f, 0.23f, -0.2f);

        public LevelMainPanel()
        {
        }

        /// <summary>
        /// Runs once when the window is created. It caches child controls, builds the task rows and
        /// the progress icon tween, and subscribes to level load and unload. The listeners that
        /// track entities start only on level load.
        /// </summary>
        protected override void onCreated()
        {
            base.onCreated();

            myMenuButtons = new List<MenuButtonComponent>();

            myInfoHeaderText = getChildByName<TextObjectTMP>("InfoHeader");
            myInfoHeaderBackground = getChildByName<Multiline>("InfoHeaderBackground");
            myInfoHeaderBackgroundOriginalWidth = myInfoHeaderBackground.getWindowWidth();

            myInfoText = getChildByName<TextObjectTMP>("InfoText");
            myInfoTextBig = getChildByName<TextObjectTMP>("InfoTextBig");

            myIcon = getChildByName<MeshAnimatorObject>("Icon");

            myFrescoIcon = getChildByName<MeshAnimatorObject>("FrescoIcon");
            myBustIcon = getChildByName<MeshAnimatorObject>("BustIcon");
            myIconStars = getChildByName<MeshAnimatorObject>("IconStars");

            myTaskUIContainers = new List<LevelTasksPanel.TaskUIContainer>();
            // Rows stack downward 0.25 apart: row 0 at y 0.49 and row 4 at y -0.51. All start
            // hidden until a Tasks view turns on as many as the level has tasks.
            for (int n = 0; n < 5; n++)
            {
                var taskUIContainer = GameContext.Windows.createAsControl<LevelTasksPanel.TaskUIContainer>(
                    "TaskUIContainer");
                taskUIContainer.loadFromFile(str_LevelMainPanelTaskItemPath);
                addChild(taskUIContainer, new Vector3(-0.48f, 0.49f - 0.25f * n, -0.01f), false);
                taskUIContainer.setActive(false);
                myTaskUIContainers.Add(taskUIContainer);
            }

            myProgressBarBlock = getChildByName<MeshAnimatorObject>("ProgressBarBlock");
            myProgressBar = getChildByName<NIProgressbarMesh>("ProgressBar");
            myProgressBarIcon = getChildByName<MeshAnimatorObject>("ProgressBarIcon");
            myProgressBarIconBack1 = getChildByName<MeshAnimatorObject>("ProgressBarIconBack1");
            // Looping rotation on the progress icon background, created once. It is added to
            // TweenManager when the progress block is shown and removed in clearPanel.
            myProgressBarIconTween = EffectFactory.RotateNegZEffect(myProgressBarIconBack1.transform, true, 1, 5)
                .SetLooping(true);
            myProgressBarText = getChildByName<TextObjectTMP>("ProgressBarText");

            // Expects the level object to be an EgyptLevel and to hold no more than five tasks,
            // one per prepared row.
            listenEvents<LevelLoadedEvent>((evt) =>
            {
                EgyptLevel level = (EgyptLevel) LevelObject.getLevelObject();
                int taskCount = level.getTasksCount();
                for (int i = 0; i < taskCount; i++)
                {
                    Task task = level.getTask(i);
                    LevelTasksPanel.TaskUIContainer taskUIContainer = myTaskUIContainers[i];
                    taskUIContainer.initialize(task);
                    taskUIContainer.setFontStyle(task.isComplete() ? completedTaskFont : unCompletedTaskFont);
                    // The delegate captures this row, so the font follows later completion
                    // changes. A delegate is added each time a level loads.
                    task.addOnChangeStateDelegate((isCompleted) =>
                    {
                        taskUIContainer.setFontStyle(isCompleted ? completedTaskFont : unCompletedTaskFont);
                    });
                }

                // Rows beyond the task count stay hidden. The Tasks view also activates only the
                // first getTasksCount rows.
                for (int i = taskCount; i < myTaskUIContainers.Count; i++)
                {
                    myTaskUIContainers[i].setActive(false);
                }

                // Listeners start before the reset. clearPanel then sets the type to None, so
                // setType(Tasks) passes its "not already Tasks" check and builds the task view.
                startListenEvents();

                clearPanel();
                freeTargetEntity();
                setType(Enum.Tasks);
            });

            // Only the listeners are stopped here. The panel content and the target entity stay as
            // they are.
            listenEvents<LevelUnLoadedEvent>((evt) =>
            {
                stopListenEvents();
            });
        }

        /// <summary>
        /// Fills the header, main icon, upgrade stars, fresco and bust overlays, and role
        /// description for myTargetEntity. Both the FeaturesMenu and InProgress views call it after
        /// clearPanel has hidden every one of these controls.
        /// </summary>
        private void showBuildingMainInfo()
        {
            setInfoHeaderText(EntityUtils.getLocalizedName(myTargetEntity));
            myInfoHeaderBackground.setActive(true);

            myInfoHeaderText.setActive(true);

            Str iconName = EntityUtils.getRoleIconName(myTargetEntity);
            if (!Str.isNullOrEmpty(iconName))
            {
                myIcon.setMesh(iconName);
                myIcon.setActive(true);

                // Levels 1 to 3 choose a star mesh. Any other value leaves the stars hidden, as
                // clearPanel left them.
                int upgradeLevel = EgyptLogicHelper.getUpgradeLevel(myTargetEntity);

                // The descriptor name is the key for the overlay lookups. For example, name
                // "house2" at level 3 resolves to the "2c" fresco and bust meshes.
                var name = EntityUtils.getGameObjectDescriptor(myTargetEntity).getName().String;
                switch (upgradeLevel)
                {
                    case 1:
                        myIconStars.setMesh(str_buildinglevelico0);
                        myIconStars.setActive(true);
                        break;
                    case 2:
                        myIconStars.setMesh(str_buildinglevelico1);
                        myIconStars.setActive(true);
                        break;
                    case 3:
                        myIconStars.setMesh(str_buildinglevelico2);
                        myIconStars.setActive(true);
                        break;
                }

                // The overlay is shown only when the building has a fresco and getFrescoIcon
                // returns a mesh. An unknown name or level gives an empty result, and the overlay
                // stays hidden.
                if (EgyptLogicHelper.isBuildingHasFresco(myTargetEntity))
                {
                    Str frescoIconName = getFrescoIcon(name, upgradeLevel);
                    if (!Str.isNullOrEmpty(frescoIconName))
                    {
                        myFrescoIcon.setMesh(frescoIconName);
                        myFrescoIcon.setActive(true);
                    }
                }

                if (EgyptLogicHelper.isBuildingHasBust(myTargetEntity))
                {
                    Str bustIconName = getBustIcon(name, upgradeLevel);
                    if (!Str.isNullOrEmpty(bustIconName))
                    {
                        myBustIcon.setMesh(bustIconName);
                        myBustIcon.setActive(true);
                    }
                }


                myIcon.setMesh(iconName);
            }
            else
            {
                // With no role icon, no stars or overlays are shown, only the default icon.
                myIcon.setMesh(str_defaultPanelIcon);
            }

            myIcon.setActive(true);

            myInfoText.setTextAsIs(GameContext.Platform.Localize(EntityUtils.getRoleDescription(myTargetEntity)));
            myInfoText.setActive(true);
        }

        /// <summary>
        /// Maps a descriptor name and upgrade level to a fresco mesh. Returns Str.Empty for names
        /// other than house1 to house4 and palace1, for levels outside 1 to 3, and for palace1
        /// above level 1. Example: ("house3", 2) returns str_largeicohousefresko3b.
        /// </summary>
        private Str getFrescoIcon(string objName, int upgradeLevel)
        {
            switch (objName)
            {
                case "house1":
                    switch (upgradeLevel)
                    {
                        case 1:
                            return str_largeicohousefresko1a;
                        case 2:
                            return str_largeicohousefresko1b;
                        case 3:
                            return str_largeicohousefresko1c;
                    }

                    break;
                case "house2":
                    switch (upgradeLevel)
                    {
                        case 1:
                            return str_largeicohousefresko2a;
                        case 2:
                            return str_largeicohousefresko2b;
                        case 3:
                            return str_largeicohousefresko2c;
                    }

                    break;
                case "house3":
                    switch (upgradeLevel)
                    {
                        case 1:
                            return str_largeicohousefresko3a;
                        case 2:
                            return str_largeicohousefresko3b;
                        case 3:
                            return str_largeicohousefresko3c;
                    }

                    break;
                case "house4":
                    switch (upgradeLevel)
                    {
                        case 1:
                            return str_largeicohousefresko4a;
                        case 2:
                            return str_largeicohousefresko4b;
                        case 3:
                            return str_largeicohousefresko4c;
                    }

                    break;
                case "palace1":
                    if (upgradeLevel == 1)
                    {
                        return str_largeicopalacefresko1;
                    }

                    break;
            }

            return Str.Empty;
        }

        /// <summary>
        /// Same mapping as getFrescoIcon, but for bust meshes. Example: ("house1", 3) returns
        /// str_largeicohousebust1c, and ("palace1", 2) returns Str.Empty.
        /// </summary>
        private Str getBustIcon(string objName, int upgradeLevel)
        {
            switch (objName)
            {
                case "house1":
                    switch (upgradeLevel)
                    {
                        case 1:
                            return str_largeicohousebust1a;
                        case 2:
                            return str_largeicohousebust1b;
                        case 3:
                            return str_largeicohousebust1c;
                    }

                    break;
                case "house2":
                    switch (upgradeLevel)
                    {
                        case 1:
                            return str_largeicohousebust2a;
                        case 2:
                            return str_largeicohousebust2b;
                        case 3:
                            return str_largeicohousebust2c;
                    }

                    break;
                case "house3":
                    switch (upgradeLevel)
                    {
                        case 1:
                            return str_largeicohousebust3a;
                        case 2:
                            return str_largeicohousebust3b;
                        case 3:
                            return str_largeicohousebust3c;
                    }

                    break;
                case "house4":
                    switch (upgradeLevel)
                    {
                        case 1:
                            return str_largeicohousebust4a;
                        case 2:
                            return str_largeicohousebust4b;
                        case 3:
                            return str_largeicohousebust4c;
                    }

                    break;
                case "palace1":
                    if (upgradeLevel == 1)
                    {
                        return str_largeicopalacebust1;
                    }

                    break;
            }

            return Str.Empty;
        }


        /// <summary>
        /// Builds the view for the given type onto a panel its callers have already cleared. It
        /// first cancels any pending click-triggered close so that job cannot wipe the view just
        /// built.
        /// </summary>
        private void setType(Enum type)
        {
            if (!ReferenceEquals(myCloseJob, null))
            {
                GameContext.PrimaryTicker.Cancel(myCloseJob);
                myCloseJob = null;
            }

            switch (type)
            {
                // The building view adds menu buttons and a click-to-close listener. Profit items
                // appear only from upgrade level 1 up.
                case Enum.FeaturesMenu:
                    showBuildingMainInfo();
                    loadButtons();
                    listenLeftMouseClick();
                    if (EgyptLogicHelper.getUpgradeLevel(myTargetEntity) > 0)
                    {
                        showCurrentProfit();
                    }

                    myCurrentPanelType = type;
                    break;
                case Enum.Tasks:
                    // Callers reset the type to None through clearPanel, so this rebuild runs
                    // after every clear.
                    if (myCurrentPanelType != Enum.Tasks)
                    {
                        EgyptLevel level = (EgyptLevel) LevelObject.getLevelObject();
                        var levelWindowDescription = level.getLevelWindowDescription();
                        if (!string.IsNullOrEmpty(levelWindowDescription))
                        {
                            myInfoTextBig.setTextAsIs(GameContext.Platform.Localize(levelWindowDescription));
                            myInfoTextBig.setActive(true);
                        }

                        var tasksCount = level.getTasksCount();
                        for (int i = 0; i < tasksCount; i++)
                        {
                            myTaskUIContainers[i].setActive(true);
                        }

                        Str levelIconName = EgyptUIHelper.getlevelIcon(level);
                        if (!Str.isNullOrEmpty(levelIconName))
                        {
                            // The level icon is drawn at 0.56 scale and nudged by 0.01. clearPanel
                            // restores scale 1 and position (0, 0) while keeping z.
                            myIcon.transform.localScale = new Vector3(0.56f, 0.56f, 1);
                            var localPositionZ = myIcon.transform.localPosition.z;
                            myIcon.transform.localPosition = new Vector3(0.01f, -0.01f, localPositionZ);
                            myIcon.setMesh(levelIconName);
                        }
                        else
                        {
                            myIcon.setMesh(str_defaultPanelIcon);
                        }

                        myIcon.setActive(true);
                        myCurrentPanelType = type;
                    }

                    break;
                case Enum.InProgress:
                    // The progress block appears only when both the text and icon are set. Without
                    // them, an entity that is marked or under construction gets the InProgress
                    // view with only the header info.
                    if (!Str.isNullOrEmpty(myProgressBarStr) && !Str.isNullOrEmpty(myProgressBarIconRes))
                    {
                        myProgressBarText.setText(myProgressBarStr.String, string.Empty);
                        myProgressBarIcon.setMesh(myProgressBarIconRes);

                        myProgressBarBlock.setActive(true);
                        TweenManager.Add(myProgressBarIconTween);

                        // Both progress sources are fetched again on each InProgress build. The
                        // update closure reads the fields at run time, so a reused job picks up
                        // the new sources.
                        myDelayProgressbarActionJob = DelayProgressbarAction.getProgressbarJob(myTargetEntity);
                        myWorkProgressBar =
                            UnitWorkNode.GetProgressBar(myTargetEntity.GetComponent<WorkDataComponent>(WorkDataComponent.TypeId));

                        if (ReferenceEquals(myProgressbarUpdateJob, null))
                        {
                            // Each run prefers the work progress bar, then the delay job's
                            // progress at the current secondary-ticker time, and otherwise holds
                            // the bar at its minimum.
                            myProgressbarUpdateJob = GameContext.SecondaryTicker.Add(20, () =>
                            {
                                if (myWorkProgressBar != null)
                                {
                                    myProgressBar.setValue(myWorkProgressBar.getNormalizedCurrentValue(), false);
                                }
                                else if (myDelayProgressbarActionJob != null)
                                {
                                    myProgressBar.setValue(myDelayProgressbarActionJob.GetProgress(GameContext.SecondaryTicker.GetTime()), false);
                                }
                                else
                                {
                                    myProgressBar.setValue(myProgressBar.getMinValue(), false);
                                }
                            }, "ProgressbarUpdateJob", true, 0);
                        }
                        else
                        {
                            GameContext.SecondaryTicker.Resume(myProgressbarUpdateJob);
                        }
                    }

                    // Header info and click-to-close apply even when the progress block was
                    // skipped.
                    showBuildingMainInfo();
                    listenLeftMouseClick();
                    myCurrentPanelType = type;
                    break;
            }
        }

        /// <summary>
        /// Registers every entity-tracking listener on the first call and re-enables the existing
        /// holders on later calls. Most handlers act only when the event's entity is myTargetEntity
        /// by reference. The features-menu, checkmark and hover handlers act without that check.
        /// </summary>
        private void startListenEvents()
        {
            if (myFeaturesMenuEventListenerHolder == null)
            {
                // Progress text and icon are cleared before anything else, so a newly opened
                // entity never inherits the previous entity's progress info. A hide event or a
                // null entity returns the panel to the task list.
                myFeaturesMenuEventListenerHolder = GameContext.Events.registerListener<FeaturesMenuEvent>((evt) =>
                {
                    myProgressBarStr = null;
                    myProgressBarIconRes = null;

                    if (!evt.myIsShow || ReferenceEquals(evt.myEntity, null))
                    {
                        clearPanel();
                        freeTargetEntity();
                        setType(Enum.Tasks);
                    }
                    else
                    {
                        initialize(evt.myEntity);
                    }
                });
            }
            else
            {
                myFeaturesMenuEventListenerHolder.listen();
            }

            if (myEntityBindActionEventListenerHolder == null)
            {
                myEntityBindActionEventListenerHolder =
                    GameContext.Events.registerListener<EntityBindActionEvent>((evt) =>
                    {
                        // After the target is bound, it is rebuilt if still valid and selectable.
                        // Otherwise the panel drops it and returns to tasks.
                        if (ReferenceEquals(evt.myEntity, myTargetEntity) &&
                            evt.myIsBind)
                        {
                            if (EntityUtils.isEntityValid(myTargetEntity) && isSelectableEntity(myTargetEntity))
                            {
                                initialize(myTargetEntity);
                            }
                            else
                            {
                                clearPanel();
                                freeTargetEntity();
                                setType(Enum.Tasks);
                            }
                        }
                    });
            }
            else
            {
                myEntityBindActionEventListenerHolder.listen();
            }

            if (myEntityAddedEventListenerHolder == null)
            {
                // When the targeted entity creates a new one and either the creator or the new
                // entity's parent is a build place, the new entity takes over the creator's work
                // progress bar and becomes the target.
                myEntityAddedEventListenerHolder = GameContext.Events.registerListener<EntityAddedEvent>((evt) =>
                {
                    var newEntity = (Entity) evt.myNewEntity;
                    if (myTargetEntity != null && ReferenceEquals(evt.CreatorEntity, myTargetEntity))
                    {
                        if (EgyptLogicHelper.isBuildPlace(myTargetEntity) || EgyptLogicHelper.isBuildPlace((Entity) newEntity.getParent()))
                        {
                            UnitWorkNode.AssignProgressBar(newEntity,
                                UnitWorkNode.GetProgressBar(myTargetEntity.GetComponent<WorkDataComponent>(WorkDataComponent.TypeId)));

                            initialize(newEntity);

                            var creator = (Entity) evt.CreatorEntity;

                            // Declared as null first so the lambda can refer to its own holder.
                            // Each such creation adds a separate one-shot listener.
                            IListenerHolder removeProgressBarListener = null;
                            removeProgressBarListener =
                                GameContext.Events.registerListener<WorkCompletedEvent>((ev) =>
                                {
                                    // When the creator's work completes, the borrowed bar is
                                    // detached. If the new entity is still targeted, its progress
                                    // info is cleared and the panel rebuilds. The listener then
                                    // unlistens itself.
                                    if (ReferenceEquals(ev.Entity, creator))
                                    {
                                        UnitWorkNode.AssignProgressBar(newEntity, null);
                                        if (ReferenceEquals(myTargetEntity, newEntity))
                                        {
                                            myProgressBarStr = null;
                                            myProgressBarIconRes = null;

                                            initialize(newEntity);
                                        }

                                        removeProgressBarListener.unlisten();
                                    }
                                });
                        }
                    }
                });
            }
            else
            {
                myEntityAddedEventListenerHolder.listen();
            }

            if (myDelayProgressbarListenerHolder == null)
            {
                myDelayProgressbarListenerHolder =
                    GameContext.Events.registerListener<DelayProgressbarEvent>((evt) =>
                {
                    // On start, the bar is reset to its minimum and the text and icon come from
                    // the action's first and second arguments, so initialize picks InProgress. On
                    // end, the bar is set to its maximum and both are cleared, so initialize
                    // usually picks the building view.
                    if (ReferenceEquals(evt.myEntity, myTargetEntity))
                    {
                        if (evt.myIsStarted)
                        {
                            myProgressBar.setValue(myProgressBar.getMinValue(), false);
                            myProgressBarStr = evt.myAction.getArg1();
                            myProgressBarIconRes = evt.myAction.getArg2();
                        }
                        else
                        {
                            myProgressBar.setValue(myProgressBar.getMaxValue(), false);
                            myProgressBarStr = null;
                            myProgressBarIconRes = null;
                        }

                        initialize(myTargetEntity);
                    }
                });
            }
            else
            {
                myDelayProgressbarListenerHolder.listen();
            }

            if (myCheckMarkEventListenerHolder == null)
            {
                myCheckMarkEventListenerHolder =
                    GameContext.Events.registerListener<CheckMarkEvent>((evt) =>
                {
                    // This handler is not filtered by target. A cancel or removal only clears the
                    // progress info and does not rebuild the panel.
                    if (evt.isCanceled || !evt.isAdded)
                    {
                        myProgressBarStr = null;
                        myProgressBarIconRes = null;
                    }

                    if (evt.isAdded)
                    {
                        // The config key is the entity's role followed by "_CheckmarkTextKey", for
                        // example role R gives "R_CheckmarkTextKey". An empty result falls back to
                        // the default key, and the icon is looked up the same way.
                        myProgressBarStr = AppConfig.GetString(EntityUtils.getRole(evt.targetEntity) + "_CheckmarkTextKey");
                        if (Str.isNullOrEmpty(myProgressBarStr))
                        {
                            myProgressBarStr = AppConfig.DefaultCheckmarkTextKey;
                        }

                        myProgressBarIconRes = AppConfig.GetString(EntityUtils.getRole(evt.targetEntity) + "_CheckmarkIconRes");
                        if (Str.isNullOrEmpty(myProgressBarIconRes))
                        {
                            myProgressBarIconRes = AppConfig.DefaultCheckmarkIconRes;
                        }

                        // The entity that got the checkmark becomes the new target, even if
                        // another entity was shown.
                        initialize(evt.targetEntity);
                    }
                });
            }
            else
            {
                myCheckMarkEventListenerHolder.listen();
            }

            if (myChangeObjNameEventListenerHolder == null)
            {
                myChangeObjNameEventListenerHolder =
                    GameContext.Events.registerListener<ChangeObjNameEvent>((evt) =>
                    {
                        // A name change keeps the current view type but rebuilds it so the header
                        // shows the new localized name.
                        if (ReferenceEquals(evt.myEntity, myTargetEntity))
                        {
                            refreshPanel();
                        }
                    });
            }
            else
            {
                myChangeObjNameEventListenerHolder.listen();
            }

            if (myStartWorkOnItemEventListenerHolder == null)
            {
                myStartWorkOnItemEventListenerHolder =
                    GameContext.Events.registerListener<StartWorkOnItemEvent>((evt) =>
                    {
                        if (ReferenceEquals(evt.myEntity, myTargetEntity))
                        {
                            // Defaults are filled in only when both are empty, so text already set
                            // by a checkmark or a delay action is kept.
                            if (Str.isNullOrEmpty(myProgressBarStr) &&
                                Str.isNullOrEmpty(myProgressBarIconRes))
                            {
                                myProgressBarStr = AppConfig.DefaultWorkProgressTextKey;
                                myProgressBarIconRes = AppConfig.DefaultWorkProgressIconRes;
                            }

                            initialize(myTargetEntity);
                        }
                    });
            }
            else
            {
                myStartWorkOnItemEventListenerHolder.listen();
            }

            if (myFinishWorkOnItemEventListenerHolder == null)
            {
                myFinishWorkOnItemEventListenerHolder =
                    GameContext.Events.registerListener<FinishWorkOnItemEvent>((evt) =>
                    {
                        if (ReferenceEquals(evt.myEntity, myTargetEntity))
                        {
                            // Progress info is cleared before refreshPanel. refreshPanel rebuilds
                            // the same view type, so an InProgress view stays InProgress but now
                            // has no progress block.
                            myProgressBarStr = null;
                            myProgressBarIconRes = null;

                            if (EntityUtils.isEntityValid(myTargetEntity) && isSelectableEntity(myTargetEntity))
                            {
                                refreshPanel();
                            }
                            else
                            {
                                clearPanel();
                                freeTargetEntity();
                                setType(Enum.Tasks);
                            }
                        }
                    });
            }
            else
            {
                myFinishWorkOnItemEventListenerHolder.listen();
            }


            if (myChangeWorkersCountInProductionBuildingEventListenerHolder == null)
            {
                myChangeWorkersCountInProductionBuildingEventListenerHolder =
                    GameContext.Events.registerListener<ChangeWorkersCountInProductionBuildingEvent>((evt) =>
                    {
                        if (ReferenceEquals(evt.myEntity, myTargetEntity))
                        {
                            // initialize re-evaluates the view and rebuilds the profit items,
                            // which picks up the new worker count.
                            initialize(myTargetEntity);
                        }
                    });
            }
            else
            {
                myChangeWorkersCountInProductionBuildingEventListenerHolder.listen();
            }

            if (myEntityRemovedEventListenerHolder == null)
            {
                myEntityRemovedEventListenerHolder =
                    GameContext.Events.registerListener<EntityDestroyedEvent>((evt) =>
                    {
                        // A destroyed target is dropped and the panel shows tasks again.
                        if (ReferenceEquals(evt.destroyedEntity, myTargetEntity))
                        {
                            clearPanel();
                            freeTargetEntity();
                            setType(Enum.Tasks);
                        }
                    });
            }
            else
            {
                myEntityRemovedEventListenerHolder.listen();
            }


            if (myMenuButtonHoverEventListenerHolder == null)
            {
                myMenuButtonHoverEventListenerHolder =
                    GameContext.Events.registerListener<MenuButtonHoverEvent>((evt) =>
                    {
                        // A locked button produces no preview.
                        if (evt.menuButton.isLockButtonActive())
                        {
                            return;
                        }

                        string presentationName = evt.menuButton.getFeature().getPresentationName();
                        switch (presentationName)
                        {
                            // Demolish marks every shown resource item with a cross while hovered,
                            // and removes it when the hover ends.
                            case "%action_demolish%":
                                for (int i = 0; i < myUsedResourceItems.Count; i++)
                                {
                                    ResourceItem newResourceItem = myUsedResourceItems[i];
                                    newResourceItem.showCross(evt.hasHover);
                                }

                                break;
                            // An upgrade preview puts, on each item, the difference between the
                            // next descriptor's value and the current one. The next descriptor is
                            // named "<name>#<sequence>", plus "$<objName>" when one is set. For
                            // example, name "house1", sequence 2 and objName "b" give
                            // "house1#2$b".
                            case "%action_upgrade%":
                            case "%action_upgrade_fresko%":
                            case "%action_upgrade_bust%":
                                for (int i = 0; i < myUsedResourceItems.Count; i++)
                                {
                                    ResourceItem newResourceItem = myUsedResourceItems[i];

                                    // The descriptor and the next descriptor are looked up again
                                    // on each loop pass. They are the same for every item, and
                                    // only the value compared differs.
                                    var descriptor = EntityUtils.getGameObjectDescriptor(myTargetEntity);
                                    var deltaValue = 0;

                                    var actorFeature = evt.menuButton.getFeature() as ActorWorkFeature;
                                    if (actorFeature != null)
                                    {
                                        GameObjectDescriptor nextDescriptor = null;
                                        var action = actorFeature.getWorkCompletedFeature()
                                                .getActionByType(SystemStrings.str_changeMeshAnimator) as
                                            ChangeMeshAnimator;
                                        if (action != null)
                                        {
                                            var nextDescriptorName = descriptor.getName().String + "#" + action.getSequence();
                                            if (!string.IsNullOrEmpty(descriptor.getObjName()))
                                            {
                                                nextDescriptorName += "$" + descriptor.getObjName();
                                            }

                                            nextDescriptor =
                                                GameContext.ObjectDescriptors.getGameObjectDescriptor(Str.create(nextDescriptorName));
                                        }
                                        else
                                        {
                                            // Without a mesh change, a name-change action is used
                                            // instead. It keeps the current sequence and swaps
                                            // only the obj name, and it is looked up only when
                                            // that obj name is non-empty.
                                            var nameAction = actorFeature.getWorkCompletedFeature()
                                                .getActionByType(SystemStrings.str_changeObjName);
                                            if (nameAction != null)
                                            {
                                                var nextDescriptorName = descriptor.getName().String + "#" +
                                                                         descriptor.getSequence();
                                                if (!Str.isNullOrEmpty(nameAction.getObjName()))
                                                {
                                                    nextDescriptorName += "$" + nameAction.getObjName();
                                                    nextDescriptor =
                                                        GameContext.ObjectDescriptors.getGameObjectDescriptor(
                                                            Str.create(nextDescriptorName));
                                                }
                                            }
                                        }

                                        if (nextDescriptor != null)
                                        {
                                            // Items with a progress circle are production outputs,
                                            // compared through getItemProductionValue. The others
                                            // are compared as building profit under their own
                                            // variable name.
                                            if (newResourceItem.isProgressCircleActive())
                                            {
                                                deltaValue = getItemProductionValue(nextDescriptor) -
                                                             getItemProductionValue(descriptor);
                                            }
                                            else
                                            {
                                                deltaValue = getBuildingResourceProfit(
                                                                 nextDescriptor, newResourceItem.getVarName()) -
                                                             getBuildingResourceProfit(
                                                                 descriptor, newResourceItem.getVarName());
                                            }
                                        }
                                    }

                                    // A zero delta shows no balloon. A positive delta gets a
                                    // leading "+", for example 5 shows "+5", while negative values
                                    // rely on formatInt for their sign.
                                    if (deltaValue != 0)
                                    {
                                        newResourceItem.setBlueBalloonText(
                                            deltaValue > 0 ? "+" + StringUtils.formatInt(deltaValue) : StringUtils.formatInt(deltaValue));
                                        newResourceItem.showBlueBalloon(evt.hasHover);
                                    }
                                }

                                break;
                            // The worker preview is the harvest the building would yield with one
                            // base crew removed or added, minus what it produces now. Example: 4
                            // workers, a crew of 2 and "%send_to_base%" give 2 workers. Current
                            // harvest 10 and harvest 6 for 2 workers give a delta of -4.
                            case "%send_to_base%":
                            case "%send_worker%":
                                for (int i = 0; i < myUsedResourceItems.Count; i++)
                                {
                                    ResourceItem newResourceItem = myUsedResourceItems[i];

                                    var descriptor = EntityUtils.getGameObjectDescriptor(myTargetEntity);
                                    var deltaValue = 0;

                                    var stationedProductionFeature =
                                        descriptor.getFeature(EgyptStrings.str_stationedProduction) as
                                            StationedProductionFeature;
                                    // Buildings without stationed production get no worker
                                    // preview.
                                    if (stationedProductionFeature != null)
                                    {
                                        var nextDescriptor =
                                            GameContext.ObjectDescriptors.getDescriptor(stationedProductionFeature
                                                .getCurrentProducedItemRole(myTargetEntity));
                                        if (nextDescriptor != null)
                                        {
                                            var harvestVariable = EgyptLogicHelper.getFirstChangedVariable(nextDescriptor, EgyptStrings.str_harvest, null);
                                            if (harvestVariable != null)
                                            {
                                                deltaValue -= TypeConvert.asInt(harvestVariable.getValue());
                                            }
                                        }

                                        var workersCount = EgyptLogicHelper.getWorkersAmountInBuilding(myTargetEntity);
                                        var nextWorkersCount = presentationName == "%send_to_base%"
                                            ? workersCount -
                                              stationedProductionFeature.myBaseActorCostTotalCount
                                            : workersCount +
                                              stationedProductionFeature.myBaseActorCostTotalCount;
                                        nextDescriptor = GameContext.ObjectDescriptors.getDescriptor(
                                            stationedProductionFeature.getProducedItemRole(nextWorkersCount));
                                        if (nextDescriptor != null)
                                        {
                                            var harvestVariable =
                                                EgyptLogicHelper.getFirstChangedVariable(nextDescriptor, EgyptStrings.str_harvest, null);
                                            if (harvestVariable != null)
                                            {
                                                deltaValue += TypeConvert.asInt(harvestVariable.getValue());
                                            }
                                        }

                                        // Every item in the list gets the same harvest delta
                                        // balloon.
                                        if (deltaValue != 0)
                                        {
                                            newResourceItem.setBlueBalloonText(
                                                deltaValue > 0 ? "+" + StringUtils.formatInt(deltaValue) : StringUtils.formatInt(deltaValue));
                                            newResourceItem.showBlueBalloon(evt.hasHover);
                                        }
                                    }
                                }

                                break;
                        }
                    });
            }
            else
            {
                myMenuButtonHoverEventListenerHolder.listen();
            }
        }

        /// <summary>
        /// Disables every listener, including the click-to-close listener. It leaves the panel
        /// content and the target entity untouched.
        /// </summary>
        private void stopListenEvents()
        {
            if (myFeaturesMenuEventListenerHolder != null)
            {
                myFeaturesMenuEventListenerHolder.unlisten();
            }

            stopListenLeftMouseClick();

            if (myEntityBindActionEventListenerHolder != null)
            {
                myEntityBindActionEventListenerHolder.unlisten();
            }

            if (myEntityAddedEventListenerHolder != null)
            {
                myEntityAddedEventListenerHolder.unlisten();
            }

            if (myDelayProgressbarListenerHolder != null)
            {
                myDelayProgressbarListenerHolder.unlisten();
            }

            if (myCheckMarkEventListenerHolder != null)
            {
                myCheckMarkEventListenerHolder.unlisten();
            }

            if (myChangeObjNameEventListenerHolder != null)
            {
                myChangeObjNameEventListenerHolder.unlisten();
            }

            if (myStartWorkOnItemEventListenerHolder != null)
            {
                myStartWorkOnItemEventListenerHolder.unlisten();
            }

            if (myFinishWorkOnItemEventListenerHolder != null)
            {
                myFinishWorkOnItemEventListenerHolder.unlisten();
            }

            if (myChangeWorkersCountInProductionBuildingEventListenerHolder != null)
            {
                myChangeWorkersCountInProductionBuildingEventListenerHolder.unlisten();
            }

            if (myEntityRemovedEventListenerHolder != null)
            {
                myEntityRemovedEventListenerHolder.unlisten();
            }

            if (myMenuButtonHoverEventListenerHolder != null)
            {
                myMenuButtonHoverEventListenerHolder.unlisten();
            }
        }

        /// <summary>
        /// Rebuilds the current view type for the same target, because freeTargetEntity is not
        /// called. A None type becomes Tasks.
        /// </summary>
        private void refreshPanel()
        {
            Enum panelType = myCurrentPanelType;
            clearPanel();
            switch (panelType)
            {
                case Enum.None:
                    setType(Enum.Tasks);
                    break;
                default:
                    setType(panelType);
                    break;
            }
        }

        /// <summary>
        /// Switches the panel to another entity. It clears the panel, releases the old target
        /// (restoring its collider and removing the selector), claims the new one, and then picks
        /// InProgress or FeaturesMenu. An invalid entity leaves the target null.
        /// </summary>
        private void initialize(Entity entity)
        {
            clearPanel();
            freeTargetEntity();
            setTargetEntity(entity);
            // The view is InProgress when progress text and icon are set, when the entity is
            // marked in the work queue, or when it is under construction.
            if (isEntityHasProgressBarInfo(entity) || UnitWorkQueue.isEntityMarked(myTargetEntity) ||
                EntityUtils.isUnderConstruction(myTargetEntity))
            {
                setType(Enum.InProgress);
            }
            else
            {
                setType(Enum.FeaturesMenu);
            }
        }

        /// <summary>
        /// The result comes only from the panel's progress text and icon fields; both must be
        /// non-empty.
        /// </summary>
        private bool isEntityHasProgressBarInfo(Entity entity)
        {
            return !Str.isNullOrEmpty(myProgressBarStr) && !Str.isNullOrEmpty(myProgressBarIconRes);
        }

        /// <summary>
        /// Builds the row of resource items under the header and centers it on the header text.
        /// Houses get favor, people and produced harvest. Production buildings get harvest plus a
        /// separate worker count. Other entities, or entities without FeatureCallbacks, get none.
        /// </summary>
        private void showCurrentProfit()
        {
            var gameObjectComponent = myTargetEntity.GetComponent<FeatureCallbacks>(FeatureCallbacks.TypeIndex);
            if (gameObjectComponent != null)
            {
                var gameObjectDescriptor = gameObjectComponent.descriptor;

                ResourceItem newResourceItem;

                // Favor and people come from getBuildingResourceProfit for the current descriptor.
                // Harvest comes from the first changed harvest variable of the object that item
                // production creates.
                if (EgyptLogicHelper.isHouse(myTargetEntity))
                {
                    newResourceItem = ResourceItem.getOrCreate(LogicHelper.getIconName(EgyptStrings.str_favor),
                        EgyptStrings.str_favor);
                    addChild(newResourceItem, Vector3.zero, false);
                    myUsedResourceItems.Add(newResourceItem);
                    newResourceItem.setValue(StringUtils.formatInt(getBuildingResourceProfit(
                        gameObjectDescriptor, EgyptStrings.str_favor)));

                    newResourceItem = ResourceItem.getOrCreate(LogicHelper.getIconName(EgyptStrings.str_people),
                        EgyptStrings.str_people);
                    addChild(newResourceItem, Vector3.zero, false);
                    myUsedResourceItems.Add(newResourceItem);
                    newResourceItem.setValue(StringUtils.formatInt(getBuildingResourceProfit(
                        gameObjectDescriptor, EgyptStrings.str_people)));

                    FeatureBase itemProductionFeature =
                        gameObjectDescriptor.getFeature(SystemStrings.str_itemProduction);
                    if (itemProductionFeature != null)
                    {
                        var action = itemProductionFeature.getActionByType(SystemStrings.str_createObject) as
                            CreateObjectAction;
                        if (action != null)
                        {
                            GameObjectDescriptor descriptor =
                                GameContext.ObjectDescriptors.getDescriptor(action.getRole());
                            if (descriptor != null)
                            {
                                CalcVarBase harvestChangedVariable =
                                    EgyptLogicHelper.getFirstChangedVariable(descriptor, EgyptStrings.str_harvest, null);
                                if (harvestChangedVariable != null)
                                {
                                    newResourceItem = ResourceItem.getOrCreate(
                                        LogicHelper.getIconName(harvestChangedVariable.getName()),
                                        harvestChangedVariable.getName());
                                    addChild(newResourceItem, Vector3.zero, false);
                                    newResourceItem.setValue(StringUtils.formatInt(TypeConvert.asInt(harvestChangedVariable.getValue())));
                                    myUsedResourceItems.Add(newResourceItem);

                                    TimerTween tween =
                                        EntityUtils.getTimerTween(myTargetEntity, SystemStrings.str_itemProduction);
                                    if (tween != null)
                                    {
                                        // The circle polls the production timer's current value
                                        // through this closure and gets 0 when no tween is held.
                                        newResourceItem.initializeProgressCircle(()=>
                                        {
                                            if (tween != null)
                                            {
                                                return tween.getCurrentValue();
                                            }

                                            return 0;
                                        });
                                    }
                                }
                            }
                        }
                    }
                }
                else if (EgyptLogicHelper.isProductionBuilding(myTargetEntity))
                {
                    var workersCountCost = 0;
                    var stationedProductionFeature =
                        gameObjectDescriptor.getFeature(EgyptStrings.str_stationedProduction) as
                            StationedProductionFeature;
                    if (stationedProductionFeature != null)
                    {
                        var isProduced = true;
                        GameObjectDescriptor descriptor =
                            GameContext.ObjectDescriptors.getDescriptor(stationedProductionFeature
                                .getCurrentProducedItemRole(myTargetEntity));
                        // When nothing is produced yet, the item that one more base crew would
                        // produce is used for the icon, and its value is shown as "0".
                        if (descriptor == null)
                        {
                            var currentWorkersCount = EgyptLogicHelper.getWorkersAmountInBuilding(myTargetEntity);
                            descriptor =
                                GameContext.ObjectDescriptors.getDescriptor(
                                    stationedProductionFeature.getProducedItemRole(currentWorkersCount +
                                                                                   stationedProductionFeature
                                                                                       .myBaseActorCostTotalCount));
                            isProduced = false;
                        }

                        if (descriptor != null)
                        {
                            CalcVarBase harvestVariable = EgyptLogicHelper.getFirstChangedVariable(descriptor, EgyptStrings.str_harvest, null);
                            if (harvestVariable != null)
                            {
                                newResourceItem = ResourceItem.getOrCreate(
                                    LogicHelper.getIconName(harvestVariable.getName()),
                                    harvestVariable.getName());
                                addChild(newResourceItem, Vector3.zero, false);
                                newResourceItem.setValue(isProduced
                                    ? StringUtils.formatInt(TypeConvert.asInt(harvestVariable.getValue()))
                                    : "0");
                                myUsedResourceItems.Add(newResourceItem);

                                TimerTween tween =
                                    EntityUtils.getTimerTween(myTargetEntity, EgyptStrings.str_stationedProduction);
                                if (tween != null)
                                {
                                    newResourceItem.initializeProgressCircle(()=>
                                    {
                                        if (tween != null)
                                        {
                                            return tween.getCurrentValue();
                                        }

                                        return 0;
                                    });
                                }
                            }
                        }

                        // Worker cost is the base plus the upgrade actor cost, and 0 without
                        // stationed production. Example: 3 workers, base 2 and upgrade 1 show
                        // "3|3".
                        workersCountCost = (stationedProductionFeature.baseActorCost +
                                            stationedProductionFeature.upgradeActorCost);
                    }

                    var workersCount = EgyptLogicHelper.getWorkersAmountInBuilding(myTargetEntity);
                    myWorkersInBuildingResourceItem =
                        ResourceItem.getOrCreate(EgyptStrings.str_zombiinbase, null);
                    addChild(myWorkersInBuildingResourceItem, myWorkersInBuildingResourceItemPosition, false);
                    myWorkersInBuildingResourceItem.setValue(
                        StringUtils.formatInt(workersCount) + '|' +
                        StringUtils.formatInt(workersCountCost));
                    myWorkersInBuildingResourceItem.setActive(true);
                }

                // Total width is the sum of the item widths plus 0.02 between neighbours, and the
                // row is centered on the header text's x. Example: widths 0.3 and 0.4 around x 0
                // give a total of 0.72 and a start of -0.36. The centers land at -0.21 and 0.16,
                // rounded to two digits.
                if (myUsedResourceItems.Count > 0)
                {
                    float allSpritesWidth = 0;
                    float deltaX = 0.02f;
                    for (int i = 0; i < myUsedResourceItems.Count; i++)
                    {
                        allSpritesWidth += myUsedResourceItems[i].getWidth();
                        if (i < myUsedResourceItems.Count - 1)
                        {
                            allSpritesWidth += deltaX;
                        }
                    }

                    var startX = myInfoHeaderText.transform.localPosition.x;
                    float headerStartX = startX - allSpritesWidth / 2f;
                    float localStartX = headerStartX;

                    for (int i = 0; i < myUsedResourceItems.Count; i++)
                    {
                        var width = myUsedResourceItems[i].getWidth();
                        myUsedResourceItems[i].transform.localPosition =
                            new Vector3(NIMathUtils.roundXdigits(localStartX + width / 2f, 2), -0.23f, -0.2f);
                        localStartX += width + deltaX;
                        myUsedResourceItems[i].setActive(true);
                    }
                }
            }
        }

        /// <summary>
        /// Only descriptors whose role type is the building string (compared by reference) give a
        /// profit; anything else gives 0. The upgrade level is read from the role, and the fresco
        /// and bust flags come from whether the role text contains "_fresko" or "_bust".
        /// </summary>
        private int getBuildingResourceProfit(GameObjectDescriptor gameObjectDescriptor,
            Str resName)
        {
            var result = 0;

            if (gameObjectDescriptor != null)
            {
                if (ReferenceEquals(gameObjectDescriptor.getRoleType(), EgyptStrings.str_building))
                {
                    Str role = gameObjectDescriptor.getRole();
                    string name = gameObjectDescriptor.getName().String;
                    int level = EgyptLogicHelper.getUpgradeLevel(role);
                    result = getBuildingResourceProfit(resName, name, level,
                        role.String.Contains("_fresko"), role.String.Contains("_bust"));
                }
            }

            return result;
        }

        /// <summary>
        /// Favor is the fresco bonus plus the bust bonus, using the palace variables when the name
        /// is "palace1". People is the sum of "people_&lt;name&gt;_&lt;i&gt;_delta" for i from 1 to
        /// the level, plus the bust bonus. Example: "house2" at level 3 with a bust sums the _1_,
        /// _2_ and _3_ variables plus people_bust_delta. Level 0 adds no level terms, and other
        /// resources give 0.
        /// </summary>
        private int getBuildingResourceProfit(Str resName, string objName, int upgradeLevel,
            bool hasFresco, bool hasBust)
        {
            var result = 0;

            if (ReferenceEquals(resName, EgyptStrings.str_favor))
            {
                if (hasFresco)
                {
                    if (objName == "palace1")
                    {
                        result += GameContext.GameLogic
                            .getVariableValueAsInt(str_favor_palace_fresko_delta);
                    }
                    else
                    {
                        result += GameContext.GameLogic
                            .getVariableValueAsInt(str_favor_fresko_delta);
                    }
                }

                if (hasBust)
                {
                    if (objName == "palace1")
                    {
                        result += GameContext.GameLogic
                            .getVariableValueAsInt(str_favor_palace_bust_delta);
                    }
                    else
                    {
                        result += GameContext.GameLogic
                            .getVariableValueAsInt(str_favor_bust_delta);
                    }
                }
            }
            else if (ReferenceEquals(resName, EgyptStrings.str_people))
            {
                for (int i = 1; i <= upgradeLevel; i++)
                {
                    result += GameContext.GameLogic
                        .getVariableValueAsInt(Str.create("people_" + objName + "_" + i + "_delta"));
                }

                if (hasBust)
                {
                    if (objName == "palace1")
                    {
                        result += GameContext.GameLogic
                            .getVariableValueAsInt(str_people_palace_bust_delta);
                    }
                    else
                    {
                        result += GameContext.GameLogic
                            .getVariableValueAsInt(str_people_bust_delta);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the harvest value of the object that the descriptor's item production creates.
        /// Returns 0 if the descriptor, the feature, the create action, the created descriptor or
        /// the harvest variable is missing.
        /// </summary>
        private int getItemProductionValue(GameObjectDescriptor gameObjectDescriptor)
        {
            if (gameObjectDescriptor != null)
            {
                FeatureBase itemProductionFeature =
                    gameObjectDescriptor.getFeature(SystemStrings.str_itemProduction);
                if (itemProductionFeature != null)
                {
                    var action =
                        itemProductionFeature.getActionByType(SystemStrings.str_createObject) as
                            CreateObjectAction;
                    if (action != null)
                    {
                        GameObjectDescriptor descriptor =
                            GameContext.ObjectDescriptors.getDescriptor(action.getRole());
                        if (descriptor != null)
                        {
                            CalcVarBase harvestChangedVariable =
                                EgyptLogicHelper.getFirstChangedVariable(descriptor, EgyptStrings.str_harvest, null);
                            if (harvestChangedVariable != null)
                            {
                                return TypeConvert.asInt(harvestChangedVariable.getValue());
                            }
                        }
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Registered once and re-enabled afterwards. A left click that is not blocked and misses
        /// the panel's collider schedules a close 400 ticks later on the primary ticker. The close
        /// drops the target and shows tasks, unless setType cancels it first.
        /// </summary>
        private void listenLeftMouseClick()
        {
            if (myMouseClickEventListenerHolder == null)
            {
                myMouseClickEventListenerHolder = GameContext.Events.registerListener<MouseClickEvent>((ev) =>
                {
                    if (ev.isLeftButtonClick && ReferenceEquals(myCloseJob, null))
                    {
                        if (ClickBlocker.isActive() ||
                            GameContext.Windows.hasCollision(getCollider(),
                                out RaycastHit hit))
                        {
                            return;
                        }

                        myCloseJob = GameContext.PrimaryTicker.Add(400, () =>
                        {
                            freeTargetEntity();
                            // The job field is cleared before clearPanel and setType, so setType
                            // does not try to cancel the job that is already running.
                            myCloseJob = null;
                            clearPanel();
                            setType(Enum.Tasks);
                        }, "HideMenuPopupJob", false, 0);
                    }
                });
            }
            else
            {
                myMouseClickEventListenerHolder.listen();
            }
        }

        private void stopListenLeftMouseClick()
        {
            if (myMouseClickEventListenerHolder != null)
            {
                myMouseClickEventListenerHolder.unlisten();
            }
        }

        /// <summary>
        /// Only a valid entity becomes the target. If it has a features menu, its collider is
        /// removed so clicks go past it, it is registered for updates, and its hover selector is
        /// replaced by the level's special selector. This relies on the static level UI window set
        /// by EgyptBootManager.
        /// </summary>
        private void setTargetEntity(Entity entity)
        {
            if (EntityUtils.isEntityValid(entity))
            {
                myTargetEntity = entity;
                if (EntityUtils.getFeaturesMenuFeature(entity) != null)
                {
                    TransformComponent transformComponent =
                        myTargetEntity.GetComponent<TransformComponent>(TransformComponent.TypeIndex);
                    if (transformComponent != null &&
                        transformComponent.getBaseObject() != null)
                    {
                        transformComponent.getBaseObject().removeCollider();
                        transformComponent.getBaseObject().registerForUpdates();
                    }

                    var levelObject = LevelObject.getLevelObject() as EgyptLevel;
                    if (levelObject != null)
                    {
                        EgyptBootManager.myLevelMainUIWindow.removeHoverSelector(myTargetEntity);
                        levelObject.addSpecialSelector(myTargetEntity);
                    }
                }
            }
        }

        /// <summary>
        /// The collider is given back only if the target is still valid and selectable. The target
        /// is always set to null and the special selector removed, even when no target was held.
        /// </summary>
        public void freeTargetEntity()
        {
            if (EntityUtils.isEntityValid(myTargetEntity) && isSelectableEntity(myTargetEntity))
            {
                TransformComponent transformComponent =
                    myTargetEntity.GetComponent<TransformComponent>(TransformComponent.TypeIndex);
                if (transformComponent != null && transformComponent.getBaseObject() != null)
                {
                    transformComponent.getBaseObject().addCollider(null);
                }
            }

            myTargetEntity = null;

            var levelObject = LevelObject.getLevelObject() as EgyptLevel;
            if (levelObject != null)
            {
                levelObject.removeSpecialSelector();
            }
        }

        /// <summary>
        /// An entity is selectable when it has FeatureCallbacks, has either an actor work feature
        /// or a features menu feature, and its selector color is neither red nor yellow. Colors are
        /// compared by reference to the shared strings.
        /// </summary>
        private bool isSelectableEntity(Entity entity)
        {
            ActorWorkFeature actorWorkFeature = EntityUtils.getActorWorkFeature(entity);
            FeatureCallbacks gameObject = entity.GetComponent<FeatureCallbacks>(FeatureCallbacks.TypeIndex);
            if (gameObject == null)
            {
                return false;
            }

            if (actorWorkFeature == null)
            {
                if (gameObject.descriptor.getFeature(SystemStrings.str_featuresMenu) as FeaturesMenuFeature == null)
                {
                    return false;
                }
            }

            var selectorColor = gameObject.descriptor.getSelectorColor();
            if (ReferenceEquals(selectorColor, SystemStrings.str_red) ||
                ReferenceEquals(selectorColor, SystemStrings.str_yellow))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns every pooled button and empties the list.
        /// </summary>
        private void freeMenuButtons()
        {
            for (int i = 0; i < myMenuButtons.Count; i++)
            {
                myMenuButtons[i].free();
            }

            myMenuButtons.Clear();
        }

        /// <summary>
        /// Creates one pooled button per menu feature. The loop runs in reverse, so list entry 0
        /// holds the last feature, and each button keeps its original feature index in its child
        /// names. Returns early when the target is invalid or has no features menu.
        /// </summary>
        private void loadButtons()
        {
            if (!EntityUtils.isEntityValid(myTargetEntity))
            {
                return;
            }

            FeaturesMenuFeature featuresMenuFeature = EntityUtils.getFeaturesMenuFeature(myTargetEntity);
            if (featuresMenuFeature == null)
            {
                return;
            }

            ActionList<FeatureBase> features = featuresMenuFeature.getFeaturesInMenu();

            bool isInProgress = UnitWorkQueue.isEntityMarked(myTargetEntity) ||
                                EntityUtils.isUnderConstruction(myTargetEntity);

            for (int i = features.GetCount() - 1; i >= 0; i--)
            {
                FeatureBase feature = features.GetAt(i);
                MenuButtonComponent menuButton = MenuButtonComponent.getOrCreate(feature);
                menuButton.initialize(feature, myTargetEntity, isInProgress);
                myMenuButtons.Add(menuButton);
                menuButton.setIndexToChildNames(i);
            }

            var isTutorialActive = TutorialManager.isTutorialActive();
            float buttonWidth = 1.62f;
            // The button x is 5 + (i - count + 1) * 1.62, so the last list entry sits at 5 and
            // earlier entries step left. With three buttons, list entries 2, 1 and 0 land at 5,
            // 3.38 and 1.76, which puts feature 0 on the right.
            for (int i = myMenuButtons.Count - 1; i >= 0; i--)
            {
                MenuButtonComponent menuButton = myMenuButtons[i];
                addChild(menuButton,
                    new Vector3(
                        NIMathUtils.roundXdigits(5 + (i - myMenuButtons.Count + 1) * buttonWidth,
                            2), 0.23f, -0.01f),
                    false);

                if (isTutorialActive)
                {
                    menuButton.setActive(false);
                }

                menuButton.setActive(true);
            }
        }

        /// <summary>
        /// Sets the header text and fits its background. The text width plus 0.36 padding, minus
        /// the original background width, is clamped to 0 to 2.18 and becomes the width of part 2.
        /// Example: original 1.0 and text 1.5 give 0.86. The background is then placed at the
        /// text's x minus half its new width, in both the transform and TransformDataComponent so
        /// they agree.
        /// </summary>
        public void setInfoHeaderText(string text)
        {
            myInfoHeaderText.setText(text, string.Empty);
            float textWidth = myInfoHeaderText.getTextWidth() + 0.36f;
            myInfoHeaderBackground.setPartWidth(2,
                Mathf.Clamp(textWidth - myInfoHeaderBackgroundOriginalWidth, 0,
                    2.18f));
            myInfoHeaderBackground.applyModifications();

            Vector3 localPosition = myInfoHeaderBackground.transform.localPosition;
            myInfoHeaderBackground.transform.localPosition = new Vector3(
                myInfoHeaderText.transform.localPosition.x -
                myInfoHeaderBackground.getWindowWidth() / 2f, localPosition.y,
                localPosition.z);
            myInfoHeaderBackground.TransformDataComponent.x = myInfoHeaderText.TransformDataComponent.x -
                                                              myInfoHeaderBackground.getWindowWidth() / 2f;
        }

        /// <summary>
        /// Anchors the panel at x 0 and at 0.9 above the camera's minimum y, truncated to two
        /// digits, keeping z. It writes both the transform and TransformDataComponent.
        /// </summary>
        public void setPosition()
        {
            Vector3 localPosition = transform.localPosition;
            Vector3 newPosition = new Vector3(0.0f,
                NIMathUtils.truncate2digits(CameraUtils.getMinY() + 0.9f), localPosition.z);
            transform.localPosition = newPosition;
            TransformDataComponent.setPosition(newPosition);
        }

        /// <summary>
        /// Resets the panel to an empty state. It hides every control and task row, returns pooled
        /// buttons and resource items, stops the click listener, cancels the progress update job,
        /// stops the icon tween and sets the type to None. The target entity and the progress text
        /// and icon are left for callers to handle.
        /// </summary>
        private void clearPanel()
        {
            freeMenuButtons();

            myInfoHeaderText.setActive(false);
            myInfoHeaderBackground.setActive(false);
            myInfoText.setActive(false);
            myInfoTextBig.setActive(false);
            // Undoes the scale and offset that the Tasks view applies to the level icon.
            myIcon.transform.localScale = new Vector3(1, 1, 1);
            var localPositionZ = myIcon.transform.localPosition.z;
            myIcon.transform.localPosition = new Vector3(0, 0, localPositionZ);
            myIcon.setActive(false);

            myFrescoIcon.setActive(false);
            myBustIcon.setActive(false);
            myIconStars.setActive(false);

            stopListenLeftMouseClick();

            for (int i = 0; i < myTaskUIContainers.Count; i++)
            {
                myTaskUIContainers[i].setActive(false);
            }

            GameContext.SecondaryTicker.Cancel(myProgressbarUpdateJob);
            myDelayProgressbarActionJob = null;
            myCurrentPanelType = Enum.None;

            myProgressBarBlock.setActive(false);
            TweenManager.Remove(myProgressBarIconTween);

            for (int i = 0; i < myUsedResourceItems.Count; i++)
            {
                myUsedResourceItems[i].free();
            }

            myUsedResourceItems.Clear();
            if (myWorkersInBuildingResourceItem != null)
            {
                myWorkersInBuildingResourceItem.free();
                myWorkersInBuildingResourceItem = null;
            }
        }
    }
}
