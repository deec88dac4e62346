using System.Collections.Generic;

namespace com.garvilin.Common.Util
{
    /// <summary>
    /// An undo history: Pop steps back and Repush steps forward again over the same entries,
    /// until a Push drops the entries above the current one.
    /// </summary>
    public class HistoryStack<T>
    {
        private readonly List<T> _items = new List<T>();
        private int _position = 0;

        public void Push(T item)
        {
            _items.RemoveRange(_position, _items.Count - _position);
            _items.Add(item);
            _position++;
        }

        public T Top()
        {
            return _items[_position - 1];
        }

        public void Pop()
        {
            _position--;
        }

        public void Repush()
        {
            _position++;
        }

        public bool CanPop()
        {
            return _position > 0;
        }

        public bool CanRepush()
        {
            return _position < _items.Count;
        }

        public void Clear()
        {
            _items.Clear();
            _position = 0;
        }
    }
}
