/*
 * Builds features from JSON by mapping the "name" field to a factory delegate, then letting the
 * new instance read the rest of the same JSON object. The static constructor fills in the built-in
 * names, and registerFeatureFabric adds more at run time.
 */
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
		myFeaturesMap.Put(SystemStrings.str_actorWork, () => new ActorWorkFeature());
		myFeaturesMap.Put(SystemStrings.str_buyObject, () => new BuyObjectFeature());
		myFeaturesMap.Put(Str.create("workerBase"), () => new ni.game.logic.workqueue.WorkerBaseFeature());
		myFeaturesMap.Put(Str.create("idleAnimation"), () => new IdleAnimationFeature());
		myFeaturesMap.Put(Str.create("autoCheckCost"), () => new AutoCheckCostFeature());
		myFeaturesMap.Put(Str.create("onTriggerEvent"), () => new OnTriggerEventFeature());
		myFeaturesMap.Put(Str.create("checkDistance"), () => new CheckDistanceFeature());
		myFeaturesMap.Put(Str.create("patrol"), () => new PatrolFeature());
		myFeaturesMap.Put(SystemStrings.str_featuresMenu, () => new FeaturesMenuFeature());
	}

	public static void registerFeatureFabric(Str name, FeatureFabricDelegate fabricMethod)
	{
		myFeaturesMap.Put(name, fabricMethod);
	}

	public static FeatureBase loadFromJson(JsonSerializer featureJson)
	{
		var str = featureJson.getStr("name");
		var featureFabricDelegate = myFeaturesMap.Get(str);
		FeatureBase featureBase;
		// A missing or unregistered name falls back to a plain FeatureBase instead of failing, so
		// a misspelt name loads silently as a generic feature.
		featureBase = ((featureFabricDelegate == null) ? new FeatureBase() : featureFabricDelegate());
		featureBase.loadFromJson(featureJson);
		return featureBase;
	}
}
