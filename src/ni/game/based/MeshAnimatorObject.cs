/*
 * Wraps a pooled mesh animator as a serializable display object. Sequence, frame, playback,
 * camera, color, tiling, hue-change and blend settings are kept in fields and pushed onto the
 * animator by applyConfig. onCreated adds entity components and, when a resource name is set,
 * calls setMesh and then applyConfig; that order is required because applyConfig dereferences
 * myMeshAnimator without a check. Both setMesh and the destroy handler reset an animator's colors
 * before handing it back to MeshAnimatorPool under its resource name. serialize omits most
 * settings that still hold the defaults _unSerializeImpl falls back to.
 */
using System;
using System.Collections.Generic;
using Alignments;
using App.Editor.Events;
using App.Jobs;
using CommandQueues;
using ni.animation;
using ni.animation.mesh;
using ni.events;
using ni.game.gameresources;
using ni.game.tutorial;
using ni.serialization;
using ni.utils;
using ni.utils.math;
using ni.utils.str;
using Serialization.Values;
using UnityEngine;
using Object = UnityEngine.Object;

namespace ni.game.based
{
	public class MeshAnimatorObject : DisplayObject
	{
		private Str myResName = Str.Empty;
		private int myFrameIndex;
		/// <summary>
		/// -1 means no sequence index was chosen: serialize then omits "sequence", and applyConfig
		/// uses the index only when mySequenceName is empty.
		/// </summary>
		private int mySequence = -1;
		/// <summary>
		/// A non-empty sequence name takes priority over mySequence in applyConfig.
		/// </summary>
		private Str mySequenceName = Str.Empty;
		private bool myPlayAnimation;
		private bool myIsHoverable;
		/// <summary>
		/// Zero or less means no explicit rate: applyConfig then asks AnimatorRegistry and falls
		/// back to 30 fps.
		/// </summary>
		private int myFps;
		/// <summary>
		/// 6 is the default camera index: serialize omits it and _unSerializeImpl returns it when
		/// "camera" is absent.
		/// </summary>
		private int myCameraIndex = 6;
		private bool myUseTiling;
		private float myTilingScaleX = 1;
		private float myTilingScaleY = 1;
		/// <summary>
		/// When true, applyConfig turns blending on whatever myIsBlending holds.
		/// </summary>
		private bool myIsAdditive = false;
		private bool myIsBlending = false;
		private int mySrcMode = (int)UnityEngine.Rendering.BlendMode.SrcAlpha;
		private int myDstMode = (int)UnityEngine.Rendering.BlendMode.One;

		/// <summary>
		/// One entry of the serialized "hueChanges" array. applyConfig packs the first three values
		/// into one Vector4, whose w is then 0, and the last four into a second Vector4.
		/// </summary>
		private struct HueChanges
		{
			public float startHue;
			public float targetHue;
			public float AAangle;
			public float finishHue;
			public float saturationMultiplier;
			public float brightnessMultiplier;
			public float alphaMultiplier;

			public HueChanges(float startHue, float targetHue, float AAangle, float finishHue, float saturationMultiplier, float brightnessMultiplier, float alphaMultiplier)
			{
				this.startHue = startHue;
				this.targetHue = targetHue;
				this.AAangle = AAangle;
				this.finishHue = finishHue;
				this.saturationMultiplier = saturationMultiplier;
				this.brightnessMultiplier = brightnessMultiplier;
				this.alphaMultiplier = alphaMultiplier;
			}
		}

		/// <summary>
		/// Filled by _unSerializeImpl and replayed onto the renderer on every applyConfig call.
		/// </summary>
		private List<HueChanges> myHueChangesesList = new List<HueChanges>();

		/// <summary>
		/// x is hue, y saturation, z lightness and w alpha, in the units HsbaConverter produces.
		/// </summary>
		private Vector4 myHSBA = RendererHolder.DefaultHSBA;
		private Vector4 myRGBT = RendererHolder.DefaultRGBT;
		public MeshAnimator myMeshAnimator;
		public DropDownNameList myAnimationObjectName;
		public ObjectApplier MeshAnimatorObjectApplier;

		public MeshAnimatorObject() : base()
		{
		}

		/// <summary>
		/// Because the name is stored before onCreated runs, a non-empty name makes onCreated load
		/// the mesh and apply the config.
		/// </summary>
		public void loadFromResource(Str resName)
		{
			myResName = resName;
			onCreated();
		}

		protected override void onCreated()
		{
			base.onCreated();

			var entity = getEntity();
			// These components are created from the pool and added before setMesh runs, because
			// setMesh reads MeshAnimationState back from the entity.
			entity.AddComponent(GameContext.ParticlePool.CreateComponent<MeshAnimationState>());
			entity.AddComponent(GameContext.ParticlePool.CreateComponent<WorkDataComponent>());
			entity.AddComponent(GameContext.ParticlePool.CreateComponent<EntityTagger>());
			// The name index is bound to this object's name, which _unSerializeImpl fills from the
			// resource name when it is empty.
			EntityNameIndex visitedComponent = entity.AddComponent<EntityNameIndex>(GameContext.ParticlePool.CreateComponent<EntityNameIndex>());
			visitedComponent.BindEntity(entity, Str.create(name));

			if (!Str.isNullOrEmpty(myResName))
			{
				setMesh(myResName);
				applyConfig();
			}

			MeshAnimatorObjectApplier = new ObjectApplier(this);

			// Before pooling, darken, HSBA, RGBT and effect colors go back to their defaults, so
			// the animator does not return to the pool carrying this object's colors.
			addDestroyHandler(new HookHandler(() =>
			{
				if (myMeshAnimator != null && myResName != Str.Empty)
				{
					ni.game.tutorial.TutorialManager.setDarkenHSBA(getEntity(), false);
					myMeshAnimator.rendererHolder.setHSBA(RendererHolder.DefaultHSBA);
					myMeshAnimator.rendererHolder.setRGBT(RendererHolder.DefaultRGBT);
					myMeshAnimator.rendererHolder.setEffectHSBA(RendererHolder.DefaultHSBA);
					myMeshAnimator.rendererHolder.setEffectRGBT(RendererHolder.DefaultRGBT);
					MeshAnimatorPool.pushMeshAnimator(myResName, myMeshAnimator);
				}
			}));
		}

		private DropDownNameList getAnimationObjectNameDropDownList()
		{
			if (myAnimationObjectName == null)
			{
				myAnimationObjectName = new DropDownNameList("MeshAnimatorsNameEnum");
			}

			return myAnimationObjectName;
		}

		/// <summary>
		/// The index returned by the animator is stored, but mySequenceName is left as is, so
		/// applyConfig still prefers an earlier name. Without an animator, or with an empty name,
		/// nothing changes.
		/// </summary>
		public void setSequence(Str sequence)
		{
			if (myMeshAnimator != null && !Str.isNullOrEmpty(sequence))
			{
				mySequence = myMeshAnimator.setSequence(sequence);
			}
		}

		public void setSequence(int sequence)
		{
			if (myMeshAnimator != null)
			{
				myMeshAnimator.setSequence(sequence);
				mySequence = sequence;
			}
		}

		/// <summary>
		/// The frame is stored only when an animator exists; otherwise the call is ignored.
		/// </summary>
		public void setFrame(int frameIndex)
		{
			if (myMeshAnimator != null)
			{
				myMeshAnimator.setFrame(frameIndex);
				myFrameIndex = frameIndex;
			}
		}

		public int getFrame()
		{
			return myFrameIndex;
		}

		/// <summary>
		/// Reads the resource name chosen in the drop-down. An empty choice leaves the current mesh
		/// untouched.
		/// </summary>
		public void applyMesh()
		{
			Str resName = Str.create(getAnimationObjectNameDropDownList().Value);
			if (!Str.isNullOrEmpty(resName))
			{
				setMesh(resName);
				applyConfig();
			}
		}

		/// <summary>
		/// Returns the extent of the animator's bounds: min (-1,-2,0) and max (1,2,0) give (2,4,0).
		/// Without a mesh, myMeshAnimator is null and the call throws.
		/// </summary>
		public Vector3 getAABBSize()
		{
			var bounds = myMeshAnimator.calculateMaxAABB();
			return bounds.max - bounds.min;
		}

		public Vector3 getBoundsSize()
		{
			var bounds = myMeshAnimator.calculateFrameAABB();
			return bounds.max - bounds.min;
		}

		public void setDarken()
		{
			TutorialManager.setDarkenHSBA(getEntity(), true);
		}

		/// <summary>
		/// Loading the same resource again only resets the current animator and skips pooling. A
		/// different resource first sends the old animator back to the pool with default colors. It
		/// then pops a new one, parents it and binds it into the entity's MeshAnimationState and
		/// RendererHolder2 components.
		/// </summary>
		public virtual void setMesh(Str resName)
		{
			var entity = getEntity();
			if (myMeshAnimator != null && myResName != Str.Empty)
			{
				if (resName == myResName)
				{
					myMeshAnimator.reset();
					return;
				}

				ni.game.tutorial.TutorialManager.setDarkenHSBA(entity, false);
				myMeshAnimator.rendererHolder.setHSBA(RendererHolder.DefaultHSBA);
				myMeshAnimator.rendererHolder.setRGBT(RendererHolder.DefaultRGBT);
				myMeshAnimator.rendererHolder.setEffectHSBA(RendererHolder.DefaultHSBA);
				myMeshAnimator.rendererHolder.setEffectRGBT(RendererHolder.DefaultRGBT);
				MeshAnimatorPool.pushMeshAnimator(myResName, myMeshAnimator);
			}

			myResName = resName;

			myMeshAnimator = MeshAnimatorPool.popMeshAnimator(resName);

			// The popped animator becomes a child of this object.
			addChild(myMeshAnimator);

			MeshAnimationState meshAnimationState = entity.GetComponent<MeshAnimationState>(MeshAnimationState.TypeIndex);
			meshAnimationState.meshAnimator = myMeshAnimator;

			RendererHolder2 renderData = entity.GetComponent<RendererHolder2>(RendererHolder2.TypeIndex);
			renderData.renderer = myMeshAnimator.rendererHolder;
			
			myMeshAnimator.reset();
			// Applies the current tutorial darken mode to the fresh animator.
			myMeshAnimator.rendererHolder.setDarken(TutorialManager.isDarkenMode, true);
		}

		/// <summary>
		/// Turns on update registration and the hover collider, or turns both off. Enabling calls
		/// getCollider, which needs a loaded mesh.
		/// </summary>
		public void setHoverable(bool isHoverable)
		{
			myIsHoverable = isHoverable;
			if (isHoverable)
			{
				registerForUpdates();
				registerHoverCollider(getCollider());
			}
			else
			{
				unRegisterForUpdates();
				clearHoverCollider();
			}
		}

		/// <summary>
		/// Requires myMeshAnimator to be set. Settings are applied in this order: hover, sequence,
		/// frame, playback rate, camera, colors, tiling, hue ranges, then blend modes.
		/// </summary>
		public void applyConfig()
		{
			if (myIsHoverable)
			{
				registerForUpdates();
				registerHoverCollider(getCollider());
			}

			if (!Str.isNullOrEmpty(mySequenceName))
			{
				myMeshAnimator.setSequence(mySequenceName);
			}
			else if (mySequence >= 0)
			{
				myMeshAnimator.setSequence(mySequence);
			}

			// The stored frame is applied after the sequence has been chosen.
			myMeshAnimator.setFrame(myFrameIndex);

			// When the animator has no StopHandlerComponent, the rate is still set but the running
			// state is left untouched.
			StopHandlerComponent animationDataComponent = myMeshAnimator.getEntity().GetComponent<StopHandlerComponent>(StopHandlerComponent.TypeId);
			
			if (myPlayAnimation)
			{
				// An explicit rate wins. Otherwise the sequence name, or the name looked up from
				// the index, is searched in the registry, and -1 means not found. Example: myFps
				// 0, no name, mySequence 2 resolves getSequenceName(2); a registry result of -1
				// leads to 30 fps.
				if (myFps > 0)
				{
					myMeshAnimator.setCurrentSequenceFPS(myFps);
				}
				else
				{
					Str name = mySequenceName;
					if (Str.isNullOrEmpty(name) && mySequence > -1)
					{
						name = myMeshAnimator.getSequenceName(mySequence);
					}

					int fpsFromRegistry = AnimatorRegistry.getFPSFromRegistry(myMeshAnimator.getName().String, name.String);
					if (fpsFromRegistry != -1)
					{
						myMeshAnimator.setCurrentSequenceFPS(fpsFromRegistry);
					}
					else
					{
						myMeshAnimator.setCurrentSequenceFPS(30);
					}
				}

				if (animationDataComponent != null)
				{
					animationDataComponent.Play();
				}
			}
			else
			{
				if (animationDataComponent != null)
				{
					animationDataComponent.SetRunning(false);
				}
			}

			myMeshAnimator.setCameraIndex(myCameraIndex);

			myMeshAnimator.rendererHolder.setHSBA(myHSBA);
			myMeshAnimator.rendererHolder.setRGBT(myRGBT);
			if (myUseTiling)
			{
				// The object's local x/y scale is copied into the animator's transform data before
				// tiling is applied.
				myMeshAnimator.TransformDataComponent.setScale(transform.localScale.x, transform.localScale.y);
				myMeshAnimator.tiling(myTilingScaleX, myTilingScaleY);
			}

			// Clearing first keeps repeated applyConfig calls from stacking the same hue ranges on
			// the renderer.
			myMeshAnimator.rendererHolder.clearHueRangeList();

			for (int i = 0; i < myHueChangesesList.Count; i++)
			{
				HueChanges hueChanges = myHueChangesesList[i];

				myMeshAnimator.rendererHolder.addHueChange(
					new Vector4(
						hueChanges.startHue, hueChanges.targetHue, hueChanges.AAangle),
					new Vector4(hueChanges.finishHue, hueChanges.saturationMultiplier, hueChanges.brightnessMultiplier,
						hueChanges.alphaMultiplier));
			}

			// Additive mode always turns blending on; otherwise the stored blending flag is used.
			if (myIsAdditive)
			{
				myMeshAnimator.rendererHolder.IsBlending = true;
			}
			else
			{
				myMeshAnimator.rendererHolder.IsBlending = myIsBlending;
			}

			myMeshAnimator.rendererHolder.SrcMode = mySrcMode;
			myMeshAnimator.rendererHolder.DstMode = myDstMode;
		}

		public Str getResName()
		{
			return myResName;
		}

		/// <summary>
		/// Delegates to the animator and throws when no mesh is loaded.
		/// </summary>
		public override Collider getCollider()
		{
			return myMeshAnimator.getCollider();
		}

		/// <summary>
		/// The material hooks do nothing here; color and blend state reach the animator's
		/// rendererHolder through applyConfig.
		/// </summary>
		protected override void setMaterial(Material material)
		{
		}

		protected override Material getMaterial()
		{
			return null;
		}

		protected override void setMaterialSettings(MaterialSettings settings)
		{
		}

		/// <summary>
		/// resName and frameIndex are always written. The other fields are written only when they
		/// differ from the defaults read back in _unSerializeImpl. The final renderer call
		/// dereferences myMeshAnimator.
		/// </summary>
		public override void serialize(JsonSerializer serializer)
		{
			base.serialize(serializer);

			serializeTransformData(serializer);

			serializer.add("resName", myResName);

			if (mySequence >= 0)
			{
				serializer.add("sequence", mySequence);
			}

			if (!Str.isNullOrEmpty(mySequenceName))
			{
				serializer.add("sequenceName", mySequenceName);
			}

			if (myUseTiling)
			{
				serializer.add("useTiling", myUseTiling);
			}

			if (NIMathUtils.notEqual(myTilingScaleX, 1.0f))
			{
				serializer.add("tilingScaleX", myTilingScaleX);
			}

			if (NIMathUtils.notEqual(myTilingScaleY, 1.0f))
			{
				serializer.add("tilingScaleY", myTilingScaleY);
			}

			serializer.add("frameIndex", myFrameIndex);
			if (myPlayAnimation)
			{
				serializer.add("playAnimation", myPlayAnimation);
			}

			if (myIsHoverable)
			{
				serializer.add("isHoverable", myIsHoverable);
			}

			if (myFps > 0)
			{
				serializer.add("fps", myFps);
			}

			if (myCameraIndex != 6)
			{
				serializer.add("camera", myCameraIndex);
			}

			// HSBA values are written in converted units, and only when hue, saturation or
			// lightness is non-zero or alpha is below 1.
			if (myHSBA.x != 0)
			{
				serializer.add("hue", HsbaConverter.convertHue(myHSBA.x));
			}

			if (myHSBA.y != 0)
			{
				serializer.add("saturation", HsbaConverter.convertSaturation(myHSBA.y));
			}

			if (myHSBA.z != 0)
			{
				serializer.add("lightness", HsbaConverter.convertLightness(myHSBA.z));
			}

			if (myHSBA.w < 1)
			{
				serializer.add("alpha", HsbaConverter.convertAlpha(myHSBA.w));
			}

			// Tints are written only when they leave their defaults of 1 for red, green and blue
			// and 0 for alpha.
			if (myRGBT.x != 1f)
			{
				serializer.add("redTint", myRGBT.x);
			}

			if (myRGBT.y != 1f)
			{
				serializer.add("greenTint", myRGBT.y);
			}

			if (myRGBT.z != 1f)
			{
				serializer.add("blueTint", myRGBT.z);
			}

			if (myRGBT.w != 0f)
			{
				serializer.add("alphaTint", myRGBT.w);
			}

			MeshAnimatorSerializer.serializeRendererHolderData(serializer, myMeshAnimator.rendererHolder);
		}

		/// <summary>
		/// The base is called with false so that onCreated runs once, at the end, after every field
		/// it depends on has been read.
		/// </summary>
		protected override void _unSerializeImpl(JsonSerializer serializer, bool callOnCreate)
		{
			base._unSerializeImpl(serializer, false);

			unSerializeTransformData(serializer);

			myResName = serializer.getStr("resName");
			
			// The drop-down and an empty object name are filled from the resource name before
			// onCreated binds the name index.
			getAnimationObjectNameDropDownList().Value = myResName.String;
			if (string.IsNullOrEmpty(base.name))
			{
				base.name = myResName.String;
			}
			
			mySequenceName = serializer.getStr("sequenceName");
			mySequence = serializer.getInt("sequence", -1);
			myCameraIndex = serializer.getInt("camera", 6);
			myFrameIndex = serializer.getInt("frameIndex", 0);
			myPlayAnimation = serializer.getBool("playAnimation", false);

			myIsHoverable = serializer.getBool("isHoverable", false);
			myFps = serializer.getInt("fps", 0);

			// Color values are stored as integers and converted on read; alpha falls back to 100
			// before conversion.
			float hue = HsbaConverter.convertHue(serializer.getInt("hue", 0));
			float saturation = HsbaConverter.convertSaturation(serializer.getInt("saturation", 0));
			float lightness = HsbaConverter.convertLightness(serializer.getInt("lightness", 0));
			float alpha = HsbaConverter.convertAlpha(serializer.getInt("alpha", 100));

			myHSBA = new Vector4(hue, saturation, lightness, alpha);

			float redTint = serializer.getFloat("redTint", 1);
			float greenTint = serializer.getFloat("greenTint", 1);
			float blueTint = serializer.getFloat("blueTint", 1);
			float alphaTint = serializer.getFloat("alphaTint", 0);

			myRGBT = new Vector4(redTint, greenTint, blueTint, alphaTint);

			myUseTiling = serializer.getBool("useTiling", false);
			myTilingScaleX = serializer.getFloat("tilingScaleX", 1);
			myTilingScaleY = serializer.getFloat("tilingScaleY", 1);
			
			myIsAdditive = serializer.getBool("isAdditive", false);
			myIsBlending = serializer.getBool("isBlending", false);
			mySrcMode = serializer.getInt("srcMode", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
			myDstMode = serializer.getInt("dstMode", (int)UnityEngine.Rendering.BlendMode.One);

			// A missing array leaves the list unchanged, and each missing item field reads as 0.
			JsonSerializer.Array hueChanges = serializer.getArray("hueChanges");

			if (hueChanges != null)
			{
				for (int i = 0; i < hueChanges.size(); ++i)
				{
					JsonSerializer it = hueChanges.getItem(i);
					
					myHueChangesesList.Add(new HueChanges(
						it.getFloat("startHue", 0f), 
						it.getFloat("targetHue", 0f),
						it.getFloat("AAangle", 0f),
						it.getFloat("finishHue", 0f),
						it.getFloat("saturationMultiplier", 0f),
						it.getFloat("brightnessMultiplier", 0f),
						it.getFloat("alphaMultiplier", 0f)
						));
				}
			}

			if (callOnCreate)
			{
				onCreated();
			}
		}
	}
}
