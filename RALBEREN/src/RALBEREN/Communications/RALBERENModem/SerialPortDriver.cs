using System;
using System.IO.Ports;
using System.Collections.Generic;
using System.Threading;

namespace RALBEREN.Communications.RALBERENModem
{
	/// <summary>
	/// Provides a class abstraction for communication over a RS-232C Serial port.
	/// </summary>
	public class SerialPortDriver : ByteStreamDriver
	{
		#region Member Variables
		private SerialPort serPort;
		private bool connectionParamsChangedClosed;
		private Queue<byte[]> bufferFilledEvents;

		// Port params
		private string _portName = @"COM1";
		private int _baudRate = 38400;
		private int _dataBits = 8;
		private System.IO.Ports.StopBits _stopBits = System.IO.Ports.StopBits.One;
		private DriverParity _parity;

		// Internal Workings
		private Thread dataEventThreaded;
		private volatile bool dataEventThreadShouldStop;

		// Delegates
		private DataReceivedHandler m_DataReceivedEvent;
		private DataSentHandler m_DataSentEvent;
		private ErrorHandler m_ErrorEvent;

		// Events
		/// <summary>
		/// Event that is fired after the serial port parameters have changed
		/// </summary>
		public event PortParametersChangedHandler PortParametersChanged;
		#endregion

		#region Constructor
		/// <summary>
		/// Create new SerialPortDriver
		/// </summary>
		public SerialPortDriver()
		{
			bufferFilledEvents = new Queue<byte[]>();
			// The reader thread starts before serPort exists. RecieveBytes checks for null and an
			// open port, so the thread idles until the port is opened.
			StartNewEventQueueThread();
			serPort = new SerialPort();
			serPort.ErrorReceived += new SerialErrorReceivedEventHandler(RelaySerialPortErrorForwardErrorEvent);
			serPort.PinChanged += new SerialPinChangedEventHandler(RelaySerialPortPinChangedEventToDriver);

			serPort.RtsEnable = true;
			serPort.DtrEnable = true;
			serPort.Handshake = Handshake.None;
			// Kept when ports are rebuilt, because CreateNewSerialPortFromProperties copies it
			// from the old port.
			serPort.ReadBufferSize = 1000000;
		}
		#endregion

		#region Events
		/// <summary>
		/// Event that is triggered when any data bytes are received from the serial port
		/// </summary>
		public override event DataReceivedHandler DataReceived
		{
			// Lock-free subscribe. If another thread changes the delegate between the read and the
			// CompareExchange, the combine is retried on the new value so neither change is lost.
			// The same pattern is used for every event below.
			add
			{
				DataReceivedHandler comparand, exchangeValue;
				do
				{
					comparand = m_DataReceivedEvent;
					exchangeValue = (DataReceivedHandler)System.Delegate.Combine(comparand, value);
				} while (comparand != System.Threading.Interlocked.CompareExchange(ref m_DataReceivedEvent, exchangeValue, comparand));
			}
			remove
			{
				DataReceivedHandler comparand, exchangeValue;
				do
				{
					comparand = m_DataReceivedEvent;
					exchangeValue = (DataReceivedHandler)System.Delegate.Remove(comparand, value);
				} while (comparand != System.Threading.Interlocked.CompareExchange(ref m_DataReceivedEvent, exchangeValue, comparand));
			}
		}

		/// <summary>
		/// Event that is triggered when data is transmitted over the serial port
		/// </summary>
		public override event DataSentHandler DataSent
		{
			add
			{
				DataSentHandler comparand, exchangeValue;
				do
				{
					comparand = m_DataSentEvent;
					exchangeValue = (DataSentHandler)System.Delegate.Combine(comparand, value);
				} while (comparand != System.Threading.Interlocked.CompareExchange(ref m_DataSentEvent, exchangeValue, comparand));
			}
			remove
			{
				DataSentHandler comparand, exchangeValue;
				do
				{
					comparand = m_DataSentEvent;
					exchangeValue = (DataSentHandler)System.Delegate.Remove(comparand, value);
				} while (comparand != System.Threading.Interlocked.CompareExchange(ref m_DataSentEvent, exchangeValue, comparand));
			}
		}

		/// <summary>
		/// Event that is triggered when an error occurred in the serial port
		/// </summary>
		public override event ErrorHandler ErrorEvent
		{
			add
			{
				ErrorHandler comparand, exchangeValue;
				do
				{
					comparand = m_ErrorEvent;
					exchangeValue = (ErrorHandler)System.Delegate.Combine(comparand, value);
				} while (comparand != System.Threading.Interlocked.CompareExchange(ref m_ErrorEvent, exchangeValue, comparand));
			}
			remove
			{
				ErrorHandler comparand, exchangeValue;
				do
				{
					comparand = m_ErrorEvent;
					exchangeValue = (ErrorHandler)System.Delegate.Remove(comparand, value);
				} while (comparand != System.Threading.Interlocked.CompareExchange(ref m_ErrorEvent, exchangeValue, comparand));
			}
		}

		#endregion

		#region Communication Handling

		/// <summary>
		/// Start/Stop Communication on driver
		/// </summary>
		public override bool Run
		{
			get
			{
				return _Run;
			}
			set
			{
				_Run = value;
				if (value)
				{
					if (serPort != null)
					{
						if (serPort.IsOpen)
						{
							// An already open port is rebuilt from the stored fields and the
							// reader thread is restarted. connectionParamsChangedClosed decides
							// whether the rebuilt port is opened again.
							connectionParamsChangedClosed = true;
							CreateNewSerialPortFromProperties();
							StartNewEventQueueThread();
						}
						else
						{
							// Up to six open attempts with a one second pause after each of the
							// first five failures, so a busy port gets about five seconds to free
							// up. After the sixth failure the error goes to ErrorEvent
							// subscribers, or is rethrown if there are none.
							for (int iOpenAttempt = 0; iOpenAttempt < 6; iOpenAttempt++)
							{
								try
								{
									serPort.Open();
								}
								catch (Exception)
								{
									if (iOpenAttempt >= 5)
									{
										if (m_ErrorEvent != null)
										{
											m_ErrorEvent(ErrorCode.BadConfiguration);
										}
										else
										{
											throw;
										}
									}
									else
									{
										Thread.Sleep(1000);
									}
									// Skips the break so the next attempt runs. After the sixth
									// failure the loop ends with the port still closed.
									continue;
								}
								break;  // Port was successfully opened.
							}
						}
					}
				}
				else
				{
					if (serPort != null)
					{
						serPort.Close();
					}
				}
			}
		}

		#endregion

		#region Properties
		/// <summary>
		/// The name of the serial port to use (e.g. "COM1")
		/// </summary>
		public string PortName
		{
			get
			{
				return serPort.PortName;
			}
			set
			{
				SetPortName(value);
			}
		}

		/// <summary>
		/// BaudRate of the port (e.g. 9600, 28800)
		/// </summary>
		public int BaudRate
		{
			get
			{
				return serPort.BaudRate;
			}
			set
			{
				SetBaudRate(value);
			}
		}

		/// <summary>
		/// Data bitsof the serial port (Typically 8)
		/// </summary>
		public int DataBits
		{
			get
			{
				return serPort.DataBits;
			}
			set
			{
				SetDataBits(value);
			}
		}

		/// <summary>
		/// Parity 
		/// </summary>
		public DriverParity Parity
		{
			get
			{
                return MapRalberenParityToDriverParity(serPort.Parity);
            }
			set
			{
				SetParity(value);
			}
		}

		/// <summary>
		/// the amount of stop bits (0: None, 1: One, 2: Two)
		/// </summary>
		public float StopBits
		{
			get
			{
				switch (serPort.StopBits)
				{
					case System.IO.Ports.StopBits.None:
						return (float)0;
					case System.IO.Ports.StopBits.One:
						return (float)1;
					case System.IO.Ports.StopBits.OnePointFive:
						return (float)1.5;
					case System.IO.Ports.StopBits.Two:
						return (float)2;
					default:
						return (float)-1;
				}
			}
			set
			{
				// Each value is rounded into a band, for example 0.5 gives None (refused by
				// SetStopBits), 1 gives One, 1.5 gives OnePointFive and 2 or more gives Two.
				if (value <= .9)
				{
					SetStopBits(System.IO.Ports.StopBits.None);
				}
				else if (value > .9 && value <= 1.4)
				{
					SetStopBits(System.IO.Ports.StopBits.One);
				}
				else if (value > 1.4 && value <= 1.9)
				{
					SetStopBits(System.IO.Ports.StopBits.OnePointFive);
				}
				else if (value > 1.9)
				{
					SetStopBits(System.IO.Ports.StopBits.Two);
				}
				else
				{
					// Only a value that fails every comparison, such as NaN, reaches this branch.
					SetStopBits(System.IO.Ports.StopBits.None);
				}
			}
		}
		#endregion

		#region Main Event Thread

		/// <summary>
		/// Kills the old event watching thread and starts a new one
		/// </summary>
		private void StartNewEventQueueThread()
		{
			if (dataEventThreaded == null)
			{
				dataEventThreaded = new Thread(new
						ThreadStart(RecieveDataFromPortAndUpdateFlags));
				dataEventThreaded.Name = "Data Event Thread";
				dataEventThreaded.IsBackground = true;

				// The flag is cleared before Start so the new thread does not exit at once after a
				// restart.
				dataEventThreadShouldStop = false;
				dataEventThreaded.Start();
			}
			else
			{
				// The old thread is only signalled, not joined. The 500 ms sleep gives its loop,
				// which pauses 1 ms per pass, time to see the flag before a new thread is started.
				dataEventThreadShouldStop = true;
				// Wait for thread to terminate, i.e. main loop to end
				Thread.Sleep(500);
				dataEventThreaded = null;
				// This second call takes the null branch and starts the replacement thread.
				StartNewEventQueueThread();
			}
		}

		/// <summary>
		/// Monitor thread. Reads any available data from the serial port
		/// and dispatches the received bytes to the subscribers.
		/// </summary>
		private void RecieveDataFromPortAndUpdateFlags()
		{
			while (!dataEventThreadShouldStop)
			{
				// Reading and dispatching run on this thread only, so the queue is used by a
				// single thread. Subscribers receive one call per byte, in arrival order.
				RecieveBytes();
				while (bufferFilledEvents.Count > 0)
				{
					byte[] bArr = bufferFilledEvents.Dequeue();
					if (bArr != null && m_DataReceivedEvent != null)
					{
						foreach (byte b in bArr)
						{

							m_DataReceivedEvent(b);
						}
					}
				}
				// A short pause keeps the loop from spinning at full CPU when no data is waiting.
				Thread.Sleep(1);
			}
		}

		private void RecieveBytes()
		{
			byte[] bArr = null;

			if (serPort != null && serPort.IsOpen)
			{
				// Read errors are swallowed so that a port closing mid-read does not end the
				// reader thread.
				try
				{
					// Reads share this lock with TransmitBytes, so a read and a write never
					// overlap on the port.
					lock (serPort)
					{
						int bytesToRead = serPort.BytesToRead;
						if (bytesToRead < 1)
						{
							return;
						}

						bArr = new byte[bytesToRead];
						serPort.Read(bArr, 0, bytesToRead);
					}
					// The array is queued outside the lock, and handlers run later, so a slow
					// subscriber does not hold up writers.
					bufferFilledEvents.Enqueue(bArr);
				}
				catch (Exception)
				{
				}
			}
		}
		#endregion
		#region Event Handlers

		/// <summary>
		/// Relays an ErrorReceived event from the serial port ti the driver
		/// </summary>
		/// <param name="sender">The object that generated this event</param>
		/// <param name="e">Arguments that describe the event</param>
		private void RelaySerialPortErrorForwardErrorEvent(object sender, SerialErrorReceivedEventArgs e)
		{
			ErrorCode event_code;

			if (m_ErrorEvent != null)
			{
				// Each SerialError is mapped to this driver's ErrorCode. Any unlisted kind is
				// reported as UnknownError.
				switch (e.EventType)
				{
					case SerialError.Frame:
						event_code = ErrorCode.FrameError;
						break;
					case SerialError.Overrun:
						event_code = ErrorCode.BufferOverrun;
						break;
					case SerialError.RXOver:
						event_code = ErrorCode.ReceiveBufferOverrun;
						break;
					case SerialError.RXParity:
						event_code = ErrorCode.ReceiveParityError;
						break;
					case SerialError.TXFull:
						event_code = ErrorCode.SendBufferOverrun;
						break;
					default:
						event_code = ErrorCode.UnknownError;
						break;
				}
				m_ErrorEvent(event_code);
			}
		}

		/// <summary>
		/// Relays a PinChanged event from the serial port to the driver
		/// </summary>
		/// <param name="sender">The object that generated this event</param>
		/// <param name="e">Arguments that describe the event</param>
		private void RelaySerialPortPinChangedEventToDriver(object sender, SerialPinChangedEventArgs e)
		{
		}

		#endregion

		#region Property Setters

		/// <summary>
		/// Sets the new baud rate of the serial port and raises
		/// any events necessary (e.g. to relaunch the serial port)
		/// </summary>
		/// <param name="newBaudRate">The new baud rate to set to</param>
		void SetBaudRate(int newBaudRate)
		{
			// The open state is recorded before the rebuild so that
			// CreateNewSerialPortFromProperties reopens the port only if it was open. The same
			// pattern is used in every setter below.
			connectionParamsChangedClosed = serPort.IsOpen;
			_baudRate = newBaudRate;

			CreateNewSerialPortFromProperties();
			if (PortParametersChanged != null)
			{
				PortParametersChanged();
			}
		}

		/// <summary>
		/// Sets the new port name of the serial port and raises
		/// any events necessary (e.g. to relaunch the serial port)
		/// </summary>
		/// <param name="newPortName">The new port name to set to</param>
		void SetPortName(string newPortName)
		{
			connectionParamsChangedClosed = serPort.IsOpen;
			_portName = newPortName;

			CreateNewSerialPortFromProperties();
			if (PortParametersChanged != null)
			{
				PortParametersChanged();
			}
		}

		/// <summary>
		/// Sets the new number of stop bits on the serial port and raises
		/// any events necessary (e.g. to relaunch the serial port
		/// </summary>
		/// <param name="newStopBits">The new stop bits to use</param>
		void SetStopBits(System.IO.Ports.StopBits newStopBits)
		{
			if (newStopBits == System.IO.Ports.StopBits.None)
			{
				throw new ArgumentOutOfRangeException("newStopBits");
			}
			connectionParamsChangedClosed = serPort.IsOpen;
			_stopBits = newStopBits;

			CreateNewSerialPortFromProperties();
			if (PortParametersChanged != null)
			{
				PortParametersChanged();
			}
		}

		/// <summary>
		/// Sets the new # of data bits on the serial port and raises
		/// any events necessary (e.g. to relaunch the serial port
		/// </summary>
		/// <param name="newDataBits">The new data bits to use</param>
		void SetDataBits(int newDataBits)
		{
			connectionParamsChangedClosed = serPort.IsOpen;
			_dataBits = newDataBits;

			CreateNewSerialPortFromProperties();
			if (PortParametersChanged != null)
			{
				PortParametersChanged();
			}
		}

		/// <summary>
		/// Sets the new parity on the serial port and raises
		/// any events necessary (e.g. to relaunch the serial port
		/// </summary>
		/// <param name="newParity">The new parity to use</param>
		void SetParity(DriverParity newParity)
		{
			connectionParamsChangedClosed = serPort.IsOpen;
			_parity = newParity;

			CreateNewSerialPortFromProperties();
			if (PortParametersChanged != null)
			{
				PortParametersChanged();
			}
		}

        /// <summary>
        /// An internal method that maps the variasus enue values from the RALBERENModem & System.IO.Ports.
        /// </summary>
        /// <param name="parity">Parity form RALBERENModem</param>
        /// <returns>Parity from System.IO.Ports.</returns>
        private System.IO.Ports.Parity MapDriverParityToRalberenParity(DriverParity parity)
        {
            switch (parity)
            {
                case DriverParity.None:
                    return System.IO.Ports.Parity.None;
                case DriverParity.Even:
                    return System.IO.Ports.Parity.Even;
                case DriverParity.Odd:
                    return System.IO.Ports.Parity.Odd;
                case DriverParity.Mark:
                    return System.IO.Ports.Parity.Mark;
                case DriverParity.Space:
                    return System.IO.Ports.Parity.Space;
                default:
                    // Unknown values fall back to None in both mapping directions.
                    return System.IO.Ports.Parity.None;
            }
        }


        /// <summary>
        /// An internal method that maps the variasus enue values from the RALBERENModem & System.IO.Ports.
        /// </summary>
        /// <param name="parity">Parity from System.IO.Ports.</param>
        /// <returns>Parity form RALBERENModem</returns>
        private DriverParity MapRalberenParityToDriverParity(System.IO.Ports.Parity parity)
        {
            switch (parity)
            {
                case System.IO.Ports.Parity.None:
                    return DriverParity.None;
                case System.IO.Ports.Parity.Even:
                    return DriverParity.Even;
                case System.IO.Ports.Parity.Odd:
                    return DriverParity.Odd;
                case System.IO.Ports.Parity.Mark:
                    return DriverParity.Mark;
                case System.IO.Ports.Parity.Space:
                    return DriverParity.Space;
                default:
                    return DriverParity.None;
            }
        }

        /// <summary>
        /// Creates a new serial port from its member properties
        /// </summary>
        void CreateNewSerialPortFromProperties()
		{
			if (serPort != null)
			{
				// Whether the old port was open is captured by the setter before this call,
				// because the old port is closed and disposed below and can no longer report it.
				bool shouldReOpen = connectionParamsChangedClosed;
				SerialPort newPort = new SerialPort();

				// Line settings come from the stored fields. Every other setting is copied from
				// the port being replaced, so values set in the constructor, such as RTS, DTR and
				// the read buffer size, carry over to every rebuilt port.
				newPort.BaudRate = _baudRate;
				newPort.DataBits = _dataBits;
				newPort.DiscardNull = serPort.DiscardNull;
				newPort.DtrEnable = serPort.DtrEnable;
				newPort.Encoding = serPort.Encoding;
				newPort.Handshake = serPort.Handshake;
				newPort.NewLine = serPort.NewLine;
                newPort.Parity = MapDriverParityToRalberenParity(_parity);
				newPort.ParityReplace = serPort.ParityReplace;
				newPort.PortName = _portName;
				newPort.ReadBufferSize = serPort.ReadBufferSize;
				newPort.ReadTimeout = serPort.ReadTimeout;
				newPort.ReceivedBytesThreshold = serPort.ReceivedBytesThreshold;
				newPort.RtsEnable = serPort.RtsEnable;
				newPort.StopBits = _stopBits;
				newPort.WriteBufferSize = serPort.WriteBufferSize;
				newPort.WriteTimeout = serPort.WriteTimeout;

				// Handlers are moved to the new port so errors keep reaching ErrorEvent. The old
				// port is disposed and must not raise anything afterwards.
				serPort.ErrorReceived -= new SerialErrorReceivedEventHandler(RelaySerialPortErrorForwardErrorEvent);
				serPort.PinChanged -= new SerialPinChangedEventHandler(RelaySerialPortPinChangedEventToDriver);
				if (serPort.IsOpen)
				{
					// Pending output is flushed before closing so bytes already written are not
					// lost when the port is replaced.
					serPort.BaseStream.Flush();
					serPort.Close();
				}
				serPort.Dispose();

				serPort = newPort;
				serPort.ErrorReceived += new SerialErrorReceivedEventHandler(RelaySerialPortErrorForwardErrorEvent);
				serPort.PinChanged += new SerialPinChangedEventHandler(RelaySerialPortPinChangedEventToDriver);
				if (shouldReOpen)
				{
					try
					{
						serPort.Open();
					}
					catch (Exception)
					{
						// A failed reopen is only reported, never thrown, so a property setter
						// does not throw because the port could not be opened.
						if (m_ErrorEvent != null)
						{
							m_ErrorEvent(ErrorCode.BadConfiguration);
						}
					}
				}
                
                // The flag is reset so that a later rebuild reopens only if its caller, a setter or
                // Run, sets it again.
                this.connectionParamsChangedClosed = false;
			}
			else
			{
				serPort = new SerialPort();
			}
		}
		#endregion

		#region Methods
		/// <summary>
		/// Sends a message over the serial port (no return value)
		/// </summary>
		/// <param name="send_byte">The byte to be sent</param>
		public override void TransmitByte(byte send_byte)
		{
			byte[] sendBuffer = new byte[1] { send_byte };
			TransmitBytes(sendBuffer);
		}

		/// <summary>
		/// Sends a message over the serial port (no return value)
		/// </summary>
		/// <param name="send_bytes">The bytes to be sent</param>
		public override void TransmitBytes(byte[] send_bytes)
		{
			if (serPort != null)
			{
				lock (serPort)
				{
					try
					{
						serPort.Write(send_bytes, 0, send_bytes.Length);
					}
					catch (Exception)
					{
					}
					// DataSent is raised for every byte passed in, even if the write above threw.
					if (m_DataSentEvent != null)
					{
						foreach (byte b in send_bytes)
							m_DataSentEvent(b);

					}
				}
			}

		}


		/// <summary>
		/// Closes the serial port
		/// </summary>
		public override void Close()
		{
			if (serPort != null)
			{
				try
				{
					// The port object is kept, so Run can open it again later. Errors while
					// closing are ignored.
					if (serPort.IsOpen)
					{
						serPort.Close();
					}
				}
				catch (Exception)
				{
				}

			}

		}

		/// <summary>
		/// Does nothing for the serial port driver
		/// </summary>
		public override void Flush()
		{
		}

		/// <summary>
		/// Retrieves all the "usable" ports on the machine,
		/// i.e. those that pass a very general encoding query
		/// </summary>
		/// <returns>The usable ports of this computer</returns>
		public static String[] EnumeratePorts()
		{
			String[] portsList = SerialPort.GetPortNames();

			List<String> usablePorts = new List<string>();
			foreach (String portName in portsList)
			{
				// ASCII encoding turns every non-ASCII character into '?', so port names
				// containing such characters are dropped. For example, a name with an accented
				// letter comes back with a '?' and is skipped.
				String possibleName = System.Text.Encoding.ASCII.GetString(System.Text.Encoding.ASCII.GetBytes(portName));

				if (!possibleName.Contains(@"?"))
					usablePorts.Add(possibleName);
			}
			return usablePorts.ToArray();
		}

		#endregion

		#region Delegate

		/// <summary>
		/// Should be called any time a serial port parameter has changed
		/// to trigger any events waiting on such a change
		/// </summary>
		public delegate void PortParametersChangedHandler();

		#endregion
	}

}
