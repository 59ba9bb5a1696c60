/*
 * Maps TwelveLeadType and Reading enum values to display names from Resources. Each value's
 * integer is used as an index into a fixed array. The arrays are static readonly and filled once,
 * when the class is first used. They therefore hold whatever strings the Resources properties
 * returned at that moment. The instance methods LeadName and ReadingName read through the static
 * LeadNames and ReadingNames properties, so both paths share the same arrays.
 */
using System.Runtime.InteropServices;
using RALBEREN.EvmeFen.Resource;

namespace RALBEREN.EvmeFen.Parser
{
    [ComVisible(false)]
    public class VitalTwlEnumNames : IVitalTwlEnumNames
    {
        /// <summary>
        /// LeadName indexes this array by the enum's integer value. TwelveLeadType's values must
        /// therefore run 0 to 11 in this same order: V1 through V6, then I, aVL, II, aVF, III, aVR.
        /// </summary>
        static readonly string[] TwelveLeadNames = {
                                        Resources.WaveformTypeTwelveLead_Lead_V1,
                                        Resources.WaveformTypeTwelveLead_Lead_V2,
                                        Resources.WaveformTypeTwelveLead_Lead_V3,
                                        Resources.WaveformTypeTwelveLead_Lead_V4,
                                        Resources.WaveformTypeTwelveLead_Lead_V5,
                                        Resources.WaveformTypeTwelveLead_Lead_V6,
                                        Resources.WaveformTypeTwelveLead_Lead_I,
                                        Resources.WaveformTypeTwelveLead_Lead_aVL,
                                        Resources.WaveformTypeTwelveLead_Lead_II,
                                        Resources.WaveformTypeTwelveLead_Lead_aVF,
                                        Resources.WaveformTypeTwelveLead_Lead_III,
                                        Resources.WaveformTypeTwelveLead_Lead_aVR};

        /// <summary>
        /// Sixteen entries, indexed by the integer value of Reading. The enum's members must run 0
        /// to 15 in this order for ReadingName to pick the matching name.
        /// </summary>
        static readonly string[] ReadingsNames = {
                                     Resources.ReadingNamePa,
                                     Resources.ReadingNamePpa,
                                     Resources.ReadingNameQa,
                                     Resources.ReadingNameQd,
                                     Resources.ReadingNameRa,
                                     Resources.ReadingNameRd,
                                     Resources.ReadingNameSa,
                                     Resources.ReadingNameSd,
                                     Resources.ReadingNameRpa,
                                     Resources.ReadingNameRpd,
                                     Resources.ReadingNameSpa,
                                     Resources.ReadingNameStj, 
                                     Resources.ReadingNameStm,
                                     Resources.ReadingNameSte,
                                     Resources.ReadingNameTa,
                                     Resources.ReadingNameTpa
                                 };

        /// <summary>
        /// Returns the shared array itself rather than a copy, so a write into it changes the names
        /// every caller sees.
        /// </summary>
        public static string[] LeadNames
        {
            get { return TwelveLeadNames; }
        }

        public static string[] ReadingNames
        {
            get { return ReadingsNames; }
        }

        public string LeadName(TwelveLeadType lead)
        {
            // An enum value outside 0..11 throws IndexOutOfRangeException. There is no fallback
            // name.
            return LeadNames[(int) lead];
        }

        public string ReadingName(Reading reading)
        {
            // Any Reading value outside 0..15 throws IndexOutOfRangeException.
            return ReadingNames[(int) reading];
        }
    }
}
