/*
 * Sorts key frames by ascending myFrame, so earlier frames come first; equal frame numbers compare
 * as 0.
 */
using System.Collections.Generic;

namespace ni.animation.mesh
{
    public class KeyFrameIndexComparator : IComparer<KeyFrame>
    {
        public int Compare(KeyFrame a, KeyFrame b)
        {
            if (a.myFrame > b.myFrame)
                return 1;
            
            if (a.myFrame == b.myFrame)
                return 0;
            
            return -1;
        }
    }
}
