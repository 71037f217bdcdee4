/*
 * Pauses or resumes an entity's StopHandlerComponent, with the mode taken from the JSON action
 * name. complete is called on every path, including for an invalid entity.
 */
namespace ni.game.logic.actions
{
	using ni.game.logic.features;
	using System;
	using App.Editor.Events;
	using App.Jobs;
	using ni.utils;
	/// <summary>
	/// 
	/// Action for on/off pause a mesh animator
	/// 
	/// </summary>
	public class PauseMeshAnimatorAction : ActionBase
	{
		bool myIsPause;

		public PauseMeshAnimatorAction () : base()
		{
		}

		public override ActionBase createInstance ()
		{
			return new PauseMeshAnimatorAction ();
		}

		public override void loadFromJson (ni.serialization.JsonSerializer actionJson)
		{
			base.loadFromJson (actionJson);
			// Only an action name equal to pauseMeshAnimator pauses; any other name, or a missing
			// one, resumes.
			if(actionJson.getStr ("action") == SystemStrings.str_pauseMeshAnimator)
			{
				myIsPause = true;
			}
			else
			{
				myIsPause = false;
			}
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
				StopHandlerComponent timerUpdaterComponent = entity.GetComponent<StopHandlerComponent> (StopHandlerComponent.TypeId);
				timerUpdaterComponent.SetStopping (myIsPause);
			}
			complete();
		}
	}
}
