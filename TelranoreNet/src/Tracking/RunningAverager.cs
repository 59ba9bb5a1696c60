/*
 * Keeps the last windowSize values in a queue that starts full of nulls. Each Add drops the oldest
 * entry, and GetAverage averages only the non-null entries.
 */
using System;
using System.Collections.Generic;

namespace Telranor.eNet.Tracking
{
    public class RunningAverager
    {
        public RunningAverager(int windowSize)
        {
            // A zero or negative window is rejected, since Add must always have an entry to drop.
            if (windowSize <= 0)
            {
                throw new ArgumentOutOfRangeException("windowSize", "Running average window size must be greater than 0!");
            }
            _windowSize = windowSize;
            InitQue();
        }

        private void InitQue()
        {
            _que= new Queue<int?>(_windowSize);
            for (int i=0; i<_windowSize; i++)
            {
                _que.Enqueue(null);
            }
        }

        public void Add(int? value)
        {
            _que.Dequeue();
            // A null value counts as a gap, the same as the initial fill.
            _que.Enqueue(value);
        }

        public int? GetAverage()
        {
            int nullCount = 0;
            int sum = 0;
            foreach (var item in _que)
            {
                if (!item.HasValue)
                {
                    nullCount ++;
                    continue;
                }
                sum += item.Value;
            }
            int nonNullCount = _windowSize - nullCount;
            if (nonNullCount == 0)
            {
                return null;
            }
            // E.g. a window of 3 holding null, 1, 2 gives a sum of 3 over 2 values, which is 1.5,
            // rounded away from zero to 2. A window of all nulls returns null.
            return (int)Math.Round((double) sum / nonNullCount, MidpointRounding.AwayFromZero);
        }

        public void Reset()
        {
            InitQue();
        }

        private readonly int _windowSize;
        private Queue<int?> _que;
    }
}
