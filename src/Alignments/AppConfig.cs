/*
 * Reads a JSON text config once, when the class is first used, and holds every known setting in
 * typed static readonly fields. Field initializers run top to bottom before the static constructor
 * body, so the config must be parsed before any Read helper runs; each helper turns a missing key
 * into 0, 0f, false or null. The static constructor then copies each value into one of four
 * key-to-value maps, so callers can reach a setting either through its named property or by its
 * key string through GetInt, GetFloat, GetBool or GetString.
 */
using ni.serialization;
using ni.utils.json;
using ni.utils.math;
using ni.utils.str;

namespace Alignments
{
    public static class AppConfig
    {
        /// <summary>
        /// Source of every setting below; it must stay declared above config, which reads it in its
        /// own initializer and would otherwise see null.
        /// </summary>
        private static readonly ni.utils.str.Str configPath = ni.utils.str.Str.create("Config/appConfig");
        /// <summary>
        /// Parsed once during type initialization, and it must stay above the Read fields because
        /// static initializers run in textual order and an earlier field would query a still-null
        /// config; any exception thrown here or in a Read helper surfaces as a
        /// TypeInitializationException on the first use of AppConfig.
        /// </summary>
        private static readonly ni.serialization.JsonSerializer config = ni.serialization.JsonSerializer.createFromTextFile(configPath, true);
        /// <summary>
        /// Typed lookup tables for the by-key getters; they are filled only in the static
        /// constructor, so a key read from config but never Put there cannot be found by GetInt and
        /// the others.
        /// </summary>
        private static readonly LookupMap<ni.utils.str.Str, int> intValues = new LookupMap<ni.utils.str.Str, int>();
        private static readonly LookupMap<ni.utils.str.Str, float> floatValues = new LookupMap<ni.utils.str.Str, float>();
        private static readonly LookupMap<ni.utils.str.Str, bool> boolValues = new LookupMap<ni.utils.str.Str, bool>();
        private static readonly LookupMap<ni.utils.str.Str, ni.utils.str.Str> stringValues = new LookupMap<ni.utils.str.Str, ni.utils.str.Str>();
        /// <summary>
        /// Each Read call takes the JSON key exactly as spelled, including case and underscores,
        /// and the static constructor repeats that same spelling in its Put so the by-key getters
        /// agree with the property.
        /// </summary>
        private static readonly int boostersCount = ReadInt("boostersCount");
        private static readonly ni.utils.str.Str comment = ReadString("comment");
        private static readonly int boosterWorkerAdd = ReadInt("booster_worker_add");
        private static readonly ni.utils.str.Str workerMaName = ReadString("WorkerMAName");
        private static readonly float workerSpeed = ReadFloat("WorkerSpeed");
        private static readonly float characterSpeed = ReadFloat("CharacterSpeed");
        private static readonly int newbieMode3StarsExtraTime = ReadInt("NewbieMode3StarsExtraTime");
        private static readonly int levelCompletedEventDelay = ReadInt("LevelCompletedEventDelay");
        private static readonly int buyWorkerTime = ReadInt("buyWorkerTime");
        private static readonly int giftsAvailableFromLevel = ReadInt("GiftsAvailableFromLevel");
        private static readonly int scienceAvailableFromLevel = ReadInt("ScienceAvailableFromLevel");
        /// <summary>
        /// Nine cost entries keyed ScienceItemCost_0 to ScienceItemCost_8, one per science item
        /// index.
        /// </summary>
        private static readonly int scienceItemCost0 = ReadInt("ScienceItemCost_0");
        private static readonly int scienceItemCost1 = ReadInt("ScienceItemCost_1");
        private static readonly int scienceItemCost2 = ReadInt("ScienceItemCost_2");
        private static readonly int scienceItemCost3 = ReadInt("ScienceItemCost_3");
        private static readonly int scienceItemCost4 = ReadInt("ScienceItemCost_4");
        private static readonly int scienceItemCost5 = ReadInt("ScienceItemCost_5");
        private static readonly int scienceItemCost6 = ReadInt("ScienceItemCost_6");
        private static readonly int scienceItemCost7 = ReadInt("ScienceItemCost_7");
        private static readonly int scienceItemCost8 = ReadInt("ScienceItemCost_8");
        /// <summary>
        /// Science item effects do not share one type: items 0, 1, 2 and 5 use a float Coeff while
        /// items 3, 4, 6, 7 and 8 use an int Delta, so by-key access needs GetFloat for the first
        /// group and GetInt for the second.
        /// </summary>
        private static readonly float scienceItem0Coeff = ReadFloat("ScienceItem0_Coeff");
        private static readonly float scienceItem1Coeff = ReadFloat("ScienceItem1_Coeff");
        private static readonly float scienceItem2Coeff = ReadFloat("ScienceItem2_Coeff");
        private static readonly int scienceItem3Delta = ReadInt("ScienceItem3_Delta");
        private static readonly int scienceItem4Delta = ReadInt("ScienceItem4_Delta");
        private static readonly float scienceItem5Coeff = ReadFloat("ScienceItem5_Coeff");
        private static readonly int scienceItem6Delta = ReadInt("ScienceItem6_Delta");
        private static readonly int scienceItem7Delta = ReadInt("ScienceItem7_Delta");
        private static readonly int scienceItem8Delta = ReadInt("ScienceItem8_Delta");
        /// <summary>
        /// Popup timing and offset settings are whole numbers; a key missing from the config makes
        /// the timeout or offset 0.
        /// </summary>
        private static readonly int levelInfoPopupShowTimeout = ReadInt("levelInfoPopupShowTimeout");
        private static readonly int levelInfoPopupHideTimeout = ReadInt("levelInfoPopupHideTimeout");
        private static readonly int levelInfoPopupUpdateTime = ReadInt("levelInfoPopupUpdateTime");
        private static readonly int menuButtonInfoPopupShowTimeout = ReadInt("menuButtonInfoPopupShowTimeout");
        private static readonly int menuButtonInfoPopupHideTimeout = ReadInt("menuButtonInfoPopupHideTimeout");
        private static readonly int levelInfoPopupOffsetY = ReadInt("levelInfoPopupOffsetY");
        private static readonly int mapInfoPopupShowTimeout = ReadInt("mapInfoPopupShowTimeout");
        private static readonly int mapInfoPopupHideTimeout = ReadInt("mapInfoPopupHideTimeout");
        private static readonly int mapInfoPopupOffsetY = ReadInt("mapInfoPopupOffsetY");
        private static readonly int boosterInfoPopupLifetime = ReadInt("boosterInfoPopupLifetime");
        private static readonly int timeToShowAchieveFoundPopup = ReadInt("timeToShowAchieveFoundPopup");
        private static readonly int achieveTooltipOffsetY = ReadInt("achieveTooltipOffsetY");
        private static readonly int maxWorkerIconsToShow = ReadInt("maxWorkerIconsToShow");
        /// <summary>
        /// The four default_ entries stay null when absent from the config, so callers must handle
        /// a null Str.
        /// </summary>
        private static readonly ni.utils.str.Str defaultCheckmarkTextKey = ReadString("default_CheckmarkTextKey");
        private static readonly ni.utils.str.Str defaultCheckmarkIconRes = ReadString("default_CheckmarkIconRes");
        private static readonly ni.utils.str.Str defaultWorkProgressTextKey = ReadString("default_WorkProgressTextKey");
        private static readonly ni.utils.str.Str defaultWorkProgressIconRes = ReadString("default_WorkProgressIconRes");
        /// <summary>
        /// Read through ReadBool, so a value other than true or false fails type initialization.
        /// </summary>
        private static readonly bool changeTimeProgressbarColorOnStarsCheckpoints = ReadBool("changeTimeProgressbarColorOnStarsCheckpoints");

        /// <summary>
        /// Runs after every field initializer above, so each value is already read and this only
        /// indexes them by key. Example: "boostersCount" goes into intValues, so
        /// GetInt("boostersCount") returns the same number as BoostersCount, while
        /// GetFloat("boostersCount") finds no entry in floatValues.
        /// </summary>
        static AppConfig()
        {
            intValues.Put(ni.utils.str.Str.create("boostersCount"), boostersCount);
            stringValues.Put(ni.utils.str.Str.create("comment"), comment);
            intValues.Put(ni.utils.str.Str.create("booster_worker_add"), boosterWorkerAdd);
            stringValues.Put(ni.utils.str.Str.create("WorkerMAName"), workerMaName);
            floatValues.Put(ni.utils.str.Str.create("WorkerSpeed"), workerSpeed);
            floatValues.Put(ni.utils.str.Str.create("CharacterSpeed"), characterSpeed);
            intValues.Put(ni.utils.str.Str.create("NewbieMode3StarsExtraTime"), newbieMode3StarsExtraTime);
            intValues.Put(ni.utils.str.Str.create("LevelCompletedEventDelay"), levelCompletedEventDelay);
            intValues.Put(ni.utils.str.Str.create("buyWorkerTime"), buyWorkerTime);
            intValues.Put(ni.utils.str.Str.create("GiftsAvailableFromLevel"), giftsAvailableFromLevel);
            intValues.Put(ni.utils.str.Str.create("ScienceAvailableFromLevel"), scienceAvailableFromLevel);
            intValues.Put(ni.utils.str.Str.create("ScienceItemCost_0"), scienceItemCost0);
            intValues.Put(ni.utils.str.Str.create("ScienceItemCost_1"), scienceItemCost1);
            intValues.Put(ni.utils.str.Str.create("ScienceItemCost_2"), scienceItemCost2);
            intValues.Put(ni.utils.str.Str.create("ScienceItemCost_3"), scienceItemCost3);
            intValues.Put(ni.utils.str.Str.create("ScienceItemCost_4"), scienceItemCost4);
            intValues.Put(ni.utils.str.Str.create("ScienceItemCost_5"), scienceItemCost5);
            intValues.Put(ni.utils.str.Str.create("ScienceItemCost_6"), scienceItemCost6);
            intValues.Put(ni.utils.str.Str.create("ScienceItemCost_7"), scienceItemCost7);
            intValues.Put(ni.utils.str.Str.create("ScienceItemCost_8"), scienceItemCost8);
            // Coeff keys go into floatValues to match their float fields, while the Delta keys
            // between them go into intValues.
            floatValues.Put(ni.utils.str.Str.create("ScienceItem0_Coeff"), scienceItem0Coeff);
            floatValues.Put(ni.utils.str.Str.create("ScienceItem1_Coeff"), scienceItem1Coeff);
            floatValues.Put(ni.utils.str.Str.create("ScienceItem2_Coeff"), scienceItem2Coeff);
            intValues.Put(ni.utils.str.Str.create("ScienceItem3_Delta"), scienceItem3Delta);
            intValues.Put(ni.utils.str.Str.create("ScienceItem4_Delta"), scienceItem4Delta);
            floatValues.Put(ni.utils.str.Str.create("ScienceItem5_Coeff"), scienceItem5Coeff);
            intValues.Put(ni.utils.str.Str.create("ScienceItem6_Delta"), scienceItem6Delta);
            intValues.Put(ni.utils.str.Str.create("ScienceItem7_Delta"), scienceItem7Delta);
            intValues.Put(ni.utils.str.Str.create("ScienceItem8_Delta"), scienceItem8Delta);
            intValues.Put(ni.utils.str.Str.create("levelInfoPopupShowTimeout"), levelInfoPopupShowTimeout);
            intValues.Put(ni.utils.str.Str.create("levelInfoPopupHideTimeout"), levelInfoPopupHideTimeout);
            intValues.Put(ni.utils.str.Str.create("levelInfoPopupUpdateTime"), levelInfoPopupUpdateTime);
            intValues.Put(ni.utils.str.Str.create("menuButtonInfoPopupShowTimeout"), menuButtonInfoPopupShowTimeout);
            intValues.Put(ni.utils.str.Str.create("menuButtonInfoPopupHideTimeout"), menuButtonInfoPopupHideTimeout);
            intValues.Put(ni.utils.str.Str.create("levelInfoPopupOffsetY"), levelInfoPopupOffsetY);
            intValues.Put(ni.utils.str.Str.create("mapInfoPopupShowTimeout"), mapInfoPopupShowTimeout);
            intValues.Put(ni.utils.str.Str.create("mapInfoPopupHideTimeout"), mapInfoPopupHideTimeout);
            intValues.Put(ni.utils.str.Str.create("mapInfoPopupOffsetY"), mapInfoPopupOffsetY);
            intValues.Put(ni.utils.str.Str.create("boosterInfoPopupLifetime"), boosterInfoPopupLifetime);
            intValues.Put(ni.utils.str.Str.create("timeToShowAchieveFoundPopup"), timeToShowAchieveFoundPopup);
            intValues.Put(ni.utils.str.Str.create("achieveTooltipOffsetY"), achieveTooltipOffsetY);
            intValues.Put(ni.utils.str.Str.create("maxWorkerIconsToShow"), maxWorkerIconsToShow);
            stringValues.Put(ni.utils.str.Str.create("default_CheckmarkTextKey"), defaultCheckmarkTextKey);
            stringValues.Put(ni.utils.str.Str.create("default_CheckmarkIconRes"), defaultCheckmarkIconRes);
            stringValues.Put(ni.utils.str.Str.create("default_WorkProgressTextKey"), defaultWorkProgressTextKey);
            stringValues.Put(ni.utils.str.Str.create("default_WorkProgressIconRes"), defaultWorkProgressIconRes);
            boolValues.Put(ni.utils.str.Str.create("changeTimeProgressbarColorOnStarsCheckpoints"), changeTimeProgressbarColorOnStarsCheckpoints);
        }

        /// <summary>
        /// The properties return the values cached at type initialization; editing the config file
        /// afterwards does not change them.
        /// </summary>
        public static int BoostersCount { get { return boostersCount; } }
        public static ni.utils.str.Str Comment { get { return comment; } }
        public static int BoosterWorkerAdd { get { return boosterWorkerAdd; } }
        public static ni.utils.str.Str WorkerMaName { get { return workerMaName; } }
        public static float WorkerSpeed { get { return workerSpeed; } }
        public static float CharacterSpeed { get { return characterSpeed; } }
        public static int NewbieMode3StarsExtraTime { get { return newbieMode3StarsExtraTime; } }
        public static int LevelCompletedEventDelay { get { return levelCompletedEventDelay; } }
        public static int BuyWorkerTime { get { return buyWorkerTime; } }
        public static int GiftsAvailableFromLevel { get { return giftsAvailableFromLevel; } }
        public static int ScienceAvailableFromLevel { get { return scienceAvailableFromLevel; } }
        public static int ScienceItemCost0 { get { return scienceItemCost0; } }
        public static int ScienceItemCost1 { get { return scienceItemCost1; } }
        public static int ScienceItemCost2 { get { return scienceItemCost2; } }
        public static int ScienceItemCost3 { get { return scienceItemCost3; } }
        public static int ScienceItemCost4 { get { return scienceItemCost4; } }
        public static int ScienceItemCost5 { get { return scienceItemCost5; } }
        public static int ScienceItemCost6 { get { return scienceItemCost6; } }
        public static int ScienceItemCost7 { get { return scienceItemCost7; } }
        public static int ScienceItemCost8 { get { return scienceItemCost8; } }
        public static float ScienceItem0Coeff { get { return scienceItem0Coeff; } }
        public static float ScienceItem1Coeff { get { return scienceItem1Coeff; } }
        public static float ScienceItem2Coeff { get { return scienceItem2Coeff; } }
        public static int ScienceItem3Delta { get { return scienceItem3Delta; } }
        public static int ScienceItem4Delta { get { return scienceItem4Delta; } }
        public static float ScienceItem5Coeff { get { return scienceItem5Coeff; } }
        public static int ScienceItem6Delta { get { return scienceItem6Delta; } }
        public static int ScienceItem7Delta { get { return scienceItem7Delta; } }
        public static int ScienceItem8Delta { get { return scienceItem8Delta; } }
        public static int LevelInfoPopupShowTimeout { get { return levelInfoPopupShowTimeout; } }
        public static int LevelInfoPopupHideTimeout { get { return levelInfoPopupHideTimeout; } }
        public static int LevelInfoPopupUpdateTime { get { return levelInfoPopupUpdateTime; } }
        public static int MenuButtonInfoPopupShowTimeout { get { return menuButtonInfoPopupShowTimeout; } }
        public static int MenuButtonInfoPopupHideTimeout { get { return menuButtonInfoPopupHideTimeout; } }
        public static int LevelInfoPopupOffsetY { get { return levelInfoPopupOffsetY; } }
        public static int MapInfoPopupShowTimeout { get { return mapInfoPopupShowTimeout; } }
        public static int MapInfoPopupHideTimeout { get { return mapInfoPopupHideTimeout; } }
        public static int MapInfoPopupOffsetY { get { return mapInfoPopupOffsetY; } }
        public static int BoosterInfoPopupLifetime { get { return boosterInfoPopupLifetime; } }
        public static int TimeToShowAchieveFoundPopup { get { return timeToShowAchieveFoundPopup; } }
        public static int AchieveTooltipOffsetY { get { return achieveTooltipOffsetY; } }
        public static int MaxWorkerIconsToShow { get { return maxWorkerIconsToShow; } }
        public static ni.utils.str.Str DefaultCheckmarkTextKey { get { return defaultCheckmarkTextKey; } }
        public static ni.utils.str.Str DefaultCheckmarkIconRes { get { return defaultCheckmarkIconRes; } }
        public static ni.utils.str.Str DefaultWorkProgressTextKey { get { return defaultWorkProgressTextKey; } }
        public static ni.utils.str.Str DefaultWorkProgressIconRes { get { return defaultWorkProgressIconRes; } }
        public static bool ChangeTimeProgressbarColorOnStarsCheckpoints { get { return changeTimeProgressbarColorOnStarsCheckpoints; } }

        /// <summary>
        /// Looks up a top-level key in the parsed config and converts its text to an int. A missing
        /// node, or one without a text value, logs the key and gives 0, whereas the float, bool and
        /// string helpers return their defaults without logging.
        /// </summary>
        private static int ReadInt(string key)
        {
            ni.utils.json.JSONNode node = config.getJSONNode(key);
            if (node == null || node.Value == null)
            {
                // Only the key text is logged, leaving one console line per int setting absent
                // from the config.
                UnityEngine.Debug.Log(key);
                return 0;
            }
            int value;
            // Only the out value is used; the success flag returned by TryParse is not checked.
            NIMathUtils.TryParse(node.Value, out value);
            return value;
        }

        /// <summary>
        /// Same lookup as ReadInt but parsed as a float, and a missing key gives 0f silently.
        /// </summary>
        private static float ReadFloat(string key)
        {
            ni.utils.json.JSONNode node = config.getJSONNode(key);
            if (node == null || node.Value == null)
            {
                return 0f;
            }
            float value;
            NIMathUtils.TryParse(node.Value, out value);
            return value;
        }

        private static bool ReadBool(string key)
        {
            ni.utils.json.JSONNode node = config.getJSONNode(key);
            if (node == null || node.Value == null)
            {
                return false;
            }
            // bool.Parse accepts only true or false, case-insensitively and with surrounding
            // whitespace allowed, and throws FormatException for any other text.
            return bool.Parse(node.Value.ToLower());
        }

        /// <summary>
        /// Wraps the node text in a Str; a missing key gives null rather than an empty Str, and
        /// that null is what the static constructor stores in stringValues.
        /// </summary>
        private static ni.utils.str.Str ReadString(string key)
        {
            ni.utils.json.JSONNode node = config.getJSONNode(key);
            if (node == null || node.Value == null)
            {
                return null;
            }
            return ni.utils.str.Str.create(node.Value);
        }

        /// <summary>
        /// Wraps the key with Str.create and defers to the Str overload, so the lookup relies on
        /// how LookupMap matches Str keys; the other string overloads below work the same way.
        /// </summary>
        public static int GetInt(string key)
        {
            return GetInt(ni.utils.str.Str.create(key));
        }

        /// <summary>
        /// A key that was never registered gives 0, LookupMap.Get's default.
        /// </summary>
        public static int GetInt(ni.utils.str.Str key)
        {
            return intValues.Get(key);
        }

        public static float GetFloat(string key)
        {
            return GetFloat(ni.utils.str.Str.create(key));
        }

        /// <summary>
        /// Int-typed keys such as ScienceItem3_Delta are absent here; only WorkerSpeed,
        /// CharacterSpeed and the four Coeff keys are stored in floatValues.
        /// </summary>
        public static float GetFloat(ni.utils.str.Str key)
        {
            return floatValues.Get(key);
        }

        public static bool GetBool(string key)
        {
            return GetBool(ni.utils.str.Str.create(key));
        }

        /// <summary>
        /// Only changeTimeProgressbarColorOnStarsCheckpoints is registered in boolValues.
        /// </summary>
        public static bool GetBool(ni.utils.str.Str key)
        {
            return boolValues.Get(key);
        }

        public static ni.utils.str.Str GetString(string key)
        {
            return GetString(ni.utils.str.Str.create(key));
        }

        /// <summary>
        /// Registered keys are comment, WorkerMAName and the four default_ entries; a key whose
        /// config entry was missing maps to null.
        /// </summary>
        public static ni.utils.str.Str GetString(ni.utils.str.Str key)
        {
            return stringValues.Get(key);
        }
    }
}
