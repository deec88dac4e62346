/*
 * Keeps items in a list as a min-heap, where each parent compares at most equal to its children,
 * so index 0 is the smallest. Enqueue sifts the new item up; Dequeue moves the last item to the
 * root and sifts it down.
 */
using System;
using System.Collections.Generic;

namespace com.garvilin.Common.Util
{
    /// <summary>
    /// A binary heap that dequeues the smallest item first.
    /// </summary>
    public class PriorityQueue<T> where T : IComparable<T>
    {
        private readonly List<T> _heap = new List<T>();

        public int Count => _heap.Count;

        public void Enqueue(T item)
        {
            _heap.Add(item);
            int i = _heap.Count - 1;
            while (i > 0)
            {
                // Indices 1 and 2 both have parent 0, indices 3 and 4 have parent 1.
                int parent = (i - 1) / 2;
                if (_heap[parent].CompareTo(_heap[i]) <= 0) break;
                (_heap[parent], _heap[i]) = (_heap[i], _heap[parent]);
                i = parent;
            }
        }

        public T Dequeue()
        {
            // On an empty heap this index throws.
            T top = _heap[0];
            int last = _heap.Count - 1;
            // With one item, last is 0: the root is copied onto itself and removed, and the loop
            // below exits at once.
            _heap[0] = _heap[last];
            _heap.RemoveAt(last);
            int i = 0;
            while (true)
            {
                int left = i * 2 + 1, right = left + 1, min = i;
                if (left < _heap.Count && _heap[left].CompareTo(_heap[min]) < 0) min = left;
                // Taking the smaller child keeps the heap order, since it may stand above its
                // sibling.
                if (right < _heap.Count && _heap[right].CompareTo(_heap[min]) < 0) min = right;
                if (min == i) break;
                (_heap[min], _heap[i]) = (_heap[i], _heap[min]);
                i = min;
            }
            return top;
        }
    }
}
