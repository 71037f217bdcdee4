using System.Collections;
using System.Collections.Generic;

namespace Alignments
{
    /// <summary>
    /// Values kept in ascending order of the comparer (by default each value's own IComparable);
    /// values that compare equal stay in the order they were added. Each value sits in a
    /// WorkQueueEntry, which peek and C hand out to walk the queue from its head.
    /// </summary>
    public class PriorityQueue
    {
        private readonly List<WorkQueueEntry> entries = new List<WorkQueueEntry>();
        private readonly IComparer comparer;

        public PriorityQueue() : this(Comparer.Default)
        {
        }

        public PriorityQueue(IComparer comparer)
        {
            this.comparer = comparer;
        }

        public int count()
        {
            return entries.Count;
        }

        public void add(object value)
        {
            // Binary search for the first entry greater than value.
            int low = 0;
            int high = entries.Count;
            while (low < high)
            {
                int middle = (low + high) / 2;
                if (comparer.Compare(entries[middle].getValue(), value) <= 0)
                {
                    low = middle + 1;
                }
                else
                {
                    high = middle;
                }
            }
            entries.Insert(low, new WorkQueueEntry(value));
        }

        /// <summary>
        /// The head entry (the smallest value), or null when the queue is empty.
        /// </summary>
        public WorkQueueEntry peek()
        {
            return entries.Count == 0 ? null : entries[0];
        }

        /// <summary>
        /// The entry after entry, or null after the last one or for an entry not in the queue.
        /// </summary>
        public WorkQueueEntry next(WorkQueueEntry entry)
        {
            int index = entries.IndexOf(entry);
            if (index < 0 || index + 1 >= entries.Count)
            {
                return null;
            }
            return entries[index + 1];
        }

        public void remove(WorkQueueEntry entry)
        {
            entries.Remove(entry);
        }

        /// <summary>
        /// Removes the first entry holding value; does nothing when no entry holds it.
        /// </summary>
        public void remove(object value)
        {
            for (int i = 0; i < entries.Count; i++)
            {
                if (Equals(entries[i].getValue(), value))
                {
                    entries.RemoveAt(i);
                    return;
                }
            }
        }

        /// <summary>
        /// Empties the queue.
        /// </summary>
        public void clear()
        {
            entries.Clear();
        }
    }
}
