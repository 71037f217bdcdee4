/*
 * Holds the game's process-wide services and settings in one static class whose static constructor
 * builds every manager, ticker and scheduler once, before any member is first used. Most other
 * members are getters and setters over lazily cached or externally assigned state: data path, main
 * camera, root object, boot manager and editor flag. UpdateFrame is the per-frame driver: it
 * advances time, grows the level timer and ticks windows, job processors, particles and the screen
 * controller. Gameplay modes live in three parallel lists sharing one index, and the current mode
 * index is a variable kept in GameplayLogic.
 */
using UnityEngine;
using System.Collections.Generic;

using ni.core;

using ni.utils.str;
using ni.events;
using ni.utils.log;
using ni.assets;
using ni.game.logic;
using ni.utils.math;
using ni.utils.calc;
using ni.ui;
using ni.game.vars;
using ni.ui.cursor;
using ni.ui.shortcuts;
using ni.game.based;

using System;
using ni.serialization;

using App.Editor.Events;
using Alignments;
using Effects;
using App.Cheats;
using Serialization.Values;


namespace App.Jobs
{
    public static class GameContext {

        public static readonly string BuildVersion;
        public static bool IsStartupDone;

        // объекты добавляются через AddRootChild(ni.game.based.BaseObject)
        private static HashSet<BaseObject> registeredObjects;

        /// <summary>
        /// Maps a key to every value added under it, in insertion order; duplicate values are kept.
        /// </summary>
        private static Dictionary<string, List<string>> keyedValues;

        /// <summary>
        /// Static field initializers such as epoch and logWriterJob run before this body, so they
        /// are already set here.
        /// </summary>
        static GameContext(){
            BuildVersion = ReadBuildVersion();
            IsStartupDone = false;
            registeredObjects = new HashSet<BaseObject>();
            keyedValues = new Dictionary<string, List<string>>();

            Events = new EventRouter();
            ParticlePool = new AnimationPool(256, 64);
            // HandleException reads Errors only when a job fails, so creating these hooks before
            // Errors is assigned below is fine.
            PrimaryTicker = new JobProcessor(false, new JobHooks(HandleException));
            SecondaryTicker = new JobProcessor(true, new JobHooks(HandleException));
            Scheduler = new JobScheduler(new JobHooks(HandleException));
            AsyncScheduler = new JobScheduler(new JobHooks(HandleException));
            SceneRouter = new SceneRouterBase();
            ProfileStore = new ResourceLoader();
            Levels = new ni.game.based.LevelManager();
            Platform = CreatePlatformBridge();
            GameLogic = new LogicManager();
            GameplayLogic = new LogicManager();
            Windows = new WindowManager();
            Stats = new StatsTracker();
            Errors = new ErrorManager();
            Analytics = new AnalyticsReporter();
            FrameUpdater = new ScreenController();
            Cursors = new CursorManager();
            Shortcuts = new ShortcutManager();
            ObjectDescriptors = new GameObjectDescriptorManager();

            editorRunning = false;
            gameplayModeNames = new ActionList<Str>(8);
            gameplayModeVisible = new ActionList<bool>(8);
            gameplayModeEnabled = new ActionList<bool>(8);

            FontStyles = LoadFontStyles();

            try
            {
                bool cheatMode = AppConfig2.IsCheatMode();
                cheatMode = AppConfig2.IsCheatMode();
            }
            catch (Exception)
            {
            }

            // Needs GameLogic, which is created above; UpdateFrame adds milliseconds to this
            // variable every frame.
            levelTimeVar = GameLogic.addVariableFloat(Str.create("levelTime"), Str.create("time"), 0f, string.Empty);
            GameLogic.addVariableInt(SystemStrings.str_IsTutorialActive, Str.create("tutorial"), 0, string.Empty);
        }

        public static readonly EventRouter Events;
        public static readonly AnimationPool ParticlePool;
        public static readonly JobProcessor PrimaryTicker;
        public static readonly JobProcessor SecondaryTicker;
        public static readonly JobScheduler Scheduler;
        public static readonly JobScheduler AsyncScheduler;
        public static readonly SceneRouterBase SceneRouter;
        public static readonly ResourceLoader ProfileStore;
        public static readonly ni.game.based.LevelManager Levels;
        public static readonly IPlatformBridge Platform;
        public static readonly LogicManager GameLogic;
        public static readonly LogicManager GameplayLogic;
        public static readonly WindowManager Windows;
        public static readonly StatsTracker Stats;
        public static readonly ErrorManager Errors;
        public static readonly AnalyticsReporter Analytics;
        public static readonly ScreenController FrameUpdater;
        public static readonly CursorManager Cursors;
        public static readonly ShortcutManager Shortcuts;
        public static readonly GameObjectDescriptorManager ObjectDescriptors;

        /// <summary>
        /// Returns the "build.version" entry, "&lt;no info&gt;" when the entry is absent, or "no
        /// info" when the file can't be read or fails validation.
        /// </summary>
        static string ReadBuildVersion()
        {
            JsonSerializer serializer;
            serializer = JsonSerializer.createFromTextFile( Str.create("Config/build.version") );            

            if(serializer!=null && serializer.validate()){
                return serializer.getString("build.version", "<no info>");
            }
            return "no info";
        }

        //////////////////////

        static string dataPath;

        public static bool IsBootComplete = false;

        public static string CompanyName = "COMPANY_NAME";

        public static string ProductName = "PRODUCT_NAME";

        /// <summary>
        /// Computed once and cached: the user's application data folder with backslashes turned
        /// into slashes, plus the saves suffix for the collectors or standard edition. Passing null
        /// to the setter makes the next call compute it again.
        /// </summary>
        public static string DataPath()
        {
            if(dataPath==null)
            {
                dataPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData).Replace("\\", "/");

                dataPath += AppConfig2.IsCollectorsEdition() ? AppConfig2.GetSavesPathCeWindows() : AppConfig2.GetSavesPathSeWindows();
            }
            return dataPath;
        }

        public static void DataPath(string path)
        {
            dataPath = path;
        }

        static Camera mainCamera;
        /// <summary>
        /// Unity's overloaded == treats a destroyed camera as null, so a destroyed cached camera
        /// makes the next call query Camera.main again.
        /// </summary>
        public static Camera MainCamera()
        {
            if(mainCamera==null){
                mainCamera = Camera.main;
            }
            return mainCamera;
        }

        static bool editorRunning;
        public static bool IsEditorRunning(){
            return editorRunning;
        }
        /// <summary>
        /// Fires BordersRefreshEvent only when the flag really changes; setting the same value
        /// twice sends no event.
        /// </summary>
        public static void IsEditorRunning(bool running)
        {
            bool previous = editorRunning;
            editorRunning = running;

            if (running != previous)
            {
                Events.fireEvent<BordersRefreshEvent>(
                    new BordersRefreshEvent()
                );
            }
        }

        /// <summary>
        /// A null key makes the dictionary throw. After AddKeyedValue("a","x") and
        /// AddKeyedValue("a","y"), GetKeyedValues("a") returns ["x","y"].
        /// </summary>
        public static void AddKeyedValue(string key, string value)
        {
            List<string> values;

            keyedValues.TryGetValue(key, out values);
            if(values==null)
            {
                values = new List<string>();
                keyedValues.Add(key, values);
            }

            values.Add( value );
        }

        /// <summary>
        /// An unknown key gets an empty list stored for it. A copy is returned, so changes by the
        /// caller don't reach the stored values.
        /// </summary>
        public static List<string> GetKeyedValues(string key)
        {
            List<string> values;

            keyedValues.TryGetValue(key, out values);
            if(values==null)
            {
                values = new List<string>();
                keyedValues.Add(key, values);
            }

            return new List<string>( values );
        }

        private static IPlatformBridge CreatePlatformBridge()
        {
            return new DefaultPlatformBridge();
        }
        static ni.core.BaseBootManager bootManager;

        public static void BootManager(ni.core.BaseBootManager manager) { bootManager = manager; }
        public static BaseBootManager BootManager() { return bootManager; }

        static FontStyleConfig LoadFontStyles()
        {
            // The new FontStyleConfig is passed as the default for when the file can't be read.
            return JsonSerializer.unSerializeAsText<FontStyleConfig>("Config/fontStyles", new FontStyleConfig());
        }

        public static int GetGameplayModeCount() { return gameplayModeNames.GetCount(); }
        static ActionList<Str> gameplayModeNames;
        static ActionList<bool> gameplayModeVisible;
        static ActionList<bool> gameplayModeEnabled;
        /// <summary>
        /// The name, visibility and enabled flag for one mode all go at the same index in their
        /// three lists. Lookups by index rely on that shared index.
        /// </summary>
        public static void RegisterGameplayMode(int index, Str name, bool visible, bool enabled)
        {
            gameplayModeNames.Set(index, name);
            gameplayModeVisible.Set(index, visible);
            gameplayModeEnabled.Set(index, enabled);
        }
        public static Str GetGameplayModeName(int index)
        {
            return gameplayModeNames.GetAt(index);
        }
        public static bool IsGameplayModeEnabled(int index)
        {
            return gameplayModeEnabled.GetAt(index);
        }
        /// <summary>
        /// The index is stored as a GameplayLogic variable, not as a field, so anything that sets
        /// that variable changes the current mode too.
        /// </summary>
        public static int GetCurrentGameplayModeIndex(){
            return TypeConvert.asInt(GameplayLogic.getVariableValue(SystemStrings.str_gameplayModeIndex));
        }

        public static bool IsCurrentModeVisible()
        {
            return gameplayModeVisible.GetAt(GetCurrentGameplayModeIndex());
        }

        /// <summary>
        /// Names not registered are ignored. The variable is set and the stats saved before the
        /// event fires, so listeners already read the new mode.
        /// </summary>
        public static void SetGameplayMode(Str str)
        {
            int index = gameplayModeNames.IndexOf(str);
            if (index >= 0)
            {
                GameplayLogic.setVariableValue(SystemStrings.str_gameplayModeIndex, index);
                Stats.setString("gameplayMode", str.String);
                Stats.Save(true);
                Events.fireEvent<GameplayModeChangedEvent>(
                    new GameplayModeChangedEvent(str)
                );
            }
        }

        public static Str GetCurrentGameplayMode()
        {
            return GetGameplayModeName(GetCurrentGameplayModeIndex());
        }

        public static bool IsCurrentModeEnabled()
        {
            return IsGameplayModeEnabled(GetCurrentGameplayModeIndex());
        }

        public static readonly FontStyleConfig FontStyles;
        static void HandleException(Exception exception)
        {
            Errors.registerException(exception);
        }

        /// <summary>
        /// RootObject(root) must be called first, or rootObject is null here. The HashSet stores a
        /// child added twice only once, and IsRegistered answers from it.
        /// </summary>
        public static void AddRootChild(BaseObject child)
        {
            rootObject.addChild(child);
            registeredObjects.Add(child);
        }

        public static bool IsRegistered(BaseObject child)
        {
            return registeredObjects.Contains(child);
        }

        static BaseObject rootObject;

        public static void RootObject(BaseObject root)
        {
            rootObject = root;
        }

        public static BaseObject RootObject()
        {
            return rootObject;
        }
        static DateTime epoch = new DateTime(
            1970, 1, 1, 8, 0, 0, DateTimeKind.Utc
        );
        /// <summary>
        /// Seconds since the epoch field, times 1e9, rounded by Convert.ToInt64 to the nearest
        /// whole value; 1.5 s gives 1,500,000,000.
        /// </summary>
        public static long GetElapsedNanos()
        {
            double seconds=(DateTime.UtcNow - epoch).TotalSeconds;
            double nanosPerSecond=1000000000;

            return Convert.ToInt64(seconds * nanosPerSecond);
        }

        static CalcVarBase levelTimeVar;

        public static float GetLevelTime()
        {
            return TypeConvert.asFloat(levelTimeVar.getValue());
        }

        public static void ResetLevelTime()
        {
            levelTimeVar.setValue(0);
        }

        /// <summary>
        /// The delta from ClickBlocker is in seconds and is scaled to milliseconds for the level
        /// timer, so 0.016 s adds 16. The particle pool gets the same delta unscaled, in seconds.
        /// </summary>
        public static void UpdateFrame()
        {
            ClickBlocker.advance (Time.realtimeSinceStartup);
            float elapsedMs=(ClickBlocker.getDeltaTime(true) * 1000f);
            levelTimeVar.inc( elapsedMs );
            Windows.Tick();
            PrimaryTicker.Tick();
            SecondaryTicker.Tick();
            ParticlePool.update(ClickBlocker.getDeltaTime(true));
            FrameUpdater.CheckDisplayChanges();
        }

        /// <summary>
        /// Passing false skips the animator registry and object data; the dot registry,
        /// TransformComponent and ObjectSelector registry always load.
        /// </summary>
        public static void InitializeSystems(bool loadAnimators = true)
        {
            if (loadAnimators)
            {
                ni.animation.AnimatorRegistry.loadRegistry();
                ni.animation.AnimatorRegistry.loadObjectsData();
            }

            DotRegistry.LoadFromConfig();
            TransformComponent.Initialize();
            ni.game.logic.ObjectSelector.loadRegistry();

        }

        static Job logWriterJob = null;

        /// <summary>
        /// Uses BootManager(), so the boot manager must be set before this is called.
        /// </summary>
        public static void SetLogging(bool enabled)
        {

            Debug.unityLogger.logEnabled = enabled;

            if (enabled)
            {
                // The logger window and its file-writing job are created only once; turning
                // logging on again while the job exists adds nothing.
                if(logWriterJob==null){

                   ni.utils.log.ui.NILoggerAppWindow appWindow=

                    BootManager().gameObject.AddComponent<ni.utils.log.ui.NILoggerAppWindow>();

                   logWriterJob=

                   Scheduler.Schedule(1000L, ()=>{
                       appWindow.asyncWriteLogsToFile();
                   }, "logs writing", true, 0);

                }
            } else {
                // The job reference is cleared, so a later call that turns logging on schedules a
                // new job.
                if(logWriterJob!=null){
                    Scheduler.Enqueue(logWriterJob);
                    logWriterJob=null;
                }

                ni.utils.log.ui.NILoggerAppWindow appWindow=


                BootManager().gameObject.GetComponent<ni.utils.log.ui.NILoggerAppWindow>()
                ;

                // The window component may be missing if logging was never turned on, so it is
                // destroyed only when found.
                if(appWindow!=null){
                    ni.game.based.BaseObject.destroy(appWindow);
                }

            }

        }

        public static bool IsLoggingEnabled(){
            return Debug.unityLogger.logEnabled;
        }
    }
}
