/*
 * Builds the unit behaviour trees and registers each one with AIEngine under a SystemStrings key.
 * SetB3 nodes at the ends of sequences name another registered key, which chains the trees. For
 * example, runToBase sets str_runToBase, and that tree tries runToWorkSwitch, which sets
 * str_runToWork.
 */
using ni.ai.b3;
using ni.ai.b3.nodes;
using ni.game.logic;
using ni.utils.str;
using Serialization.Values;

namespace egypt.ai
{
    public class EgyptAI
    {
        public EgyptAI()
        {
        }

        public static void initAI()
        {
            // This succeeds only while str_IsRunningToWork is set and the unit is at its place.
            // Clearing the flag makes later ticks fail at the first check until the flag is set
            // again.
            Node returnToBaseSwitchT = new Sequence(string.Empty,
                new IfBoolVar(SystemStrings.str_IsRunningToWork),
                new IfAtPlace(),
                new SetBoolVar(SystemStrings.str_IsRunningToWork, false)
                );

            Node returnToBaseSwitch = new Sequence(
                string.Empty,
                new IfReturnToBase(),
                new SetB3(AIEngine.myLookupTable, SystemStrings.str_returnToBaseSwitch));

            // This single instance is reused in alwaysDo, in runToBaseStraight and as the whole
            // str_idle tree, so editing it changes all three.
            Node runToWorkSwitch = new Sequence(
                string.Empty,
                new RunToWorkAction(),
                new BoolRunningChecker(),
                new SetB3(AIEngine.myLookupTable, SystemStrings.str_runToWork));

            Node alwaysDo = new Sequence(string.Empty,
                new AlwaysSuccess(runToWorkSwitch));

            // When the str_actorBagOnFinish check fails, alwaysDo runs runToWorkSwitch.
            // AlwaysSuccess then keeps a failure of that branch from failing the selector.
            Node doAfterTreeDone = new Selector(string.Empty, new IfBoolVar(SystemStrings.str_actorBagOnFinish), alwaysDo);

            Node RunToBasePathFinding = new Sequence(string.Empty,
                new UnitWorkNode(),
                new DoWorkerActions(),
                new SetAnimation(SystemStrings.str_actorSequenceOnFinish, true),
                doAfterTreeDone
                );

            Node returnToBaseSwitchTPathFinding = new Sequence(string.Empty,
                returnToBaseSwitchT,
                RunToBasePathFinding,
                new SetB3(AIEngine.myLookupTable, SystemStrings.str_returnToBaseSwitch));

            /*Selector for the return to Base variant*/
            Node runToWork = new Selector(string.Empty, returnToBaseSwitch, returnToBaseSwitchTPathFinding);

            Node runToBase = new Sequence(string.Empty,
                new RunToBaseAction(),
                new SetB3(AIEngine.myLookupTable, SystemStrings.str_runToBase));

            // This fallback runs when runToWorkSwitch fails. At the place it clears the animation
            // and, once ReachedOrZeroSpeed succeeds, switches to str_idle.
            Node runToBaseSet =
                new Sequence(string.Empty,
                    new IfAtPlace(),
                    new SetAnimation(null, false),
                    new ReachedOrZeroSpeed(),
                    new SetB3(AIEngine.myLookupTable, SystemStrings.str_idle));

            Node runToBaseStraight = new Selector(string.Empty, runToWorkSwitch, runToBaseSet);

            /*Switches*/
            AIEngine.addBTree(SystemStrings.str_returnToBaseSwitch, runToBase);
            // Each key here must match the one its SetB3 uses; for example, str_returnToBaseSwitch
            // resolves to runToBase.
            AIEngine.addBTree(SystemStrings.str_runToWork, runToWork);
            AIEngine.addBTree(SystemStrings.str_runToBase, runToBaseStraight);
            AIEngine.addBTree(SystemStrings.str_idle, runToWorkSwitch);
            AIEngine.addBTree(SystemStrings.str_emptyBrain, new EmptyNode());

            // This runs the actions stored under "actionsAtPlace" and then switches to
            // str_emptyBrain, whose EmptyNode tree sets no further key.
            Node returnToBase = new Sequence(string.Empty,
                new IfAtPlace(),
                new DoActionsFromBlackboard(Str.create("actionsAtPlace")),
                new SetB3(AIEngine.myLookupTable, SystemStrings.str_emptyBrain));


            AIEngine.addBTree(SystemStrings.str_pathFollowing, returnToBase);
        }
    }
}
