using Microsoft.Win32;
using RALBEREN.Communications.RALBERENModem;
using RALBEREN.EvmeFen.Resource;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Threading;


/// <summary>
/// Receives files from a defibrillator over a serial port using ZMODEM.
/// </summary>
internal sealed class ZModemReceiveSession
{

    #region "DEFINES"

    /// <summary>
    /// The delegate type for progress notifications (percent complete).
    /// </summary>
    /// <param name="iPercent"></param>
    public delegate void ProgressHandler2(int iPercent);

    /// <summary>
    /// The delegate type for completed file notifications.
    /// </summary>
    /// <param name="strFilePath"></param>
    public delegate void FileCompletedHandler(string strFilePath);

    /// <summary>
    /// The delegate type for notices.
    /// </summary>
    /// <param name="strNotice"></param>
    public delegate void NoticeHandler(string strNotice);

    /// <summary>
    /// The delegate type for messages.
    /// </summary>
    /// <param name="strMessage"></param>
    public delegate void MessageHandler(string strMessage);

    /// <summary>
    /// Logging options read from the registry.
    /// </summary>
    [Flags]
    private enum TraceFlags
    {
        None   = 0,
        CsvLog = 1,
        Debug  = 2
    }

    private static string CsvDelimiter      { get { return StringLookup.gc(-2137527444); } }
    private static string CsvEol            { get { return StringLookup.gc(-2137523412); } }
    private static string TimeFormatSingle  { get { return StringLookup.gc(-2137523434); } }
    private static string RateFormat        { get { return StringLookup.gc(-2137523427); } }
    private static string UnknownSha        { get { return StringLookup.gc(-2137524942); } }
    private static string FileNameFormat    { get { return StringLookup.gc(-2137524927); } }
    private static string RegistryKeyName   { get { return StringLookup.gc(-2137524635); } }
    private static string TwoDigitFormat    { get { return StringLookup.gc(-2137524788); } }

    #endregion

    #region "CONSTRUCTORS"

    /// <summary>
    /// Constructor for the receive session.
    /// </summary>
    /// <param name="iPortNumber">
    /// Defib COM port number.
    /// </param>
    /// <param name="iBaudRate">
    /// Defib COM port baud rate.
    /// </param>
    /// <param name="strReceiveBase">
    /// The base directory where the file should be saved after it is received.
    /// </param>
    public ZModemReceiveSession(int iPortNumber, int iBaudRate, string strReceiveBase)
    {
        // Port numbers from 0 to 256 inclusive are accepted.
        if ((iPortNumber < 0) || (iPortNumber > 256))
        {
            throw new ArgumentException(string.Format(StringLookup.gc(-2137524413), iPortNumber), 
                                        StringLookup.gc(-2137524474));
        }

        if (iBaudRate < 0)
        {
            throw new ArgumentException(string.Format(StringLookup.gc(-2137524469), iBaudRate), 
                                        StringLookup.gc(-2137524531));
        }

        // An empty receive path is rejected here; whether the folder exists is not checked.
        if ((strReceiveBase == null) || (strReceiveBase.Length < 1))
        {
            throw new ArgumentException(string.Format(StringLookup.gc(-2137524526)));
        }

        m_iPortNumber = iPortNumber;
        m_iBaudRate   = iBaudRate;
        m_strReceiveDirectory = strReceiveBase;

        m_strPortName = string.Format(StringLookup.gc(-2137524590), m_iPortNumber);

        InitLogging();
        InitializeComponents();
    }

    #endregion

    #region "ACCESSORS"

    /// <summary>
    /// The baud rate
    /// </summary>
    /// <returns></returns>
    public int GetBaudRate()
    {
        return m_iBaudRate;
    }

    /// <summary>
    /// The port number, COM number
    /// </summary>
    /// <returns></returns>
    public int GetPortNumber()
    {
        return m_iPortNumber;
    }

    /// <summary>
    /// The receive directory
    /// </summary>
    /// <returns></returns>
    public string GetSaveDirectory()
    {
        return  m_strReceiveDirectory;
    }

    /// <summary>
    /// The enabled flag
    /// </summary>
    /// <returns></returns>
    public bool IsEnabled()
    {
        return m_bEnabled;
    }

    /// <summary>
    /// Set the enabled flag
    /// </summary>
    /// <param name="bEnabled"></param>
    public void SetEnabled(bool bEnabled)
    {
        m_bEnabled = bEnabled;
    }

    #endregion

    #region "FUNCTIONS"

    /// <summary>
    /// Get the most recent filename received.
    /// </summary>
    /// <returns></returns>
    public string GetLastFileName()
    {
        return m_strFilePath;
    }

    /// <summary>
    /// Get the time the current file reception started.
    /// </summary>
    /// <returns></returns>
    public DateTime GetTransferStart()
    {
        return m_lastTimeUTC;
    }

    /// <summary>
    /// Start the service waiting for a file to transfer.
    /// </summary>
    /// <returns></returns>
    public int StartReceive(bool synccontext)
    {
        // The context captured here is the one events are marshalled to, so StartReceive should be
        // called on the thread whose handlers must run there.
        m_syncContext = SynchronizationContext.Current;
        // Without the synccontext request, only a Windows Forms context is kept; any other context
        // is discarded and events are raised on the calling thread.
        if (!synccontext
            && m_syncContext != null
            && m_syncContext.GetType() != typeof(WindowsFormsSynchronizationContext))
        {
            m_syncContext = null;
        }

        // Clears the start time so that stats recorded before the first file starts cannot use an
        // earlier transfer's time.
        this.m_lastTimeUTC = DateTime.MinValue;
        
        // Start driver
        
        m_parser.RunState = ZModemParser.ParserControl.AutomaticReceiver;
        
        m_port.Run = true;
        m_receiver.Run = true;

        return 0;
    }

    /// <summary>
    /// Stop the service.
    /// </summary>
    public void Stop()
    {
        CleanupComponents();
    }

    /// <summary>
    /// Add a handler notified of transfer progress.
    /// </summary>
    public void AddProgressChanged(ProgressHandler2 handler)
    {
        // Lock-free add: the combined delegate is swapped in only if the field still holds the
        // value it was built from; otherwise the loop retries with the newer value.
        ProgressHandler2 current = this.m_progressChanged;
        ProgressHandler2 previous;
        do
        {
            previous = current;
            ProgressHandler2 combined = (ProgressHandler2) System.Delegate.Combine(previous, handler);
            current = System.Threading.Interlocked.CompareExchange<ProgressHandler2>(ref this.m_progressChanged, combined, previous);
        }
        while (!ReferenceEquals(current, previous));
    }

    /// <summary>
    /// Remove a handler notified of transfer progress.
    /// </summary>
    public void RemoveProgressChanged(ProgressHandler2 handler)
    {
        // Lock-free remove using the same compare-and-swap retry as the add.
        ProgressHandler2 current = this.m_progressChanged;
        ProgressHandler2 previous;
        do
        {
            previous = current;
            // Removing a handler that was never added leaves the list unchanged.
            ProgressHandler2 removed = (ProgressHandler2) System.Delegate.Remove(previous, handler);
            current = System.Threading.Interlocked.CompareExchange<ProgressHandler2>(ref this.m_progressChanged, removed, previous);
        }
        while (!ReferenceEquals(current, previous));
    }

    /// <summary>
    /// Takes an object so the same method can be passed to SynchronizationContext.Send as a
    /// callback; the argument must be a boxed int.
    /// </summary>
    private void RaiseProgressChanged(object oPercent)
    {
        // A handler list can be null when no handlers are registered, and then nothing is raised.
        if (m_progressChanged != null)
        {
            // Handlers run directly when there is no captured context or when the caller is
            // already on it; otherwise the call is resent through the context.
            if (m_syncContext == null ||
                m_syncContext == System.Threading.SynchronizationContext.Current)
            {
                m_progressChanged((int) oPercent);
                return;
            }

            // Send blocks this worker thread until the UI thread has run the handler, so a handler
            // that waits on the worker would deadlock.
            m_syncContext.Send(RaiseProgressChanged, oPercent);

            // Pumps the UI message queue after the marshalled call.
            System.Windows.Forms.Application.DoEvents();
        }
    }

    /// <summary>
    /// Add a handler notified of messages.
    /// </summary>
    public void AddMessage(MessageHandler handler)
    {
        MessageHandler current = this.m_message;
        MessageHandler previous;
        do
        {
            previous = current;
            MessageHandler combined = (MessageHandler) System.Delegate.Combine(previous, handler);
            current = System.Threading.Interlocked.CompareExchange<MessageHandler>(ref this.m_message, combined, previous);
        }
        while (!ReferenceEquals(current, previous));
    }

    /// <summary>
    /// Remove a handler notified of messages.
    /// </summary>
    public void RemoveMessage(MessageHandler handler)
    {
        MessageHandler current = this.m_message;
        MessageHandler previous;
        do
        {
            previous = current;
            MessageHandler removed = (MessageHandler) System.Delegate.Remove(previous, handler);
            current = System.Threading.Interlocked.CompareExchange<MessageHandler>(ref this.m_message, removed, previous);
        }
        while (!ReferenceEquals(current, previous));
    }

    /// <summary>
    /// Takes an object so it can be resent through SynchronizationContext.Send; the argument must
    /// be a string.
    /// </summary>
    private void RaiseMessage(object oMessage)
    {
        if (m_message != null)
        {
            if (m_syncContext == null ||
                m_syncContext == System.Threading.SynchronizationContext.Current)
            {
                m_message((string) oMessage);
                return;
            }

            m_syncContext.Send(RaiseMessage, oMessage);

            System.Windows.Forms.Application.DoEvents();
        }
    }

    /// <summary>
    /// Add a handler notified of notices.
    /// </summary>
    public void AddNotice(NoticeHandler handler)
    {
        NoticeHandler current = this.m_notice;
        NoticeHandler previous;
        do
        {
            previous = current;
            NoticeHandler combined = (NoticeHandler) System.Delegate.Combine(previous, handler);
            current = System.Threading.Interlocked.CompareExchange<NoticeHandler>(ref this.m_notice, combined, previous);
        }
        while (!ReferenceEquals(current, previous));
    }

    /// <summary>
    /// Remove a handler notified of notices.
    /// </summary>
    public void RemoveNotice(NoticeHandler handler)
    {
        NoticeHandler current = this.m_notice;
        NoticeHandler previous;
        do
        {
            previous = current;
            NoticeHandler removed = (NoticeHandler) System.Delegate.Remove(previous, handler);
            current = System.Threading.Interlocked.CompareExchange<NoticeHandler>(ref this.m_notice, removed, previous);
        }
        while (!ReferenceEquals(current, previous));
    }

    /// <summary>
    /// Takes an object so it can be resent through SynchronizationContext.Send; the argument must
    /// be a string.
    /// </summary>
    private void RaiseNotice(object oNotice)
    {
        if (m_notice != null)
        {
            if (m_syncContext == null ||
                m_syncContext == System.Threading.SynchronizationContext.Current)
            {
                this.m_notice((string) oNotice);
                return;
            }

            m_syncContext.Send(RaiseNotice, oNotice);

            System.Windows.Forms.Application.DoEvents();
        }
    }

    /// <summary>
    /// Add a handler notified when a file has been received.
    /// </summary>
    public void AddFileCompleted(FileCompletedHandler handler)
    {
        FileCompletedHandler current = this.m_fileCompleted;
        FileCompletedHandler previous;
        do
        {
            previous = current;
            FileCompletedHandler combined = (FileCompletedHandler) System.Delegate.Combine(previous, handler);
            current = System.Threading.Interlocked.CompareExchange<FileCompletedHandler>(ref this.m_fileCompleted, combined, previous);
        }
        while (!ReferenceEquals(current, previous));
    }

    /// <summary>
    /// Remove a handler notified when a file has been received.
    /// </summary>
    public void RemoveFileCompleted(FileCompletedHandler handler)
    {
        FileCompletedHandler current = this.m_fileCompleted;
        FileCompletedHandler previous;
        do
        {
            previous = current;
            FileCompletedHandler removed = (FileCompletedHandler) System.Delegate.Remove(previous, handler);
            current = System.Threading.Interlocked.CompareExchange<FileCompletedHandler>(ref this.m_fileCompleted, removed, previous);
        }
        while (!ReferenceEquals(current, previous));
    }

    /// <summary>
    /// Takes an object so it can be resent through SynchronizationContext.Send; the argument must
    /// be a string path.
    /// </summary>
    private void RaiseFileCompleted(object oFilePath)
    {
        if (this.m_fileCompleted != null)
        {
            if (m_syncContext == null ||
                m_syncContext == System.Threading.SynchronizationContext.Current)
            {
                m_fileCompleted((string) oFilePath);
                return;
            }

            m_syncContext.Send(RaiseFileCompleted, oFilePath);

            System.Windows.Forms.Application.DoEvents();
        }
    }

    #endregion

    #region "PRIVATE"

    /// <summary>
    /// Check whether a logging option is set.
    /// </summary>
    /// <param name="eFlag"></param>
    /// <returns></returns>
    private bool Verbose(TraceFlags eFlag)
    {
        if ((m_eLogLevel & eFlag) == 0)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Read the logging settings from the registry.
    /// </summary>
    private void InitLogging()
    {
        // The registry value is a bit mask of TraceFlags; a missing value gives 0, which turns off
        // both CSV and debug logging.
        m_eLogLevel = (TraceFlags)Convert.ToInt32(Registry.GetValue(RegistryKeyName, StringLookup.gc(-2137524701), 0));
        if (m_eLogLevel > 0)
        {
            m_strEventsPath = (string)Registry.GetValue(RegistryKeyName, StringLookup.gc(-2137524731), string.Empty);
            // The events folder is created only when logging is enabled and a path is set;
            // otherwise CSV rows go to the receive directory.
            if (m_strEventsPath != null && m_strEventsPath != string.Empty)
            {
                m_diEventsFile = new DirectoryInfo(m_strEventsPath);
                if (!m_diEventsFile.Exists)
                {
                    m_diEventsFile.Create();
                }
            }
        }
    }

    /// <summary>
    /// Setup all the driver components.
    /// </summary>
    private void InitializeComponents()
    {
        // clean up the previous instances of the components

        if (this.m_parser != null 
            || this.m_receiver != null
            || this.m_port != null)
        {
            // Existing components are stopped and released before new ones are built, so two
            // drivers never share the port.
            CleanupComponents();
        }

        // create them

        this.m_port     = new SerialPortDriver();
        this.m_parser   = new ZModemParser();
        this.m_receiver = new RALBERENModemReceiver();

        // set port parameters

        this.m_port.BaudRate    = this.m_iBaudRate;
        // Port framing is fixed at 8 data bits, no parity and one stop bit; only the baud rate and
        // port name vary.
        this.m_port.DataBits    = 8;
        this.m_port.Parity      = DriverParity.None;
        this.m_port.StopBits    = 1.0f;
        this.m_port.PortName    = this.m_strPortName;

        // event handlers

        this.m_port.DataReceived += new ByteStreamDriver.DataReceivedHandler(this.m_parser.AddByte);
        this.m_port.ErrorEvent += new ByteStreamDriver.ErrorHandler(HandleSerialPortError);
        this.m_parser.DataBlockReceived += new ZModemParser.DataBlockReceivedHandler(this.m_receiver.DataBlockReceived);
        this.m_parser.DataBlockCRCError += new ZModemParser.DataBlockCRCErrorHandler(this.m_receiver.DataBlockError);
        this.m_parser.FrameHeaderReceived += new ZModemParser.FrameHeaderReceivedHandler(this.m_receiver.FrameHeaderReceived);
        this.m_parser.FrameHeaderCRCError += new ZModemParser.FrameHeaderCRCErrorHandler(this.m_receiver.FrameHeaderError);
        this.m_receiver.ReceivedFilePath = this.m_strReceiveDirectory;
        // Timeout value handed to the receiver as ResetTimeout.
        this.m_receiver.ResetTimeout = 60000;
        // The receiver sends its frame headers back out through the same port.
        this.m_receiver.SendFrameHeader += new RALBERENModemReceiver.SendFrameHeaderHandler(this.m_port.TransmitBytes);
        this.m_receiver.ErrorReport += new RALBERENModemReceiver.ErrorReportHandler(this.ShowError);
        this.m_receiver.FileReceiveStarting += new RALBERENModemReceiver.FileReceiveStartingHandler(this.StartFileReceptionUpdate);
        this.m_receiver.FileReceiveProgress += new RALBERENModemReceiver.FileReceiveProgressHandler(this.UpdateFileReceptionProgress);
        this.m_receiver.FileReceived += new RALBERENModemReceiver.FileReceivedHandler(this.FileReceived);

        // The receiver's log output is wired only when debug logging was enabled at construction;
        // changing the registry later has no effect on this session.
        if (Verbose(TraceFlags.Debug))
        {
            this.m_receiver.LogOutput += new RALBERENModemReceiver.LogOutputHandler(this.LogOutput);
        }
    }

    /// <summary>
    /// Logging out.
    /// </summary>
    /// <param name="strMessage"></param>
    private void DebugLogOutput(string strMessage)
    {
        LogOutput(strMessage);
    }

    /// <summary>
    /// Logging out.
    /// </summary>
    /// <param name="strMessage"></param>
    private void LogOutput(string strMessage, object[] args)
    {
        string strMessagePrime = string.Format(strMessage, args);
        DebugLogOutput(strMessagePrime);
    }

    /// <summary>
    /// Logging out.
    /// </summary>
    /// <param name="strMessage"></param>
    private void LogOutput(string strMessage)
    {
        // Writes happen only while a per-file log is open, which StartFileReceptionUpdate does
        // only for debug logging.
        if (Verbose(TraceFlags.Debug) && m_bLogFile != null)
        {
            // The following code prepares a log message by including the
            // time in milliseconds that the log event occurred.

            System.DateTime dtNow = System.DateTime.Now;
            System.Text.StringBuilder sbOutMessage = new System.Text.StringBuilder();

            sbOutMessage.AppendFormat(StringLookup.gc(-2137524754), 
                string.Format(StringLookup.gc(-2137524749), 
                dtNow.Hour.ToString(TwoDigitFormat), 
                dtNow.Minute.ToString(TwoDigitFormat), 
                dtNow.Second.ToString(TwoDigitFormat),
                dtNow.Millisecond.ToString(StringLookup.gc(-2137524781))));
            
            sbOutMessage.AppendFormat(StringLookup.gc(-2137524774), strMessage);
            WriteToLogFile(sbOutMessage.ToString());
        }
    }

    /// <summary>
    /// Write a line to the log file
    /// </summary>
    /// <param name="strMessage"></param>
    private void WriteToLogFile(string strMessage)
    {
        // The log is written as ASCII, so characters outside that range are replaced by the
        // encoder.
        if (m_bLogFile != null && m_bLogFile.CanWrite)
        {
            byte[] aBytes = System.Text.Encoding.ASCII.GetBytes(strMessage);
            m_bLogFile.Write(aBytes, 0, aBytes.Length);
        }
    }

    /// <summary>
    /// Parse the date and time embedded in the file name.
    /// </summary>
    /// <param name="strFolder"></param>
    /// <returns></returns>
    private System.DateTime ParseDateTimeElements(string strFolder)
    {
        // The name must hold yyyyMMdd at index 11 and HHmmss at index 20; a shorter or non-numeric
        // name throws, which the caller catches. For example, characters 11-18 "20240131" and
        // 20-25 "093015" give 31 Jan 2024 09:30:15.
        string strBareFilename = Path.GetFileNameWithoutExtension(strFolder);

        const int DTIndex = 11;     // location of first char of the date yyyyMMdd
        const int dtLen = 8;        // yyyyMMdd
        const int tmIndex = 20;     // location of first char of the time hhmmss
        const int tmLen = 6;        // hhmmss

        string   strDateTimepart = strBareFilename.Substring(DTIndex, dtLen);
        string   strMinSecpart  =  strBareFilename.Substring(tmIndex, tmLen);

        int      iYear          = int.Parse(strDateTimepart.Substring(0, 4));
        int      iMonth         = int.Parse(strDateTimepart.Substring(4, 2));
        int      iDay           = int.Parse(strDateTimepart.Substring(6, 2));

        int      iHour          = int.Parse(strMinSecpart.Substring(0, 2));
        int      iMin           = int.Parse(strMinSecpart.Substring(2, 2));
        int      iSec           = int.Parse(strMinSecpart.Substring(4, 2));

        // The result has an unspecified DateTimeKind, so differences with local times use the
        // wall-clock values as they stand.
        return new DateTime(iYear, iMonth, iDay, iHour, iMin, iSec);
    }

    /// <summary>
    /// Write the elapsed days between the two times into the file at offset 246.
    /// </summary>
    /// <param name="strPath"></param>
    /// <param name="filetime"></param>
    /// <param name="newtime"></param>
    private void ChangeFileAccessTime(string strPath, DateTime filetime, DateTime newtime)
    {
        // Elapsed days as a double; for example, 36 hours gives 1.5, written as 8 bytes in the
        // machine's byte order.
        TimeSpan sp_elapsed = (newtime - filetime);
        double   d_elapsed = sp_elapsed.TotalDays;
        byte[] bResultTimeElapsedBytes = BitConverter.GetBytes(d_elapsed);

        FileStream fs = new FileStream(strPath, FileMode.Open, FileAccess.ReadWrite);
        try
        {
            // The 8 bytes overwrite whatever is at offset 246; the file must be at least that long
            // or it grows to fit.
            fs.Seek(246L, SeekOrigin.Begin);
            fs.Write(bResultTimeElapsedBytes, 0, bResultTimeElapsedBytes.Length);
            fs.Flush();
            // The file is closed both here and in the finally; disposing an already closed stream
            // does nothing.
            fs.Close();
        }
        finally
        {
            // the file could be written and could fail the flush or the close
            // put in a finally so we're sure to close it
            ((IDisposable)fs).Dispose();
        }
    }

    /// <summary>
    /// Do processing for a completed file transfer.
    /// </summary>
    /// <param name="stats"></param>
    private void FileReceived(RALBERENModemReceiver.TransferStats stats)
    {
        // Record file name received.

        this.m_strFilePath = stats.FileName;

        // Failures here, such as a name that does not match the expected layout, are only logged,
        // so file completion is still reported.
        try
        {
            if (this.m_strFilePath.ToUpperInvariant().EndsWith(StringLookup.gc(-2137524818)))
            {
                DateTime ft1 = ParseDateTimeElements(this.m_strFilePath);
                
                // Uses the reception start time, so this needs StartFileReceptionUpdate to have
                // run for this file.
                ChangeFileAccessTime(this.m_strFilePath, ft1, this.m_lastTimeUTC);
            }
        }
        catch (System.Exception oEx)
        {
            LogOutput(StringLookup.gc(-2137524813), new object[] { m_strFilePath });
            LogOutput(StringLookup.gc(-2137524878), new object[] { oEx });
        }

        // Close the log file
        if (this.m_bLogFile != null)
        {
            this.m_bLogFile.Flush();
            this.m_bLogFile.Close();
            this.m_bLogFile = null;
        }

        // Record transfer stats in csv
        
        if (this.Verbose(TraceFlags.CsvLog))
        {
            RecordTransferStats(stats, default(ByteStreamDriver.ErrorCode), RALBERENModemReceiver.Error.NoError);
        }

        // Completion is raised last, after the file has been modified and stats recorded.
        this.RaiseFileCompleted(this.m_strFilePath);
    }

    /// <summary>
    /// This notifies the driver that a new file is beginning reception. This records
    /// the start time and opens the log file.
    /// </summary>
    /// <param name="strRemotePath"></param>
    /// <param name="iFileSize"></param>
    private void StartFileReceptionUpdate(string strRemotePath, uint iFileSize)
    {
        // Record the start time.
        
        this.m_lastTimeUTC = DateTime.Now;

        if (this.Verbose(TraceFlags.Debug))
        {
            // close the previous
            if (m_bLogFile != null)
            {
                // The closed stream is cleared here, so if the next log file already exists no
                // closed stream stays in the field.
                m_bLogFile.Flush();
                m_bLogFile.Close();
                m_bLogFile = null;
            }

            if ((m_strEventsPath != null) && (m_strEventsPath != String.Empty))
            {
                // We have been provided with a local path into which to place the log file.
                string strTempPath = Path.GetFileName(strRemotePath);
                // Only the file name from the remote path is kept, placed in the local events
                // folder.
                strRemotePath = Path.Combine(m_strEventsPath, strTempPath);
            }
        
            // Open file for recording.
            this.m_fiFile = new FileInfo(string.Format(FileNameFormat, strRemotePath));
            // An existing log with the same name is never overwritten; that reception then goes
            // unlogged because the stream stays null.
            if (!this.m_fiFile.Exists)
            {
                this.m_bLogFile = this.m_fiFile.OpenWrite();
            }
        }
    }

    private void ShowError(
        RALBERENModemReceiver.Error errorCode,
        string message, 
        int blockNumber, 
        int blockSize
    )
    {
        // On an timeout error we need to record the last transfer before the timeout
        
        if (this.Verbose(TraceFlags.CsvLog)
            && (errorCode == RALBERENModemReceiver.Error.Timeout)
        )
        {
            // A timeout is logged with the receiver's last finished transfer, since the current
            // one did not complete.
            this.RecordTransferStats(m_receiver.LastTransfer, default(ByteStreamDriver.ErrorCode), RALBERENModemReceiver.Error.Timeout);
        }

        // Cancel and timeout both show the same timed-out message; other errors are not reported
        // to the UI here.
        if ((errorCode == RALBERENModemReceiver.Error.Cancelled)
            || (errorCode == RALBERENModemReceiver.Error.Timeout)
        )
        {
            message = Resources.OperationTimedOut;
            RaiseMessage(message);
        }
    }

    private void CleanupComponents()
    {

        //
        // Stop driver
        //

        // note: Need to Cancel() the driver if we've received the file
        // otherwise the driver is left in a state where it's expecting 
        // the end bytes when none will be sent.

        if (    m_receiver != null 
             && m_receiver.CurrentState != RALBERENModemReceiver.ReceiverState.Idle
             && m_receiver.CurrentState != RALBERENModemReceiver.ReceiverState.Finishing
             && m_receiver.CurrentState != default(RALBERENModemReceiver.ReceiverState)
            )
        {
            if (m_port != null && m_port.Run)
            {
                if (Verbose(TraceFlags.CsvLog))
                {
                    RALBERENModemReceiver.TransferStats stats = m_receiver.LastTransfer;
                    // Prefer the transfer in progress; fall back to the last finished one when
                    // nothing is in progress.
                    if (m_receiver.CurrentTransfer != null)
                    {
                        stats = m_receiver.CurrentTransfer;
                    }
                    RecordTransferStats(stats, default(ByteStreamDriver.ErrorCode), RALBERENModemReceiver.Error.Cancelled);
                }

                // The cancel header is sent only while the receiver is mid-transfer and the port
                // is still running, so the sender stops instead of waiting for the end bytes.
                m_port.TransmitBytes(ZModemParser.GetZCanHeader());

                // A short pause gives the cancel header time to leave the port before it is closed
                // below.
                System.Threading.Thread.Sleep(200);
            }
        }
        else
        {
            // record canceled message only
            if (Verbose(TraceFlags.CsvLog))
            {
                // With no transfer to describe, only a cancel row is recorded, and
                // RecordTransferStats writes it only when its own cancel conditions hold.
                RecordTransferStats(null, default(ByteStreamDriver.ErrorCode), RALBERENModemReceiver.Error.Cancelled);
            }
        }

        if (m_port != null)
        {
            m_port.Close();
        }

        if (m_receiver != null)
        {
            m_receiver.Run = false;
        }

        // give it a second to finish dying
        System.Threading.Thread.Sleep(1000);
        
        // Dropping the references lets InitializeComponents build fresh components; a new port,
        // parser and receiver are needed before receiving again.
        m_port = null;
        m_parser = null;
        m_receiver = null;

        if (m_bLogFile != null
            && m_bLogFile.CanWrite )
        {
            m_bLogFile.Flush();
            m_bLogFile.Close();
            m_bLogFile = null;
        }
    }

    private void HandleSerialPortError(ByteStreamDriver.ErrorCode ies)
    {
        // write the CSV error line

        if (Verbose(TraceFlags.CsvLog)
            && (ies == ByteStreamDriver.ErrorCode.BadConfiguration) 
        )
        {
            // Only a bad-configuration error gets a CSV row; an unknown error is only reported to
            // the UI.
            RecordTransferStats(null, ies, RALBERENModemReceiver.Error.NoError);
        }
        
        // call out a COM Port issue
        
        if (    (ies == ByteStreamDriver.ErrorCode.BadConfiguration)
             || (ies == ByteStreamDriver.ErrorCode.UnknownError)
           )
        {
            string strErr = Resources.PortNumberRequired;
            
            string strMessage = string.Format(StringLookup.gc(-2137524902), strErr, ies.ToString());
            
            RaiseMessage(strMessage);
        }
    }

    /// <summary>
    /// Update the progress bar.
    /// </summary>
    /// <param name="bytesReceived"></param>
    /// <param name="totalSize"></param>
    private void UpdateFileReceptionProgress(uint bytesReceived, uint totalSize)
    {
        float fPercent = 0.0f;
        // A zero total size reports 0% instead of dividing by zero. For example, 512 of 2048 bytes
        // gives 25.
        if (totalSize > 0)
        {
            fPercent = 100.0f * (Convert.ToSingle(bytesReceived) / Convert.ToSingle(totalSize));
        }

        // Convert.ToInt32 rounds to even at .5, so 12.5 is reported as 12.
        RaiseProgressChanged(Convert.ToInt32(fPercent));
    }

    /// <summary>
    /// Delete matching files older than two weeks from the receive directory.
    /// </summary>
    private void TreeCleanup()
    {
        DirectoryInfo di = new DirectoryInfo(m_strReceiveDirectory);
        if (di.Exists)
        {
            FileInfo[] fia = di.GetFiles(string.Format(FileNameFormat, StringLookup.gc(-2137524950)));
            if (fia != null)
            {
                // 336 hours is two weeks; only files matching the pattern whose last write is at
                // or before that moment are deleted.
                DateTime asOfTime = DateTime.UtcNow.AddHours(-336.0);
                foreach (FileInfo tmp in fia)
                {
                    if (tmp.LastWriteTimeUtc <= asOfTime)
                    {
                        tmp.Delete();
                    }
                }
            }
        }
    }

    /// <summary>
    /// calculate the sha
    /// </summary>
    /// <param name="strFilename"></param>
    /// <returns></returns>
    private string GetSHA(string strFilename)
    {
        FileInfo fi = new FileInfo(strFilename);
        if (!fi.Exists)
        {
            // A missing or unreadable file gets the fixed unknown value, so the CSV row still has
            // a last column.
            return UnknownSha;
        }

        // read the bytes
        byte[] shKey = null;
        
        try
        {
            using (System.IO.FileStream file = fi.OpenRead())
            {
                shKey = SHA1.Create().ComputeHash(file);
            }
        }
        catch (System.Exception)
        {
            return UnknownSha;
        }

        // The 20-byte SHA-1 hash is written as Base64 text, 28 characters long.
        return Convert.ToBase64String(shKey);
    }

    private void AppendLineASCII(FileStream fs, string strLine)
    {
        byte[] bBytes = System.Text.Encoding.ASCII.GetBytes(strLine);
        fs.Write(bBytes, 0, bBytes.Length);
    }

    /// <summary>
    /// This writes the data from the transfer statistics out
    /// to the log file as appended CSV lines.
    /// </summary>
    /// <param name="lastOne"></param>
    /// <param name="iEC"></param>
    /// <param name="ie"></param>
    private void RecordTransferStats(RALBERENModemReceiver.TransferStats lastOne
                                   , ByteStreamDriver.ErrorCode     iEC
                                   , RALBERENModemReceiver.Error         ie)
    {
        FileStream          EventsFile      = null;
        FileInfo            EventsInfo      = null;

        string              strPath;
        // Measured from the start of the current file reception; if no file has started since
        // StartReceive, m_lastTimeUTC is DateTime.MinValue and this span is very large.
        TimeSpan            ts = DateTime.Now - this.m_lastTimeUTC;

        try
        {                                       
            // if no transfer log-directory specified in the registry, default to the transfer directory.
            
            if (    this.m_strEventsPath != null
                 && this.m_strEventsPath != string.Empty
                 )
            {
                strPath = Path.Combine(this.m_strEventsPath, StringLookup.gc(-2137524988));
            }               
            else
            {
                strPath = Path.Combine( m_strReceiveDirectory, StringLookup.gc(-2137524988) ); 
            }

            EventsInfo = new FileInfo(strPath);

            // if file does not exist then created it and write the header
            if (!EventsInfo.Exists)
            {
                EventsFile = EventsInfo.OpenWrite();   
                
                AppendLineASCII(EventsFile, StringLookup.gc(-2137525023)
                                 + StringLookup.gc(-2137525007)
                                 + StringLookup.gc(-2137525055)
                                 + StringLookup.gc(-2137525040)
                                 + StringLookup.gc(-2137525074)
                                 + StringLookup.gc(-2137525061)
                                 + StringLookup.gc(-2137525101)
                                 + StringLookup.gc(-2137525139)
                                 + StringLookup.gc(-2137525179)
                                 + StringLookup.gc(-2137525164)
                                 + StringLookup.gc(-2137525203)
                                 + StringLookup.gc(-2137525248)
                                 + StringLookup.gc(-2137523226)
                                 + StringLookup.gc(-2137523208)
                                 + StringLookup.gc(-2137523235)
                                 + StringLookup.gc(-2137523271)
                                 + StringLookup.gc(-2137523304)
                                 + StringLookup.gc(-2137523333)
                                 + StringLookup.gc(-2137523365)
                                 + CsvEol);
            }
            else
            {
                EventsFile = EventsInfo.OpenWrite();    
            }

            // if an error was received, log error message
            if (iEC == ByteStreamDriver.ErrorCode.BadConfiguration)
            {
                // OpenWrite positions at the start of an existing file, so the stream must be
                // moved to its end before appending or earlier rows would be overwritten.
                EventsFile.Position = EventsFile.Length;

                // log the time and comm port and error
                string str = string.Format(StringLookup.gc(-2137523405), m_strPortName);
                AppendLineASCII(EventsFile, str);
                AppendLineASCII(EventsFile, 0 + CsvDelimiter);  // FileSize = 0
                AppendLineASCII(EventsFile, DateTime.Now + CsvDelimiter);   // StartTime = now
                AppendLineASCII(EventsFile, DateTime.Now + CsvDelimiter);   // StopTime = now
                AppendLineASCII(EventsFile, 0.0.ToString(TimeFormatSingle) + CsvDelimiter);  // ElapsedTime = 0
                AppendLineASCII(EventsFile, 0.0.ToString(RateFormat) + CsvDelimiter);   // EffectiveBitRate = 0
                AppendLineASCII(EventsFile, 1 + CsvDelimiter);
                AppendLineASCII(EventsFile, 0 + CsvDelimiter);
                AppendLineASCII(EventsFile, 0 + CsvDelimiter);
                AppendLineASCII(EventsFile, 0 + CsvDelimiter);
                AppendLineASCII(EventsFile, 0 + CsvDelimiter);
                AppendLineASCII(EventsFile, 0 + CsvDelimiter);
                AppendLineASCII(EventsFile, 0 + CsvDelimiter);
                AppendLineASCII(EventsFile, 0 + CsvDelimiter);
                AppendLineASCII(EventsFile, 0 + CsvDelimiter);
                AppendLineASCII(EventsFile, 0 + CsvDelimiter);
                AppendLineASCII(EventsFile, 0 + CsvDelimiter);
                AppendLineASCII(EventsFile, 0.0.ToString(TimeFormatSingle) + CsvDelimiter);  // CommunicationLinkQuality = 0
                AppendLineASCII(EventsFile, UnknownSha);
                AppendLineASCII(EventsFile, CsvEol);
            }
            else if (    ie == RALBERENModemReceiver.Error.Cancelled
                      && lastOne == null
                      && m_bIsCancelled
                      && ts.TotalSeconds > 10
                    )
            {
                // Move to the end so this row is appended rather than overwriting the start of the
                // log.
                EventsFile.Position = EventsFile.Length;

                // cancel happens when remote ends connection.
                AppendLineASCII(EventsFile, StringLookup.gc(-2137523484));
                AppendLineASCII(EventsFile, 0 + CsvDelimiter);  // FileSize = 0
                AppendLineASCII(EventsFile, DateTime.Now + CsvDelimiter);   // StartTime = now
                AppendLineASCII(EventsFile, DateTime.Now + CsvDelimiter);   // StopTime = now
                AppendLineASCII(EventsFile, 0.0.ToString(TimeFormatSingle) + CsvDelimiter);  // ElapsedTime = 0
                AppendLineASCII(EventsFile, 0.0.ToString(RateFormat) + CsvDelimiter);   // EffectiveBitRate = 0
                AppendLineASCII(EventsFile, 0 + CsvDelimiter);
                AppendLineASCII(EventsFile, 0 + CsvDelimiter);   // timed out = NO
                AppendLineASCII(EventsFile, 1 + CsvDelimiter);   // IsCancelled = YES
                AppendLineASCII(EventsFile, 0 + CsvDelimiter);   // TotalErrorCount = 0
                AppendLineASCII(EventsFile, 0 + CsvDelimiter);   // BadDataBlocksReceived = 0
                AppendLineASCII(EventsFile, 0 + CsvDelimiter);   // BadHeadersReceived = 0
                AppendLineASCII(EventsFile, 0 + CsvDelimiter);   // GoodDataBlocksReceived = 0
                AppendLineASCII(EventsFile, 0 + CsvDelimiter);   // GoodHeadersReceived = 0
                AppendLineASCII(EventsFile, 0 + CsvDelimiter);   // ReceiverInitiatedRepositions = 0
                AppendLineASCII(EventsFile, 0 + CsvDelimiter);   // DefibInitiatedRepositions = 0
                AppendLineASCII(EventsFile, 0.0.ToString(TimeFormatSingle) + CsvDelimiter);  // CommunicationLinkQuality = 0
                AppendLineASCII(EventsFile, UnknownSha);
                AppendLineASCII(EventsFile, CsvEol);
                
            }
            else if (lastOne != null)
            {
                // Move to the end so this row is appended rather than overwriting the start of the
                // log.
                EventsFile.Position = EventsFile.Length;
                
                if (ie == RALBERENModemReceiver.Error.Cancelled)
                {
                    AppendLineASCII(EventsFile, StringLookup.gc(-2137523464));
                }

                // The rest of this row is written as separate appends, each ending in the
                // delimiter except the final SHA, so the column order must match the header row
                // written when the file is created.
                AppendLineASCII(EventsFile, lastOne.FileName + CsvDelimiter);
                AppendLineASCII(EventsFile, lastOne.FileSize + CsvDelimiter);
                AppendLineASCII(EventsFile, lastOne.StartTime + CsvDelimiter);
                AppendLineASCII(EventsFile, lastOne.FinishTime + CsvDelimiter);
                AppendLineASCII(EventsFile, lastOne.ElapsedTime.ToString(TimeFormatSingle) 
                                            + CsvDelimiter);
                AppendLineASCII(EventsFile, lastOne.EffectiveBitRate.ToString(RateFormat) 
                                            + CsvDelimiter);
                AppendLineASCII(EventsFile, 0 + CsvDelimiter);
                AppendLineASCII(EventsFile, (ie == RALBERENModemReceiver.Error.Timeout ? 1 : 0)
                                            + CsvDelimiter);
                AppendLineASCII(EventsFile, (ie == RALBERENModemReceiver.Error.Cancelled ? 1 : 0)
                                            + CsvDelimiter);
                AppendLineASCII(EventsFile, lastOne.TotalErrorCount + CsvDelimiter);
                AppendLineASCII(EventsFile, lastOne.BadDataBlocksReceived   + CsvDelimiter);
                AppendLineASCII(EventsFile, lastOne.BadHeadersReceived      + CsvDelimiter);
                AppendLineASCII(EventsFile, lastOne.GoodDataBlocksReceived  + CsvDelimiter);
                AppendLineASCII(EventsFile, lastOne.GoodHeadersReceived     + CsvDelimiter);
                AppendLineASCII(EventsFile, lastOne.ReceiverInitiatedRepositions + CsvDelimiter);
                AppendLineASCII(EventsFile, lastOne.DefibInitiatedRepositions + CsvDelimiter);
                AppendLineASCII(EventsFile, lastOne.DefibLongSilenceCount   + CsvDelimiter);
                AppendLineASCII(EventsFile, lastOne.CommunicationLinkQuality.ToString(TimeFormatSingle) 
                                            + CsvDelimiter);
                AppendLineASCII(EventsFile, this.GetSHA(lastOne.FileName));
                AppendLineASCII(EventsFile, CsvEol);
            }   
        }
        catch (System.Exception) {}
        finally
        {
            // The stream is closed even after a failed write so the log file is not left locked
            // for the next row.
            if (EventsFile != null)
            {
                EventsFile.Flush();
                EventsFile.Close();
            }
        }
    }

    #endregion

    #region "EVENT DEFINITIONS"

    private ProgressHandler2 m_progressChanged;
    private MessageHandler m_message;
    private NoticeHandler m_notice;
    private FileCompletedHandler m_fileCompleted;

    #endregion

    #region "PRIVATE MEMBERS"

    private int m_iPortNumber;              // COM port number
    private int m_iBaudRate;                // SerialPort
    private string m_strPortName;           // SerialPort
    private string m_strReceiveDirectory;   // Base directory for saving files

    private RALBERENModemReceiver m_receiver;
    private SerialPortDriver m_port;
    private ZModemParser m_parser;

    private SynchronizationContext m_syncContext;
    private bool m_bIsCancelled;
    private bool m_bEnabled = true;
    
    // log file settings

    private FileInfo m_fiFile;
    private FileStream m_bLogFile;

    // event tracking settings

    private DirectoryInfo m_diEventsFile;
    private TraceFlags m_eLogLevel;
    private string m_strEventsPath = string.Empty;

    // file saving and management

    private string m_strFilePath = string.Empty;

    // timing
    // Time when the current file reception started.

    private DateTime m_lastTimeUTC;

    #endregion
}
