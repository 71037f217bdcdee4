/*
 * Groups conditions so that a trigger acts only when all of them pass. Each Condition adds itself
 * to its block when it is constructed. A trigger calls its own Condition's checkAllConditions,
 * which evaluates the whole block.
 */
using System.Collections.Generic;

using ni.utils.str;
using App.Jobs;

namespace ni.game.logic.features
{
    public class ConditionBlock
    {
        public readonly List<Condition> myConditions = new List<Condition>();

        //---------------------------------------------------------------------
        public bool checkAllConditions()
        {
            // Stops at the first failing condition, so later delegates are not run for that check;
            // an empty block passes.
            for (int cIdx = 0; cIdx < myConditions.Count; ++cIdx)
            {
                Condition condition = myConditions[cIdx];
                if (condition.check() == false)
                {
                    return false;
                }
            }

            return true;
        }

    }

    public class Condition
    {
        /// <summary>
        /// True only while this condition's own checkAllConditions is running; the default check
        /// returns it.
        /// </summary>
        private bool context = false;
        public readonly ConditionDelegate check;
        private readonly ConditionBlock myConditionBlock;

        public Str type;

        //---------------------------------------------------------------------
        public Condition(ConditionBlock conditionBlock, ConditionDelegate checkDelegate = null)
        {
            myConditionBlock = conditionBlock;
            myConditionBlock.myConditions.Add(this);

            if (checkDelegate != null)
            {
                check = checkDelegate;
            }
            else
            {
                // The default check passes only during its own trigger's evaluation, so a block
                // holding two default conditions never passes from either trigger.
                check = () =>
                {
                    return context;
                };
            }
        }

        //---------------------------------------------------------------------
        public bool checkAllConditions()
        {
            context = true;
            bool result = myConditionBlock.checkAllConditions();
            context = false;
            return result;
        }
    }
}
