using System;

namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// Trend data interface
    /// </summary>
    public interface ITrend : IComparable<ITrend>, IEquatable<ITrend>
    {
        /// <summary>
        /// The run number that this trend data belongs to
        /// </summary>
        int RunNumber
        {
            // Trends from different runs do not share a timeline.
            get;
        }

        /// <summary>
        /// The date/time that the trending data was recorded
        /// </summary>
        DateTime TimeStamp
        {
            // Part of ordering through IComparable.
            get;
        }

        /// <summary>
        /// The heart rate value, in beats per minute
        /// </summary>
        short HeartRate
        {
            // Valid only when HeartRateStatus says so.
            get;
        }

        /// <summary>
        /// The trending status of the heartrate value.
        /// </summary>
        TrendValueStatus HeartRateStatus
        {
            get;
        }

        /// <summary>
        /// Is SpO2 module installed
        /// </summary>
        bool Spo2Installed
        {
            get;
        }

        /// <summary>
        /// SpO2 value in percentage
        /// </summary>
        short Spo2
        {
            // Ignore this when Spo2Installed is false.
            get;
        }

        /// <summary>
        /// The trending status of the SpO2 value
        /// </summary>
        TrendValueStatus Spo2Status
        {
            get;
        }

        /// <summary>
        /// Is NIBP module installed
        /// </summary>
        bool NibpInstalled
        {
            get;
        }

        /// <summary>
        /// The pressure units used for the NIBP values, mmhg or kpa
        /// </summary>
        PressureUnits NibpUnits
        {
            // Read the NIBP doubles in these units.
            get;
        }

        /// <summary>
        /// The NIBP Systolic Pressure
        /// </summary>
        double NibpSystolic
        {
            get;
        }

        /// <summary>
        /// The trending status of the NIBP Systolic value
        /// </summary>
        TrendValueStatus NibpSystolicStatus
        {
            get;
        }

        /// <summary>
        /// The NIBP Diastolic Pressure
        /// </summary>
        double NibpDiastolic
        {
            get;
        }

        /// <summary>
        /// The trending status of the NIBP diastolic pressure
        /// </summary>
        TrendValueStatus NibpDiastolicStatus
        {
            get;
        }

        /// <summary>
        /// The mean pressure of the systolic and diastolic NIBP values
        /// </summary>
        double NibpMean
        {
            // A separate reading with its own status, so it need not be the plain average of the
            // other two.
            get;
        }

        /// <summary>
        /// The trending status of the mean pressure
        /// </summary>
        TrendValueStatus NibpMeanStatus
        {
            get;
        }

        /// <summary>
        /// True if artifact was detected in systolic and/or diastolic readings
        /// </summary>
        bool NibpArtifact
        {
            get;
        }

        /// <summary>
        /// True if capnography module is installed
        /// </summary>
        bool CapnoInstalled
        {
            get;
        }

        /// <summary>
        /// End Tidal CO2 level
        /// </summary>
        double Etco2
        {
            // In Etco2Units.
            get;
        }

        /// <summary>
        /// The trending status of the ETCO2 value
        /// </summary>
        TrendValueStatus Etco2Status
        {
            get;
        }

        /// <summary>
        /// Final Inspired CO2
        /// </summary>
        double Fico2
        {
            // In Fico2Units.
            get;
        }

        /// <summary>
        /// The trending status of the FiCO2 value
        /// </summary>
        TrendValueStatus Fico2Status
        {
            get;
        }

        /// <summary>
        /// End Tidal CO2
        /// </summary>
        short RespirationRate
        {
            // Despite the comment above this holds the respiration rate, with
            // RespirationRateStatus as its status.
            get;
        }

        /// <summary>
        /// The trending status of the respiratory rate value
        /// </summary>
        TrendValueStatus RespirationRateStatus
        {
            get;
        }

        /// <summary>
        /// The units of the ETCO2 values mmhg, kpa or percentage
        /// </summary>
        Co2Units Etco2Units
        {
            get;
        }

        /// <summary>
        /// The units of the FiCO2 values mmhg, kpa or percenage
        /// </summary>
        Co2Units Fico2Units
        {
            get;
        }

        /// <summary>
        /// True if the SpCO module is installed
        /// </summary>
        bool SpCoInstalled
        {
            get;
        }

        /// <summary>
        /// Carbon Monoxide value (percentage)
        /// </summary>
        double SpCo
        {
            // Only meaningful when SpCoInstalled is true.
            get;
        }

        /// <summary>
        /// The trending status of the SpCO value
        /// </summary>
        TrendValueStatus SpCoStatus
        {
            get;
        }

        /// <summary>
        /// True is the SpMET module is installed
        /// </summary>
        bool SpMetInstalled
        {
            get;
        }

        /// <summary>
        /// Mehtemoglobin value (percentage)
        /// </summary>
        double SpMet
        {
            // Only meaningful when SpMetInstalled is true.
            get;
        }

        /// <summary>
        /// The trending status of the SpMET value
        /// </summary>
        TrendValueStatus SpMetStatus
        {
            get;
        }

        /// <summary>
        /// True if the SpHB module is installed
        /// </summary>
        bool SpHbInstalled
        {
            get;
        }
        
        /// <summary>
        /// Total Hemeglobin (g/dL) value
        /// </summary>
        double SpHb
        {
            // Given in g/dL, not a percentage.
            get;
        }

        /// <summary>
        /// The trending status of the SpHB value
        /// </summary>
        TrendValueStatus SpHbStatus
        {
            get;
        }

        /// <summary>
        /// True if the temperature module is installed
        /// </summary>
        bool TemperatureInstalled
        {
            get;
        }

        /// <summary>
        /// The temperature of channel 1 T1
        /// </summary>
        double Temperature1
        {
            // Channel T1, in TemperatureUnits.
            get;
        }

        /// <summary>
        /// The temperature of channel 2 T2
        /// </summary>
        double Temperature2
        {
            // Channel T2, in TemperatureUnits.
            get;
        }

        /// <summary>
        /// The temperature delta of T1 and T2
        /// </summary>
        double TemperatureDelta
        {
            // Has its own status, so do not work it out from T1 and T2 when that status shows it
            // is not valid.
            get;
        }

        /// <summary>
        /// The trending status of the Temperature 1 value
        /// </summary>
        TrendValueStatus Temperature1Status
        {
            get;
        }

        /// <summary>
        /// The trending status of the Temperature 2 value
        /// </summary>
        TrendValueStatus Temperature2Status
        {
            get;
        }

        /// <summary>
        /// The trending status of the Temperature Delta value
        /// </summary>
        TrendValueStatus TemperatureDeltaStatus
        {
            get;
        }
        
        /// <summary>
        /// The temperature units Celsius or Femhrenheit
        /// </summary>
        TemperatureUnit TemperatureUnits
        {
            get;
        }

        /// <summary>
        /// True if the IBP module is installed
        /// </summary>
        bool IbpInstalled
        {
            get;
        }

        /// <summary>
        /// The pressure units used for the IBP values, mmhg or kpa
        /// </summary>
        PressureUnits IbpUnits
        {
            // Shared by all three IBP channels.
            get;
        }

        /// <summary>
        /// The Systolic Value of IBP channel 1
        /// </summary>
        double Ibp1Systolic
        {
            // In IbpUnits; the same pattern holds for channels 2 and 3.
            get;
        }

        /// <summary>
        /// The trending status of the IBP channel 1 Systolic value
        /// </summary>
        TrendValueStatus Ibp1SystolicStatus
        {
            get;
        }

        /// <summary>
        /// The Diastolic Value of IBP channel 1
        /// </summary>
        double Ibp1Diastolic
        {
            get;
        }

        /// <summary>
        /// The trending status of the IBP channel 1 Diastolic value
        /// </summary>
        TrendValueStatus Ibp1DiastolicStatus
        {
            get;
        }

        /// <summary>
        /// The Mean Value of IBP channel 1
        /// </summary>
        double Ibp1Mean
        {
            get;
        }

        /// <summary>
        /// The trending status of the IBP channel 1 mean value
        /// </summary>
        TrendValueStatus Ibp1MeanStatus
        {
            get;
        }

        /// <summary>
        /// The IBP channel 1 label (e.g. ART1, CVP, PA, CPP, ICP, LAP, RAP, AP, FAM)
        /// </summary>
        IbpLabel Ibp1Label
        {
            // Channel labels name the site; they may differ per channel.
            get;
        }

        /// <summary>
        /// The Systolic value of IBP channel 2
        /// </summary>
        double Ibp2Systolic
        {
            get;
        }

        /// <summary>
        /// The trending status of the IBP channel 2 Systolic value
        /// </summary>
        TrendValueStatus Ibp2SystolicStatus
        {
            get;
        }

        /// <summary>
        /// The Diastolic value of IBP channel 2
        /// </summary>
        double Ibp2Diastolic
        {
            get;
        }

        /// <summary>
        /// The trending status of the IBP channel 2 Diastolic value
        /// </summary>
        TrendValueStatus Ibp2DiastolicStatus
        {
            get;
        }

        /// <summary>
        /// The Mean value of IBP channel 2
        /// </summary>
        double Ibp2Mean
        {
            get;
        }

        /// <summary>
        /// The trending status of the IBP channel 2 Mean value
        /// </summary>
        TrendValueStatus Ibp2MeanStatus
        {
            get;
        }

        /// <summary>
        /// The IBP channel 2 label (e.g. ART2 etc.)
        /// </summary>
        IbpLabel Ibp2Label
        {
            get;
        }

        /// <summary>
        /// The Systolic value of IBP channel 3
        /// </summary>
        double Ibp3Systolic
        {
            get;
        }

        /// <summary>
        /// The trending status of the IBP channel 3 Systolic value
        /// </summary>
        TrendValueStatus Ibp3SystolicStatus
        {
            get;
        }

        /// <summary>
        /// The Diastolic value of IBP channel 3
        /// </summary>
        double Ibp3Diastolic
        {
            get;
        }

        /// <summary>
        /// The trending status of the IBP channel 3 Diastolic value
        /// </summary>
        TrendValueStatus Ibp3DiastolicStatus
        {
            get;
        }

        /// <summary>
        /// The Mean value of IBP channel 3
        /// </summary>
        double Ibp3Mean
        {
            get;
        }

        /// <summary>
        /// The trending status of the IBP channel 3 Mean value
        /// </summary>
        TrendValueStatus Ibp3MeanStatus
        {
            get;
        }

        /// <summary>
        /// The IBP channel 3 label (e.g. ART3 etc.)
        /// </summary>
        IbpLabel Ibp3Label
        {
            get;
        }

        /// <summary>
        /// True if the SpOC module is installed
        /// </summary>
        bool SpOcInstalled
        {
            get;
        }

        /// <summary>
        /// The SpOC value
        /// </summary>
        double SpOc
        {
            // Only meaningful when SpOcInstalled is true.
            get;
        }

        /// <summary>
        /// The trending status of the SpOC value
        /// </summary>
        TrendValueStatus SpOcStatus
        {
            get;
        }

        /// <summary>
        /// True if the Perfusion Index value is present
        /// </summary>
        bool PerfusionIndexInstalled
        {
            get;
        }

        /// <summary>
        /// The Perfusion Index value
        /// </summary>
        double PerfusionIndex
        {
            // Only meaningful when PerfusionIndexInstalled is true.
            get;
        }

        /// <summary>
        /// The trending status of the perfusion index value
        /// </summary>
        TrendValueStatus PerfusionIndexStatus
        {
            get;
        }

        /// <summary>
        /// True if the Pleth Variability (PVI) value is present
        /// </summary>
        bool PlethVariabilityIndexiInstalled
        {
            get;
        }

        /// <summary>
        /// The PVI value
        /// </summary>
        double PlethVariabilityIndex
        {
            // Only meaningful when PlethVariabilityIndexiInstalled is true.
            get;
        }

        /// <summary>
        /// The trending status of the PVI value
        /// </summary>
        TrendValueStatus PlethVariabilityIndexStatus
        {
            get;
        }

        /// <summary>
        /// The origin of the trend, normal vs. ad-hoc
        /// </summary>
        TrendOrigin TrendOrigin
        {
            // Normal or ad hoc trend.
            get;
        }

        /// <summary>
        /// The date/time if there are valid NIBP readings
        /// </summary>
        DateTime? NibpTimeStamp
        {
            // Null when there is no valid NIBP reading.
            get;
        }

        /// <summary>
        /// Where the heart rate came from, such as ECG or SpO2.
        /// </summary>
        HeartRateSource HeartRateSource
        {
            get;
        }

        /// <summary>
        /// Where the respiration rate came from.
        /// </summary>
        RespirationSource RespirationSource
        {
            get;
        }
    }
}
