using App.Editor.Events;
using ni.utils.str;

namespace ni.ai.b3.nodes
{
	/// <summary>
	/// With play set, switches the actor's animator to the sequence named by the blackboard's
	/// string variable and lets it run; without it, asks the animator to stop.
	/// </summary>
	public class SetAnimation : Node
	{
		public SetAnimation(Str sequenceVar, bool play) : base("SetAnimation")
		{
			this.mySequenceVar = sequenceVar;
			this.myPlay = play;
		}

		public override NodeResult doJob(Entity entity, Blackboard blackboard, NodeResult childResult = NodeResult.Running)
		{
			StopHandlerComponent stopHandler = entity.GetComponent<StopHandlerComponent>(StopHandlerComponent.TypeId);
			if (!this.myPlay)
			{
				if (stopHandler != null)
				{
					stopHandler.StopWithCallback(null);
				}
				return NodeResult.Success;
			}
			if (this.mySequenceVar != null)
			{
				string sequence = blackboard.getStringVar(this.mySequenceVar);
				MeshAnimationState animation = entity.GetComponent<MeshAnimationState>(MeshAnimationState.TypeIndex);
				if (!string.IsNullOrEmpty(sequence) && animation != null && animation.meshAnimator != null)
				{
					animation.meshAnimator.setSequence(Str.create(sequence), false);
				}
			}
			if (stopHandler != null)
			{
				stopHandler.Play();
			}
			return NodeResult.Success;
		}

		private Str mySequenceVar;

		private bool myPlay;
	}
}
