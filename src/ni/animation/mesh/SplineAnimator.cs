/*
 * Plays a 2D cutout animation described in JSON: each image becomes a child quad whose position,
 * scale, rotation and alpha are interpolated between timed key points. unSerialize loads an atlas
 * texture, a pooled HSBA material and a combined mesh, then builds the quads recursively from
 * nested "images" arrays. Each update advances a clock and hands every quad the time normalized by
 * the loop length. For hits, the quad meshes are merged into one mesh behind a MeshCollider.
 * Shader changes arrive through SplineRendererHolder.
 */
using ni.game.based;
using ni.serialization;
using ni.utils.material;
using ni.utils.mesh;
using ni.utils.str;
using UnityEngine;
using Alignments;
using App.Cheats;
using App.Editor.Events;
using App.Jobs;
using Effects;
// ReSharper disable ConvertPropertyToExpressionBody
// ReSharper disable InconsistentNaming

namespace ni.animation.mesh
{
	/// <summary>
	/// Renderer holder that forwards shader updates to its SplineAnimator, which applies them to
	/// the child quads' renderers.
	/// </summary>
	public class SplineRendererHolder : RendererHolder
	{
		private readonly SplineAnimator mySplineAnimator;

		public SplineRendererHolder(MeshRenderer renderer, SplineAnimator splineAnimator) : base(renderer, null, part => {}, () => true)
		{
			mySplineAnimator = splineAnimator;
		}

		public override void updateShader(bool force = false)
		{
			mySplineAnimator.updateShader(isShaderDataChanged(), force);
		}
	}

	public class SplineAnimator : BaseObject, IAnimatable
	{
		/// <summary>
		/// One textured quad, built from a JSON image entry, that moves along its own key points.
		/// </summary>
		public class SplineFrame : BaseObject
		{
			public MeshRenderer myRenderer;
			private Mesh myMesh;
			private Frame myFrame;
			private KeyPoint[] myKeyPoints;

			public Frame getFrame()
			{
				return myFrame;
			}

			protected override void onDestroyEvent()
			{
				MeshUtils.freeMesh(myMesh);
			}

			/// <summary>
			/// "points" must hold at least one entry, because index 0 gives the start position;
			/// missing keys default to 0, except alpha and both scales, which default to 1.
			/// </summary>
			public void createFrame(JsonSerializer frameData, Material material, SplineAnimator splineAnimator)
			{
				var keyPointsFrame = frameData.getArray("points");
				myKeyPoints = new KeyPoint[keyPointsFrame.size()];
				for (var index = 0; index < keyPointsFrame.size(); index++)
				{
					var keypoint = keyPointsFrame.getItem(index);
					var keySplineFrame = new KeyPoint();
					keySplineFrame.time = keypoint.getFloat("t", 0f);
					keySplineFrame.x = keypoint.getFloat("x", 0f);
					keySplineFrame.y = keypoint.getFloat("y", 0f);
					keySplineFrame.angle = keypoint.getFloat("r", 0f);
					keySplineFrame.alpha = keypoint.getFloat("a", 1f);
					keySplineFrame.scaleX = keypoint.getFloat("sX", 1f);
					keySplineFrame.scaleY = keypoint.getFloat("sY", 1f);
					keySplineFrame.myTransform = transform;

					myKeyPoints[index] = keySplineFrame;
				}

				var x = myKeyPoints[0].x;
				var y = myKeyPoints[0].y;

				int minimumNumberOfBlocks = 1;
				int indicesSize = minimumNumberOfBlocks * 6;
				int indicesPos = minimumNumberOfBlocks * 4;

				var vertices = new Vector3[indicesPos];
				var normals = new Vector3[indicesPos];
				var uvs = new Vector2[indicesPos];
				var triangles = new int[indicesSize];

				triangles[0] = 0;
				triangles[1] = 1;
				triangles[2] = 2;
				triangles[3] = 0;
				triangles[4] = 2;
				triangles[5] = 3;

				myMesh = MeshUtils.getMesh();
				myMesh.name = "SplineFrame: " + splineAnimator.getName().String;
				myMesh.Clear();
				// Vertices are assigned before triangles so the indices 0-3 refer to existing
				// vertices; the zeroed positions and UVs are replaced after _prepareFrameData.
				myMesh.vertices = vertices;
				myMesh.triangles = triangles;
				myMesh.normals = normals;
				myMesh.uv = uvs;

				var meshFilter = addComponent<MeshFilter>();
				meshFilter.mesh = myMesh;

				myRenderer = addComponent<MeshRenderer>();
				myRenderer.sharedMaterial = material;

				myFrame = new Frame();
				myFrame.myPivot = new Vector2(frameData.getFloat("px", 0f), frameData.getFloat("py", 0f));
				myFrame.mySize = new Vector2(frameData.getFloat("w", 0f), frameData.getFloat("h", 0f));
				myFrame.myUV = new Vector2(frameData.getFloat("u", 0f), frameData.getFloat("v", 0f));
				myFrame.myUVSize = new Vector2(frameData.getFloat("cu", 0f), frameData.getFloat("cv", 0f));

				_prepareFrameData(myFrame);
				myMesh.vertices = myFrame.vertices;
				myMesh.uv = myFrame.uv;

				// Depth is the animator's world z minus 0.0001 per unit of "order"; for example,
				// order 5 at z 2 gives 1.9995, so a higher order means a smaller z.
				var myOrder = splineAnimator._sys_transform.position.z - 0.0001f * frameData.getFloat("order", 0f);

				_sys_transform.localPosition = new Vector3(x, y);
				PositionUtils.SetLocalPositionZ(_sys_transform, myOrder);

				TransformDataComponent.setPosition(_sys_transform.localPosition);
			}

			/// <summary>
			/// Writes the corners in the order bottom-left, top-left, top-right, bottom-right,
			/// placing the pivot at the local origin; for example, pivot (10, 5) and size (20, 40)
			/// give (-10,-5), (-10,35), (10,35), (10,-5).
			/// </summary>
			private void _prepareFrameData(Frame frame)
			{
				float pivotX = -frame.myPivot.x;
				float pivotY = -frame.myPivot.y;
				float mySizeX = frame.mySize.x;
				float mySizeY = frame.mySize.y;

				frame.vertices[0] = new Vector3(pivotX, pivotY, 0);
				frame.vertices[1] = new Vector3(pivotX, pivotY + mySizeY, 0);
				frame.vertices[2] = new Vector3(pivotX + mySizeX, pivotY + mySizeY, 0);
				frame.vertices[3] = new Vector3(pivotX + mySizeX, pivotY, 0);

				frame.uv[0] = new Vector2(frame.myUV.x, frame.myUV.y);
				frame.uv[1] = new Vector2(frame.myUV.x, frame.myUV.y + frame.myUVSize.y);
				frame.uv[2] = new Vector2(frame.myUV.x + frame.myUVSize.x, frame.myUV.y + frame.myUVSize.y);
				frame.uv[3] = new Vector2(frame.myUV.x + frame.myUVSize.x, frame.myUV.y);
			}

			public Mesh getMesh()
			{
				return myMesh;
			}

			/// <summary>
			/// The bounds are in the quad's own mesh space; the quad's transform is not applied.
			/// </summary>
			public Bounds recalculateBounds()
			{
				myMesh.RecalculateBounds();
				return myMesh.bounds;
			}

			public void update(float splineTime, Vector4 currentHSBA)
			{
				// Picks the first key after index 0 whose time is past splineTime, or else the
				// last key; Mathf.Lerp clamps its factor, so the quad then holds the last key's
				// values.
				int nextKeyIndex = myKeyPoints.Length - 1;

				for (int index = 1; index < myKeyPoints.Length; index++)
				{
                    if (myKeyPoints[index].time > splineTime)
                    {
                        nextKeyIndex = index;
                        break;
                    }
                }

                // With a single key point no channel can change, so there is nothing to interpolate.
                if (myKeyPoints.Length < 2)
                    return;
                KeyPoint previousKeyFrame = myKeyPoints[nextKeyIndex - 1];
                KeyPoint nextKeyFrame = myKeyPoints[nextKeyIndex];

                // For example, keys at 0, 0.5 and 1 with splineTime 0.3 select keys 0 and 1,
                // giving lerpTime = 0.3 / 0.5 = 0.6.
                float lerpLocalKeyTime = splineTime - previousKeyFrame.time;
                float lerpTime = lerpLocalKeyTime / (nextKeyFrame.time - previousKeyFrame.time);

                bool setPosition = false;
                // Each channel is written only when its two keys differ, so channels that stay
                // constant leave the transform and material untouched.
                var xx = previousKeyFrame.x;
				if (previousKeyFrame.x != nextKeyFrame.x)
				{
					xx = Mathf.Lerp(previousKeyFrame.x, nextKeyFrame.x, lerpTime);
					setPosition = true;
				}

                bool setPosition2 = false;
                var yy = previousKeyFrame.y;
				if (previousKeyFrame.y != nextKeyFrame.y)
				{
					yy = Mathf.Lerp(previousKeyFrame.y, nextKeyFrame.y, lerpTime);
					setPosition2 = true;
				}

				if (setPosition || setPosition2)
				{
					transform.localPosition = new Vector3(xx, yy, transform.localPosition.z);
				}

				if (previousKeyFrame.alpha != nextKeyFrame.alpha)
				{
					float currentAlpha = Mathf.Lerp(previousKeyFrame.alpha, nextKeyFrame.alpha, lerpTime);
					// Renderer.material gives this renderer its own material instance, so only
					// this quad changes; the key alpha is scaled by the animator's HSBA alpha, for
					// example 0.5 × 0.8 = 0.4.
					var material = myRenderer.material;
					var vec = material.GetVector("_HSLAAdjust");
					vec.w = currentAlpha * currentHSBA.w;
					material.SetVector("_HSLAAdjust", vec);
				}

                bool setScale = false;
                var scaleX = previousKeyFrame.scaleX;
				if (previousKeyFrame.scaleX != nextKeyFrame.scaleX)
				{
					scaleX = Mathf.Lerp(previousKeyFrame.scaleX, nextKeyFrame.scaleX, lerpTime);
					setScale = true;
				}

                bool setScale2 = false;
                var scaleY = previousKeyFrame.scaleY;
				if (previousKeyFrame.scaleY != nextKeyFrame.scaleY)
				{
					scaleY = Mathf.Lerp(previousKeyFrame.scaleY, nextKeyFrame.scaleY, lerpTime);
					setScale2 = true;
				}

				if (setScale || setScale2)
				{
					transform.localScale = new Vector3(scaleX, scaleY, transform.localScale.z);
				}

				if (previousKeyFrame.angle != nextKeyFrame.angle)
				{
					// The angle is interpolated as plain degrees around z, and the current x and y
					// rotation are kept.
					float angleZ = Mathf.Lerp(previousKeyFrame.angle, nextKeyFrame.angle, lerpTime);
					Vector3 localEulerAngles = transform.localEulerAngles;
					transform.localEulerAngles = new Vector3(localEulerAngles.x, localEulerAngles.y, angleZ);
				}
			}
		}

		/// <summary>
		/// One timed sample of a quad's position, rotation, alpha and scale, read from one entry of
		/// "points".
		/// </summary>
		private class KeyPoint
		{
			public float time;
			public float x;
			public float y;
			public float angle;
			public float alpha;
			public float scaleX;
			public float scaleY;
			public Transform myTransform;
		}

		private Material material;
		/// <summary>
		/// Length of one loop, read from "t"; update divides the elapsed time by it.
		/// </summary>
		private float myTotalTime;
		/// <summary>
		/// Keeps growing and is wrapped with % myTotalTime only when it is read.
		/// </summary>
		private float myCurrentTime;
		/// <summary>
		/// All quads merged into one mesh, rebuilt by calculateFrameAABB and shared with the
		/// collider.
		/// </summary>
		private Mesh myMesh;
		private StopHandlerComponent myDeltaTimeUpdaterComponent;
        /// <summary>
        /// Every quad, nested ones included, in the order processFrames finishes them.
        /// </summary>
        private readonly ActionList<SplineFrame> myFrames = new ActionList<SplineFrame>(8);

        public SplineAnimator()
		{
			myNeedInternalLayout = false;
		}

		public StopHandlerComponent DeltaTimeUpdaterComponent { get { return myDeltaTimeUpdaterComponent; } }

		/// <summary>
		/// The pooled StopHandlerComponent gates update, and the SplineRendererHolder wrapping this
		/// object's MeshRenderer is registered in the entity's RendererHolder2.
		/// </summary>
		protected override void onBaseObjectConstructed(Entity thisEntity)
		{
			myDeltaTimeUpdaterComponent = thisEntity.AddComponent<StopHandlerComponent>(GameContext.ParticlePool.CreateComponent<StopHandlerComponent>());
			myDeltaTimeUpdaterComponent.activeObject = this;
			myDeltaTimeUpdaterComponent.isEnabled = true;

			rendererHolder = new SplineRendererHolder(PositionUtils.GetOrAddComponent<MeshRenderer>(this), this);

			RendererHolder2 transformDataComponent = thisEntity.GetComponent<RendererHolder2>(RendererHolder2.TypeIndex);
			transformDataComponent.renderer = rendererHolder;
		}

		protected override void _sys_setEnabled()
		{
			for (int index = 0; index < myFrames.GetCount(); index++)
			{
				myFrames[index].myRenderer.enabled = isEnabled() && Visible;
			}
		}

		public override Str getAnimatorType()
		{
			return str_splineAnimator;
		}

		/// <summary>
		/// The material and combined mesh must exist before processFrames, which hands the material
		/// to every quad.
		/// </summary>
		public override void unSerialize(JsonSerializer serializer)
		{
			setName(serializer.getStr("name"));
			myTotalTime = serializer.getFloat("t", 0f);

			var packName = serializer.getStr("atlas");
			var pack = GameContext.ProfileStore.GetResourceOrFail<Texture>(packName);
			material = MaterialUtils.allocMaterialHSBA("splineAnimator");
			myMesh = MeshUtils.getMesh();
			myMesh.name = myName.String;

			material.mainTexture = pack.Asset();
			name = "SA: " + myName;

			processFrames(this, serializer);
		}

		public override Collider getCollider()
		{
			// Rebuilds the combined mesh first, so both the collider created lazily below and
			// later callers see the current quad layout.
			calculateFrameAABB();
			if (myCollider == null)
			{
				myCollider = PositionUtils.GetOrAddComponent<MeshCollider>(this);
				myCollider.cookingOptions = MeshColliderCookingOptions.None;
				var meshFilter = addComponent<MeshFilter>();
				meshFilter.mesh = myMesh;
				myCollider.sharedMesh = myMesh;
			}
			return myCollider;
		}

		public override bool testAlphaForHit(RaycastHit hit)
		{
			// The first hit wins: the animator's own renderer is tested, then each quad in
			// myFrames order.
			if (testAlphaForHit(hit, rendererHolder.Renderer))
				return true;

			for (int i = 0; i < myFrames.GetCount(); i++)
			{
				var frame = myFrames[i];
				if (frame.testAlphaForHit(hit))
					return true;
			}
			return false;
		}

		public override void updateCollider()
		{
			if (getCollider() != null && !isComposite())
			{
                // Clearing sharedMesh and assigning it again makes the MeshCollider take up the
                // geometry that getCollider has just rebuilt.
                myCollider.sharedMesh = null;
                myCollider.sharedMesh = myMesh;
            }
        }

		/// <summary>
		/// Each image entry may hold its own "images" array, whose quads are parented to that quad;
		/// a quad joins myFrames after its descendants, so children precede parents.
		/// </summary>
		private void processFrames(BaseObject parent, JsonSerializer serializer)
		{
			var framesData = serializer.getArray("images");

			if (framesData == null)
				return;

			for (int index = 0; index < framesData.size(); index++)
			{
				var frameData = framesData.getItem(index);
				var frame = createObject<SplineFrame>(null, true);
				parent.addChild(frame, default(Vector3), false);
				frame.createFrame(frameData, material, this);
				processFrames(frame, frameData);
				myFrames.Add(frame);
			}
		}

		public override Bounds calculateFrameAABB()
		{
			var parentPosition = _sys_transform.position;
			// The animator sits at the world origin while the matrices are read, so the merged
			// mesh is relative to its position while its rotation and scale still apply; the
			// position is restored afterwards.
			_sys_transform.position = Vector3.zero;
			var combine = new CombineInstance[myFrames.GetCount()];
			// Starts as a zero-size box at the origin and grows by each quad's local bounds, so
			// the origin always lies inside the result.
			Bounds b = new Bounds(Vector3.zero, Vector3.zero);
			for (int i = 0; i < myFrames.GetCount(); i++)
			{
				b.Encapsulate(myFrames[i].recalculateBounds());
				combine[i].mesh = myFrames[i].getMesh();
				combine[i].transform = myFrames[i].transform.localToWorldMatrix;
			}
				
			myMesh.Clear();
			myMesh.CombineMeshes(combine);
			_sys_transform.position = parentPosition;
			return b;
		}

		public void updateShader(bool isShaderDataChanged, bool force = false)
		{
			// Without changed data or force, every quad falls back to the unlit transparent
			// shader, dropping the HSBA and tint settings.
			if (isShaderDataChanged || force)
			{
				for (int i = 0; i < myFrames.GetCount(); i++)
				{
					myFrames[i].myRenderer.material.shader = MaterialUtils.shaderHSBA;
					myFrames[i].myRenderer.material.SetVector("_HSLAAdjust", rendererHolder.getHSBA());
					Vector4 rgbaTint = rendererHolder.getRGBT();
					// The colour is premultiplied by the tint weight w, and the fourth channel
					// becomes 1 - w; for example, (1, 0.5, 0, 0.4) becomes (0.4, 0.2, 0, 0.6).
					Vector4 tint = new Vector4(rgbaTint.x * rgbaTint.w, rgbaTint.y * rgbaTint.w,
						rgbaTint.z * rgbaTint.w, 1f - rgbaTint.w);
					myFrames[i].myRenderer.material.SetVector("_Tint", tint);
				}
			}
			else
			{
				for (int i = 0; i < myFrames.GetCount(); i++)
				{
					myFrames[i].myRenderer.material.shader = MaterialUtils.shaderUnlitTransparent;
				}
			}
		}

	public override void update(float deltaTime, float gameplayDeltaTime)
		{
			// Time advances only while CanStop() is true; a forced component uses gameplay time
			// instead of frame time.
			if (!DeltaTimeUpdaterComponent.CanStop())
				return;
			if (DeltaTimeUpdaterComponent.isForced)
				myCurrentTime += gameplayDeltaTime;
			else
				myCurrentTime += deltaTime;
			
			for (int index = 0; index < myFrames.GetCount(); index++)
			{	
				// The time is wrapped, then normalized; for example, a total of 2 and a current
				// time of 5 give 1 / 2 = 0.5.
				myFrames[index].update(myCurrentTime % myTotalTime / myTotalTime, rendererHolder.getHSBA());
			}
		}

		protected override void onDestroyEvent()
		{
			// Releases the combined mesh and the pooled material; each quad frees its own mesh in
			// SplineFrame.onDestroyEvent.
			MeshUtils.freeMesh(myMesh);
			MaterialUtils.freeMaterialHSBA(material);
			base.onDestroyEvent();
		}
	}
}
