// Written for this build: the constant was missing. It is the separator that the parser puts between
// the lines of a 12-lead's interpretive analysis (IVitalTwlPatientData.Analyses joins them with
// new lines), which the 12-lead report splits the text on.
using System;

namespace RALBEREN.EvmeFen.Rendering
{
    internal static class InterpretiveDecodeConstants
    {
        public static readonly string INTERPRETIVE_DECODE_MD = Environment.NewLine;
    }
}
