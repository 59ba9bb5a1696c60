// Written for this build: the null marker of X-series times was missing; a NIBP age equal to it is
// taken as no time.
using System;

namespace RALBEREN.EvmeFen.Parser
{
    internal static class XDateTime
    {
        internal static readonly DateTime XDateTimeNull = DateTime.MinValue;
    }
}
