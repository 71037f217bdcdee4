/*
 * Returns a new single-frame list on each call, so changing it does not affect later calls.
 */
using System.Collections.Generic;
namespace Alignments
{
    public static class CursorAnimations
    {
        public static List<string> GetCursorFrames()
        {
            return new List<string>(){"cursor0_idle0"};
        }
    }
}
