/*
 * Declares shared Str keys as static readonly fields, each built once through Str.create when the
 * class is initialised, so every caller reads the same instance for a given text. The values are
 * fixed literals with no logic between them.
 */
using ni.utils.str;

namespace egypt
{
    /// <summary>
    /// Field order does not matter, because each initializer depends only on its own literal.
    /// </summary>
    public static class EgyptStrings
    {
        public static readonly Str str_newbie = Str.create("newbie");

        public static readonly Str str_expert = Str.create("expert");

        public static readonly Str str_relax = Str.create("relax");

        public static readonly Str str_boosterUpgradeProduction = Str.create("boosterUpgradeProduction");

        public static readonly Str str_herobase = Str.create("herobase");

        public static readonly Str str_item = Str.create("item");

        public static readonly Str str_building = Str.create("building");

        public static readonly Str str_sculpture = Str.create("sculpture");

        /// <summary>
        /// Key under which EgyptGameDataModel registers an integer variable on the game logic after
        /// reading saved data.
        /// </summary>
        public static readonly Str str_lastSciencePoints = Str.create("lastSciencePoints");

        public static readonly Str str_gold = Str.create("gold");

        public static readonly Str str_food = Str.create("food");

        public static readonly Str str_stone = Str.create("stone");

        public static readonly Str str_people = Str.create("people");

        public static readonly Str str_favor = Str.create("favor");

        public static readonly Str str_harvest = Str.create("harvest");

        /// <summary>
        /// This text is wrapped in percent signs, unlike the plain identifiers around it, so it has
        /// the form of a placeholder token to be found inside other strings.
        /// </summary>
        public static readonly Str str_secondsKey = Str.create("%seconds%");

        public static readonly Str str_sourcesico4 = Str.create("sourcesico4");

        public static readonly Str str_buildingplaceforhouse = Str.create("buildingplaceforhouse");

        public static readonly Str str_buildingplaceforproduction = Str.create("buildingplaceforproduction");

        /// <summary>
        /// These six item keys share the pattern
        /// item_&lt;resource&gt;_&lt;word&gt;_production_&lt;n&gt;, with gold, food and stone each
        /// present with suffixes 1 and 2. A key with another suffix would need a new field here.
        /// </summary>
        public static readonly Str str_item_gold_gold_production_1 = Str.create("item_gold_gold_production_1");

        public static readonly Str str_item_gold_gold_production_2 = Str.create("item_gold_gold_production_2");

        public static readonly Str str_item_food_food_production_1 = Str.create("item_food_food_production_1");

        public static readonly Str str_item_food_food_production_2 = Str.create("item_food_food_production_2");

        public static readonly Str str_item_stone_mine_production_1 = Str.create("item_stone_mine_production_1");

        public static readonly Str str_item_stone_mine_production_2 = Str.create("item_stone_mine_production_2");

        public static readonly Str str_stationedProduction = Str.create("stationedProduction");

        public static readonly Str str_arrivedActorsCount = Str.create("arrivedActorsCount");

        public static readonly Str str_arrivedActorsList = Str.create("arrivedActorsList");

        public static readonly Str str_workerIconsTooltip = Str.create("workerIconsTooltip");

        public static readonly Str str_sleepIndicator = Str.create("sleepIndicator");

        public static readonly Str str_baseStationWorkRequest = Str.create("baseStationWorkRequest");

        public static readonly Str str_upgradeStationWorkRequest = Str.create("upgradeStationWorkRequest");

        public static readonly Str str_zombiinbase = Str.create("zombiinbase");

        public static readonly Str str_ginWater = Str.create("ginWater");

        public static readonly Str str_achievementslights = Str.create("achievementslights");

        public static readonly Str str_effectssun0 = Str.create("effectssun0");

        public static readonly Str str_giftIndex = Str.create("giftIndex");

        /// <summary>
        /// The four panel fields hold slash-separated paths under Data/Windows rather than bare
        /// names. Each one points to a location in a hierarchy, not to a single identifier.
        /// </summary>
        public static readonly Str str_LevelStatusPanelPath = Str.create("Data/Windows/LevelStatusPanel");

        public static readonly Str str_LevelTasksPanelPath = Str.create("Data/Windows/LevelTasksPanel");

        public static readonly Str str_LevelCraftPanelPath = Str.create("Data/Windows/LevelCraftPanel");

        public static readonly Str str_LevelMainPanelPath = Str.create("Data/Windows/LevelMainPanel");

        /// <summary>
        /// Uses the same percent-delimited form as str_secondsKey.
        /// </summary>
        public static readonly Str str_taskTemplateKey = Str.create("%taskTemplate%");

        public static readonly Str str_idle4dance = Str.create("idle4dance");

        public static readonly Str str_architect = Str.create("architect");
    }
}
