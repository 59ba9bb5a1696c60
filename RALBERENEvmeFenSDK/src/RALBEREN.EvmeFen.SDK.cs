/*
 * Wraps a native receiver COM object so that COM and .NET clients can receive incident and patient
 * files over a port at a given baud rate. ReceiveStart checks the destination directory, creates
 * the receiver, routes its status, error and completion events to private handlers, and starts it
 * writing into the temp folder. When a transfer completes, each file is moved to the destination
 * and reported to subscribers by name. Obsolete send members and server settings read and write
 * values in a fixed HKLM registry subtree. A separate static helper checks and strips fax numbers.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using RALBEREN.EvmeFen.License;
using RALBEREN.EvmeFen.Utils;
using System.Text.RegularExpressions;

namespace RALBEREN.EvmeFen.SDK
{
    /// <summary>
    /// Provides members for receiving incident and/or patient data from 
    /// a EvmeFen Realtime server.
    /// </summary>
	[Guid("1AF0D8A1-D98D-4061-89D5-4EC80E43125D")]
	[ProgId("RALBEREN.EvmeFen.SDK.Realtime")]
  [ComSourceInterfaces(typeof (IRealtimeEvents))]
	public class Realtime : IRealtime, IDisposable
	{
    /// <summary>
    /// Null until ReceiveStart creates it and null again after ReceiveStop; OnReceiveComplete
    /// dereferences it, so completion events only arrive while it is set.
    /// </summary>
    private SolveRel.EvmeFen.Interop.SELDEZAReceiver.IReceiver receiver;
    /// <summary>
    /// Final home of received files, checked by VerifyPath.Directory in ReceiveStart.
    /// </summary>
    private string destinationFolder;
    /// <summary>
    /// Copy of tempFolder taken at ReceiveStart, so changing TempFolder mid-transfer does not
    /// change where OnReceiveComplete looks for files.
    /// </summary>
    private string receiveFolder;
    private bool disposed;
    private string tempFolder;
    /// <summary>
    /// Backing fields for the six events; they are read into a local before invoking so a
    /// concurrent unsubscribe cannot null them between the check and the call.
    /// </summary>
    private ReceiveStatusDelegate receiveStatus;
    private ReceiveErrorDelegate receiveError;
    private ReceiveCompleteDelegate receiveComplete;
    private SendCompleteDelegate sendComplete;
    private SendErrorDelegate sendError;
    private SendStatusDelegate sendStatus;

    public Realtime()
    {
      // The license check runs before any field is set.
      License.License.RequireMinimumLicense(LicenseType.EvmeFenSDK);
      disposed = false;
      // Default receive location until TempFolder is assigned.
      tempFolder = System.IO.Path.GetTempPath();
    }
    ~Realtime()
    {
      // Dispose returns at once if already disposed.
      this.Dispose();
    }

    /// <summary>
    /// Starts the receipt of incident and/or patient data from a EvmeFen Realtime server: the
    /// receiver writes each file into TempFolder, and ReceiveComplete moves it into directory.
    /// Returns false if the listen fails.
    /// </summary>
    public bool ReceiveStart(int port, int baud, string directory)
    {
      // The destination is checked first, so a bad directory fails before any COM object is
      // created.
      this.destinationFolder = RALBEREN.EvmeFen.Utils.VerifyPath.Directory(directory, "directory");
      this.receiveFolder = this.tempFolder;
      // The native receiver is created by its ProgId.
      this.receiver = (SolveRel.EvmeFen.Interop.SELDEZAReceiver.IReceiver)Microsoft.VisualBasic.Interaction.CreateObject("SELDEZAReceiver.Receiver");
      // The receiver's events are reached through its COM event interface; the cast must succeed
      // before any handler can be attached.
      var events = (SolveRel.EvmeFen.Interop.SELDEZAReceiver._IReceiverEvents_Event)this.receiver;
      events.StatusUpdate += this.OnNewReceiveStatus;
      events.Error += this.OnNewReceiveError;
      // Fatal and ordinary errors share one handler, so subscribers cannot tell them apart.
      events.FatalError += this.OnNewReceiveError;
      events.ReceiveComplete += this.OnReceiveComplete;
      // The native call returns an int status; any non-zero value is reported as a successful
      // start.
      return this.receiver.ReceiveFile(port, baud, this.receiveFolder) != 0;
    }

    /// <summary>
    /// Stops the receipt of incident and/or patient data from a EvmeFen Realtime server.
    /// </summary>
    public void ReceiveStop()
    {
      // A second call, or a call before ReceiveStart, returns without touching the receiver.
      if (receiver == null)
        return;
      receiver.StopReceiver(1);
      receiver = null;
    }

    #region _ReceiveStatus
    /// <summary>
    /// Event accessors use a compare-and-swap loop instead of a lock: the field is read, a combined
    /// delegate is built, and the exchange succeeds only if the field still holds the value read;
    /// otherwise the loop retries with the newer value.
    /// </summary>
    public event ReceiveStatusDelegate ReceiveStatus
    {
        add
        {
                ReceiveStatusDelegate ddelegate = this.receiveStatus;
                ReceiveStatusDelegate oldDelegate;
                do
                {
                        oldDelegate = ddelegate;
                        ReceiveStatusDelegate newDelegate = (ReceiveStatusDelegate)Delegate.Combine(oldDelegate, value);
                        ddelegate = System.Threading.Interlocked.CompareExchange<ReceiveStatusDelegate>(ref this.receiveStatus, newDelegate, oldDelegate);
                }
                while (ddelegate != oldDelegate);
        }
        // Removal follows the same retry loop; removing a handler that was never added leaves the
        // list unchanged.
        remove
        {
                ReceiveStatusDelegate ddelegate = this.receiveStatus;
                ReceiveStatusDelegate oldDelegate;
                do
                {
                        oldDelegate = ddelegate;
                        ReceiveStatusDelegate newDelegate = (ReceiveStatusDelegate)Delegate.Remove(oldDelegate, value);
                        ddelegate = System.Threading.Interlocked.CompareExchange<ReceiveStatusDelegate>(ref this.receiveStatus, newDelegate, oldDelegate);
                }
                while (ddelegate != oldDelegate);
        }
    }

    /// <summary>
    /// Converts the receiver's byte counts to a percentage before raising ReceiveStatus.
    /// </summary>
    private void OnNewReceiveStatus(int progress, int dataSize)
    {
      ReceiveStatusDelegate onProgress = this.receiveStatus;
      if (onProgress == null)
        return;
      int progress1 = progress;
      // Only positive progress is scaled; for example 512 of 2048 gives 25, while 0 or a negative
      // value is passed through unchanged.
      if (progress > 0)
        progress1 = (int) ((double) progress / (double) dataSize * 100.0);
      onProgress(progress1);
    }

    #endregion
    #region _ReceiveError
    /// <summary>
    /// Same lock-free accessor pattern as ReceiveStatus.
    /// </summary>
    public event ReceiveErrorDelegate ReceiveError
    {
        add
        {
                ReceiveErrorDelegate ddelegate = this.receiveError;
                ReceiveErrorDelegate oldDelegate;
                do
                {
                        oldDelegate = ddelegate;
                        ReceiveErrorDelegate newDelegate = (ReceiveErrorDelegate)Delegate.Combine(oldDelegate, value);
                        ddelegate = System.Threading.Interlocked.CompareExchange<ReceiveErrorDelegate>(ref this.receiveError, newDelegate, oldDelegate);
                }
                while (ddelegate != oldDelegate);
        }
        remove
        {
                ReceiveErrorDelegate ddelegate = this.receiveError;
                ReceiveErrorDelegate oldDelegate;
                do
                {
                        oldDelegate = ddelegate;
                        ReceiveErrorDelegate newDelegate = (ReceiveErrorDelegate)Delegate.Remove(oldDelegate, value);
                        ddelegate = System.Threading.Interlocked.CompareExchange<ReceiveErrorDelegate>(ref this.receiveError, newDelegate, oldDelegate);
                }
                while (ddelegate != oldDelegate);
        }
    }

    /// <summary>
    /// Only the error code reaches subscribers; errorSource is dropped.
    /// </summary>
    private void OnNewReceiveError(int errorCode, int errorSource)
    {
      ReceiveErrorDelegate onError = this.receiveError;
      if (onError == null)
        return;
      onError(errorCode);
    }

    #endregion
    #region _ReceiveComplete
    /// <summary>
    /// Same lock-free accessor pattern as ReceiveStatus.
    /// </summary>
    public event ReceiveCompleteDelegate ReceiveComplete
    {
        add
        {
                ReceiveCompleteDelegate ddelegate = this.receiveComplete;
                ReceiveCompleteDelegate oldDelegate;
                do
                {
                        oldDelegate = ddelegate;
                        ReceiveCompleteDelegate newDelegate = (ReceiveCompleteDelegate)Delegate.Combine(oldDelegate, value);
                        ddelegate = System.Threading.Interlocked.CompareExchange<ReceiveCompleteDelegate>(ref this.receiveComplete, newDelegate, oldDelegate);
                }
                while (ddelegate != oldDelegate);
        }
        remove
        {
                ReceiveCompleteDelegate ddelegate = this.receiveComplete;
                ReceiveCompleteDelegate oldDelegate;
                do
                {
                        oldDelegate = ddelegate;
                        ReceiveCompleteDelegate newDelegate = (ReceiveCompleteDelegate)Delegate.Remove(oldDelegate, value);
                        ddelegate = System.Threading.Interlocked.CompareExchange<ReceiveCompleteDelegate>(ref this.receiveComplete, newDelegate, oldDelegate);
                }
                while (ddelegate != oldDelegate);
        }
    }

    /// <summary>
    /// Both arguments are ignored; the file list is taken from the receiver itself.
    /// </summary>
    private void OnReceiveComplete(int returnStatus, int dataSize)
    {
      ReceiveCompleteDelegate onComplete = this.receiveComplete;
      // With no subscriber the files are neither moved nor dequeued, and they stay in the receive
      // folder.
      if (onComplete == null)
        return;
      // GetNextFile advances the receiver's current Filename and returns non-zero while files
      // remain.
      while (this.receiver.GetNextFile() != 0)
      {
        // File.Move keeps the same file name in the destination and throws if a file of that name
        // already exists there, which stops the loop.
        System.IO.File.Move(System.IO.Path.Combine(this.receiveFolder, this.receiver.Filename), System.IO.Path.Combine(this.destinationFolder, this.receiver.Filename));
        // Subscribers are told only after the move, so the name refers to a file already in the
        // destination folder.
        onComplete(this.receiver.Filename);
      }
    }

    #endregion
    #region Send
    /// <summary>
    /// Uses none of its arguments: each send event that has subscribers is raised once with -1
    /// values, and the method returns -1.
    /// </summary>
    [Obsolete]
    public int Send(string dataFile, string destination, string firstName, string lastName, string middle, string runNumber, string patientId)
    {
      this.sendComplete?.Invoke(-1);
      this.sendError?.Invoke(-1, -1, -1);
      this.sendStatus?.Invoke(-1, -1);
      return -1;
    }

    #region _SendComplete
    /// <summary>
    /// Same lock-free accessor pattern as ReceiveStatus.
    /// </summary>
    [Obsolete]
    public event SendCompleteDelegate SendComplete
    {
        add
        {
                SendCompleteDelegate ddelegate = this.sendComplete;
                SendCompleteDelegate oldDelegate;
                do
                {
                        oldDelegate = ddelegate;
                        SendCompleteDelegate newDelegate = (SendCompleteDelegate)Delegate.Combine(oldDelegate, value);
                        ddelegate = System.Threading.Interlocked.CompareExchange<SendCompleteDelegate>(ref this.sendComplete, newDelegate, oldDelegate);
                }
                while (ddelegate != oldDelegate);
        }
        remove
        {
                SendCompleteDelegate ddelegate = this.sendComplete;
                SendCompleteDelegate oldDelegate;
                do
                {
                        oldDelegate = ddelegate;
                        SendCompleteDelegate newDelegate = (SendCompleteDelegate)Delegate.Remove(oldDelegate, value);
                        ddelegate = System.Threading.Interlocked.CompareExchange<SendCompleteDelegate>(ref this.sendComplete, newDelegate, oldDelegate);
                }
                while (ddelegate != oldDelegate);
        }
    }

    #endregion
    #region _SendError
    /// <summary>
    /// Same lock-free accessor pattern as ReceiveStatus.
    /// </summary>
    [Obsolete]
    public event SendErrorDelegate SendError
    {
        add
        {
                SendErrorDelegate ddelegate = this.sendError;
                SendErrorDelegate oldDelegate;
                do
                {
                        oldDelegate = ddelegate;
                        SendErrorDelegate newDelegate = (SendErrorDelegate)Delegate.Combine(oldDelegate, value);
                        ddelegate = System.Threading.Interlocked.CompareExchange<SendErrorDelegate>(ref this.sendError, newDelegate, oldDelegate);
                }
                while (ddelegate != oldDelegate);
        }
        remove
        {
                SendErrorDelegate ddelegate = this.sendError;
                SendErrorDelegate oldDelegate;
                do
                {
                        oldDelegate = ddelegate;
                        SendErrorDelegate newDelegate = (SendErrorDelegate)Delegate.Remove(oldDelegate, value);
                        ddelegate = System.Threading.Interlocked.CompareExchange<SendErrorDelegate>(ref this.sendError, newDelegate, oldDelegate);
                }
                while (ddelegate != oldDelegate);
        }
    }

    #endregion
  
    #region _SendStatus
    /// <summary>
    /// Same lock-free accessor pattern as ReceiveStatus.
    /// </summary>
    [Obsolete]
    public event SendStatusDelegate SendStatus
    {
        add
        {
                SendStatusDelegate ddelegate = this.sendStatus;
                SendStatusDelegate oldDelegate;
                do
                {
                        oldDelegate = ddelegate;
                        SendStatusDelegate newDelegate = (SendStatusDelegate)Delegate.Combine(oldDelegate, value);
                        ddelegate = System.Threading.Interlocked.CompareExchange<SendStatusDelegate>(ref this.sendStatus, newDelegate, oldDelegate);
                }
                while (ddelegate != oldDelegate);
        }
        remove
        {
                SendStatusDelegate ddelegate = this.sendStatus;
                SendStatusDelegate oldDelegate;
                do
                {
                        oldDelegate = ddelegate;
                        SendStatusDelegate newDelegate = (SendStatusDelegate)Delegate.Remove(oldDelegate, value);
                        ddelegate = System.Threading.Interlocked.CompareExchange<SendStatusDelegate>(ref this.sendStatus, newDelegate, oldDelegate);
                }
                while (ddelegate != oldDelegate);
        }
    }

    #endregion
	
    #endregion

    /// <summary>
    /// Each get reads the registry again; nothing is cached.
    /// </summary>
    [Obsolete]
    public string ServerAddress
    {
      get
      {
          GetDestination(out string address, out int port);
          return address;
      }
      set
      {
        if (value == null)
          throw new ArgumentNullException();
        // The current port is re-read so that only the address changes.
        SetDestination(value, ServerPort);
      }
    }

    [Obsolete]
    public int ServerPort
    {
      get
      {
          GetDestination(out string address, out int port);
          return port;
      }
      set
      {
        // The current address is re-read so that only the port changes.
        SetDestination(ServerAddress, value);
      }
    }

    private static void GetDestination(out string address, out int port)
    {
      RegistryKey registryKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\EvmeFen-7348468A-0BB7-4F90-88E7-A8D1B088A787\\RALBEREN\\SDK\\Realtime");
      string server = registryKey?.GetValue("Server") as string;
      if (server != null)
      {
        string[] strArray = server.Split(':');
        address = strArray[0];
        port = int.Parse(strArray[1]);
      }
      else
      {
        address = "127.0.0.1";
        port = 80;
      }
    }

    /// <summary>
    /// Writes the pair back in the same "host:port" form that GetDestination reads.
    /// </summary>
    private static void SetDestination(string address, int port)
    {
      RegistryKey subKey;
      // CreateSubKey opens the key, or creates it if absent; a null result skips the write without
      // error.
      if ((subKey=Registry.LocalMachine.CreateSubKey("SOFTWARE\\EvmeFen-7348468A-0BB7-4F90-88E7-A8D1B088A787\\RALBEREN\\SDK\\Realtime")) == null)
        return;
      // The invariant culture keeps the port as plain digits, so GetDestination's int.Parse can
      // read it back.
      subKey.SetValue("Server", (object) (address + ":" + port.ToString((IFormatProvider) CultureInfo.InvariantCulture)));
      subKey.Flush();
    }

    [Obsolete]
    public Encryption EncryptionMethod
    {
      get
      {
        RegistryKey registryKey= Registry.LocalMachine.OpenSubKey("SOFTWARE\\EvmeFen-7348468A-0BB7-4F90-88E7-A8D1B088A787\\RALBEREN\\SDK\\Realtime");
        // Only a stored integer 1 means Symmetric; a missing key, a missing value, a non-int value
        // or any other number reads as SSL.
        if (registryKey == null || 1 != (registryKey.GetValue("Encryption") as int? ?? 0))
          return Encryption.SSL;
        return Encryption.Symmetric;
      }
      set
      {
        RegistryKey subKey;
        if ((subKey=Registry.LocalMachine.CreateSubKey("SOFTWARE\\EvmeFen-7348468A-0BB7-4F90-88E7-A8D1B088A787\\RALBEREN\\SDK\\Realtime")) == null)
          return;
        // Enum values other than SSL and Symmetric write nothing, though the key is still flushed.
        switch (value)
        {
          case Encryption.SSL:
            subKey.SetValue("Encryption", (object) 0);
            break;
          case Encryption.Symmetric:
            subKey.SetValue("Encryption", (object) 1);
            break;
        }
        subKey.Flush();
      }
    }

    [Obsolete]
    public string SymmetricPassword
    {
      get
      {
        // Empty string is returned only when the Encryption key is absent; if the key exists
        // without a SymmetricKey value, GetValue yields null and so does this getter.
        string str = "";
        RegistryKey registryKey;
        // Unlike the settings above, this uses the Encryption subkey, not SDK\Realtime.
        if ((registryKey=Registry.LocalMachine.OpenSubKey("SOFTWARE\\EvmeFen-7348468A-0BB7-4F90-88E7-A8D1B088A787\\RALBEREN\\Encryption"))!=null)
          str = (string) registryKey.GetValue("SymmetricKey");
        return str;
      }
      set
      {
        if (value == null)
          throw new ArgumentNullException();
        RegistryKey subKey;
        if ((subKey=Registry.LocalMachine.CreateSubKey("SOFTWARE\\EvmeFen-7348468A-0BB7-4F90-88E7-A8D1B088A787\\RALBEREN\\Encryption")) == null)
          return;
        subKey.SetValue("SymmetricKey", (object) value);
        subKey.Flush();
      }
    }

    /// <summary>
    /// A temporary folder location that is used on the Mobile device to store
    /// the transmitted data file(s).  A good practive might be to set this value
    /// to your applications APPDATA folder.
    /// </summary>
    public string TempFolder
    {
        get
        {
          // Read by ReceiveStart only, so a new value applies from the next start.
          return this.tempFolder;
        }
        set
        {
            // The value goes through VerifyPath.Directory before it is stored.
            this.tempFolder = RALBEREN.EvmeFen.Utils.VerifyPath.Directory(value, null);
        }
    }

    /// <summary>
    /// Stops Processing Incoming/Outgoing records and releases the resources
    /// used in this opperation.
    /// </summary>
    public void Dispose()
    {
        try
        {
            // The flag makes repeated calls, including the one from the finalizer, return early.
            if (this.disposed)
                return;
            if (this.receiver != null)
                this.receiver.StopReceiver(1);
            this.disposed = true;
            // Reached only if stopping succeeds; any exception is swallowed and leaves disposed
            // false, so a later call tries again.
            GC.SuppressFinalize((object) this);
        }
        catch
        {
        }
    }
	}

  /// <summary>
  /// Assists in preparing fax numbers for dialing.
  /// </summary>
  public class SendFax
  {
    /// <summary>
    /// All members are static; the instance carries no state.
    /// </summary>
    public SendFax()
    {
    }

    public static bool IsValidPhoneNumber(string value)
    {
      if (value == null)
        throw new ArgumentNullException("Phone Number Cannot Be Null");
      // Allows digits, at most one x, X, p or P, then more digits. An empty string also matches;
      // "5551234x12" passes, and "555-1234" fails because of the dash.
      return Regex.IsMatch(value, "^[1234567890]*[xXp]?[0-9]*$", RegexOptions.IgnoreCase);
    }

    public static string RemoveNonDialableCharacters(string phoneNumber)
    {
      if (phoneNumber == null)
        throw new ArgumentNullException("phoneNumber");
      // Characters outside the negated class are deleted; for example "(555) 123-4567x12" becomes
      // "5551234567x12".
      return new Regex("[^p|^P|^x|^X|0-9]").Replace(phoneNumber, string.Empty);
    }
  }

}
