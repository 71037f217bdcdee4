/*
 * Runs a list of nested actions on a target entity, optionally first removing a key from that
 * target's blackboard data. The target is the entity itself or, in byVar mode, an entity stored in
 * its WorkDataComponent under myVar. The nested actions receive the completion callback, so
 * complete is called here only when the entity is invalid, the conditions fail or no live target
 * is found.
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
	
	public class CheckBlackboardAction : ActionBase
	{
		private Str myVar;
		
		private Str myActionTarget;
		
		private bool myIsClear;
		
		private ActionList<ActionBase> myActions = new ActionList<ActionBase>(8);
		
		public CheckBlackboardAction()
		{
		}

		public override ActionBase createInstance()
		{
			return new CheckBlackboardAction();
		}

		public override void loadFromJson(JsonSerializer actionJson)
		{
			base.loadFromJson(actionJson);
			
			this.myVar = actionJson.getStr("var");
			this.myIsClear = actionJson.getBool("clear", false);
			this.myActionTarget = actionJson.getStr("actionTarget");
			// Nested actions are created through ActionFabric in JSON order.
			JsonSerializer.Array arrayActions = actionJson.getArray("actions");
			if (arrayActions != null)
			{
				for (int i = 0; i < arrayActions.size(); i++)
				{
					JsonSerializer action = arrayActions.getItem(i);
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
				WorkDataComponent blackboardComponentOfObject = null;
				
				var refsHolder = entity.GetComponent<WorkDataComponent>(WorkDataComponent.TypeId);
				// In byVar mode, the blackboard that may be cleared belongs to the referenced
				// entity, not to this entity.
				if (this.myActionTarget == SystemStrings.str_byVar)
				{
					if(refsHolder != null)
					{
						referenceObjectEntity = refsHolder.data.Get(this.myVar) as Entity;
						if(referenceObjectEntity != null)
						{
							blackboardComponentOfObject = referenceObjectEntity.GetComponent<WorkDataComponent>(WorkDataComponent.TypeId);
						}
					}
				}
				else
				{
					referenceObjectEntity = entity;
					blackboardComponentOfObject = refsHolder;
				}
				
				if(referenceObjectEntity != null && referenceObjectEntity.isAlive())
				{
					if(this.myIsClear && (blackboardComponentOfObject != null))
					{
						blackboardComponentOfObject.data.Remove(this.myVar);
					}
					// processAllActions receives complete, so returning here keeps it from being
					// called a second time below.
					ActionBase.processAllActions(feature, this.myActions, referenceObjectEntity, complete);
					return;
				}
			}
			
			complete();
		}

	}
}
