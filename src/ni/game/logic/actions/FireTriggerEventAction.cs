/*
 * Raises a TriggerCompletedEvent carrying the configured event name and message, queued on the
 * primary ticker with zero delay when the conditions hold. complete is called at once either way,
 * so the chain moves on before the event fires.
 */
namespace ni.game.logic.actions
{
	using ni.game.logic.features;
	using System;
	using App.Editor.Events;
	using App.Jobs;
	/// <summary>
	/// 
	/// Action for fire a Global event with message ("EVENT","MESSAGE")
	/// 
	/// </summary>
	public class FireTriggerEventAction : ActionBase
	{
		string myEvent;
		string myMessage;
		public FireTriggerEventAction() : base()
		{

		}

		public override ActionBase createInstance ()
		{
			return new FireTriggerEventAction (){ 
				myEvent = myEvent,
				myMessage = myMessage
			};
		}

		public override void loadFromJson (ni.serialization.JsonSerializer actionJson)
		{
			base.loadFromJson (actionJson);
			// Both keys default to empty strings, so a missing key yields an event with empty text
			// rather than null.
			myEvent = actionJson.getString ("event", string.Empty);
			myMessage = actionJson.getString ("message", string.Empty);
		}
		public override void process (FeatureBase feature, Entity entity, Callback complete)
		{
			base.process (feature, entity, complete);
			if(checkAllConditions (entity))
			{
				GameContext.PrimaryTicker.Add (0, new JobCallback(() => {GameContext.Events.fireEvent<TriggerCompletedEvent> (new TriggerCompletedEvent (myEvent, myMessage));}), "FireTriggerEventAction", false, 0);
			}

			complete();
		}
	}
}
