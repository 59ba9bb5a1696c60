using NLog;
using System;
using System.ComponentModel;
using System.IO.Ports;

namespace Telranor.eNet.midaTra
{
    /// <summary>
    /// Carries the bytes of a single DataReceived event, so one camera reply may be split across
    /// several of these events.
    /// </summary>
    internal class ReceivedBytesArgs : EventArgs
    {
        /// <summary>
        /// Serial Bytes
        /// </summary>
        public byte[] Bytes { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public ReceivedBytesArgs()
        {

        }
    }

    /// <summary>
    /// This class is for event args that contain an Opened boolean
    /// </summary>
    internal class OpenedArgs : EventArgs
    {
        /// <summary>
        /// Opened
        /// </summary>
        public bool Opened { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public OpenedArgs()
        {

        }
    }

    /// <summary>
    /// Wraps a SerialPort that is opened on a background worker, so the caller learns the result
    /// through the Opened event and is not blocked while the port opens.
    /// </summary>
    internal class CommPort
    {
        private static Logger _logger = LogManager.GetLogger("PtzLog");
        private SerialPort _serialPort;
        private BackgroundWorker _openPortWorker;

        /// <summary>
        /// Serial port name, like COM1 or COM3
        /// </summary>
        public string PortName { get; set; }

        /// <summary>
        /// BaudRate, like 9600
        /// </summary>
        public int BaudRate { get; set; }

        /// <summary>
        /// Data Bits, like 8
        /// </summary>
        public int DataBits { get; set; }

        /// <summary>
        /// Stop Bits, like one
        /// </summary>
        public StopBits StopBits { get; set; }

        /// <summary>
        /// Parity, like none
        /// </summary>
        public Parity Parity { get; set; }


        /// <summary>
        /// Delegate safe event handler for when bytes are received
        /// </summary>
        /// <param name="e"></param>
        public delegate void ReceivedBytesHandler(ReceivedBytesArgs e);


        /// <summary>
        /// This event is called when bytes are received
        /// </summary>
        public event ReceivedBytesHandler ReceivedBytes;


        /// <summary>
        /// Delegate safe event handler for port open result
        /// </summary>
        /// <param name="e"></param>
        public delegate void OpenedHandler(OpenedArgs e);


        /// <summary>
        /// This event is called when the port is done opening, with the result
        /// </summary>
        public event OpenedHandler Opened;


        /// <summary>
        /// Constructor
        /// </summary>
        public CommPort()
        {
            _serialPort = new SerialPort();
            _serialPort.DataReceived += _serialPort_DataReceived;
            _serialPort.ErrorReceived += _serialPort_ErrorReceived;

            _openPortWorker = new BackgroundWorker();
            _openPortWorker.DoWork += _openPortWorker_DoWork;
            _openPortWorker.RunWorkerCompleted += _openPortWorker_RunWorkerCompleted;
        }

        private void _serialPort_ErrorReceived(object sender, SerialErrorReceivedEventArgs e)
        {
            _logger.Log(NLog.LogLevel.Error, "SerialPort error: " + e.EventType.ToString());
        }


        /// <summary>
        /// Runs on a thread-pool thread and not on the UI thread, so ReceivedBytes handlers must
        /// marshal to the dispatcher before they touch WPF controls.
        /// </summary>
        private void _serialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            // Reads only what is buffered now; with zero bytes the event is still raised with an
            // empty array.
            int count = _serialPort.BytesToRead;
            byte[] bytes = new byte[count];
            _serialPort.Read(bytes, 0, count);

            if (ReceivedBytes != null)
            {
                ReceivedBytesArgs args = new ReceivedBytesArgs();
                args.Bytes = bytes;
                ReceivedBytes(args);
            }
        }


        /// <summary>
        /// Call this to begin asynchronously opening the comm port
        /// </summary>
        /// <returns>True if started; False if already busy</returns>
        public bool BeginOpening()
        {
            if (_openPortWorker.IsBusy) return false;

            _openPortWorker.RunWorkerAsync();
            return true;
        }


        private void _openPortWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            e.Result = Open();
        }


        /// <summary>
        /// Runs on the thread that called BeginOpening when that thread has a synchronization
        /// context, such as the UI thread.
        /// </summary>
        private void _openPortWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (Opened != null)
            {
                OpenedArgs args = new OpenedArgs();
                // Open never throws, so Result is always a bool and this cast cannot fail on a
                // worker error.
                args.Opened = (bool)e.Result;
                Opened(args);
            }
        }


        /// <summary>
        /// Closes any open port first so that new port settings can be applied, since SerialPort
        /// rejects a PortName change while it is open.
        /// </summary>
        private bool Open()
        {
            Close();

            try
            {
                // An empty port name counts as "not configured" and gives false, with no
                // exception.
                if (string.IsNullOrEmpty(PortName)) return false;

                _serialPort.PortName = PortName;
                _serialPort.BaudRate = BaudRate;
                _serialPort.DataBits = DataBits;
                _serialPort.StopBits = StopBits;
                _serialPort.Parity = Parity;

                _serialPort.Open();

                return true;
            }
            catch
            {
                return false;
            }
        }


        public void Close()
        {
            if (_serialPort.IsOpen) _serialPort.Close();
        }


        /// <summary>
        /// Takes the command as a hex string, for example "81 01 06 01", and gives false if the
        /// port is closed or the write fails.
        /// </summary>
        public bool Write(string hexString)
        {
            // This runs outside the try, so an exception from the conversion reaches the caller
            // and is not turned into false.
            byte[] bytes = HexUtilities.HexStringToBytes(hexString);
            try
            {
                if (!_serialPort.IsOpen) return false;

                _serialPort.Write(bytes, 0, bytes.Length);
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
