using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace MidBossClassic.Pathing
{
    /// <summary>
    /// The cell at x, y; homeCell for the start and end of a path, which count even when occupied.
    /// </summary>
    public delegate Cell GetCellFuncDelegate(int x, int y, bool homeCell);

    /// <summary>
    /// A binary min-heap, as Python's heapq: tuples compare item by item, and items with no order
    /// (such as cells) tie.
    /// </summary>
    public class HeapQ<T>
    {
        private List<T> items = new List<T>();

        public int Count
        {
            get { return items.Count; }
        }

        public void Push(T item)
        {
            items.Add(item);
            int i = items.Count - 1;
            while (i > 0)
            {
                int parent = (i - 1) / 2;
                if (Compare(items[i], items[parent]) >= 0)
                    break;
                Swap(i, parent);
                i = parent;
            }
        }

        /// <summary>
        /// Remove and return the smallest item.
        /// </summary>
        public T Pop()
        {
            T top = items[0];
            items[0] = items[items.Count - 1];
            items.RemoveAt(items.Count - 1);
            int i = 0;
            while (true)
            {
                int left = i * 2 + 1, right = left + 1, smallest = i;
                if (left < items.Count && Compare(items[left], items[smallest]) < 0)
                    smallest = left;
                if (right < items.Count && Compare(items[right], items[smallest]) < 0)
                    smallest = right;
                if (smallest == i)
                    break;
                Swap(i, smallest);
                i = smallest;
            }
            return top;
        }

        public bool Contains(T item)
        {
            return items.Contains(item);
        }

        private void Swap(int a, int b)
        {
            T t = items[a];
            items[a] = items[b];
            items[b] = t;
        }

        private static int Compare(object a, object b)
        {
            var ta = a as ITuple;
            var tb = b as ITuple;
            if (ta != null && tb != null)
            {
                for (int i = 0; i < Math.Min(ta.Length, tb.Length); i++)
                {
                    int c = Compare(ta[i], tb[i]);
                    if (c != 0)
                        return c;
                }
                return ta.Length.CompareTo(tb.Length);
            }
            var ca = a as IComparable;
            if (ca != null && b != null && a.GetType() == b.GetType())
                return ca.CompareTo(b);
            return 0;
        }
    }
}
