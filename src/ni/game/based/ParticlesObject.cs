/*
 * Wraps a Unity ParticleSystem in a DisplayObject that owns a pooled particle material. onCreated
 * builds the system, caches its main module and binds the material. setTextureFromMA points that
 * material at one frame of an atlas-based animation. Only the class name, transform and name are
 * saved and restored, so particle settings must be reapplied in code after loading. The material
 * is returned to its pool when the object is destroyed.
 */
using UnityEngine;
using App.Cheats;
using App.Jobs;
using ni.animation.mesh;
using ni.serialization;
using ni.animation;
using ni.utils.str;
using ni.utils.material;
using ni.game.based;

namespace ni.game.based
{
	public class ParticlesObject : DisplayObject
	{
		private     ParticleSystem               myParticleSystem;
		private     ParticleSystem.MainModule    myMainModule;
		private     ParticleSystemRenderer       myRenderer;
		private     Material                     myMaterial;

		public ParticlesObject() : base()
		{
		}

		protected override void onCreated()
		{
		  myParticleSystem  = addComponent<ParticleSystem>();
		  // The main module is a handle to the live system, so the cached copy still reads and
		  // writes the current settings through the loop property.
		  myMainModule      = myParticleSystem.main;
			
      // Unity adds a ParticleSystemRenderer along with a ParticleSystem, so this lookup finds it
      // on the same GameObject.
      myRenderer        = myParticleSystem.GetComponent<ParticleSystemRenderer>();
			myMaterial        = MaterialUtils.allocMaterialHSBA("ParticleSystem");
			myRenderer.material = myMaterial;
      
      // The UV-cropping shader reads the _UVX0/_UVY0/_UVX1/_UVY1 bounds set in setTextureFromMA.
      myMaterial.shader = MaterialUtils.shaderUVParticles;
		}

		/// <summary>
		/// Looks up the animation's JSON and loads the texture named by its "atlas" key. It then
		/// reads one frame of the given sequence and writes that frame's UV rectangle as corner
		/// coordinates. Example: UV (0.25, 0.5) and size (0.25, 0.25) give X0 0.25, Y0 0.5, X1 0.5,
		/// Y1 0.75.
		/// </summary>
		public void setTextureFromMA(Str maName, Str sequence, int frameIndex) 
		{
      JsonSerializer      atlasSerizer  = AnimatorRegistry.getJson(maName);
      Str                 atlasName     = atlasSerizer.getStr("atlas");
      ResourceHandle<Texture> tex       = GameContext.ProfileStore.GetResourceOrFail<Texture>(atlasName);
      
		  myMaterial.mainTexture          = tex.Asset();

      JsonSerializer      seqSerializer = AnimatorRegistry.getSequenceSerializer(atlasSerizer, sequence);
			Frame               frame         = AnimatorRegistry.readFrame(seqSerializer.getArray("frames"), frameIndex);

      myMaterial.SetFloat ("_UVX0", frame.myUV.x);
      myMaterial.SetFloat ("_UVY0", frame.myUV.y);
      myMaterial.SetFloat ("_UVX1", frame.myUV.x + frame.myUVSize.x);
      myMaterial.SetFloat ("_UVY1", frame.myUV.y + frame.myUVSize.y);
		}

	    public  void  play() {
        myParticleSystem.Play();
      }
      public  void  stop() {
        myParticleSystem.Stop();
      }
      public  ParticleSystem  ParticleSystem {get{return myParticleSystem;}}
      public  bool            loop {
        get { 
          return myMainModule.loop; 
        }
        set {
          myMainModule.loop   = value;
        }
      }

      /// <summary>
      /// Particle module settings are not written; only the class name and transform data are.
      /// </summary>
      public override  void  serialize(JsonSerializer serializer) {
        serializer.add("class", GetType().ToString());
        serializeTransformData(serializer);
      }

      public override void unSerialize(JsonSerializer serializer) {
        unSerializeTransformData(serializer);
        name      = serializer.getString("name", string.Empty);
        // A generic "BaseObject" name is replaced with the class name.
        if(name == "BaseObject") {
          name    = "ParticlesObject";
        }
      }

      protected  override  void  onDestroyEvent() {
        // Returns the pooled material before base cleanup runs.
        MaterialUtils.freeMaterialHSBA(myMaterial);
        base.onDestroyEvent();
      }

	}
}
