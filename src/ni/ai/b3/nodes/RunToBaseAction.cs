using System.Collections.Generic;
using App.Editor.Events;
using ni.game.logic;
using ni.game.logic.workqueue;
using ni.game.units;
using ni.utils.str;

namespace ni.ai.b3.nodes
{
	/// <summary>
	/// Sends the worker along the spot graph to the dot of its base, with the run animation.
	/// On arrival the worker is parked at the base, which frees it for the next job.
	/// </summary>
	public class RunToBaseAction : Node
	{
		public RunToBaseAction() : base("RunToBaseAction")
		{
		}

		public override NodeResult doJob(Entity entity, Blackboard blackboard, NodeResult childResult = NodeResult.Running)
		{
			FeatureCallbacks callbacks = entity.GetComponent<FeatureCallbacks>(FeatureCallbacks.TypeIndex);
			WorkComponent work = entity.GetComponent<WorkComponent>(WorkComponent.TypeIndex);
			if (callbacks == null || callbacks.descriptor == null || work == null)
			{
				return NodeResult.Failure;
			}
			Str role = callbacks.descriptor.getRole();
			WorkerBaseFeature workerBase = work.workerBase;
			if (workerBase == null)
			{
				List<WorkerBaseFeature> bases = UnitWorkQueue.getWorkerBases(role);
				if (bases == null || bases.Count == 0)
				{
					return NodeResult.Failure;
				}
				workerBase = bases[0];
			}
			work.workCanceled = false;

			UnitsManager.sendCharacterToBase(entity, workerBase.myWorkerBaseEntity, Str.create(workerBase.myDot));

			MeshAnimationState animation = entity.GetComponent<MeshAnimationState>(MeshAnimationState.TypeIndex);
			if (animation != null && animation.meshAnimator != null)
			{
				Str runSequence = SystemStrings.str_run0;
				if (work.workRequest != null && !Str.isNullOrEmpty(work.workRequest.getActorData(role, 0).myActorRunSequence))
				{
					runSequence = work.workRequest.getActorData(role, 0).myActorRunSequence;
				}
				animation.meshAnimator.setActive(true);
				animation.meshAnimator.setSequence(runSequence, false);
			}

			SpotPathState pathState = entity.GetComponent<SpotPathState>(SpotPathState.TypeIndex);
			pathState.onArrive = delegate
			{
				// A worker freed after its job sits in the out-of-base free set; it leaves both free
				// sets here so parking counts it once, at base.
				UnitWorkQueue.busyWorker(role, entity);
				UnitWorkQueue.parkWorkerAtBase(entity);
			};
			return NodeResult.Success;
		}
	}
}
