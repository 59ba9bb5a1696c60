// Written for this build: the ZMODEM link parser was missing. It reads the bytes that the driver
// receives, one at a time, into frame headers and data subpackets, checks their CRCs and hands
// them to the receiver; it also builds the hex frame headers that the receiver sends back.
using System.Collections.Generic;
using System.Text;

namespace RALBEREN.Communications.RALBERENModem
{
	/// <summary>
	/// Parses a ZMODEM byte stream into frame headers and data blocks.
	/// </summary>
	public class ZModemParser
	{
		#region DEFINES

		public enum FrameType
		{
			ZRQINIT = 0,
			ZRINIT = 1,
			ZSINIT = 2,
			ZACK = 3,
			ZFILE = 4,
			ZSKIP = 5,
			ZNAK = 6,
			ZABORT = 7,
			ZFIN = 8,
			ZRPOS = 9,
			ZDATA = 10,
			ZEOF = 11,
			ZFERR = 12,
			ZCRC = 13,
			ZCHALLENGE = 14,
			ZCOMPL = 15,
			ZCAN = 16,
			ZFREECNT = 17,
			ZCOMMAND = 18,
			ZSTDERR = 19
		}

		public enum FrameEndType
		{
			ZCRCE = 'h',
			ZCRCG = 'i',
			ZCRCQ = 'j',
			ZCRCW = 'k'
		}

		/// <summary>
		/// Halted ignores every byte; AutomaticReceiver parses them.
		/// </summary>
		public enum ParserControl
		{
			Halted = 0,
			AutomaticReceiver = 1
		}

		public delegate void DataBlockReceivedHandler(DataBlock block);
		public delegate void DataBlockCRCErrorHandler(DataBlock block);
		public delegate void FrameHeaderReceivedHandler(FrameHeader header);
		public delegate void FrameHeaderCRCErrorHandler(FrameHeader header);

		public event DataBlockReceivedHandler DataBlockReceived;
		public event DataBlockCRCErrorHandler DataBlockCRCError;
		public event FrameHeaderReceivedHandler FrameHeaderReceived;
		public event FrameHeaderCRCErrorHandler FrameHeaderCRCError;

		private const byte ZPAD = (byte)'*';
		private const byte ZDLE = 0x18;
		private const byte ZBIN = (byte)'A';
		private const byte ZHEX = (byte)'B';
		private const byte ZBIN32 = (byte)'C';
		private const byte ZRUB0 = (byte)'l';
		private const byte ZRUB1 = (byte)'m';
		private const byte XON = 0x11;
		private const byte BS = 0x08;

		private enum State
		{
			SeekPad,
			Pad,
			PadZdle,
			HexHeader,
			BinaryHeader,
			Data
		}

		#endregion

		#region MEMBER VARIABLES

		private State _state = State.SeekPad;
		private bool _escape;
		private bool _crc32;
		private int _frameEnd = -1;
		private int _lineEndToSkip;
		private readonly List<byte> _buffer = new List<byte>();
		private readonly StringBuilder _hex = new StringBuilder();

		#endregion

		public ParserControl RunState { get; set; }

		#region PARSING

		/// <summary>
		/// Takes the next byte received from the link.
		/// </summary>
		public void AddByte(byte data)
		{
			if (RunState != ParserControl.AutomaticReceiver)
			{
				return;
			}

			switch (_state)
			{
				case State.SeekPad:
					if (data == ZPAD)
					{
						_state = State.Pad;
					}
					break;
				case State.Pad:
					if (data == ZDLE)
					{
						_state = State.PadZdle;
					}
					else if (data != ZPAD)
					{
						_state = State.SeekPad;
					}
					break;
				case State.PadZdle:
					StartHeader(data);
					break;
				case State.HexHeader:
					AddHexDigit(data);
					break;
				case State.BinaryHeader:
					AddBinaryHeaderByte(data);
					break;
				case State.Data:
					AddDataByte(data);
					break;
			}
		}

		private void StartHeader(byte format)
		{
			_buffer.Clear();
			_hex.Length = 0;
			_escape = false;
			if (format == ZHEX)
			{
				_crc32 = false;
				_state = State.HexHeader;
			}
			else if (format == ZBIN || format == ZBIN32)
			{
				_crc32 = format == ZBIN32;
				_state = State.BinaryHeader;
			}
			else
			{
				_state = State.SeekPad;
			}
		}

		private void AddHexDigit(byte data)
		{
			int value = HexValue(data);
			if (value < 0)
			{
				// Not a hex digit: the header is broken off.
				_state = State.SeekPad;
				return;
			}
			_hex.Append((char)data);
			if (_hex.Length == 14)
			{
				byte[] bytes = new byte[7];
				for (int i = 0; i < 7; i++)
				{
					bytes[i] = (byte)((HexValue((byte)_hex[2 * i]) << 4) | HexValue((byte)_hex[2 * i + 1]));
				}
				ushort crc = Crc16(bytes, 0, 5, 0);
				bool good = crc == (ushort)((bytes[5] << 8) | bytes[6]);
				HeaderComplete(bytes, good);
				// A hex header ends in CR LF, which comes before any data that follows it.
				_lineEndToSkip = 2;
			}
		}

		private void AddBinaryHeaderByte(byte data)
		{
			int value = Unescape(data);
			if (value < 0)
			{
				return;
			}
			_buffer.Add((byte)value);
			int length = _crc32 ? 9 : 7;
			if (_buffer.Count == length)
			{
				byte[] bytes = _buffer.ToArray();
				bool good;
				if (_crc32)
				{
					uint crc = Crc32(bytes, 0, 5);
					good = crc == (uint)(bytes[5] | (bytes[6] << 8) | (bytes[7] << 16) | (bytes[8] << 24));
				}
				else
				{
					good = Crc16(bytes, 0, 5, 0) == (ushort)((bytes[5] << 8) | bytes[6]);
				}
				HeaderComplete(bytes, good);
			}
		}

		/// <summary>
		/// Raises the header; the headers that a data subpacket follows switch to data.
		/// </summary>
		private void HeaderComplete(byte[] bytes, bool good)
		{
			FrameHeader header = new FrameHeader(bytes[0], new byte[] { bytes[1], bytes[2], bytes[3], bytes[4] });
			_buffer.Clear();
			_hex.Length = 0;
			_escape = false;
			_frameEnd = -1;
			_lineEndToSkip = 0;
			FrameType type = (FrameType)header.Type;
			_state = good && (type == FrameType.ZFILE || type == FrameType.ZDATA || type == FrameType.ZSINIT || type == FrameType.ZCOMMAND)
				? State.Data
				: State.SeekPad;
			if (good)
			{
				if (FrameHeaderReceived != null)
				{
					FrameHeaderReceived(header);
				}
			}
			else if (FrameHeaderCRCError != null)
			{
				FrameHeaderCRCError(header);
			}
		}

		private void AddDataByte(byte data)
		{
			if (_lineEndToSkip > 0)
			{
				_lineEndToSkip--;
				if ((data & 0x7F) == 0x0D || data == 0x0A)
				{
					return;
				}
				_lineEndToSkip = 0;
			}
			if (_frameEnd < 0 && _escape && data >= (byte)FrameEndType.ZCRCE && data <= (byte)FrameEndType.ZCRCW)
			{
				_escape = false;
				_frameEnd = data;
				_dataLength = _buffer.Count;
				return;
			}
			int value = Unescape(data);
			if (value < 0)
			{
				return;
			}
			_buffer.Add((byte)value);
			if (_frameEnd >= 0 && _buffer.Count == _dataLength + (_crc32 ? 4 : 2))
			{
				DataComplete();
			}
		}

		private int _dataLength;

		private void DataComplete()
		{
			byte[] all = _buffer.ToArray();
			byte[] payload = new byte[_dataLength];
			System.Array.Copy(all, payload, _dataLength);
			bool good;
			if (_crc32)
			{
				uint crc = Crc32(all, 0, _dataLength, (byte)_frameEnd);
				int at = _dataLength;
				good = crc == (uint)(all[at] | (all[at + 1] << 8) | (all[at + 2] << 16) | (all[at + 3] << 24));
			}
			else
			{
				ushort crc = Crc16(all, 0, _dataLength, 0);
				crc = Crc16(new byte[] { (byte)_frameEnd }, 0, 1, crc);
				good = crc == (ushort)((all[_dataLength] << 8) | all[_dataLength + 1]);
			}
			DataBlock block = new DataBlock(_frameEnd, payload);
			FrameEndType end = (FrameEndType)_frameEnd;
			_buffer.Clear();
			_frameEnd = -1;
			_escape = false;
			// ZCRCG and ZCRCQ are followed by more data; ZCRCE and ZCRCW end the frame, and so does
			// a bad block, after which the sender must resend a header.
			_state = good && (end == FrameEndType.ZCRCG || end == FrameEndType.ZCRCQ) ? State.Data : State.SeekPad;
			if (good)
			{
				if (DataBlockReceived != null)
				{
					DataBlockReceived(block);
				}
			}
			else if (DataBlockCRCError != null)
			{
				DataBlockCRCError(block);
			}
		}

		/// <summary>
		/// Returns the byte that an escaped pair stands for, or -1 while a pair is open or for a
		/// flow-control byte that carries nothing.
		/// </summary>
		private int Unescape(byte data)
		{
			if (_escape)
			{
				_escape = false;
				if (data == ZRUB0)
				{
					return 0x7F;
				}
				if (data == ZRUB1)
				{
					return 0xFF;
				}
				return data ^ 0x40;
			}
			if (data == ZDLE)
			{
				_escape = true;
				return -1;
			}
			if ((data & 0x7F) == XON || (data & 0x7F) == 0x13)
			{
				return -1;
			}
			return data;
		}

		private static int HexValue(byte c)
		{
			if (c >= '0' && c <= '9') return c - '0';
			if (c >= 'a' && c <= 'f') return c - 'a' + 10;
			if (c >= 'A' && c <= 'F') return c - 'A' + 10;
			return -1;
		}

		#endregion

		#region CRC

		/// <summary>
		/// CRC-16/XMODEM (polynomial 0x1021), continued from crc.
		/// </summary>
		public static ushort Crc16(byte[] data, int offset, int length, ushort crc)
		{
			for (int i = offset; i < offset + length; i++)
			{
				crc ^= (ushort)(data[i] << 8);
				for (int bit = 0; bit < 8; bit++)
				{
					crc = (crc & 0x8000) != 0 ? (ushort)((crc << 1) ^ 0x1021) : (ushort)(crc << 1);
				}
			}
			return crc;
		}

		/// <summary>
		/// CRC-32 (IEEE 802.3) of the bytes, and of the frame end when one is given.
		/// </summary>
		public static uint Crc32(byte[] data, int offset, int length, int frameEnd = -1)
		{
			uint crc = 0xFFFFFFFF;
			for (int i = offset; i < offset + length; i++)
			{
				crc = Crc32Byte(crc, data[i]);
			}
			if (frameEnd >= 0)
			{
				crc = Crc32Byte(crc, (byte)frameEnd);
			}
			return ~crc;
		}

		private static uint Crc32Byte(uint crc, byte b)
		{
			crc ^= b;
			for (int bit = 0; bit < 8; bit++)
			{
				crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
			}
			return crc;
		}

		#endregion

		#region HEADERS TO SEND

		/// <summary>
		/// A hex frame header: ZPAD ZPAD ZDLE ZHEX, type, four bytes and CRC as hex digits, CR LF,
		/// and XON except after ZACK and ZFIN.
		/// </summary>
		public static byte[] GetHexFrameHeader(FrameType type, byte p0, byte p1, byte p2, byte p3)
		{
			byte[] bytes = new byte[] { (byte)type, p0, p1, p2, p3 };
			ushort crc = Crc16(bytes, 0, bytes.Length, 0);
			StringBuilder text = new StringBuilder();
			foreach (byte b in bytes)
			{
				text.Append(b.ToString("x2"));
			}
			text.Append(((byte)(crc >> 8)).ToString("x2"));
			text.Append(((byte)crc).ToString("x2"));
			List<byte> header = new List<byte> { ZPAD, ZPAD, ZDLE, ZHEX };
			header.AddRange(Encoding.ASCII.GetBytes(text.ToString()));
			header.Add(0x8D);
			header.Add(0x0A);
			if (type != FrameType.ZACK && type != FrameType.ZFIN)
			{
				header.Add(XON);
			}
			return header.ToArray();
		}

		private static byte[] GetPositionHexFrameHeader(FrameType type, uint position)
		{
			return GetHexFrameHeader(type, (byte)position, (byte)(position >> 8), (byte)(position >> 16), (byte)(position >> 24));
		}

		public static byte[] GetZRPosHexFrameHeader(uint file_pos)
		{
			return GetPositionHexFrameHeader(FrameType.ZRPOS, file_pos);
		}

		public static byte[] GetZACKHexFrameHeader(uint file_pos)
		{
			return GetPositionHexFrameHeader(FrameType.ZACK, file_pos);
		}

		public static byte[] GetZFErrorHexFrameHeader()
		{
			return GetHexFrameHeader(FrameType.ZFERR, 0, 0, 0, 0);
		}

		public static byte[] GetZNAKHexFrameHeader()
		{
			return GetHexFrameHeader(FrameType.ZNAK, 0, 0, 0, 0);
		}

		public static byte[] GetZSkipHexFrameHeader(byte p0, byte p1, byte p2, byte p3)
		{
			return GetHexFrameHeader(FrameType.ZSKIP, p0, p1, p2, p3);
		}

		public static byte[] GetZRInitHexFrameHeader(byte p0, byte p1, byte p2, byte p3)
		{
			return GetHexFrameHeader(FrameType.ZRINIT, p0, p1, p2, p3);
		}

		public static byte[] GetZFinHexFrameHeader(byte p0, byte p1, byte p2, byte p3)
		{
			return GetHexFrameHeader(FrameType.ZFIN, p0, p1, p2, p3);
		}

		/// <summary>
		/// The cancel sequence: eight CAN bytes, then eight backspaces to erase them.
		/// </summary>
		public static byte[] GetZCanHeader()
		{
			return new byte[] { ZDLE, ZDLE, ZDLE, ZDLE, ZDLE, ZDLE, ZDLE, ZDLE, BS, BS, BS, BS, BS, BS, BS, BS };
		}

		#endregion
	}
}
