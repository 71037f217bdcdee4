/*
 * Behaviour-tree node that writes its constructor flag into the entity's SpotPathState.isCompleted
 * and returns Success immediately, so it never stays Running.
 */
namespace Serialization.Values
{
    using ni.ai.b3;
    using ni.game.logic.features;
    using ni.utils;
    using App.Editor.Events;

    public class SetFollowFlagNode : ni.ai.b3.Node
    {
        private bool myFlag;

        public SetFollowFlagNode(bool flag)
            : base("SetFollowFlag")
        {
            this.myFlag = flag;
        }

        public override ni.ai.b3.NodeResult doJob(Entity e, ni.ai.b3.Blackboard blackboard, ni.ai.b3.NodeResult result = ni.ai.b3.NodeResult.Running)
        {
            SpotPathState spotPathState = e.GetComponent<SpotPathState>(SpotPathState.TypeIndex);
            spotPathState.isCompleted = this.myFlag;
            return ni.ai.b3.NodeResult.Success;
        }
    }
}
