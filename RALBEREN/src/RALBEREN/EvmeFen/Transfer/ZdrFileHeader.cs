/*
 * Models the fixed 1024-byte request header used by the transfer code. The base class holds the
 * decoded fields, and each versioned subclass maps them to and from byte offsets, validates them
 * and hands the request to a ClientHandler. One constructor fills the fields from values, to build
 * a header for sending. The other stores only the raw bytes and version, so the subclass
 * constructor can decode them. The static helpers write ASCII text into a buffer and read
 * zero-padded text back out.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace RALBEREN.EvmeFen.Transfer
{
  public abstract class ZdrFileHeader
  {
    /// <summary>
    /// Every header is exactly this long, and ZdrFileHeaderFactory rejects any other length.
    /// </summary>
    public const int HEADER_SIZE = 1024;

    /// <summary>
    /// The minor version byte comes before the major one, so version 1.0 is stored as 0 at offset 8
    /// and 1 at offset 9.
    /// </summary>
    public enum Offsets : byte
    {
      HeaderId = 0,
      MinorVersion = 8,
      MajorVersion = 9
    }

    public enum Lengths : byte
    {
      HeaderId = 7
    }

    /// <summary>
    /// Destination types are sent as single ASCII letters, and 0 means no destination type.
    /// </summary>
    public class DestinationTypes
    {
      public const byte None = 0;
      public const byte Email = (byte)'E';
      public const byte Fax = (byte)'F';
      public const byte DistributionList = (byte)'D';
    }

    /// <summary>
    /// The destination type byte of a header, as ClientHandler reads it.
    /// </summary>
    public enum ReceiverAttributes : byte
    {
      Email = DestinationTypes.Email,
      Fax = DestinationTypes.Fax,
      List = DestinationTypes.DistributionList
    }

    protected string myFileName = string.Empty;
    protected string myCustomerId = string.Empty;
    protected string myPassword = string.Empty;
    protected string myDestinationName = string.Empty;
    protected string myDestination = string.Empty;

    /// <summary>
    /// Only the raw-bytes constructor sets this, so it stays null for a header built from values.
    /// </summary>
    protected byte[] myRawBytes;


    protected string myHeaderId;
    protected byte myMajorVersion;
    protected byte myMinorVersion;
    protected string myOperation;
    protected uint myFileSize;



    protected byte[] myEncryptionKey;
    protected byte myDestinationType;

    /// <summary>
    /// The header ID is always set to "ZDR_ZOL", which is the ID the factory checks for.
    /// </summary>
    protected ZdrFileHeader(byte MajorVersion, byte MinorVersion, string Operation, string FileName, uint FileSize, byte[] EncryptionKey, string CustomerId, string Password, byte DestinationType, string DestinationName, string Destination)
    {
      myHeaderId = ZdrFileHeaderFactory.SupportedHeaderIds.ZDR_ZOL.ToString();
      myMajorVersion = MajorVersion;
      myMinorVersion = MinorVersion;
      myOperation = Operation;
      myFileName = FileName;
      myFileSize = FileSize;
      myEncryptionKey = EncryptionKey;
      myCustomerId = CustomerId;
      myPassword = Password;
      myDestinationType = DestinationType;
      myDestinationName = DestinationName;
      myDestination = Destination;
    }

    protected ZdrFileHeader(byte MajorVersion, byte MinorVersion, byte[] RawBytes)
    {
      myMajorVersion = MajorVersion;
      myMinorVersion = MinorVersion;
      myRawBytes = RawBytes;
    }

    public string HeaderId
    {
      get { return myHeaderId; }
      set { myHeaderId = value; }
    }

    public void GetVersion(out byte major, out byte minor)
    {
      major = myMajorVersion;
      minor = myMinorVersion;
    }

    public void SetVersion(byte major, byte minor)
    {
      myMajorVersion = major;
      myMinorVersion = minor;
    }

    public string Operation
    {
      get { return myOperation; }
      set { myOperation = value; }
    }

    public uint FileSize
    {
      get { return myFileSize; }
      set { myFileSize = value; }
    }

    public string FileName
    {
      get { return myFileName; }
      set { myFileName = value; }
    }

    public byte DestinationType
    {
      get { return myDestinationType; }
      set { myDestinationType = value; }
    }

    public string DestinationName
    {
      get { return myDestinationName; }
      set { myDestinationName = value; }
    }

    public string Destination
    {
      get { return myDestination; }
      set { myDestination = value; }
    }

    /// <summary>
    /// Writes val as ASCII starting at index. A null value writes one zero byte instead, so
    /// BytesToString later reads an empty field. Nothing is cut to a field's length, so the text
    /// must fit in the buffer from index onward.
    /// </summary>
    public static void CopyTo(byte[] bytes, int index, string val)
    {
      if (val == null)
      {
        if (bytes.Length > index)
          bytes[index] = 0;
      }
      else
        ASCIIEncoding.ASCII.GetBytes(val).CopyTo(bytes, index);

    }

    /// <summary>
    /// Returns empty when the buffer is null, the length is zero or the field's first byte is zero.
    /// Otherwise it decodes length bytes with the default encoding and removes every zero byte, so
    /// "ABC\0\0" gives "ABC".
    /// </summary>
    public static string BytesToString(byte[] bytes, int index, int length)
    {
      if (bytes == null || length == 0 || bytes[index] == 0)
        return string.Empty;

      // get raw string from bytes
      string raw = Encoding.GetEncoding(0).GetString(bytes, index, length);

      // remove null characters
      return raw.Replace("\0", string.Empty);
    }

    /// <summary>
    /// Holds a buffer assigned through Bytes, which ZdrFileHeader_1_00 then returns instead of
    /// building one.
    /// </summary>
    protected byte[] myBytes;

    public abstract byte[] Bytes
    {
      get;
      set;
    }
    public abstract bool Process(ClientHandler handler);
    public abstract bool IsValid(out ZdrResponse.Responses response, out ZdrResponse.ErrorCodes error);
  }
}
