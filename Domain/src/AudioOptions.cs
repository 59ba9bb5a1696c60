/*
 * Carries audio conversion settings: an options string, a numeric start-time offset and how that
 * offset is applied. String wrappers parse into the typed members and format from them. Both
 * constructors set the same four values and differ only in whether the adjustment type arrives as
 * an enum or as text.
 */
namespace Domain
{
    public class AudioOptions
    {
        public enum StartTimeAdjustmentEnum { Ignore = 0, Absolute = 1, Increment = 2, Decrement = 3 }

        public string ConversionOptions { get; set; }

        public int StartTimeAdjustment { get; set; }

        public string StartTimeAdjustmentString
        {
            get { return StartTimeAdjustment.ToString(); }
            // int.Parse throws FormatException on non-numeric text and OverflowException outside
            // the Int32 range; both constructors parse the same way.
            set { StartTimeAdjustment = int.Parse(value); }
        }

        public bool WarnIfNotIgnore { get; set; }

        public StartTimeAdjustmentEnum StartTimeAdjustmentType;

        public string StartTimeAdjustmentTypeString
        {
            // Enum.GetName returns null when the field holds a value outside the four named
            // members, for example (StartTimeAdjustmentEnum)7.
            get { return System.Enum.GetName(typeof(StartTimeAdjustmentEnum), StartTimeAdjustmentType); }
            // Enum.Parse is case-sensitive, accepts numeric text such as "2" (Increment) and
            // throws ArgumentException for an unknown name.
            set { StartTimeAdjustmentType = (StartTimeAdjustmentEnum)System.Enum.Parse(typeof(StartTimeAdjustmentEnum), value); }
        }

        /// <summary>
        /// True for Absolute, Increment and Decrement; only Ignore turns it off.
        /// </summary>
        public bool UseStartTimeAdjustment { get { return StartTimeAdjustmentType != StartTimeAdjustmentEnum.Ignore; } }

        public bool AbsoluteStartTimeAdjustment { get { return StartTimeAdjustmentType == StartTimeAdjustmentEnum.Absolute; } }


        public AudioOptions(string conversionOpt, string startTimeAdj, StartTimeAdjustmentEnum adjType, bool warn)
        {
            this.ConversionOptions = conversionOpt;
            this.StartTimeAdjustment = int.Parse(startTimeAdj);
            this.StartTimeAdjustmentType = adjType;
            this.WarnIfNotIgnore = warn;
        }

        public AudioOptions(string conversionOpt, string startTimeAdj, string adjType, bool warn)
        {
            this.ConversionOptions = conversionOpt;
            this.StartTimeAdjustment = int.Parse(startTimeAdj);
            this.StartTimeAdjustmentType = (StartTimeAdjustmentEnum)System.Enum.Parse(typeof(StartTimeAdjustmentEnum), adjType);
            this.WarnIfNotIgnore = warn;
        }
    }

}
