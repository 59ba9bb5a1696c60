using System;
using System.Collections.Generic;
using System.Threading;

namespace Telranor.Utilities
{
    /// <summary>
    /// Gathers items that arrive close together: each Add restarts a wait of the given seconds,
    /// and when it runs out the action runs for every item still held, in the order added, on the
    /// synchronization context of the thread that created the batcher (if it had one).
    /// </summary>
    public class Batcher<T>
    {
        private readonly TimeSpan _delay;
        private readonly Action<T> _action;
        private readonly SynchronizationContext _context;
        private readonly List<T> _items = new List<T>();
        private readonly Timer _timer;

        public Batcher(int delayInSeconds, Action<T> action)
        {
            _delay = TimeSpan.FromSeconds(delayInSeconds);
            _action = action;
            _context = SynchronizationContext.Current;
            _timer = new Timer(state => OnTimer());
        }

        public void Add(T item)
        {
            lock (_items)
            {
                _items.Add(item);
                _timer.Change(_delay, Timeout.InfiniteTimeSpan);
            }
        }

        public void Remove(T item)
        {
            lock (_items)
            {
                _items.Remove(item);
            }
        }

        private void OnTimer()
        {
            List<T> batch;
            lock (_items)
            {
                batch = new List<T>(_items);
                _items.Clear();
            }
            if (batch.Count == 0)
                return;
            if (_context != null)
                _context.Post(state => Run(batch), null);
            else
                Run(batch);
        }

        private void Run(List<T> batch)
        {
            foreach (var item in batch)
                _action(item);
        }
    }
}
