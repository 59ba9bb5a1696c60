// Written for this build: the base of the byte stream drivers was missing. It holds what
// SerialPortDriver overrides and what its callers use of it.
namespace RALBEREN.Communications.RALBERENModem
{
	/// <summary>
	/// A driver that moves single bytes in and out of a link, such as a serial port.
	/// </summary>
	public abstract class ByteStreamDriver
	{
		/// <summary>
		/// Raised once for each byte received.
		/// </summary>
		public delegate void DataReceivedHandler(byte data);

		/// <summary>
		/// Raised once for each byte sent.
		/// </summary>
		public delegate void DataSentHandler(byte data);

		/// <summary>
		/// Raised when the link reports an error.
		/// </summary>
		public delegate void ErrorHandler(ErrorCode code);

		/// <summary>
		/// Errors of the link; NoError is the default value.
		/// </summary>
		public enum ErrorCode
		{
			NoError = 0,
			FrameError,
			BufferOverrun,
			ReceiveBufferOverrun,
			ReceiveParityError,
			SendBufferOverrun,
			BadConfiguration,
			UnknownError
		}

		/// <summary>
		/// The run flag behind Run.
		/// </summary>
		protected bool _Run;

		public abstract event DataReceivedHandler DataReceived;

		public abstract event DataSentHandler DataSent;

		public abstract event ErrorHandler ErrorEvent;

		/// <summary>
		/// Starts or stops communication on the link.
		/// </summary>
		public abstract bool Run { get; set; }

		public abstract void TransmitByte(byte send_byte);

		public abstract void TransmitBytes(byte[] send_bytes);

		public abstract void Close();

		public abstract void Flush();
	}
}
