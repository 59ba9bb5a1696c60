using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using RALBEREN.EvmeFen.License;

using RALBEREN.EvmeFen.Resource;
using RALBEREN.EvmeFen.Utils;
using System.Linq;

namespace RALBEREN.EvmeFen.Transfer
{
    /// <summary>
    /// This class provides methods for transfering files from an AED via a Serial Port
    /// </summary>
    [ProgId("RALBEREN.EvmeFen.Transfer.SerialTransfer")]
    [ComSourceInterfaces(typeof(ITransferEvents))]
    [Guid("A7668BE5-35EA-4f5a-8F22-B8587BCDAC2F")]
    public class SerialTransfer : ISerialTransfer
    {
        /// <summary>
        /// The com port to use
        /// </summary>
        private int _port = 1;

        /// <summary>
        /// The baud rate to use (Beware RS-232 cables vary in length with the highest speed, the shorter (i.e. 10ft or less)
        /// is better)
        /// </summary>
        private int _baud = 115200;

        /// <summary>
        /// Contains the transmission process
        /// </summary>
        private ZModemReceiveSession _serialTransfer;

        /// <summary>
        /// Has the process finished fine.
        /// </summary>
        private bool _isTransferComplete;

        /// <summary>
        /// Is the transfer process cancelled.
        /// </summary>
        private bool _isTransferCancelled;

        /// <summary>
        /// Last error occurred during transmission.
        /// </summary>
        private string _lastTransferError;

        /// <summary>
        /// The progress event
        /// </summary>
        private ProgressHandler _progressHandler;

        /// <summary>
        /// Initializes a new instance of the <see cref="SerialTransfer"/> class.
        /// </summary>
        public SerialTransfer()
        {
            ILicense license = new License.License();
            license.ValidateLicense();

            // Init some required variables
            _port = 1;
            _baud = 115200;
        }

        /// <summary>
        /// Sets the port.
        /// </summary>
        /// <value>The port.</value>
        public int Port
        {
            set { _port = value; }
        }

        /// <summary>
        /// Sets the baud.
        /// </summary>
        /// <value>The baud.</value>
        public int Baud
        {
            set { _baud = value; }
        }

        /// <summary>
        /// Occurs when [progress changed].
        /// </summary>
        public event ProgressHandler Progress
        {
            add { _progressHandler += value; }
            remove { _progressHandler -= value; }
        }

        /// <summary>
        /// The read.
        /// </summary>
        /// <param name="filePath">The file path of the asset</param>
        /// <exception cref="Exception">Throws an error if something goes wrong while communicating with the file.</exception>
        public void Read(string filePath)
        {
            // Check if the target directory exists
            VerifyPath.ParentDirectory(filePath, Resources.FilePath);
            string currentDirectory = Path.GetDirectoryName(filePath) ?? string.Empty;

            // Check if file exists, if yes then erase it
            if (File.Exists(filePath))
                File.Delete(filePath);

            string tempFilePath = string.Empty;

            try
            {
                // Initialize the variables 
                _isTransferComplete = false;
                _isTransferCancelled = false;
                _lastTransferError = string.Empty;

                // Create a instance of the Transfer class
                _serialTransfer = new ZModemReceiveSession(_port, _baud, currentDirectory);

                // Attempt to initialize the device
                _serialTransfer.SetEnabled(true);

                // Attach to the progress, completed and error events
                _serialTransfer.AddProgressChanged(new ZModemReceiveSession.ProgressHandler2(FileTransferProgress));
                _serialTransfer.AddFileCompleted(new ZModemReceiveSession.FileCompletedHandler(FileTransferComplete));
                _serialTransfer.AddMessage(new ZModemReceiveSession.MessageHandler(FileTransferError));
                _serialTransfer.AddNotice(new ZModemReceiveSession.NoticeHandler(FileTransferError));

                // start transfer
                if (_serialTransfer.StartReceive(true) != 0)
                    throw new Exception(String.Format(Resources.ErrorWhileAttemptingRs232));

                // Let the transfer take over the port.
                while (!_isTransferComplete && !_isTransferCancelled)
                {
                    Application.DoEvents();
                    Thread.Sleep(100);
                }


                // See if the transfer process was success.
                // True -> Copy the file which was transmitted to the target path
                if (!String.IsNullOrEmpty(_serialTransfer.GetLastFileName()))
                {
                    tempFilePath = Path.Combine(currentDirectory, _serialTransfer.GetLastFileName());
                    if (_isTransferComplete)
                    {
                        File.Copy(tempFilePath, filePath);
                    }
                }

                if (_lastTransferError.Length > 0)
                    throw new Exception(_lastTransferError);
            }
            finally
            {
                //Cleanup
                _serialTransfer.Stop();
                _serialTransfer = null;
                
                // Remove temp file
                if (!String.IsNullOrEmpty(tempFilePath) && File.Exists(tempFilePath))
                {
                    File.Delete(tempFilePath);
                }
            }
        }

        /// <summary>
        /// Handler for Transfer complete event.
        /// This handler will be called on transfer completion.
        /// </summary>
        /// <param name="sFileName">Name of transferred file</param>
        private void FileTransferComplete(string sFileName)
        {
            if (_progressHandler != null)
                _progressHandler(100);

            _isTransferComplete = true;
        }

        /// <summary>
        /// Handler for Transfer percentage complete event.
        /// </summary>
        /// <param name="progress">The progress.</param>
        private void FileTransferProgress(int progress)
        {
            if (_progressHandler != null)
                _progressHandler(progress);
        }

        /// <summary>
        /// Cancel the read
        /// </summary>
        public void CancelRead()
        {
            _isTransferCancelled = true;

            if (_serialTransfer != null)
                _serialTransfer.Stop();
        }

        /// <summary>
        /// Handler for Transfer error event.
        /// This handler will be called whenever there is an error with
        /// the file transfer.
        /// </summary>
        /// <param name="sFileName">Error Message</param>
        private void FileTransferError(string sFileName)
        {
            _isTransferCancelled = true;
            _lastTransferError = String.Format(Resources.ErrorWhileReceivingRs232, sFileName);
        }
    }
}
