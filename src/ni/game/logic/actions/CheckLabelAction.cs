/*
 * Runs nested actions on a target entity only when that target is alive and tagged with myLabel.
 * The target is chosen as in CheckBlackboardAction: this entity, or in byVar mode an entity stored
 * in its WorkDataComponent under myVar. The nested actions receive the completion callback; in
 * every other case complete is called directly.
 */
namespace ni.game.logic.actions
{
	using Alignments;
	using App.Editor.Events;
	using App.Jobs;
	using ni.game.logic.features;
	using ni.serialization;
	using ni.utils;
	using ni.utils.str;
	using Serialization.Values;
	using System;
	
	public class CheckLabelAction : ActionBase
	{
		private Str myVar;
		
		private Str myActionTarget;
		
		private Str myLabel;
		
		private ActionList<ActionBase> myActions = new ActionList<ActionBase>(8);
		
		public CheckLabelAction()
		{
		}

		public override ActionBase createInstance()
		{
			return new CheckLabelAction();
		}

		public override void loadFromJson(JsonSerializer actionJson)
		{
			base.loadFromJson(actionJson);
			
			this.myVar = actionJson.getStr("var");
			this.myActionTarget = actionJson.getStr("actionTarget");
			this.myLabel = actionJson.getStr("label");
			JsonSerializer.Array arrayActions = actionJson.getArray("actions");
			if (arrayActions != null)
			{
				for (int i = 0; i < arrayActions.size(); i++)
				{
					var action = arrayActions.getItem(i);
					this.myActions.Add(ActionFabric.loadFromJson(action));
				}
			}
		}
		
		public override void process(FeatureBase feature, Entity entity, Callback complete)
		{
			base.process(feature, entity, complete);		
			
			if (!EntityUtils.isEntityValid(entity))
			{
				complete();
				return;
			}
			
			if(this.checkAllConditions(entity))
			{		
				Entity referenceObjectEntity = null;
				
				if (this.myActionTarget == SystemStrings.str_byVar)
				{
					// A missing WorkDataComponent, or a stored value that is not an Entity, leaves
					// the target null, so the nested actions are skipped.
					var refsHolder = entity.GetComponent<WorkDataComponent>(WorkDataComponent.TypeId);
					if (refsHolder != null)
					{
						referenceObjectEntity = refsHolder.data.Get(this.myVar) as Entity;
					}
				}
				else
				{
					referenceObjectEntity = entity;
				}
				
				if((referenceObjectEntity != null) && referenceObjectEntity.isAlive() && 
				   EntityTagger.IsTagged(referenceObjectEntity, this.myLabel))
				{
					// processAllActions takes over complete, hence the early return.
					ActionBase.processAllActions(feature, this.myActions, referenceObjectEntity, complete);
					return;
				}
			}
			
			complete();
		}

	}
}
