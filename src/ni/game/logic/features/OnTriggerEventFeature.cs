/*
 * Runs the feature's actions whenever a TriggerCompletedEvent arrives whose trigger action equals
 * the configured "event" text. The listener holder is stored in the entity's work data so that a
 * repeated bind, or unbind, can find and unlisten it.
 */
using ni.events;
using ni.serialization;
using ni.utils.str;
using App.Jobs;
using App.Editor.Events;
using Serialization.Values;

namespace ni.game.logic.features;

public class OnTriggerEventFeature : FeatureBase
{
	private static readonly Str str_OnTriggerEventFeatureData = Str.create("AutoCheckCostFeatureData");

	private Str myTriggerEvent;

	private bool myUnlistenAfterTrigger;

	public OnTriggerEventFeature()
	{
	}

	public override void loadFromJson(JsonSerializer json)
	{
		base.loadFromJson(json);
		myTriggerEvent = json.getStr("event");
		myUnlistenAfterTrigger = json.getBool("unlistenAfterTrigger", defaultValue: false);
	}

	public override void bind(Entity entity)
	{
		base.bind(entity);
		var blackboardComponent = entity.GetComponent<WorkDataComponent>(WorkDataComponent.TypeId);
		// Unlistening the earlier holder first keeps a second bind from leaving two listeners that
		// would each run doActions.
		if (blackboardComponent.data.Get(str_OnTriggerEventFeatureData) is IListenerHolder listenerHolder)
		{
			listenerHolder.unlisten();
		}
		blackboardComponent.data.Put(str_OnTriggerEventFeatureData, GameContext.Events.registerListener<TriggerCompletedEvent>(delegate(TriggerCompletedEvent action)
		{
			if (action.TRIGGER_ACTION.Equals(myTriggerEvent.String))
			{
				// With unlistenAfterTrigger, the listener stops after its first match, but the
				// holder stays stored until unbind removes it.
				if (myUnlistenAfterTrigger && blackboardComponent.data.Get(str_OnTriggerEventFeatureData) is IListenerHolder listenerHolder2)
				{
					listenerHolder2.unlisten();
				}
				doActions(entity);
			}
		}));
	}

	public override void unbind(Entity entity)
	{
		base.unbind(entity);
		var blackboardComponent = entity.GetComponent<WorkDataComponent>(WorkDataComponent.TypeId);
		if (blackboardComponent.data.Get(str_OnTriggerEventFeatureData) is IListenerHolder listenerHolder)
		{
			listenerHolder.unlisten();
			blackboardComponent.data.Remove(str_OnTriggerEventFeatureData);
		}
	}
}
