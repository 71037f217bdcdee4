namespace Alignments
{
    /// <summary>
    /// One entry of a PriorityQueue: holds the queued value.
    /// </summary>
    public class WorkQueueEntry
    {
        private readonly object myValue;

        public WorkQueueEntry(object value)
        {
            myValue = value;
        }

        public object getValue()
        {
            return myValue;
        }
    }
}
