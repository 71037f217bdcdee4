using App.Cheats;

namespace App.Editor.Events
{
	/// <summary>
	/// Registered at boot with the other systems. The game keeps no per-frame state of this kind
	/// on its entities (resources are loaded and released by their owners), so a frame
	/// leaves nothing for this system to do.
	/// </summary>
	public class ResourceSystem : IGameSystem
	{
		public void update(float dt)
		{
		}
	}
}
