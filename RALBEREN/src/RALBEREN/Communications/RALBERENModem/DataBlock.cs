// Written for this build: the data subpacket that ZModemParser hands to the receiver was missing.
namespace RALBEREN.Communications.RALBERENModem
{
	/// <summary>
	/// A ZMODEM data subpacket: the bytes it carries and how it ended.
	/// </summary>
	public class DataBlock
	{
		public DataBlock(int type, byte[] data)
		{
			Type = type;
			Data = data;
		}

		/// <summary>
		/// The frame end, a ZModemParser.FrameEndType value.
		/// </summary>
		public int Type { get; private set; }

		/// <summary>
		/// The unescaped data bytes.
		/// </summary>
		public byte[] Data { get; private set; }
	}
}
