/*
 * Collects debug and cheat actions into one static class that keeps the current level-editor
 * session, animation-debug session, settings window and resource-balance panel in static fields.
 * RegisterShortcuts pairs each action name with a callback and a Can… condition that checks
 * whether an editor is running. Only the build-version toggle is registered in every build. The
 * other cheat actions, the scene-view window fabric and the key listener are registered only when
 * debug and cheat mode are both on. LoadTempLevel rebuilds the editor session and starts an async
 * load. A LevelLoadHandler then finishes the editor setup once the level-loaded event fires.
 */
using UnityEngine;

using System;
using System.IO;

using ni.animation;
using ni.animation.mesh;
using ni.camera;
using ni.events;
using ni.game.based;
using ni.game.gameresources.events;
using ni.game.logic;
using ni.game.logic.workqueue;
using ni.ui;
using ni.ui.shortcuts;
using ni.ui.std;
using ni.utils;
using ni.utils.calc;
using ni.utils.str;

using Alignments;
using Effects;
using App.Editor.Events;
using App.LevelEditor;
using App.Jobs;
using App.DebugTools;
using ScreenEvents;

namespace App.Cheats
{
  public static class CheatCommands
  {
    /// <summary>
    /// Shared by LoadTempLevel, UpgradeBuildings, OnKeyDown and LevelLoadHandler, and null when no
    /// session exists. The load handler uses it without a null check, so it must still be set when
    /// a LevelLoadedEvent arrives after LoadTempLevel.
    /// </summary>
    private static LevelEditor2               editorSession;
    /// <summary>
    /// Created with a null argument by CreateDebugSession; it receives key presses only while it is
    /// non-null.
    /// </summary>
    private static CompositeAnimationEditor   debugSession;
    /// <summary>
    /// Set on the first OpenCheatWindow call and never reset in this class, so later calls open no
    /// further window.
    /// </summary>
    private static DebugSettingsWindow        settingsWindow;
    /// <summary>
    /// Resource path of the window opened by OpenCheatWindow. The strings after it are the action
    /// names passed to registerShortcutAction, each tying a shortcut binding to one callback below.
    /// </summary>
    private static readonly Str cheatWindowPath = Str.create("Data/Windows/CheatPropertiesWindow");
    private static readonly Str upgradeBuildingsAction = Str.create("editor.upgradeBuildings");
    private static readonly Str pauseAction = Str.create("gameplay.pause");
    private static readonly Str timeSlowAction = Str.create("gameplay.time.slow");
    private static readonly Str timeFastAction = Str.create("gameplay.time.fast");
    private static readonly Str addResourcesAction = Str.create("cheat.addResources");
    private static readonly Str addGlobalFaithAction = Str.create("cheat.addGlobalFaithInGods");
    private static readonly Str toggleUIAction = Str.create("cheat.toggleUI");
    private static readonly Str toggleBorderAction = Str.create("cheat.toggleBorder");
    private static readonly Str toggleBuildVersionAction = Str.create("application.toggleShowBuildVersion");
    private static readonly Str unlockAllSpotsAction = Str.create("cheat.unlockAllSpots");
    private static readonly Str levelCompletedAction = Str.create("cheat.levelCompleted");
    private static readonly Str openCheatWindowAction = Str.create("cheat.openCheatWindow");
    private static readonly Str openResourcesBalanceAction = Str.create("cheat.openResourcesBalanceWindow");
    private static readonly Str changeCameraSaturationAction = Str.create("cheat.changeCameraSaturation");
    private static readonly Str returnZoomAction = Str.create("cheat.returnZoom");
    private static readonly Str timeFasterAction = Str.create("gameplay.time.faster");
    private static readonly Str timeSlowerAction = Str.create("gameplay.time.slower");

    /// <summary>
    /// Camera size that ReturnZoom passes to adjustBetween_21x9_And_4x3.
    /// </summary>
    private const  float                      DefaultCameraSize = 5.4f;
    /// <summary>
    /// Keeps the panel made by ShowResourcesBalance, so the next call can destroy it before
    /// creating another.
    /// </summary>
    private static ResourcesBalancePanel      resourcesBalancePanel;

    /// <summary>
    /// Replaces any existing reference without calling RestartEditor; LoadTempLevel does that
    /// restart itself before calling this.
    /// </summary>
    public static void CreateEditorSession()
    {
      editorSession = new LevelEditor2();
    }
    public static void ClearEditorSession()
    {
      editorSession = null;
    }
    public static void CreateDebugSession()
    {
      debugSession = new CompositeAnimationEditor(null);
    }
    public static void ClearDebugSession()
    {
      debugSession = null;
    }
    /// <summary>
    /// Takes a 1-based number covering regular plus test levels; with 40 regular and 5 test levels,
    /// 1 to 45 pass while 0 or 46 throw. Returns silently when no level object exists yet.
    /// </summary>
    public static void LoadTempLevel
      (int levelNumber)
    {
      LevelLoadHandler handler = new LevelLoadHandler();
      LevelObject level = LevelObject.getLevelObject();
      if (level == null)
      {
        return;
      }
      if (levelNumber > AppConfig2.GetLevelsNumber() + AppConfig2.GetTestLevelsNumber() || levelNumber < 1)
      {
        throw new NullArgumentException(string.Concat(new object[]
        {
          "Level num must be between 1 and ",
          AppConfig2.GetLevelsNumber() + AppConfig2.GetTestLevelsNumber(),
          " but was ",
          levelNumber
        }));
      }
      // Deletes the previous temp editor folder recursively, so the new session starts without
      // files left by an earlier one.
      string tempLevelPath = GameContext.DataPath() + "/editor/tempLevel";
      if (Directory.Exists(tempLevelPath))
      {
        Directory.Delete(tempLevelPath, true);
      }
      // The old session is restarted and dropped before the new one is made, so only one editor
      // session is referenced at a time.
      if (editorSession != null)
      {
        editorSession.RestartEditor();
        ClearEditorSession();
      }
      CreateEditorSession();
      // Systems are reinitialised and the editor flag is set before the load begins, so the Can…
      // conditions already treat the editor as running.
      GameContext.InitializeSystems(false);
      GameContext.IsEditorRunning(true);
      // The number is zero-padded to three digits: level 7 loads Data/Levels/level007.
      GameContext.Levels.loadLevelAsync(Str.create("Data/Levels/level" + levelNumber.ToString("D3")), 0, false, false);
      // The listener handle is stored on the handler so OnLevelLoaded can unregister itself after
      // the first LevelLoadedEvent it receives.
      handler.loadListener = null;
      handler.loadListener = GameContext.Events.registerListener<LevelLoadedEvent>(new EventCallback<LevelLoadedEvent>(handler.OnLevelLoaded));
    }
    public static void RegisterShortcuts()
    {
      GameContext.Shortcuts.registerShortcutAction(toggleBuildVersionAction, new Callback(ToggleShowBuildVersion), new ConditionDelegate(CanToggleBuildVersion), false);
      if (AppConfig2.IsDebugMode() && AppConfig2.IsCheatMode())
      {
        // T is added directly as a Shortcut bound to CreateTestWindow instead of going through a
        // named action.
        GameContext.Shortcuts.addShortcut(new Shortcut(KeyCode.T, Str.create("editor.clone.left"), true, false, false, new Callback(CreateTestWindow), null, false, null));
        GameContext.Shortcuts.registerShortcutAction(upgradeBuildingsAction, new Callback(UpgradeBuildings), new ConditionDelegate(CanUpgradeBuildings), false);
        GameContext.Shortcuts.registerShortcutAction(pauseAction, new Callback(TogglePause), new ConditionDelegate(CanPause), false);
        GameContext.Shortcuts.registerShortcutAction(timeSlowAction, new Callback(SlowDownTime), new ConditionDelegate(CanSlowTime), false);
        GameContext.Shortcuts.registerShortcutAction(timeFastAction, new Callback(SpeedUpTime), new ConditionDelegate(CanSpeedUpTime), false);
        GameContext.Shortcuts.registerShortcutAction(addResourcesAction, new Callback(OnAddResources), new ConditionDelegate(CanAddResources), false);
        GameContext.Shortcuts.registerShortcutAction(addGlobalFaithAction, new Callback(OnAddGlobalFaith), new ConditionDelegate(CanAddGlobalFaith), false);
        GameContext.Shortcuts.registerShortcutAction(toggleUIAction, new Callback(OnToggleUI), new ConditionDelegate(CanToggleUI), false);
        GameContext.Shortcuts.registerShortcutAction(toggleBorderAction, new Callback(ToggleBorder), new ConditionDelegate(CanToggleBorder), false);
        GameContext.Shortcuts.registerShortcutAction(unlockAllSpotsAction, new Callback(OnUnlockAllSpots), new ConditionDelegate(CanUnlockAllSpots), false);
        GameContext.Shortcuts.registerShortcutAction(levelCompletedAction, new Callback(OnLevelCompleted), new ConditionDelegate(CanCompleteLevel), false);
        GameContext.Shortcuts.registerShortcutAction(openCheatWindowAction, new Callback(OpenCheatWindow), new ConditionDelegate(CanOpenCheatWindow), false);
        GameContext.Shortcuts.registerShortcutAction(openResourcesBalanceAction, new Callback(OnOpenResourcesBalance), new ConditionDelegate(CanOpenResourcesBalance), false);
        GameContext.Shortcuts.registerShortcutAction(changeCameraSaturationAction, new Callback(ChangeCameraSaturation), new ConditionDelegate(CanChangeCameraSaturation), false);
        GameContext.Shortcuts.registerShortcutAction(returnZoomAction, new Callback(ReturnZoom), new ConditionDelegate(CanReturnZoom), false);
        GameContext.Shortcuts.registerShortcutAction(timeFasterAction, new Callback(TimeFaster), new ConditionDelegate(CanTimeFaster), false);
        GameContext.Shortcuts.registerShortcutAction(timeSlowerAction, new Callback(TimeSlower), new ConditionDelegate(CanTimeSlower), false);
        GameContext.Windows.registerWindowFabric(SceneView.WindowPath, new SceneViewFabric());
        // Key presses from here on are routed through OnKeyDown to whichever sessions exist.
        GameContext.Events.registerListener<KeyDownEvent>(new EventCallback<KeyDownEvent>(OnKeyDown));
      }
    }
    public static LevelEditor2 GetEditorSession()
    {
      return editorSession;
    }
    public static CompositeAnimationEditor GetDebugSession()
    {
      return debugSession;
    }
    /// <summary>
    /// Replaces any existing panel. The old panel object is destroyed with zero delay, and any
    /// exception from that is ignored, so the new panel is still created, aligned top-left and
    /// parented to the UI canvas.
    /// </summary>
    public static void ShowResourcesBalance()
    {
      GameObject canvas = UIHelper.getOrCreateCanvas();
      if (resourcesBalancePanel != null)
      {
        try
        {
          BaseObject.destroy(resourcesBalancePanel.gameObject, 0f);
        }
        catch (Exception)
        {
        }
      }
      resourcesBalancePanel = ResourcesBalancePanel.create();
      resourcesBalancePanel.setAlignment(AlignmentStd.TopLeft);
      PositionUtils.SetParent(canvas, resourcesBalancePanel.gameObject, false);
    }
    /// <summary>
    /// Inside a level, every variable of the resource group rises by 1000 and 20 is passed to
    /// registerWorkersAmount. The event then carries the worker count read back from the queue, so
    /// listeners get the queue's value rather than the 20. Outside a level, the request goes out as
    /// an ADD_GLOBAL_RESOURCE action event instead.
    /// </summary>
    private static void AddResources()
    {
      if (LevelManager.InLevel)
      {
        foreach (CalcVarBase resource in GameContext.GameLogic.getVariables(SystemStrings.str_resource))
        {
          resource.inc(1000);
        }
        UnitWorkQueue.registerWorkersAmount(SystemStrings.str_worker, 20);
        GameContext.Events.fireEvent<WorkersAmountAtBaseChangedEvent>(new WorkersAmountAtBaseChangedEvent(SystemStrings.str_worker, UnitWorkQueue.getWorkersAtBaseCount(SystemStrings.str_worker)));
      }
      else
      {
        GameContext.Events.fireEvent<ActionEvent>(new ActionEvent("ADD_GLOBAL_RESOURCE"));
      }
    }
    /// <summary>
    /// Reads the stat keyed by the current gameplay mode plus _GLOBAL_FAITH_IN_GODS, adds 50 and
    /// saves, so each mode keeps its own value. For example, a mode X at 120 ends at 170 under
    /// X_GLOBAL_FAITH_IN_GODS.
    /// </summary>
    private static void AddGlobalFaithInGods()
    {
      int faith = GameContext.Stats.getInt(GameContext.GetCurrentGameplayMode() + "_GLOBAL_FAITH_IN_GODS");
      GameContext.Stats.setInt(GameContext.GetCurrentGameplayMode() + "_GLOBAL_FAITH_IN_GODS", faith + 50);
      GameContext.Stats.Save(false);
    }
    private static void ToggleUI()
    {
      GameContext.BootManager().toggleShowUI();
    }
    /// <summary>
    /// Fires a TriggerCompletedEvent named levelCompleted with no extra data; completion is left to
    /// whatever listens for that trigger.
    /// </summary>
    public static void CompleteLevel()
    {
      GameContext.Events.fireEvent<TriggerCompletedEvent>(new TriggerCompletedEvent("levelCompleted", null));
    }
    /// <summary>
    /// Removes blockers from the spot data of every spot in the current level; if the level object
    /// is not an EELevelObject, nothing happens. Each spot must carry a SpotHolder, since the
    /// GetComponent result is used unchecked.
    /// </summary>
    private static void UnlockAllSpots()
    {
      EELevelObject level = LevelObject.getLevelObject() as EELevelObject;
      if (level != null)
      {
        ComponentList<SpotObject> spots = level.getSpots();
        for (int i = 0; i < spots.GetCount(); i++)
        {
          spots.GetAt(i).GetComponent<SpotHolder>(SpotHolder.TypeIndex).spot.mySpotData.removeBlockers();
        }
      }
    }
    private static void ToggleShowBuildVersion()
    {
      GameContext.BootManager().toggleShowBuildVersionStats();
    }
    /// <summary>
    /// Most cheat conditions return true only while no editor is running; CanUpgradeBuildings
    /// and CanReturnZoom use the opposite check.
    /// </summary>
    private static bool CanToggleBuildVersion()
    {
      return !GameContext.IsEditorRunning();
    }
    /// <summary>
    /// Builds a window from the window animation resource, starts it on frame 0 of its idle
    /// sequence, registers hover and updates, and draws red gizmos. After it is added as a form
    /// window, WindowAnimationHandler binds each child to the window and draws it blue. Only then
    /// is the window laid out.
    /// </summary>
    private static void CreateTestWindow()
    {
      WindowAnimationHandler handler = new WindowAnimationHandler();
      handler.windowAnimator = AnimatorRegistry.createFromResource<MeshAnimator>(Str.create("window"), false, false, null);
      handler.windowAnimator.setSequence(SystemStrings.str_idle0, false);
      handler.windowAnimator.setFrame(0);
      handler.windowAnimator.registerHoverCollider(handler.windowAnimator.getCollider(), null);
      handler.windowAnimator.registerForUpdates();
      handler.windowAnimator.setCalcVars(null);
      handler.windowAnimator.drawGizmos(Color.red);
      GameContext.Windows.addWindow(handler.windowAnimator, WindowType.Form);
      handler.windowAnimator.forEachChildren<BaseObject>(new ChildVisitor(handler.ConfigureChildObject), false);
      handler.windowAnimator.layout();
    }
    /// <summary>
    /// When upgradeAllBuildings reports a change and an editor session exists, canSave is cleared
    /// on that session. If nothing was upgraded, the session is left untouched.
    /// </summary>
    private static void UpgradeBuildings()
    {
      EELevelObject level = LevelObject.getLevelObject() as EELevelObject;
      if (level != null)
      {
        bool upgraded = level.upgradeAllBuildings();
        if (upgraded)
        {
          LevelEditor2 editor = GetEditorSession();
          if (editor != null)
          {
            editor.canSave = false;
          }
        }
      }
    }
    private static bool CanUpgradeBuildings()
    {
      return GameContext.IsEditorRunning();
    }
    /// <summary>
    /// Flips the shared paused flag, so the same shortcut both pauses and resumes.
    /// </summary>
    private static void TogglePause()
    {
      ClickBlocker.setPaused(!ClickBlocker.isPaused());
    }
    private static bool CanPause()
    {
      return !GameContext.IsEditorRunning();
    }
    /// <summary>
    /// Tweens the time scale from 1 down to 0 over a duration of 1.5 with an ease-in curve, passing
    /// each value to ApplySlowTimeScale. It starts from 1 whatever the current scale is.
    /// </summary>
    private static void SlowDownTime()
    {
      float duration = 1.5f;
      float from = 1f;
      float to = 0f;
      Tween tween = new FloatTween(duration, from, to, new EaseFunction(EaseCurves2.EaseIn), new TweenValueCallback(ApplySlowTimeScale), false);
      TweenManager.Add(tween);
    }
    private static bool CanSlowTime()
    {
      return !GameContext.IsEditorRunning();
    }
    /// <summary>
    /// Mirrors SlowDownTime with an ease-out curve from 0 to 1, so it always ends at a scale of 1,
    /// even if time ran faster before.
    /// </summary>
    private static void SpeedUpTime()
    {
      float duration = 1.5f;
      float from = 0f;
      float to = 1f;
      Tween tween = new FloatTween(duration, from, to, new EaseFunction(EaseCurves2.EaseOut), new TweenValueCallback(ApplyFastTimeScale), false);
      TweenManager.Add(tween);
    }
    private static bool CanSpeedUpTime()
    {
      return !GameContext.IsEditorRunning();
    }
    /// <summary>
    /// This and the other On… callbacks only forward to the matching helper; CompleteLevel and
    /// ShowResourcesBalance are also public for direct use.
    /// </summary>
    private static void OnAddResources()
    {
      AddResources();
    }
    private static bool CanAddResources()
    {
      return !GameContext.IsEditorRunning();
    }
    private static void OnAddGlobalFaith()
    {
      AddGlobalFaithInGods();
    }
    private static bool CanAddGlobalFaith()
    {
      return !GameContext.IsEditorRunning();
    }
    private static void OnToggleUI()
    {
      ToggleUI();
    }
    private static bool CanToggleUI()
    {
      return !GameContext.IsEditorRunning();
    }
    private static void ToggleBorder()
    {
      GameContext.BootManager().toggleShowLevelBorder();
    }
    private static bool CanToggleBorder()
    {
      return !GameContext.IsEditorRunning();
    }
    private static void OnUnlockAllSpots()
    {
      UnlockAllSpots();
    }
    private static bool CanUnlockAllSpots()
    {
      return !GameContext.IsEditorRunning();
    }
    private static void OnLevelCompleted()
    {
      CompleteLevel();
    }
    private static bool CanCompleteLevel()
    {
      return !GameContext.IsEditorRunning();
    }
    /// <summary>
    /// Opens the cheat properties window with fog as a system window, at most once per run because
    /// of the cached field.
    /// </summary>
    private static void OpenCheatWindow()
    {
      if (settingsWindow == null)
      {
        settingsWindow = GameContext.Windows.openWindowWithFog<DebugSettingsWindow>(cheatWindowPath, WindowType.System, null);
      }
    }
    private static bool CanOpenCheatWindow()
    {
      return !GameContext.IsEditorRunning();
    }
    private static void OnOpenResourcesBalance()
    {
      ShowResourcesBalance();
    }
    private static bool CanOpenResourcesBalance()
    {
      return !GameContext.IsEditorRunning();
    }
    /// <summary>
    /// Raises saturation by 0.1 and wraps to 0 once it passes 0.4. Repeated presses step through 0,
    /// 0.1, 0.2, 0.3 and 0.4, and a starting value of 1 becomes 0 on the first press.
    /// </summary>
    private static void ChangeCameraSaturation()
    {
      float saturation = CameraUtils.getMainCameraSaturation();
      saturation += 0.1f;
      if (saturation > 0.4f)
      {
        saturation = 0f;
      }
      CameraUtils.setMainCameraSaturation(saturation);
    }
    private static bool CanChangeCameraSaturation()
    {
      return !GameContext.IsEditorRunning();
    }
    /// <summary>
    /// Unlike most cheats here, this one is allowed only while the editor runs, restoring the
    /// default camera size.
    /// </summary>
    private static void ReturnZoom()
    {
      CameraUtils.adjustBetween_21x9_And_4x3(GameContext.MainCamera(), DefaultCameraSize);
    }
    private static bool CanReturnZoom()
    {
      return GameContext.IsEditorRunning();
    }
    /// <summary>
    /// Uses steps of 0.05 up to and including a scale of 1, and 0.5 above it. Starting at 1.0,
    /// presses give 1.05, then 1.55, then 2.05.
    /// </summary>
    private static void TimeFaster()
    {
      float timeScale = ClickBlocker.getTimeScale();
      if (timeScale <= 1f)
      {
        ClickBlocker.setTimeScale(timeScale + 0.05f);
      }
      else
      {
        ClickBlocker.setTimeScale(timeScale + 0.5f);
      }
    }
    private static bool CanTimeFaster()
    {
      return !GameContext.IsEditorRunning();
    }
    /// <summary>
    /// The step size depends on the scale before the change. From 1.55, presses give 1.05, then
    /// 0.55 (since 1.05 is above 1), then 0.5. The result is read back and clamped at 0, so 0.03
    /// becomes 0 rather than -0.02.
    /// </summary>
    private static void TimeSlower()
    {
      float timeScale = ClickBlocker.getTimeScale();
      if (timeScale <= 1f)
      {
        ClickBlocker.setTimeScale(timeScale - 0.05f);
      }
      else
      {
        ClickBlocker.setTimeScale(timeScale - 0.5f);
      }
      timeScale = ClickBlocker.getTimeScale();
      if (timeScale < 0f)
      {
        ClickBlocker.setTimeScale(0f);
      }
    }
    private static bool CanTimeSlower()
    {
      return !GameContext.IsEditorRunning();
    }
    private static void OnKeyDown(KeyDownEvent keyEvent)
    {
      // Keys reach the editor and debug sessions only while an editor is running, and only for the
      // sessions that currently exist.
      if (GameContext.IsEditorRunning())
      {
        if (editorSession != null)
        {
          editorSession.HandleKeyDown(keyEvent);
        }
        if (debugSession != null)
        {
          debugSession.HandleKeyDown(keyEvent);
        }
      }
    }
    /// <summary>
    /// Tween callbacks receive the value boxed as object; the cast requires that boxed value to be
    /// a float. ApplyFastTimeScale does the same for the speed-up tween.
    /// </summary>
    private static void ApplySlowTimeScale(object value)
    {
      ClickBlocker.setTimeScale((float)value);
    }
    private static void ApplyFastTimeScale(object value)
    {
      ClickBlocker.setTimeScale((float)value);
    }
    /// <summary>
    /// Carries the listener handle from LoadTempLevel to the load callback. On the first
    /// LevelLoadedEvent it unregisters itself, then resets the editor session and refreshes its
    /// spots, so it acts once per LoadTempLevel call.
    /// </summary>
    private sealed class LevelLoadHandler
    {
      internal IListenerHolder loadListener;
      public LevelLoadHandler()
      {
      }
      internal void OnLevelLoaded(LevelLoadedEvent loadedEvent)
      {
        loadListener.unlisten();
        CheatCommands.editorSession.ResetEditor();
        CheatCommands.editorSession.RefreshSpots(false);
      }
    }
    /// <summary>
    /// Gives the child visitor in CreateTestWindow access to the window animator. Each child gets
    /// the window as its calc-var source and blue gizmos, and true is returned for every child.
    /// </summary>
    private sealed class WindowAnimationHandler
    {
      internal MeshAnimator windowAnimator;
      public WindowAnimationHandler()
      {
      }
      internal bool ConfigureChildObject(BaseObject child)
      {
        child.setCalcVars(windowAnimator);
        child.drawGizmos(Color.blue);
        return true;
      }
    }
  }
}
