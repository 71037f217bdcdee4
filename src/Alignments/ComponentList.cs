using System;

namespace Alignments
{
    /// <summary>
    /// Read-only view of an index-ordered list; ActionList is the writable one. Reads outside
    /// 0..GetCount()-1 give the default value instead of throwing, so sparse slot lists (one
    /// slot per camera, per key code) can be probed freely.
    /// </summary>
    public class ComponentList<T>
    {
        protected T[] elements;
        protected int length;

        protected ComponentList(int capacity)
        {
            elements = new T[Math.Max(capacity, 1)];
        }

        public int GetCount()
        {
            return length;
        }

        public T GetAt(int index)
        {
            if (index < 0 || index >= length)
            {
                return default(T);
            }
            return elements[index];
        }

        public T this[int index]
        {
            get { return GetAt(index); }
        }
    }
}
