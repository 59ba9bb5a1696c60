/*
 * Maps a DataChannel record to and from a fixed 8-byte layout: a 2-byte unit type at offset 0, one
 * byte each for scalar type and data type at 2 and 3, and a 4-byte scalar at 4. ToBinary writes
 * that layout, or copies the object's OriginalBinary unchanged when it is present. FromBinary
 * reads the layout back and records any failure on the MediaRecord instead of throwing.
 * GetBinaryDescriptor serializes the object first and then labels each of the four fields for
 * display.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Domain;

namespace TdrDomain
{
  public class DataChannelTdrMapper : TdrBase
  {
    #region Const Properties

    /// <summary>
    /// Sum of the field widths written below: 2 + 1 + 1 + 4 = 8. The one-argument ToBinary
    /// allocates exactly this many bytes, and FromBinary passes the same count to CopyBuffer.
    /// </summary>
    public const int ByteCount = 8;

    /// <summary>
    /// Labels that GetBinaryDescriptor attaches to the four fields, in layout order.
    /// </summary>
    public const string TdrTitleDataChannelUnitType = "Data Channel Unit Type";
    public const string TdrTitleScalarType = "Scalar Type";
    public const string TdrTitleDataType = "Data Type";
    public const string TdrTitleScalar = "Scalar";

    #endregion

    #region ToBinary

    /// <summary>
    /// Converts a DataChannel domain object into a byte array
    /// </summary>
    public static byte[] ToBinary(DataChannel dobj)
    {
      // TotalByteCount is fixed at 8, so this buffer fits a record built from its fields; an
      // OriginalBinary longer than 8 bytes would not fit, and the block copy would throw.
      byte[] buf = new byte[TotalByteCount()];
      ToBinary(dobj, ref buf, 0);
      return (buf);
    }

    /// <summary>
    /// Converts a DataChannel domain object into a byte array
    /// </summary>
    public static void ToBinary(DataChannel dobj,
                                ref byte[] buf,
                                int offset)
    {
      // A record that was read from binary keeps its original bytes, so writing it back reproduces
      // them exactly instead of re-encoding the parsed fields. The caller's buffer must hold
      // OriginalBinary.Length bytes past offset.
      if (dobj.OriginalBinary != null)
        Buffer.BlockCopy(dobj.OriginalBinary,
                         0,
                         buf,
                         offset,
                         dobj.OriginalBinary.Length);
      else
      {
        Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.DataChannelUnitType),
                         0,
                         buf,
                         offset,
                         2);
        buf[offset + 2] = dobj.ScalarType;
        buf[offset + 3] = dobj.DataType;
        Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Scalar),
                         0,
                         buf,
                         offset + 4,
                         4);
      }
    }

    #endregion

    #region FromBinary

    /// <summary>
    /// Converts a byte buffer into a DataChannel
    /// </summary>
    public static DataChannel FromBinary(byte[] buf,
                                         int offset,
                                         DomainDataRecord container,
                                         MediaRecord mediaRecord)
    {
      // Fields are read at the same offsets ToBinary writes them. A failure in either try block is
      // added to mediaRecord and execution continues, so a short buffer still yields an object,
      // possibly with only some fields set.
      DataChannel dobj = new DataChannel(container);
      try
      {
        dobj.DataChannelUnitType = ConversionUtil.GetUshort(buf, offset);
        dobj.ScalarType = buf[offset + 2];
        dobj.DataType = buf[offset + 3];
        dobj.Scalar = ConversionUtil.GetUint(buf, offset + 4);
      }
      catch (Exception ex)
      {
        mediaRecord.AddException(ex);
      }
      try
      {
        // Runs even if field parsing failed, handing CopyBuffer the same 8-byte span that starts
        // at offset.
        CopyBuffer(buf, offset, dobj, ByteCount);
      }
      catch (Exception ex)
      {
        mediaRecord.AddException(ex);
      }
      return (dobj);
    }

    #endregion

    #region GetBinaryDecsriptor

    public static List<BinaryDescriptor> GetBinaryDescriptor(DataChannel dobj)
    {
      // Descriptors are built from the serialized bytes, so for an object that has OriginalBinary
      // they show those bytes next to the parsed field values; tdrOffset stays 0 for every
      // descriptor.
      byte[] buf = ToBinary(dobj);
      List<BinaryDescriptor> binaryDescriptorList = new List<BinaryDescriptor>();
      int offset = 0;
      ulong tdrOffset = 0;

      binaryDescriptorList.Add(BinaryDescriptor.GetDescriptor(TdrTitleDataChannelUnitType,
                                                              buf,
                                                              offset,
                                                              2,
                                                              dobj.DataChannelUnitType,
                                                              tdrOffset));
      binaryDescriptorList.Add(BinaryDescriptor.GetDescriptor(TdrTitleScalarType,
                                                              buf,
                                                              offset + 2,
                                                              1,
                                                              dobj.ScalarType,
                                                              tdrOffset));
      binaryDescriptorList.Add(BinaryDescriptor.GetDescriptor(TdrTitleDataType,
                                                              buf,
                                                              offset + 3,
                                                              1,
                                                              dobj.DataType,
                                                              tdrOffset));
      binaryDescriptorList.Add(BinaryDescriptor.GetDescriptor(TdrTitleScalar,
                                                              buf,
                                                              offset + 4,
                                                              4,
                                                              dobj.Scalar,
                                                              tdrOffset));
      return (binaryDescriptorList);
    }

    #endregion

    #region Public Helper Methods

    public static int TotalByteCount()
    {
      return (ByteCount);
    }

    #endregion
  }
}
