/*
 * Labels a few time zones with fixed integer codes. UNKWN is -99.
 */
namespace Domain
{
    public enum TimeZoneEnum 
    {
        UTC = 0,
        EST = -20,
        CST = -24,
        MST = -28,
        PST = -32,
        UNKWN = -99
    }
}
