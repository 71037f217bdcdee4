using App.Cheats;
using ni.game.based;

namespace App.Editor.Events
{
	/// <summary>
	/// Ties an entity to the object whose per-frame input step (BaseObject._update) InputSystem
	/// runs while runAtUpdatersList is set.
	/// </summary>
	public class ClickComponent : IComponent
	{
		public static readonly int TypeIndex = TypeRegistry.GetEntry(typeof(ClickComponent)).GetIndex();

		public BaseObject baseObject;

		public bool runAtUpdatersList;

		/// <summary>
		/// Set on the objects made from animator data, which carry dots.
		/// </summary>
		public bool createDot;

		public override void Reset()
		{
			baseObject = null;
			runAtUpdatersList = false;
			createDot = false;
		}
	}
}
