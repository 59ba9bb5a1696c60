using System.Collections.Generic;

namespace Telranor.Utilities
{
    /// <summary>
    /// Keeps the last Capacity items; an Enqueue on a full buffer drops the oldest.
    /// </summary>
    public class RingBuffer<T>
    {
        private readonly T[] _items;
        private int _start;
        private int _count;

        public RingBuffer(int capacity)
        {
            _items = new T[capacity];
        }

        public int Capacity => _items.Length;
        public int Count => _count;

        public void Enqueue(T item)
        {
            if (_items.Length == 0)
                return;
            if (_count < _items.Length)
            {
                _items[(_start + _count) % _items.Length] = item;
                _count++;
            }
            else
            {
                _items[_start] = item;
                _start = (_start + 1) % _items.Length;
            }
        }

        /// <summary>
        /// The newest count items (fewer when fewer are held), oldest first; nothing is removed.
        /// </summary>
        public List<T> Peek(int count)
        {
            if (count > _count)
                count = _count;
            var result = new List<T>(count);
            for (int i = _count - count; i < _count; i++)
                result.Add(_items[(_start + i) % _items.Length]);
            return result;
        }
    }
}
