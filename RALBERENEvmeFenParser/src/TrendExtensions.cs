using System;
using System.Collections.Generic;
using System.Linq;
using RALBEREN.EvmeFen.Utils;

namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// Extensions to ITrend list interface.
    /// </summary>
    public static partial class TrendExtensions
    {
        /// <summary>
        /// Filter the periodic trends to a desired interval
        /// </summary>
        /// <param name="trends">List of trends</param>
        /// <param name="interval">Desired interval in second.</param>
        /// <returns>Filtered list of trends.</returns>
        public static IEnumerable<ITrend> FromInterval(this IEnumerable<ITrend> trends, int interval)
        {
            // Only a positive interval filters. Zero or a negative value returns every trend in
            // reverse order, including non-periodic ones.
            if (interval > 0)
            {
                // Filter trend list by interval, make sure only
                // periodic trends are used.
                return trends.Where(t => t.TrendOrigin == TrendOrigin.Periodic).ToStableSortedEnumerable().Reverse().TakeByInterval(interval);
            }
            return trends.Reverse();
        }

        /// <summary>
        /// Filter the SecondData list to a desired interval.
        /// </summary>
        /// <param name="measurements">SecondData list.</param>
        /// <param name="interval">Desired interval in seconds.</param>
        /// <returns>Enumerable SecondData list.</returns>
        public static IEnumerable<SecondData> FromInterval(this Measurements measurements, int interval)
        {
            // Zero or a negative value filters nothing, as on the trend path: one bucket a second.
            if (interval <= 0)
                interval = 1;

            // Computes the desired interval.
            Int32? NextInterval()
            {
                // An empty Vitals list yields no SecondData at all.
                if (!measurements.Vitals.Any())
                    return null;

                // Round down to a multiple of interval, for example second 17 with interval 5
                // gives 17 - 2 = 15. With C# remainder semantics a negative second rounds
                // toward zero, for example -3 gives 0.
                int second = measurements.Vitals.Min(v => v.ReferenceSecond);
                // Round down to nearest interval
                return second - (second % interval);
            }

            // The body is an iterator, so nothing is read from measurements until the result is
            // enumerated.
            Int32? nextInterval = NextInterval();

            // Check while we have time remaining
            while (nextInterval.HasValue)
            {
                SecondData secondData = new SecondData(nextInterval.Value);
                // From here on nextInterval is the exclusive upper bound of the bucket being
                // filled.
                nextInterval += interval;

                bool anyRemain = false;
                // Every vitals entry below the bound is merged into this bucket, and the source
                // list is never trimmed. The loop stops after the bucket that holds the last entry.
                foreach (Vitals vitals in measurements.Vitals.Where(v => v.ReferenceSecond < nextInterval.Value))
                {
                    anyRemain = true;
                    secondData.MergeIn(vitals);
                }
                // A bucket without a measurement reference time ends the whole sequence, not just
                // that bucket.
                if (anyRemain && secondData.MeasurementReferenceDateTime.HasValue)
                {
                    // The bucket's Second is reset from the merged reference time, not from the
                    // rounded bucket start.
                    secondData.UpdateSeconds(secondData.MeasurementReferenceDateTime.Value);
                    // Every emitted bucket shares the same DefibConfig instance.
                    secondData.DefibConfig = measurements.DefibConfig;
                    yield return secondData;
                }
                else break;
                if (!measurements.Vitals.Any(v => v.ReferenceSecond >= nextInterval.Value))
                    break;
            }
        }

        /// <summary>
        /// Filter ParseResults by interval and return trends
        /// </summary>
        /// <param name="parseResults">ParseResults</param>
        /// <param name="interval">Roll up interval in seconds</param>
        /// <returns>List of trends</returns>
        public static IEnumerable<ITrend> FromInterval(this ParseResults parseResults, int interval)
        {
            // If trends are available, use them; otherwise generate them from measurements
            if (parseResults.Trends != null && parseResults.Trends.Any())
                return ((IEnumerable<ITrend>)parseResults.Trends).FromInterval(interval);
            else
                return new Measurements(parseResults.DefibConfig, parseResults.Events, parseResults.Vitals).FromInterval(interval).ToTrends(parseResults.DefibConfig);
        }

        /// <summary>
        /// Convert an enumerating of SecondData to trends.
        /// </summary>
        /// <param name="secondDatas">Interable SecondData list.</param>
        /// <param name="defibConfig">Defib configuration.</param>
        /// <returns>Enumerable ITrend list.</returns>
        public static IEnumerable<ITrend> ToTrends(this IEnumerable<SecondData> secondDatas, IDefibConfig defibConfig)
        {
            // This query is deferred, so each enumeration converts the SecondData again and
            // creates new Trend objects.
            return from secondData in secondDatas select secondData.ToTrend(defibConfig);
        }

        /// <summary>
        /// Convert a SecondData element to a Trend.
        /// </summary>
        /// <param name="secondData">SecondData element.</param>
        /// <param name="defibConfig">Defibrillator configuration.</param>
        /// <returns>ITrend element.</returns>
        private static ITrend ToTrend(this SecondData secondData, IDefibConfig defibConfig)
        {
            Trend trend = new Trend();

            // ReferenceDateTime takes precedence over Recorded as the base time. In both cases
            // Second is added as an offset in seconds.
            trend.TimeStamp = defibConfig.ReferenceDateTime != null
                ? defibConfig.ReferenceDateTime.Value.AddSeconds(secondData.Second)
                : defibConfig.Recorded.AddSeconds(secondData.Second);

            // Each vital is copied only when it is present and flagged valid. Otherwise the trend
            // keeps its default values for that vital.
            if (secondData.HeartRate != null && secondData.HeartRate.Valid)
            {
                trend.HeartRate = secondData.HeartRate.Rate;
                trend.HeartRateSource = secondData.HeartRate.Source;
                trend.HeartRateStatus = ConvertVitalAlarm(secondData.HeartRate.Alarm);
                trend.HeartRateSource = secondData.HeartRate.Source;
            }
            if (secondData.Nibp != null && secondData.Nibp.Valid)
            {
                trend.NibpInstalled = true;
                trend.NibpUnits = secondData.Nibp.Units;
                trend.NibpSystolic = secondData.Nibp.SystolicInActualUnits;
                trend.NibpDiastolic = secondData.Nibp.DiastolicInActualUnits;
                trend.NibpMean = secondData.Nibp.MeanInActualUnits;
                trend.NibpArtifact = secondData.Nibp.Artifact;
                trend.NibpDiastolicStatus = ConvertVitalAlarm(secondData.Nibp.DiastolicAlarm);
                trend.NibpSystolicStatus = ConvertVitalAlarm(secondData.Nibp.SystolicAlarm);
                trend.NibpMeanStatus = ConvertVitalAlarm(secondData.Nibp.MeanAlarm);
                // NibpTimeStamp stays null even when NIBP values are present.
                trend.NibpTimeStamp =
                    null; // NIBP measurements are not all necessarily completed in one second, so there cannot be one discrete timestamp.
            }
            if (secondData.Etco2 != null && secondData.Etco2.Valid)
            {
                trend.Etco2Units = secondData.Etco2.Units;
                trend.Etco2 = secondData.Etco2.Value;
                trend.Etco2Status = ConvertVitalAlarm(secondData.Etco2.Alarm);
                // CapnoInstalled is set by any one of Etco2, Fico2 or respiration rate.
                trend.CapnoInstalled = true;
            }
            if (secondData.Fico2 != null && secondData.Fico2.Valid)
            {
                trend.Fico2Units = secondData.Fico2.Units;
                trend.Fico2 = secondData.Fico2.CO2;
                trend.Fico2Status = ConvertVitalAlarm(secondData.Fico2.Alarm);
                trend.CapnoInstalled = true;
            }
            if (secondData.RespirationRate != null && secondData.RespirationRate.Valid)
            {
                trend.RespirationRate = secondData.RespirationRate.Rate;
                trend.RespirationSource = secondData.RespirationRate.Source;
                trend.RespirationRateStatus = ConvertVitalAlarm(secondData.RespirationRate.Alarm);
                trend.RespirationSource = secondData.RespirationRate.Source;
                // A valid respiration rate marks capnography as installed, whatever its source.
                trend.CapnoInstalled = true;
            }
            if (secondData.Spo2 != null && secondData.Spo2.Valid)
            {
                trend.Spo2Installed = true;
                trend.Spo2 = secondData.Spo2.Percentage;
                trend.Spo2Status = ConvertVitalAlarm(secondData.Spo2.Alarm);

            }
            if (secondData.SpCo != null && secondData.SpCo.Valid)
            {
                trend.SpCoInstalled = true;
                trend.SpCo = secondData.SpCo.Percentage;
                trend.SpCoStatus = ConvertVitalAlarm(secondData.SpCo.Alarm);

            }
            if (secondData.SpMet != null && secondData.SpMet.Valid)
            {
                trend.SpMetInstalled = true;
                trend.SpMet = secondData.SpMet.Percentage;
                trend.SpMetStatus = ConvertVitalAlarm(secondData.SpMet.Alarm);

            }
            if (secondData.SpHb != null && secondData.SpHb.Valid)
            {
                trend.SpHbInstalled = true;
                trend.SpHb = secondData.SpHb.Value;
                trend.SpHbStatus = ConvertVitalAlarm(secondData.SpHb.Alarm);

            }
            if (secondData.SpOc != null && secondData.SpOc.Valid)
            {
                trend.SpOcInstalled = true;
                trend.SpOc = secondData.SpOc.Value;
                trend.SpOcStatus = ConvertVitalAlarm(secondData.SpOc.Alarm);

            }
            if (secondData.PerfusionIndex != null && secondData.PerfusionIndex.Valid)
            {
                trend.PerfusionIndexInstalled = true;
                trend.PerfusionIndex = secondData.PerfusionIndex.Percentage;
                trend.PerfusionIndexStatus = ConvertVitalAlarm(secondData.PerfusionIndex.Alarm);

            }
            if (secondData.PlethVariabilityIndex != null && secondData.PlethVariabilityIndex.Valid)
            {
                trend.PlethVariabilityIndexiInstalled = true;
                trend.PlethVariabilityIndex = secondData.PlethVariabilityIndex.Percentage;
                trend.PlethVariabilityIndexStatus = ConvertVitalAlarm(secondData.PlethVariabilityIndex.Alarm);

            }
            // Temperature channels are numbered differently here: Temperature0 fills Temperature1,
            // and Temperature1 fills Temperature2. Each channel and the delta are checked
            // independently.
            if (secondData.Temperature != null && secondData.Temperature.Temperature0Valid)
            {
                trend.TemperatureInstalled = true;
                // All three temperature blocks write the same TemperatureUnits from the same
                // object, so their order does not change the result.
                trend.TemperatureUnits = secondData.Temperature.Units;
                trend.Temperature1 = secondData.Temperature.Temperature0;
                trend.Temperature1Status = ConvertVitalAlarm(secondData.Temperature.Temperature0Alarm);
            }
            if (secondData.Temperature != null && secondData.Temperature.Temperature1Valid)
            {
                trend.TemperatureInstalled = true;
                trend.TemperatureUnits = secondData.Temperature.Units;
                trend.Temperature2 = secondData.Temperature.Temperature1;
                trend.Temperature2Status = ConvertVitalAlarm(secondData.Temperature.Temperature1Alarm);
            }
            if (secondData.Temperature != null && secondData.Temperature.TemperatureDeltaValid)
            {
                trend.TemperatureInstalled = true;
                trend.TemperatureUnits = secondData.Temperature.Units;
                trend.TemperatureDelta = secondData.Temperature.TemperatureDelta;
                trend.TemperatureDeltaStatus = ConvertVitalAlarm(secondData.Temperature.DeltaAlarm);
            }
            if (secondData.Ibp1 != null && secondData.Ibp1.Valid)
            {
                trend.IbpInstalled = true;
                // IbpUnits is shared by all channels, so the last valid channel of Ibp1 to Ibp3
                // decides it.
                trend.IbpUnits = secondData.Ibp1.Units;
                trend.Ibp1Systolic = secondData.Ibp1.SystolicInActualUnits;
                trend.Ibp1SystolicStatus = ConvertVitalAlarm(secondData.Ibp1.SystolicAlarm);
                trend.Ibp1Diastolic = secondData.Ibp1.DiastolicInActualUnits;
                trend.Ibp1DiastolicStatus = ConvertVitalAlarm(secondData.Ibp1.DiastolicAlarm);
                trend.Ibp1Mean = secondData.Ibp1.MeanInActualUnits;
                trend.Ibp1MeanStatus = ConvertVitalAlarm(secondData.Ibp1.MeanAlarm);
                trend.Ibp1Label = secondData.Ibp1.Label;
            }
            if (secondData.Ibp2 != null && secondData.Ibp2.Valid)
            {
                trend.IbpInstalled = true;
                trend.IbpUnits = secondData.Ibp2.Units;
                trend.Ibp2Systolic = secondData.Ibp2.SystolicInActualUnits;
                trend.Ibp2SystolicStatus = ConvertVitalAlarm(secondData.Ibp2.SystolicAlarm);
                trend.Ibp2Diastolic = secondData.Ibp2.DiastolicInActualUnits;
                trend.Ibp2DiastolicStatus = ConvertVitalAlarm(secondData.Ibp2.DiastolicAlarm);
                trend.Ibp2Mean = secondData.Ibp2.MeanInActualUnits;
                trend.Ibp2MeanStatus = ConvertVitalAlarm(secondData.Ibp2.MeanAlarm);
                trend.Ibp2Label = secondData.Ibp2.Label;
            }
            if (secondData.Ibp3 != null && secondData.Ibp3.Valid)
            {
                trend.IbpInstalled = true;
                trend.IbpUnits = secondData.Ibp3.Units;
                trend.Ibp3Systolic = secondData.Ibp3.SystolicInActualUnits;
                trend.Ibp3SystolicStatus = ConvertVitalAlarm(secondData.Ibp3.SystolicAlarm);
                trend.Ibp3Diastolic = secondData.Ibp3.DiastolicInActualUnits;
                trend.Ibp3DiastolicStatus = ConvertVitalAlarm(secondData.Ibp3.DiastolicAlarm);
                trend.Ibp3Mean = secondData.Ibp3.MeanInActualUnits;
                trend.Ibp3MeanStatus = ConvertVitalAlarm(secondData.Ibp3.MeanAlarm);
                trend.Ibp3Label = secondData.Ibp3.Label;
            }
            return trend;
        }

        /// <summary>
        /// Computes the trends for the specified interval.
        /// </summary>
        /// <param name="trends">The trends.</param>
        /// <param name="interval">The interval.</param>
        /// <returns>Trends within defined computed interval.</returns>
        private static IEnumerable<ITrend> TakeByInterval(this IEnumerable<ITrend> trends, int interval)
        {
            // Start at the bucket containing the earliest trend, as computed by
            // ComputeTrendInterval. An empty input leaves this null, so the loop never runs and
            // nothing is yielded.
            DateTime? nextInterval = trends.Any() ? (DateTime?)trends.Min(t => t.TimeStamp.ComputeTrendInterval()) : null;
            DateTime? previousBound = null;
            while (nextInterval.HasValue)
            {
                bool anyRemain = false;

                // Each pass enumerates the full input again and yields every trend whose timestamp
                // falls within the current bucket. The bucket end is nextInterval plus
                // interval seconds, and the bound is exclusive.
                foreach (ITrend trend in trends.Where(t => (!previousBound.HasValue || t.TimeStamp >= previousBound.Value) && t.TimeStamp < nextInterval.Value.AddSeconds(interval)))
                {
                    anyRemain = true;
                    yield return trend;
                }
                previousBound = nextInterval.Value.AddSeconds(interval);
                // The loop ends once no trend remains at or after the end of the current bucket.
                // Without this break it would advance forever, because nextInterval is never cleared.
                if (trends.Any(t => t.TimeStamp >= previousBound.Value) && nextInterval.HasValue)
                    nextInterval = nextInterval.Value.AddSeconds(interval);
                else
                    break;
            }
        }

        /// <summary>
        /// Convert vital alarm to trend value status
        /// </summary>
        /// <param name="vitalAlarm">Vital alarm status</param>
        /// <returns>Trend value status</returns>
        private static TrendValueStatus ConvertVitalAlarm(VitalAlarm vitalAlarm)
        {
            // Only Low and High become alarm statuses. Any other VitalAlarm value, including
            // unknown ones, is reported as Valid.
            switch (vitalAlarm)
            {
                case VitalAlarm.Low:
                    return TrendValueStatus.AlarmLow;
                case VitalAlarm.High:
                    return TrendValueStatus.AlarmHigh;
                default:
                    return TrendValueStatus.Valid;
            }
        }
    }

}
