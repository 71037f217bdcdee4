/*
 * Delays an action by a timed job while firing start and finish events, which observers use to
 * show a progress bar. The job is stored on the entity's blackboard so other code can find it
 * through getProgressbarJob.
 */
using ni.game.based;
using ni.events;
using ni.game;
using ni.game.logic.features;
using ni.serialization;
using ni.utils;
using ni.utils.calc;
using ni.utils.math;
using ni.utils.str;
using App.Cheats;
using App.Editor.Events;
using App.Jobs;
using UnityEngine;

namespace ni.game.logic.actions
{
    public class DelayProgressbarAction : ActionBase
    {
        public static readonly Str str_delayProgressbarJob = Str.create("delayProgressbarJob");
		public static readonly Str str_delayProgressbarArg1 = Str.create("delayProgressbarArg1");
		public static readonly Str str_delayProgressbarArg2 = Str.create("delayProgressbarArg2");

        public DelayProgressbarAction (int time = 0)
		{
            myTime = time;
		}

		public override ActionBase createInstance ()
		{
            return new DelayProgressbarAction(0);
		}

		//Get
		public Str getArg1()
		{
			return myArg1;
		}

		public Str getArg2()
		{
			return myArg2;
		}

		public override void loadFromJson (JsonSerializer actionJson)
		{
			base.loadFromJson (actionJson);

            // A named constant from the boot manager takes precedence over the literal "time",
            // which defaults to 0.
            string timeConstant = actionJson.getString("timeConstant", string.Empty);
            if (!string.IsNullOrEmpty(timeConstant))
            {
                myTime = GameContext.BootManager().getIntSourceConstant(timeConstant);
            }
            else
            {
                myTime = actionJson.getInt("time", 0);
            }

			myArg1 = actionJson.getStr ("arg1");
			myArg2 = actionJson.getStr ("arg2");
		}

		public override void process (FeatureBase feature, Entity entity, Callback complete)
        {
            base.process(feature, entity, complete);

            // If the conditions fail, no event is fired and no job is stored; the action just
            // completes.
            if( checkAllConditions( entity ) )
            {
                Job delayJob = null;

                // With zero or negative time no job is scheduled and the action completes at once.
                if (myTime > 0)
                {
                    // When the job fires, the blackboard entry is cleared first, then the finish
                    // event is fired with isStarted false, then complete is called.
                    delayJob = GameContext.SecondaryTicker.Add(myTime, delegate {
                        //Remove progress job.
                        EntityUtils.setBlackboardValue(entity, str_delayProgressbarJob, null);

                        GameContext.Events.fireEvent(new DelayProgressbarEvent(entity, false, this));

                        complete();
                    }, "DelayProgressbarJob");
                }
                else
                {
                    complete();
                    return;
                }

                // The job is stored after being scheduled, so getProgressbarJob can return it
                // while the delay is running.
                setProgressbarJob(entity, delayJob);
                    
                //Show progress bar icon.
                GameContext.Events.fireEvent(new DelayProgressbarEvent(entity, true, this));
            }
            else
            {
                complete();
            }
        }

        public static Job getProgressbarJob(Entity entity)
        {
            return EntityUtils.getObjectFromBlackboard(entity, str_delayProgressbarJob) as Job;
        }

        /// <summary>
        /// Passing null clears the entry, as the job's own callback does.
        /// </summary>
        public static void setProgressbarJob(EntityBase entity, Job progressbarJob)
        { 
            EntityUtils.setBlackboardValue(entity, str_delayProgressbarJob, progressbarJob);
        }

        int myTime;
        Str myArg1;
        Str myArg2;
	}

    /// <summary>
    /// Fired with myIsStarted true when the delay begins and false when it ends; myAction gives
    /// listeners access to the action's arguments.
    /// </summary>
    public class DelayProgressbarEvent : AbstractEvent
    {
        public readonly Entity myEntity;
        public readonly bool myIsStarted;
        public readonly DelayProgressbarAction myAction;

        public DelayProgressbarEvent(Entity entity, bool isStarted, DelayProgressbarAction action)
        {
            myEntity = entity;
            myIsStarted = isStarted;
            myAction = action;
        }
    }
}
