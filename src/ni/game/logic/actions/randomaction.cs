/*
 * Runs one randomly chosen sub-action, loaded from the actions array through ActionFabric, and
 * passes its own complete callback on, so the chain continues when that sub-action finishes. If
 * the conditions fail, complete runs at once.
 */
namespace ni.game.logic.actions
{
	using System;
	using Alignments;
	using App.Editor.Events;
	using App.Jobs;
	using ni.game.logic.features;
	using ni.utils.math;
	using ni.serialization;
	/// <summary>
	/// 
	/// Action Random (Choses and execute random action)
	/// 
	/// </summary>
	public class RandomAction : ActionBase
	{

		ActionList<ActionBase> myActions = new ActionList<ActionBase> (8);

		public RandomAction () : base()
		{}

		public override ActionBase createInstance ()
		{
			return new RandomAction ();
		}

		public override void loadFromJson (ni.serialization.JsonSerializer actionJson)
		{
			base.loadFromJson (actionJson);
			var subActions = actionJson.getArray ("actions");
			if (subActions != null)
			{
				for(int i = 0; i < subActions.size(); i++)
				{
					var subActionJson = subActions.getItem(i);
					// Each array item is a full action definition, built by ActionFabric.
					myActions.Add(ActionFabric.loadFromJson(subActionJson));
				}
			}
		}

		public override void process (FeatureBase feature, Entity entity, Callback complete)
		{
			base.process (feature, entity, complete);
			if(checkAllConditions (entity))
			{
				int randomIndex = NIMathUtils.randomNormal(0, myActions.GetCount());
				myActions.GetAt(randomIndex).process (feature:feature, entity:entity, complete:complete);
			}
			else
			{
				complete ();
			}
		}

	}
}
