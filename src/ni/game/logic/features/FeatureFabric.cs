using Alignments;
using ni.serialization;
using ni.utils.str;

namespace ni.game.logic.features;

public static class FeatureFabric
{
	public delegate FeatureBase FeatureFabricDelegate();

	private static readonly LookupMap<Str, FeatureFabricDelegate> myFeaturesMap;

	static FeatureFabric()
	{
		myFeaturesMap = new LookupMap<Str, FeatureFabricDelegate>();
		myFeaturesMap.A(SystemStrings.str_actorWork, () => new ActorWorkFeature());
		myFeaturesMap.A(SystemStrings.str_buyObject, () => new BuyObjectFeature());
		myFeaturesMap.A(Str.create("workerBase"), () => new ni.game.logic.workqueue.WorkerBaseFeature());
		myFeaturesMap.A(Str.create("idleAnimation"), () => new IdleAnimationFeature());
		myFeaturesMap.A(Str.create("autoCheckCost"), () => new AutoCheckCostFeature());
		myFeaturesMap.A(Str.create("onTriggerEvent"), () => new OnTriggerEventFeature());
		myFeaturesMap.A(Str.create("checkDistance"), () => new CheckDistanceFeature());
		myFeaturesMap.A(Str.create("patrol"), () => new PatrolFeature());
		myFeaturesMap.A(SystemStrings.str_featuresMenu, () => new FeaturesMenuFeature());
	}

	/// <summary>
	/// Registering under a name already in the map goes through the same A call as the built-in
	/// entries in the static constructor.
	/// </summary>
	public static void registerFeatureFabric(Str name, FeatureFabricDelegate fabricMethod)
	{
		myFeaturesMap.A(name, fabricMethod);
	}

	/// <summary>
	/// Builds a feature from its JSON "name"; an unknown or missing name falls back to a plain
	/// FeatureBase instead of failing, so misspelled names load silently.
	/// </summary>
	public static FeatureBase loadFromJson(JsonSerializer featureJson)
	{
		var str = featureJson.getStr("name");
		var featureFabricDelegate = myFeaturesMap.B(str);
		FeatureBase featureBase;
		// Whichever type is chosen, the same JSON object is passed to its loadFromJson afterwards.
		featureBase = ((featureFabricDelegate == null) ? new FeatureBase() : featureFabricDelegate());
		featureBase.loadFromJson(featureJson);
		return featureBase;
	}
}
