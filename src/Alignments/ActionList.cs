using System;
using System.Collections.Generic;

namespace Alignments
{
    /// <summary>
    /// Growable list over an array. Set past the end grows the list and fills the gap with the
    /// default value, so a slot can be written before the slots below it.
    /// </summary>
    public class ActionList<T> : ComponentList<T>
    {
        public ActionList(int capacity) : base(capacity)
        {
        }

        public void Add(T item)
        {
            ensureCapacity(length + 1);
            elements[length++] = item;
        }

        public void Set(int index, T item)
        {
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException("index", index, "negative index");
            }
            if (index >= length)
            {
                ensureCapacity(index + 1);
                length = index + 1;
            }
            elements[index] = item;
        }

        /// <summary>
        /// Returns the removed item; the elements after it move down one place.
        /// </summary>
        public T RemoveAt(int index)
        {
            if (index < 0 || index >= length)
            {
                throw new ArgumentOutOfRangeException("index", index, "outside the list");
            }
            T removed = elements[index];
            length--;
            Array.Copy(elements, index + 1, elements, index, length - index);
            elements[length] = default(T);
            return removed;
        }

        /// <summary>
        /// Removes the first occurrence of item; false when it is not in the list.
        /// </summary>
        public bool Remove(T item)
        {
            int index = IndexOf(item);
            if (index < 0)
            {
                return false;
            }
            RemoveAt(index);
            return true;
        }

        /// <summary>
        /// Index of the first occurrence of item, or -1.
        /// </summary>
        public int IndexOf(T item)
        {
            return Array.IndexOf(elements, item, 0, length);
        }

        /// <summary>
        /// Appends every item to list, in order, and returns list.
        /// </summary>
        public List<T> CopyTo(List<T> list)
        {
            for (int i = 0; i < length; i++)
            {
                list.Add(elements[i]);
            }
            return list;
        }

        public void Clear()
        {
            Array.Clear(elements, 0, length);
            length = 0;
        }

        public bool IsEmpty()
        {
            return length == 0;
        }

        public void Sort(IComparer<T> comparer)
        {
            Array.Sort(elements, 0, length, comparer);
        }

        private void ensureCapacity(int size)
        {
            if (size > elements.Length)
            {
                Array.Resize(ref elements, Math.Max(size, elements.Length * 2));
            }
        }
    }
}
