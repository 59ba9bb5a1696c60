using System;
using System.Collections.Generic;
using System.Text;
using Domain;

namespace TdrDomain
{
    /// <summary>
    /// This class includes methods for converting to/from binary data as defined in
    /// Velmedex Digital Standard - Data Element Specifications for
    /// MDE_ECG_12_LEAD_ID Analysis.
    /// </summary>
    public class Ecg12LeadAnalysisTdrMapper : TdrBase
    {

        #region Version-specific ByteCounts

        /// <summary>
        /// @$MDIS=Byte(0,0)
        /// The total byte size of this data item.
        /// </summary>
        public const int ByteCount_v1 = 4304;

        public const int ByteCount_v2 = 4308;

        public const int ByteCount_v3 = 8360;

        #endregion Version-specific ByteCounts

        #region Tdr titles for current version data element

        /// <summary>
        /// The title to use when referencing the HeartRate data item.
        /// </summary>
        public const string TdrTitleHeartRate = "Heart Rate";

        /// <summary>
        /// The title to use when referencing the HeartBeats data item.
        /// </summary>
        public const string TdrTitleHeartBeats = "Heart Beats";

        /// <summary>
        /// The title to use when referencing the Age data item.
        /// </summary>
        public const string TdrTitleAge = "Age";

        /// <summary>
        /// The title to use when referencing the Gender data item.
        /// </summary>
        public const string TdrTitleGender = "Gender";

        /// <summary>
        /// The title to use when referencing the PrInterval data item.
        /// </summary>
        public const string TdrTitlePrInterval = "PR Interval";

        /// <summary>
        /// The title to use when referencing the RrInterval data item.
        /// </summary>
        public const string TdrTitleRrInterval = "RR Interval";

        /// <summary>
        /// The title to use when referencing the QtInterval data item.
        /// </summary>
        public const string TdrTitleQtInterval = "QT Interval";

        /// <summary>
        /// The title to use when referencing the QrsDuration data item.
        /// </summary>
        public const string TdrTitleQrsDuration = "QRS Duration";

        /// <summary>
        /// The title to use when referencing the PpDuration data item.
        /// </summary>
        public const string TdrTitlePpDuration = "PP Duration";

        /// <summary>
        /// The title to use when referencing the PAxis data item.
        /// </summary>
        public const string TdrTitlePAxis = "P Axis";

        /// <summary>
        /// The title to use when referencing the QrsAxis data item.
        /// </summary>
        public const string TdrTitleQrsAxis = "QRS Axis";

        /// <summary>
        /// The title to use when referencing the TAxis data item.
        /// </summary>
        public const string TdrTitleTAxis = "T Axis";

        /// <summary>
        /// The title to use when referencing the Qtc data item.
        /// </summary>
        public const string TdrTitleQtc = "Corrected QT Interval";

        /// <summary>
        /// The title to use when referencing the StartOfCase data item.
        /// </summary>
        public const string TdrTitleStartOfCase = "Start Of Case";

        /// <summary>
        /// The title to use when referencing the StValue data item.
        /// </summary>
        public const string TdrTitleStValue = "ST Value";

        /// <summary>
        /// The title to use when referencing the AnalysisStatementCount data item.
        /// </summary>
        public const string TdrTitleAnalysisStatementCount = "Analysis Statement Count";

        /// <summary>
        /// The title to use when referencing the AnalysisStatementLength data item.
        /// </summary>
        public const string TdrTitleAnalysisStatementLength = "Analysis Statement Length";

        /// <summary>
        /// The title to use when referencing the AnalysisStatementIndex data item.
        /// </summary>
        public const string TdrTitleAnalysisStatementIndex = "Analysis Statement Index";

        /// <summary>
        /// The title to use when referencing the AnalysisStatement data item.
        /// </summary>
        public const string TdrTitleAnalysisStatement = "Analysis Statement";

        /// <summary>
        /// The title to use when referencing the Padding data item.
        /// </summary>
        public const string TdrTitlePadding = "Padding";
        #endregion Tdr titles for current version data element

        #region Methods to Convert To/From Binary

        /// <summary>
        /// This function returns the binary description of this ECG 12 Lead ECG measurements object.
        /// </summary>
        /// <param name="dobj">The data object to convert.</param>
        /// <returns>The binary equivalent of the given object.</returns>
        public static byte[] ToBinary(Ecg12LeadAnalysis dobj)
        {
            byte[] buf = new byte[Ecg12LeadAnalysisTdrMapper.TotalByteCount(dobj.Container)];

            ToBinary(dobj, ref buf, 0);

            return buf;
        } // ToBinary

        /// <summary>
        /// This function fills the given buffer at the specified offset
        /// with the binary equivalent of this ECG 12 Lead ECG measurements object.
        /// </summary>
        /// <param name="dobj">The data object to convert.</param>
        /// <param name="buf">The output binary buffer to fill.</param>
        /// <param name="offset">An argument to accept the zero based buffer offset.</param>
        public static void ToBinary(
            Ecg12LeadAnalysis dobj,
            ref byte[] buf, 
            int offset)
        {
            int start = offset;
            int bc;

            // Preserve existing raw binary
            if (dobj.OriginalBinary != null)
            {
                Buffer.BlockCopy(dobj.OriginalBinary, 0, buf, offset, dobj.OriginalBinary.Length);
                return;
            }

            // HeartRate int
            bc = 4;
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.HeartRate), 0, buf, iPlusPlus(ref offset, bc), bc);
            // HeartBeats int
            bc = 4;
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.HeartBeats), 0, buf, iPlusPlus(ref offset, bc), bc);
            // Age int
            bc = 4;
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Age), 0, buf, iPlusPlus(ref offset, bc), bc);
            // Gender int
            bc = 4;
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Gender), 0, buf, iPlusPlus(ref offset, bc), bc);
            // PrInterval int
            bc = 4;
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.PrInterval), 0, buf, iPlusPlus(ref offset, bc), bc);
            // RrInterval int
            bc = 4;
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.RrInterval), 0, buf, iPlusPlus(ref offset, bc), bc);
            // QtInterval int
            bc = 4;
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.QtInterval), 0, buf, iPlusPlus(ref offset, bc), bc);
            // QrsDuration int
            bc = 4;
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.QrsDuration), 0, buf, iPlusPlus(ref offset, bc), bc);
            // PpDuration int
            bc = 4;
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.PpDuration), 0, buf, iPlusPlus(ref offset, bc), bc);
            // PAxis int
            bc = 4;
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.PAxis), 0, buf, iPlusPlus(ref offset, bc), bc);
            // QrsAxis int
            bc = 4;
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.QrsAxis), 0, buf, iPlusPlus(ref offset, bc), bc);
            // TAxis int
            bc = 4;
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.TAxis), 0, buf, iPlusPlus(ref offset, bc), bc);
            // Qtc int
            bc = 4;
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Qtc), 0, buf, iPlusPlus(ref offset, bc), bc);
            // StartOfCase uint
            bc = 4;
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.StartOfCase), 0, buf, iPlusPlus(ref offset, bc), bc);
            // StValues int
            for (int l = 0; l < 12; l++)
            {
                bc = 4;
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.StValues[l]), 0, buf, iPlusPlus(ref offset, bc), bc);
            } // end for
            // AnalysisStatementCount ushort
            bc = 2;
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.AnalysisStatementCount), 0, buf, iPlusPlus(ref offset, bc), bc);

            if (Ecg12LeadAnalysisTdrMapper.DataElementVersion(dobj.Container) > 2)
            {
                // Padding ushort
                bc = 2;
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Padding), 0, buf, iPlusPlus(ref offset, bc), bc);

                //AnalysisStatementIndex[30]
                for (int l = 0; l < dobj.AnalysisStatementIndex.Length; l++)
                {
                    Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.AnalysisStatementIndex[l]), 0, buf, iPlusPlus(ref offset, 4), 4);
                }
                
                //AnalysisStatement
                for (int s = 0; s < dobj.AnalysisStatementCount; s++)
                {
                    int length = dobj.AnalysisStatements[s].Length + 1; //Note: + 1 for last \0  character

                    //ConversionUtil.GetUnicodeBytes() will null pad or truncate, no need to add \0 at end.
                    Buffer.BlockCopy(ConversionUtil.GetUnicodeBytes(dobj.AnalysisStatements[s], length), 0, buf, iPlusPlus(ref offset, 2 * length), 2 * length);
                } // end for

            }
            else
            {
                // AnalysisStatementLength ushort
                bc = 2;
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.AnalysisStatementLength), 0, buf, iPlusPlus(ref offset, bc), bc);
                // AnalysisStatement string[15]
                for (int l = 0; l < 15; l++)
                {
                    Buffer.BlockCopy(ConversionUtil.GetUnicodeBytes(dobj.AnalysisStatements[l], dobj.MaxStatementLength), 0, buf, iPlusPlus(ref offset, dobj.MaxStatementBytes), dobj.MaxStatementBytes);
                } // end for
            }
        } // ToBinary

        /// <summary>
        /// This function creates and returns an ECG 12 Lead measurements object as defined by the
        /// given binary data starting at the specified offset. 
        /// </summary>
        /// <param name="buf">The input bytes.</param>
        /// <param name="offset">The zero based offset to begin parsing.</param>
        /// <param name="container">The enclosing data record.</param>
        /// <param name="mediaRecord">The media record providing the source.</param>
        /// <returns>An ECG 12 Lead measurements object.</returns>
        public static Ecg12LeadAnalysis FromBinary(byte[] buf, int offset,
            DomainDataRecord container, MediaRecord mediaRecord)
        {
            int start = offset; //save origin offset
            Ecg12LeadAnalysis dobj = new Ecg12LeadAnalysis(container);

            try
            {
                // HeartRate int
                dobj.HeartRate = ConversionUtil.GetInt(buf, iPlusPlus(ref offset, 4));

                // HeartBeats int
                dobj.HeartBeats = ConversionUtil.GetInt(buf, iPlusPlus(ref offset, 4));

                // Age int
                dobj.Age = ConversionUtil.GetInt(buf, iPlusPlus(ref offset, 4));

                // Gender int
                dobj.Gender = ConversionUtil.GetInt(buf, iPlusPlus(ref offset, 4));

                // PrInterval int
                dobj.PrInterval = ConversionUtil.GetInt(buf, iPlusPlus(ref offset, 4));

                // RrInterval int
                dobj.RrInterval = ConversionUtil.GetInt(buf, iPlusPlus(ref offset, 4));

                // QtInterval int
                dobj.QtInterval = ConversionUtil.GetInt(buf, iPlusPlus(ref offset, 4));

                // QrsDuration int
                dobj.QrsDuration = ConversionUtil.GetInt(buf, iPlusPlus(ref offset, 4));

                // PpDuration int
                dobj.PpDuration = ConversionUtil.GetInt(buf, iPlusPlus(ref offset, 4));

                // PAxis int
                dobj.PAxis = ConversionUtil.GetInt(buf, iPlusPlus(ref offset, 4));

                // QrsAxis int
                dobj.QrsAxis = ConversionUtil.GetInt(buf, iPlusPlus(ref offset, 4));

                // TAxis int
                dobj.TAxis = ConversionUtil.GetInt(buf, iPlusPlus(ref offset, 4));

                // Qtc int
                dobj.Qtc = ConversionUtil.GetInt(buf, iPlusPlus(ref offset, 4));

                // StartOfCase uint
                dobj.StartOfCase = ConversionUtil.GetUint(buf, iPlusPlus(ref offset, 4));

                // StValues int[12]
                for (int l = 0; l < 12; l++)
                {
                    dobj.StValues[l] = ConversionUtil.GetInt(buf, iPlusPlus(ref offset, 4));
                }

                // AnalysisStatementCount ushort
                dobj.AnalysisStatementCount = ConversionUtil.GetUshort(buf, iPlusPlus(ref offset, 2));

                if (Ecg12LeadAnalysisTdrMapper.DataElementVersion(container) > 2)
                {
                    // Padding ushort
                    dobj.Padding = ConversionUtil.GetUshort(buf, iPlusPlus(ref offset, 2));

                    //AnalysisStatementIndex[30]
                    for (int l = 0; l < dobj.AnalysisStatementIndex.Length; l++)
                    {
                        dobj.AnalysisStatementIndex[l] = ConversionUtil.GetUint(buf, iPlusPlus(ref offset, 4));
                    }

                    //AnalysisStatement
                    for (int l = 0; l < dobj.AnalysisStatementCount; l++)
                    {
                        dobj.AnalysisStatements[l] = ConversionUtil.GetUnicodeString(buf, offset + 2 * (int)dobj.AnalysisStatementIndex[l],  dobj.MaxStatementLength - (int)dobj.AnalysisStatementIndex[l]);
                    } // end for
                }
                else
                {
                    // AnalysisStatementLength ushort
                    dobj.AnalysisStatementLength = ConversionUtil.GetUshort(buf, iPlusPlus(ref offset, 2));

                    dobj.MaxStatementLength = 140;
                    if (dobj.AnalysisStatementLength > dobj.MaxStatementLength)
                    {
                        if (dobj.AnalysisStatementLength < 256) 
                        {
                            dobj.MaxStatementLength = dobj.AnalysisStatementLength;
                        }
                    }

                    // AnalysisStatement string[15]
                    for (int l = 0; l < 15; l++)
                    {
                        dobj.AnalysisStatements[l] = ConversionUtil.GetUnicodeString(buf, iPlusPlus(ref offset, dobj.MaxStatementBytes), dobj.MaxStatementLength);
                    } // end for
                }

            } catch (Exception ex)
            {
                mediaRecord.AddException(ex);
            }

            try
            {
                CopyBuffer(buf, start, dobj, ByteCount(dobj.Container));
            } catch (Exception ex)
            {
                mediaRecord.AddException(ex);
            }

            return dobj;
        } // FromBinary

        /// <summary>
        /// Create a collection of descriptors that document the binary representation
        /// of the given object.
        /// </summary>
        /// <param name="dobj">The Ecg12LeadAnalysis object.</param>
        /// <returns>The collection of descriptors.</returns>
        public static List<BinaryDescriptor> GetBinaryDescriptor(Ecg12LeadAnalysis dobj)
        {
            byte[] buf = Ecg12LeadAnalysisTdrMapper.ToBinary(dobj);
            List<BinaryDescriptor> list = new List<BinaryDescriptor>();
            int offset = 0;
            ulong elapsedTime = 0L;

            list.Add(BinaryDescriptor.GetDescriptor(TdrTitleHeartRate, buf, iPlusPlus(ref offset, 4), 4, dobj.HeartRate, elapsedTime));
            list.Add(BinaryDescriptor.GetDescriptor(TdrTitleHeartBeats, buf, iPlusPlus(ref offset, 4), 4, dobj.HeartBeats, elapsedTime));
            list.Add(BinaryDescriptor.GetDescriptor(TdrTitleAge, buf, iPlusPlus(ref offset, 4), 4, dobj.Age, elapsedTime));
            list.Add(BinaryDescriptor.GetDescriptor(TdrTitleGender, buf, iPlusPlus(ref offset, 4), 4, dobj.Gender, elapsedTime));
            list.Add(BinaryDescriptor.GetDescriptor(TdrTitlePrInterval, buf, iPlusPlus(ref offset, 4), 4, dobj.PrInterval, elapsedTime));
            list.Add(BinaryDescriptor.GetDescriptor(TdrTitleRrInterval, buf, iPlusPlus(ref offset, 4), 4, dobj.RrInterval, elapsedTime));
            list.Add(BinaryDescriptor.GetDescriptor(TdrTitleQtInterval, buf, iPlusPlus(ref offset, 4), 4, dobj.QtInterval, elapsedTime));
            list.Add(BinaryDescriptor.GetDescriptor(TdrTitleQrsDuration, buf, iPlusPlus(ref offset, 4), 4, dobj.QrsDuration, elapsedTime));
            list.Add(BinaryDescriptor.GetDescriptor(TdrTitlePpDuration, buf, iPlusPlus(ref offset, 4), 4, dobj.PpDuration, elapsedTime));
            list.Add(BinaryDescriptor.GetDescriptor(TdrTitlePAxis, buf, iPlusPlus(ref offset, 4), 4, dobj.PAxis, elapsedTime));
            list.Add(BinaryDescriptor.GetDescriptor(TdrTitleQrsAxis, buf, iPlusPlus(ref offset, 4), 4, dobj.QrsAxis, elapsedTime));
            list.Add(BinaryDescriptor.GetDescriptor(TdrTitleTAxis, buf, iPlusPlus(ref offset, 4), 4, dobj.TAxis, elapsedTime));
            list.Add(BinaryDescriptor.GetDescriptor(TdrTitleQtc, buf, iPlusPlus(ref offset, 4), 4, dobj.Qtc, elapsedTime));
            list.Add(BinaryDescriptor.GetDescriptor(TdrTitleStartOfCase, buf, iPlusPlus(ref offset, 4), 4, dobj.StartOfCase, elapsedTime));
            // StValues int[12]
            for (int l = 0; l < 12; l++)
            {
                list.Add(BinaryDescriptor.GetDescriptor(string.Format("{0} {1}", TdrTitleStValue, l), buf, iPlusPlus(ref offset, 4), 4, dobj.StValues[l], elapsedTime));
            }
            // AnalysisStatementCount ushort
            list.Add(BinaryDescriptor.GetDescriptor(TdrTitleAnalysisStatementCount, buf, iPlusPlus(ref offset, 2), 2, dobj.AnalysisStatementCount, elapsedTime));

            if (DataElementVersion(dobj.Container) > 2)
            {
                // Padding ushort
                list.Add(BinaryDescriptor.GetDescriptor(TdrTitlePadding, buf, iPlusPlus(ref offset, 2), 2, dobj.Padding, elapsedTime));

                //AnalysisStatementIndex[30]
                for (int l = 0; l < dobj.AnalysisStatementIndex.Length; l++)
                {
                    list.Add(BinaryDescriptor.GetDescriptor(string.Format("{0} {1}", TdrTitleAnalysisStatementIndex, l + 1), buf, iPlusPlus(ref offset, 4), 4, dobj.AnalysisStatementIndex[l], elapsedTime));
                }

                //AnalysisStatement
                for (int s = 0; s < dobj.AnalysisStatementCount; s++)
                {
                    int bc = 2 * (dobj.AnalysisStatements[s].Length + 1);
                    list.Add(BinaryDescriptor.GetDescriptor(string.Format("{0} {1}", TdrTitleAnalysisStatement, s + 1), buf, iPlusPlus(ref offset, bc), bc, dobj.AnalysisStatements[s], elapsedTime));
                } // end for

            } else{
                // AnalysisStatementLength ushort
                list.Add(BinaryDescriptor.GetDescriptor(TdrTitleAnalysisStatementLength, buf, iPlusPlus(ref offset, 2), 2, dobj.MaxStatementLength, elapsedTime));
                // AnalysisStatement string[15]
                for (int l = 0; l < 15; l++)
                {
                    list.Add(BinaryDescriptor.GetDescriptor(string.Format("{0} {1}", TdrTitleAnalysisStatement, l + 1), buf, iPlusPlus(ref offset, dobj.MaxStatementBytes), dobj.MaxStatementBytes, dobj.AnalysisStatements[l], elapsedTime));
                } // end for
            }
            
            return list;
        } // GetBinaryDescriptor

        #endregion Methods to Convert To/From Binary

        #region Methods to Retrieve Versioned Byte Count and Link to Domain Object

        /// <summary>
        /// This function returns the total byte count of the version specific domain object.
        /// It depends on the embedded version for offset.
        /// </summary>
        /// <param name="dobj">The data container.</param>
        /// <returns>The total byte count.</returns>
        public static int ByteCount(DomainDataRecord dobj)
        {
            int byteCount = ByteCount_v3;

            switch (Ecg12LeadAnalysisTdrMapper.DataElementVersion(dobj))
            {
                case 3:
                    byteCount = Ecg12LeadAnalysisTdrMapper.ByteCount_v3;
                    break;
                case 2:
                    byteCount = Ecg12LeadAnalysisTdrMapper.ByteCount_v2;
                    break;
                case 1:
                    byteCount = Ecg12LeadAnalysisTdrMapper.ByteCount_v1;
                    break;
            } // end switch

            return byteCount;
        } // ByteCount

        /// <summary>
        /// This function returns the total byte count of the indicated object.
        /// </summary>
        /// <param name="dobj">The data container.</param>
        /// <returns>The total byte count.</returns>
        public static int TotalByteCount(DomainDataRecord dobj)
        {
            return Ecg12LeadAnalysisTdrMapper.ByteCount(dobj);
        } // TotalByteCount

        /// <summary>
        /// This function returns the embedded data element version.
        /// </summary>
        /// <param name="dobj">The standard TDR data object.</param>
        /// <returns>The embedded data element version.</returns>
        public static ushort DataElementVersion(DomainDataRecord dobj)
        {
            ushort version = 3;

            if (dobj as Ecg12Lead != null)
            {
                switch (dobj.Header.RecordVersion)
                {
                    case 9:
                        version = 3;
                        break;
                    case 8:
                    case 7:
                    case 6:
                    case 5:
                        version = 2;
                        break;
                    case 4:
                    case 3:
                    case 2:
                    case 1:
                        version = 1;
                        break;
                    default:
                        version = 7;
                        break;
                } // end switch
            }

            return version;
        } // DataElementVersion

        #endregion Methods to Retrieve Versioned Byte Count and Link to Domain Object
    } // class Ecg12LeadAnalysisTdrMapper
} // namespace
