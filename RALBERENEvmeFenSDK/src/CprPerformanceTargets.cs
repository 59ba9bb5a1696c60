/*
 * Holds the target ranges for compression depth and rate, where each of the four bounds is
 * nullable and is stored as given.
 */
using System;

namespace RALBEREN.EvmeFen.SDK
{
    public class CprPerformanceTargets : ICprPerformanceTargets
    {
        private Range<float> _depthRange;
        private Range<int>   _rateRange;

        public CprPerformanceTargets(float? targetDepthLow = null, float? targetDepthHigh = null, int? targetRateLow = null, int? targetRateHigh = null)
        {
            // Both ranges are always created, even when every bound is null, so the properties
            // start non-null; Start is not checked against End.
            DepthRange = new Range<float> { Start = targetDepthLow, End = targetDepthHigh };
            RateRange  = new Range<int> { Start   = targetRateLow, End  = targetRateHigh };
        }

        public Range<float> DepthRange
        {
            set => _depthRange = value;
            get => _depthRange;
        }

        public Range<int> RateRange
        {
            set => _rateRange = value;
            get => _rateRange;
        }
    }
}
