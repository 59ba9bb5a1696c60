/*
 * Wraps one PrinterTrace domain record. The record can be built from a binary buffer and offset,
 * from an already parsed standard header, from XML, or from a ready-made object, and it is written
 * back through PrinterTraceTdrMapper and PrinterTraceXmlMapper. The class reports itself as not
 * part of a case. It lays out its Data values in two interleaved display columns. It also produces
 * a CSV header and a matching row, each with nine fixed columns plus one column per Data element.
 */
using System;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Domain;
using TdrDomain;
using XmlDomain;

namespace DataTransfer
{
    /* Printer Trace record DTO */
    public class PrinterTraceDto : DtoDataRecord
    {
        /// <summary>
        /// Class-wide tag-to-title map, built once on first access to TagTitleDictionary and shared
        /// by every instance.
        /// </summary>
        private static Dictionary<string, string> sTagTitleDictionary;

        protected new static Dictionary<string, string> TagTitleDictionary
        {
            get
            {
                if (PrinterTraceDto.sTagTitleDictionary == null)
                {
                    PrinterTraceDto.sTagTitleDictionary = new Dictionary<string, string>();
                    // Only PrtFunction gets a title that differs from its tag; the other four tags
                    // map to themselves.
                    PrinterTraceDto.sTagTitleDictionary.Add("PrtFunction", "Printer Function");
                    PrinterTraceDto.sTagTitleDictionary.Add("Front", "Front");
                    PrinterTraceDto.sTagTitleDictionary.Add("Back", "Back");
                    PrinterTraceDto.sTagTitleDictionary.Add("Spare1", "Spare1");
                    PrinterTraceDto.sTagTitleDictionary.Add("Data", "Data");
                }
                return PrinterTraceDto.sTagTitleDictionary;
            }
        }

        public PrinterTraceDto()
            : base()
        {
        }

        public PrinterTraceDto(PrinterTrace printerTrace)
            : this()
        {
            PrinterTrace = printerTrace;
        }
        
        public PrinterTraceDto(XElement xe)
            : this()
        {
            Xml = xe;
        }

        public PrinterTraceDto(byte[] buf)
            : this()
        {
            Binary = buf;
        }

        public PrinterTraceDto(byte[] buf, int offset)
            : this()
        {
            PrinterTrace = PrinterTraceTdrMapper.FromBinary(buf, offset);
        }

        /// <summary>
        /// The header has already been parsed by the caller, so only the body is mapped here,
        /// together with the media record.
        /// </summary>
        public PrinterTraceDto(StandardHeaderDto header, byte[] buf, int offset, long fileOffset, MediaRecord mediaRecord)
            : this()
        {
            FileOffset = fileOffset;
            PrinterTrace = PrinterTraceTdrMapper.FromBinary(header.StandardHeader, buf, offset, mediaRecord);
        }

        public PrinterTrace PrinterTrace
        {
            get;
            set;
        }

        public override DomainDataRecord DataRecord
        {
            get { return PrinterTrace; }
        }

        /// <summary>
        /// Printer traces are reported as standalone records, not as part of a case.
        /// </summary>
        public override bool IsPartOfCase
        {
            get
            {
                return false;
            }
        }

        public override string DisplayName
        {
            get
            {
                return PrinterTrace.DisplayName;
            }
        }

        public override string GetTitleForTag(string tag)
        {
            return GetTitleForTag(PrinterTraceDto.TagTitleDictionary, tag);
        }

        public override string GetTagForTitle(string title)
        {
            return GetTagForTitle(PrinterTraceDto.TagTitleDictionary, title);
        }

        public override byte[] OriginalBinary
        {
            get
            {
                return PrinterTrace.OriginalBinary;
            }
            set
            {
                PrinterTrace.OriginalBinary = value;
            }
        }

        public override XElement Xml
        {
            get
            {
                return PrinterTraceXmlMapper.ToXml(PrinterTrace, MediaRecord);
            }
            set
            {
                PrinterTrace = PrinterTraceXmlMapper.FromXml(value, MediaRecord);
            }
        }

        public override byte[] Binary
        {
            get
            {
                return PrinterTraceTdrMapper.ToBinary(PrinterTrace);
            }
            set
            {
                // The assigned array is parsed from index 0, so the record must start at the first
                // byte.
                PrinterTrace = PrinterTraceTdrMapper.FromBinary(value, 0);
            }
        }

        public override List<BinaryDescriptor> Tdr
        {
            get { return PrinterTraceTdrMapper.GetBinaryDescriptor(PrinterTrace); }
        }

        public override int TotalByteCount
        {
            get
            {
                // The size is the standard header plus the trace's own payload as counted by the
                // mapper, so it changes with the trace's contents.
                return StandardHeaderTdrMapper.TotalByteCount() + PrinterTraceTdrMapper.ByteCount(PrinterTrace);
            }
        }

        public override List<DataTransfer.DisplayAttribute> DisplayAttributes
        {
            get
            {
                List<DataTransfer.DisplayAttribute> lRet = new List<DataTransfer.DisplayAttribute>();
                // Positions 1 to 4 are fixed. Spare1 takes position 3 and Back takes position 4,
                // which is the reverse of the Back, Spare1 order used in the CSV output.
                lRet.Add(new DataTransfer.DisplayAttribute("Printer Trace", 1, "Printer Function", PrinterTrace.PrinterFunction.ToString()));
                lRet.Add(new DataTransfer.DisplayAttribute("Printer Trace", 2, "Front", PrinterTrace.Front.ToString()));
                lRet.Add(new DataTransfer.DisplayAttribute("Printer Trace", 3, "Spare1", PrinterTrace.Spare1.ToString()));
                lRet.Add(new DataTransfer.DisplayAttribute("Printer Trace", 4, "Back", PrinterTrace.Back.ToString()));
                
                // Data is split into two columns. The first half goes to the odd positions 5, 7, 9
                // and so on, and the second half to the even positions 6, 8 and so on. Rounding up
                // puts any odd element in the first column. For example, with 5 values, (5+1)/2 =
                // 3, so Data 1 to 3 land at positions 5, 7 and 9 and Data 4 and 5 at positions 6
                // and 8.
                int position = 5;
                for (int i = 0; i < (PrinterTrace.Data.Length + 1) / 2; i++)
                {
                    lRet.Add(new DataTransfer.DisplayAttribute("Printer Trace", position, 
                        string.Format("{0} {1}", "Data", i + 1), PrinterTrace.Data[i].ToString()));
                    position += 2;
                }
                // The count restarts at 6 so the second half sits beside the first, one position
                // after each matching first-column entry.
                position = 6;
                for (int i = ((PrinterTrace.Data.Length + 1) / 2); i < PrinterTrace.Data.Length; i++)
                {
                    lRet.Add(new DataTransfer.DisplayAttribute("Printer Trace", position,
                        string.Format("{0} {1}", "Data", i + 1), PrinterTrace.Data[i].ToString()));
                    position += 2;
                }

                return lRet;
            }
        }

        /// <summary>
        /// The column list depends on this trace's Data length, so a header built from one trace
        /// lines up only with rows from traces that have the same number of Data values. Every
        /// name, including the last, is followed by a comma before the newline.
        /// </summary>
        public override string CsvHeader
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(string.Format("{0},", "RecordId"));
                sb.Append(string.Format("{0},", "TdrRecVer"));
                sb.Append(string.Format("{0},", "DevDateTime"));
                sb.Append(string.Format("{0},", "ElapsedTime"));
                sb.Append(string.Format("{0},", "MsecTime"));
                sb.Append(string.Format("{0},", "PrtFunction"));
                sb.Append(string.Format("{0},", "Front"));
                sb.Append(string.Format("{0},", "Back"));
                sb.Append(string.Format("{0},", "Spare1"));
                for (int i = 0; i < PrinterTrace.Data.Length; i++)
                {
                    sb.Append(string.Format("{0}{1},", "Data", i+1));
                }
                sb.Append(Environment.NewLine);

                return sb.ToString();
            }
        }

        /// <summary>
        /// Values are written in the same order as the CsvHeader columns. Each value ends with a
        /// comma, including the last, so every row has the same trailing comma as the header.
        /// </summary>
        public override string Csv
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                sb.Append(string.Format("{0},", PrinterTrace.Header.RecordId));
                sb.Append(string.Format("{0},", PrinterTrace.Header.RecordVersion));
                sb.Append(string.Format("{0},", PrinterTrace.Header.LocalDateTime));
                sb.Append(string.Format("{0},", PrinterTrace.Header.ElapsedTime));
                sb.Append(string.Format("{0},", PrinterTrace.Header.MillisecondMarker));
                sb.Append(string.Format("{0},", PrinterTrace.PrinterFunction));
                sb.Append(string.Format("{0},", PrinterTrace.Front));
                sb.Append(string.Format("{0},", PrinterTrace.Back));
                sb.Append(string.Format("{0},", PrinterTrace.Spare1));
                for (int i = 0; i < PrinterTrace.Data.Length; i++)
                {
                    sb.Append(string.Format("{0},", PrinterTrace.Data[i]));
                }
                sb.Append(Environment.NewLine);
                return sb.ToString();
            }
        }
    }
}
