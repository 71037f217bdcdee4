/*
 * Holds an entity's MeshAnimator reference and an enabled switch; Reset drops the animator and
 * sets the switch back to true.
 */
using App.Cheats;
using ni.animation.mesh;

namespace App.Editor.Events
{
	public class MeshAnimationState : IComponent
	{
		public MeshAnimator meshAnimator;

		public bool isEnabled = true;

		public override void Reset()
		{
			isEnabled = true;
			meshAnimator = null;
		}

		public static readonly int TypeIndex = TypeRegistry.GetEntry(typeof(MeshAnimationState)).GetIndex();
	} 
}
