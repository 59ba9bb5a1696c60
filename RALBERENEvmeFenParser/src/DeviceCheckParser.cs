/*
 * Reads a binary device-check file in fixed-offset sections and exposes what it finds through
 * read-only properties. Parse opens the file and runs three steps in order: the header sector at
 * offset 0 (ids, checksum, serial number, creation time), sector one at 0x200 (two sequence
 * numbers, each stored beside its bitwise complement), and then 0x200-byte record sectors from
 * 0x400 until the stream ends. Header or sector-one faults throw and stop the parse. A failing
 * record is logged and skipped, and after the loop the accepted records are sorted.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

using RALBEREN.EvmeFen.License;
using RALBEREN.EvmeFen.Resource;
using RALBEREN.EvmeFen.Utils;

namespace RALBEREN.EvmeFen.Parser
{
    public class DeviceCheckParser : IDeviceCheckParser
    {
        private List<IDeviceCheckRecord> pRecords;
        private List<String> pRecordParsingExceptions;
        private List<String> pInvalidRecords;
        private String pFilename;
        private byte pFileTypeId;
        private byte pDevicePlatform;
        private byte pHeaderFormatId;
        private String pDeviceSerialNumber;
        private DateTime pFileCreation;
        private UInt32 pCheckSum;
        private UInt32 pNewestSequenceNumber;
        private UInt32 pNewestAutoSequenceNumber;

        public DeviceCheckParser()
        {
            // The license check runs on construction, so no parser instance exists unless it
            // passes.
            License.License.RequireMinimumLicense(LicenseType.Cape50_D2);
        }

        public List<IDeviceCheckRecord> Records
        {
            get
            {
                // Null until Parse is first called. The live list is returned, so callers can
                // change the parser's own results.
                return pRecords;
            }
        }

        public List<String> RecordParsingExceptions
        {
            get
            {
                return pRecordParsingExceptions;
            }
        }

        public List<String> InvalidRecords
        {
            get
            {
                return pInvalidRecords;
            }
        }

        public String FileName
        {
            get
            {
                return pFilename;
            }
        }

        /// <summary>
        /// Each call replaces the three lists, so results from a previous file are dropped. The
        /// header fields are overwritten only as each parse step reaches them.
        /// </summary>
        public void Parse(String FileName)
        {
            VerifyPath.File(FileName, "FileName");
            pFilename = FileName;
            pRecords = new List<IDeviceCheckRecord>();
            pRecordParsingExceptions = new List<string>();
            pInvalidRecords = new List<string>();

            BinaryReader binaryReader = null;

            try
            {
                binaryReader = new BinaryReader(File.OpenRead(FileName));

                // The reader is closed in finally whether parsing succeeds or throws.
                ParseBinaryReader(binaryReader);
            }
            catch (System.Exception)
            {
                throw;
            }
            finally
            {
                if (binaryReader != null)
                {
                    binaryReader.Close();
                    binaryReader = null;
                }
            }
        }

        private void ParseBinaryReader(BinaryReader binaryReader)
        {
            // This order is needed: the header must be parsed before the records because each
            // record gets DeviceSerialNumber. A header or sector-one failure throws before any
            // record is read.
            ParseHeaderRecordZeroSector(binaryReader);
            ParseSectorOne(binaryReader);
            ParseSectionsHearingRecordOneSector(binaryReader);
            DeviceCheckComparer dcc = new DeviceCheckComparer();
            // Only valid records are sorted. The invalid and failed ones are kept as numbered
            // messages in their own lists.
            Records.Sort(dcc);
        }

        public byte FileTypeId
        {
            get
            {
                return pFileTypeId;
            }
        }

        public byte DevicePlatform
        {
            get
            {
                return pDevicePlatform;
            }
        }

        public byte HeaderFormatId
        {
            get
            {
                return pHeaderFormatId;
            }
        }

        public String DeviceSerialNumber
        {
            get
            {
                return pDeviceSerialNumber;
            }
        }

        public DateTime FileCreation
        {
            get
            {
                return pFileCreation;
            }
        }

        public UInt32 CheckSum
        {
            get
            {
                return pCheckSum;
            }
        }

        public String FileTypeIdLabel
        {
            get
            {
                // Only type id 2 has a named label. Every other value maps to Unknown, and the two
                // label properties below work the same way.
                if (pFileTypeId == (byte)2) return Resources.RSeriesDeviceCheckFile;
                return Resources.Unknown;
            }
        }

        public String DevicePlatformLabel
        {
            get
            {
                if (pDevicePlatform == (byte)0) return Resources.RSeriesPlatform;
                return Resources.Unknown;
            }
        }

        public String HeaderFormatIdLabel
        {
            get
            {
                if (pHeaderFormatId == (byte)1) return Resources.InitialMcuRelease;
                return Resources.Unknown;
            }
        }

        private void ParseHeaderRecordZeroSector(BinaryReader reader)
        {
            // file type id is at 0
            reader.BaseStream.Position = (long)0;
            pFileTypeId = reader.ReadByte();

            // device platform id is at 0x01
            reader.BaseStream.Position = (long)1;
            pDevicePlatform = reader.ReadByte();

            // header type id is at 0x02
            reader.BaseStream.Position = (long)2;
            pHeaderFormatId = reader.ReadByte();

            // Only header format 1 is understood. Any other id throws, so no checksum, serial,
            // date or record is read.
            if ((pHeaderFormatId == 1))
            {
                ParseHeaderFormat1(reader);
            }
            else
            {
                throw new ApplicationException(String.Format(Resources.FmtUnsupportedHeaderFormatId, pHeaderFormatId));
            }
        }

        private void ParseHeaderFormat1(BinaryReader reader)
        {
            // The checksum is verified first, so a corrupt header throws before the serial or the
            // date is decoded.
            ComputeChecksum(reader);

            // serial number was integer - number with leading zeroes
            reader.BaseStream.Position = (long)0x04;
            UInt32 rawSerialNumber = reader.ReadUInt32();
            // The raw UInt32 is shown as decimal padded to 8 digits, e.g. 1234 becomes "00001234".
            // Values with more than 8 digits are not truncated.
            pDeviceSerialNumber = rawSerialNumber.ToString().PadLeft(8, '0');

            // file creation date...
            ParseFileCreation(reader);
        }

        /// <summary>
        /// Reads seven consecutive bytes from the current position in the order second, minute,
        /// hour, day, month, year low, year high. The year is high times 100 plus low, e.g. bytes
        /// 21 and 3 give 2103. Out-of-range fields make the DateTime constructor throw.
        /// </summary>
        public static DateTime MakeDateTimeFrom7Bytes(BinaryReader reader)
        {
            int lSecond = (int)reader.ReadByte();
            int lMinute = (int)reader.ReadByte();
            int lHour = (int)reader.ReadByte();
            int lDay = (int)reader.ReadByte();
            int lMonth = (int)reader.ReadByte();
            int lYearLow = (int)reader.ReadByte();
            int lYearHigh = (int)reader.ReadByte();
            // Month 0 or day 0 throws ArgumentOutOfRangeException here, which escapes Parse.
            return new DateTime((lYearHigh * 100) + lYearLow, lMonth, lDay, lHour, lMinute, lSecond);
        }

        private void ParseFileCreation(BinaryReader reader)
        {
            // The timestamp occupies bytes 8 to 14 of the header.
            reader.BaseStream.Position = (long)8;
            pFileCreation = MakeDateTimeFrom7Bytes(reader);
        }

        private void ComputeChecksum(BinaryReader reader)
        {
            reader.BaseStream.Position = 0;
            UInt32 computedChecksum = 0;
            // Sums the first 16 header bytes, offsets 0 to 0x0F, as unsigned values.
            for (int i = 0; i < (long)0x10; i++)
            {
                computedChecksum += reader.ReadByte();
            }
            // Two's-complement negation makes the stored value a number that brings the byte sum
            // to zero modulo 2^32. For example, a sum of 0x1F must be stored as 0xFFFFFFE1.
            computedChecksum = (UInt32)(0 - computedChecksum);

            reader.BaseStream.Position = (long)0x10;
            // The stored checksum is the little-endian UInt32 at 0x10, just after the 16 summed
            // bytes.
            pCheckSum = reader.ReadUInt32();

            if (pCheckSum != computedChecksum)
            {
                throw new ApplicationException(String.Format(Resources.FmtChecksumMismatchInHeader, pCheckSum, computedChecksum));
            }
        }

        public UInt32 NewestSequenceNumber
        {
            get
            {
                return pNewestSequenceNumber;
            }
        }
        public UInt32 NewestAutoSequenceNumber
        {
            get
            {
                return pNewestAutoSequenceNumber;
            }
        }
        private void ParseSectorOne(BinaryReader reader)
        {
            reader.BaseStream.Position = (long)0x200;

            // Each sequence number is followed by its bitwise complement as a check copy. For
            // example, 5 must be followed by 0xFFFFFFFA.
            pNewestSequenceNumber = reader.ReadUInt32();
            UInt32 newestSequenceNumberInverted = ~pNewestSequenceNumber;
            reader.BaseStream.Position = (long)0x204;
            UInt32 newestSequenceNumberInvertedFromOffset = reader.ReadUInt32();

            reader.BaseStream.Position = (long)0x208;
            pNewestAutoSequenceNumber = reader.ReadUInt32();
            UInt32 newestAutoSequenceNumberInverted = ~pNewestAutoSequenceNumber;
            reader.BaseStream.Position = (long)0x20C;
            UInt32 newestAutoSequenceNumberInvertedFromOffset = reader.ReadUInt32();

            // data integrity check
            if (newestSequenceNumberInvertedFromOffset != newestSequenceNumberInverted)
            {
                // These mismatches throw rather than being logged, so a damaged sector one ends
                // the parse before any record is read.
                throw new ApplicationException(String.Format(Resources.FmtNewestSequenceNumberMismatch, pNewestSequenceNumber, newestSequenceNumberInvertedFromOffset, newestSequenceNumberInverted));
            }
            if (newestAutoSequenceNumberInvertedFromOffset != newestAutoSequenceNumberInverted)
            {
                throw new ApplicationException(String.Format(Resources.FmtNewestAutoSequenceNumberMismatch, pNewestAutoSequenceNumber, newestAutoSequenceNumberInvertedFromOffset, newestAutoSequenceNumberInverted));
            }
        }

        private void ParseSectionsHearingRecordOneSector(BinaryReader reader)
        {
            // Record numbers are 1-based and count every sector, including skipped ones, so
            // messages can name the exact sector.
            Int32 recordAbsoluteNo = 1;
            while (true)
            {
                // records begin at 0x400, one sector of 0x200 bytes is allocated for each record
                reader.BaseStream.Position = 0x400 + ((recordAbsoluteNo - 1) * 0x200);

                DeviceCheckRecord aRecord = null;
                try
                {
                    // The DeviceCheckRecord constructor reads from the reader positioned at this
                    // record's sector start, e.g. record 3 starts at 0x400 + 2 * 0x200 = 0x800.
                    aRecord = new DeviceCheckRecord(this.DeviceSerialNumber, reader);
                }
                catch (EndOfStreamException)
                {
                    // Running out of data exactly at the end of the stream is the normal way the
                    // loop ends. If the read fails anywhere else, the file is treated as truncated
                    // and the parse stops with an error.
                    if (reader.BaseStream.Position != reader.BaseStream.Length)
                    {
                        throw new ApplicationException(String.Format(Resources.FmtUnexpectedEof, recordAbsoluteNo));
                    }
                    break;
                }
                catch (Exception e)
                {
                    // Any other failure is recorded with its record number and message, and
                    // parsing moves on to the next sector instead of failing the whole file.
                    pRecordParsingExceptions.Add
                    (
                        String.Format
                        (
                            Resources.FmtRecordParsingException,
                            recordAbsoluteNo.ToString(),
                            e.Message
                        )
                    );
                    recordAbsoluteNo++;
                    continue;
                }

                // A record that was read but reports itself invalid is not kept. Only its number
                // goes into InvalidRecords.
                if (aRecord.IsValid)
                {
                    pRecords.Add(aRecord);
                }
                else
                {
                    String aInvalidRecord = String.Format(Resources.FmtInvalidRecord, recordAbsoluteNo);
                    pInvalidRecords.Add(aInvalidRecord);
                }
                recordAbsoluteNo++;
            }
        }
    }
}
