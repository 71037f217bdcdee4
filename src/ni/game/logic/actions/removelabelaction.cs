/*
 * Removes a tag from an entity through its EntityTagger. The target is either the entity itself
 * or, when actionTarget is byVar, an entity stored in its WorkDataComponent under the var key. A
 * missing component, value or tagger ends quietly, and complete is called on every path.
 */
namespace ni.game.logic.actions
{
	using ni.game.logic.features;
	using System;
	using App.Editor.Events;
	using App.Jobs;
	using ni.utils;
	using ni.utils.str;
	using Serialization.Values;
	/// <summary>
	/// 
	/// Action "RemoveLabel"
	/// 
	/// Удаление лабела.
	/// 
	/// </summary>
	public class RemoveLabelAction : ActionBase
	{
		Str myVar;
		Str myActionTarget;
		Str myLabel;

		public RemoveLabelAction () : base()
		{}

		public override ActionBase createInstance ()
		{
			return new RemoveLabelAction ();
		}

		public override void loadFromJson (ni.serialization.JsonSerializer actionJson)
		{
			base.loadFromJson (actionJson);
			myVar = actionJson.getStr ("var");
			myActionTarget = actionJson.getStr ("actionTarget");
			myLabel = actionJson.getStr ("label");
		}

		public override void process (FeatureBase feature, Entity entity, Callback complete)
		{
			base.process (feature, entity, complete);
			if(!EntityUtils.isEntityValid(entity))
			{
				complete();
				return;
			}

			if(checkAllConditions (entity))
			{
				Entity targetEntity = null;
				// Any actionTarget other than byVar, including a missing one, targets the given
				// entity.
				if(myActionTarget == SystemStrings.str_byVar )
				{
					WorkDataComponent component = entity.GetComponent<WorkDataComponent> (WorkDataComponent.TypeId);

					if(component != null ) {
						// A stored value that isn't an Entity becomes null, and nothing is
						// removed.
						targetEntity = component.data.Get(myVar) as Entity;
					}
				}
				else 
				{
					targetEntity = entity;
				}
				if (targetEntity != null)
				{
					var labelComponent = targetEntity.GetComponent<EntityTagger>(EntityTagger.TypeIndex);
					if(labelComponent != null)
					{
						labelComponent.RemoveTag(targetEntity, myLabel);
					}
				}
			}

			complete();
		}
	}
}
