/*
 * Carries the menu feature, its entity and whether the menu should be shown to listeners that
 * display feature menus.
 */
using App.Editor.Events;
using ni.events;

namespace ni.game.logic.features;

public class FeaturesMenuEvent : AbstractEvent
{
	public FeaturesMenuFeature myFeaturesMenuFeature;

	public Entity myEntity;

	public bool myIsShow;

	public FeaturesMenuEvent(FeaturesMenuFeature featuresMenuFeature, Entity entity, bool isShow)
	{
		myFeaturesMenuFeature = featuresMenuFeature;
		myEntity = entity;
		myIsShow = isShow;
	}
}
