/*
 * Declares a read-only numerics contract. Each measured parameter gets an integer scale factor,
 * and most also get a matching XSeriesXidCodePair. It also carries an audio alarm flag and trigger
 * text, a record version string and one trend sample. Only getters are exposed, so implementers
 * decide how values are filled.
 */
namespace RALBEREN.EvmeFen.Parser
{
    public interface INumerics
    {
        bool AudioAlarmActive { get; }
        string AudioAlarmTrigger { get; }
        int Co2ScaleFactor { get; }
        XSeriesXidCodePair Co2xid { get; }
        int DeltatScaleFactor { get; }
        XSeriesXidCodePair DeltatXid { get; }
        int HrScaleFactor { get; }
        XSeriesXidCodePair HrXid { get; }
        int Ibp1ScaleFactor { get; }
        XSeriesXidCodePair Ibp1Xid { get; }
        int Ibp2ScaleFactor { get; }
        XSeriesXidCodePair Ibp2Xid { get; }
        int Ibp3ScaleFactor { get; }
        XSeriesXidCodePair Ibp3Xid { get; }
        int NibpScaleFactor { get; }
        XSeriesXidCodePair NibpXid { get; }
        /// <summary>
        /// PI, PVI, SpCO, SpHb, SpMet and SpOC have scale factors but no paired Xid property.
        /// </summary>
        int PIScaleFactor { get; }
        int PVIScaleFactor { get; }
        int RespScaleFactor { get; }
        XSeriesXidCodePair RespXid { get; }
        int SpcoScaleFactor { get; }
        int SpHbScaleFactor { get; }
        int SpmetScaleFactor { get; }
        int Spo2ScaleFactor { get; }
        XSeriesXidCodePair Spo2Xid { get; }
        int SpOCScaleFactor { get; }
        string TdrRecVer { get; }
        int Temp1ScaleFactor { get; }
        XSeriesXidCodePair Temp1Xid { get; }
        int Temp2ScaleFactor { get; }
        XSeriesXidCodePair Temp2Xid { get; }
        /// <summary>
        /// Holds the sampled parameter values as an ITrend, separate from the scale factors above.
        /// </summary>
        ITrend Trend { get; }
        XSeriesXidCodePair XidCode { get; }
    }
}
