/*
 * Holds one record of numeric settings as plain properties: integer scale factors, code-pair
 * identifiers, two strings, an alarm flag and a trend reference. Every backing value starts at its
 * default (false, 0 or null), so a new instance reports nothing until its setters fill it.
 * ToString then walks all of the properties in declaration order and emits one "Name : value" line
 * for each, so an instance can be dumped as text for inspection.
 */
using System.Text;
using System.Xml.Xsl;
using RALBEREN.EvmeFen.License;
using RALBEREN.EvmeFen.Utils;
using System.Windows.Forms;

namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// Implements INumerics so that it reads as read-only from outside the assembly. The getters
    /// are public, but almost every setter is internal, so only code inside the assembly can change
    /// these values. HrXid is the single exception, with a public setter.
    /// </summary>
    class Numerics : INumerics
    {
        /// <summary>
        /// Defaults to false, so an object whose flag was never set reads as having no active audio
        /// alarm and prints "False" in ToString.
        /// </summary>
        bool _audioAlarmActive = false;
        public bool AudioAlarmActive
        {
            get { return this._audioAlarmActive; }
            internal set { this._audioAlarmActive = value; }
        }

        /// <summary>
        /// Scale factors all default to 0, and nothing records whether one was ever assigned. A
        /// reader cannot tell an unset factor from one explicitly set to 0.
        /// </summary>
        int _ibp2ScaleFactor = 0;
        public int Ibp2ScaleFactor
        {
            get { return this._ibp2ScaleFactor; }
            internal set { this._ibp2ScaleFactor = value; }
        }

        /// <summary>
        /// Code-pair references default to null, and nothing in this class creates them. Each one
        /// stays null unless it is assigned through its setter.
        /// </summary>
        XSeriesXidCodePair _ibp3Xid = null;
        public XSeriesXidCodePair Ibp3Xid
        {
            get { return this._ibp3Xid; }
            internal set { this._ibp3Xid = value; }
        }

        int _temp2ScaleFactor = 0;
        public int Temp2ScaleFactor
        {
            get { return this._temp2ScaleFactor; }
            internal set { this._temp2ScaleFactor = value; }
        }

        /// <summary>
        /// Null until assigned. Unlike most properties, ToString prints it by string concatenation
        /// rather than string.Format, and a null still yields an empty value after
        /// "AudioAlarmTrigger : ".
        /// </summary>
        string _audioAlarmTrigger = null;
        public string AudioAlarmTrigger
        {
            get { return this._audioAlarmTrigger; }
            internal set { this._audioAlarmTrigger = value; }
        }

        int _deltatScaleFactor = 0;
        public int DeltatScaleFactor
        {
            get { return this._deltatScaleFactor; }
            internal set { this._deltatScaleFactor = value; }
        }

        int _spOCScaleFactor = 0;
        public int SpOCScaleFactor
        {
            get { return this._spOCScaleFactor; }
            internal set { this._spOCScaleFactor = value; }
        }

        XSeriesXidCodePair _respXid = null;
        public XSeriesXidCodePair RespXid
        {
            get { return this._respXid; }
            internal set { this._respXid = value; }
        }

        int _pvIScaleFactor = 0;
        public int PVIScaleFactor
        {
            get { return this._pvIScaleFactor; }
            internal set { this._pvIScaleFactor = value; }
        }

        int _nibpScaleFactor = 0;
        public int NibpScaleFactor
        {
            get { return this._nibpScaleFactor; }
            internal set { this._nibpScaleFactor = value; }
        }

        int _hrScaleFactor = 0;
        public int HrScaleFactor
        {
            get { return this._hrScaleFactor; }
            internal set { this._hrScaleFactor = value; }
        }

        int _spHbScaleFactor = 0;
        public int SpHbScaleFactor
        {
            get { return this._spHbScaleFactor; }
            internal set { this._spHbScaleFactor = value; }
        }

        XSeriesXidCodePair _ibp1Xid = null;
        public XSeriesXidCodePair Ibp1Xid
        {
            get { return this._ibp1Xid; }
            internal set { this._ibp1Xid = value; }
        }

        XSeriesXidCodePair _spo2Xid = null;
        public XSeriesXidCodePair Spo2Xid
        {
            get { return this._spo2Xid; }
            internal set { this._spo2Xid = value; }
        }


        int _ibp3ScaleFactor = 0;
        public int Ibp3ScaleFactor
        {
            get { return this._ibp3ScaleFactor; }
            internal set { this._ibp3ScaleFactor = value; }
        }

        XSeriesXidCodePair _ibp2Xid = null;
        public XSeriesXidCodePair Ibp2Xid
        {
            get { return this._ibp2Xid; }
            internal set { this._ibp2Xid = value; }
        }

        int _spmetScaleFactor = 0;
        public int SpmetScaleFactor
        {
            get { return this._spmetScaleFactor; }
            internal set { this._spmetScaleFactor = value; }
        }

        XSeriesXidCodePair _nibpXid = null;
        public XSeriesXidCodePair NibpXid
        {
            get { return this._nibpXid; }
            internal set { this._nibpXid = value; }
        }

        /// <summary>
        /// Like AudioAlarmTrigger, this is null by default and is printed by concatenation in
        /// ToString, where null shows as an empty value.
        /// </summary>
        string _tdrRecVer = null;
        public string TdrRecVer
        {
            get { return this._tdrRecVer; }
            internal set { this._tdrRecVer = value; }
        }

        int _spo2ScaleFactor = 0;
        public int Spo2ScaleFactor
        {
            get { return this._spo2ScaleFactor; }
            internal set { this._spo2ScaleFactor = value; }
        }

        int _piScaleFactor = 0;
        public int PIScaleFactor
        {
            get { return this._piScaleFactor; }
            internal set { this._piScaleFactor = value; }
        }

        int _respScaleFactor = 0;
        public int RespScaleFactor
        {
            get { return this._respScaleFactor; }
            internal set { this._respScaleFactor = value; }
        }

        int _temp1ScaleFactor = 0;
        public int Temp1ScaleFactor
        {
            get { return this._temp1ScaleFactor; }
            internal set { this._temp1ScaleFactor = value; }
        }

        int _co2ScaleFactor = 0;
        public int Co2ScaleFactor
        {
            get { return this._co2ScaleFactor; }
            internal set { this._co2ScaleFactor = value; }
        }

        int _spcoScaleFactor = 0;
        public int SpcoScaleFactor
        {
            get { return this._spcoScaleFactor; }
            internal set { this._spcoScaleFactor = value; }
        }

        XSeriesXidCodePair _temp2Xid = null;
        public XSeriesXidCodePair Temp2Xid
        {
            get { return this._temp2Xid; }
            internal set { this._temp2Xid = value; }
        }

        XSeriesXidCodePair _deltatXid = null;
        public XSeriesXidCodePair DeltatXid
        {
            get { return this._deltatXid; }
            internal set { this._deltatXid = value; }
        }

        XSeriesXidCodePair _co2xid = null;
        public XSeriesXidCodePair Co2xid
        {
            get { return this._co2xid; }
            internal set { this._co2xid = value; }
        }

        XSeriesXidCodePair _xidCode = null;
        public XSeriesXidCodePair XidCode
        {
            get { return this._xidCode; }
            internal set { this._xidCode = value; }
        }

        /// <summary>
        /// Null until assigned; the property keeps only the reference it is given.
        /// </summary>
        ITrend _trend = null;
        public ITrend Trend
        {
            get { return this._trend; }
            internal set { this._trend = value; }
        }

        int _ibp1ScaleFactor = 0;
        public int Ibp1ScaleFactor
        {
            get { return this._ibp1ScaleFactor; }
            internal set { this._ibp1ScaleFactor = value; }
        }

        /// <summary>
        /// Auto-property with a public setter, so any caller holding a Numerics can replace this
        /// identifier, whereas every other property here can be set only inside the assembly. Its
        /// default is null.
        /// </summary>
        public XSeriesXidCodePair HrXid { get; set; }

        /// <summary>
        /// Auto-property whose setter is internal, matching the hand-written properties; its
        /// default is null.
        /// </summary>
        public XSeriesXidCodePair Temp1Xid { get; internal set; }

        /// <summary>
        /// Builds a multi-line text dump with one line per property, 33 lines in total. The lines
        /// follow the order in which the properties are declared rather than alphabetical order.
        /// </summary>
        public override string ToString()
        {
            // A new builder is created on each call, so every call rebuilds the text from the
            // current property values. AppendLine adds Environment.NewLine after each entry, so
            // the result also ends with a line break after the final Temp1Xid line.
            StringBuilder FinalResult = new StringBuilder();
            // string.Format turns each value into text, so bools print as "True" or "False" and
            // ints as decimal numbers. For example, a fresh instance starts with "AudioAlarmActive
            // : False" followed by "Ibp2ScaleFactor : 0".
            FinalResult.AppendLine(string.Format("AudioAlarmActive : {0}", this.AudioAlarmActive));
            FinalResult.AppendLine(string.Format("Ibp2ScaleFactor : {0}", this.Ibp2ScaleFactor));
            // The text for a code pair comes from XSeriesXidCodePair's own ToString. A null
            // argument is formatted as an empty string, giving "Ibp3Xid : " with nothing after the
            // colon.
            FinalResult.AppendLine(string.Format("Ibp3Xid : {0}", this.Ibp3Xid));
            FinalResult.AppendLine(string.Format("Temp2ScaleFactor : {0}", this.Temp2ScaleFactor));
            FinalResult.AppendLine("AudioAlarmTrigger : " + this.AudioAlarmTrigger);
            FinalResult.AppendLine(string.Format("DeltatScaleFactor : {0}", this.DeltatScaleFactor));
            FinalResult.AppendLine(string.Format("SpOCScaleFactor : {0}", this.SpOCScaleFactor));
            FinalResult.AppendLine(string.Format("RespXid : {0}", this.RespXid));
            FinalResult.AppendLine(string.Format("PVIScaleFactor : {0}", this.PVIScaleFactor));
            FinalResult.AppendLine(string.Format("NibpScaleFactor : {0}", this.NibpScaleFactor));
            FinalResult.AppendLine(string.Format("HrScaleFactor : {0}", this.HrScaleFactor));
            FinalResult.AppendLine(string.Format("SpHbScaleFactor : {0}", this.SpHbScaleFactor));
            FinalResult.AppendLine(string.Format("Ibp1Xid : {0}", this.Ibp1Xid));
            FinalResult.AppendLine(string.Format("Spo2Xid : {0}", this.Spo2Xid));
            FinalResult.AppendLine(string.Format("Ibp3ScaleFactor : {0}", this.Ibp3ScaleFactor));
            FinalResult.AppendLine(string.Format("Ibp2Xid : {0}", this.Ibp2Xid));
            FinalResult.AppendLine(string.Format("SpmetScaleFactor : {0}", this.SpmetScaleFactor));
            FinalResult.AppendLine(string.Format("NibpXid : {0}", this.NibpXid));
            FinalResult.AppendLine("TdrRecVer : " + this.TdrRecVer);
            FinalResult.AppendLine(string.Format("Spo2ScaleFactor : {0}", this.Spo2ScaleFactor));
            FinalResult.AppendLine(string.Format("PIScaleFactor : {0}", this.PIScaleFactor));
            FinalResult.AppendLine(string.Format("RespScaleFactor : {0}", this.RespScaleFactor));
            FinalResult.AppendLine(string.Format("Temp1ScaleFactor : {0}", this.Temp1ScaleFactor));
            FinalResult.AppendLine(string.Format("Co2ScaleFactor : {0}", this.Co2ScaleFactor));
            FinalResult.AppendLine(string.Format("SpcoScaleFactor : {0}", this.SpcoScaleFactor));
            FinalResult.AppendLine(string.Format("Temp2Xid : {0}", this.Temp2Xid));
            FinalResult.AppendLine(string.Format("DeltatXid : {0}", this.DeltatXid));
            FinalResult.AppendLine(string.Format("Co2xid : {0}", this.Co2xid));
            FinalResult.AppendLine(string.Format("XidCode : {0}", this.XidCode));
            // Trend is formatted through its own ToString, so this line's text depends on
            // whichever ITrend implementation is stored. The value part is empty when Trend is
            // null.
            FinalResult.AppendLine(string.Format("Trend : {0}", this.Trend));
            FinalResult.AppendLine(string.Format("Ibp1ScaleFactor : {0}", this.Ibp1ScaleFactor));
            FinalResult.AppendLine(string.Format("HrXid : {0}", this.HrXid));
            FinalResult.AppendLine(string.Format("Temp1Xid : {0}", this.Temp1Xid));
            return FinalResult.ToString();
        }
    }
}
