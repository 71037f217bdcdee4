/*
 * Holds the action chain by calling complete only after a delay on the secondary ticker, either
 * fixed or randomised by deltaTime. When the conditions fail, complete runs at once.
 */
namespace ni.game.logic.actions
{
	using ni.game.logic.features;
	using System;
	using App.Editor.Events;
	using App.Jobs;
	/// <summary>
	/// 
	/// Action Delay
	/// 
	/// Постановка действий на паузу
	/// 
	/// </summary>
	public class DelayAction : ActionBase
	{

		int myTime;
		int myDeltaTime;

		/// <summary>
		/// time sets the delay when the action is built in code; loadFromJson overwrites it.
		/// </summary>
		public DelayAction (int time = 0) : base ()
		{
			myTime = time;
		}

		public override ActionBase createInstance ()
		{
			return new DelayAction ();
		}

		public override void loadFromJson (ni.serialization.JsonSerializer actionJson)
		{
			base.loadFromJson (actionJson);
			myTime = actionJson.getInt ("time", 0);
			myDeltaTime = actionJson.getInt ("deltaTime", 0);
		}

		public override void process (FeatureBase feature, Entity entity, Callback complete)
		{
			base.process (feature, entity, complete);
			if(checkAllConditions (entity))
			{
				if(myDeltaTime != 0)
				{
					// The delay is drawn between time - deltaTime and time + deltaTime; for
					// example, time 1000 and deltaTime 200 give 800 to 1200.
					GameContext.SecondaryTicker.AddRandomDelay (myTime - myDeltaTime, myTime + myDeltaTime, new JobCallback (() => {
						complete ();
					}), "delayAction");
				}
				else
				{
					GameContext.SecondaryTicker.Add (myTime, new JobCallback (() => {
						complete ();
					}), "delayAction", false, 0);
				}
			}
			else 
			{
				complete ();
			}

		}

	}
}
