/*
 * Plays frame-by-frame animation on a single quad mesh: for plain animators each frame's vertices
 * and uv are copied into the mesh whenever a per-frame countdown runs out. Sequences are found by
 * name or index, can be split into per-camera variants, and can be wrapped by In and Out sequences
 * that play before or after them. A composite animator also owns child parts: it forwards sequence
 * switches, speed-scaled time and enable state to them, and replays key frames that run tweens and
 * commands on those parts. unSerialize builds the object from JSON in a fixed order: sequences,
 * then mesh and material, then In/Out links, parts, layouts and up-part key frame edits.
 * _setSequence is the switch that sequence changes go through; it resets the frame counters and
 * lastProcessedFrame that update, _update and processKeyFrame then share.
 */
using System;
using System.Collections.Generic;
using ni.serialization;
using ni.ui.alignment;
using ni.utils.mesh;
using ni.utils.str;
using UnityEngine;
using ni.game.based;
using ni.game.logic;
using ni.utils.material;
using ni.utils.math;
using Alignments;
using App.Cheats;
using App.Editor.Events;
using App.Jobs;
using CommandQueues;
using Effects;

namespace ni.animation.mesh
{
	/// <summary>
	/// Three lookups describe one sequence set and must stay aligned: mySequences and
	/// mySequencesNames by index, and mySequencesMap by name. registerSequence, _sys_addSequence
	/// and _sys_removeSequence each update all three together, and a registered sequence's myIndex
	/// equals its slot.
	/// </summary>
	public class MeshAnimator : BaseObject, IAnimatable
	{
		/// <summary>
		/// Index of the frame now shown in the current sequence; for composites it is also the
		/// frame number handed to processKeyFrame.
		/// </summary>
		private int myCurFrameIndex;
		/// <summary>
		/// Seconds per frame, the reciprocal of the current sequence's fps; at 25 fps it is 0.04.
		/// </summary>
		private float mySequenceFrameTime;
		/// <summary>
		/// Countdown to the next frame step; _update subtracts elapsed time from it and refills it
		/// from mySequenceFrameTime after each step.
		/// </summary>
		private float myCurFrameTime;
		
		/// <summary>
		/// The quad whose vertices and uv are overwritten with each frame; it is also given to the
		/// MeshFilter and the mesh collider, and it is handed back to MeshUtils in onDestroyEvent.
		/// </summary>
		private Mesh myMesh;
		
		private static readonly Str str_Textures_temp_spots = Str.create("Textures/utils/spots");
		/// <summary>
		/// Sequence names, stored at the same index as the matching entry in mySequences.
		/// </summary>
		private readonly ActionList<Str> mySequencesNames = new ActionList<Str>(8);
		private readonly ActionList<Sequence> mySequences = new ActionList<Sequence>(8);
		/// <summary>
		/// Name lookup used by setSequence, getSequenceIndex and processSequence; a null result
		/// means the name is unknown.
		/// </summary>
		private readonly LookupMap<Str, Sequence> mySequencesMap = new LookupMap<Str, Sequence>();
		
		/// <summary>
		/// Child parts in the order they were added; the per-part loops for updates, colliders,
		/// enable state, sequence forwarding and hit tests all walk this list.
		/// </summary>
		private readonly List<SequencePart> myParts = new List<SequencePart>();
		
		/// <summary>
		/// Set by addPart for shadow parts; when several are added, only the last one is kept.
		/// </summary>
		private BaseObject myShadow = null;
		public BaseObjectHolderApplier myBaseObjectHolderApplier = null;
		
		/// <summary>
		/// The sequence actually played: the camera variant chosen from myBaseSequence, or
		/// myBaseSequence itself when it has no variants.
		/// </summary>
		private Sequence myCurrentSequence;
		/// <summary>
		/// The sequence resolved from the requested index before a camera variant is picked;
		/// setCurrentSequenceFPS edits both this one and myCurrentSequence.
		/// </summary>
		private Sequence myBaseSequence;
		
		private Callback myChangedSequenceDelegate = null;
		
		/// <summary>
		/// True when the JSON has a base string; a part whose name equals myName is then built from
		/// the embedded baseJson.
		/// </summary>
		private bool myHasBase = false;
		
		private StopHandlerComponent myDeltaTimeUpdaterComponent = null;
		/// <summary>
		/// Runs once after an In sequence hands over to its main sequence, and is cleared at that
		/// point.
		/// </summary>
		private Callback myInAnimationHook;
		
		/// <summary>
		/// Empty frame array for main sequences that unSerialize creates when only their In or Out
		/// sequence exists.
		/// </summary>
		private static readonly Frame[] NO_FRAMES = new Frame[0];
		
		/// <summary>
		/// Counts switches that passed the alive check; a count of 1 marks the first switch, which
		/// is the one allowed a random idle start frame.
		/// </summary>
		private int mySequenceChangesCount = 0;
		/// <summary>
		/// Frame number that processKeyFrame handled last; set to -1 on every switch so frame 0 is
		/// processed again.
		/// </summary>
		private int lastProcessedFrame = -1;
		/// <summary>
		/// Next index that registerSequence hands out while unSerialize reads sequences.
		/// </summary>
		private int mySequenceIndexDuringSerialization = 0;
		
		/// <summary>
		/// In and Out sequences collected while sequences are read; unSerialize links them to their
		/// main sequences only after all sequences exist.
		/// </summary>
		private readonly List<Sequence> myInSequences = new List<Sequence>();
		[SerializeField]
		private List<Sequence> myOutSequences = new List<Sequence>();
		
		private int CurFrameIndex
		{
			get{ return myCurFrameIndex; }
			set{ myCurFrameIndex = value; }
		}
		
		private float CurFrameTime
		{
			get{ return myCurFrameTime; }
			set{ myCurFrameTime = value; }
		}
		
		public float SequenceFrameTime
		{
			get{ return mySequenceFrameTime; }
			set{ mySequenceFrameTime = value; }
		}
		
		public StopHandlerComponent DeltaTimeUpdaterComponent
		{
			get
			{
				return myDeltaTimeUpdaterComponent;
			}
		}
		
		/// <summary>
		/// Attaches a pooled MeshAnimationState and StopHandlerComponent to the entity, then builds
		/// the renderer holder and hands it to RendererHolder2. The StopHandlerComponent becomes
		/// DeltaTimeUpdaterComponent, which gates update and selects forced timing.
		/// </summary>
		protected override void onBaseObjectConstructed (Entity thisEntity)
		{
			MeshAnimationState meshAnimationState = thisEntity.AddComponent<MeshAnimationState>(GameContext.ParticlePool.CreateComponent<MeshAnimationState>());
			meshAnimationState.meshAnimator = this;
			
			myDeltaTimeUpdaterComponent = thisEntity.AddComponent<StopHandlerComponent>(GameContext.ParticlePool.CreateComponent<StopHandlerComponent>());
			myDeltaTimeUpdaterComponent.activeObject = this;
			myDeltaTimeUpdaterComponent.isEnabled = true;
			
			// The holder gets foreachPart so it can reach the part renderers, and a predicate that
			// is false while this object's own part type is a tech type.
			rendererHolder = new RendererHolder(addComponent<MeshRenderer>(), TransformDataComponent, foreachPart, ()=>{ return !isTechPartType(myPartType); } );
			
			RendererHolder2 renderComponent = thisEntity.GetComponent<RendererHolder2>(RendererHolder2.TypeIndex);
			renderComponent.renderer = rendererHolder;
		}
		
		public static TAnimator createErrorAnimator<TAnimator>(Str objectName)
			where TAnimator : BaseObject
		{
			// The runtime cast throws InvalidCastException when TAnimator is not MeshAnimator or
			// one of its base types.
			return (TAnimator)createErrorAnimator(objectName);
		}
		
		/// <summary>
		/// Builds an animator that shows a small circle mesh with the spots texture and holds one
		/// single-frame idle0 sequence; unSerialize uses it for a base part when baseJson is
		/// absent.
		/// </summary>
		public static BaseObject createErrorAnimator(Str objectName)
		{
			MeshAnimator meshAnimator = BaseObject.createObject<MeshAnimator>();
			
			meshAnimator.myMesh = MeshUtils.createCircleMesh(4, 0.15f);
			meshAnimator.myName = Str.create(objectName.String);
			
			ResourceHandle<Texture> texture = GameContext.ProfileStore.GetResourceOrFail<Texture>(str_Textures_temp_spots);
			
			MeshRenderer meshRenderer = meshAnimator.rendererHolder.Renderer;
			meshRenderer.material = MaterialUtils.allocMaterialComplexTint("Error - " + objectName.String);
			
			meshRenderer.material.mainTexture = texture.Asset();
			meshRenderer.material.color = new Color(1, 1, 1, 1);
			meshRenderer.material.shader = MaterialUtils.shaderHSBA;
			
			MeshFilter meshFilter = meshAnimator.addComponent<MeshFilter>();
			meshFilter.mesh = meshAnimator.myMesh;
			
			// The single frame takes its vertices and uv straight from the circle mesh, so copying
			// the frame back into the mesh changes nothing.
			Sequence sequence = new Sequence();
			sequence.myIndex = 0;
			sequence.myFPS = 1;
			sequence.myFrames = new Frame[1];
			
			Frame frame = new Frame();
			frame.myPivot = Vector2.zero;
			frame.mySize = Vector2.one;
			frame.uv = meshAnimator.myMesh.uv;
			frame.vertices = meshAnimator.myMesh.vertices;
			frame.myUVSize = Vector2.one;
			frame.myRotated = false;
			
			sequence.myFrames[0] = frame;
			
			// Registered at index 0 as idle0 in all three lookups, and made default, idle and
			// current at once.
			meshAnimator.mySequences.Set(0, sequence);
			meshAnimator.mySequencesNames.Set(0, SystemStrings.str_idle0);
			
			meshAnimator.mySequencesMap[SystemStrings.str_idle0] = sequence;
			
			meshAnimator.myDefaultSequence = 0;
			meshAnimator.myIdleSequence = 0;
			meshAnimator.myCurrentSequence = sequence;
			
			// Updates are turned off and the stop handler is stopped, so the single frame never
			// advances.
			meshAnimator.DeltaTimeUpdaterComponent.isEnabled = false;
			meshAnimator.DeltaTimeUpdaterComponent.StopWithCallback(null);
			
			return meshAnimator;
		}
		
		/// <summary>
		/// Runs the action on the renderer holder of every part that has one.
		/// </summary>
		private void foreachPart(Action<RendererHolder> action)
		{
			for (int i = 0; i < myParts.Count; i++)
			{
				RendererHolder partRendererHolder = myParts[i].mySequencePart.rendererHolder;
				if (partRendererHolder != null)
				{
					action(partRendererHolder);
				}
			}
		}

		public void setChangedSequenceDelegate(Callback changedSequenceDelegate)
		{
			myChangedSequenceDelegate = changedSequenceDelegate;
		}
		
		public override Str getAnimatorType()
		{
			return str_meshAnimator;
		}
		
		public override Bounds calculateFrameAABB()
		{
			return calculateFrameAABB(true);
		}
		
		/// <summary>
		/// Recalculates bounds from the frame now in the mesh and scales only x and y by the local
		/// scale; both corners get z 0, so the box is flat. Example: bounds x from -0.5 to 0.5 with
		/// localScale.x 2 give -1 to 1; with considerScale false they stay as they are.
		/// </summary>
		public Bounds calculateFrameAABB(bool considerScale)
		{
			myMesh.RecalculateBounds();
			Bounds result = myMesh.bounds;
			
			float left = result.min.x * (considerScale ? transform.localScale.x : 1);
			float bottom = result.min.y * (considerScale ? transform.localScale.y : 1);
			
			float right = result.max.x * (considerScale ? transform.localScale.x : 1);
			float top = result.max.y * (considerScale ? transform.localScale.y : 1);
			
			result.min = new Vector3(left, bottom, 0);
			result.max = new Vector3(right, top, 0);
			
			return result;
		}
		
		/// <summary>
		/// A hit counts if this renderer passes the alpha test or any part does; parts are checked
		/// in myParts order and the first hit ends the search.
		/// </summary>
		public override bool testAlphaForHit (RaycastHit hit)
		{
			if (BaseObject.testAlphaForHit(hit, rendererHolder.Renderer))
			{
				return true;
			}
			
			for (int i = 0; i < myParts.Count; i++)
			{
				BaseObject sequencePart = myParts[i].mySequencePart;
				if (sequencePart.testAlphaForHit(hit))
				{
					return true;
				}
			}
			
			return false;
		}

		/// <summary>
		/// Acts only when the camera actually changes: it reselects the current sequence for the
		/// new camera, then passes the camera down to MeshAnimator parts, which repeat the same
		/// step.
		/// </summary>
		public void setCameraIndex(int cameraIndex)
		{
			if (myCurrentCamera != cameraIndex)
			{
				myCurrentCamera = cameraIndex;
				
				// Camera variants carry the index of their main sequence, so this picks the same
				// main sequence again; forceSwitching stops its In sequence from replaying.
				setSequence(myCurrentSequence.myIndex, true);
				
				for (int i = 0; i < myParts.Count; i++)
				{
					MeshAnimator meshAnimator = myParts[i].mySequencePart as MeshAnimator;
					if (meshAnimator != null)
					{
						meshAnimator.setCameraIndex(cameraIndex);
					}
				}
			}
		}
		
		public int getCameraIndex()
		{
			return myCurrentCamera;
		}
		
		public Str getSequenceName(int sequenceIndex)
		{
			return mySequencesNames.GetAt(sequenceIndex);
		}
		
		public Sequence getSequence(Str sequenceName)
		{
			return mySequencesMap[sequenceName];
		}
		
		public ActionList<Str> getSequences()
		{
			return mySequencesNames;
		}
		
		/// <summary>
		/// When the name is unknown, the default sequence is played instead; the returned index
		/// tells the caller which sequence was chosen.
		/// </summary>
		public int setSequence(Str sequenceName, bool forceSwitching = false)
		{
			Sequence sequence = mySequencesMap[sequenceName];
			if (sequence == null)
			{
				setSequence(getDefaultSequence(), forceSwitching);
				return getDefaultSequence();
			}
			
			setSequence(sequence.myIndex, forceSwitching);
			return sequence.myIndex;
		}
		
		public void setSequence(int sequenceIndex, bool forceSwitching = false)
		{
			_setSequence(sequenceIndex, true, forceSwitching);
		}
		
		/// <summary>
		/// If the playing sequence has an Out sequence, that clip is started and false is returned,
		/// with endOfAnimation deferred to the clip's end. Otherwise endOfAnimation runs at once
		/// and true is returned.
		/// </summary>
		public override bool _sys_stopFinalization (Callback endOfAnimation)
		{
			if (myCurrentSequence != null && myCurrentSequence.outSequence != null)
			{
				createOutAnimation(myCurrentSequence, endOfAnimation);
				return false;
			}
			else
			{
				if (endOfAnimation != null)
				{
					endOfAnimation();
				}
				
				return true;
			}
		}

		/// <summary>
		/// Requires a current sequence; the hook is stored on the sequence now played, which may be
		/// a camera variant.
		/// </summary>
		public void setEndAnimationHook(Callback endOfAnimation)
		{
			myCurrentSequence.endOfAnimationHook = endOfAnimation;
		}
		
		/// <summary>
		/// Switches to the Out sequence without the In check. It then attaches a one-shot system
		/// delegate that runs endOfAnimation and returns true; that true result makes _update hold
		/// the clip on its last frame.
		/// </summary>
		private void createOutAnimation(Sequence sequence, Callback endOfAnimation)
		{
			Callback ret = delegate()
			{
				if (endOfAnimation != null)
				{
					endOfAnimation();
				}
			};
			_setSequence(sequence.outSequence.myIndex, false, true);
			
			sequence.outSequence._sys_endOfAnimationDelegate = delegate
			{
				ret();
				return true;
			};
		}
		
		/// <summary>
		/// Plays the In sequence first. When it ends, its one-shot delegate switches to the
		/// requested sequence with checkIn false, so the In clip is not started again, and then
		/// fires myInAnimationHook once. The delegate returns false, but by then the switch has
		/// already replaced the current sequence.
		/// </summary>
		private void createInAnimation(Sequence sequence, int sequenceIndex)
		{
			Callback ret = delegate
			{
				_setSequence(sequenceIndex, false, true);
				
				if (myInAnimationHook != null)
				{
					myInAnimationHook();
					myInAnimationHook = null;
				}
			};
			
			// The delegate goes on the entry stored at the In sequence's index in mySequences, the
			// same entry that is then played.
			Sequence inSequence = mySequences.GetAt(sequence.inSequence.myIndex);
			if (inSequence != null)
			{
				inSequence._sys_endOfAnimationDelegate = delegate
				{
					ret();
					return false;
				};
			}
			
			_setSequence(sequence.inSequence.myIndex, false, true);
		}
		
		/// <summary>
		/// Uses the stored composite frame count when it is non-zero. Otherwise, with more than one
		/// key frame, it takes the frame count of the first independent part in myParts, or 1 if
		/// that part is not a MeshAnimator or has no frames; every other case gives 1. Example: no
		/// stored count, two key frames and a first independent part with 12 frames give 12.
		/// </summary>
		private int calculateSequenceFramesCountForComposite()
		{
			if (myCurrentSequence.myFramesCountForComposite == 0)
			{
				ActionList<KeyFrame> keyFrames = myCurrentSequence.myKeyFrames;
				if (keyFrames != null && keyFrames.GetCount() > 1)
				{
					for (int i = 0; i < myParts.Count; i++)
					{
						SequencePart part = myParts[i];
						if (part.myIndependent)
						{
							MeshAnimator partAsAnimator = part.mySequencePart as MeshAnimator;
							if (partAsAnimator == null)
							{
								return 1;
							}
							int frameCount = partAsAnimator.SequenceFrameCount;
							if (frameCount == 0)
							{
								return 1;
							}
							
							return frameCount;
						}
					}
				}
				
				return 1;
			}
			else
			{
				return myCurrentSequence.myFramesCountForComposite;
			}
		}
		
		/// <summary>
		/// Performs a sequence switch in a fixed order: reset counters, resolve the index with a
		/// fallback to the default, pick the camera variant, let an In sequence take over, then
		/// notify the listener, forward to parts, set frame timing and the mesh, update enable
		/// state, apply key frame 0, recompute bounds and refresh window values.
		/// </summary>
		private void _setSequence(int sequenceIndex, bool checkIn, bool forceSwitching)
		{
			// Objects that are no longer alive are ignored completely, change counter included.
			if (!isAlive())
			{
				return;
			}
			
			mySequenceChangesCount++;
			// Reset so that processKeyFrame(0) further down runs even when frame 0 was the last
			// frame handled.
			lastProcessedFrame = -1;
			
			// A pending stop request is dropped, because a new sequence resumes playback.
			if (DeltaTimeUpdaterComponent.IsStopRequested())
			{
				DeltaTimeUpdaterComponent.ClearStopRequest();
			}
			
			// An index with no entry falls back to myDefaultSequence.
			Sequence sequence = mySequences.GetAt(sequenceIndex);
			if (sequence == null)
			{
				sequence = mySequences.GetAt(myDefaultSequence);
			}
			
			myBaseSequence = sequence;
			
			// Variant choice: the slot for myCurrentCamera, else slot 6, else the first non-null
			// slot. Example: variants in slots 2 and 6 with camera 4 pick slot 6; with only slot 2
			// filled, slot 2. If every slot is null, myCurrentSequence keeps its previous value.
			if (sequence.myCameras != null && !sequence.myCameras.IsEmpty())
			{
				if (sequence.myCameras.GetAt(myCurrentCamera) != null)
				{
					myCurrentSequence = sequence.myCameras.GetAt(myCurrentCamera);
				}
				else if (sequence.myCameras.GetAt(6) != null)
				{
					myCurrentSequence = sequence.myCameras.GetAt(6);
				}
				else
				{
					for (int i = 0; i < sequence.myCameras.GetCount(); i++)
					{
						if (sequence.myCameras.GetAt(i) != null)
						{
							myCurrentSequence = sequence.myCameras.GetAt(i);
							break;
						}
					}
				}
			}
			else
			{
				myCurrentSequence = sequence;
			}
			
			// The In sequence plays first only when checking is requested and the switch is not
			// forced; the rest of this method then runs when createInAnimation switches to the In
			// clip and, later, back to this sequence.
			if (checkIn && !forceSwitching && sequence.inSequence != null)
			{
				createInAnimation(sequence, sequenceIndex);
				return;
			}

			if (myChangedSequenceDelegate != null)
			{
				myChangedSequenceDelegate();
			}
			
			// Independent parts get the sequence by name and resolve it in their own table,
			// falling back to their default; dependent parts get the same index. Each call carries
			// forceSwitching.
			for (int i = 0; i < myParts.Count; i++)
			{
				SequencePart part = myParts[i];
				MeshAnimator partAsAnimator = part.mySequencePart as MeshAnimator;
				if (partAsAnimator != null)
				{
					if (part.myIndependent)
					{
						partAsAnimator.setSequence(mySequencesNames.GetAt(sequenceIndex), forceSwitching);
					}
					else
					{
						partAsAnimator.setSequence(sequenceIndex, forceSwitching);
					}
				}
			}
			
			Frame[] frames = myCurrentSequence.myFrames;
			if (frames != null && frames.Length > 0)
			{
				if (isComposite())
				{
					// Composites count frames from their parts or stored count instead of their
					// own frame array.
					SequenceFrameCount = calculateSequenceFramesCountForComposite();
				}
				else
				{
					SequenceFrameCount = frames.Length;
				}
				
				// Outside an editor, the first switch to idle starts on a random frame so that
				// copies of the same object do not animate in lockstep. It steps through setFrame
				// up to that frame so composite key frames are replayed.
				if (!GameContext.IsEditorRunning() && mySequenceChangesCount == 1 && myIdleSequence == myCurrentSequence.myIndex && frames.Length > 1)
				{
					//First change sequence only for idle animation
					int frameNum = NIMathUtils.randomNormal(0, frames.Length - 1);
					for (int i = 0; i <= frameNum; i++)
					{
						setFrame(i);
					}
				}
				else
				{
					CurFrameIndex = 0;
				}
				
				// Frame time is the reciprocal of fps, so 25 fps gives 0.04 s; the countdown
				// starts full, so the first frame is shown for a whole period.
				SequenceFrameTime = 1f / myCurrentSequence.myFPS;
				CurFrameTime = SequenceFrameTime;
				
				// The selected frame is copied into the mesh, and the collider is refreshed to
				// match.
				Frame frame = frames[CurFrameIndex];
				
				myMesh.vertices = frame.vertices;
				myMesh.uv = frame.uv;
				
				updateCollider();
			}
			
			// With no frames the renderer is disabled. Outside an editor it is enabled only if
			// enableAtRuntime is set.
			setEnabled(frames != null && (GameContext.IsEditorRunning() || enableAtRuntime));
			
			// Composite sequences apply their frame-0 key frames straight away.
			if (isComposite())
			{
				processKeyFrame(0);
			}
			
			// Bounds of the filter's shared mesh are recomputed after the vertices have changed.
			GetComponent<MeshFilter>().sharedMesh.RecalculateBounds();
			
			if (isWindow())
			{
				setCalcVars(null);
			}
		}

		/// <summary>
		/// Gives a part a collider, sends its window events to the holder and registers it as the
		/// holder's subordinate.
		/// </summary>
		private void addPartCollider(BaseObject baseObjectHolder, BaseObject part)
		{
			part.addCollider(baseObjectHolder);
			part.setWindowEventsHandler(baseObjectHolder);
			baseObjectHolder.addSubordinate(part);
		}
		
		/// <summary>
		/// Reuses the MeshCollider already on this object, or adds one, and clears its cooking
		/// options.
		/// </summary>
		public override Collider getCollider()
		{
			MeshCollider collider = PositionUtils.GetOrAddComponent<MeshCollider>(this);
			collider.cookingOptions = MeshColliderCookingOptions.None;
			
			return collider;
		}
		
		/// <summary>
		/// Does nothing while the renderer is disabled. Non-composites just use the base collider.
		/// A composite without a listener becomes its own event holder and registers for updates,
		/// which removeCollider undoes.
		/// </summary>
		public override void addCollider(BaseObject listener = null)
		{
			if (!rendererHolder.Renderer.enabled)
			{
				return;
			}
			
			if (isComposite())
			{
				BaseObject baseObjectHolderCollider = null;
				if (listener != null)
				{
					baseObjectHolderCollider = listener;
				}
				else
				{
					baseObjectHolderCollider = this;
					baseObjectHolderCollider.registerForUpdates();
				}
				
				bool hasHotzone = false;
				for (int i = 0; i < myParts.Count; i++)
				{
					// Hotzone parts receive events. Bounds parts only get a collider component and
					// are not made subordinates.
					BaseObject part = myParts[i].mySequencePart;
					if (part.PartType == PartTypeEnum.hotzone)
					{
						hasHotzone = true;
						
						addPartCollider(baseObjectHolderCollider, part);
					}
					else if (part.PartType == PartTypeEnum.bounds)
					{
						part.getCollider();
					}
				}
				
				// When there is no hotzone part, every part that is not a tech type receives
				// events instead.
				if (!hasHotzone)
				{
					for (int i = 0; i < myParts.Count; i++)
					{
						BaseObject part = myParts[i].mySequencePart;
						if (!isTechPartType(part.PartType))
						{
							addPartCollider(baseObjectHolderCollider, part);
						}
					}
				}
				
				// Windows also get their own base collider on top of the part colliders.
				if (isWindow())
				{
					base.addCollider(listener);
				}
			}
			else
			{
				base.addCollider(listener);
			}
		}
		
		/// <summary>
		/// Composites drop their update registration and the collider of every part; other objects
		/// use the base removal.
		/// </summary>
		public override void removeCollider()
		{
			if (isComposite())
			{
				unRegisterForUpdates();
				
				for (int i = 0; i < myParts.Count; i++)
				{
					myParts[i].mySequencePart.removeCollider();
				}
			}
			else
			{
				base.removeCollider();
			}
		}
		
		/// <summary>
		/// Refreshes whatever depends on the current frame: the object's own mesh collider for
		/// non-composites, the part colliders for composites, and the tiled shader's UV rectangle.
		/// </summary>
		public override void updateCollider()
		{
			if (myCollider != null && !isComposite())
			{
				myCollider.sharedMesh = null; //Without this hack Unity doesn't update the collider mesh
				myCollider.cookingOptions = MeshColliderCookingOptions.None;
				myCollider.sharedMesh = myMesh;
			}
			
			if (isComposite())
			{
				for (int i = 0; i < myParts.Count; i++)
				{
					myParts[i].mySequencePart.updateCollider();
				}
			}
			
			// For tiled rendering, uv corners 0 and 2 of the current frame are passed to the
			// shader as the rectangle bounds, so the frame needs at least three uv entries. The
			// shader is rebuilt only when the frame's rotation flag differs from the holder's.
			if (rendererHolder != null && rendererHolder.isTiled())
			{
				Frame frame = myCurrentSequence.myFrames[CurFrameIndex];
				
				Vector2[] uv = frame.uv;
				Vector2 luv = uv[0];
				Vector2 ruv = uv[2];
				
				rendererHolder.Renderer.material.SetFloat("_UVX0", luv.x);
				rendererHolder.Renderer.material.SetFloat("_UVY0", luv.y);
				rendererHolder.Renderer.material.SetFloat("_UVX1", ruv.x);
				rendererHolder.Renderer.material.SetFloat("_UVY1", ruv.y);
				
				if (rendererHolder.IsRotated != frame.myRotated)
				{
					rendererHolder.IsRotated = frame.myRotated;
					rendererHolder.updateShader(false);
				}
			}
		}
		
		/// <summary>
		/// Returns -1 for an unknown name; setSequenceFPS and the In/Out length setters treat that
		/// as "ignore".
		/// </summary>
		public int getSequenceIndex(Str sequenceName)
		{
			Sequence sequence = mySequencesMap[sequenceName];
			if (sequence != null)
			{
				return sequence.myIndex;
			}
			return -1;
		}
		
		public Sequence getCurrentSequence()
		{
			return myCurrentSequence;
		}
		
		/// <summary>
		/// A camera variant reports the index of its main sequence.
		/// </summary>
		public int getCurrentSequenceIndex()
		{
			return myCurrentSequence.myIndex;
		}
		
		/// <summary>
		/// Before any sequence is set, the default sequence's name is returned. With
		/// getMainSequenceName, In and Out clips report the sequence they belong to; camera
		/// variants share their main index, so the name lookup already gives the main name.
		/// </summary>
		public Str getCurrentSequenceName(bool getMainSequenceName = false)
		{
			if (myCurrentSequence == null)
			{
				return mySequencesNames.GetAt(getDefaultSequence());
			}
			
			if (getMainSequenceName && myCurrentSequence.myMainSequenceName != null)
			{
				return myCurrentSequence.myMainSequenceName;
			}
			
			return mySequencesNames.GetAt(myCurrentSequence.myIndex);
		}
		
		public int getCurrentSequenceFPS()
		{
			return myCurrentSequence.myFPS;
		}
		
		/// <summary>
		/// mySpeedCoeff scales the time that _update passes to parts, relative to 30 fps: 60 fps
		/// gives 2 and 15 fps gives 0.5.
		/// </summary>
		private void setSequenceCoeff(Sequence sequence, int newFPS)
		{
			sequence.myFPS = newFPS;
			sequence.mySpeedCoeff = newFPS / 30f;
		}
		
		/// <summary>
		/// Applies the fps to every camera variant and then to the sequence itself.
		/// </summary>
		private void setSequenceFPSForComposite(Sequence sequence, int fps)
		{
			if (sequence.myCameras != null)
			{
				for (int n = 0; n < sequence.myCameras.GetCount(); n++)
				{
					Sequence cameraSequence = sequence.myCameras.GetAt(n);
					if (cameraSequence != null)
					{
						setSequenceCoeff(cameraSequence, fps);
					}
				}
			}
			
			setSequenceCoeff(sequence, fps);
		}
		
		/// <summary>
		/// Composites change fps and speed coefficient on both the base and the played sequence and
		/// on their variants, but leave SequenceFrameTime unchanged. Non-composites change only
		/// myFPS and recompute SequenceFrameTime at once; the countdown in progress keeps its old
		/// value until its next refill.
		/// </summary>
		public void setCurrentSequenceFPS(int fps)
		{
			if (isComposite())
			{
				setSequenceFPSForComposite(myBaseSequence, fps);
				setSequenceFPSForComposite(myCurrentSequence, fps);
			}
			else
			{
				if (myBaseSequence.myCameras != null)
				{
					for (int n = 0; n < myBaseSequence.myCameras.GetCount(); n++)
					{
						if (myBaseSequence.myCameras.GetAt(n) != null)
						{
							myBaseSequence.myCameras.GetAt(n).myFPS = fps;
						}
					}
				}
				
				myCurrentSequence.myFPS = fps;
				SequenceFrameTime = 1f / myCurrentSequence.myFPS;
			}
		}
		
		/// <summary>
		/// Unknown names are ignored. For non-composites only the indexed sequence's fps is set; if
		/// it is the sequence now playing, setCurrentSequenceFPS also updates its variants and the
		/// frame time.
		/// </summary>
		public void setSequenceFPS(Str sequenceName, int fps)
		{
			int sequenceIndex = getSequenceIndex(sequenceName);
			if (sequenceIndex >= 0)
			{
				if (isComposite())
				{
					setSequenceFPSForComposite(mySequences.GetAt(sequenceIndex), fps);
				}
				else
				{
					mySequences.GetAt(sequenceIndex).myFPS = fps;
					if (sequenceIndex == getCurrentSequenceIndex())
					{
						setCurrentSequenceFPS(fps);
					}
				}
			}
		}
		
		public int getCurrentSequenceFrame()
		{
			return CurFrameIndex;
		}
		
		/// <summary>
		/// Chooses the fps that makes the sequence last about time milliseconds, rounded up and at
		/// least 1. Example: 24 frames over 1000 ms give ceil(24) = 24; 10 frames over 3000 ms give
		/// ceil(3.33) = 4; 0 frames give 0, raised to 1.
		/// </summary>
		private void _fitSequenceLength(Sequence sequence, double time)
		{
			int newFps = (int) System.Math.Ceiling(_getSequenceLength(sequence) * 1000 / time);
			if (newFps == 0)
			{
				newFps = 1;
			}
			setSequenceCoeff(sequence, newFps);
		}
		
		/// <summary>
		/// When camera variants exist, only the variants are refitted, not the sequence that holds
		/// them.
		/// </summary>
		public void fitSequenceLength(Sequence sequence, int time)
		{
			if (sequence.myCameras != null)
			{
				for (int n = 0; n < sequence.myCameras.GetCount(); n++)
				{
					Sequence cameraSequence = sequence.myCameras.GetAt(n);
					if (cameraSequence != null)
					{
						_fitSequenceLength(cameraSequence, System.Convert.ToDouble(time));
					}
				}
			}
			else
			{
				_fitSequenceLength(sequence, System.Convert.ToDouble(time));
			}
		}

		/// <summary>
		/// Names that are unknown, or sequences without an In sequence, are ignored; the In clip is
		/// refitted to last time milliseconds.
		/// </summary>
		public void setInSequenceLength(Str sequenceName, int time)
		{
			int sequenceIndex = getSequenceIndex(sequenceName);
			if (sequenceIndex >= 0)
			{
				Sequence inSequence = mySequences.GetAt(sequenceIndex).inSequence;
				if (inSequence != null)
				{
					fitSequenceLength(inSequence, time);
				}
			}
		}

		/// <summary>
		/// Same as setInSequenceLength, applied to the Out sequence.
		/// </summary>
		public void setOutSequenceLength(Str sequenceName, int time)
		{
			int sequenceIndex = getSequenceIndex(sequenceName);
			if (sequenceIndex >= 0)
			{
				Sequence outSequence = mySequences.GetAt(sequenceIndex).outSequence;
				if (outSequence != null)
				{
					fitSequenceLength(outSequence, time);
				}
			}
		}

		/// <summary>
		/// Composites report the stored composite frame count rather than the length of their frame
		/// array.
		/// </summary>
		private int _getSequenceLength(Sequence sequence)
		{
			if (sequence.myFrames == null)
			{
				return 0;
			}
			else if (isComposite())
			{
				return sequence.myFramesCountForComposite;
			}
			else
			{
				return sequence.myFrames.Length;
			}
		}
		
		/// <summary>
		/// Non-composites copy an in-range frame straight into the mesh and ignore out-of-range
		/// indices. Composites with key frames cannot jump: they reset independent parts to frame
		/// 0, replay key frame 0, nudge time, then step one frame at a time running each frame's
		/// key frames, so tweens and commands reach the state of frameIndex. Example: frameIndex 3
		/// runs key frames 1, 2 and 3.
		/// </summary>
		public void setFrame(int frameIndex)
		{
			if (isComposite())
			{
				if (myCurrentSequence != null && myCurrentSequence.myKeyFrames != null)
				{
					for (int i = 0; i < myParts.Count; i++)
					{
						SequencePart part = myParts[i];
						MeshAnimator partAsAnimator = part.mySequencePart as MeshAnimator;
						if (partAsAnimator != null)
						{
							if (part.myIndependent)
							{
								partAsAnimator.setFrame(0);
							}
						}
					}
					
					processKeyFrame(0);
					
					float deltaTime = CurFrameTime;
					// The first step is 1% of the countdown, which leaves it 1% short; each later
					// full-length step then pushes it just below zero, so every step advances
					// exactly one frame.
					float first = deltaTime * 0.01f;
					_update(first);
					
					for (int curFrame = 1; curFrame <= frameIndex; curFrame++)
					{
						_update(deltaTime);
						processKeyFrame(curFrame);
					}
					
					// Forced to frameIndex at the end, whatever index _update reached.
					CurFrameIndex = frameIndex;
				}
			}
			else
			{
				if (frameIndex < myCurrentSequence.myFrames.Length)
				{
					CurFrameIndex = frameIndex;
					Frame frame = myCurrentSequence.myFrames[CurFrameIndex];
					
					myMesh.vertices = frame.vertices;
					myMesh.uv = frame.uv;
					
					updateCollider();
				}
			}
		}
		
		/// <summary>
		/// Handles each distinct frame number once; a repeated call for the same frame returns at
		/// once. Every key frame's process runs on each new frame, so key frames can drive tweens
		/// between frames. After that, key frames that sit exactly on this frame run their own
		/// tweens and then their commands, in list order.
		/// </summary>
		private void processKeyFrame(int currentSequenceFrame)
		{
			if (lastProcessedFrame == currentSequenceFrame)
			{
				return;
			}
			
			if (myCurrentSequence.myKeyFrames == null)
			{
				return;
			}
			
			bool processed = false;
			
			ActionList<KeyFrame> keyFrames = myCurrentSequence.myKeyFrames;
			for (int i = 0; i < keyFrames.GetCount(); i++)
			{
				KeyFrame keyFrame = keyFrames.GetAt(i);
				if (currentSequenceFrame == keyFrame.myFrame)
				{
					processed = true;
				}
				
				// process receives the whole key frame list, this key frame's position and the
				// forced flag; any tweens it returns are run at the current frame.
				List<KeyFrame.TweenParam> tweens = keyFrame.process(this, keyFrames, keyFrame, i, DeltaTimeUpdaterComponent.isForced);
				if (tweens != null)
				{
					for (int j = 0; j < tweens.Count; j++)
					{
						KeyFrame.TweenParam tweenParam = tweens[j];
						tweenParam.runTween(currentSequenceFrame);
					}
				}
			}
			
			// The second pass runs only when at least one key frame matched this frame, and it
			// acts only on those that match.
			if (processed)
			{
				for (int i = 0; i < keyFrames.GetCount(); i++)
				{
					KeyFrame keyFrame = keyFrames.GetAt(i);
					
					if (currentSequenceFrame != keyFrame.myFrame)
					{
						continue;
					}
					
					List<KeyFrame.TweenParam> tweens = keyFrame.getTweens();
					if (tweens != null)
					{
						for (int j = 0; j < tweens.Count; j++)
						{
							KeyFrame.TweenParam tweenParam = tweens[j];
							tweenParam.runTween(currentSequenceFrame);
						}
					}
					
					KeyFrameCommand.doCommands(this, keyFrame.myPart, keyFrame.myCommands);
				}
			}
			
			// Recorded even when no key frame matched, so a repeated call for the same frame is
			// skipped.
			lastProcessedFrame = currentSequenceFrame;
		}
		
		/// <summary>
		/// Skipped unless the stop handler allows it; forced mode takes gameplayDeltaTime instead
		/// of deltaTime. Composites with key frames split the time by whole frame periods so that
		/// each frame reached goes through processKeyFrame; other animators advance in one _update.
		/// </summary>
		public override void update(float deltaTime, float gameplayDeltaTime)
		{
			if (!DeltaTimeUpdaterComponent.CanStop())
			{
				return;
			}
			
			float dTime;
			if (DeltaTimeUpdaterComponent.isForced)
			{
				dTime = gameplayDeltaTime;
			}
			else
			{
				dTime = deltaTime;
			}
			
			if (isComposite() && myCurrentSequence != null && myCurrentSequence.myKeyFrames != null)
			{
				// framesCount is the number of whole frame periods in dTime; each loop step passes
				// the remaining countdown to _update, and any time left over is applied after the
				// loop.
				int framesCount = (int)(dTime / mySequenceFrameTime);
				for (int n = 0; n < framesCount; n++)
				{
					dTime -= CurFrameTime;
					_update(CurFrameTime);
					processKeyFrame(CurFrameIndex);
				}
				
				if (dTime > 0)
				{
					_update(dTime);
					processKeyFrame(CurFrameIndex);
				}
			}
			else
			{
				_update(dTime);
			}
		}
		
		/// <summary>
		/// Chooses the user hook: for an Out clip, its own hook; for a clip whose main sequence has
		/// no Out clip, the main sequence's hook; for an In clip whose main sequence has an Out
		/// clip, none; for a sequence without a main sequence, its own hook. Then it runs the
		/// one-shot system delegate and returns its result, or false when there is none.
		/// </summary>
		private bool _sys_processEndOfAnimationDelegate(Sequence sequence)
		{
			Callback endOfAnimationDelegate = null;
			if (sequence.mainSequence != null)
			{
				if (sequence.mainSequence.outSequence == sequence)
				{
					endOfAnimationDelegate = sequence.mainSequence.outSequence.endOfAnimationHook;
				}
				else if (sequence.mainSequence.outSequence == null)
				{
					endOfAnimationDelegate = sequence.mainSequence.endOfAnimationHook;
				}
			}
			else
			{
				endOfAnimationDelegate = sequence.endOfAnimationHook;
			}
			
			if (endOfAnimationDelegate != null)
			{
				endOfAnimationDelegate();
			}
			
			if (sequence._sys_endOfAnimationDelegate != null)
			{
				bool result = sequence._sys_endOfAnimationDelegate();
				// Cleared after running, so each system delegate fires at most once.
				sequence._sys_endOfAnimationDelegate = null;
				
				return result;
			}
			else
			{
				return false;
			}
		}
		
		/// <summary>
		/// Parts always get the time scaled by mySpeedCoeff, even when this sequence has a single
		/// frame. Example: at 60 fps the coefficient is 2, so a 0.016 s tick moves parts by 0.032
		/// s.
		/// </summary>
		private void _update(float dTime)
		{
			float kDTime = dTime * myCurrentSequence.mySpeedCoeff;
			for (int i = 0; i < myParts.Count; i++)
			{
				BaseObject part = myParts[i].mySequencePart;
				part.update(kDTime, kDTime);
			}
			
			// A one-frame sequence never advances; it runs the end handling on every update
			// instead, so a one-shot system delegate fires on the first update after the switch.
			if (SequenceFrameCount == 1)
			{
				_sys_processEndOfAnimationDelegate(myCurrentSequence);
				return;
			}
			
			CurFrameTime -= dTime;
			if (CurFrameTime < 0)
			{
				// dt is the overshoot inside the last period and frameCount the number of periods
				// crossed. Example: frame time 0.1 and countdown -0.25 give dt 0.05, frameCount 3,
				// a new countdown of 0.05 and an index three frames further on.
				float dt = -CurFrameTime % mySequenceFrameTime;
				int frameCount = (int)(-CurFrameTime / mySequenceFrameTime) + 1;

				CurFrameTime = mySequenceFrameTime - dt;
				CurFrameIndex += frameCount;
				
				// The end check fires on reaching the last frame, not on passing it, so a step
				// from the last frame only wraps. When an end delegate ran and returned true, the
				// index is held on the last frame; otherwise it wraps with a modulo so the loop
				// continues.
				if (CurFrameIndex >= SequenceFrameCount - 1)
				{
					// A true result comes from a one-shot _sys_endOfAnimationDelegate that holds the
					// end, as set up for outro clips, so the sequence stops on its final frame.
					if (CurFrameIndex - frameCount < SequenceFrameCount - 1 && _sys_processEndOfAnimationDelegate(myCurrentSequence))
					{
						// Held on the last frame because the end delegate returned true.
						CurFrameIndex = SequenceFrameCount - 1;
					}
					else
					{
						// Example: with 10 frames, index 8 stepping by 3 reaches 11, which wraps
						// to 1.
						CurFrameIndex = CurFrameIndex % SequenceFrameCount;
					}
				}
				
				// Composites get their visuals from parts and key frames, so only plain animators
				// copy the frame into the mesh.
				if (!isComposite() && myCurrentSequence.myFrames.Length > 0)
				{
					Frame frame = myCurrentSequence.myFrames[CurFrameIndex];
					
					myMesh.vertices = frame.vertices;
					myMesh.uv = frame.uv;
					
					updateCollider();
				}
			}
		}
		
		/// <summary>
		/// Any exception from ParseToInt yields -1, which processSequence treats as "no camera
		/// suffix".
		/// </summary>
		private int parseCamera(Str sequenceNamePart)
		{
			try
			{
				return NIMathUtils.ParseToInt(sequenceNamePart.String);
			}
			catch (Exception)
			{
			}
			
			return -1;
		}
		
		/// <summary>
		/// A value from AnimatorRegistry for this object and sequence name takes precedence over
		/// the JSON fps unless it is -1; either way the speed coefficient becomes fps/30. Camera
		/// variants are looked up under their main sequence name.
		/// </summary>
		private void readFPS(Str sequenceName, Sequence sequence, JsonSerializer sequenceData)
		{
			int fps = AnimatorRegistry.getFPSFromRegistry(myName.String, sequenceName.String);
			if (fps == -1)
			{
				int registryFps = sequenceData.getInt("fps");

				sequence.myFPS = registryFps;
				sequence.mySpeedCoeff = registryFps / 30f;
			}
			else
			{
				sequence.myFPS = fps;
				sequence.mySpeedCoeff = fps / 30f;
			}
		}
		
		/// <summary>
		/// Frames are read in JSON order through AnimatorRegistry.readFrame, and key frames are
		/// read right after.
		/// </summary>
		private void readFrames(Sequence sequence, JsonSerializer sequenceData)
		{
			JsonSerializer.Array frames = sequenceData.getArray("frames");
			sequence.myFrames = new Frame[frames.size()];
			
			for (int j = 0; j < frames.size(); j++)
			{
				Frame frame = AnimatorRegistry.readFrame(frames, j);
				sequence.myFrames[j] = frame;
			}
			
			readKeyFrames(sequence, sequenceData);
		}
		
		/// <summary>
		/// Key frames are stored at their JSON positions, replacing whatever was at those
		/// positions; when there is no keyframes array, the sequence's key frames are left as they
		/// were.
		/// </summary>
		private void readKeyFrames(Sequence sequence, JsonSerializer sequenceData)
		{
			JsonSerializer.Array keyFrames = sequenceData.getArray("keyframes");
			if (keyFrames != null)
			{
				if (sequence.myKeyFrames == null)
				{
					sequence.myKeyFrames = new ActionList<KeyFrame>(8);
				}
				
				ActionList<KeyFrame> keyFramesArray = sequence.myKeyFrames;
				
				for (int j = 0; j < keyFrames.size(); j++)
				{
					JsonSerializer keyFrame = keyFrames.getItem(j);
					
					KeyFrame kf = new KeyFrame();
					// The key frame is put in the list before it reads its own data.
					keyFramesArray.Set(j, kf);
					
					kf.unSerialize(keyFrame);
				}
			}
		}
		
		public override void addReferencePart(Str referenceName, BaseObject part)
		{
			myReferences[referenceName] = part;
		}
		
		public override void removeReferencePart(Str referenceName)
		{
			myReferences.Remove(referenceName);
		}
		
		public override BaseObject getReferencePart(Str referenceName)
		{
			return myReferences[referenceName];
		}
		
		/// <summary>
		/// Returns the first part whose name equals sequenceName, or null when none does.
		/// </summary>
		public override BaseObject getPart(Str sequenceName)
		{
			for (int i = 0; i < myParts.Count; i++)
			{
				if (sequenceName == myParts[i].mySequenceName)
				{
					return myParts[i].mySequencePart;
				}
			}
			return null;
		}
		
		/// <summary>
		/// Parents the part at localPosition and records it with its name and independence flag.
		/// Shadow parts are kept in myShadow and up parts in myUpParts; removeZFromKeyFrames uses
		/// the latter.
		/// </summary>
		public override void addPart(Str partName, BaseObject part, Vector3 localPosition, PartTypeEnum partType = PartTypeEnum.normal, bool independent = false)
		{
			part.PartType = partType;
			addChild(part, new Vector3(), false);
			part.transform.localPosition = localPosition;
			
			SequencePart sequencePart = new SequencePart();
			sequencePart.myIndependent = independent;
			sequencePart.mySequencePart = part;
			sequencePart.mySequenceName = partName;
			
			myParts.Add(sequencePart);
			
			if (partType == PartTypeEnum.shadow)
			{
				myShadow = part;
				
				// A shadow placed at the origin is moved to z 0.001 so that it does not sit at
				// exactly the same depth as the object.
				if (localPosition == Vector3.zero)
				{
					part.transform.localPosition = new Vector3(0, 0, 0.001f);
				}
			}
			else if (partType == PartTypeEnum.up)
			{
				if (myUpParts == null)
				{
					myUpParts = new List<SequencePart>();
				}
				
				myUpParts.Add(sequencePart);
			}
		}
		
		/// <summary>
		/// For composites, first removes every key frame aimed at the part from each sequence and
		/// camera variant, walking backwards so removals skip nothing, and resets their key frame
		/// state; then drops the first matching entry from myParts.
		/// </summary>
		public override void removePart(BaseObject part)
		{
			if (isComposite())
			{
				for (int i = 0; i < mySequences.GetCount(); i++)
				{
					Sequence sequence = mySequences.GetAt(i);
					if (sequence.myKeyFrames != null)
					{
						for (int j = sequence.myKeyFrames.GetCount() - 1; j >= 0; j--)
						{
							if (sequence.myKeyFrames.GetAt(j).getPart(this) == part)
							{
								sequence.myKeyFrames.RemoveAt(j);
							}
						}
						
						sequence._resetKeyFrames();
					}
					
					if (sequence.myCameras != null)
					{
						for (int j = 0; j < sequence.myCameras.GetCount(); j++)
						{
							Sequence subSequence = sequence.myCameras.GetAt(j);
							if (subSequence != null && subSequence.myKeyFrames != null)
							{
								for (int k = subSequence.myKeyFrames.GetCount() - 1; k >= 0; k--)
								{
									if (subSequence.myKeyFrames.GetAt(k).getPart(this) == part)
									{
										subSequence.myKeyFrames.RemoveAt(k);
									}
								}
								
								subSequence._resetKeyFrames();
							}
						}
					}
				}
			}
			
			for (int i = 0; i < myParts.Count; i++)
			{
				SequencePart sequencePart = myParts[i];
				if (sequencePart.mySequencePart == part)
				{
					myParts.RemoveAt(i);
					break;
				}
			}
		}
		
		public override List<SequencePart> getParts()
		{
			return myParts;
		}
		
		/// <summary>
		/// Appends at the next free index and registers the sequence in all three lookups; fps of 0
		/// or below becomes 30. Adding idle0 makes it the default sequence.
		/// </summary>
		public void _sys_addSequence(Str sequenceName, Sequence sequence)
		{
			int index = mySequences.GetCount();
			
			sequence.myIndex = index;
			mySequences.Set(index, sequence);
			mySequencesNames.Set(index, sequenceName);
			mySequencesMap[sequenceName] = sequence;
			if (sequence.myFPS <= 0)
			{
				sequence.myFPS = 30;
			}
			
			if (sequenceName == SystemStrings.str_idle0)
			{
				myDefaultSequence = index;
			}
		}
		
		/// <summary>
		/// Removes a sequence and renumbers the rest so each myIndex matches its slot. A default
		/// after the removed slot moves down by one; if the default itself was removed, the first
		/// idle0 becomes the default, or else slot 0. Example: a, idle0, b with default 1; removing
		/// a leaves idle0 at 0 with default 0.
		/// </summary>
		public void _sys_removeSequence(Str sequenceName)
		{
			Sequence sequenceToRemove = mySequencesMap[sequenceName];
			mySequencesMap.Remove(sequenceName);
			mySequences.RemoveAt(sequenceToRemove.myIndex);
			
			if (myDefaultSequence == sequenceToRemove.myIndex)
			{
				myDefaultSequence = -1;
			}
			else if (myDefaultSequence > sequenceToRemove.myIndex)
			{
				myDefaultSequence --;
			}
			mySequencesNames.RemoveAt(sequenceToRemove.myIndex);
			
			for (int i = 0; i < mySequences.GetCount(); i++)
			{
				sequenceToRemove = mySequences.GetAt(i);
				sequenceToRemove.myIndex = i;
				
				if (myDefaultSequence == -1 && mySequencesNames.GetAt(i) == SystemStrings.str_idle0)
				{
					myDefaultSequence = i;
				}
			}
			
			if (myDefaultSequence == -1)
			{
				myDefaultSequence = 0;
			}
		}
		
		/// <summary>
		/// The effective state is enabled and visible together; it is passed to MeshAnimator parts,
		/// this renderer and the shadow. Nothing happens while the renderer is null.
		/// </summary>
		protected override void _sys_setEnabled()
		{
			if (rendererHolder.Renderer != null)
			{
				bool enabled = isEnabled() && Visible;
				
				for (int i = 0; i < myParts.Count; i++)
				{
					MeshAnimator part = myParts[i].mySequencePart as MeshAnimator;
					if (part != null)
					{
						part.setEnabled(enabled);
					}
				}
				
				rendererHolder.Renderer.enabled = enabled;
				
				BaseObject shadow = getShadow();
				if (shadow != null)
				{
					shadow.setEnabled(enabled);
				}
			}
		}
		
		public BaseObject getShadow()
		{
			return myShadow;
		}

		/// <summary>
		/// A name of the form base/number becomes a camera variant: the number is its slot in the
		/// base entry's myCameras, the base entry is created and registered the first time it is
		/// seen, and the variant takes the base index but is not registered itself. Other names,
		/// including base/text, are read and registered under the full name. Example: run/2 and
		/// run/5 create one run entry holding variants in slots 2 and 5.
		/// </summary>
		private Sequence processSequence(JsonSerializer sequenceData, Str sequenceName)
		{
			Sequence sequence = new Sequence();
			
			// The index a new entry gets if it is registered; a camera variant replaces it with
			// the base entry's index.
			sequence.myIndex = mySequenceIndexDuringSerialization;
			
			int compositeFrameCount = sequenceData.getInt("compositeFrameCount");
			if (compositeFrameCount != 0)
			{
				sequence.myFramesCountForComposite = compositeFrameCount;
			}
			
			Str[] parts = sequenceName.split('/');
			if (parts.Length == 2)
			{
				int camIndex = parseCamera(parts[1]);
				if (camIndex >= 0)
				{
					sequenceName = parts[0];
					
					Sequence existSequence = mySequencesMap[sequenceName];
					if (existSequence == null)
					{
						// A base entry created here has fps and composite count but no frames of
						// its own; playback uses its variants.
						existSequence = new Sequence();
						existSequence.myIndex = mySequenceIndexDuringSerialization;
						if (compositeFrameCount != 0)
						{
							existSequence.myFramesCountForComposite = compositeFrameCount;
						}
						
						readFPS(sequenceName, existSequence, sequenceData);
						registerSequence(existSequence, sequenceName);
					}
					
					sequence.myIndex = existSequence.myIndex;
					
					if (compositeFrameCount != 0)
					{
						sequence.myFramesCountForComposite = compositeFrameCount;
					}
					
					if (existSequence.myCameras == null)
					{
						existSequence.myCameras = new ActionList<Sequence>(8);
					}
					existSequence.myCameras.Set(camIndex, sequence);
					
					readFrames(sequence, sequenceData);
					readFPS(sequenceName, sequence, sequenceData);
					
					return sequence;
				}
				
				readFrames(sequence, sequenceData);
				readFPS(sequenceName, sequence, sequenceData);
			}
			else
			{
				readFrames(sequence, sequenceData);
				readFPS(sequenceName, sequence, sequenceData);
			}
			
			registerSequence(sequence, sequenceName);
			
			return sequence;
		}
		
		/// <summary>
		/// Stores the sequence at the cursor and then advances the cursor, so indices follow JSON
		/// order; idle0 becomes both the default and the idle sequence.
		/// </summary>
		private void registerSequence(Sequence sequence, Str sequenceName)
		{
			mySequences.Set(mySequenceIndexDuringSerialization, sequence);
			mySequencesNames.Set(mySequenceIndexDuringSerialization, sequenceName);
			mySequencesMap[sequenceName] = sequence;
			
			if (sequenceName == SystemStrings.str_idle0)
			{
				myDefaultSequence = mySequenceIndexDuringSerialization;
				myIdleSequence = mySequenceIndexDuringSerialization;
			}
			
			mySequenceIndexDuringSerialization++;
		}
		
		/// <summary>
		/// When StringUtils.indexOfCapitalLetter returns a position, the name is handled here:
		/// names containing In are read and collected as In clips, and names containing Out as Out
		/// clips, with the main sequence name being the text before that position. Names with such
		/// a position but neither word are dropped without being read. A return of false sends the
		/// name to processSequence.
		/// </summary>
		private bool processPart(JsonSerializer sequenceData, Str sequenceName)
		{
			int pos = StringUtils.indexOfCapitalLetter(sequenceName.String, 0);
			if (pos != -1)
			{
				if (sequenceName.String.Contains("In"))
				{
					Sequence sequence = processSequence(sequenceData, sequenceName);
					sequence = mySequences.GetAt(sequence.myIndex); //Chose from index due to cameras
					// Several camera variants resolve to one main entry, which is collected only
					// once.
					if (!myInSequences.Contains(sequence))
					{
						sequence.myMainSequenceName = Str.create(sequenceName.String.Substring(0, pos));
						myInSequences.Add(sequence);
					}
					
					return true;
				}
				else if (sequenceName.String.Contains("Out"))
				{
					Sequence sequence = processSequence(sequenceData, sequenceName);
					sequence = mySequences.GetAt(sequence.myIndex);
					if (!myOutSequences.Contains(sequence))
					{
						sequence.myMainSequenceName = Str.create(sequenceName.String.Substring(0, pos));
						myOutSequences.Add(sequence);
					}
					
					return true;
				}
				
				return true;
			}

			return false;
		}
		
		
		/// <summary>
		/// SplineAnimator parts are loaded from the resource, registered for updates and started
		/// playing. Any other type that is not a MeshAnimator subclass is created directly, its
		/// stop handler disabled and filled from the part JSON. A null type or a subclass is loaded
		/// from the resource as a MeshAnimator with its stop handler disabled.
		/// </summary>
		private BaseObject createPartObject(Type type, Str maName, JsonSerializer part)
		{
			if (type != null)
			{
				if (type == typeof(SplineAnimator))
				{
					SplineAnimator splineAnimator = AnimatorRegistry.createFromResource<SplineAnimator>(maName, DeltaTimeUpdaterComponent.isForced, false, type);
					
					StopHandlerComponent deltaTimeUpdaterComponent = splineAnimator.getEntity().GetComponent<StopHandlerComponent>(StopHandlerComponent.TypeId);
					splineAnimator.registerForUpdates();
					splineAnimator.TransformDataComponent.hasPositionInChild = true;
					deltaTimeUpdaterComponent.Play();
					return splineAnimator;
				}
				
				// IsSubclassOf is false for MeshAnimator itself, so an exact MeshAnimator class
				// takes the direct-creation branch.
				if (!type.IsSubclassOf(typeof(MeshAnimator)))
				{
					BaseObject result = createObject<BaseObject>(type);
					
					StopHandlerComponent deltaTimeUpdaterComponent = result.getEntity().GetComponent<StopHandlerComponent>(StopHandlerComponent.TypeId);
					if (deltaTimeUpdaterComponent != null)
					{
						deltaTimeUpdaterComponent.isEnabled = false;
					}
					
					result.unSerialize(part);
					return result;
				}
			}
			
			BaseObject parentResult = AnimatorRegistry.createFromResource<MeshAnimator>(maName, DeltaTimeUpdaterComponent.isForced, false, type);
			
			StopHandlerComponent deltaTimeComponent = parentResult.getEntity().GetComponent<StopHandlerComponent>(StopHandlerComponent.TypeId);
			if (deltaTimeComponent != null)
			{
				deltaTimeComponent.isEnabled = false;
			}
			return parentResult;
		}

		public override void unSerialize(JsonSerializer serializer)
		{
			JsonSerializer jsonObject = serializer;
			Bounds maxAABB = new Bounds();
			maxAABB.min = new Vector3(jsonObject.getFloat("minX"), jsonObject.getFloat("minY"));
			maxAABB.max = new Vector3(jsonObject.getFloat("maxX"), jsonObject.getFloat("maxY"));
			setMaxAABB(maxAABB);
			
			_sys_setComposite(jsonObject.getBool("composite"));
			_sys_setWindow(jsonObject.getBool("window"));

			if (isWindow())
			{
				DispatchChildren = true;
			}
			
			// Only the presence of base matters here; its value is not used.
			myHasBase = jsonObject.getString("base") != null;
			
			JsonSerializer.Array sequences = serializer.getArray("sequences");
			// Sub-sequences are handled by processPart; every name it declines is read as a main
			// sequence or a camera variant.
			for (int i = 0; i < sequences.size(); i++)
			{
				JsonSerializer sequenceData = sequences.getItem(i);
				
				Str sequenceName = sequenceData.getStr("name");
				if (processPart(sequenceData, sequenceName))
				{
					continue;
				}
				
				processSequence(sequenceData, sequenceName);
			}
			
			// The mesh is set up after the sequences; createMesh(1) gives one quad with zeroed
			// vertices, which the first sequence switch fills.
			myMesh = MeshUtils.getMesh();
			myMesh.name = myName.String;
			
			createMesh(1);

			Material material = MaterialUtils.allocMaterialHSBA(myName.String);
			Str atlas = serializer.getStr("atlas");
			ResourceHandle<Texture> texture = GameContext.ProfileStore.GetResourceOrFail<Texture>(atlas);
			// A null handle leaves the material without a texture.
			if (texture != null)
			{
				texture.Asset().name = atlas.String;
				material.mainTexture = texture.Asset();
			}
			
			name = "MA: " + myName;
			
			MeshFilter meshFilter = addComponent<MeshFilter>();
			meshFilter.mesh = myMesh;
			
			rendererHolder.Renderer.sharedMaterial = material;
			
			// Each In clip is linked to its main sequence by name; if the main sequence was never
			// defined, an empty one with NO_FRAMES at 30 fps is registered so the clip has a
			// sequence to hand over to.
			for (int i = 0; i < myInSequences.Count; i++)
			{
				Sequence inSequence = myInSequences[i];
				Sequence sequence = getSequence(inSequence.myMainSequenceName);
				if (sequence == null)
				{
					sequence = new Sequence();
					sequence.myIndex = mySequenceIndexDuringSerialization;
					sequence.myFPS = 30;
					sequence.myFrames = NO_FRAMES;
					registerSequence(sequence, inSequence.myMainSequenceName);
				}
				
				sequence.inSequence = inSequence;
				
				inSequence.mainSequence = sequence;
			}

			// Out clips are linked in the same way, and a main sequence is created for them if
			// needed.
			for (int i = 0; i < myOutSequences.Count; i++)
			{
				Sequence outSequence = myOutSequences[i];
				Sequence sequence = getSequence(outSequence.myMainSequenceName);
				if (sequence == null)
				{
					sequence = new Sequence();
					sequence.myIndex = mySequenceIndexDuringSerialization;
					sequence.myFPS = 30;
					sequence.myFrames = NO_FRAMES;
					
					registerSequence(sequence, outSequence.myMainSequenceName);
				}
				
				sequence.outSequence = outSequence;
				
				outSequence.mainSequence = sequence;
			}
			
			JsonSerializer.Array parts = jsonObject.getArray("parts");
			if (parts != null)
			{
				for (int i = 0; i < parts.size(); i++)
				{
					JsonSerializer part = parts.getItem(i);
					
					Str partName = part.getStr("name");
					
					Str classStr = part.getStr("class");
					Type type = null;
					if (!Str.isNullOrEmpty(classStr))
					{
						// Type.GetType yields null for a class name it cannot resolve, and
						// createPartObject then loads the part as a MeshAnimator.
						type = System.Type.GetType(classStr.String);
					}
					
					BaseObject baseObject;
					// When myHasBase is set, the part with this object's own name is the base: it
					// is built from the embedded baseJson, or becomes an error animator when that
					// is absent.
					if (myHasBase && myName == partName)
					{
						JsonSerializer baseJson = jsonObject.getObject("baseJson");
						if (baseJson != null)
						{
							baseObject = AnimatorRegistry.createFromJson(baseJson, DeltaTimeUpdaterComponent.isForced);
						}
						else
						{
							baseObject = createErrorAnimator(partName);
						}
					}
					else
					{
						baseObject = createPartObject(type, partName, part);
					}
					
					// The top-level commands array is reloaded for each part and applied with that
					// part as the target; myCommands keeps the result of the last load.
					myCommands = KeyFrameCommand.loadCommandsFromJson(serializer, "commands");
					KeyFrameCommand.doCommands(this, baseObject, myCommands);

					Str partTypeStr = part.getStr("partType");
					PartTypeEnum partType = PartTypeEnum.normal;
					if (!Str.isNullOrEmpty(partTypeStr))
					{
						// Enum.Parse throws when the text is not a PartTypeEnum member name.
						partType = (PartTypeEnum) Enum.Parse(typeof(PartTypeEnum), partTypeStr.String);
					}

					// Every serialized part is added as independent. Its stored name comes from
					// partName, defaulting to part, and getPart and the layouts below look it up
					// under that name.
					addPart(part.getStr("partName", Str.create("part")), baseObject, new Vector3(part.getFloatRounded2("x"), part.getFloatRounded2("y"), part.getFloat("z")), partType, true);
					
					baseObject.transform.localScale = new Vector3(part.getFloat("scaleX", 1), part.getFloat("scaleY", 1), 1);
					float angle = part.getFloat("angle");
					float xzAngle = part.getFloat("xzAngle");
					// angle rotates about z and xzAngle about y; the z scale stays 1.
					baseObject.transform.localRotation = Quaternion.Euler(0, xzAngle, angle);
				}
			}

			// A layout is skipped when its target or its reference part is not found; an empty
			// relative or $parent means this object.
			JsonSerializer.Array layouts = jsonObject.getArray("layouts");
			if (layouts != null)
			{
				for (int i = 0; i < layouts.size(); i++)
				{
					JsonSerializer layout = layouts.getItem(i);
					
					Str what = layout.getStr("what");
					BaseObject whatObject = getPart(what);
					
					if (whatObject == null)
					{
						continue;
					}
					
					Str relative = layout.getStr("relative");
					BaseObject relativeObject;
					if (Str.isNullOrEmpty(relative) || relative.String == "$parent")
					{
						relativeObject = this;
					}
					else
					{
						relativeObject = getPart(relative);
					}
					
					if (relativeObject == null)
					{
						continue;
					}
	
					Layout layoutObject = Layout.create(whatObject, relativeObject, layout);
					addLayout(layoutObject);
					
					myNeedRepack = false;
				}
			}
			
			/*
			 * For Up part *Z keyframe parameters
			 */
			
			if (myUpParts != null)
			{
				// Camera variants are edited when a sequence has them; otherwise the sequence's
				// own key frames are edited.
				for (int i = 0; i < mySequences.GetCount(); i++)
				{
					Sequence sequence = mySequences.GetAt(i);
					if (sequence.myCameras != null)
					{
						for (int j = 0; j < sequence.myCameras.GetCount(); j++)
						{
							if (sequence.myCameras.GetAt(j) != null)
							{
								removeZFromKeyFrames(sequence.myCameras.GetAt(j).myKeyFrames);
							}
						}
					}
					else
					{
						removeZFromKeyFrames(sequence.myKeyFrames);
					}
				}
			}
		}
		
		/// <summary>
		/// Key frames are matched to up parts by part name; a null list is skipped.
		/// </summary>
		private void removeZFromKeyFrames(ActionList<KeyFrame> keyFrames)
		{
			if (keyFrames != null)
			{
				for (int j = 0; j < keyFrames.GetCount(); j++)
				{
					for (int k = 0; k < myUpParts.Count; k++)
					{
						if (keyFrames.GetAt(j).myPartName == myUpParts[k].mySequenceName)
						{
							keyFrames.GetAt(j).removeZKeyParameter();
						}
					}
				}
			}
		}
		
		public Mesh getMesh()
		{
			return myMesh;
		}
		
		/// <summary>
		/// Builds numTiles quads that share no vertices: each uses four vertices and the triangles
		/// (0,1,2) and (0,2,3). Example: two tiles give 8 vertices and the indices
		/// 0,1,2,0,2,3,4,5,6,4,6,7. Positions, normals and uv all start at zero.
		/// </summary>
		private void createMesh(int numTiles)
		{
			int numTris = numTiles * 6;
			int numVerts = numTiles * 4;
			
			Vector3[] vertices = new Vector3[numVerts];
			Vector3[] normals = new Vector3[numVerts];
			Vector2[] uv = new Vector2[numVerts];
			int[] tri = new int[numTris];
			
			int currentVertex = 0;
			int currentIndex = 0;
			
			for (int i = 0; i < numTiles; i++)
			{
				tri[currentIndex] = currentVertex;
				tri[currentIndex + 1] = 1 + currentVertex;
				tri[currentIndex + 2] = 2 + currentVertex;
				tri[currentIndex + 3] = currentVertex;
				tri[currentIndex + 4] = 2 + currentVertex;
				tri[currentIndex + 5] = 3 + currentVertex;
				
				currentVertex += 4;
				currentIndex += 6;
			}

			// Clearing first lets the vertex and triangle arrays be replaced without clashing with
			// the previous contents.
			myMesh.Clear();
			myMesh.vertices = vertices;
			myMesh.triangles = tri;
			myMesh.normals = normals;
			myMesh.uv = uv;
			
			updateCollider();
		}
		
		public void tiling()
		{
			rendererHolder.tiling();
		}
		
		public void tiling(float scaleX, float scaleY)
		{
			rendererHolder.tiling(scaleX, scaleY);
		}
		
		public void resetTiling()
		{
			rendererHolder.resetTiling();
		}
		
		/// <summary>
		/// Returns to the default sequence, identity rotation and unit scale in both the transform
		/// and TransformDataComponent, stops the stop handler and moves the object back to the
		/// Default layer before the base reset runs.
		/// </summary>
		public override void reset()
		{
			setSequence(getDefaultSequence(), false);
			
			transform.localScale = Vector3.one;
			transform.localRotation = Quaternion.identity;
			TransformDataComponent.setScale(1, 1);
			TransformDataComponent.setZAngle(0);
			TransformDataComponent.setXZAngle(0);
			calculateFrameAABB();
			
			StopHandlerComponent deltaTimeUpdaterComponent = getEntity().GetComponent<StopHandlerComponent>(StopHandlerComponent.TypeId);
			if (deltaTimeUpdaterComponent != null)
			{
				deltaTimeUpdaterComponent.SetRunning(false);
			}
			gameObject.layer = LayerMask.NameToLayer("Default");
			
			base.reset();
		}
		
		public float getTilingScaleX()
		{
			return rendererHolder.getTilingScaleX();
		}
		
		public float getTilingScaleY()
		{
			return rendererHolder.getTilingScaleY();
		}
		
		protected override void onDestroyEvent()
		{
			// The mesh is handed back to MeshUtils before the base teardown runs.
			MeshUtils.freeMesh(myMesh);
			
			base.onDestroyEvent();
		}
		
		public void _resetKeyFrames(Sequence sequence)
		{
			sequence._resetKeyFrames();
		}
	}
}
