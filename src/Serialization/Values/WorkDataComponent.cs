/*
 * Per-entity key-value store used for work state such as role counts, progress, timestamps and
 * progress bars. It is emptied when the component is reset for reuse.
 */
using Alignments;
using App.Cheats;
using ni.utils.str;

namespace Serialization.Values
{
    public class WorkDataComponent : IComponent
    {
        public static int TypeId = TypeRegistry.GetEntry(typeof(WorkDataComponent)).GetIndex();

        public LookupMap<Str, object> data = new LookupMap<Str, object>();

        public WorkDataComponent()
        {
        }

        public override void Reset()
        {
            data.Clear();
        }
    }
}
