/*
 * Builds ready-made Unity particle effects on new ParticlesObject instances. Each static factory
 * creates the object, stops it, and turns it so the system's local +Z (the default cone's emission
 * axis) points up. It then optionally applies an atlas frame as the particle texture and tunes the
 * main, emission, shape, size and colour modules through Unity's write-through module structs.
 * Before returning, upwardSpray, kickHammer and fallingLeaves call play() and set their objects to
 * destroy themselves once finished. tail returns a looping, stopped system that is never destroyed
 * and that the caller must start.
 */
using UnityEngine;

using ni.animation;
using ni.animation.mesh;
using ni.serialization;
using ni.utils.str;
using ni.game.based;

namespace ni.game.based
{

	public class ParticlesEffects
	{
		/// <summary>
		/// Holds no state; every factory is static.
		/// </summary>
		public ParticlesEffects()
		{
		}

		public static ParticlesObject upwardSpray(Str textureName, Str textureSequence)
		{
		  // Stops the fresh system first: Unity refuses some main-module changes, such as
		  // duration, while a system is playing.
		  ParticlesObject particle = BaseObject.createObject<ParticlesObject>(null, true);
		  particle.stop();
		  
		  particle.transform.localRotation = Quaternion.Euler(-90, 90, 0);
		  particle.setTextureFromMA(textureName, textureSequence, 0);
		  
		  ParticleSystem.MainModule main       = particle.ParticleSystem.main;
		  // Emitting at 100 particles per second for 0.1 s gives about 10 particles, which matches
		  // the cap of 10 below.
		  main.duration                        = 0.1f;
		  // With default physics gravity this pulls at about 0.4 × 9.81 ≈ 3.9 units/s². At a start
		  // speed of 2 each particle peaks after about 0.5 s, roughly 0.5 units up, then falls for
		  // the rest of its 1.1 s life.
		  main.gravityModifier                 = 0.4f;
		  main.loop                            = false;
		  main.startLifetime                   = 1.1f;
		  main.startSize                       = 0.1f;
		  main.startSpeed                      = 2f;
		  main.maxParticles                    = 10;
		  // World space leaves particles where they were born if the owner moves after the burst.
		  main.simulationSpace                 = ParticleSystemSimulationSpace.World;
		  // Destroy removes the whole GameObject once the system has stopped and its last particle
		  // has died, so callers must not keep using the returned object after the effect ends.
		  main.stopAction                      = ParticleSystemStopAction.Destroy;

		  ParticleSystem.EmissionModule emission = particle.ParticleSystem.emission;
		  emission.rateOverTime                  = 100;

		  ParticleSystem.ShapeModule shape = particle.ParticleSystem.shape;
		  // Keeps the default cone shape but shrinks it to near a point, so every particle starts
		  // from the same spot.
		  shape.radius                     = 0.0001f;
		  
		  ParticleSystem.SizeOverLifetimeModule sizeOverLifeTime = particle.ParticleSystem.sizeOverLifetime;
		  sizeOverLifeTime.enabled                               = true;
		  // Two constants give each particle a random size multiplier between 0.5 and 1.0 for its
		  // whole life.
		  sizeOverLifeTime.size                                  = new ParticleSystem.MinMaxCurve(0.5f, 1.0f);

		  ParticleSystem.ColorOverLifetimeModule colorOverLife = particle.ParticleSystem.colorOverLifetime;
		  colorOverLife.enabled = true;
		  
		  Gradient grad = new Gradient();
		  // Alpha stays at 1 for the first half of each particle's life, then fades linearly to 0
		  // at its end. The colour stays white, so the texture shows untinted.
		  grad.SetKeys(
		    new GradientColorKey[] { new GradientColorKey(UnityEngine.Color.white, 0) },
		    new GradientAlphaKey[] { new GradientAlphaKey(1, 0), new GradientAlphaKey(1, 0.5f), new GradientAlphaKey(0, 1) }
		  );
		  colorOverLife.color = grad;

		  
		  particle.play();
		  
		  return particle;
		}

		public static ParticlesObject kickHammer(Str textureName, Str textureSequence)
		{
		  ParticlesObject particle = BaseObject.createObject<ParticlesObject>(null, true);
		  particle.stop();
		  
		  particle.transform.localRotation = Quaternion.Euler(-90, 90, 0);
		  particle.setTextureFromMA(textureName, textureSequence, 0);
		  
		  ParticleSystem.MainModule main       = particle.ParticleSystem.main;
		  main.duration                        = 0.1f;
		  main.gravityModifier                 = 0.0f;
		  main.loop                            = false;
		  // A 0.1 s life at speed 4 carries each particle only about 0.4 units, a short sharp
		  // burst.
		  main.startLifetime                   = 0.1f;
		  main.startSize                       = 0.1f;
		  main.startSpeed                      = 4f;
		  // 100 per second over 0.1 s emits about 10 particles, so the cap of 15 does not trim
		  // this burst.
		  main.maxParticles                    = 15;
		  main.simulationSpace                 = ParticleSystemSimulationSpace.World;
		  main.stopAction                      = ParticleSystemStopAction.Destroy;

		  ParticleSystem.EmissionModule emission = particle.ParticleSystem.emission;
		  emission.rateOverTime                  = 100;

		  ParticleSystem.ShapeModule shape = particle.ParticleSystem.shape;
		  // A sphere of near-zero radius sends particles outward in all directions from one point.
		  shape.shapeType                  = ParticleSystemShapeType.Sphere;
		  shape.radius                     = 0.0001f;
		  
		  ParticleSystem.SizeOverLifetimeModule sizeOverLifeTime = particle.ParticleSystem.sizeOverLifetime;
		  sizeOverLifeTime.enabled                               = true;
		  sizeOverLifeTime.size                                  = new ParticleSystem.MinMaxCurve(0.5f, 1.0f);
		  
		  ParticleSystem.ColorOverLifetimeModule colorOverLife = particle.ParticleSystem.colorOverLifetime;
		  colorOverLife.enabled = true;
		  
		  Gradient grad = new Gradient();
		  grad.SetKeys(
		    new GradientColorKey[] { new GradientColorKey(UnityEngine.Color.white, 0) },
		    new GradientAlphaKey[] { new GradientAlphaKey(1, 0), new GradientAlphaKey(1, 0.5f), new GradientAlphaKey(0, 1) }
		  );
		  colorOverLife.color = grad;
		  
		  particle.play();
		  
		  return particle;
		}

		public static ParticlesObject fallingLeaves(Str textureName, Str textureSequence)
		{
		  ParticlesObject particle = BaseObject.createObject<ParticlesObject>(null, true);
		  particle.stop();
		  
		  particle.transform.localRotation = Quaternion.Euler(-90, 90, 0);
		  particle.setTextureFromMA(textureName, textureSequence, 0);
		  
		  ParticleSystem.MainModule main       = particle.ParticleSystem.main;
		  // 100 per second over 0.5 s would be 50 particles. With a life of 1.5 s none die before
		  // emission stops, so the cap of 11 keeps the total at 11.
		  main.duration                        = 0.5f;
		  main.gravityModifier                 = 0.0f;
		  main.loop                            = false;
		  main.startLifetime                   = 1.5f;
		  main.startSize                       = 0.1f;
		  // A negative speed moves particles against the upward emission axis, so they drift down
		  // at 0.5 units/s without gravity.
		  main.startSpeed                      = -0.5f;
		  main.maxParticles                    = 11;
		  main.simulationSpace                 = ParticleSystemSimulationSpace.World;
		  main.stopAction                      = ParticleSystemStopAction.Destroy;

		  ParticleSystem.EmissionModule emission = particle.ParticleSystem.emission;
		  emission.rateOverTime                  = 100;

		  ParticleSystem.ShapeModule shape      = particle.ParticleSystem.shape;
		  // A zero-angle cone with radius 0.5 emits parallel particles from a disc, and
		  // randomPositionAmount jitters each start point by up to 0.25.
		  shape.shapeType                       = ParticleSystemShapeType.Cone;
		  shape.radius                          = 0.5f;
		  shape.angle                           = 0.0f;
		  shape.randomPositionAmount            = 0.25f;

		  ParticleSystem.RotationOverLifetimeModule rotation = 
		    particle.ParticleSystem.rotationOverLifetime;
		  rotation.xMultiplier = 80f;
		  rotation.enabled     = true;
		  
		  ParticleSystem.ColorOverLifetimeModule colorOverLife  = particle.ParticleSystem.colorOverLifetime;
		  colorOverLife.enabled                                 = true;
		  
		  Gradient grad = new Gradient();
		  grad.SetKeys(
		    new GradientColorKey[] { new GradientColorKey(UnityEngine.Color.green, 0) },
		    new GradientAlphaKey[] { new GradientAlphaKey(1, 0), new GradientAlphaKey(1, 0.5f), new GradientAlphaKey(0, 1) }
		  );
		  colorOverLife.color = grad;
		  
		  particle.play();
		  
		  return particle;
		}

		/// <summary>
		/// Both texture arguments are optional. When they are omitted the system keeps whatever
		/// texture the material already has.
		/// </summary>
		public static ParticlesObject tail(Str textureName = null, Str textureSequence = null)
		{
		  ParticlesObject particle = BaseObject.createObject<ParticlesObject>(null, true);
		  particle.stop();
		  
		  particle.transform.localRotation = Quaternion.Euler(-90, 0, 0);
		  if(!Str.isNullOrEmpty(textureName) && !Str.isNullOrEmpty(textureName) ) {
		    particle.setTextureFromMA(textureName, textureSequence, 0);
		  }
		  
		  ParticleSystem.MainModule main     = particle.ParticleSystem.main;
		  main.duration                      = 0.1f;
		  // Looping with stopAction None keeps the trail alive until the owner stops or destroys
		  // it.
		  main.loop                          = true;
		  main.startDelay                    = 0;
		  main.startLifetime                 = 0.5f;
		  // Zero speed leaves each particle where it spawned. Together with world space, this
		  // leaves a trail behind a moving owner.
		  main.startSpeed                    = 0;
		  main.startSize                     = 0.4f;
		  main.gravityModifier               = 0f;
		  main.simulationSpace               = ParticleSystemSimulationSpace.World;
		  
		  // At 25 per second with a 0.5 s life, only about 12 time-emitted particles live at once.
		  // The high cap leaves room for distance-based emission during fast movement.
		  main.maxParticles                  = 1000;
		  main.stopAction                    = ParticleSystemStopAction.None;

		  ParticleSystem.EmissionModule emission = particle.ParticleSystem.emission;
		  emission.rateOverTime = 25;
		  // Adds 5 particles per world unit travelled, so fast movement gives a denser trail.
		  emission.rateOverDistance = 5;

		  ParticleSystem.ShapeModule shape = particle.ParticleSystem.shape;
		  shape.shapeType                  = ParticleSystemShapeType.Circle;
		  shape.radius                     = 0.02f;
		  shape.arcSpread                  = 1.0f;
		  
		  ParticleSystem.SizeOverLifetimeModule sizeOverLifeTime = particle.ParticleSystem.sizeOverLifetime;
		  sizeOverLifeTime.enabled                               = true;
		  // Min 3 and max 1 give each particle a random size multiplier between 1 and 3.
		  sizeOverLifeTime.size                                  = new ParticleSystem.MinMaxCurve(3.0f, 1.0f);

		  ParticleSystem.ColorOverLifetimeModule colorOverLife = particle.ParticleSystem.colorOverLifetime;
		  colorOverLife.enabled = true;
		  
		  Gradient grad = new Gradient();
		  // Alpha rises from 0 to 1 by mid-life and falls back to 0, so trail particles fade in
		  // and out.
		  grad.SetKeys(
		    new GradientColorKey[] { new GradientColorKey(UnityEngine.Color.white, 0) },
		    new GradientAlphaKey[] {new GradientAlphaKey(0, 0), new GradientAlphaKey(1, 0.5f), new GradientAlphaKey(0, 1) }
		  );
		  colorOverLife.color = grad;
		  
		  // The system is returned stopped; the caller decides when it starts.
		  return particle;
		}


	}
}
