/*
 * Sets up a worker role: it registers a factory that builds actors for the role and registers how
 * many workers of that role the work queue allows. Each built actor is a mesh-animated entity
 * started in its run sequence, with the runToWork behaviour tree inserted as its brain.
 */
using ni;
using App.Editor.Events;
using App.Jobs;
using ni.utils.str;
using ni.serialization;
using ni.game.logic.actions;
using ni.game.logic.features;
using ni.game.based;
using ni.game.logic;
using App.Cheats;
using ni.game.spots;
using ni.game.logic.workqueue;
using ni.utils.calc;
using ni.animation.mesh;
using ni.ai.b3;
using ni.game.units;

namespace egypt.logic.features
{
    /// <summary>
    /// Create Base Of Worker.
    /// </summary>
    public class CreateBaseOfWorker : ActionBase
    {
        /// <summary>
        /// Load data.
        /// </summary>
		public override void loadFromJson ( JsonSerializer json )
		{
			base.loadFromJson ( json );

            myActorRole = json.getStr( "actorRole" );
            // actorCount defaults to 20 when the JSON omits it.
            myActorCount = json.getInt("actorCount", 20);
		}

		/// <summary>
		/// Clone instance.
		/// </summary>
        public override ActionBase createInstance()
		{
            return new CreateBaseOfWorker();
		}

		public override void process(FeatureBase feature, Entity entity, Callback complete)
		{
            base.process( feature, entity, complete);

            // The factory runs later, each time the role is created, and reads myActorRole from
            // this instance at that moment.
            GameContext.ObjectDescriptors.registerRoleFabric(myActorRole,
                () =>
                {
                    // Create entity.
                    Entity actorEntity = new MeshAnimatorSerializer(myActorRole,
                                                               SystemStrings.str_run0).createEntity();

                    // Place character.
                    UnitsManager.insertBrain(actorEntity, AIEngine.getBTree(SystemStrings.str_runToWork));

                    // MeshAnimator
                    MeshAnimationState cmp = actorEntity.GetComponent<MeshAnimationState>(MeshAnimationState.TypeIndex);
                    MeshAnimator anim = cmp.meshAnimator;

                    anim.setSequence(SystemStrings.str_run0);
                    
                    return actorEntity;
                });

            // Registered together with the factory, so the work queue knows the worker limit for
            // the role.
            UnitWorkQueue.registerWorkersAmount(myActorRole, myActorCount);

            complete();
		}

        //!Members
        int myActorCount;
        Str myActorRole = Str.Empty;
    }
}
