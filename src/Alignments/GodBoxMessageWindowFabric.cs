/*
 * Specializes the generic BaseObjectFabric to produce GodBoxMessageWindow instances with fixed
 * base flags.
 */
using App.DebugTools;
using ni.game.based;

namespace Alignments
{
    public class GodBoxMessageWindowFabric : BaseObjectFabric<GodBoxMessageWindow>
    {
        public GodBoxMessageWindowFabric() : base(false, true)
        {
        }
    }
}
