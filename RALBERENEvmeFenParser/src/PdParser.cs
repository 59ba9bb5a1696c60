/*
 * Reads defibrillator card images: streams of records, each a control byte plus a fixed-size or
 * length-prefixed payload. ImageToFiles splits an image into one file per distinct 11-byte card
 * id, while ParseInfo, ParseCase and ParseWaveforms read one recording's byte range into a config,
 * events and vitals, or ECG samples. Each parse decodes the first 0x01 id record, pre-scans to the
 * first 0x0E time record to set the starting run time, seeks back to offset 336 and walks every
 * record through a switch, skipping undecoded ones with SyncUp. Run time grows per ECG block or
 * sample and is corrected at each time record.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using RALBEREN.EvmeFen.Utils;
using System.IO;
using RALBEREN.EvmeFen.Resource;
using RALBEREN.EvmeFen.Utilities.PostProcessing;

namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// Exposes IDefibParserEvents as the COM event source and fixes the class GUID, so COM clients
    /// can create the parser and receive its events; the Obsolete attribute makes any use of the
    /// class raise a compiler warning.
    /// </summary>
    [ComSourceInterfaces(typeof(IDefibParserEvents))]
    [Guid("D417CBAA-5820-4255-AE7A-C71C2163128F")]
    [Obsolete]
    public class PdParser : Parser, IDefibParser
    {
        /// <summary>
        /// Sets the model once; every parse copies it into the fresh DefibConfig it returns.
        /// </summary>
        public PdParser()
        {
            Model = DefibType.Pd1600;
        }

        /// <summary>
        /// Splits a card image into one .CRD file per run of records that share the same 11-byte
        /// card id, writing them into directory and returning their paths in file order. Returns
        /// null when cancelled, after deleting the files already written; any other failure also
        /// deletes them and is rethrown as a ParserException. A truncated image still yields its
        /// last segment, because end of stream only ends the scan.
        /// </summary>
        public string[] ImageToFiles(string crdPath, string directory)
        {
            VerifyPath.Directory(directory, "directory");
            VerifyPath.File(crdPath, "crdPath");

            List<string> files = new List<string>();

            try
            {
                // headerSize is the file header that is copied verbatim into every output file;
                // idSize minus 2 is the 11-byte id payload that follows each 0x01 control byte.
                const int headerSize = 256;
                const int idSize = 13;

                using (BinaryReader br = new BinaryReader(File.Open(crdPath, FileMode.Open, FileAccess.Read)))
                {
                    // Cancelled is reset before any work, so a cancel left over from an earlier
                    // call doesn't stop this one.
                    Cancelled = false;

                    byte[] fileHeader = br.ReadBytes(headerSize);

                    byte[] firstId;
                    // Finds the first 0x01 card record; without one the image can't be split, and
                    // the exception thrown here is wrapped again by the outer catch.
                    if (this.ReadUntil(br, CardState.Card, idSize - 2))
                    {
                        firstId = br.ReadBytes(idSize - 2);
                        // The scan restarts at 336, which is headerSize plus 80, so the first id
                        // record is met again in the loop; because it equals firstId it doesn't
                        // start a new file.
                        br.BaseStream.Seek(336, SeekOrigin.Begin);
                    }
                    else
                    {
                        throw new ParserException(Resources.ParseImageError, ExceptionCode.General);
                    }

                    // end is the full stream length, so the scan covers every recording in the
                    // image, not one range.
                    long end = br.BaseStream.Length;
                    int progress = 0;

                    // last marks where the segment being built starts; consecutive counts 0xFF
                    // bytes in a row so trailing fill can be cut off at the end.
                    long last = br.BaseStream.Position;
                    int consecutive = 0;

                    byte control;
                    try
                    {
                        while (br.BaseStream.Position < end)
                        {
                            control = br.ReadByte();

                            // Each card id record is compared with the id of the segment being
                            // built; a difference in any of the 11 bytes closes that segment and
                            // starts the next.
                            if (control == 0x01)
                            {
                                byte[] currentId = br.ReadBytes(idSize - 2);

                                if (firstId[0] != currentId[0] || firstId[1] != currentId[1] || firstId[2] != currentId[2]
                                    || firstId[3] != currentId[3] || firstId[4] != currentId[4] || firstId[5] != currentId[5]
                                    || firstId[6] != currentId[6] || firstId[7] != currentId[7] || firstId[8] != currentId[8]
                                    || firstId[9] != currentId[9] || firstId[10] != currentId[10])
                                {
                                    // current is the offset of the 0x01 byte that begins the new
                                    // id, so the closed segment runs from last up to it. Example:
                                    // last 336 and Position 1012 after the id give current 1000,
                                    // so 664 bytes are copied.
                                    long current = br.BaseStream.Position - 1 - (idSize - 2);
                                        // subtract 1 for 0x01, 11 for id
                                    br.BaseStream.Seek(last, SeekOrigin.Begin);
                                    // The copy leaves the reader at current, so the loop reads
                                    // this 0x01 record again, finds it equal to the new firstId
                                    // and moves on without splitting twice.
                                    files.Add(this.ImageFile(br, fileHeader, firstId, current - last, directory));
                                    last = br.BaseStream.Position;
                                    firstId = currentId;
                                }

                                // Any id record, changed or not, ends a run of 0xFF bytes.
                                consecutive = 0;
                            }
                            else if (control == 0xFF)
                            {
                                // A run of more than 256 0xFF bytes stops the scan; the count is
                                // subtracted afterwards so that run isn't copied into the last
                                // file.
                                consecutive++;

                                    // 256 (for a chunk of 256 0x00 bytes) prevents the case where small records result in a concatenated
                                    // file with incorrect INFO segments
                                if (consecutive > 256)
                                {
                                    break;
                                }
                            }
                            else
                            {
                                // Any other control byte ends the 0xFF run, and SyncUp skips that
                                // record's payload so the next read lands on a control byte.
                                consecutive = 0;
                                this.SyncUp(br, control);
                            }

                            // Progress is the percent of the whole image consumed; an event fires
                            // only when the whole percent rises, so each percent is reported once.
                            int newProgress = (int) (br.BaseStream.Position/(double) end*100);
                            if (newProgress > progress)
                            {
                                progress = newProgress;
                                RaiseImageToFilesProgressEvent(progress);
                            }

                            // DoEvents lets pending window messages run, so a handler on the UI
                            // thread can set Cancelled while the scan is in progress.
                            Application.DoEvents();
                            if (Cancelled)
                            {
                                // On cancel, the files written so far are deleted and null is
                                // returned instead of a partial list.
                                files.ForEach(File.Delete);
                                files.Clear();
                                return null;
                            }
                        }
                    }

                    catch (EndOfStreamException)
                    {
                    }

                    // termination drops the trailing 0xFF run so the last file ends at the last
                    // real record. Example: a break at Position 5000 with consecutive 257 gives
                    // termination 4743.
                    long termination = (br.BaseStream.Position - consecutive);
                    br.BaseStream.Seek(last, SeekOrigin.Begin);
                    // The last segment is written whether the loop reached the end, broke on the
                    // 0xFF run or stopped on an EndOfStreamException.
                    files.Add(this.ImageFile(br, fileHeader, firstId, termination - last, directory));

                    br.Close();
                }

                // Cancel is checked once more after the reader is closed, so a cancel that arrives
                // during the final write also discards all output.
                Application.DoEvents();
                if (Cancelled)
                {
                    files.ForEach(File.Delete);
                    files.Clear();
                    return null;
                }

                RaiseImageToFilesProgressEvent(100);

                return files.ToArray();
            }

            catch (Exception e)
            {
                // Files already written are deleted before rethrowing, so a failure leaves no
                // partial output in directory.
                files.ForEach(File.Delete);
                throw new ParserException(Resources.ParseImageError, e);
            }
        }

        /// <summary>
        /// Convenience overload that passes a fresh ParseResults to the full overload.
        /// </summary>
        public override void ParseInfo(string filePath, long dataStart, long dataLength, out IDefibConfig config,
                                       out string runNumber, out string lastName, out string firstName)
        {
            ParseResults results = new ParseResults();
            this.ParseInfo(filePath, dataStart, dataLength, out config, out runNumber, out lastName, out firstName,
                           ref results);
        }

        /// <summary>
        /// Reads one recording from the range given by dataStart and dataLength and fills config
        /// with start date, start time, serial number, software and run length in whole seconds.
        /// Only ECG_DATA and TIME_INFO records are interpreted, because their timing alone gives
        /// the length; the name and run number outputs are set to empty strings. Errors other than
        /// end of stream are wrapped in ParserException.
        /// </summary>
        public override void ParseInfo(string filePath, long dataStart, long dataLength, out IDefibConfig config,
                                       out string runNumber, out string lastName, out string firstName,
                                       ref ParseResults parseResults)
        {
            VerifyPath.File(filePath, "filePath");

            try
            {
                Cancelled = false;

                config = new DefibConfig {Model = Model};
                runNumber = string.Empty;
                lastName = string.Empty;
                firstName = string.Empty;

                const int headerSize = 256;
                const int headerInfoSize = 80;
                const int idSize = 13;

                double runTime = 0;

                try
                {
                    using (FileStream file = File.Open(filePath, FileMode.Open, FileAccess.Read))
                    {
                        // Positions the file past the 256-byte header and the 80-byte header info
                        // of this recording before the bounded reader is built over dataStart and
                        // dataLength.
                        file.Seek(dataStart + headerSize + headerInfoSize, SeekOrigin.Begin);
                        BoundedBinaryReader reader = new BoundedBinaryReader(file, dataStart, dataLength);

                        int analysisCount = 0;
                        // lastTime holds the six BCD time bytes (seconds, minutes, hours, day,
                        // month, year) of the latest time reference; ParseId seeds it from the
                        // card id and ReadContinue replaces it at each TIME_INFO record.
                        byte[] lastTime = new byte[6];

                        if (this.ReadUntil(reader, CardState.Card, idSize - 2))
                        {
                            int ticks;
                            string serialNumber;
                            string software;
                            DateTime time;
                            // ParseId consumes the 11-byte id and fills lastTime; when the card
                            // type isn't 1, the time it returns comes from the first following
                            // TIME_INFO record (see GetDateFromId).
                            ParseId(reader, lastTime, out ticks, out serialNumber, out software, out time);
                            config.Date = time.ToString("MM/dd/yyyy");
                            config.Time = time.ToString("HH:mm:ss");
                            config.SerialNumber = serialNumber;
                            config.Software = software;

                            reader.BaseStream.Seek(336, SeekOrigin.Begin);
                        }
                        else
                        {
                            throw new ParserException(Resources.ParseInfoError, ExceptionCode.UnknownDataFormat);
                        }

                        // Pre-scan: ReadTo counts ECG blocks before the first TIME_INFO, then
                        // ReadContinue, seeing runTime 0, sets runTime to (9 × seconds since the
                        // id time − that count) × 104.167. Example: 2 s and 5 blocks give (18 − 5)
                        // × 104.167 = 1354.171 ms.
                        if (this.ReadTo(reader, ref analysisCount))
                        {
                            this.ReadContinue(reader, ref runTime, ref lastTime, ref analysisCount);
                        }

                        // The main pass rescans from 336 starting at that offset, so the first
                        // TIME_INFO is reached at 9 × the seconds difference blocks: 1354.171 + 5
                        // × 104.167 = 1875.006 ms. That record then matches lastTime, a difference
                        // of 0, so ReadContinue only resets the count.
                        reader.BaseStream.Seek(336, SeekOrigin.Begin);
                        long end = (dataStart + dataLength);
                        int progress = 0;

                        // A record cut off by the end of stream raises EndOfStreamException, which
                        // ends parsing with what has been counted so far.
                        while (reader.BaseStream.Position < end)
                        {
                            byte control = reader.ReadByte();

                            switch (control)
                            {
                                case 0x03: // ECG_DATA Event
                                    // Each ECG_DATA block counts as 104.167 ms of recording, the
                                    // same as 25 samples at 4.1667 ms in ParseEcgData; SyncUp then
                                    // skips its payload.
                                    runTime += 104.167;
                                    analysisCount++;
                                    this.SyncUp(reader, control);
                                    break;

                                case 0x0E: // TIME_INFO Event
                                    // Each TIME_INFO record corrects runTime against the device
                                    // clock and resets the block count.
                                    this.ReadContinue(reader, ref runTime, ref lastTime, ref analysisCount);
                                    break;

                                default:
                                    this.SyncUp(reader, control);
                                    break;
                            }

                            int newProgress = (int) ((double) reader.BaseStream.Position/end*100);
                            if (newProgress > progress)
                            {
                                progress = newProgress;
                                RaiseParseInfoProgressEvent(progress);
                            }

                            Application.DoEvents();
                            // On cancel the strings are cleared and the loop stops; the code after
                            // the loop still runs.
                            if (Cancelled)
                            {
                                config.Date = string.Empty;
                                config.Time = string.Empty;
                                config.Length = 0;
                                lastName = string.Empty;
                                firstName = string.Empty;
                                runNumber = string.Empty;
                                break;
                            }
                        }

                        file.Close();
                    }
                }

                catch (EndOfStreamException)
                {
                }

                // Length is the run time in whole seconds, rounded up: 1875.006 ms gives 2.
                config.Length = (int) Math.Ceiling(runTime/1000);

                // 100 is reported after the loop even when it ended early or on end of stream.
                RaiseParseInfoProgressEvent(100);
            }

            catch (Exception e)
            {
                throw new ParserException(Resources.ParseInfoError, e);
            }
        }

        /// <summary>
        /// Makes the same passes as ParseInfo, but also decodes the event and vitals records into
        /// events and heart-rate vitals, each stamped with the runTime in effect when its record is
        /// read. The event list starts with a card event, preceded by a cold-start power-on event
        /// when the card type is 1. Both arrays come back empty if the parse is cancelled.
        /// </summary>
        public override void ParseCase(string filePath,
                                       long dataStart,
                                       long dataLength,
                                       out IDefibConfig config,
                                       out string runNumber,
                                       out string lastName,
                                       out string firstName,
                                       out IEvent[] events,
                                       out IVital[] vitals)
        {
            VerifyPath.File(filePath, "filePath");

            try
            {
                Cancelled = false;
                runNumber = String.Empty;
                lastName = String.Empty;
                firstName = String.Empty;

                config = new DefibConfig {Model = Model};
                // Empty arrays are set up front so the outputs aren't null if the scan adds
                // nothing.
                events = new IEvent[] {};
                vitals = new IVital[] {};

                const int headerSize = 256;
                const int headerInfoSize = 80;
                const int idSize = 13;

                double runTime = 0;

                // e and v collect results during the scan and become the out arrays only after it
                // ends.
                List<IEvent> e = new List<IEvent>();
                List<IVital> v = new List<IVital>();

                try
                {
                    using (FileStream file = File.Open(filePath, FileMode.Open, FileAccess.Read))
                    {
                        file.Seek(dataStart + headerSize + headerInfoSize, SeekOrigin.Begin);
                        BoundedBinaryReader reader = new BoundedBinaryReader(file, dataStart, dataLength);

                        int analysisCount = 0;
                        byte[] lastTime = new byte[6];

                        // cardType is id byte 0; it decides whether a power-on event is added
                        // below.
                        int cardType;

                        if (this.ReadUntil(reader, CardState.Card, idSize - 2))
                        {
                            string serialNumber;
                            string software;
                            DateTime time;
                            ParseId(reader, lastTime, out cardType, out serialNumber, out software, out time);
                            config.Date = time.ToString("MM/dd/yyyy");
                            config.Time = time.ToString("HH:mm:ss");
                            config.SerialNumber = serialNumber;
                            config.Software = software;

                            reader.BaseStream.Seek(336, SeekOrigin.Begin);
                        }
                        else
                        {
                            throw new ParserException(Resources.ParseCaseError, ExceptionCode.UnknownDataFormat);
                        }

                        if (this.ReadTo(reader, ref analysisCount))
                        {
                            this.ReadContinue(reader, ref runTime, ref lastTime, ref analysisCount);
                        }

                        reader.BaseStream.Seek(336, SeekOrigin.Begin);

                        // Card type 1 is recorded as a cold start at time 0; the card event always
                        // follows at 0 seconds and 1 millisecond.
                        if (1 == cardType)
                        {
                            e.Add(new EventPowerOn(0, 0, PowerUpType.ColdStart));
                        }

                        e.Add(new EventCard(0, 1, cardType));

                        // impedanceSynced and impedanceFault carry the sync and fault state from
                        // one SYS_STATUS record to the next; shocks counts delivered shocks so
                        // each shock event gets its number.
                        bool impedanceSynced = false;
                        bool impedanceFault = false;
                        short shocks = 0;

                        long end = (dataStart + dataLength);
                        int progress = 0;

                        while (reader.BaseStream.Position < end)
                        {
                            byte control = reader.ReadByte();

                            // Known controls go to a reader that consumes the payload itself, with
                            // the reader positioned just after the control byte; anything else
                            // goes to SyncUp, which only skips it.
                            switch (control)
                            {
                                case 0x03: // ECG_DATA Event
                                    runTime += 104.167;
                                    analysisCount++;
                                    this.SyncUp(reader, control);
                                    break;

                                case 0x04: // LEAD_MODE Event
                                    ReadLeadMode(reader, runTime, e);
                                    break;

                                case 0x05: // GAIN_SETTING Event
                                    ReadGain(reader, runTime, e);
                                    break;

                                case 0x06: // IMPEDANCE Event
                                    this.ReadImpedance(reader, runTime, ref shocks, e);
                                    break;

                                case 0x08: // SYS_STATUS Event
                                    this.ReadSystemState(reader, runTime, ref impedanceSynced, ref impedanceFault, e);
                                    break;

                                case 0x07: // SYS_MODE Event
                                    ReadSystemMode(reader, runTime, e);
                                    break;

                                case 0x09: // PADDLE_TYPE Event
                                    ReadPaddleType(reader, runTime, e);
                                    break;

                                case 0x0A: // ANALYSIS_EVT Event
                                    this.ReadAnalysisEvent(reader, runTime, e);
                                    break;

                                case 0x0B: // BARCODE Event
                                    ReadBarCode(reader, runTime, e);
                                    break;

                                case 0x0C: // VITALS INFO Event
                                    // A vitals record adds a heart-rate vital and, on a limit
                                    // alarm, an alarm event as well.
                                    this.ReadVitalsInfo(reader, runTime, v, e);
                                    break;

                                case 0x0D: // PACE_STATUS Event
                                    ReadPace(reader, runTime, e);
                                    break;

                                case 0x0E: // TIME_INFO Event
                                    this.ReadContinue(reader, ref runTime, ref lastTime, ref analysisCount);
                                    break;

                                default:
                                    this.SyncUp(reader, control);
                                    break;
                            }

                            int newProgress = (int) ((double) reader.BaseStream.Position/end*100);
                            if (newProgress > progress)
                            {
                                progress = newProgress;
                                RaiseParseCaseProgressEvent(progress);
                            }

                            Application.DoEvents();
                            if (Cancelled)
                            {
                                config.Date = string.Empty;
                                config.Time = string.Empty;
                                config.Length = 0;
                                lastName = string.Empty;
                                firstName = string.Empty;
                                runNumber = string.Empty;
                                e.Clear();
                                v.Clear();
                                break;
                            }
                        }

                        file.Close();
                    }
                }

                catch (EndOfStreamException)
                {
                }

                // Length is computed from runTime after the scan, as whole seconds rounded up.
                config.Length = (int) Math.Ceiling(runTime/1000);
                events = e.ToArray();
                vitals = v.ToArray();
            }

            catch (Exception e)
            {
                throw new ParserException(Resources.ParseCaseError, e);
            }
        }

        /// <summary>
        /// Decodes the ECG samples of one recording into DataSampleEcg values, using the same id
        /// lookup, pre-scan and TIME_INFO correction as ParseInfo. Here runTime advances per sample
        /// inside ParseEcgData instead of per block. SYS_STATUS records are tracked only for the
        /// sync flag, which marks samples taken in charge mode; all other records are skipped.
        /// </summary>
        public override void ParseWaveforms(string filePath, int dataStart, int dataLength, out IDefibConfig config,
                                            out IEcgData[] ecg, out string audioFile)
        {
            VerifyPath.File(filePath, "filePath");

            try
            {
                audioFile = string.Empty;
                config = new DefibConfig {Model = Model};
                ecg = new IEcgData[] {};

                const int headerSize = 256;
                const int headerInfoSize = 80;
                const int idSize = 13;

                double runTime = 0;

                // Reserves room for 225280 samples so the list has to grow less often.
                List<IEcgData> data = new List<IEcgData>(225280);

                try
                {
                    using (FileStream file = File.Open(filePath, FileMode.Open, FileAccess.Read))
                    {
                        file.Seek(dataStart + headerSize + headerInfoSize, SeekOrigin.Begin);
                        BoundedBinaryReader reader = new BoundedBinaryReader(file, dataStart, dataLength);

                        int analysisCount = 0;
                        byte[] lastTime = new byte[6];

                        if (this.ReadUntil(reader, CardState.Card, idSize - 2))
                        {
                            int cardType;
                            string serialNumber;
                            string software;
                            DateTime time;
                            ParseId(reader, lastTime, out cardType, out serialNumber, out software, out time);
                            // Recorded takes the DateTime itself, whereas ParseInfo and ParseCase
                            // store it as MM/dd/yyyy and HH:mm:ss strings.
                            config.Recorded = time;
                            config.SerialNumber = serialNumber;
                            config.Software = software;

                            reader.BaseStream.Seek(336, SeekOrigin.Begin);
                        }
                        else
                        {
                            throw new ParserException(Resources.ParseWaveError, ExceptionCode.UnknownDataFormat);
                        }

                        if (this.ReadTo(reader, ref analysisCount))
                        {
                            this.ReadContinue(reader, ref runTime, ref lastTime, ref analysisCount);
                        }

                        reader.BaseStream.Seek(336, SeekOrigin.Begin);
                        // impedanceSynced feeds the charge-mode flag of each decoded sample.
                        bool impedanceSynced = false,
                             impedanceFault = false;
                        long end = (dataStart + dataLength);
                        int progress = 0;

                        while (reader.BaseStream.Position < end)
                        {
                            byte control = reader.ReadByte();

                            switch (control)
                            {
                                case 0x03: // ECG_DATA Event
                                    // ParseEcgData advances runTime by 4.1667 ms per decoded
                                    // sample; analysisCount still counts the block so ReadContinue
                                    // can weigh it against the elapsed seconds.
                                    ParseEcgData(reader, ref runTime, impedanceSynced, data);
                                    analysisCount++;
                                    break;

                                case 0x08: // SYS_STATUS Event
                                    // Tracks the same sync flag that ReadSystemState uses, without
                                    // creating events.
                                    ReadImpedanceSync(reader, ref impedanceSynced, ref impedanceFault);
                                    break;

                                case 0x0E: // TIME_INFO Event
                                    this.ReadContinue(reader, ref runTime, ref lastTime, ref analysisCount);
                                    break;

                                default:
                                    this.SyncUp(reader, control);
                                    break;
                            }

                            int newProgress = (int) ((double) reader.BaseStream.Position/end*100);
                            if (newProgress > progress)
                            {
                                progress = newProgress;
                                RaiseParseWaveformsProgressEvent(progress);
                            }

                            Application.DoEvents();
                            if (Cancelled)
                            {
                                config.Date = string.Empty;
                                config.Time = string.Empty;
                                config.Length = 0;
                                audioFile = string.Empty;
                                data.Clear();
                                break;
                            }
                        }

                        file.Close();
                    }
                }

                catch (EndOfStreamException)
                {
                }

                config.Length = (int) Math.Ceiling(runTime/1000);
                // Samples are returned in the order read, each with the runTime it was read at.
                ecg = data.ToArray();
            }

            catch (Exception e)
            {
                throw new ParserException(Resources.ParseWaveError, e);
            }
        }

        /// <summary>
        /// Skips one record whose control byte has just been read, leaving the reader on the next
        /// control byte. Fixed-length controls skip their known payload size, filler and sync bytes
        /// go to the base sync handling, and any other control, including 0x02 and 0x03, reads a
        /// length byte and skips that many bytes. Example: 0x03 followed by 0x32 skips 50 bytes.
        /// </summary>
        private void SyncUp(BinaryReader reader, byte control)
        {
            long bytes;
            switch (control)
            {
                case 0x00: // NOP Observed
                    // ignore NOP
                    return;

                case 0xFF: // sync byte
                    this.SyncUp(reader);
                    return;

                // These four values are taken as the start of a sync pattern and consumed by
                // ConsumeSyncBytes rather than skipped by length.
                case 0x5A: // sync bytes
                case 0xAA:
                case 0xF3:
                case 0xF5:
                    this.ConsumeSyncBytes(reader);
                    return;

                // The fixed sizes below count payload bytes after the control byte; they match
                // what the Read methods consume, such as 3 for vitals, 2 for pace and 6 for time.
                case 0x01:
                    bytes = 11; // CARD_ID Event
                    break;

                case 0x04:
                    bytes = 1; // LEAD_MODE Event
                    break;

                case 0x05:
                    bytes = 1; // GAIN Event
                    break;

                case 0x06:
                    bytes = 1; // IMPEDANCE Event
                    break;

                case 0x07:
                    bytes = 1; // SYS_MODE Event
                    break;

                case 0x08:
                    bytes = 1; // SYS_STATUS Event
                    break;

                case 0x09:
                    bytes = 1; // PADDLE_TYPE Event
                    break;

                case 0x0A:
                    bytes = 1; // ANALYSIS_EVT Event
                    break;

                case 0x0B:
                    bytes = 1; // BARCODE Event
                    break;

                case 0x0C:
                    bytes = 3; // VITALS_DATA Event
                    break;

                case 0x0D:
                    bytes = 2; // PACE_STATUS Event
                    break;

                case 0x0E:
                    bytes = 6; // TIME Event
                    break;

                case 0x0F:
                    bytes = 14; // MFE adtnl data
                    break;

                default:
                    // Unlisted controls carry their payload length in the next byte.
                    byte peek = reader.ReadByte();

                        // if payload length byte contains an illegal valued, think that we may have synched up on sync bytes
                    if (0xFF == peek || peek == 0)
                    {
                        this.SyncUp(reader);
                        return;
                    }

                    // Example: control 0x02 with length byte 5 skips 6 bytes; any other unlisted
                    // control with 5 skips 5.
                    bytes = peek;

                        // for 0x02 events, assume 1 more than the payload length
                    if (0x02 == control)
                    {
                        bytes++;
                    }
                    break;
            }

            // Only lengths above 80, which only the length-byte path can produce, are checked with
            // IsCorrupt; a positive result leaves the reader where it is instead of jumping over
            // the bytes.
            if (bytes > 80 && IsCorrupt(reader, bytes))
            {
                return; // didn't read the event properly, collided with a sync message
            }

            reader.BaseStream.Seek(bytes, SeekOrigin.Current);
        }

        /// <summary>
        /// Advances to a byte equal to control whose following remaining bytes IsCorrupt accepts,
        /// passing every other byte to SyncUp so payloads are skipped rather than searched. Returns
        /// true with the reader just after that control byte, or false when the end is reached
        /// first.
        /// </summary>
        private bool ReadUntil(BinaryReader reader, CardState control, long remaining)
        {
            try
            {
                // position grows by one per control byte only; bytes skipped by SyncUp aren't
                // added, and an end of stream during a skip returns false through the catch.
                long position = reader.BaseStream.Position;
                long end = reader.BaseStream.Length;

                while (position < end)
                {
                    byte peek = reader.ReadByte();
                    position++;

                    if ((byte) control == peek)
                    {
                        if (IsCorrupt(reader, remaining))
                        {
                            continue; // loop again inner-loop
                        }

                        return true; // found a control of data
                    }

                    this.SyncUp(reader, peek);
                }

                return false;
            }

            catch (EndOfStreamException)
            {
                return false;
            }
        }

        /// <summary>
        /// Writes one output file: the saved 256-byte header, 20 copies of the inherited Sync
        /// bytes, then events bytes copied from the reader's current position. FileMode.Create
        /// replaces an existing file of the same name. Returns the full path of the file.
        /// </summary>
        private string ImageFile(BinaryReader reader, byte[] fileHeader, byte[] id, long events, string directory)
        {
            VerifyPath.Directory(directory, "directory");

            const int size = 1024;

            // The file name uses id bytes 1 and 2, joined as "a.b". Example: 3 and 7 give "3.7".
            string hw = string.Format("{0}.{1}", id[1], id[2]);

            // GetDateFromId may read ahead to find a TIME_INFO record but puts the reader back, so
            // the copy below still starts at the segment start.
            DateTime timestamp = this.GetDateFromId(reader, id);
            string simulator = string.Format("{0}_{1}.CRD", timestamp.ToString("yyyy.MM.dd_HH.mm.ss"), hw);
            string fileName = Path.Combine(directory, simulator);

            using (FileStream writer = File.Open(fileName, FileMode.Create, FileAccess.Write))
            {
                writer.Write(fileHeader, 0, fileHeader.Length);

                for (int i = 0; i < 20; i++)
                {
                    writer.Write(Sync, 0, Sync.Length);
                }

                byte[] bytes = new byte[size];

                while (events > 0)
                {
                    // Each pass copies at most 1024 bytes while events counts down to 0. Example:
                    // 2500 bytes are copied as 1024, 1024 and 452.
                    int length = events > size ? size : (int) events;
                    reader.BaseStream.Read(bytes, 0, length);
                    writer.Write(bytes, 0, length);
                    events -= length;
                }

                writer.Close();
            }

            return fileName;
        }

        /// <summary>
        /// Builds a time from BCD id bytes 8 (year), 7 (month), 6 (day), 5 (hour), 4 (minute) and 3
        /// (second). When id byte 0 isn't 0x01 the time is first shifted by that byte in seconds,
        /// then replaced by the first following TIME_INFO time minus one second if one is found;
        /// the reader is returned to its starting position in that case.
        /// </summary>
        private DateTime GetDateFromId(BinaryReader reader, byte[] id)
        {
            byte[] bytes;

            short year = ToSingleDigit(id[8]);
            // Two-digit years below 90 map to 20xx, the rest to 19xx. Example: byte 0x07 gives
            // 2007 and 0x95 gives 1995.
            year = (short) (year < 90 ? year + 2000 : year + 1900);
            DateTime time = new DateTime(year, ToSingleDigit(id[7]), ToSingleDigit(id[6]), ToSingleDigit(id[5]),
                                         ToSingleDigit(id[4]), ToSingleDigit(id[3]), 0);

            if (id[0] != 0x01)
            {
                // start is saved so the look-ahead scan below doesn't move the reader for the
                // caller.
                long start = reader.BaseStream.Position;
                time = time.AddSeconds(id[0]);

                try
                {
                    long end = reader.BaseStream.Length;
                    long read = reader.BaseStream.Position;
                    while (read < end)
                    {
                        byte control = reader.ReadByte();
                        read++;
                        // An id record's 11 bytes are read so they aren't mistaken for control
                        // bytes; the scan goes on whether or not they match.
                        if (0x01 == control)
                        {
                            bytes = reader.ReadBytes(11);

                            if (id[0] != bytes[0] || id[1] != bytes[1] || id[2] != bytes[2] || id[3] != bytes[3]
                                || id[4] != bytes[4] || id[5] != bytes[5] || id[6] != bytes[6]
                                || id[7] != bytes[7] || id[8] != bytes[8] || id[9] != bytes[9]
                                || id[10] != bytes[10])
                            {
                                continue; // not where the 0x00's came from, continue main-loop
                            }

                            continue; // found the sync bytes to read the id, continue main-loop
                        }

                        // The six TIME_INFO bytes use the same field order as id bytes 3 to 8,
                        // seconds first and year last.
                        if (0x0E == control)
                        {
                            bytes = reader.ReadBytes(6);

                            year = ToSingleDigit(bytes[5]);
                            year = (short) (year < 90 ? year + 2000 : year + 1900);
                            time = new DateTime(year, ToSingleDigit(bytes[4]), ToSingleDigit(bytes[3]), ToSingleDigit(bytes[2]),
                                                ToSingleDigit(bytes[1]), ToSingleDigit(bytes[0]), 0);

                            time = time.AddSeconds(-1); // because the timestamp of the info is the next segment's
                            // The first TIME_INFO after the id is the one that counts.
                            break; // done, exit main-loop
                        }

                        this.SyncUp(reader, control);
                    }
                }

                catch (EndOfStreamException)
                {
                }

                // Seeking by start − Position from the current spot returns the reader to start,
                // including after an end-of-stream exception.
                reader.BaseStream.Seek(start - reader.BaseStream.Position, SeekOrigin.Current);
            }

            return time;
        }

        /// <summary>
        /// Counts ECG_DATA records in count until the first TIME_INFO control byte and returns true
        /// with the reader on that record's 6-byte payload, ready for ReadContinue. Returns false
        /// if the end comes first, so the caller skips the pre-scan correction.
        /// </summary>
        private bool ReadTo(BinaryReader reader, ref int count)
        {
            try
            {
                long end = reader.BaseStream.Length;
                long position = reader.BaseStream.Position;

                while (position < end)
                {
                    byte control = reader.ReadByte();
                    position++;

                    switch (control)
                    {
                        case 0x03: // ECG_DATA Event
                            count++;
                            this.SyncUp(reader, control);
                            break;

                        case 0x0E: // TIME_INFO Event
                            return true; // in our <16 second implementation, we don't need more than one time_info segment

                        default: // some other event, sync up the the odd # of bytes
                            this.SyncUp(reader, control);
                            break;
                    }
                }

                return false;
            }

            catch (EndOfStreamException)
            {
                return false;
            }
        }

        /// <summary>
        /// Reads one TIME_INFO payload and sets runTime so the interval since the previous time
        /// reference holds 9 ECG blocks of 104.167 ms per elapsed second, given that samples blocks
        /// were already added. The correction applies when runTime is still 0, no blocks were
        /// counted, or the clock moved 2 s or more. If IsCorrupt rejects the payload, latest and
        /// samples are left unchanged.
        /// </summary>
        private void ReadContinue(BinaryReader reader, ref double runTime, ref byte[] latest, ref int samples)
        {
            const int payLoad = 6; // how many bytes to skip

            if (IsCorrupt(reader, payLoad))
            {
                return; // should be exactly where we left off
            }

            byte[] bytes = reader.ReadBytes(payLoad);
            int difference = GetDifferenceSeconds(latest, bytes);
            latest = bytes;

            if ((int) runTime == 0 || samples == 0 || (difference == 2 && samples > 16 && samples < 19) || difference >= 2)
            {
                // Example: a difference of 3 s after 20 blocks adds (27 − 20) × 104.167 = 729.169
                // ms; after 30 blocks it subtracts 312.501 ms.
                runTime += (9*difference - samples)*104.167;
            }

            samples = 0; // reset the sample count
        }

        /// <summary>
        /// Converts both six-byte BCD times to DateTime and returns the whole seconds from latest
        /// to current, truncated, and negative if current is earlier. Years above 90 map to 19xx,
        /// the rest to 20xx. An out-of-range field such as month 0 makes the DateTime constructor
        /// throw, which the parse methods' outer catch wraps in ParserException.
        /// </summary>
        private static int GetDifferenceSeconds(byte[] latest, byte[] current)
        {
            short year = ToSingleDigit(latest[5]);
            DateTime from = new DateTime(year > 90 ? year + 1900 : year + 2000, ToSingleDigit(latest[4]),
                                         ToSingleDigit(latest[3]), ToSingleDigit(latest[2]), ToSingleDigit(latest[1]),
                                         ToSingleDigit(latest[0]));

            short year2 = ToSingleDigit(current[5]);
            DateTime to = new DateTime(year2 > 90 ? year2 + 1900 : year2 + 2000, ToSingleDigit(current[4]),
                                       ToSingleDigit(current[3]), ToSingleDigit(current[2]), ToSingleDigit(current[1]),
                                       ToSingleDigit(current[0]));

            return (int) ((to - from).TotalSeconds);
        }

        /// <summary>
        /// Reads one ECG_DATA payload: a length byte, then pairs of signed sample and status bytes.
        /// Each sample is stamped with runTime as seconds and milliseconds, then runTime advances
        /// 4.1667 ms, so a 50-byte payload gives 25 samples and 104.17 ms. If IsCorrupt rejects the
        /// payload, nothing is read and runTime stays put.
        /// </summary>
        private void ParseEcgData(BinaryReader reader, ref double runTime, bool synced, ICollection<IEcgData> data)
        {
            byte count = reader.ReadByte(); // sample count

            if (IsCorrupt(reader, count))
            {
                return; // collided with sync, don't parse the data
            }

            while (count > 0)
            {
                // read one sample out of the payload
                short a2d = reader.ReadByte();
                count--;
                // The raw byte is read as signed 8-bit: 200 becomes −56, which the scaling by 128
                // turns into −7168.
                if (a2d > 127)
                {
                    a2d -= 256;
                }

                byte status = reader.ReadByte();
                count--;

                // preamp needs status bit 0x40 set and bit 0x04 clear, and its inverse is passed
                // on: 0x40 passes false, 0x44 passes true. Charge mode needs bit 0x80 and the sync
                // state from SYS_STATUS.
                bool preamp = ((status & 0x40) == 0x40) && !((status & 0x04) == 0x04);
                bool chargeMode = ((status & 0x80) == 0x80) && synced;

                data.Add(
                    new DataSampleEcg((int) (runTime/1000), (int) (runTime%1000), (short) (a2d*128), !preamp, chargeMode, false, false, PacerDetectionTypes.None, LeadType.MFE, GainSetting.One));

                runTime += 4.1667;
            }
        }

        /// <summary>
        /// Decodes a two-digit BCD byte, high nibble tens and low nibble units: 0x59 gives 59.
        /// Nibbles above 9 aren't rejected, so 0x1A gives 20.
        /// </summary>
        private static short ToSingleDigit(byte hex)
        {
            return (short) ((hex & 0x0F) + 10*((hex & 0xF0) >> 4));
        }

        /// <summary>
        /// Turns one SYS_STATUS byte into events, testing bits in a fixed order: 0x40 (fault) wins
        /// over 0x10 (sync), which wins over 0x80 (analysis). A fault event is added only when
        /// faulted was false and a sync-off event only when synced was true; the two ref flags
        /// carry this state between calls. Example: 0x50 is handled as a fault and its sync bit is
        /// ignored.
        /// </summary>
        private void ReadSystemState(BinaryReader reader, double runTime, ref bool synced, ref bool faulted, ICollection<IEvent> events)
        {
            // 1 byte event payload

            if (IsCorrupt(reader, 1))
            {
                return; // collided with sync, don't parse the data
            }

            byte payload = reader.ReadByte();
            if ((payload & 0x40) == 0x40)
            {
                if (!faulted)
                {
                    events.Add(new EventImpedanceFault((int) (runTime/1000), (int) (runTime%1000), true,
                                                       ImpedanceFaultSource.Pads));
                    faulted = true;
                }

                if (synced)
                {
                    events.Add(new EventSyncMode((int) (runTime/1000), (int) (runTime%1000), false));
                    synced = false;
                }
            }

                // SYNC Flag in bit 5
            else if ((payload & 0x10) == 0x10)
            {
                events.Add(new EventSyncMode((int) (runTime/1000), (int) (runTime%1000), true));
                synced = true;
            }

                // ANALYSIS State also reported in 0x0A Event
            else if ((payload & 0x80) == 0x80)
            {
                // Analysis start clears the fault state, so the next fault byte produces a new
                // fault event.
                events.Add(new Event((int) (runTime/1000), (int) (runTime%1000), EventType.AnalysisStarted, null));
                faulted = false;
                if (synced)
                {
                    events.Add(new EventSyncMode((int) (runTime/1000), (int) (runTime%1000), false));
                    synced = false;
                }
            }

            else
            {
                // Any other byte clears the fault state and ends sync as well.
                faulted = false;
                if (synced)
                {
                    events.Add(new EventSyncMode((int) (runTime/1000), (int) (runTime%1000), false));
                    synced = false;
                }
            }
        }

        /// <summary>
        /// Applies the same bit order and flag changes as ReadSystemState but adds no events, so
        /// waveform samples see the same sync state that ParseCase reports.
        /// </summary>
        private void ReadImpedanceSync(BinaryReader reader, ref bool synced, ref bool faulted)
        {
            // 1 byte event payload

            if (IsCorrupt(reader, 1))
            {
                return; // collided with sync, don't parse the data
            }

            byte payload = reader.ReadByte();
            if ((payload & 0x40) == 0x40)
            {
                faulted = true;

                if (synced)
                {
                    synced = false;
                }
            }

                // SYNC Flag in bit 5
            else if ((payload & 0x10) == 0x10)
            {
                synced = true;
            }

                // ANALYSIS State also reported in 0x0A Event
            else if ((payload & 0x80) == 0x80)
            {
                faulted = false;
                if (synced)
                {
                    synced = false;
                }
            }

            else
            {
                faulted = false;
                if (synced)
                {
                    synced = false;
                }
            }
        }

        /// <summary>
        /// Maps the one-byte analysis result, an ASCII letter, to an event: 's' shock advised, 'p'
        /// or 'q' no shock advised, 'L' noisy ECG, 'O' halt. Any other byte is consumed and
        /// ignored.
        /// </summary>
        private void ReadAnalysisEvent(BinaryReader reader, double runTime, ICollection<IEvent> events)
        {
            // 1 byte event payload

            if (IsCorrupt(reader, 1))
            {
                return; // collided with sync, don't parse the data
            }

            EventType type;
            switch (reader.ReadByte())
            {
                case (byte) 's':
                    type = EventType.AnalysisShockAdvised;
                    break;

                case (byte) 'p':
                case (byte) 'q':
                    type = EventType.AnalysisNoShockAdvised;
                    break;

                case (byte) 'L':
                    type = EventType.AnalysisNoisyEcg;
                    break;

                case (byte) 'O':
                    type = EventType.AnalysisHalt;
                    break;

                default:
                    return;
            }

            events.Add(new Event((int) (runTime/1000), (int) (runTime%1000), type, null));
        }

        /// <summary>
        /// The low nibble of the payload selects the defibrillator state; for 0x0F, a delivered
        /// shock, the high nibble indexes the energy table. Unlisted states are consumed without an
        /// event.
        /// </summary>
        private void ReadImpedance(BinaryReader reader, double runTime, ref short shocks, ICollection<IEvent> events)
        {
            // 1 byte event payload

            if (IsCorrupt(reader, 1))
            {
                return; // collided with sync, don't parse the data
            }

            byte payload = reader.ReadByte();
            int event_id = payload & 0x0F;

            // Sixteen entries, one per high-nibble value 0 to 15, so every payload indexes inside
            // the table.
            short[] joules = new short[] {0, 0, 0, 2, 3, 5, 7, 10, 20, 30, 50, 100, 150, 200, 300, 360};

            switch (event_id)
            {
                case 0x02: // IMPEDANCE ... IDLE STATE
                    // Here runTime is cast before dividing; for non-negative times this gives the
                    // same seconds and milliseconds as the other readers.
                    events.Add(new EventDefibState((int) runTime/1000, (int) runTime%1000, DefibState.Idle));
                    break;

                case 0x03: // IMPEDANCE_Charge STATE
                    events.Add(new EventDefibState((int) runTime/1000, (int) runTime%1000, DefibState.Charge));
                    break;

                case 0x04: // IMPEDANCE_READY STATE
                    events.Add(new EventDefibState((int) runTime/1000, (int) runTime%1000, DefibState.Ready));
                    break;

                case 0x08: // IMPEDANCE_Hold STATE
                    events.Add(new EventDefibState((int) runTime/1000, (int) runTime%1000, DefibState.Hold));
                    break;

                case 0x0F: // IMPEDANCE_SHOCK_DELIVERED STATE
                    shocks++;
                    // Example: payload 0xDF is a delivered shock with high nibble 13, giving 200
                    // J; shocks is incremented first, so the first shock is number 1.
                    short energy = joules[payload >> 4];
                    events.Add(new EventShock((int) runTime/1000, (int) runTime%1000, energy, shocks));
                    break;

                default:
                    return; // a case we don't care about
            }
        }

        /// <summary>
        /// Records the payload byte as a code marker whose text is the ButtonX resource format
        /// filled with that byte.
        /// </summary>
        private void ReadBarCode(BinaryReader reader, double runTime, ICollection<IEvent> events)
        {
            // 1 byte event payload

            if (IsCorrupt(reader, 1))
            {
                return; // collided with sync, don't parse the data
            }

            byte payload = reader.ReadByte();

            events.Add(new EventCodemarker((int) (runTime/1000), (int) (runTime%1000),
                                           String.Format(Resources.ButtonX, payload)));
        }

        /// <summary>
        /// Maps paddle bytes 0 to 3 to a paddle type and adds a paddle event; other values are
        /// consumed and ignored.
        /// </summary>
        private void ReadPaddleType(BinaryReader reader, double runTime, ICollection<IEvent> events)
        {
            // 1 byte event payload

            if (IsCorrupt(reader, 1))
            {
                return; // collided with sync, don't parse the data
            }

            byte paddle = reader.ReadByte();

            PaddleType type;
            switch (paddle)
            {
                case 0:
                    type = PaddleType.NoCable;
                    break;

                case 1:
                    type = PaddleType.CableMfPads;
                    break;

                case 2:
                    type = PaddleType.IntPadsDischarge;
                    break;

                case 3:
                    type = PaddleType.ExtPads;
                    break;

                default: // a case we don't care about
                    return;
            }

            events.Add(new EventPaddle((int) (runTime/1000), (int) (runTime%1000), type));
        }

        /// <summary>
        /// Reads a 3-byte vitals payload: a 16-bit heart rate, little-endian as BinaryReader reads
        /// it, then an alarm byte where 1 is low, 2 is high and 0 or any other value means no
        /// alarm. A heart-rate vital is always added, and an alarm event as well for low or high.
        /// </summary>
        private void ReadVitalsInfo(BinaryReader reader, double runTime, ICollection<IVital> vitals, ICollection<IEvent> events)
        {
            // 3 byte event payload

            if (IsCorrupt(reader, 3))
            {
                return; // collided with sync, don't parse the data
            }

            short heartRate = reader.ReadInt16();
            VitalAlarm alarm = VitalAlarm.None;

            switch (reader.ReadByte())
            {
                case 0:
                    alarm = VitalAlarm.None;
                    break;

                case 1:
                    alarm = VitalAlarm.Low;
                    break;

                case 2:
                    alarm = VitalAlarm.High;
                    break;
            }

            vitals.Add(new VitalHeartRate((int) (runTime/1000), (int) (runTime%1000), heartRate, alarm, HeartRateSource.Unspecified));

            // add heart rate limit events
            if (alarm == VitalAlarm.Low || alarm == VitalAlarm.High)
            {
                events.Add(new EventAlarm((int) (runTime/1000), (int) (runTime%1000), EventType.AlarmHeartRate, alarm));
            }
        }

        /// <summary>
        /// Maps lead bytes 0 to 3 to II, III, MFE and I; other values are consumed without an
        /// event.
        /// </summary>
        private void ReadLeadMode(BinaryReader reader, double runTime, ICollection<IEvent> events)
        {
            // 1 byte event payload

            if (IsCorrupt(reader, 1))
            {
                return; // collided with sync, don't parse the data
            }

            LeadType lead;
            switch (reader.ReadByte())
            {
                case 0x00:
                    lead = LeadType.II;
                    break;

                case 0x01:
                    lead = LeadType.III;
                    break;

                case 0x02:
                    lead = LeadType.MFE;
                    break;

                case 0x03:
                    lead = LeadType.I;
                    break;

                default: // an undefined lead
                    return;
            }

            events.Add(new EventLead((int) (runTime/1000), (int) (runTime%1000), lead));
        }

        /// <summary>
        /// Maps gain bytes 0 to 4 to half, one, one and a half, two and three; other values are
        /// consumed without an event.
        /// </summary>
        private void ReadGain(BinaryReader reader, double runTime, ICollection<IEvent> events)
        {
            // 1 byte event payload

            if (IsCorrupt(reader, 1))
            {
                return; // collided with sync, don't parse the data
            }

            GainSetting gain;
            switch (reader.ReadByte())
            {
                case 0x00: // 1/2 X Gain
                    gain = GainSetting.Half;
                    break;

                case 0x01: // 1X Gain
                    gain = GainSetting.One;
                    break;

                case 0x02: // 1.5X Gain
                    gain = GainSetting.OneAndAHalf;
                    break;

                case 0x03: // 2X Gain
                    gain = GainSetting.Two;
                    break;

                case 0x04: // 3X Gain
                    gain = GainSetting.Three;
                    break;

                default: // an undefined gain
                    return;
            }

            events.Add(new EventGain((int) (runTime/1000), (int) (runTime%1000), gain));
        }

        /// <summary>
        /// Maps mode bytes 0 to 5 to system modes; other values are consumed without an event.
        /// </summary>
        private void ReadSystemMode(BinaryReader reader, double runTime, ICollection<IEvent> events)
        {
            // 1 byte event payload

            if (IsCorrupt(reader, 1))
            {
                return; // collided with sync, don't parse the data
            }

            SystemMode system;
            switch (reader.ReadByte())
            {
                case 0x00: // Standby or OFF
                    system = SystemMode.StandBy;
                    break;

                case 0x01: // AED MODE
                    system = SystemMode.AutoDefib;
                    break;

                case 0x02:
                    system = SystemMode.AutoMonitor;
                    break;

                case 0x03: // ILLEGAL_PACE Mode
                    system = SystemMode.IllegalPace;
                    break;

                case 0x04: // MANUAL_DEFIB Mode
                    system = SystemMode.ManualDefib;
                    break;

                case 0x05: // PACE Mode
                    system = SystemMode.ManualPace;
                    break;

                default: // an undefined mode
                    return;
            }

            events.Add(new EventSystemMode((int) (runTime/1000), (int) (runTime%1000), system));
        }

        /// <summary>
        /// Reads the 2-byte pace payload, current then rate, and adds one event for each with the
        /// same time stamp.
        /// </summary>
        private void ReadPace(BinaryReader reader, double runTime, ICollection<IEvent> events)
        {
            // 2 byte event payload

            if (IsCorrupt(reader, 2))
            {
                return; // collided with sync, don't parse the data
            }

            byte current = reader.ReadByte();
            events.Add(new EventPaceCurrent((int) (runTime/1000), (int) (runTime%1000), current));

            byte rate = reader.ReadByte();
            events.Add(new EventPaceRate((int) (runTime/1000), (int) (runTime%1000), rate));
        }

        /// <summary>
        /// Consumes the 11-byte id after a 0x01 control byte. Byte 0 is the card type, while bytes
        /// 1 and 2 form the serial number and bytes 9 and 10 the software version, each written as
        /// "a.b" in decimal. Bytes 3 to 8, the BCD start time, are copied into idBytes as the first
        /// reference for ReadContinue, so idBytes may hold at most 8 bytes; callers pass 6.
        /// </summary>
        private void ParseId(BinaryReader reader, byte[] idBytes, out int cardType, out string serialNumber, out string software,
                             out DateTime time)
        {
            const int idSize = 13;
            byte[] id = reader.ReadBytes(idSize - 2);
            cardType = id[0];
            serialNumber = string.Format("{0}.{1}", id[1], id[2]);
            software = string.Format("{0}.{1}", id[9], id[10]);
            Array.Copy(id, 3, idBytes, 0, idBytes.Length);
            time = this.GetDateFromId(reader, id);
        }

        #region Nested type: CardState

        /// <summary>
        /// Control byte value that opens a card id record; ReadUntil searches for it.
        /// </summary>
        private enum CardState : byte
        {
            Card = 0x01
        }

        #endregion
    }
}
