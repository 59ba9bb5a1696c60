// file Domain.Definitions.cs
using System.IO;
using System;

namespace Domain
{
    /// <summary>
    /// Holds shared constants: file-dialog titles, tab page names and numeric unit-of-measure
    /// codes. DisplayUnits turns a unit code into a short label for display.
    /// </summary>
    public class Definitions
    {
        /// <summary>
        /// Title text for the open, select, save and export dialogs. Each constant is one fixed
        /// string.
        /// </summary>
        public const String OpenFileDialogTitle           = "Open Log File";
        public const String OpenXmlFileDialogTitle        = "Open XML Data File";
        public const String OpenJsonFileDialogTitle       = "Open JSON Data File";
        public const String OpenTdrFileDialogTitle        = "Open TDP Data File";
        public const String SelectXslFileDialogTitle      = "Select XSL Transform File";
        public const String SelectHeaderFileDialogTitle   = "Select HeaderFile";
        public const String SelectFooterFileDialogTitle   = "Select Footer File";
        public const String SelectXmlSchemaTitle          = "Select XML Schema File";
        public const String SaveXmlFileDialogTitle        = "Save XML Data File";
        public const String SaveXmlSegmentDialogTitle     = "Save XML Segment";
        public const String SaveAsBinaryDialogTitle       = "Save As Binary";
        public const String SaveTdrFileDialogTitle        = "Save TDR Data File";
        public const String SaveCompareReportDialogTitle  = "Save Comparison Report File";
        public const String SaveXslExportDialogTitle      = "Save XSL Transform Output File";
        public const String ExportCsvFileDialogTitle      = "Export Data to CSV";

        // Notebook Tab Page Names
        public const String TabPageEvents           = "tabPageEvents";
        /// <summary>
        /// Each value is its constant's name with the first letter made lowercase, e.g.
        /// TabPageTrend gives "tabPageTrend". Code that matches pages by name depends on these
        /// exact strings.
        /// </summary>
        public const String TabPageTrend            = "tabPageTrend";
        public const String TabPageWaveform         = "tabPageWaveform";
        public const String TabPageSystem           = "tabPageSystem";
        public const String TabPageTrace            = "tabPageTrace";
        public const String TabPageMaintenance      = "tabPageMaintenance";
        public const String TabPagePartition        = "tabPagePartition";
        public const String TabPageErrors           = "tabPageErrors";


          /**** *********************** ****/
         /**** Unit of Measure Values ****/
        /**** *********************** ****/

        public const int UnitsNone           =  0;
        /// <summary>
        /// Unit codes run 0 to 15, 20 to 23 and 30 to 34. Codes 16 to 19, 24 to 29 and anything
        /// above 34 are not defined and fall to the default label in DisplayUnits.
        /// </summary>
        public const int UnitsKpa            =  1;
        public const int UnitsMmhg           =  2;
        public const int UnitsCentigrade     =  3;
        public const int UnitsFarenheit      =  4;
        public const int UnitsPercent        =  5;
        public const int UnitsCm             =  6;
        public const int UnitsInches         =  7;
        public const int UnitsLbs            =  8;
        public const int UnitsKgs            =  9;
        public const int UnitsBeatsPerMin    = 10;
        public const int UnitsBreathsPerMin  = 11;
        public const int UnitsSec            = 12;
        public const int UnitsMin            = 13;
        public const int UnitsHours          = 14;
        public const int UnitsMlMin          = 15;
        /// <summary>
        /// The electrical units start a new block at 20, leaving 16 to 19 unused.
        /// </summary>
        public const int UnitsNanovolts      = 20;
        public const int UnitsMicrovolts     = 21;
        public const int UnitsMillivolts     = 22;
        public const int UnitsVolts          = 23;
        /// <summary>
        /// Another block starts at 30, after the gap from 24 to 29.
        /// </summary>
        public const int UnitsYear           = 30;
        public const int UnitsMa             = 31;
        public const int UnitsPulsePerMin    = 32;
        public const int UnitsRespPerMin     = 33;
        public const int UnitsMah            = 34;

        /// <summary>
        /// The parameter is a ushort while the constants are int. The constants are valid case
        /// labels because each value fits in a ushort. For example, 22 gives "millivolts", 3 gives
        /// "°C" and 16 gives "unknown units".
        /// </summary>
        public static String DisplayUnits(ushort displayUnits)
        {
            // This first value is never returned, because every path through the switch, including
            // default, assigns units again.
            String units = "Unknown";

            switch (displayUnits)
            {
                case UnitsNone:
                    // Code 0 maps to "--", so a value with no unit still shows a visible marker.
                    units = "--";
                    break;
                case UnitsKpa:
                    units = "kPa";
                    break;
                case UnitsMmhg:
                    units = "mmHg";
                    break;
                case UnitsCentigrade:
                    units = "°C";
                    break;
                case UnitsFarenheit:
                    units = "°F";
                    break;
                case UnitsPercent:
                    units = "%";
                    break;
                case UnitsCm:
                    units = "cm";
                    break;
                case UnitsInches:
                    units = "in";
                    break;
                case UnitsLbs:
                    units = "lbs";
                    break;
                case UnitsKgs:
                    units = "kgs";
                    break;
                case UnitsBeatsPerMin:
                    units = "beats/min";
                    break;
                case UnitsBreathsPerMin:
                    units = "breaths/min";
                    break;
                case UnitsSec:
                    units = "seconds";
                    break;
                case UnitsMin:
                    units = "minutes";
                    break;
                case UnitsHours:
                    units = "hours";
                    break;
                case UnitsMlMin:
                    units = "milliliters/min";
                    break;
                case UnitsNanovolts:
                    units = "nanovolts";
                    break;
                case UnitsMicrovolts:
                    units = "microvolts";
                    break;
                case UnitsMillivolts:
                    units = "millivolts";
                    break;
                case UnitsVolts:
                    units = "volts";
                    break;
                case UnitsYear:
                    units = "years";
                    break;
                case UnitsMa:
                    units = "milliAmps";
                    break;
                case UnitsPulsePerMin:
                    units = "pulse/min";
                    break;
                case UnitsRespPerMin:
                    units = "resp/min";
                    break;
                case UnitsMah:
                    units = "mAh";
                    break;
                // Any code not listed above, including the gap codes, gives "unknown units". Note
                // the lowercase text, which differs from the initial "Unknown".
                default:
                    units = "unknown units";
                    break;
            }

            return units;
        }
    }
}
