// Written for this build: the frame header that ZModemParser hands to the receiver was missing.
namespace RALBEREN.Communications.RALBERENModem
{
	/// <summary>
	/// A ZMODEM frame header: its type and its four data bytes (ZP0..ZP3).
	/// </summary>
	public class FrameHeader
	{
		public FrameHeader(int type, byte[] data)
		{
			Type = type;
			Data = data;
		}

		/// <summary>
		/// The frame type, a ZModemParser.FrameType value.
		/// </summary>
		public int Type { get; private set; }

		/// <summary>
		/// The four header bytes, ZP0 first.
		/// </summary>
		public byte[] Data { get; private set; }

		/// <summary>
		/// The file position that ZRPOS, ZDATA, ZEOF and ZACK carry, least significant byte first.
		/// </summary>
		public uint FilePointer
		{
			get { return (uint)(Data[0] | (Data[1] << 8) | (Data[2] << 16) | (Data[3] << 24)); }
		}
	}
}
