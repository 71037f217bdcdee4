/*
 * Event payloads for boosters. BoosterEvent carries a booster name and two flags,
 * BoosterAvailableEvent carries no data, and BoosterAddEvent pairs a booster name with an integer
 * group.
 */
using ni.events;
using ni.utils.str;

namespace ni.game.gameresources.events
{
    public class BoosterEvent : AbstractEvent
    {
        #region Methods

        #region Constructors

        /// <summary>
        /// Both flags default to true, so a caller passing only the name gets a booster that is
        /// started and used.
        /// </summary>
        public BoosterEvent(Str boosterName, bool isStarted = true, bool isBoosterUsed = true)
        {
            this.boosterName = boosterName;
            this.isStarted = isStarted;
            this.isBoosterUsed = isBoosterUsed;
        }

        /// <summary>
        /// Matches when the given action equals boosterName under Str's == operator. The flags play
        /// no part in the match.
        /// </summary>
        public bool check(Str action) { return boosterName == action; }
        #endregion

        #endregion

        #region Members

        public readonly Str boosterName = Str.Empty;
        public bool isStarted;
        public bool isBoosterUsed;
        #endregion
    }

    public class BoosterAvailableEvent : AbstractEvent
    {
    }

    public class BoosterAddEvent : AbstractEvent
    {
        #region Methods

        #region Constructors

        /// <summary>
        /// The group is stored as given; nothing here limits its range.
        /// </summary>
        public BoosterAddEvent(Str boosterName, int group)
        {
            this.boosterName = boosterName;
            this.group = group;
        }

        #endregion

        #endregion
        #region Members

        public Str boosterName = Str.Empty;
        public int group;
        #endregion
    }
}
