/*
 * Wraps a SerialPort so a caller can open it off its own thread and exchange raw bytes with it.
 * The caller sets PortName, BaudRate, DataBits, StopBits and Parity, then calls BeginOpening. A
 * BackgroundWorker runs Open, and the result comes back through the Opened event. Incoming data is
 * handed out as byte arrays through ReceivedBytes. Write converts a hex string and sends the bytes
 * only while the port is open.
 */
using System.IO.Ports;
using System.Windows;
using NLog;

namespace Telranor.eNet.Video.Ptz
{
    class CommPort
    {
        private static Logger _logger = LogManager.GetLogger("PtzLog");

        public delegate void ReceivedBytesHandler(ReceivedBytesArgs e);
        public event ReceivedBytesHandler ReceivedBytes;

        public delegate void OpenedHandler(OpenedArgs e);
        public event OpenedHandler Opened;

        private SerialPort _serialPort;

        public string PortName
        {
            get;
            set;
        }

        public int BaudRate
        {
            get;
            set;
        }

        public int DataBits
        {
            get;
            set;
        }

        public StopBits StopBits
        {
            get;
            set;
        }

        public Parity Parity
        {
            get;
            set;
        }

        private System.ComponentModel.BackgroundWorker _openPortWorker;

        public CommPort()
        {
            _serialPort = new SerialPort();
            _serialPort.DataReceived += _serialPort_DataReceived;
            _serialPort.ErrorReceived += _serialPort_ErrorReceived;

            _openPortWorker = new System.ComponentModel.BackgroundWorker();
            _openPortWorker.DoWork += _openPortWorker_DoWork;
            _openPortWorker.RunWorkerCompleted += _openPortWorker_RunWorkerCompleted;
        }

        void _serialPort_ErrorReceived(object sender, SerialErrorReceivedEventArgs e)
        {
            _logger.Log(LogLevel.Error, "SerialPort error: " + e.EventType.ToString());
        }

        void _serialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            // SerialPort raises DataReceived on a secondary thread, so ReceivedBytes handlers run
            // there. The buffer is sized to the bytes pending at this moment, and if none are
            // pending the handlers get an empty array.
            int bytesToRead = _serialPort.BytesToRead;

            byte[] received = new byte[bytesToRead];

            _serialPort.Read(received, 0, bytesToRead);

            // The bytes have already been taken out of the port's buffer, so they are lost when
            // nobody subscribes.
            if (ReceivedBytes != null)
            {
                ReceivedBytesArgs args = new ReceivedBytesArgs();
                args.Bytes = received;

                ReceivedBytes(args);
            }
        }

        public bool BeginOpening()
        {
            // Only one open can run at a time. A call made while the worker is busy returns false
            // and is not queued.
            if (_openPortWorker.IsBusy == true)
            {
                return false;
            }

            _openPortWorker.RunWorkerAsync();
            return true;
        }

        void _openPortWorker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            e.Result = Open();
        }

        void _openPortWorker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            if (Opened != null)
            {
                OpenedArgs args = new OpenedArgs();
                args.Opened = (bool)e.Result;
                Opened(args);
            }
        }

        private bool Open()
        {
            // SerialPort rejects a PortName change while it is open, so closing first lets Open be
            // repeated with new settings.
            Close();

            try
            {

                if (string.IsNullOrEmpty(PortName))
                {
                    return false;
                }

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
                // Any exception raised while applying the settings or opening, such as a bad value
                // or a busy port, shows up only as false.
                return false;
            }
        }

        public void Close()
        {
            if (_serialPort.IsOpen == true)
            {
                _serialPort.Close();
            }
        }

        public bool Write(string hexString)
        {
            byte[] bytes = HexUtilities.HexStringToBytes(hexString);

            try
            {
                // A closed port and a failed write both return false, so callers can't tell the
                // two apart.
                if (_serialPort.IsOpen == false)
                {
                    return false;
                }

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
