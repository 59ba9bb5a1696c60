/*
 * Serves as the shared base for file parsers: derived classes implement the range-based ParseInfo,
 * ParseCase and ParseWaveforms, and this class adds whole-file overloads that check the path and
 * pass start 0 and the file length. Binary helpers scan a reader for the four-byte sync pattern AA
 * A5 5A F3, skip past runs of sync bytes, copy bytes up to the end of the next sync run, and skip
 * the unread remainder of a block. An optional DiagnosticsWriter receives formatted trace lines,
 * and a running block ordinal plus a timestamp give per-block intervals. Progress and log events
 * use lock-free add and remove, and GetEcgStatus forwards waveform progress to EcgStatusProgress
 * listeners while it runs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using RALBEREN.EvmeFen.License;
using RALBEREN.EvmeFen.Resource;
using RALBEREN.EvmeFen.Utils;

namespace RALBEREN.EvmeFen.Parser
{
    [ExcludeFromCodeCoverage]
    public abstract partial class Parser
    {
        #region - Private Members -
        /// <summary>
        /// Set to true by Cancel; GetEcgStatus resets it to false before starting a parse, so an
        /// earlier Cancel does not carry over into that call.
        /// </summary>
        protected bool Cancelled;
        /// <summary>
        /// Filled in the constructor from the result of ValidateLicense on a new License.
        /// </summary>
        protected LicenseType LicenseType;
        private DefibType _model;
        /// <summary>
        /// The sync pattern in the order that IsCorrupt and SyncUp match byte by byte;
        /// WriteDataUntilAfterNextSyncBlock only tests membership, so order does not matter there.
        /// </summary>
        protected static readonly byte[] Sync = new byte[] { 0xAA, 0xA5, 0x5A, 0xF3 };
        /// <summary>
        /// The same four values as separate constants, so ConsumeSyncBytes can use them as switch
        /// cases; they must stay equal to the entries of Sync.
        /// </summary>
        protected const byte Sync1 = 0xAA;
        protected const byte Sync2 = 0xA5;
        protected const byte Sync3 = 0x5A;
        protected const byte Sync4 = 0xF3;
        /// <summary>
        /// Backing delegates for the events below; the compare-exchange loops in each add and
        /// remove accessor replace them as a whole.
        /// </summary>
        private Log _LogInfo;
        private Progress _parseRealTimeProgress;
        private Progress _EcgStatusProgress;
        private Progress _ImageToFilesProgress;
        private Progress _ParseInfoProgress;
        private Progress _ParseCaseProgress;
        private Progress _ParseWaveformsProgress;
        /// <summary>
        /// Backing store for EncryptionKey.
        /// </summary>
        private byte[] _EncryptionKey;

        /// <summary>
        /// Running number printed as "DB #" in diagnostics lines; DiagnosticsInitialize sets it to
        /// 1 and each block-encountered call prints it, then increments it.
        /// </summary>
        internal int DiagnosticsDataBlockOrdinal { get; set; }
        /// <summary>
        /// Time of the last diagnostics write, from which the INTERVAL and elapsed-millisecond
        /// values are computed.
        /// </summary>
        internal DateTime DiagnosticsLastNow { get; set; }
        internal bool DiagnosticsIncludeElapsed { get; set; }

        /// <summary>
        /// When null, every diagnostics method skips its write; setting a writer turns tracing on,
        /// and Diagnostics reports whether one is set.
        /// </summary>
        public StreamWriter DiagnosticsWriter { get; set; }

        /// <summary>
        /// Does nothing without a writer, so ParseResults block counts are not initialised then
        /// either. Otherwise it hands the expected block ordinals (null by default) to ParseResults
        /// and restarts the ordinal at 1 and the interval clock at now. Call it before the first
        /// block is reported, or the first interval measures from an older write.
        /// </summary>
        internal void DiagnosticsInitialize(ParseResults parseResults, IEnumerable<object> dataBlocksOrdinal = null, bool includeElapsed = false)
        {
            if (DiagnosticsWriter == null)
            {
                return;
            }

            parseResults.InitializeEncounteredDataBlockCounts(dataBlocksOrdinal);
            DiagnosticsIncludeElapsed = includeElapsed;
            DiagnosticsDataBlockOrdinal = 1;
            DiagnosticsLastNow = DateTime.Now;
        }

        /// <summary>
        /// Records a numbered block with ParseResults and writes one line with the running number,
        /// the block value, the parse's elapsed seconds and the file position. dataBlockOrdinal
        /// must unbox to int for the second column or the cast throws; the L= column prints the
        /// same value through its ToString.
        /// </summary>
        internal void DiagnosticsDataBlockEncountered(object dataBlockOrdinal, long filePosition, ParseResults parseResults)
        {
            if (DiagnosticsWriter == null)
            {
                return;
            }

            parseResults.DataBlockEncountered(dataBlockOrdinal);

            // Only this branch refreshes DiagnosticsLastNow, so without elapsed output the
            // interval clock stays where it was.
            if (DiagnosticsIncludeElapsed)
            {
                DiagnosticsWriter.WriteLine("DB # {0,4}   DB {1,4} @ {2,15:0.000}    L={3,8}     FP={4,8}   INTERVAL={5,8:0}ms", DiagnosticsDataBlockOrdinal++, (int)dataBlockOrdinal, parseResults.ElapsedTime.TotalSeconds, dataBlockOrdinal, filePosition, (DateTime.Now - DiagnosticsLastNow).TotalMilliseconds);
                DiagnosticsLastNow = DateTime.Now;
            }
            else
            {
                DiagnosticsWriter.WriteLine("DB # {0,4}   DB {1,4} @ {2,15:0.000}    L={3,8}     FP={4,8}", DiagnosticsDataBlockOrdinal++, (int)dataBlockOrdinal, parseResults.ElapsedTime.TotalSeconds, dataBlockOrdinal, filePosition);
            }
        }

        /// <summary>
        /// Variant for blocks identified by text: it counts the description in ParseResults and
        /// prints it left-aligned in 26 columns, followed by the caller's info string and the
        /// length of DefibConfig. DefibConfig must therefore be non-null when diagnostics are on.
        /// </summary>
        internal void DiagnosticsDataBlockEncountered(string blockDescription, string blockInfo, ParseResults parseResults)
        {
            if (DiagnosticsWriter == null)
            {
                return;
            }

            parseResults.DataBlockEncountered(blockDescription);

            if (DiagnosticsIncludeElapsed)
            {
                DiagnosticsWriter.WriteLine("DB # {0,4}   {1,-26}   {2,15:0.000}   {3}   INTERVAL={4,8:0}ms     L={5}", DiagnosticsDataBlockOrdinal++, blockDescription, parseResults.ElapsedTime.TotalSeconds, blockInfo, (DateTime.Now - DiagnosticsLastNow).TotalMilliseconds, parseResults.DefibConfig.Length);
            }
            else
            {
                DiagnosticsWriter.WriteLine("DB # {0,4}   {1,-26}   {2,15:0.000}   {3}     L={4}", DiagnosticsDataBlockOrdinal++, blockDescription, parseResults.ElapsedTime.TotalSeconds, blockInfo, parseResults.DefibConfig.Length);
            }
            // Unlike the numbered overload, this one refreshes the clock in both branches.
            DiagnosticsLastNow = DateTime.Now;
        }

        /// <summary>
        /// Writes the summary that ParseResults builds, as is; no newline is added here.
        /// </summary>
        internal void DiagnosticsWriteSummary(ParseResults parseResults)
        {
            if (DiagnosticsWriter == null)
            {
                return;
            }

            DiagnosticsWriter.Write(parseResults.SummarizeDataBlocksEncountered());
        }

        /// <summary>
        /// In elapsed mode it prefixes the milliseconds since the last diagnostics write; for
        /// example, 12.3 ms gives "( 12ms)  text". No newline is added.
        /// </summary>
        internal void DiagnosticsWrite(string format, params object[] args)
        {
            if (DiagnosticsWriter == null)
            {
                return;
            }

            try
            {
                if (DiagnosticsIncludeElapsed)
                {
                    DiagnosticsWriter.Write("({0,3:F0}ms)  {1}", (DateTime.Now - DiagnosticsLastNow).TotalMilliseconds, string.Format(format, args));
                }
                else
                {
                    DiagnosticsWriter.Write("{0}", string.Format(format, args));
                }
            }
            catch (FormatException)
            {
                // Braces that do not match the arguments make string.Format throw, so the raw
                // format string is written instead and tracing does not stop the parse.
                DiagnosticsWriter.Write(format);
            }
            DiagnosticsLastNow = DateTime.Now;
        }

        /// <summary>
        /// Formats before any writer check, so the cost of formatting is paid even with diagnostics
        /// off. On a bad format it first writes the first line of the exception text, then writes
        /// the raw format string.
        /// </summary>
        internal void DiagnosticsWriteLine(string format, params object[] args)
        {
            string formattedString;

            try
            {
                formattedString = string.Format(format, args);
            }
            catch (FormatException ex)
            {
                DiagnosticsWrite("{0}" + Environment.NewLine, new StringReader(ex.ToString()).ReadLine());
                formattedString = format; // after the exception just dump the unformatted string
            }

            DiagnosticsWrite(formattedString + Environment.NewLine);
        }


        /// <summary>
        /// Writes with no elapsed prefix, for continuing a line that was already started; the
        /// writer's own Write(format, args) does the formatting.
        /// </summary>
        internal void DiagnosticsAppend(string format, params object[] args)
        {
            if (DiagnosticsWriter == null)
            {
                return;
            }
            DiagnosticsWriter.Write(format, args);
            DiagnosticsLastNow = DateTime.Now;
        }

        /// <summary>
        /// Formats before the null check in DiagnosticsAppend and, unlike DiagnosticsWriteLine,
        /// does not catch FormatException, so a bad format here throws to the caller.
        /// </summary>
        internal void DiagnosticsAppendLine(string format, params object[] args)
        {
            DiagnosticsAppend(string.Format(format, args) + Environment.NewLine);
        }

        /// <summary>
        /// Callers can test this before building arguments, since the *Line methods format even
        /// when no writer is set.
        /// </summary>
        internal bool Diagnostics { get { return DiagnosticsWriter != null; } }
        #endregion - Private Members -

        /// <summary>
        /// Each new parser starts with model Unknown and validates the license once per
        /// construction; the protected Model setter lets derived classes change the model.
        /// </summary>
        protected Parser()
        {
            Model = DefibType.Unknown;

            LicenseType = new License.License().ValidateLicense();
        }

        #region - Public Methods -

        /// <summary>
        /// Range-based entry points that derived parsers implement. dataStart and dataLength are
        /// long for ParseInfo and ParseCase but int for ParseWaveforms, and the whole-file
        /// overloads below call these with start 0 and the file length.
        /// </summary>
        public abstract void ParseInfo(string filePath, long dataStart, long dataLength, out IDefibConfig config, out string runNumber, out string lastName, out string firstName);

        /// <summary>
        /// Takes ParseResults by ref; this is the object the diagnostics methods record blocks and
        /// elapsed time against.
        /// </summary>
        public abstract void ParseInfo(string filePath, long dataStart, long dataLength, out IDefibConfig config, out string runNumber, out string lastName, out string firstName, ref ParseResults parseResults);

        public abstract void ParseCase(string filePath, long dataStart, long dataLength, out IDefibConfig config, out string runNumber, out string lastName, out string firstName, out IEvent[] events, out IVital[] vitals);

        public abstract void ParseWaveforms(string filePath, int dataStart, int dataLength, out IDefibConfig config, out IEcgData[] ecg, out string audioFile);

        #region IParser Members

        /// <summary>
        /// Only sets the flag; it neither throws nor waits.
        /// </summary>
        public void Cancel()
        {
            Cancelled = true;
        }

        /// <summary>
        /// Public read and protected write; the constructor starts it as Unknown.
        /// </summary>
        public DefibType Model
        {
            get
            {
                return _model;
            }
            protected set { _model = value; }
        }

        /// <summary>
        /// Scans the next length bytes, at least 4, for the complete sync pattern. If found, it
        /// returns true and leaves the reader just past the fourth sync byte, or further on, past
        /// the next sync run, when ShouldSyncUp lets SyncUp run. If not found, it seeks back by
        /// length to where it started and returns false. Example: length 2 becomes 4, so with 10
        /// bytes left it reads 4 and rewinds 4.
        /// </summary>
        protected bool IsCorrupt(BinaryReader br, long length)
        {
            // We need to make sure the remaining length is greater than length because the importer needs
            // to have length bytes left as we read in those length bytes if we do not find sync.  We then 
            // back up the stream length bytes.
            length = Math.Max(length, 4);
            // The scan reads length bytes and then seeks back by length, so those bytes must
            // exist within the reader's window. With exactly length bytes left, nothing is read
            // and the data is treated as not corrupt.
            if (((br as BoundedBinaryReader)?.DataLeft ?? br.BaseStream.Length - br.BaseStream.Position) <= length)
            {
                return false;
            }

            // Counts pattern bytes matched in a row; a mismatching byte resets it to 0 without
            // being tested as the start of a new pattern.
            int syncIndex = 0;
            for (int i = 0; i < length; i++)
            {
                byte b = br.ReadByte();
                if (b != Sync[syncIndex])
                {
                    syncIndex = 0;
                }
                else
                {
                    // A match while syncIndex is 3 means AA, A5, 5A and F3 were read
                    // consecutively.
                    if (syncIndex == 3)
                    {
                        if (ShouldSyncUp())
                        {
                            SyncUp(br);
                        }
                        return true;
                    }
                    syncIndex++;
                }
            }

            // Rewinds exactly the bytes read; the size check above ensured all length bytes
            // existed, so ReadByte never reached the end inside the loop.
            br.BaseStream.Seek(-length, SeekOrigin.Current);
            return false;
        }

        /// <summary>
        /// With this default, IsCorrupt stops right after the sync pattern it finds; an override
        /// that returns true makes it also call SyncUp.
        /// </summary>
        protected virtual bool ShouldSyncUp() { return false; }

        // synchronize to the beginning of the next data block
        protected long SyncUp(BinaryReader br)
        {
            // Reads forward until AA, A5 and 5A appear in a row, then lets ConsumeSyncBytes
            // swallow F3 and any further sync bytes, leaving the reader on the block code. It
            // returns the number of bytes skipped. Example: 07 AA A5 5A F3 12 gives 4 + 1 = 5, and
            // the next read returns 12. At end of stream it returns the count read so far instead
            // of throwing.
            int seekCount = 0;
            int syncIndex = 0;

            try
            {
                while (true)
                {
                    byte b = br.ReadByte();
                    seekCount++;

                    if (b == Sync[syncIndex])
                    {
                        // Only three matches are needed here, because the F3 that follows is
                        // consumed as an ordinary sync byte.
                        if (++syncIndex != 3)
                        {
                            continue; // found sync byte within sync pattern
                        }

                        return (seekCount + ConsumeSyncBytes(br)); // found sync pattern
                    }
                    syncIndex = 0; // reset sync index
                }
            }

            catch (EndOfStreamException)
            {
                return seekCount;
            }
        }

        // consume extra sync bytes
        protected long ConsumeSyncBytes(BinaryReader br)
        {
            // Reads while bytes are any of the four sync values, in any order, then steps back one
            // so the first non-sync byte, the block code, is read next. It returns only the sync
            // bytes skipped; for example, F3 AA 07 reads three bytes and returns 2. At end of
            // stream nothing is stepped back, and every byte read is counted.
            int bytesConsumed = 0;

            try
            {
                while (true)
                {
                    // detect end of sync bytes, data block code
                    byte b = br.ReadByte();
                    bytesConsumed++;
                    switch (b)
                    {
                        case Sync4:
                        case Sync3:
                        case Sync2:
                        case Sync1:
                            continue;
                    }
                    break;
                }

                br.BaseStream.Seek(-1, SeekOrigin.Current); // move back one to read the code
                return (--bytesConsumed); // subtract the one we backed up
            }

            catch (EndOfStreamException)
            {
                return bytesConsumed;
            }
        }

        // Returns the last byte read from input - when this returns -1 there are no bytes left to read
        protected int WriteDataUntilAfterNextSyncBlock(Stream input, Stream output)
        {
            // Copies input to output until a non-sync byte follows a run of four or more
            // sync-valued bytes; that byte is consumed from input but not written, and is
            // returned. Example: 01 AA A5 5A F3 07 writes 01 AA A5 5A F3 and returns 7. The run
            // counts any of the four values in any order, and any other byte resets a shorter run.
            int syncCounter = 0;

            int intByte = input.ReadByte();

            while (intByte != -1)
            {
                byte b = (byte) intByte;

                if (Sync.Contains(b))
                {
                    syncCounter++;
                }
                else
                {
                    // The run is complete, so the loop stops and the byte that starts the next
                    // block is returned.
                    if (syncCounter >= 4)
                    {
                        break;
                    }

                    syncCounter = 0;
                }

                output.WriteByte(b);

                intByte = input.ReadByte();
            }

            return intByte;
        }

        protected long SeekPastLeftover(BinaryReader br, int blockLength, long bytesRead)
        {
            // The block is taken as blockLength + 1 bytes measured against bytesRead; for example,
            // blockLength 10 with 6 bytes read skips 5. A zero or negative result is returned
            // unchanged and causes no seek.
            long leftOver = blockLength + 1 - bytesRead;
            if (leftOver > 0)
            {
                br.BaseStream.Seek(leftOver, SeekOrigin.Current);
            }
            return leftOver;
        }

        public void ParseCase(string filePath, out IDefibConfig config, out string runNumber, out string lastName, out string firstName, out IEvent[] events, out IVital[] vitals)
        {
            // The path is checked, with a message looked up from the string table, before the file
            // length is read.
            VerifyPath.File(filePath, StringTable.Get(-2013786138));

            FileInfo fi = new FileInfo(filePath);
            // Covers the whole file, from offset 0 to the file length.
            ParseCase(filePath, 0, (int)fi.Length, out config, out runNumber, out lastName, out firstName, out events, out vitals);
        }

        public void ParseInfo(string filePath, out IDefibConfig config, out string runNumber, out string lastName, out string firstName)
        {
            VerifyPath.File(filePath, StringTable.Get(-2013786138));

            FileInfo fi = new FileInfo(filePath);
            // ParseInfo keeps the length as long, while ParseCase and ParseWaveforms pass it
            // through an int cast.
            ParseInfo(filePath, 0, fi.Length, out config, out runNumber, out lastName, out firstName);
        }

        public void ParseWaveforms(string filePath, out IDefibConfig config, out IEcgData[] ecg, out string audioFile)
        {
            VerifyPath.File(filePath, StringTable.Get(-2013786138));

            FileInfo fi = new FileInfo(filePath);
            ParseWaveforms(filePath, 0, (int)fi.Length, out config, out ecg, out audioFile);
        }

        /// <summary>
        /// Runs a full ParseWaveforms over the range and keeps only the ECG entries at indices 0
        /// and 1, or fewer if fewer come back.
        /// </summary>
        public virtual IEcgData[] GetEcgStatus(string filePath, int dataStart, int dataLength)
        {
            VerifyPath.File(filePath, StringTable.Get(-2013786138));

            IEcgData[] ecgStatus;

            try
            {
                IEcgData[] ecg;

                // Forwards waveform progress to the handlers subscribed to EcgStatusProgress at
                // this moment; handlers added to EcgStatusProgress later in the call are not
                // forwarded. If no handlers are subscribed, combining null leaves the event
                // unchanged.
                ParseWaveformsProgress += _EcgStatusProgress;

                // Clears any earlier Cancel so this parse starts uncancelled.
                Cancelled = false;

                IDefibConfig config;
                string audioFile;
                ParseWaveforms(filePath, dataStart, dataLength, out config, out ecg, out audioFile);

                ecgStatus = ecg.Where((leadInfo, index) => index <= 1).ToArray();
            }

            catch (System.Exception e)
            {
                // Every failure inside the try, including a null ecg array reaching Where, is
                // rethrown wrapped in ParserException; the path check above the try is not
                // wrapped.
                throw new ParserException(Resources.GetEcgStatusError, e);
            }
            finally
            {
                // Removes the same delegate instance added above, so the forwarding ends with the
                // call even when it fails.
                ParseWaveformsProgress -= _EcgStatusProgress;
            }

            return ecgStatus;
        }

        /// <summary>
        /// Whole-file form; the file length is cast to int.
        /// </summary>
        public virtual IEcgData[] GetEcgStatus(string filePath)
        {
            VerifyPath.File(filePath, StringTable.Get(-2013786138));

            FileInfo fi = new FileInfo(filePath);
            return GetEcgStatus(filePath, 0, (int)fi.Length);
        }
        #endregion IParser Members

        #endregion - Public Methods -

        #region - Events -
        /// <summary>
        /// Lock-free add and remove: read the current delegate, build the combined one, and store
        /// it only if the field still holds what was read. If another thread changed the field
        /// meanwhile, the loop retries with the new value, so concurrent subscriptions are not
        /// lost.
        /// </summary>
        public event Log LogInfo
        {
            add
            {
                Log prevHandler;
                Log newHandler = _LogInfo;

                do
                {
                    prevHandler = newHandler;
                    Log newHandlerTmp = (Log)Delegate.Combine(prevHandler, value);
                    newHandler = System.Threading.Interlocked.CompareExchange(ref _LogInfo, newHandlerTmp, prevHandler);
                } while (newHandler != prevHandler);
            }
            remove
            {
                Log prevHandler;
                Log newHandler = _LogInfo;

                do
                {
                    prevHandler = newHandler;
                    Log newHandlerTmp = (Log)Delegate.Remove(prevHandler, value);
                    newHandler = System.Threading.Interlocked.CompareExchange(ref _LogInfo, newHandlerTmp, prevHandler);
                } while (newHandler != prevHandler);
            }
        }

        /// <summary>
        /// Copies the field to a local first, so a handler removed on another thread between the
        /// null check and the call cannot cause a null reference.
        /// </summary>
        protected void RaiseLogInfoEvent(string text, LogLevel logLevel)
        {
            Log handler = _LogInfo;

            if (handler != null)
            {
                handler(text, logLevel);
            }
        }

        /// <summary>
        /// Same compare-exchange pattern as LogInfo; each progress event below repeats it for its
        /// own field.
        /// </summary>
        public event Progress ParseRealTimeProgress
        {
            add
            {
                Progress prevHandler;
                Progress newHandler = _parseRealTimeProgress;

                do
                {
                    prevHandler = newHandler;
                    Progress newHandlerTmp = (Progress)Delegate.Combine(prevHandler, value);
                    newHandler = System.Threading.Interlocked.CompareExchange(ref _parseRealTimeProgress, newHandlerTmp, prevHandler);
                } while (newHandler != prevHandler);
            }
            remove
            {
                Progress prevHandler;
                Progress newHandler = _parseRealTimeProgress;

                do
                {
                    prevHandler = newHandler;
                    Progress newHandlerTmp = (Progress)Delegate.Remove(prevHandler, value);
                    newHandler = System.Threading.Interlocked.CompareExchange(ref _parseRealTimeProgress, newHandlerTmp, prevHandler);
                } while (newHandler != prevHandler);
            }
        }

        /// <summary>
        /// Passes the percentage through unchanged; the default ParseRealTime reports 100 through
        /// it.
        /// </summary>
        protected void RaiseParseRealTimeProgressEvent(int percent)
        {
            Progress handler = _parseRealTimeProgress;

            if (handler != null)
            {
                handler(percent);
            }
        }

        /// <summary>
        /// During GetEcgStatus, the handlers held here are also attached to ParseWaveformsProgress.
        /// </summary>
        public event Progress EcgStatusProgress
        {
            add
            {
                Progress prevHandler;
                Progress newHandler = _EcgStatusProgress;

                do
                {
                    prevHandler = newHandler;
                    Progress newHandlerTmp = (Progress)Delegate.Combine(prevHandler, value);
                    newHandler = System.Threading.Interlocked.CompareExchange(ref _EcgStatusProgress, newHandlerTmp, prevHandler);
                } while (newHandler != prevHandler);
            }
            remove
            {
                Progress prevHandler;
                Progress newHandler = _EcgStatusProgress;

                do
                {
                    prevHandler = newHandler;
                    Progress newHandlerTmp = (Progress)Delegate.Remove(prevHandler, value);
                    newHandler = System.Threading.Interlocked.CompareExchange(ref _EcgStatusProgress, newHandlerTmp, prevHandler);
                } while (newHandler != prevHandler);
            }
        }

        /// <summary>
        /// Reaches only direct EcgStatusProgress subscribers.
        /// </summary>
        protected void RaiseEcgStatusProgressEvent(int percent)
        {
            Progress handler = _EcgStatusProgress;

            if (handler != null)
            {
                handler(percent);
            }
        }

        public event Progress ImageToFilesProgress
        {
            add
            {
                Progress prevHandler;
                Progress newHandler = _ImageToFilesProgress;

                do
                {
                    prevHandler = newHandler;
                    Progress newHandlerTmp = (Progress)Delegate.Combine(prevHandler, value);
                    newHandler = System.Threading.Interlocked.CompareExchange(ref _ImageToFilesProgress, newHandlerTmp, prevHandler);
                } while (newHandler != prevHandler);
            }
            remove
            {
                Progress prevHandler;
                Progress newHandler = _ImageToFilesProgress;

                do
                {
                    prevHandler = newHandler;
                    Progress newHandlerTmp = (Progress)Delegate.Remove(prevHandler, value);
                    newHandler = System.Threading.Interlocked.CompareExchange(ref _ImageToFilesProgress, newHandlerTmp, prevHandler);
                } while (newHandler != prevHandler);
            }
        }

        protected void RaiseImageToFilesProgressEvent(int percent)
        {
            Progress handler = _ImageToFilesProgress;

            if (handler != null)
            {
                handler(percent);
            }
        }

        public event Progress ParseInfoProgress
        {
            add
            {
                Progress prevHandler;
                Progress newHandler = _ParseInfoProgress;

                do
                {
                    prevHandler = newHandler;
                    Progress newHandlerTmp = (Progress)Delegate.Combine(prevHandler, value);
                    newHandler = System.Threading.Interlocked.CompareExchange(ref _ParseInfoProgress, newHandlerTmp, prevHandler);
                } while (newHandler != prevHandler);
            }
            remove
            {
                Progress prevHandler;
                Progress newHandler = _ParseInfoProgress;

                do
                {
                    prevHandler = newHandler;
                    Progress newHandlerTmp = (Progress)Delegate.Remove(prevHandler, value);
                    newHandler = System.Threading.Interlocked.CompareExchange(ref _ParseInfoProgress, newHandlerTmp, prevHandler);
                } while (newHandler != prevHandler);
            }
        }

        protected void RaiseParseInfoProgressEvent(int percent)
        {
            Progress handler = _ParseInfoProgress;

            if (handler != null)
            {
                handler(percent);
            }
        }

        public event Progress ParseCaseProgress
        {
            add
            {
                Progress prevHandler;
                Progress newHandler = _ParseCaseProgress;

                do
                {
                    prevHandler = newHandler;
                    Progress newHandlerTmp = (Progress)Delegate.Combine(prevHandler, value);
                    newHandler = System.Threading.Interlocked.CompareExchange(ref _ParseCaseProgress, newHandlerTmp, prevHandler);
                } while (newHandler != prevHandler);
            }
            remove
            {
                Progress prevHandler;
                Progress newHandler = _ParseCaseProgress;

                do
                {
                    prevHandler = newHandler;
                    Progress newHandlerTmp = (Progress)Delegate.Remove(prevHandler, value);
                    newHandler = System.Threading.Interlocked.CompareExchange(ref _ParseCaseProgress, newHandlerTmp, prevHandler);
                } while (newHandler != prevHandler);
            }
        }

        protected void RaiseParseCaseProgressEvent(int percent)
        {
            Progress handler = _ParseCaseProgress;

            if (handler != null)
            {
                handler(percent);
            }
        }

        public event Progress ParseWaveformsProgress
        {
            add
            {
                Progress prevHandler;
                Progress newHandler = _ParseWaveformsProgress;

                do
                {
                    prevHandler = newHandler;
                    Progress newHandlerTmp = (Progress)Delegate.Combine(prevHandler, value);
                    newHandler = System.Threading.Interlocked.CompareExchange(ref _ParseWaveformsProgress, newHandlerTmp, prevHandler);
                } while (newHandler != prevHandler);
            }
            remove
            {
                Progress prevHandler;
                Progress newHandler = _ParseWaveformsProgress;

                do
                {
                    prevHandler = newHandler;
                    Progress newHandlerTmp = (Progress)Delegate.Remove(prevHandler, value);
                    newHandler = System.Threading.Interlocked.CompareExchange(ref _ParseWaveformsProgress, newHandlerTmp, prevHandler);
                } while (newHandler != prevHandler);
            }
        }

        protected void RaiseParseWaveformsProgressEvent(int percent)
        {
            Progress handler = _ParseWaveformsProgress;

            if (handler != null)
            {
                handler(percent);
            }
        }
        #endregion - Events -

        /// <summary>
        /// Formats even when no handler is attached and raises LogInfo at Info level; a bad format
        /// throws FormatException to the caller rather than being caught as it is in
        /// DiagnosticsWrite.
        /// </summary>
        protected virtual void InfoFormat(string text, params object[] args)
        {
            RaiseLogInfoEvent(string.Format(text, args), LogLevel.Info);
        }

        /// <summary>
        /// Stores and returns the caller's array reference; no copy is made.
        /// </summary>
        public byte[] EncryptionKey
        {
            get { return _EncryptionKey; }
            set { _EncryptionKey = value; }
        }

        /// <summary>
        /// Base default: no file counts as real-time unless a derived parser overrides this.
        /// </summary>
        public virtual bool IsRealtimeFile(string filePath)
        {
            return false;
        }

        /// <summary>
        /// Default for parsers without real-time data: after the path check it returns empty trend
        /// and twelve-lead arrays and reports 100 percent progress at once.
        /// </summary>
        public virtual void ParseRealTime(string filePath, out ITrend[] trends, out IVitalTwl[] twelveLeads)
        {

            VerifyPath.File(filePath, StringTable.Get(-2013786138));

            trends = new ITrend[0];
            twelveLeads = new IVitalTwl[0];
            RaiseParseRealTimeProgressEvent(100);
        }
    }
}
