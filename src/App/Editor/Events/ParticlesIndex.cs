/*
 * Maps keys to particle objects on one entity, creating the map only when the first object is
 * stored.
 */
using App.Cheats;
using Alignments;
using ni.game.based;
using ni.utils.str;

namespace App.Editor.Events
{
	public class ParticlesIndex : IComponent
	{
		public static int TypeIndex = TypeRegistry.GetEntry(typeof(ParticlesIndex)).GetIndex();

		private LookupMap<Str, ParticlesObject> particles;

		private LookupMap<Str, ParticlesObject> GetParticlesMap()
		{
			if (particles == null)
			{
				particles = new LookupMap<Str, ParticlesObject>();
			}
			return particles;
		}

		/// <summary>
		/// Reads without creating the map, so a component that has stored nothing returns null.
		/// </summary>
		public ParticlesObject GetParticles(Str key)
		{
			if (particles != null)
			{
				return particles.Get(key);
			}
			return null;
		}

		public void SetParticles(Str key, ParticlesObject t)
		{
			// Destroys any object already stored under the key before the new one takes its place.
			ParticlesObject particlesObject = GetParticlesMap().Get(key);
			if (particlesObject != null)
			{
				particlesObject.destroy();
			}
			GetParticlesMap().Put(key, t);
		}
	} 
}
