using System.Collections.Generic;

namespace Alignments
{
    /// <summary>
    /// Stack that holds at most maxSize items: a push onto a full stack drops the oldest item.
    /// Pop and get on an empty stack answer the default value.
    /// </summary>
    public class NodeStack<T>
    {
        private readonly List<T> items = new List<T>();
        private readonly uint maxSize;

        public NodeStack(uint maxSize)
        {
            this.maxSize = maxSize;
        }

        public void Push(T item)
        {
            if (maxSize == 0)
            {
                return;
            }
            if ((uint) items.Count >= maxSize)
            {
                items.RemoveAt(0);
            }
            items.Add(item);
        }

        public T Pop()
        {
            if (items.Count == 0)
            {
                return default(T);
            }
            T top = items[items.Count - 1];
            items.RemoveAt(items.Count - 1);
            return top;
        }

        /// <summary>
        /// The top item, left on the stack.
        /// </summary>
        public T get()
        {
            return items.Count == 0 ? default(T) : items[items.Count - 1];
        }
    }
}
