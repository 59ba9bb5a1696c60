/*
 * Converts a 12-lead ECG analysis to and from an AnalysisResult XML element. ToXml writes the case
 * start time, the heart rate, beats, age, gender (mapped by PatientDataElementXmlMapper), the
 * interval, duration and axis measurements, then the ST values as one space-separated list and
 * each analysis statement as a Statement child. FromXml parses each number with int.Parse and
 * fills the fixed-size ST array from any number of StValues elements. It then copies the
 * statements while tracking the longest one. There is no try/catch, so a non-integer value throws
 * to the caller; surplus ST values are only reported through mediaInfo.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Domain;

namespace XmlDomain
{
    public class Ecg12LeadAnalysisXmlMapper : XmlBase
    {
        /// <summary>
        /// The AED analysis-result mapper uses the same root name, so the two cannot be told apart
        /// by the element name alone.
        /// </summary>
        public const string XNameEcg12LeadAnalysis = "AnalysisResult";
        public const string XNameStartOfCase = "StartOfCase";
        public const string XNameHeartRate = "HeartRate";
        public const string XNameHeartBeats = "HeartBeats";
        public const string XNameAge = "Age";
        public const string XNameGender = "Gender";
        public const string XNamePrInt = "PrInt";
        public const string XNameRrInt = "RrInt";
        public const string XNameQtInt = "QtInt";
        public const string XNameCorrQtInt = "CorrQtInt";
        public const string XNameQrsDur = "QrsDur";
        public const string XNamePpDur = "PpDur";
        public const string XNamePAxis = "PAxis";
        public const string XNameQrsAxis = "QrsAxis";
        public const string XNameTAxis = "TAxis";
        public const string XNameStValues = "StValues";
        public const string XNameStatements = "Statements";
        public const string XNameStatement = "Statement";

        public static XElement ToXml(Ecg12LeadAnalysis dobj)
        {
            var xml = new XElement(XNameEcg12LeadAnalysis);
            // StartOfCase goes through the Unix converter, not the Unix-millisecond one. FromXml
            // reverses it with XmlToUnixDateTime.
            xml.Add(new XElement(XNameStartOfCase, ConversionUtil.UnixToXmlDateTime(dobj.StartOfCase)));
            xml.Add(new XElement(XNameHeartRate, dobj.HeartRate));
            xml.Add(new XElement(XNameHeartBeats, dobj.HeartBeats));
            xml.Add(new XElement(XNameAge, dobj.Age));
            xml.Add(new XElement(XNameGender, PatientDataElementXmlMapper.GenderToXml(dobj.Gender)));
            xml.Add(new XElement(XNamePrInt, dobj.PrInterval));
            xml.Add(new XElement(XNameRrInt, dobj.RrInterval));
            xml.Add(new XElement(XNameQtInt, dobj.QtInterval));
            xml.Add(new XElement(XNameCorrQtInt, dobj.Qtc));
            xml.Add(new XElement(XNameQrsDur, dobj.QrsDuration));
            xml.Add(new XElement(XNamePpDur, dobj.PpDuration));
            xml.Add(new XElement(XNamePAxis, dobj.PAxis));
            xml.Add(new XElement(XNameQrsAxis, dobj.QrsAxis));
            xml.Add(new XElement(XNameTAxis, dobj.TAxis));
            // ST values are joined with one space each and the trailing space is trimmed, so {12,
            // -5, 0} becomes "12 -5 0". FromXml splits on single spaces, which is why this spacing
            // matters.
            var sb = new System.Text.StringBuilder();
            for (int i = 0; i < dobj.StValues.Length; i++)
            {
                sb.Append(dobj.StValues[i]);
                sb.Append(" ");
            }
            xml.Add(new XElement(XNameStValues, sb.ToString().Trim()));
            var xml_Statements = new XElement(XNameStatements);
            // Only the first AnalysisStatementCount entries are written, even if the array holds
            // more.
            for(int i = 0; i < dobj.AnalysisStatementCount; i++)
            {
                xml_Statements.Add(ValidXmlString(XNameStatement, dobj.AnalysisStatements[i]));
            }
            xml.Add(xml_Statements);
            return xml;
        }

        public static Ecg12LeadAnalysis FromXml(XElement xml, DomainDataRecord container, IMediaInfo mediaInfo)
        {
            var dobj = new Ecg12LeadAnalysis(container);
            var str = XmlBase.GetValue(xml, XNameStartOfCase, "1970-01-01T00:00:00.00");
            dobj.StartOfCase = ConversionUtil.XmlToUnixDateTime(str);
            dobj.HeartRate = int.Parse(XmlBase.GetValue(xml, XNameHeartRate, "0"));
            dobj.HeartBeats = int.Parse(XmlBase.GetValue(xml, XNameHeartBeats, "0"));
            dobj.Age = int.Parse(XmlBase.GetValue(xml, XNameAge, "0"));
            // The XML gender number is mapped back to the domain value and stored as an int.
            dobj.Gender = (int)PatientDataElementXmlMapper.GenderFromXml(int.Parse(XmlBase.GetValue(xml, XNameGender, "0")));
            dobj.PrInterval = int.Parse(XmlBase.GetValue(xml, XNamePrInt, "0"));
            dobj.RrInterval = int.Parse(XmlBase.GetValue(xml, XNameRrInt, "0"));
            dobj.QtInterval = int.Parse(XmlBase.GetValue(xml, XNameQtInt, "0"));
            dobj.Qtc = int.Parse(XmlBase.GetValue(xml, XNameCorrQtInt, "0"));
            dobj.QrsDuration = int.Parse(XmlBase.GetValue(xml, XNameQrsDur, "0"));
            dobj.PpDuration = int.Parse(XmlBase.GetValue(xml, XNamePpDur, "0"));
            dobj.PAxis = int.Parse(XmlBase.GetValue(xml, XNamePAxis, "0"));
            dobj.QrsAxis = int.Parse(XmlBase.GetValue(xml, XNameQrsAxis, "0"));
            dobj.TAxis = int.Parse(XmlBase.GetValue(xml, XNameTAxis, "0"));

            // stValueCount runs across all StValues elements. Several elements therefore fill the
            // array in document order, as if their lists were joined.
            int stValueCount = 0;
            foreach (var xml_StValues in xml.Elements(XNameStValues))
            {
                // Splitting on a single space means a doubled space or an empty element yields an
                // empty token, and int.Parse rejects that with a FormatException.
                string[] stValues = xml_StValues.Value.Split(' ');
                for (int j = 0; j < stValues.Length; j++)
                {
                    // Once the array is full, one exception is recorded and the rest of this
                    // element is skipped. If the array holds 12, a 13th value logs once, and each
                    // further StValues element logs once more on its first value.
                    if (stValueCount < dobj.StValues.Length)
                    {
                        dobj.StValues[stValueCount++] = int.Parse(stValues[j]);
                    }
                    else
                    {
                        mediaInfo.AddException(new ApplicationException(
                            string.Format("More than {0} ST values were suplied in the {1} element(s). " +
                                          "A maximum of {0} values are allowed.", dobj.StValues.Length, XNameStValues)));
                        break;
                    }
                }
            }

            // Reset first, so a record without a Statements element ends with zero statements.
            dobj.AnalysisStatementCount = 0;
            var xml_Statements = xml.Element(XNameStatements);
            if (xml_Statements != null)
            {
                var xml_StatementElements = xml_Statements.Elements(XNameStatement);
                // The count comes from the Statement children, cast to ushort. The array is then
                // filled by index, so it must already have room for that many entries.
                dobj.AnalysisStatementCount = (ushort)xml_StatementElements.Count();

                int maxStatementLength = 0;
                for(int i = 0; i < dobj.AnalysisStatementCount; i++)
                {
                    dobj.AnalysisStatements[i] = xml_StatementElements.ElementAt(i).Value;
                    maxStatementLength = Math.Max(maxStatementLength, dobj.AnalysisStatements[i].Length);
                }
                // MaxStatementLength only grows: it keeps the larger of its current value and the
                // longest statement just read.
                dobj.MaxStatementLength = Math.Max(dobj.MaxStatementLength, maxStatementLength);
            }
            return dobj;
        }
    }
}
