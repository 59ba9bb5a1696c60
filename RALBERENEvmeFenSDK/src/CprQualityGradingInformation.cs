/*
 * Carries a compression quality percentage and the time periods split into in-target,
 * out-of-target and ungraded groups, as serializable settable properties with no logic.
 */
using System;
using System.Collections.Generic;

namespace RALBEREN.EvmeFen.SDK
{
    [Serializable]
    public class CprQualityGradingInformation
    {
        public CprQualityGradingInformation()
        {
        }

        public double                      CompressionQualityPercentage { get; set; }
        /// <summary>
        /// The three period collections stay null until they are set.
        /// </summary>
        public IEnumerable<ITimePeriod>    InTarget                     { get; set; }
        public IEnumerable<ITimePeriod>    OutOfTarget                  { get; set; }
        public IEnumerable<ITimePeriod>    Ungraded                     { get; set; }
    }
}
