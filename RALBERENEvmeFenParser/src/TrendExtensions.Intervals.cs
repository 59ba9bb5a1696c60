using System;
using System.Collections.Generic;
using System.Linq;
using RALBEREN.EvmeFen.Utils;

namespace RALBEREN.EvmeFen.Parser
{
    public static partial class TrendExtensions
    {
        /// <summary>
        /// Filter the periodic trends to a desired interval: latest first, at least the given
        /// number of seconds apart. Zero or a negative value returns every trend in reverse order,
        /// including non-periodic ones.
        /// </summary>
        /// <param name="trends">List of trends</param>
        /// <param name="interval">Desired interval in seconds.</param>
        /// <returns>Filtered list of trends.</returns>
        public static IEnumerable<ITrend> FromInterval(this IEnumerable<ITrend> trends, int interval)
        {
            if (interval > 0)
            {
                return trends.Where(t => t.TrendOrigin == TrendOrigin.Periodic).ToStableSortedEnumerable().Reverse().Backoff(interval);
            }
            return trends.Reverse();
        }

        /// <summary>
        /// Filter the per-second measurements to a desired interval, as Thin does, earliest
        /// second first.
        /// </summary>
        /// <param name="measurements">The per-second measurements.</param>
        /// <param name="interval">Desired interval in seconds.</param>
        /// <returns>Enumerable SecondData list.</returns>
        public static IEnumerable<SecondData> FromInterval(this Measurements measurements, int interval)
        {
            return measurements.Thin(interval).Reverse();
        }

        /// <summary>
        /// Downsamples the given data so that the time stamps of the returned
        /// elements are at least the given number of seconds apart
        /// </summary>
        /// <returns>the downsampled data</returns>
        public static IEnumerable<ITrend> Backoff(this IEnumerable<ITrend> data, double backoff)
        {
            DateTime? lastTimestamp = null;
            foreach (ITrend trend in data)
            {
                if (lastTimestamp != null)
                {
                    // The previous kept stamp minus the current one is positive only when stamps
                    // run latest first, so the input is expected in descending time order.
                    TimeSpan difference = (DateTime)lastTimestamp - trend.TimeStamp;
                    if (difference.TotalSeconds >= backoff)
                    {
                        lastTimestamp = trend.TimeStamp;
                        yield return trend;
                    }
                }
                // Only the first element reaches this branch, so it is always returned.
                if (lastTimestamp == null)
                {
                    lastTimestamp = trend.TimeStamp;
                    yield return trend;
                }
            }
        }

        /// <summary>
        /// Thins the given second data so that
        ///     1) with a positive separation, elements are separated by the given number
        ///     2) otherwise, every 30th (E series) or 60th second is kept, along with
        ///        seconds that hold NIBP data or are alarmed
        /// </summary>
        /// <returns>the thinned-out data, latest second first</returns>
        public static IEnumerable<SecondData> Thin(this Measurements trendData, int separation)
        {
            // Last and First throw on an empty trend, so there must be at least one second.
            int lastSecond = trendData.Last<SecondData>().Second;
            int firstSecond = trendData.First<SecondData>().Second;
            // Walks from the latest second back, reading every second in between by index.
            for (int second = lastSecond; second >= firstSecond; second--)
            {
                bool include = false;
                SecondData s = trendData[second];
                if (separation > 0)
                {
                    // Offsets count back from the latest second, so separation 30 with seconds 100
                    // down to 0 keeps 100, 70, 40 and 10.
                    if ((lastSecond - second) % separation == 0)
                    {
                        include = true;
                    }
                }
                else
                {
                    // A zero or negative separation lands here.
                    int separate = trendData.DefibConfig.Model == DefibType.ESeries ? 30 : 60;

                    if ((lastSecond - second) % separate == 0 || s.Nibp != null || trendData.Alarmed(second))
                    {
                        include = true;
                    }
                }
                if (include)
                {
                    yield return s;
                }
            }
        }
    }
}
