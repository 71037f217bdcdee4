/*
 * A clickable circular marker drawn as a mesh with a pooled tint material. onCreated prepares the
 * UV points for five colour types and the semi-transparent spot texture. setup builds the mesh and
 * may register a collider, and it must run before setType or setFrame. A click fires
 * myClickDelegate only when both press and release land on this spot's hover collider with no drag
 * in between. Material and mesh are freed when the spot is destroyed.
 */
using UnityEngine;
using App.Cheats;
using App.Jobs;
using ni.utils.material;
using ni.utils.mesh;
using ni.utils.str;
using ni.game.based;

namespace ni.game.based
{
	public class Spot : BaseObject
	{
	    private     Mesh              myMesh;
		  const       int               TYPES_COUNT = 5;
			/// <summary>
			/// One UV point per type; each is sampled for every vertex by setFrame.
			/// </summary>
			Vector2[]   uvPoints;

			public      int               myType;
			public      Callback          myClickDelegate;

			public      ni.game.spots.SpotNode mySpotData;
			  
	    private     Renderer             myRenderer;
	    private     Material             myMaterial;
	    private     bool                 isCustomColor;
			private     static readonly      Str          str_Textures_temp_spots       = Str.create("Textures/utils/spots");
			private     static readonly      Str          str_Textures_temp_white       = Str.create("Textures/utils/WhitePixel");

			/// <summary>
			/// Set by a left press on this spot and cleared by release or drag; a click completes
			/// only while it is set.
			/// </summary>
			private     bool                 myWasDown;

			public Spot()  : base()
			{
			}

			protected  override  void  onCreated()
			{
			  // With five types the step is 1/4 = 0.25, so U runs 0.02, 0.27, 0.52, 0.77, 1.02,
			  // all at V 0.5. The 0.02 offset moves each sample slightly right of its step.
			  float positionUvDelta       = 1f / (TYPES_COUNT - 1);
				uvPoints                    = new Vector2[TYPES_COUNT];
				for (int i = 0; i < uvPoints.Length; i++) {
				  float U                   = positionUvDelta * i;
				  uvPoints[i]               = new Vector2(U + 0.02f, 0.5f);
				}

				ResourceHandle<Texture>  texSpot = GameContext.ProfileStore.GetResourceOrFail<Texture>(str_Textures_temp_spots);
				myRenderer                  = addComponent<MeshRenderer>();
				myMaterial                  = MaterialUtils.allocMaterialComplexTint("spot");
				myMaterial.mainTexture      = texSpot.Asset();
				
				// Starts at a quarter opacity; setAlpha can change it later.
				myMaterial.color            = new UnityEngine.Color(1.0f, 1.0f, 1.0f, 0.25f);
				myRenderer.material         = myMaterial;

				// Lets alpha count for the collider, as the base class defines for this flag.
				useAlphaWithCollider        = true;				
			}
			
			/// <summary>
			/// Keeps the current RGB and replaces only alpha.
			/// </summary>
			public  void  setAlpha(float alpha) {
			  MeshRenderer  meshRenderer        = GetComponent<MeshRenderer>();
			  Color         sourceColor         = meshRenderer.material.color;
			  sourceColor.a                     = alpha;
			  meshRenderer.material.color       = sourceColor;
			}

			public void setup(float radius, bool createAndRegisterCollider = true) {
				myMesh = MeshUtils.createCircleMesh(12, radius);
				MeshFilter mf = addComponent<MeshFilter>();
				mf.mesh = myMesh;

				if (createAndRegisterCollider) {
					addCollider();
				}
			}

			/// <summary>
			/// Reuses an existing collider, then subscribes to updates and hover tests with it.
			/// </summary>
			public void addCollider() {
				if (myCollider == null) {
					myCollider = addComponent<MeshCollider>();
				}

				registerForUpdates();
				registerHoverCollider(myCollider);
			}


			/// <summary>
			/// The first call switches to frame 0 and a white texture so the hex colour shows
			/// untinted by the spot texture. Later calls only change the colour.
			/// </summary>
			public void setCustomColor(string colorCode) {
				if (!isCustomColor) {
					setFrame(0);
					ResourceHandle<Texture> texSpot = GameContext.ProfileStore.GetResourceOrFail<Texture>(str_Textures_temp_white);
					myMaterial.mainTexture = texSpot.Asset();
					myRenderer.material = myMaterial;
					isCustomColor = true;
				}
			
				Color c = StringUtils.fromHex(colorCode);
				myRenderer.material.color = c;
			}

			public int getType() {
			  return myType;
			}

			public void setType(int index) {
			  myType    = index;
			  setFrame(index);
			}


			/// <summary>
			/// Gives every vertex the same UV, so the whole circle shows one texel from the type
			/// strip. index must be 0 to 4, and setup must already have created myMesh.
			/// </summary>
			public void setFrame(int index) {
				  int verticesCount = myMesh.vertices.Length;
				  Vector2[] uvs     = new Vector2[verticesCount];
				  for (int i = 0; i < verticesCount; i++) {
						uvs[i] = uvPoints[index];
				  }

				  myMesh.uv         = uvs;
			}

			protected  override  void  onDrag(Vector3 delta, Vector3 mouse) {
				// Once the drag helper reports a real drag, the pending click is cancelled so
				// release does not fire the delegate.
				if(DDHelper.drag(transform.position, delta, mouse)) {
				  myWasDown   = false;
				}
			}

			protected override void onMouseDown(bool isRButton = false) {
				if(isRButton)            return;

				RaycastHit rh = GameContext.Windows.getTopCollision();
				// Ignores presses whose top raycast hit belongs to another collider, such as a
				// spot on top.
				if(rh.collider != getHoverCollider())
				  return;

				myWasDown = true;
			}

			protected  override  void  onMouseUp(bool isRButton = false) {
				if(isRButton) 
					return;
				
				// Reads and clears the press flag before the hit test, so a release elsewhere
				// still cancels the pending click.
				bool  clickComplete   = myWasDown;
				myWasDown             = false;
				RaycastHit rh         = GameContext.Windows.getTopCollision();
				if(rh.collider != getHoverCollider())
				  return;
				  
				if(clickComplete && myClickDelegate != null) {
					myClickDelegate();
				}
			}

	    protected  override  void  onDestroyEvent() {
	      // Both assets belong to this spot and go back to their pools here.
	      MaterialUtils.freeMaterialComplexTint(myMaterial);
	      MeshUtils.freeMesh(myMesh);
	    }

	}
}
