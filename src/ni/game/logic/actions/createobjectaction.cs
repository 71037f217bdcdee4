/*
 * Spawns a new entity for a configured role, styles it from the JSON settings and places it at a
 * dot of the source entity. loadFromJson reads every setting once. process checks the source,
 * builds the entity through createNewEntity and copies layer, dots and mirroring from the source.
 * It then hands off to finishProcess, either at once or, for the "produce" animation, when a short
 * move tween ends. finishProcess places the entity, binds it, writes blackboard values and fires
 * EntityAddedEvent.
 */
namespace ni.game.logic.actions
{
	using System;
	using App.Editor.Events;
	using App.Jobs;
	using CommandQueues;
	using Effects;
	using ni.animation.mesh;
	using ni.game.based;
	using ni.game.logic.features;
	using ni.game.spots;
	using ni.game.units;
	using ni.utils;
	using ni.utils.str;
	using Serialization.Values;
	using UnityEngine;

	/// <summary>
	/// 
	/// Action "CreateObject"
	/// 
	/// Creation of a new entity by copying of exist entity with the role changes for the new entity. 
	/// Action has properties: new role name or new template name, start dot of a new entity, scale.
	/// 
	/// 
	/// </summary>
	public class CreateObjectAction : ActionBase
	{
		private Str myRole;
		private Str myDot;
		private float myAngle;
		private float myXZAngle;
		private Str mySequence;
		private int myFPS;
		private int myCamera;
		private bool mySuperposePivots;
		private float myHue;
		private float mySaturation;
		private float myLightness;
		private float myAlpha;
		private float myRedTint;
		private float myGreenTint;
		private float myBlueTint;
		private float myAlphaTint;
		private float myXOffset;
		private float myYOffset;
		private float myZOffset;
		/// <summary>
		/// Dot names split from the semicolon-separated copyDots string; null when that key is
		/// empty or absent, which skips dot transfer in process.
		/// </summary>
		private Str[] myDotsForCopy;
		private bool myCopyFlip;
		private string myAnimation;
		/// <summary>
		/// These defaults are the same values loadFromJson falls back to when the keys are missing.
		/// </summary>
		private bool myVisible = true;
		private float myScaleX = 1f;
		private float myScaleY = 1f;

		public CreateObjectAction ()
		{
		}

		/// <summary>
		/// The new instance starts with field defaults only; no loaded settings are copied into it.
		/// </summary>
		public override ActionBase createInstance ()
		{
			return new CreateObjectAction ();
		}
		
		public Str getRole ()
		{
			return myRole;
		}

		public Str getSequence ()
		{
			return mySequence;
		}

		public Str getDot ()
		{
			return myDot;
		}

		public bool getCopyFlip ()
		{
			return myCopyFlip;
		}
		
		public override void loadFromJson (ni.serialization.JsonSerializer actionJson)
		{
			base.loadFromJson (actionJson);
			myRole = actionJson.getStr ("role", Str.Empty);
			myDot = actionJson.getStr ("dot", Str.Empty);
			mySequence = actionJson.getStr ("sequence", Str.Empty);
			// -1 means "not set" for fps and camera; createNewEntity skips setSequenceFPS and
			// setCameraIndex when it sees it.
			myFPS = actionJson.getInt ("fps", -1);
			myCamera = actionJson.getInt ("camera", -1);
			// The JSON stores the inverse flag, so an absent "invisible" key leaves the entity
			// visible.
			myVisible = !actionJson.getBool ("invisible", false);
			myScaleX = actionJson.getFloat ("scaleX", 1f);
			myScaleY = actionJson.getFloat ("scaleY", 1f);
			myAngle = actionJson.getFloat ("angle", 0f);
			myXZAngle = actionJson.getFloat ("xzAngle", 0.0f);
			myXOffset = actionJson.getFloat ("xOffset", 0f);
			myYOffset = actionJson.getFloat ("yOffset", 0f);
			myZOffset = actionJson.getFloat ("zOffset", 0f);
			myAnimation = actionJson.getString ("animation", null);

			var copyDots = actionJson.getStr ("copyDots");
			if (!Str.isNullOrEmpty (copyDots)) {
				// For example "a;b" gives two dot names, and each is transferred separately in
				// process.
				myDotsForCopy = copyDots.split (new char[] { ';' });
			}
			
			myCopyFlip = (actionJson.getBool ("copyFlip", false));

			mySuperposePivots = actionJson.getBool ("superposePivots", false);

			// Colour values are read as integers and converted by HsbaConverter; alpha defaults to
			// 100 while hue, saturation and lightness default to 0.
			myHue = HsbaConverter.convertHue (actionJson.getInt ("hue", 0));
			mySaturation = HsbaConverter.convertSaturation (actionJson.getInt ("saturation", 0));
			myLightness = HsbaConverter.convertLightness (actionJson.getInt ("lightness", 0));
			myAlpha = HsbaConverter.convertAlpha (actionJson.getInt ("alpha", 100));

			// The colour tints default to 1 and the alpha tint to 0; all four are passed unchanged
			// to setRGBT.
			float redTint = actionJson.getFloat ("redTint", 1f);
			float greenTint = actionJson.getFloat ("greenTint", 1f);
			float blueTint = actionJson.getFloat ("blueTint", 1f);
			float alphaTint = actionJson.getFloat ("alphaTint", 0f);

			myRedTint = redTint;
			myGreenTint = greenTint;
			myBlueTint = blueTint;
			myAlphaTint = alphaTint;

		}

		/// <summary>
		/// Key under which the produce tween is registered on the source entity's TweenComponent.
		/// </summary>
		static readonly Str str_produceTween = Str.create ("produceTween");

		public override void process (FeatureBase feature, Entity entity, Callback complete)
		{
			base.process (feature, entity, complete);

			// An invalid source ends the action before any entity is created.
			if(!EntityUtils.isEntityValid(entity))
			{
				complete();
				return;
			}

			if (checkAllConditions (entity)) {
				// With bind false, finishProcess later calls ObjectDescriptors.bindEntity on the
				// new entity.
				Entity newEntity = createNewEntity (false);
				LayerComponent sortNewData = newEntity.GetComponent<LayerComponent>(LayerComponent.TypeIndex);
				LayerComponent sortData = entity.GetComponent<LayerComponent>(LayerComponent.TypeIndex);
				// The new entity takes the source's layer number, so both sort on the same layer.
				sortNewData.layerNumber = sortData.layerNumber;

				if (myDotsForCopy != null) {
					for (int i = 0; i < myDotsForCopy.Length; i++) {
						DotRegistry.TransferDots (entity, newEntity, myDotsForCopy [i]);
					}
				}

				TransformComponent newNacData = newEntity.GetComponent<TransformComponent> (TransformComponent.TypeIndex);
				TransformComponent nacData = entity.GetComponent<TransformComponent> (TransformComponent.TypeIndex);
				
				// Mirroring is copied per axis: a negative source scale negates the new scale,
				// e.g. source scaleX -1 and new scaleX 0.5 give -0.5; a positive source scale
				// leaves the new one as it is.
				if (myCopyFlip) {
					if (nacData.getScaleX () < 0f) {
						newNacData.setScaleX (-newNacData.getScaleX());
					}
					if (nacData.getScaleY () < 0f) {
						newNacData.setScaleY (-newNacData.getScaleY ());
					}
				}
				EntityNameIndex gridComponent = newEntity.GetComponent<EntityNameIndex> (EntityNameIndex.TypeIndex);
				gridComponent.BindEntity (newEntity, myObjName);
				// Only the "produce" animation moves the entity from the source toward the target
				// dot; any other value places it immediately.
				if (myAnimation == "produce") {

					// The start point is the small selector dot, then the big selector dot, and
					// falls back to the source position when neither exists.
					Dot dot = DotRegistry.FindFirstDotByName (entity, SystemStrings.str_smallSelector);
					if (dot == null) {
						dot = DotRegistry.FindFirstDotByName (entity, SystemStrings.str_bigSelector);
					}
					Vector3 entityPosition = nacData.getPosition ();
					Vector3 currentPosition = dot == null ? entityPosition : entityPosition + dot.myPosition;
					Vector3 endPosition = DotRegistry.GetDotPosition (entity, myDot);

					PositionUtils.WithZ (currentPosition, endPosition.z + myZOffset);

					// A 0.3 second move from the start point to the target dot; finishProcess
					// waits for it to end.
					var tween = EffectFactory.MoveDataEffect (newEntity, currentPosition, endPosition, true, 0.3f, null);

					if (tween != null) {

						tween.SetOnComplete(new TweenCallback (() => {
							finishProcess(entity, newEntity);
						}));

						// The tween is reset, added to the TweenManager and registered under
						// produceTween on the source entity.
						tween.Reset ();
						TweenManager.Add (tween);
						entity.GetComponent<TweenComponent>(TweenComponent.TypeIndex).addTween(str_produceTween, tween);
					} else {
						// Without a tween, placement happens right away, so the new entity is
						// still placed and bound.
						finishProcess(entity, newEntity);
					}

					// The particle trail is attached only if the source entity has a
					// ParticlesIndex component.
					ParticlesIndex particleComponent = entity.GetComponent<ParticlesIndex> (ParticlesIndex.TypeIndex);
					if (particleComponent != null) {
						MeshAnimator animator = (MeshAnimator)newNacData.getBaseObject ();

						// The new entity is moved to the start point before the trail is attached,
						// and the particle holder is then set to a local z of -100.
						animator.transform.localPosition = currentPosition;
						newNacData.setPosition(currentPosition);

						ParticlesObject particlesHolder = trailParticleSystem ();
						animator.addChild (particlesHolder, Vector3.zero, false);
						particlesHolder.transform.localPosition = PositionUtils.WithZ (particlesHolder.transform.localPosition, -100f);
						particleComponent.SetParticles (Str.create ("test"), particlesHolder);
						particlesHolder.play ();
					}
				} else {
					finishProcess(entity, newEntity);
				}
				

			} else 
			{
				// When conditions fail no entity is made; only the myBlackboard value is written,
				// with a null new entity.
				addBlackboardValue (entity, null, myBlackboard, false);

			}
			// complete runs without waiting for the produce tween, so following actions may start
			// before finishProcess runs.
			complete();
		}

		/// <summary>
		/// Builds a stopped, non-looping particle system textured from frame 0 of a mesh
		/// animation's idle sequence. It emits 50 particles per second for 0.3 seconds in world
		/// space, so the particles stay where they were emitted while the entity moves.
		/// </summary>
		static ParticlesObject trailParticleSystem ()
		{
			ParticlesObject ptcObject = BaseObject.createObject<ParticlesObject> (null, true);
			ptcObject.stop ();
			ptcObject.transform.localRotation = Quaternion.Euler (-90f, 90f, 0f);

			ptcObject.setTextureFromMA (maName: Str.create ("winstar"), sequence: SystemStrings.str_idle0, frameIndex: 0);

			ParticleSystem.MainModule main = ptcObject.ParticleSystem.main;
			main.duration = 0.3f;
			main.gravityModifier = 0.2f;
			main.loop = false;
			main.startLifetime = new ParticleSystem.MinMaxCurve (1.1f);
			main.startSize = new ParticleSystem.MinMaxCurve (0.1f);
			main.startSpeed = new ParticleSystem.MinMaxCurve (1f);
			main.maxParticles = 1000;
			main.simulationSpace = ParticleSystemSimulationSpace.World;

			ParticleSystem.EmissionModule emission = ptcObject.ParticleSystem.emission;
			emission.rateOverTime = 50f;

			ParticleSystem.ShapeModule shape = ptcObject.ParticleSystem.shape;
			shape.radius = 0.0001f;

			ParticleSystem.SizeOverLifetimeModule sizeOverLifetime = ptcObject.ParticleSystem.sizeOverLifetime;
			sizeOverLifetime.enabled = true;
			sizeOverLifetime.size = new ParticleSystem.MinMaxCurve (0.5f, 1f);

			return ptcObject;
		}

		private void finishProcess(Entity entity, Entity newEntity)
		{
			// The source may have been destroyed while the tween ran; the new entity is then
			// destroyed too and nothing is bound.
			if (!EntityUtils.isEntityValid(entity)) {
				EntityUtils.destroyGameplayEntity (entity: newEntity, animation: string.Empty);
				return;
			}

			// Placement at myDot applies the configured offsets and pivot option relative to the
			// source entity.
			UnitsManager.placeEntityAtDot (entity: newEntity, dotName: myDot, baseEntity: entity, superposePivots: mySuperposePivots, offsetX: myXOffset, offsetY: myYOffset, offsetZ: myZOffset);
			
			TransformComponent newNacData = newEntity.GetComponent<TransformComponent> (TransformComponent.TypeIndex);
			if (newNacData != null) {
				MeshAnimator newManimator = (MeshAnimator)newNacData.getBaseObject ();

				// Upper parts are positioned against the z of the grid layer.
				newManimator.updateUpPartsPosition (LevelObject.getLevelObject ().getGridLayer ().transform.position.z);
			}
			GameContext.ObjectDescriptors.bindEntity (newEntity);

			// myNewBlackboard is written with true, then myBlackboard with false, both given the
			// new entity; EntityAddedEvent follows, after the entity has been bound.
			addBlackboardValue (entity, newEntity, myNewBlackboard, true);
			addBlackboardValue (entity, newEntity, myBlackboard, false);
			GameContext.Events.fireEvent<EntityAddedEvent>(new EntityAddedEvent(newEntity, entity));

		}

		/// <summary>
		/// Applies angles, scale, visibility, sequence, fps, camera and colours to a fresh entity
		/// for myRole; placement at a dot is left to the caller.
		/// </summary>
		public Entity createNewEntity (bool bind)
		{
			Entity newEntity = GameContext.ObjectDescriptors.createAndBindEntity (myRole, bind);
			TransformComponent transformComponent = newEntity.GetComponent<TransformComponent> (TransformComponent.TypeIndex);
			transformComponent.setZAngle (myAngle);
			transformComponent.setXZAngle (myXZAngle);
			transformComponent.setScale (myScaleX, myScaleY);

			MeshAnimationState meshAnimatorComponent = newEntity.GetComponent<MeshAnimationState> (MeshAnimationState.TypeIndex);
			MeshAnimator newAnimator = meshAnimatorComponent.meshAnimator;
			if (!myVisible) {
				newAnimator.setActive (false);
			}
			
			if (!Str.isNullOrEmpty (mySequence)) {
				// The sequence is forced on, and its fps is only changed when one was given.
				newAnimator.setSequence (sequenceName: mySequence, forceSwitching: true);
				if (myFPS != -1) {
					newAnimator.setSequenceFPS (mySequence, fps: myFPS);
				}
			}
			
			if (myCamera != -1) {
				newAnimator.setCameraIndex (cameraIndex: myCamera);
			}

			newAnimator.rendererHolder.setHSBA (new Vector4 (myHue, mySaturation, myLightness, myAlpha));
			newAnimator.rendererHolder.setRGBT (new Vector4 (myRedTint, myGreenTint, myBlueTint, myAlphaTint));

			// The z offset shifts the new entity's transform before it is placed.
			transformComponent.z += myZOffset;

			return newEntity;
		}
	}
}
