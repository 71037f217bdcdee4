/*
 * Shared Str constants used as keys, names and values across the game logic. Each one is created
 * once, when the class is first initialised, so the same instance can be reused for comparisons
 * and lookups. Two of them come from AppConfig2 rather than from literals.
 */
using Alignments;
using ni.utils.str;

namespace ni.game.logic
{
	public class SystemStrings
	{
		public static readonly Str str_destroy = Str.create("destroy");
		public static readonly Str str_gameplayModeIndex = Str.create("gameplayModeIndex");
		public static readonly Str str_show = Str.create("show");
		public static readonly Str str_role = Str.create("role");
		public static readonly Str str_label = Str.create("label");
		public static readonly Str str_hide = Str.create("hide");
		public static readonly Str str_click = Str.create("click");
		public static readonly Str str_spot = Str.create("spot");
		public static readonly Str str_checkPath = Str.create("checkPath");
		public static readonly Str str_isEnoughResources = Str.create("isEnoughResources");
		public static readonly Str str_blackboard = Str.create("blackboard");
		public static readonly Str str_hoverEnter = Str.create("hoverEnter");
		public static readonly Str str_hoverEnterOnce = Str.create("hoverEnterOnce");
		public static readonly Str str_hoverLeave = Str.create("hoverLeave");
		public static readonly Str str_timer = Str.create("timer");
		public static readonly Str str_byVar = Str.create("byVar");
		public static readonly Str str_ownerspawn = Str.create("ownerspawn");
		public static readonly Str str_autorun = Str.create("autorun");
		public static readonly Str str_autoproduction = Str.create("autoproduction");
		public static readonly Str str_unbinded = Str.create("unbinded");
		public static readonly Str str_clickActionsDisabled = Str.create("clickActionsDisabled");
		public static readonly Str str_none = Str.create("none");
		public static readonly Str str_worker = Str.create("worker");
		public static readonly Str str_character = Str.create("character");
		public static readonly Str str_idle = Str.create("idle");
		public static readonly Str str_emptyBrain = Str.create("emptyBrain");
		/// <summary>
		/// The three sequences ObjectSelector plays on a marker. idle0 is used when all required
		/// paths are passable and actions can run, idle1 when paths are passable but actions cannot
		/// run, and idle2 when paths are blocked. idle2 is also the default when a features menu
		/// has no eligible entry.
		/// </summary>
		public static readonly Str str_idle0 = Str.create("idle0");
		public static readonly Str str_idle1 = Str.create("idle1");
		public static readonly Str str_idle2 = Str.create("idle2");
		public static readonly Str str_work0 = Str.create("work0");
		public static readonly Str str_indicator = Str.create("indicator");
		public static readonly Str str_run0 = Str.create("run0");
		public static readonly Str str_queueForWork = Str.create("queueForWork");
		public static readonly Str str_actorWork = Str.create("actorWork");
		public static readonly Str str_buyObject = Str.create("buyObject");
		/// <summary>
		/// A dotted name that joins the actorWork and unbinded values held in the constants above.
		/// </summary>
		public static readonly Str str_actorWorkFeature_unbinded = Str.create("actorWork.unbinded");
		public static readonly Str str_workCompleted = Str.create("workCompleted");
		public static readonly Str str_workPercentage = Str.create("workPercentage");
		public static readonly Str str_itemProduction = Str.create("itemProduction");
		public static readonly Str str_runToBase = Str.create("runToBase");
		public static readonly Str str_runToWork = Str.create("runToWork");
		public static readonly Str str_returnedToBase = Str.create("returnedToBase");
		/// <summary>
		/// Feature name used to fetch the features menu from a descriptor when an entity has no
		/// direct actor work feature.
		/// </summary>
		public static readonly Str str_featuresMenu = Str.create("featuresMenu");
		public static readonly Str str_meshAnimator = Str.create("meshAnimator");
		public static readonly Str str_tutorial = Str.create("tutorial");
		public static readonly Str str_IsTutorialActive = Str.create("isTutorialActive");
		public static readonly Str str_IsRunningToWork = Str.create("IsRunningToWork");
		public static readonly Str str_returnToBaseSwitch = Str.create("returnToBaseSwitch");
		public static readonly Str str_actorSequenceOnWork = Str.create("actorSequenceOnWork");
		public static readonly Str str_actorSequenceOnFinish = Str.create("actorSequenceOnFinish");
		public static readonly Str str_actorBagOnFinish = Str.create("actorBagOnFinish");
		public static readonly Str str_createObject = Str.create("createObject");
		public static readonly Str str_stopMeshAnimator = Str.create("stopMeshAnimator");
		public static readonly Str str_startMeshAnimator = Str.create("startMeshAnimator");
		public static readonly Str str_pauseMeshAnimator = Str.create("pauseMeshAnimator");
		public static readonly Str str_unpauseMeshAnimator = Str.create("unpauseMeshAnimator");
		public static readonly Str str_changeMeshAnimator = Str.create("changeMeshAnimator");
		public static readonly Str str_changeObjName = Str.create("changeObjName");
		public static readonly Str str_resource = Str.create("resource");
		public static readonly Str str_lastLevelStars = Str.create("lastLevelStars");
		public static readonly Str str_lastLevelTime = Str.create("lastLevelTime");
		public static readonly Str str_lastLevelBestTime = Str.create("lastLevelBestTime");
		public static readonly Str str_lastLevelNum = Str.create("lastLevelNum");
		public static readonly Str str_digitGroupingSymbolKey = Str.create("%digit_grouping_symbol%");
		public static readonly Str str_ObjectSelectorHover = Str.create("ObjectSelectorHover");
		public static readonly Str str_EntityUnderConstruction = Str.create("EntityUnderConstruction");
		/// <summary>
		/// Entity tag that keeps a blocked big selector on idle2 instead of idle1.
		/// </summary>
		public static readonly Str str_levelUpBoost = Str.create("levelUpBoost");
		public static readonly Str str_blocker = Str.create("blocker");
		public static readonly Str str_interaction = Str.create("interaction");
		public static readonly Str str_interaction_bust = Str.create("interaction.bust");
		public static readonly Str str_spawn_item = Str.create("spawn.item");
		public static readonly Str str_spawn_food = Str.create("spawn.food");
		public static readonly Str str_spawn_character = Str.create("spawn.character");
		/// <summary>
		/// Dot names looked up on a target entity to place its marker; smallSelector is checked
		/// first.
		/// </summary>
		public static readonly Str str_bigSelector = Str.create("bigSelector");
		public static readonly Str str_smallSelector = Str.create("smallSelector");
		/// <summary>
		/// Both marker animator names are read from AppConfig2 during this class's static
		/// initialisation. Whatever the config returns at that moment is kept for the rest of the
		/// run.
		/// </summary>
		public static readonly Str str_selectorMAName = AppConfig2.GetBigSelectorMaName();
		public static readonly Str str_selectorSmallMAName = AppConfig2.GetSmallSelectorMaName();
		public static readonly Str str_worker_parked = Str.create("worker.parked");
		public static readonly Str str_acceptedForWork = Str.create("acceptedForWork");
		public static readonly Str str_workerBase = Str.create("workerBase");
		public static readonly Str str_changeVariables = Str.create("changeVariables");
		public static readonly Str str_createParticleEffect = Str.create("createParticleEffect");
		public static readonly Str str_workerParkedCamera = Str.create("workerParkedCamera");
		public static readonly Str str_workerParkedPosition = Str.create("workerParkedPosition");
		public static readonly Str str_workerParkedSequence = Str.create("workerParkedSequence");
		public static readonly Str str_disableMoving = Str.create("disableMoving");
		public static readonly Str str_bind = Str.create("bind");
		public static readonly Str str_descriptionText = Str.create("descriptionText");
		public static readonly Str str_pathFollowing = Str.create("pathFollowing");
		public static readonly Str str_tweenHideProgressBar = Str.create("tweenHideProgressBar");
		public static readonly Str str_tweenShowProgressBar = Str.create("tweenShowProgressBar");
		/// <summary>
		/// The field is named bagResult, but it holds the string "bag".
		/// </summary>
		public static readonly Str str_bagResult = Str.create("bag");
		public static readonly Str str_extraModeFlag = Str.create("extraModeFlag");
		public static readonly Str str_arrowapply = Str.create("arrowapply");
		/// <summary>
		/// Colour names compared against a descriptor's selector colour; each one forces a fixed
		/// marker sequence regardless of paths or actions.
		/// </summary>
		public static readonly Str str_yellow = Str.create("yellow");
		public static readonly Str str_green = Str.create("green");
		public static readonly Str str_red = Str.create("red");
		public static readonly Str str_stopped = Str.create("stopped");
		public static readonly Str str_stopping = Str.create("stopping");
		public static readonly Str str_arrived = Str.create("arrived");
		public static readonly Str str_workingProcess = Str.create("workingProcess");
		/// <summary>
		/// Blackboard key under which getSelectorZ records the last z it computed for a marker.
		/// </summary>
		public static readonly Str str_lastSelectorZ = Str.create("lastSelectorZ");
	}
}
