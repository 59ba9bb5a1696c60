// Written for this build: the lead codes of the Hook recordings were missing; the aECG output
// orders its leads by them. The Hook format's own codes are in none of the files: the leads take
// the X-series channel ids of the same leads, and V2R, which has none, an id above every known one.
namespace RALBEREN.EvmeFen.Parser
{
    internal static class Hook
    {
        internal enum Lead : short
        {
            Lead1 = 2,
            Lead2 = 3,
            Lead3 = 4,
            aVR = 5,
            aVL = 6,
            aVF = 7,
            V1 = 9,
            V2 = 10,
            V3 = 11,
            V4 = 12,
            V5 = 13,
            V6 = 14,
            V2R = 1101
        }
    }
}
