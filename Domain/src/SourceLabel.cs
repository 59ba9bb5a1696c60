using System;
using System.Linq;

namespace Domain {
    /// <summary>
    /// A class for decoding waveform source labels
    /// </summary>
    public class SourceLabel {
        #region Enums
        /// <summary>
        /// Heart Rate waveform source label enum
        /// </summary>
        public enum HeartRateEnum {
            /// <summary>
            /// Unknown Label
            /// </summary>
            Unknown = -1,

            /// <summary>
            /// Heart Rate value from ECG waveform
            /// </summary>
            ECG = 1,

            /// <summary>
            /// Heart Rate value from IBP1 waveform
            /// </summary>
            IBP1 = 2,

            /// <summary>
            /// Heart Rate value from SpO2 waveform
            /// </summary>
            SpO2 = 3,

            /// <summary>
            /// Heart Rate value from IBP2 waveform
            /// </summary>
            IBP2 = 4,

            /// <summary>
            /// Heart Rate value from unspecified IBP waveform
            /// </summary>
            IBP = 5,

            /// <summary>
            /// Heart Rate value from NIBP waveform
            /// </summary>
            NIBP = 6
        }

        /// <summary>
        /// Invasive Blood Pressure waveform source label enum
        /// </summary>
        public enum IbpEnum {
            /// <summary>
            /// Unknown Label
            /// </summary>
            Unknown = -1,

            /// <summary>
            /// None IBP source
            /// </summary>
            None = 0,

            /// <summary>
            /// Arterial Blood Pressure
            /// </summary>
            ABP = 1,

            /// <summary>
            /// Arterial
            /// </summary>
            ART = 2,

            /// <summary>
            /// Alveolar Pressure
            /// </summary>
            A0 = 3,

            /// <summary>
            /// Central Venous Pressure
            /// </summary>
            CVP = 4,

            /// <summary>
            /// Intracranial Pressure
            /// </summary>
            ICP = 5,

            /// <summary>
            /// Left Atrial Pressure
            /// </summary>
            LAP = 6,

            /// <summary>
            /// Unknown/general Pressure
            /// </summary>
            P = 7,

            /// <summary>
            /// Pulmonary Arterial Pressure
            /// </summary>
            PAP = 8,

            /// <summary>
            /// Right Atrial Pressure
            /// </summary>
            RAP = 9,

            /// <summary>
            /// Umbilical Arterial Pressure
            /// </summary>
            UAP = 10,

            /// <summary>
            /// Umbilical Venous Pressure
            /// </summary>
            UVP = 11
        }

        /// <summary>
        /// Respiration waveform source label enum
        /// </summary>
        public enum RespEnum {
            /// <summary>
            /// Unknown Label
            /// </summary>
            Unknown = -1,

            /// <summary>
            /// Capnography
            /// </summary>
            CO2 = 0,

            /// <summary>
            /// Impendance Respiration/Thoracic impedence on 3-wire ECG cables
            /// </summary>
            ImpedenceRespiration = 1
        }

        /// <summary>
        /// Temperature waveform source label enum
        /// </summary>
        public enum TempEnum {
            /// <summary>
            /// Not Available or Defibrillator
            /// </summary>
            NA = -2,

            /// <summary>
            /// Unknown Label
            /// </summary>
            Unknown = -1,

            /// <summary>
            /// None temperature source
            /// </summary>
            None = 1,

            /// <summary>
            /// Emphysematous
            /// </summary>
            EMP = 2,

            /// <summary>
            /// Arterial
            /// </summary>
            ART = 3,

            /// <summary>
            /// Core
            /// </summary>
            CORE = 4,

            /// <summary>
            /// Esophageal
            /// </summary>
            ESO = 5,

            /// <summary>
            /// Rectal
            /// </summary>
            RECT = 6,

            /// <summary>
            /// Skin Temperature
            /// </summary>
            SKIN = 7,

            /// <summary>
            /// Venous
            /// </summary>
            VEN = 8
        }
        #endregion

        /// <summary>
        /// Decodes an Heart Rate waveform source label from a int16 to an enum
        /// </summary>
        /// <param name="sourceLabel">Source label int16</param>
        /// <returns>Heart Rate waveform source label enum</returns>
        public static HeartRateEnum GetHeartRateEnum(Int16 sourceLabel) {
            // Any value outside 1 to 6, including 0, decodes to Unknown.
            switch (sourceLabel) {
                case 1:
                    return HeartRateEnum.ECG;
                case 2:
                    return HeartRateEnum.IBP1;
                case 3:
                    return HeartRateEnum.SpO2;
                case 4:
                    return HeartRateEnum.IBP2;
                case 5:
                    return HeartRateEnum.IBP;
                case 6:
                    return HeartRateEnum.NIBP;
                default:
                    return HeartRateEnum.Unknown;
            }
        }

        /// <summary>
        /// Decodes an Invasive Blood Pressure waveform source label from a int16 to an enum
        /// </summary>
        /// <param name="sourceLabel">Source label int16</param>
        /// <returns>Invasive Blood Pressure waveform source label enum</returns>
        public static IbpEnum GetIbpEnum(Int16 sourceLabel) {
            // Zero decodes to None, which callers map through noneLabel. Anything above 11 or
            // negative decodes to Unknown.
            switch (sourceLabel) {
                case 0:
                    return IbpEnum.None;
                case 1:
                    return IbpEnum.ABP;
                case 2:
                    return IbpEnum.ART;
                case 3:
                    return IbpEnum.A0;
                case 4:
                    return IbpEnum.CVP;
                case 5:
                    return IbpEnum.ICP;
                case 6:
                    return IbpEnum.LAP;
                case 7:
                    return IbpEnum.P;
                case 8:
                    return IbpEnum.PAP;
                case 9:
                    return IbpEnum.RAP;
                case 10:
                    return IbpEnum.UAP;
                case 11:
                    return IbpEnum.UVP;
                default:
                    return IbpEnum.Unknown;
            }
        }

        /// <summary>
        /// Decodes a Respiration waveform source label from a int16 to an enum
        /// </summary>
        /// <param name="sourceLabel">Source label int16</param>
        /// <returns>Respiration waveform source label enum</returns>
        public static RespEnum GetRespEnum(Int16 sourceLabel) {
            // Zero here means CO2 rather than None, so there is no noneLabel substitution for
            // respiration.
            switch (sourceLabel) {
                case 0:
                    return RespEnum.CO2;
                case 1:
                    return RespEnum.ImpedenceRespiration;
                default:
                    return RespEnum.Unknown;
            }
        }

        /// <summary>
        /// Decodes a Temperature waveform source label from a int16 to an enum
        /// </summary>
        /// <param name="sourceLabel">Source label int16</param>
        /// <returns>Temperature waveform source label enum</returns>
        public static TempEnum GetTempEnum(Int16 sourceLabel) {
            // Zero and -1 both fall to Unknown. -2 is the only negative value with a meaning, and
            // None starts at 1, not 0.
            switch (sourceLabel) {
                case -2:
                    return TempEnum.NA;
                case 1:
                    return TempEnum.None;
                case 2:
                    return TempEnum.EMP;
                case 3:
                    return TempEnum.ART;
                case 4:
                    return TempEnum.CORE;
                case 5:
                    return TempEnum.ESO;
                case 6:
                    return TempEnum.RECT;
                case 7:
                    return TempEnum.SKIN;
                case 8:
                    return TempEnum.VEN;
                default:
                    return TempEnum.Unknown;
            }
        }

        /// <summary>
        /// Decodes an Heart Rate waveform source label to a string
        /// </summary>
        /// <param name="sourceLabel">Source label int16</param>
        /// <returns>Source label string</returns>
        public static string HeartRateSourceLabel(Int16 sourceLabel) {
            // Enum.GetName always finds a name here, because every decoder returns a declared
            // member. Unknown labels come back as the text "Unknown".
            String label = Enum.GetName(typeof(HeartRateEnum), GetHeartRateEnum(sourceLabel));

            return label;
        }

        /// <summary>
        /// Decodes an Invasive Blood Pressure waveform source label to a string
        /// </summary>
        /// <param name="sourceLabel">Source label int16</param>
        /// <param name="noneLabel">String to use for None source, since value can mean either lead-off in some cases, or no ibp source in others</param>
        /// <returns>Source label string</returns>
        public static string IbpSourceLabel(Int16 sourceLabel, string noneLabel) {
            String label = Enum.GetName(typeof(IbpEnum), GetIbpEnum(sourceLabel));
            // Matching is by enum name, so renaming the None member would silently stop this
            // substitution.
            if (label == "None") {
                label = noneLabel;
            }

            return label;
        }

        /// <summary>
        /// Decodes a Respiration waveform source label to a string
        /// </summary>
        /// <param name="sourceLabel">Source label int16</param>
        /// <returns>Source label string</returns>
        public static string RespSourceLabel(Int16 sourceLabel) {
            String label = Enum.GetName(typeof(RespEnum), GetRespEnum(sourceLabel));
            return label;
        }

        /// <summary>
        /// Decodes a Temperature waveform source label to a string
        /// </summary>
        /// <param name="sourceLabel">Source label int16</param>
        /// <param name="noneLabel">String to use for None source, since value can mean either lead-off in some cases, or no temperature source in others</param>
        /// <returns>Source label string</returns>
        public static string TemperatureSourceLabel(Int16 sourceLabel, string noneLabel) {
            String label = Enum.GetName(typeof(TempEnum), GetTempEnum(sourceLabel));
            // Only None is replaced. NA and Unknown are returned as their enum names.
            if (label == "None") {
                label = noneLabel;
            }

            return label;
        }
    }
}
