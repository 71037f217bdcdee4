/*
 * A feature that holds other features, loaded through FeatureFabric from "featuresInMenu", and
 * opens them as a menu by firing a FeaturesMenuEvent. Listeners can ask getValidFeatures for the
 * entries usable right now.
 */
using ni.game.based;
using ni.serialization;
using ni.utils.math;
using ni.utils.str;
using System.Collections.Generic;
using Alignments;
using App.Jobs;
using App.Editor.Events;
using Serialization.Values;
using ni.events;

namespace ni.game.logic.features;

public class FeaturesMenuFeature : FeatureBase
{
	private readonly ActionList<FeatureBase> myFeaturesInMenu = new ActionList<FeatureBase>(8);

	public FeaturesMenuFeature()
	{
	}

	public ActionList<FeatureBase> getFeaturesInMenu()
	{
		return myFeaturesInMenu;
	}

	/// <summary>
	/// An entry is kept when its minimum level is at or below the current level number and its
	/// switch variable check passes, in JSON order.
	/// </summary>
	public List<FeatureBase> getValidFeatures()
	{
		var list = new List<FeatureBase>();
		for (var i = 0; i < myFeaturesInMenu.GetCount(); i++)
		{
			var featureBase = myFeaturesInMenu.GetAt(i);
			if (featureBase.getMinLevel() <= LevelObject.getLevelObject().getLevelNum() && featureBase.checkSwitchVar())
			{
				list.Add(featureBase);
			}
		}
		return list;
	}

	public override void loadFromJson(JsonSerializer json)
	{
		base.loadFromJson(json);
		var array = json.getArray("featuresInMenu");
		if (array != null)
		{
			for (var i = 0; i < array.size(); i++)
			{
				var item = array.getItem(i);
				myFeaturesInMenu.Add(FeatureFabric.loadFromJson(item));
			}
		}
	}

	public override void doActions(Entity entity, Callback completed = null)
	{
		var blackboardComponent = entity.GetComponent<WorkDataComponent>(WorkDataComponent.TypeId);
		// The menu opens only when the entity is not accepted for work and click actions are not
		// disabled. Otherwise completed is not invoked.
		if (blackboardComponent.data.Get(SystemStrings.str_acceptedForWork) == null && !blackboardComponent.data.ContainsKey(SystemStrings.str_clickActionsDisabled))
		{
			GameContext.Events.fireEvent(new FeaturesMenuEvent(this, entity, isShow: true));
			completed?.Invoke();
		}
	}
}
