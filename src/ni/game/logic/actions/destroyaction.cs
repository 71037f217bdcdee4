/*
 * Destroys the entity it is given, with an optional animation name, when its conditions hold. An
 * invalid entity or failed conditions leave it alone, and complete is called on every path.
 */
namespace ni.game.logic.actions
{
	using ni.utils;
	using ni.game.logic.features;
	using System;
	using App.Editor.Events;
	using App.Jobs;
	/// <summary>
	/// 
	/// Action "Destroy entity"
	/// 
	/// </summary>
	public class DestroyAction : ActionBase
	{
		public string myAnimation;

		public DestroyAction () : base()
		{

		}

		public override ActionBase createInstance ()
		{
			return new DestroyAction ();
		}

		public override void loadFromJson (ni.serialization.JsonSerializer actionJson)
		{
			base.loadFromJson (actionJson);
			// A missing key yields null rather than an empty string, and destroyGameplayEntity
			// receives that null as the animation.
			myAnimation = actionJson.getString ("animation", null);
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
				base.process (feature, entity, complete);
				EntityUtils.destroyGameplayEntity(entity: entity, animation: myAnimation);
			}
			complete();
		}
	}
}
