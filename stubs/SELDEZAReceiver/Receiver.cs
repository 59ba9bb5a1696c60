// Stand-in for the coclass Receiver of the native SELDEZAReceiver COM server, which receives files
// from a device over a serial line and reports them through _IReceiverEvents. There is no COM and
// no serial device here: Interaction.CreateObject finds this class by its ProgId, and the line is
// a TCP connection on 127.0.0.1 at the port number given. Each connection carries one file: its
// name and its length in bytes, a line each (UTF-8), then its bytes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using SolveRel.EvmeFen.Interop.SELDEZAReceiver;

namespace SELDEZAReceiver
{
    [ProgId("SELDEZAReceiver.Receiver")]
    public class Receiver : IReceiver, _IReceiverEvents_Event
    {
        private readonly Queue<string> _received = new Queue<string>();
        private TcpListener _listener;
        private TcpClient _client;
        private Thread _thread;
        private string _directory;

        public event _IReceiverEvents_ErrorEventHandler Error;
        public event _IReceiverEvents_FatalErrorEventHandler FatalError;
        public event _IReceiverEvents_StatusUpdateEventHandler StatusUpdate;
        public event _IReceiverEvents_ReceiveCompleteEventHandler ReceiveComplete;

        public string Filename { get; private set; }

        /// <summary>
        /// Listens on the port and writes each file received into directory; 0 if the listen
        /// fails, 1 otherwise. The baud rate has no meaning on this line.
        /// </summary>
        public int ReceiveFile(int port, int baud, string directory)
        {
            try
            {
                _listener = new TcpListener(IPAddress.Loopback, port);
                _listener.Start();
            }
            catch (SocketException)
            {
                _listener = null;
                return 0;
            }

            _directory = directory;
            _thread = new Thread(Listen) { IsBackground = true };
            _thread.Start();
            return 1;
        }

        /// <summary>
        /// Stops listening; a file being received is dropped.
        /// </summary>
        public int StopReceiver(int nInterrupt)
        {
            if (_listener == null)
            {
                return 0;
            }

            _listener.Stop();
            _listener = null;
            _client?.Close();
            _thread.Join();
            return 1;
        }

        /// <summary>
        /// Moves Filename to the next file received; 0 when there is none.
        /// </summary>
        public int GetNextFile()
        {
            lock (_received)
            {
                if (_received.Count == 0)
                {
                    return 0;
                }

                Filename = _received.Dequeue();
                return 1;
            }
        }

        public int StartReceiver(int nPort, int nBps, int nLogging, int lHWnd)
        {
            throw new NotSupportedException("This stand-in receives through ReceiveFile only.");
        }

        public void CancelTransfer()
        {
            throw new NotSupportedException("This stand-in receives through ReceiveFile only.");
        }

        private void Listen()
        {
            var listener = _listener;
            while (true)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (SocketException)
                {
                    // Stopped.
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }

                using (_client = client)
                {
                    Receive(client.GetStream());
                }
            }
        }

        private void Receive(Stream stream)
        {
            int length = 0;
            try
            {
                var name = Path.GetFileName(ReadLine(stream));
                length = int.Parse(ReadLine(stream));
                var received = 0;
                using (var file = File.Create(Path.Combine(_directory, name)))
                {
                    var buffer = new byte[1024];
                    while (received < length)
                    {
                        var read = stream.Read(buffer, 0, Math.Min(buffer.Length, length - received));
                        if (read == 0)
                        {
                            throw new EndOfStreamException();
                        }

                        file.Write(buffer, 0, read);
                        received += read;
                        StatusUpdate?.Invoke(received, length);
                    }
                }

                lock (_received)
                {
                    _received.Enqueue(name);
                }
                ReceiveComplete?.Invoke(0, length);
            }
            catch (Exception e) when (e is IOException || e is FormatException || e is ArgumentException || e is ObjectDisposedException)
            {
                Error?.Invoke(Marshal.GetHRForException(e), 0);
            }
        }

        private static string ReadLine(Stream stream)
        {
            var bytes = new List<byte>();
            int b;
            while ((b = stream.ReadByte()) != '\n')
            {
                if (b < 0)
                {
                    throw new EndOfStreamException();
                }

                bytes.Add((byte)b);
            }
            return Encoding.UTF8.GetString(bytes.ToArray()).TrimEnd('\r');
        }
    }
}
