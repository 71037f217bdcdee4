/*
 * Renames an entity when the action's conditions pass and the inherited myObjName is set. The name
 * index component binds the entity to that name, the object descriptors rebind it, and then a
 * ChangeObjNameEvent carrying the entity and name is fired, so listeners run after both bindings
 * are done.
 */
namespace ni.game.logic.actions
{
	using App.Cheats;
	using App.Editor.Events;
	using App.Jobs;
	using ni.events;
	using ni.game.logic.features;
	using ni.serialization;
	using ni.utils;
	using ni.utils.str;
	
	public class ChangeObjName : ActionBase
	{
		public ChangeObjName()
		{
		}
		public override ActionBase createInstance()
		{
			return new ChangeObjName();
		}

		public override void loadFromJson(JsonSerializer json)
		{
			base.loadFromJson(json);
		}
		
		public override void process(FeatureBase feature, Entity entity, Callback complete)
		{
			base.process(feature, entity, complete);
			
			if (!EntityUtils.isEntityValid(entity))
			{
				complete();
				return;
			}
			
			if((this.myObjName != null) && this.checkAllConditions(entity)) 
			{
				EntityNameIndex comp = entity.GetComponent<EntityNameIndex>(EntityNameIndex.TypeIndex);
				comp.BindEntity(entity, this.myObjName);
				
				GameContext.ObjectDescriptors.bindEntity(entity);
				GameContext.Events.fireEvent<ChangeObjNameEvent>(new ChangeObjNameEvent(entity, this.myObjName));
			}
			
			complete();
		}
	}
	
	/// <summary>
	/// Payload of the rename event; both fields are fixed at construction.
	/// </summary>
	public class ChangeObjNameEvent : AbstractEvent
	{
		public readonly EntityBase myEntity;
		
		public readonly Str myObjName;

		public ChangeObjNameEvent(EntityBase entity, Str objName)
		{
			this.myEntity = entity;
			this.myObjName = objName;
		}
	}
}
