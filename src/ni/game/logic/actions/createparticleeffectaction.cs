/*
 * Spawns a particle prefab at a dot of the entity, ties its visibility to darken events, and can
 * destroy it after a lifetime. process creates the PrefabObject but loads and plays a prefab only
 * for the "firework" name. It subscribes a DarkenEvent listener, removes that listener in the
 * object's destroy handler, and schedules destruction when lifeTime is non-zero. complete is
 * called at once on both branches.
 */
namespace ni.game.logic.actions
{
	using App.Editor.Events;
	using App.Jobs;
	using ni.events;
	using ni.game.based;
	using ni.game.logic.features;
	using ni.manuscript.expressions.functions;
	using ni.utils.str;
	using UnityEngine;
	/// <summary>
	/// 
	/// Action of creating particle effect
	/// 
	/// </summary>
	public class CreateParticleEffectAction : ActionBase
	{
		static readonly Str effectDot = Str.create ("effect");

		private string myName;
		private Str myPrefabPath;
		private Str myDotName;
		private int myLifeTime;

		public CreateParticleEffectAction ()
		{
		}

		public override ActionBase createInstance ()
		{
			return new CreateParticleEffectAction ();
		}

		public override void loadFromJson (ni.serialization.JsonSerializer actionJson)
		{
			base.loadFromJson (actionJson);
			myName = actionJson.getString ("name", string.Empty);
			// Missing keys fall back to a built-in prefab path and to the dot named "effect".
			myPrefabPath = actionJson.getStr ("prefabPath", Str.create ("Prefabs/buildingFirework"));
			myDotName = actionJson.getStr ("dot", effectDot);
			myLifeTime = actionJson.getInt ("lifeTime", 0);
		}

		public override void process (FeatureBase feature, Entity entity, Callback complete)
		{
			base.process (feature, entity, complete);

			if (checkAllConditions (entity)) {
				Vector3 position = DotRegistry.GetDotPosition (entity, myDotName);
				PrefabObject myEffect = BaseObject.createObject<PrefabObject>(type: null, callOnCreate: true);

				switch (myName) {
				case "firework":
						myEffect.setFromResource (resPath: myPrefabPath);

						GameContext.AddRootChild(myEffect);

						// Only x and y come from the dot; z is fixed at 510.
						myEffect.transform.localPosition = (new Vector3 (x: position.x, y: position.y, z: 510f));
					ParticleSystem ps = myEffect.getPrefabInstance().GetComponent<ParticleSystem> ();
					myEffect.setActive (true);
					ps.Play ();
					break;
				default:
					break;
				}

				// While a darken event is active the effect is hidden, and it is shown again when
				// the darkening ends.
				IListenerHolder listenerHolder = GameContext.Events.registerListener<DarkenEvent> (listener: delegate (DarkenEvent evt) {
					if (myEffect != null) {
						myEffect.setActive (isActive : !evt.isDarken);
					}
				});
				// Unsubscribing on destroy stops the listener from outliving the effect.
				myEffect.addDestroyHandler (new HookHandler(()=>
				{
					if (listenerHolder != null)
					{
						listenerHolder.unlisten();
					}
				}), null);

				// lifeTime 0 means this action never destroys the effect; otherwise it is
				// destroyed after lifeTime on the primary ticker.
				if (myLifeTime != 0) {
					GameContext.PrimaryTicker.Add (myLifeTime, new JobCallback (() => {
						myEffect.destroy ();
					}), "deletingPrefab", false, 0);
				}
				complete ();
			} else {
				complete ();
			}
		}
	}
}
