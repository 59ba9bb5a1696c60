/*
 * Parses records from the device model selected in the constructor. ProcessHeaderBlock reads one
 * length-prefixed header record into a serial number, start time and version string, then seeks to
 * the record's end. ExtractRecordFile copies one embedded record from the image into a new file.
 * On the way it rebuilds a 256-byte report, a 12-byte block and a header of HeaderLength + 2 bytes
 * wherever they are missing or malformed, and it may shift the start time using a date stored in
 * the report. ProcessCprCompressionBlock turns each compression record into a vital, deriving the
 * rate from the sample-index gap to the previous compression. The caller carries that gap between
 * calls through lastIndex.
 */
namespace RALBEREN.EvmeFen.Parser
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Runtime.InteropServices;
    using System.Text;

    [ComSourceInterfaces(typeof(IDefibParserEvents))]
    [Guid("DFDC169A-7ABE-41b4-812F-25448316244D")]
    public class AedProParser : AedParser
    {
        /// <summary>
        /// HeaderLength sizes the header handled in ExtractRecordFile (22 + 2 = 24 bytes).
        /// SamplesPerSecondCpr is the rate used for older software in ProcessCprCompressionBlock.
        /// </summary>
        public AedProParser()
        {
            Model = DefibType.AedPro;
            HeaderLength = 22;
            SamplesPerBlockCpr = 25;
            SamplesPerSecondCpr = 125;
        }

        /// <summary>
        /// Processes raw header data from EventData.dat to String for 1 header block.
        /// </summary>
        protected override void ProcessHeaderBlock(BinaryReader br, out DateTime startDate, out string serialNo, out string softwareVersion, out string unitId)
        {
            // Every out value gets its default first, so the early return for a corrupt record
            // still hands back MinValue and empty strings.
            startDate = DateTime.MinValue;
            serialNo = string.Empty;
            softwareVersion = string.Empty;
            unitId = string.Empty;
            // The length counts the bytes after this length byte, because blockRead starts
            // counting after it and the closing seek moves recordLength - blockRead from the
            // current position.
            var recordLength = br.ReadByte(); // Record Length

            // When the base class's IsCorrupt rejects the record, the defaults set above are what
            // the caller receives.
            if (IsCorrupt(br, recordLength))
            {
                return;
            }

            br.BaseStream.Seek(2, SeekOrigin.Current); // Rescue Cycle Count always 0

            // blockRead tallies the bytes consumed since the length byte. When the fields below
            // are done it is 2 + 11 + 6 + 2 = 21, so a record length of 22 leaves one byte for the
            // closing seek to skip.
            var blockRead = 2; // Already read Rescue Cycle Count

            var serialString = br.ReadBytes(11);
            blockRead += 11;
            // The 11-byte field is cut at its first NUL: bytes for "X12" followed by zeros give
            // "X12".
            serialNo = Encoding.ASCII.GetString(serialString.TakeWhile(x => x != 0).ToArray());

            // The six time bytes come in the order second, minute, hour, day, month, then year
            // counted from 2000.
            var sec = br.ReadByte();
            blockRead++;

            var min = br.ReadByte();
            blockRead++;

            var hour = br.ReadByte();
            blockRead++;

            var day = br.ReadByte();
            blockRead++;

            var month = br.ReadByte();
            blockRead++;

            var year = br.ReadByte();
            blockRead++;

            // An out-of-range field such as month 0 makes the constructor throw. The catch then
            // leaves startDate at MinValue, and the remaining fields are still read.
            try
            {
                startDate = new DateTime(year + 2000, month, day, hour, min, sec);
                // The start is moved 2.4 seconds earlier: 10:00:00 becomes 09:59:57.6.
                startDate = startDate - TimeSpan.FromMilliseconds(2400);
            }
            catch (ArgumentOutOfRangeException)
            {
            }

            var majorVersion = br.ReadByte();
            blockRead++;

            var minorVersion = br.ReadByte();
            blockRead++;

            // Each part is zero-padded to two digits, so major 2 and minor 26 give "02.26".
            softwareVersion = string.Format("{0:D2}.{1:D2}", majorVersion, minorVersion);
            DiagnosticsWriteLine("Header", new object[]
            {
                "Position", br.BaseStream.Position, 0, string.Format("{0,-10} Version: {1}", startDate, softwareVersion)
            });

            // Skips whatever the record holds beyond the fields read, leaving the stream at the
            // next record.
            br.BaseStream.Seek(recordLength - blockRead, SeekOrigin.Current);
        }

        /// <summary>
        /// recordLength is the number of record bytes still to copy, and every part consumed below
        /// is subtracted from it. The output file is the report, then the 12-byte block, then the
        /// header, then the rest of the record. The method returns the output file's path.
        /// </summary>
        protected override string ExtractRecordFile(BinaryReader image, long recordLength, string directory)
        {
            DiagnosticsWriteLine("ExtractRecord", new object[] {recordLength, directory});

            // The first 256 bytes are always taken as the report and always counted.
            var ECGPerformaceMonitorReport = image.ReadBytes(256); // ECG Performance Monitor Report
            recordLength -= 256;

            var unknown = image.ReadBytes(12);
            // Without the expected two leading bytes, the 12 bytes are not treated as this block.
            // A zeroed block carrying those two bytes is written in its place, and the stream
            // rewinds so the bytes are read again as the header. recordLength drops by 12 only
            // when the block is accepted.
            if (unknown[0] != 0x41 || unknown[1] != 0x0A)
            {
                unknown = new byte[unknown.Length];
                unknown[0] = 0x41;
                unknown[1] = 0x0A;
                image.BaseStream.Seek(-unknown.Length, SeekOrigin.Current);
            }
            else
            {
                recordLength -= 12;
            }

            // The header holds a type byte, a length byte and HeaderLength payload bytes.
            // headerBytesRead is how far the stream is rewound if the header is rejected below.
            var fileHeader = new byte[HeaderLength + 2]; // 2 bytes from beginning of record
            var headerBytesRead = fileHeader.Length;
            var tlv = image.ReadBytes(2); // Next 2 bytes after record
            // Type 1 with length HeaderLength marks a well-formed header at this position.
            if (tlv[0] != 1 || tlv[1] != HeaderLength)
            {
                // A shorter entry is skipped, payload plus its two bytes, and the next 24 bytes
                // are taken as the header. A rejection then rewinds only those 24 bytes.
                if (tlv[1] < HeaderLength)
                {
                    image.ReadBytes(tlv[1]);
                    recordLength -= tlv[1] + 2;
                    fileHeader = image.ReadBytes(HeaderLength + 2);
                }
                else
                {
                    // A longer, non-matching entry leaves fileHeader all zeros. The type check
                    // below then fails, and only these 2 bytes are rewound.
                    headerBytesRead = tlv.Length;
                }
            }
            else
            {
                // Rebuilds the well-formed header from the two bytes already read plus its
                // payload.
                var tlv2 = image.ReadBytes(tlv[1]);
                Array.Copy(tlv, 0, fileHeader, 0, 2);
                Array.Copy(tlv2, 0, fileHeader, 2, tlv[1]);
            }

            var startDate = DateTime.MinValue;
            var sensible = true;
            try
            {
                // Header bytes 15 to 20 hold second, minute, hour, day, month and year from 2000.
                // An all-zero header fails on month 0.
                startDate = new DateTime(fileHeader[20] + 2000, fileHeader[19], fileHeader[18],
                    fileHeader[17], fileHeader[16], fileHeader[15]);
            }
            catch (ArgumentOutOfRangeException)
            {
                sensible = false;
            }

            // On rejection the bytes read are rewound, so they are copied later as ordinary record
            // data, and recordLength is left unchanged. The header becomes 0x30 bytes behind a
            // valid type and length, and the 12-byte block is reset to its default as well.
            if (fileHeader[0] != 1 || fileHeader[1] != HeaderLength || !sensible)
            {
                image.BaseStream.Seek(-headerBytesRead, SeekOrigin.Current);
                fileHeader = Enumerable.Repeat(0x30, fileHeader.Length).Select(t => (byte) t).ToArray();
                fileHeader[0] = 0x01;
                fileHeader[1] = (byte) HeaderLength;
                
                // Default unknown ECG performance monitor
                unknown = new byte[unknown.Length];
                unknown[0] = 0x41;
                unknown[1] = 0x0A;
            }
            else
            {
                // Only an accepted header's 24 bytes are counted as consumed.
                recordLength -= fileHeader.Length;
            }
            
            // Try to correct the bad timestamp
            var referenceDateTime = new DateTime(1899, 12, 30, 0, 0, 0, 0);
            // The report's double at bytes 246 to 253 is a day count from 1899-12-30, the OLE
            // Automation date epoch.
            var patientDateTime = referenceDateTime.AddDays(BitConverter.ToDouble(ECGPerformaceMonitorReport, 246));
            // Only a date after 2000-01-01 is applied. Its eight bytes are then zeroed in the copy
            // that gets written out.
            if (patientDateTime > new DateTime(2000, 1, 1, 0, 0, 0, 0))
            {
                new byte[8].CopyTo(ECGPerformaceMonitorReport, 246);
                try
                {
                    // The 12-byte block's bytes 4 to 9 hold a time in the same six-field order.
                    // Its offset from the header's start is kept: block 10:05:00 and header
                    // 10:00:00 with a report date of 14:05:00 give a start of 14:00:00. If the
                    // block's time is invalid, as in the zeroed default, the report date is used
                    // as it stands.
                    var timeDiff = new DateTime(unknown[9] + 2000, unknown[8], unknown[7], unknown[6], unknown[5], unknown[4]) - startDate;
                    startDate = patientDateTime - timeDiff;
                }
                catch (ArgumentOutOfRangeException)
                {
                    startDate = patientDateTime;
                }

                // The corrected start is written back into the header, so both the header bytes
                // and the file name carry it.
                fileHeader[15] = (byte) startDate.Second;
                fileHeader[16] = (byte) startDate.Minute;
                fileHeader[17] = (byte) startDate.Hour;
                fileHeader[18] = (byte) startDate.Day;
                fileHeader[19] = (byte) startDate.Month;
                fileHeader[20] = (byte) (startDate.Year - 2000);
            }

            // Header bytes become part of the name, so a name that resolves outside directory
            // throws InvalidDataException before any file is opened.
            var imagecopy = System.IO.Path.Combine(directory, MakeFilenameFromHeader(fileHeader));
            if (!IsInsideDirectory(directory, imagecopy))
            {
                throw new InvalidDataException("Record header does not give a valid file name.");
            }
            // FileMode.Create replaces any existing file with the same name.
            using (var output = File.Open(imagecopy, FileMode.Create, FileAccess.Write))
            {
                output.Write(ECGPerformaceMonitorReport, 0, ECGPerformaceMonitorReport.Length);
                output.Write(unknown, 0, unknown.Length);
                output.Write(fileHeader, 0, fileHeader.Length);
                var buffer = new byte[1024];
                // The remaining bytes are copied in chunks of at most 1024: 2500 bytes go as 1024,
                // 1024 and 452.
                while (recordLength > 0)
                {
                    var numRead = (int) (recordLength < 1024 ? recordLength : 1024);
                    recordLength -= numRead;
                    image.BaseStream.Read(buffer, 0, numRead);
                    output.Write(buffer, 0, numRead);
                }

                output.Close();
            }
            return imagecopy;
        }

        /// <summary>
        /// A null or empty directory means the current directory. The trailing separator keeps a
        /// sibling such as "data2" from matching the prefix "data". The comparison ignores case.
        /// </summary>
        private static bool IsInsideDirectory(string directory, string path)
        {
            var baseFull = System.IO.Path.GetFullPath(string.IsNullOrEmpty(directory) ? "." : directory);
            if (!baseFull.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()) &&
                !baseFull.EndsWith(System.IO.Path.AltDirectorySeparatorChar.ToString()))
            {
                baseFull += System.IO.Path.DirectorySeparatorChar;
            }

            var pathFull = System.IO.Path.GetFullPath(path);
            return pathFull.StartsWith(baseFull, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The string starts with a year of at least 2000, so Trim can only remove characters from
        /// the end, coming from the trailing header bytes.
        /// </summary>
        private static string MakeFilenameFromHeader(byte[] fileHeader)
        {
            // The name is the date and time digits, an underscore, and header bytes 4 to 14 as
            // characters, e.g. "20240102030405_ABC....dat.ap". Spaces and NULs at either end are
            // trimmed before ".dat.ap" is added.
            return string.Format("{0}{1:D2}{2:D2}{3:D2}{4:D2}{5:D2}_{6}{7}{8}{9}{10}{11}{12}{13}{14}{15}",
                fileHeader[20] + 2000, fileHeader[19], fileHeader[18],
                fileHeader[17], fileHeader[16], fileHeader[15],
                (char) fileHeader[4], (char) fileHeader[5], (char) fileHeader[6],
                (char) fileHeader[7], (char) fileHeader[8], (char) fileHeader[9],
                (char) fileHeader[10], (char) fileHeader[11], (char) fileHeader[12],
                (char) fileHeader[13], (char) fileHeader[14]).Trim(new[] {' ', '\x00'}) + ".dat.ap";
        }

        /// <summary>
        /// Given raw value, convert to audio enum for TLV.
        /// </summary>
        protected override AudioPrompt RawValueToAudioPrompt(byte value)
        {
            // Codes not listed, such as 3, 4, 7 and 10, map to AudioPrompt.Unknown.
            switch (value)
            {
                case 0: return AudioPrompt.AdultPads;
                case 1: return AudioPrompt.AnalysisHalted;
                case 2: return AudioPrompt.AttachDefibrillationPadsToPatientsBareChest;
                case 5: return AudioPrompt.AttachEcgElectrodes;
                case 6: return AudioPrompt.AttachDefibPadsToPatientsBareChest;
                case 8: return AudioPrompt.BatteryButton;
                case 9: return AudioPrompt.BatteryReset;
                case 11: return AudioPrompt.CallForHelp;
                case 12: return AudioPrompt.ChangeBattery;
                case 13: return AudioPrompt.Charge;
                case 16: return AudioPrompt.CheckBreathing;
                case 17: return AudioPrompt.CheckCirculation;
                case 18: return AudioPrompt.CheckDefibPads;
                case 19: return AudioPrompt.CheckEcgElectrodes;
                case 20: return AudioPrompt.CheckPatient;
                case 21: return AudioPrompt.CheckPulse;
                case 22: return AudioPrompt.CheckResponsiveness;
                case 23: return AudioPrompt.CommunicationEstablished;
                case 24: return AudioPrompt.ContinueCpr;
                case 25: return AudioPrompt.CprTone;
                case 27: return AudioPrompt.DefibMaintenanceRequired;
                case 28: return AudioPrompt.Disarm;
                case 29: return AudioPrompt.DontTouchAnalyzing;
                case 30: return AudioPrompt.DontTouchCharging;
                case 31: return AudioPrompt.DontTouchPatient;
                case 36: return AudioPrompt.EcgMonitoringCable;
                case 37: return AudioPrompt.GiveTwoBreaths;
                case 38: return AudioPrompt.GoodCompressions;
                case 39: return AudioPrompt.IfNoCirculation;
                case 40: return AudioPrompt.IfNoCirculationContinueCpr;
                case 41: return AudioPrompt.IfNoCirculationStartCpr;
                case 42: return AudioPrompt.IfNoPulse;
                case 43: return AudioPrompt.IfNoPulseContinueCpr;
                case 44: return AudioPrompt.IfNoPulseStartCpr;
                case 46: return AudioPrompt.ManualMode;
                case 48: return AudioPrompt.NoShockAdvised;
                case 49: return AudioPrompt.NoShockDelivered;
                case 50: return AudioPrompt.NoTreatmentAdvised;
                case 51: return AudioPrompt.NoTreatmentDelivered;
                case 52: return AudioPrompt.NonRescueMode;
                case 53: return AudioPrompt.OpenAirway;
                case 54: return AudioPrompt.PatientStill;
                case 55: return AudioPrompt.PediatricPads;
                case 56: return AudioPrompt.PlugCable;
                case 57: return AudioPrompt.PlugDefibCable;
                case 58: return AudioPrompt.PoweringOff;
                case 59: return AudioPrompt.PressFlashingShockButton;
                case 60: return AudioPrompt.PressFlashingTreatmentButton;
                case 63: return AudioPrompt.PushHarder;
                case 64: return AudioPrompt.ReleaseLeftSoftkey;
                case 65: return AudioPrompt.ReleaseRightSoftkey;
                case 66: return AudioPrompt.ReleaseShock;
                case 67: return AudioPrompt.ReleaseTreatment;
                case 70: return AudioPrompt.SavingData;
                case 71: return AudioPrompt.SemiAuto;
                case 73: return AudioPrompt.ShockAdvised;
                case 74: return AudioPrompt.ShockDelivered;
                case 75: return AudioPrompt.StayCalm;
                case 76: return AudioPrompt.StopCpr;
                case 77: return AudioPrompt.TreatmentAdvised;
                case 78: return AudioPrompt.TreatmentDelivered;
                case 79: return AudioPrompt.UnitFailed;
                case 80: return AudioPrompt.UnitOk;
                case 82: return AudioPrompt.UsbNotRecognized;
                case 85: return AudioPrompt.BatteryInsertionTest;
                case 86: return AudioPrompt.AdaptiveFilterOn;
                case 87: return AudioPrompt.AdaptiveFilterOff;
                case 88: return AudioPrompt.Analyze;
                default: return AudioPrompt.Unknown;
            }
        }

        /// <summary>
        /// Reads a length byte, a timestamp, a 4-byte sample index and a 2-byte depth, and adds one
        /// compression vital when vitals is not null. lastIndex carries the previous index from one
        /// call to the next.
        /// </summary>
        protected override void ProcessCprCompressionBlock(BinaryReader br, ref int runningTime, ref int rolloverCount,
            ParseResults parseResults, ref int lastIndex, IList<IVital> vitals)
        {
            var recordLength = br.ReadByte(); // Record Length

            if (IsCorrupt(br, recordLength))
            {
                return;
            }

            // ReadTime returns the bytes it consumed. Any other count than TimestampLength
            // abandons the record without the closing seek.
            var blockRead = ReadTime(br, ref runningTime, ref rolloverCount, parseResults);

            if (blockRead != TimestampLength)
            {
                return;
            }

            // The index is big-endian, and NetworkToHostOrder converts it to host order. The depth
            // below is read the same way.
            var currentIndex = IPAddress.NetworkToHostOrder(br.ReadInt32());
            blockRead += 4;

            // The gap from the previous compression's index gives the rate; a diff of zero gives
            // a rate of 0.
            var diff = currentIndex - lastIndex;


            // Legacy code handling of retro data
            var needAdjustment = false;
            double ver;
            if (double.TryParse(parseResults.DefibConfig.Software, NumberStyles.Float, CultureInfo.InvariantCulture, out ver))
            {
                needAdjustment = ver < 2.26;
            }
            // Software below 2.26 counts indices at SamplesPerSecondCpr (125 per second); later or
            // unparsable versions count at 1000. "02.26" parses to 2.26 under the invariant
            // culture.
            var sampPerSec = needAdjustment ? SamplesPerSecondCpr : 1000;
            // Integer arithmetic: a gap of 60 at 125 per second gives 125 per minute, and a gap of
            // 500 at 1000 gives 120.
            var freq = diff != 0 ? (short) (60 * sampPerSec / diff) : (short) 0;
            lastIndex = currentIndex;

            var depth = IPAddress.NetworkToHostOrder(br.ReadInt16());
            blockRead += 2;

            if (vitals != null)
            {
                // runningTime is in tenths of a second: 1234 becomes 123 seconds and 400
                // milliseconds.
                vitals.Add(new VitalCprCompression(
                    runningTime/10,
                    (runningTime%10)*100,
                    depth,
                    freq,
                    0.0f));
            }
            DiagnosticsWriteLine("Event", new object[]
            {
                "CPR Compression Value", br.BaseStream.Position, parseResults.ElapsedTime.TotalSeconds, string.Format("{0}mm {1}/min", depth, freq)
            });
            br.BaseStream.Seek(recordLength - blockRead, SeekOrigin.Current);
        }
    }
}
