/*
 * Fires one of three game events, chosen by the configured event name, when the action's
 * conditions hold. loadFromJson fills the event name and two parameters. process reads them inside
 * a job queued on the primary ticker with zero delay, so the event is raised after complete has
 * already been called.
 */
namespace ni.game.logic.actions
{
    using ni.game.gameresources.events;
    using ni.game.logic.features;
    using System;
    using ni.utils.str;
    using ni.utils.math;
    using App.Editor.Events;
    using App.Jobs;

    public class FireEventAction : ActionBase
	{
		/// <summary>
		/// Selects the switch branch in the queued job; a name that matches no case makes the job
		/// do nothing.
		/// </summary>
		string myEvent;
		Str myParameter1;
		string myParameter2;

		public FireEventAction(): base()
		{
		}

		public override ActionBase createInstance ()
		{
			return new FireEventAction (){ 
				myEvent = myEvent
			};
		}

		public override void loadFromJson (ni.serialization.JsonSerializer actionJson)
		{
			base.loadFromJson (actionJson);
			myEvent = actionJson.getString ("event", string.Empty);
			myParameter1 = actionJson.getStr ("parameter1");
			myParameter2 = actionJson.getString ("parameter2", string.Empty);

		}
		public override void process (FeatureBase feature, Entity entity, Callback complete)
		{
			if(checkAllConditions (entity))
			{
				GameContext.PrimaryTicker.Add (0, new JobCallback(() => { 
					switch (myEvent)
					{
					case "ActionEvent":
					GameContext.Events.fireEvent<ActionEvent>(arg: new ActionEvent(name : myParameter1.String));
					break;

					case "BoosterEvent":

						bool isBooster;

						// parameter2 is parsed as a bool; if parsing fails, for example on an
						// empty string, the booster event is fired with true instead.
						if (NIMathUtils.TryParse (myParameter2, out isBooster)) {
							GameContext.Events.fireEvent<BoosterEvent> (new BoosterEvent (myParameter1, isBooster, true));
						} else {
							GameContext.Events.fireEvent<BoosterEvent> (new BoosterEvent (myParameter1, true, true));
						}

						break;

					case "BoosterAddEvent":

						int boosterCount;
						// Unlike the booster case, a count that fails to parse fires no event at
						// all.
						if (NIMathUtils.TryParse(myParameter2, out boosterCount)) {
							GameContext.Events.fireEvent<BoosterAddEvent> (new BoosterAddEvent (myParameter1, boosterCount));
						}
						break;
					}
				}), "FireEventAction", false, 0);
			}
			complete();
		}
	}
}
