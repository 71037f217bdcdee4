/*
 * Plays occasional idle animations on a parked entity and returns it to a base animation. bind
 * starts one self-rescheduling random-delay job per configured animation, stored in the entity's
 * work data under that animation's key. When it fires, each job checks that the base animation is
 * running and the worker is parked, switches to the idle animation through the stop handler, and
 * always schedules its next run. unbind cancels these jobs and the pending return job.
 */
using App.Jobs;
using App.Editor.Events;
using ni.serialization;
using ni.utils.str;
using Alignments;
using Serialization.Values;

namespace ni.game.logic.features;

public class IdleAnimationFeature : FeatureBase
{
	public class Animation
	{
		public Str name;

		public int idleTime;

		public Str animId;

		public int rMin;

		public int rMax;
	}

	private static readonly Str cancelIdle = Str.create("cancelIdle");

	private Str myBaseAnimation;

	private bool mySkipBaseIn;

	private ActionList<Animation> myAnimations = new ActionList<Animation>(8);

	public IdleAnimationFeature()
	{
	}

	public override void loadFromJson(JsonSerializer json)
	{
		base.loadFromJson(json);
		myBaseAnimation = json.getStr("base");
		mySkipBaseIn = json.getBool("skipBaseIn", defaultValue: false);
		var array = json.getArray("animations");
		if (array != null)
		{
			for (var i = 0; i < array.size(); i++)
			{
				var item = array.getItem(i);
				var animation = new Animation();
				// The key depends only on the position in the list, so it is unique within one
				// feature, and it is also passed to the ticker with the job.
				animation.animId = Str.create("idleAnim." + i);
				animation.name = item.getStr("name");
				animation.idleTime = item.getInt("idleTime");
				animation.rMin = item.getInt("randMin");
				animation.rMax = item.getInt("randMax");
				myAnimations.Add(animation);
			}
		}
	}

	private void queue(Entity entity, MeshAnimationState mac, Animation animation, WorkDataComponent bbc)
	{
		Job job = GameContext.SecondaryTicker.AddRandomDelay(animation.rMin, animation.rMax, delegate
		{
			if (mac.meshAnimator.getCurrentSequenceName() == myBaseAnimation && entity.GetComponent<WorkDataComponent>(WorkDataComponent.TypeId).data.Get(SystemStrings.str_worker_parked) != null)
			{
				var deltaTimeUpdaterComponent = entity.GetComponent<StopHandlerComponent>(StopHandlerComponent.TypeId);
				deltaTimeUpdaterComponent.StopWithCallback(delegate
				{
					mac.meshAnimator.setSequence(animation.name);
					deltaTimeUpdaterComponent.Play();
				});
				// With a positive idleTime, a one-shot job returns to the base animation after
				// that time, but only if this idle animation is still playing. With zero or less,
				// the return happens when the animation ends.
				if (animation.idleTime > 0)
				{
					var cancelJob = GameContext.SecondaryTicker.Add(animation.idleTime, delegate
					{
						if (mac.meshAnimator.getCurrentSequenceName() == animation.name)
						{
							deltaTimeUpdaterComponent.StopWithCallback(delegate
							{
								mac.meshAnimator.setSequence(myBaseAnimation, mySkipBaseIn);
								deltaTimeUpdaterComponent.Play();
							});
						}
					}, "cancelIdleAnimation", repeatable: false, 0);
					// All animations share this key, so only the most recent return job is kept
					// for unbind to cancel.
					bbc.data.Put(cancelIdle, cancelJob);
				}
				else
				{
					mac.meshAnimator.setEndAnimationHook(delegate
					{
						mac.meshAnimator.setSequence(myBaseAnimation, mySkipBaseIn);
					});
				}
			}
			queue(entity, mac, animation, bbc);
		}, animation.animId.String);
		// Any job already stored for this animation is cancelled before it is replaced, so calling
		// bind twice still leaves one pending chain per animation.
		if (bbc.data.Get(animation.animId) is Job previousJob)
		{
			GameContext.SecondaryTicker.Cancel(previousJob);
		}
		bbc.data.Put(animation.animId, job);
	}

	public override void bind(Entity entity)
	{
		base.bind(entity);
		var mAC = entity.GetComponent<MeshAnimationState>(MeshAnimationState.TypeIndex);
		var bbc = entity.GetComponent<WorkDataComponent>(WorkDataComponent.TypeId);
		for (var i = 0; i < myAnimations.GetCount(); i++)
		{
			var animation = myAnimations.GetAt(i);
			queue(entity, mAC, animation, bbc);
		}
	}

	public override void unbind(Entity entity)
	{
		var blackboardComponent = entity.GetComponent<WorkDataComponent>(WorkDataComponent.TypeId);
		for (var i = 0; i < myAnimations.GetCount(); i++)
		{
			var animation = myAnimations.GetAt(i);
			if (blackboardComponent.data.Get(animation.animId) is Job job)
			{
				GameContext.SecondaryTicker.Cancel(job);
				blackboardComponent.data.Remove(animation.animId);
			}
		}
		if (blackboardComponent.data.Get(cancelIdle) is Job cancelJob)
		{
			GameContext.SecondaryTicker.Cancel(cancelJob);
			blackboardComponent.data.Remove(cancelIdle);
		}
		base.unbind(entity);
	}
}
