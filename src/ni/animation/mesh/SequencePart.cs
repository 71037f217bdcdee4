/*
 * Plain record pairing a sequence name with a part object and an independence flag.
 */
using ni.utils.str;
using ni.game.based;

namespace ni.animation.mesh
{
    public class SequencePart
    {
        public Str mySequenceName;
        public BaseObject mySequencePart;
        public bool myIndependent;
    }
}
