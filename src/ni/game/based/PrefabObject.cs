/*
 * Hosts one instantiated Unity prefab, loaded by resource path, as a child of this display object.
 * serialize records the path, the deferred flag and the instance's local x/y. unSerialize restores
 * these and, unless deferred, instantiates the prefab at once. A deferred object waits for
 * createPrefab, and setFromResource swaps the prefab at any time by destroying the current
 * instance first.
 */
using ni.utils.debug;
using UnityEngine;
using App.Cheats;
using App.Jobs;
using CommandQueues;
using Effects;
using ni.serialization;
using ni.utils.str;

namespace ni.game.based
{
	public class PrefabObject : DisplayObject
	{
		/// <summary>
		/// Public so it can be assigned from outside.
		/// </summary>
		public   ObjectActivator      PrefabActivator;

		private  GameObject    myPrefabInstance;

		/// <summary>
		/// When true, loading does not instantiate the prefab; createPrefab or setFromResource must
		/// be called later.
		/// </summary>
		public  bool           myIsDeffered;
		public  float          myObjectX;
		public  float          myObjectY;
		public  Str            myResPath           = Str.create("Prefabs/smoke");

		protected PrefabObject() : base()
		{
		}

		protected  override  void  onCreated() 
		{
		}


		public override void serialize(JsonSerializer serializer) {
		  serializer.add("class", GetType().ToString());
		  serializer.add("resPath", myResPath);
		  serializer.add("deffered", myIsDeffered);
		  
		  if(myPrefabInstance != null) {
		    // Takes the live instance's local position so that moves made to the child are saved.
		    myObjectX    = myPrefabInstance.transform.localPosition.x;
		    myObjectY    = myPrefabInstance.transform.localPosition.y;
		  }
		  
		  // Zero coordinates are left out, and unSerialize defaults missing ones to 0, so the
		  // round trip is exact.
		  if(myObjectX != 0) serializer.add("objX", myObjectX);
		  if(myObjectY != 0) serializer.add("objY", myObjectY);
		  serializeTransformData(serializer);
		}

		public override void unSerialize(JsonSerializer serializer) {
		  myResPath       = serializer.getStr("resPath");
		  myIsDeffered    = serializer.getBool("deffered");
		  
		  // These are read before setFromResource runs, because it places the new instance at
		  // (objX, objY).
		  myObjectX       = serializer.getFloat("objX", 0.0f);
		  myObjectY       = serializer.getFloat("objY", 0.0f);
		  
		  if(!myIsDeffered) {
		    setFromResource(myResPath);
		  }
		  
		  unSerializeTransformData(serializer);
		  name            = serializer.getString("name", string.Empty);
		  if(name == "BaseObject") {
		    name   = "PrefabObject";
		  }
		}


		/// <summary>
		/// Instantiates the stored path on demand, the step deferred objects need after loading.
		/// </summary>
		[Invoker]
		public void createPrefab() 
		{
		  setFromResource(myResPath);
		}

		public GameObject getPrefabInstance() {
		  return myPrefabInstance;
		}

		public void destroyPrefabInstance() 
		{
      destroy(myPrefabInstance);
      
			myPrefabInstance = null;
		}

		public TPrefabInstance getPrefabInstance<TPrefabInstance>()
		{
		  // Requires an existing instance, since it dereferences myPrefabInstance directly.
		  return myPrefabInstance.GetComponent<TPrefabInstance>();
		}

    public  void  setFromResource(ni.utils.str.Str resPath) {
      // Only one instance exists at a time; the previous one is destroyed before the new one is
      // made.
      if(myPrefabInstance != null) {
        destroy(myPrefabInstance);
        myPrefabInstance = null;
      }
      
      myResPath                       = resPath;
      ResourceHandle<GameObject>  prefab = GameContext.ProfileStore.GetResourceOrFail<GameObject>(resPath);
      if(prefab == null) throw new App.Cheats.MissingComponentException("Cannot find resource: " + resPath);
      GameObject     prefabOrigin     = prefab.Asset();
      Guard.NullLocalVariable(prefabOrigin, "go");

      myPrefabInstance                = Instantiate(prefabOrigin);
      

      // Parenting happens before the position and scale are set, so both are local to this object.
      // The instance gets unit scale whatever the prefab had.
      myPrefabInstance.transform.SetParent(transform);
      myPrefabInstance.transform.localPosition   = new Vector3(myObjectX, myObjectY, 0);
      myPrefabInstance.transform.localScale      = Vector3.one;
    }

	}
}
