using System;
using System.Collections.Generic;
using System.Linq;
using Domain;
using TdrDomain;
using XmlDomain;
using System.Xml.Linq;

namespace DataTransfer
{
    /// <summary>
    /// This is a data transfer object and should be used only for advanced data transformation.
    /// i.e. XML, to and from objects, binary to and from objects, DataRecord to and from objects, TDR to and from
    /// to and from objects, etc.
    /// </summary>
    public class Ecg12LeadAnalysisDto : DtoBase
    {
        /// <summary>
        /// Left empty, so every tag and title lookup for this type finds nothing.
        /// </summary>
        private static Dictionary<string, string> sTagTitleDictionary;

        public static Dictionary<string, string> TagTitleDictionary
        {
            get
            {
                if (sTagTitleDictionary == null)
                {
                    sTagTitleDictionary = new Dictionary<string, string>();
                }
                return sTagTitleDictionary;
            }
        }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public Ecg12LeadAnalysisDto() { }

        /// <summary>
        /// Constructor that allows a Ecg12LeadAnalysis to be passed in.
        /// </summary>
        /// <param name="ecg12LeadAnalysis"></param>
        public Ecg12LeadAnalysisDto(Ecg12LeadAnalysis ecg12LeadAnalysis) : this() { Ecg12LeadAnalysis = ecg12LeadAnalysis; }

        /// <summary>
        /// Constructor to take a byte array, and an offset. Does not set the public Binary property,
        /// but instead sets the Ecg12LeadAnalysis.
        /// </summary>
        /// <param name="buf"></param>
        /// <param name="mediaRecord"></param>
        /// <param name="offset"></param>
        /// <param name="container"></param>
        public Ecg12LeadAnalysisDto(byte[] buf, int offset, DomainDataRecord container, MediaRecord mediaRecord) : this() { Ecg12LeadAnalysis = Ecg12LeadAnalysisTdrMapper.FromBinary(buf, offset, container, mediaRecord); }


        // return the original underlying binary for this object
        public byte[] OriginalBinary
        {
            get { return Ecg12LeadAnalysis.OriginalBinary; }
            set { Ecg12LeadAnalysis.OriginalBinary = value; }
        }

        /// <summary>
        /// Xml representation of the data
        /// </summary>
        public XElement Xml { get { return Ecg12LeadAnalysisXmlMapper.ToXml(Ecg12LeadAnalysis); } }

        /// <summary>
        /// Binary representation of the data (not including any headers)
        /// </summary>
        public byte[] Binary { get { return Ecg12LeadAnalysisTdrMapper.ToBinary(Ecg12LeadAnalysis); } }

        /// <summary>
        /// List of BinaryDescriptors
        /// </summary>
        public List<BinaryDescriptor> Tdr { get { return Ecg12LeadAnalysisTdrMapper.GetBinaryDescriptor(Ecg12LeadAnalysis); } }

        /// <summary>
        /// Number of bytes composed of for the object.
        /// This has nothing to do with the bytes it originated from.
        /// </summary>
        public int TotalByteCount { get { return Ecg12LeadAnalysisTdrMapper.ByteCount(Ecg12LeadAnalysis.Container); } }

        /// <summary>
        /// List of display attributes
        /// </summary>
        public List<DisplayAttribute> DisplayAttributes
        {
            get
            {
                var list = new List<DisplayAttribute>();

                // set up some string titles for display attribute list
                var indent = "ECG 12 Lead Analysis";

                // display attributes
                list.Add(new DisplayAttribute(indent, 1, "Heart Rate", String.Format("{0} beats per min", Ecg12LeadAnalysis.HeartRate.ToString())));
                // The ordinals alternate so that odd numbers form a left column and even numbers a
                // right one.
                list.Add(new DisplayAttribute(indent, 3, "Heart Beats", String.Format("{0} beats", Ecg12LeadAnalysis.HeartBeats.ToString())));
                list.Add(new DisplayAttribute(indent, 5, "Age", String.Format("{0} years", Ecg12LeadAnalysis.Age.ToString())));
                list.Add(new DisplayAttribute(indent, 7, "Gender", Ecg12LeadAnalysis.GenderDisplay));
                list.Add(new DisplayAttribute(indent, 9, "P Axis", Ecg12LeadAnalysis.PAxis.ToString()));
                list.Add(new DisplayAttribute(indent, 11, "QRS Axis", Ecg12LeadAnalysis.QrsAxis.ToString()));
                list.Add(new DisplayAttribute(indent, 13, "T Axis", Ecg12LeadAnalysis.TAxis.ToString()));
                list.Add(new DisplayAttribute(indent, 2, "Start Of Case", Ecg12LeadAnalysis.StartOfCaseDisplay));
                list.Add(new DisplayAttribute(indent, 4, "PR Interval", String.Format("{0} ms", Ecg12LeadAnalysis.PrInterval)));
                list.Add(new DisplayAttribute(indent, 6, "RR Interval", String.Format("{0} ms", Ecg12LeadAnalysis.RrInterval)));
                list.Add(new DisplayAttribute(indent, 8, "QT Interval", String.Format("{0} ms", Ecg12LeadAnalysis.QtInterval)));
                list.Add(new DisplayAttribute(indent, 10, "Corrected QT Interval", String.Format("{0} ms", Ecg12LeadAnalysis.Qtc.ToString())));
                list.Add(new DisplayAttribute(indent, 12, "QRS Duration", String.Format("{0} ms", Ecg12LeadAnalysis.QrsDuration)));
                list.Add(new DisplayAttribute(indent, 14, "PP Duration", String.Format("{0} ms", Ecg12LeadAnalysis.PpDuration)));

                indent = "ECG 12 Lead Analysis - ST Values";
                // Exactly 12 ST values are read, so StValues must hold at least 12 entries or this
                // throws.
                for (var i = 0; i < 12; i++)
                {
                    list.Add(new DisplayAttribute(indent, i + 1, "ST Value " + (i + 1), Ecg12LeadAnalysis.StValues[i].ToString()));
                }

                indent = "ECG 12 Lead Analysis - Analysis Statements";

                list.Add(new DisplayAttribute(indent, 1, "Statement Cnt", Ecg12LeadAnalysis.AnalysisStatementCount.ToString()));

                // Statement ordinals start at 3, or at 5 when slot 3 holds the length field, and
                // keep the odd column.
                var c = 3;
                // if prior version display this information
                if (Ecg12LeadAnalysisTdrMapper.DataElementVersion(Ecg12LeadAnalysis.Container) < 3)
                {
                    list.Add(new DisplayAttribute(indent, 3, "Analysis Statement Length", Ecg12LeadAnalysis.AnalysisStatementLength.ToString()));
                    c = 5;
                }

                // The stated count is capped by the array length, so a count larger than the
                // statements actually stored cannot index past the end.
                var count = Math.Min((int)Ecg12LeadAnalysis.AnalysisStatementCount, Ecg12LeadAnalysis.AnalysisStatements.Length);
                for (var i = 0; i < count; i++)
                {
                    list.Add(new DisplayAttribute(indent, c, "Statement " + (i + 1), Ecg12LeadAnalysis.AnalysisStatements[i]));
                    // advance, because of two mapped ordinals per value
                    c = c + 2;
                }

                return list;
            }
        }


        public Ecg12LeadAnalysis Ecg12LeadAnalysis { get; set; }
    }
}
