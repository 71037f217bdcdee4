/*
 * Spawns decorative birds on a repeating timer, moving them between opposite edges of a fixed
 * rectangle and reusing hidden bird entities as a pool. setup stores the animation names, depth,
 * delay range, speed and scale range, and creates the parent object that getBird needs, so it must
 * run before activate. activate schedules one job on the secondary ticker. When that job fires, it
 * takes a bird, gives it a waypoint on one edge, puts it on the opposite edge and reschedules
 * itself. A bird hides itself through its actionsAtPlace callback, which returns it to the pool.
 * deactivate cancels the job, hides the live birds and empties the pool.
 */
namespace ni.game.units
{
	public class BirdsHolder
	{
		ni.utils.str.Str	myBirdAnimator = null;
		ni.utils.str.Str	myBirdSequence = null;
		float				myZ = 0f;
		/// <summary>
		/// Lower and upper bound handed to randomNormal for the delay between spawns.
		/// </summary>
		int					myMinTimeAppearance = 0;
		int					myMaxTimeAppearance = 0;
		float				mySpeed = 0f;
		float				myMinScale = 0f;
		float				myMaxScale = 0f;

		/// <summary>
		/// Pool of created birds; a bird whose base object is inactive is reused by getBird.
		/// </summary>
		System.Collections.Generic.List<App.Editor.Events.Entity> myBirds = new System.Collections.Generic.List<App.Editor.Events.Entity> ();

		ni.game.based.BaseObject myPark = null;
		App.Jobs.Job myJob = null;

		public BirdsHolder ()
		{
		}

		public void setup (ni.utils.str.Str birdAnimator, ni.utils.str.Str birdSequence, float zCoord, int minTimeAppearance, int maxTimeAppearance, float speed, float minScale, float maxScale)
		{
			myBirdAnimator = birdAnimator;
			myBirdSequence = birdSequence;
			myZ = zCoord;
			myMinTimeAppearance = minTimeAppearance;
			myMaxTimeAppearance = maxTimeAppearance;
			mySpeed = speed;
			myMinScale = minScale;
			myMaxScale = maxScale;

			myPark = ni.game.based.BaseObject.createObject<ni.game.based.BaseObject> (null, true);
			myPark.name = "BirdsHolder";
			App.Jobs.GameContext.AddRootChild (myPark);
		}

		public void deactivate ()
		{
			if (myJob != null)
			{
				App.Jobs.GameContext.SecondaryTicker.Cancel (myJob);
				myJob = null;
			}
			for (int i = 0; i < myBirds.Count; i++)
			{
				var bird = myBirds [i];
				if (bird.isAlive ())
				{
					var pc = bird.GetComponent<App.Editor.Events.TransformComponent> (App.Editor.Events.TransformComponent.TypeIndex);
					pc.getBaseObject ().setActive (false);
				}
			}
			// The hidden entities are dropped from the pool, so birds are created anew after the
			// next activate.
			myBirds.Clear ();
		}

		public void activate ()
		{
			// Any pending job is cancelled first, so only one spawn job is scheduled at a time.
			if (myJob != null)
			{
				App.Jobs.GameContext.SecondaryTicker.Cancel (myJob);
				myJob = null;
			}

			myJob = App.Jobs.GameContext.SecondaryTicker.Add (ni.utils.math.NIMathUtils.randomNormal (myMinTimeAppearance, myMaxTimeAppearance), delegate {
				var bird = getBird ();
				var pec = bird.GetComponent<App.Editor.Events.SpotPathState> (App.Editor.Events.SpotPathState.TypeIndex);
				pec.Reset ();
				// Set right after Reset, as UnitsManager's path helpers also do before adding
				// waypoints.
				pec.isCompleted = true;
				// Edges are numbered as in getRandomPoint, and adding 2 wraps to the opposite
				// edge: from 3 gives 5, then 1.
				var fromPoint = ni.utils.math.NIMathUtils.rndInt () % 4;
				pec.waypoints.Add (getRandomPoint (fromPoint));
				var toPoint = fromPoint + 2;
				if (toPoint > 3)
				{
					toPoint -= 4;
				}
				var sc = bird.GetComponent<App.Editor.Events.MeshAnimationState> (App.Editor.Events.MeshAnimationState.TypeIndex);
				var ma = sc.meshAnimator;
				ma.setActive (true);
				ma.setSequence (myBirdSequence, false);
				var pc = bird.GetComponent<App.Editor.Events.TransformComponent> (App.Editor.Events.TransformComponent.TypeIndex);
				pc.setPosition (getRandomPoint (toPoint));
				pc.applyTransform ();
				// The callback reschedules itself, so spawning goes on until deactivate or another
				// activate cancels the job.
				activate ();
			}, "bird fly", false, 0);
		}

		/// <summary>
		/// Stored in the bird's work data under actionsAtPlace. It hides the bird and resets its
		/// path, which makes it reusable by getBird.
		/// </summary>
		App.Jobs.Callback birdAtPlace (App.Editor.Events.Entity character)
		{
			return () => {
				var pc = character.GetComponent<App.Editor.Events.TransformComponent> (App.Editor.Events.TransformComponent.TypeIndex);
				pc.getBaseObject ().setActive (false);
				var pec = character.GetComponent<App.Editor.Events.SpotPathState> (App.Editor.Events.SpotPathState.TypeIndex);
				pec.Reset ();
			};
		}

		/// <summary>
		/// Points on a rectangle with x ±15 and y ±8 at depth myZ: 0 is the x = −15 side and 2 the
		/// x = 15 side, each with y = 8 − rndFloat×16; 1 is the y = 8 side and 3 the y = −8 side,
		/// each with x = 15 − rndFloat×30. Any other value gives the zero vector.
		/// </summary>
		UnityEngine.Vector3 getRandomPoint (int r)
		{
			switch (r)
			{
			case 0: return new UnityEngine.Vector3 (-15f, 8f - ni.utils.math.NIMathUtils.rndFloat () * 16f, myZ);
			case 2: return new UnityEngine.Vector3 (15f, 8f - ni.utils.math.NIMathUtils.rndFloat () * 16f, myZ);
			case 1: return new UnityEngine.Vector3 (15f - ni.utils.math.NIMathUtils.rndFloat () * 30f, 8f, myZ);
			case 3: return new UnityEngine.Vector3 (15f - ni.utils.math.NIMathUtils.rndFloat () * 30f, -8f, myZ);
			default: return UnityEngine.Vector3.zero;
			}
		}

		/// <summary>
		/// Returns the first inactive pooled bird, or builds a new one and adds it to the pool.
		/// </summary>
		App.Editor.Events.Entity getBird ()
		{
			App.Editor.Events.Entity bird = null;
			for (int i = 0; i < myBirds.Count; i++)
			{
				var b = myBirds [i];
				var pc = b.GetComponent<App.Editor.Events.TransformComponent> (App.Editor.Events.TransformComponent.TypeIndex);
				var bo = pc.getBaseObject ();
				if (!bo.isActive ())
				{
					bird = b;
					break;
				}
			}
			if (bird == null)
			{
				bird = new ni.serialization.MeshAnimatorSerializer (myBirdAnimator, myBirdSequence).createEntity (null);
				myBirds.Add (bird);
				var sc = bird.GetComponent<App.Editor.Events.MeshAnimationState> (App.Editor.Events.MeshAnimationState.TypeIndex);
				var ma = sc.meshAnimator;
				// Uniform scale between the bounds: min 0.5, max 1.0 and rndFloat 0.4 give 0.7.
				float s = (myMaxScale - myMinScale) * ni.utils.math.NIMathUtils.rndFloat () + myMinScale;
				ma.TransformDataComponent.setScale (s, s);

				var shadow = ma.getShadow ();
				if (shadow != null)
				{
					shadow.setActive (false);
				}

				myPark.addChild (ma, UnityEngine.Vector3.zero, false);

				var mpc = bird.GetComponent<App.Editor.Events.PositionProvider> (App.Editor.Events.PositionProvider.TypeIndex);
				if (mpc == null)
				{
					// Adds a PositionProvider when the created entity lacks one; its provider
					// reads mySpeed each time it is called.
					mpc = bird.AddComponent<App.Editor.Events.PositionProvider> (App.Jobs.GameContext.ParticlePool.CreateComponent<App.Editor.Events.PositionProvider>());
				}
				// A new bird gets the full brain components; a reused bird only has its root task
				// set again.
				UnitsManager.insertBrain (bird, ni.ai.b3.AIEngine.getBTree (ni.game.logic.SystemStrings.str_pathFollowing));
				mpc.provider = () => {
					return mySpeed;
				};
			}
			else
			{
				UnitsManager.setTaskToBrain (bird, ni.ai.b3.AIEngine.getBTree (ni.game.logic.SystemStrings.str_pathFollowing));
			}
			var brainc = bird.GetComponent<Serialization.Values.WorkDataComponent> (Serialization.Values.WorkDataComponent.TypeId);
			// The at-place callback is stored again on every getBird, for new and reused birds
			// alike.
			brainc.data.Put(ni.utils.str.Str.create ("actionsAtPlace"), birdAtPlace (bird));

			return bird;
		}
	}
}
