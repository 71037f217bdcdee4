/*
 * Plays a sequence on an entity's mesh animator, restores the previous sequence afterwards, and
 * calls complete only when the idle part ends. With idleTime above zero the return is timed on the
 * secondary ticker and goes through the StopHandlerComponent. Otherwise it waits for the
 * animator's end hook.
 */
namespace ni.game.logic.actions
{
   using App.Editor.Events;
   using App.Jobs;
   using ni.game.logic.features;
   using ni.utils;
   using ni.utils.str;
	/// <summary>
	/// 
	/// Action for play idle animation.
	/// 
	/// </summary>
	public class PlayIdleAnimationAction : ActionBase
	{
		Str mySequence;
		Str myOldSequence;
		int idleTime;

		public PlayIdleAnimationAction () : base()
		{
		}

		public override ActionBase createInstance ()
		{
			return new PlayIdleAnimationAction ();
		}

		public override void loadFromJson (ni.serialization.JsonSerializer actionJson)
		{
			base.loadFromJson (actionJson);
			mySequence = actionJson.getStr ("sequence");
			myOldSequence = actionJson.getStr ("oldSequence");
			idleTime = actionJson.getInt ("idleTime", 0);
		}

		/// <summary>
		/// complete is called at once when conditions fail.
		/// </summary>
		public override void process (FeatureBase feature, Entity entity, Callback complete)
		{
			base.process (feature, entity, complete);

			if(!EntityUtils.isEntityValid(entity))
			{
				complete();
				return;
			}

			if (checkAllConditions (entity)) {
				MeshAnimationState mac = entity.GetComponent<MeshAnimationState> (MeshAnimationState.TypeIndex);
				if (mac != null && mac.meshAnimator != null) {
					// Without a configured oldSequence the current one is captured into the field,
					// so later runs of this instance reuse the first captured name.
					if (Str.isNullOrEmpty (myOldSequence)) {
						myOldSequence = mac.meshAnimator.getCurrentSequenceName(false);
					}
					mac.meshAnimator.setSequence (mySequence, forceSwitching: false);
					if (idleTime > 0) {
						
						StopHandlerComponent deltaTimeUpdaterComponent = entity.GetComponent<StopHandlerComponent> (StopHandlerComponent.TypeId);
						// After idleTime the handler is stopped, and its callback restores the old
						// sequence, resumes the handler and completes the action.
						GameContext.SecondaryTicker.Add (idleTime, new JobCallback (() => {
							deltaTimeUpdaterComponent.StopWithCallback (new Callback (() => {

								mac.meshAnimator.setSequence (myOldSequence, false);
								deltaTimeUpdaterComponent.Play ();
								complete ();
							}));
						}), "cancelIdleAnimation", false, 0);
					} else {
						// Without an idleTime the old sequence is forced back when the current one
						// ends.
						mac.meshAnimator.setEndAnimationHook (new Callback (() => {
							mac.meshAnimator.setSequence (myOldSequence, true);
							complete ();
						}));
					}
				} else {
					// No animator means nothing to play, so the chain continues at once.
					complete ();
				}
			} else {
				complete ();
			}
		}

	}
}
