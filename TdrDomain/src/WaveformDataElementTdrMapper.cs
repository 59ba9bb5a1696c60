/*
 * Converts a WaveformDataElement between its domain form and a versioned binary layout: a header
 * whose size (20, 24 or 28 bytes) depends on a layout version derived from the containing record,
 * followed by per-record sample data stored either raw or as amplitude differences from a lead
 * value. ToBinary writes the header and encodes the samples, or copies OriginalBinary unchanged.
 * FromBinary reads the header in the same order and dispatches to one decoder per compression
 * type, recording problems on the MediaRecord rather than throwing. DataElementVersion decides the
 * layout version, and ByteCount, RecordCountOffset and TotalByteCount derive sizes from it.
 * GetBinaryDescriptor serializes an element and labels its header fields and a leading slice of
 * its samples.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;

using Domain;

namespace TdrDomain
{
  public class WaveformDataElementTdrMapper : TdrBase
  {
    #region Delegates

    public delegate int[] WaveByteIncrementtDelegate(DomainBase dobjBase);
    public delegate int[] WaveDataStartDelegate(DomainBase dobjBase);

    #endregion

    #region Const Properties

    /// <summary>
    /// Header sizes by layout version, equal to the sums of the field widths ToBinary writes.
    /// Version 1 is 2+2+4+1+1+1+1+4+2+2 = 20. Version 2 adds the two 2-byte trace scales for 24.
    /// Version 3 adds the 4-byte general data for 28. Version 4 only changes which field fills one
    /// byte, so it stays at 28.
    /// </summary>
    public const int ByteCount_v1 = 20;
    public const int ByteCount_v2 = 24;
    public const int ByteCount_v3 = 28;
    public const int ByteCount_v4 = 28;

    /// <summary>
    /// Position of the 2-byte record count inside the header. Because the count is the last header
    /// field, this is the header size minus 2, for example 20 - 2 = 18 for version 1.
    /// </summary>
    public const int RecordCountOffset_v1 = 18;
    public const int RecordCountOffset_v2 = 22;
    public const int RecordCountOffset_v3 = 26;
    public const int RecordCountOffset_v4 = 26;

    /// <summary>
    /// Status-byte flags for compression 2: 0x40 marks a non-negative difference and 0x80 carries
    /// bit 8 of its magnitude, which leaves the low six bits for the sample status. The decoder
    /// tests the same two bit values.
    /// </summary>
    public const byte WaveformElementStatusDataSign = 0x40;
    public const byte WaveformElementStatusDataBit8 = 0x80;

    public const string TdrTitleDataChannelUnitType = "Data Channel Unit Type";
    public const string TdrTitleSourceLabel = "Source Label";
    public const string TdrTitleStatus = "Status";
    public const string TdrTitleGeneralData = "General Data";
    public const string TdrTitleCompression = "Compression";
    public const string TdrTitlePadding = "Padding";
    public const string TdrTitleUnits = "Units";
    public const string TdrTitleNotchSetting = "Notch Setting";
    public const string TdrTitleResponseFilterLow = "Response Filter Low";
    public const string TdrTitleResponseFilterHigh = "Response Filter High";
    public const string TdrTitleTraceScaleLow = "Trace Scale Low";
    public const string TdrTitleTraceScaleHigh = "Trace Scale High";
    public const string TdrTitleSampleTime = "Sample Time";
    public const string TdrTitleFrameSize = "Frame Size";
    public const string TdrTitleNumberOfDataRecords = "Number Of Data Records";
    public const string TdrTitleData = "Data";
    public const string TdrTitleDataStatus = "Data/Status";
    public const string TdrTitleDataSpStatus = "Data Status";

    #endregion

    #region ToBinary

    /// <summary>
    /// Converts a WaveformDataElement domain object into a byte array
    /// </summary>
    public static byte[] ToBinary(WaveformDataElement dobj,
                                  ref List<Exception> dataExceptions)
    {
      // The buffer is sized from TotalByteCount, which includes the 4 extra bytes for compressions
      // 1 and 2. The writer below puts the lead value in the first 2 of them; the other 2 stay zero.
      byte[] buf = new byte[TotalByteCount(dobj)];
      // Errors come back as a list instead of being thrown. dataExceptions is touched only when an
      // error occurs, and it must be non-null at that point.
      List<Exception> ioExceptions = ToBinary(dobj, ref buf, 0);
      if (ioExceptions != null)
        dataExceptions.AddRange(ioExceptions);
      return (buf);
    }

    /// <summary>
    /// Converts a WaveformDataElement domain object into a byte array
    /// </summary>
    public static List<Exception> ToBinary(WaveformDataElement dobj,
                                           ref byte[] buf,
                                           int offset)
    {
      // thisOffset walks through the fields while offset stays at the element start, which the
      // catch block needs for its fallback copy.
      int thisOffset = offset;
      // Stays null on success, so a caller can test for null to detect any failure.
      List<Exception> dataExceptions = null;
      try
      {
        // Bytes kept from the original read are written back unchanged, so neither header fields
        // nor samples are re-encoded. If these bytes are longer than the space left in buf, the
        // block copy throws and the catch block copies as much as fits.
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
                           iPlusPlus(ref thisOffset, 2),
                           2);
          Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.SourceLabel),
                           0,
                           buf,
                           iPlusPlus(ref thisOffset, 2),
                           2);
          Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Status),
                           0,
                           buf,
                           iPlusPlus(ref thisOffset, 4),
                           4);
          // The optional fields follow DataElementVersion exactly as they do in FromBinary and
          // GetBinaryDescriptor; changing one condition without the others shifts every later
          // field. General data is present from version 3 on.
          if (DataElementVersion(dobj.Container) > 2)
          {
              Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.GeneralData),
                               0,
                               buf,
                               iPlusPlus(ref thisOffset, 4),
                               4);
          }
          buf[iPlusPlus(ref thisOffset, 1)] = dobj.Compression;
          // One byte position holds a different field per version: Units in version 4, Padding in
          // version 3, and NotchSetting in versions 1 and 2.
          if (DataElementVersion(dobj.Container) > 3)
          {
              buf[iPlusPlus(ref thisOffset, 1)] = dobj.Units;
          }
          else if (DataElementVersion(dobj.Container) > 2)
          {
              buf[iPlusPlus(ref thisOffset, 1)] = dobj.Padding;
          }
          else
          {
              buf[iPlusPlus(ref thisOffset, 1)] = dobj.NotchSetting;
          }
          buf[iPlusPlus(ref thisOffset, 1)] = dobj.ResponseFilterLow;
          buf[iPlusPlus(ref thisOffset, 1)] = dobj.ResponseFilterHigh;
          // Trace scale low and high are present from version 2 on.
          if (DataElementVersion(dobj.Container) > 1)
          {
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.TraceScaleLow),
                             0,
                             buf,
                             iPlusPlus(ref thisOffset, 2),
                             2);
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.TraceScaleHigh),
                             0,
                             buf,
                             iPlusPlus(ref thisOffset, 2),
                             2);
          }
          Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.SampleTime),
                           0,
                           buf,
                           iPlusPlus(ref thisOffset, 4),
                           4);
          Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.FrameSize),
                           0,
                           buf,
                           iPlusPlus(ref thisOffset, 2),
                           2);
          // Written as 2 bytes, the width RecordCountBytes reports, at the position
          // RecordCountOffset gives.
          Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.NumberOfDataRecords),
                           0,
                           buf,
                           iPlusPlus(ref thisOffset, 2),
                           2);
          // Compression 0 writes the absolute 2-byte value plus status byte per record, stepping
          // by DataRecordSize. Compressions 1 and 2 write the 4 lead bytes and then one difference
          // byte plus status byte per record, in the layout the readers decode. An unknown
          // compression writes no samples, leaving those bytes zero.
          switch (dobj.Compression)
          {
            case 0: // no compression
              // Waveform Data (2 bytes * (frame size + 1))
              // Waveform Status (1 byte * (frame size + 1))
              for (int i = 0; i < dobj.NumberOfDataRecords; ++i)
              {
                // Each record occupies a slot of DataRecordSize bytes. Only its first 3 bytes are
                // set here (the 2-byte value, then the status); the rest of the slot keeps
                // whatever buf held, which is zero for a fresh buffer.
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Samples[i].Data.Data24),
                                 0,
                                 buf,
                                 thisOffset,
                                 2);
                buf[thisOffset + 2] = dobj.Samples[i].Data.Status24;
                // First and last bytes of 0x00 after the data are an artifact of how
                // the data is stored on tape. Should not be included in output file.
                thisOffset += dobj.DataRecordSize;
              }
              break;
            case 1: // amplitude difference compression
              // Waveform Data (1 byte * (frame size + 1))
              // Waveform Status (1 byte)
              // Waveform Data (1 byte * (frame size))
              if (dobj.NumberOfDataRecords > 0)
              {
                // The lead value is the first sample itself, so the first difference written is
                // always 0 and the decoder's first sample equals the lead.
                short preValue = dobj.Samples[0].Data.Data24;
                Buffer.BlockCopy(ConversionUtil.GetBytes(preValue),
                                 0,
                                 buf,
                                 thisOffset,
                                 2);
                thisOffset += 4; // Lead value followed by 2 bytes of 0x00
                for (int i = 0; i < dobj.NumberOfDataRecords; ++i)
                {
                  // Differences are clamped to the signed byte range -128..127. For example, a
                  // previous value of 100 and a sample of 300 give a difference of 200, which is
                  // clamped to 127 and stored as 0x7F.
                  int diff = Math.Max(sbyte.MinValue, Math.Min(sbyte.MaxValue, dobj.Samples[i].Data.Data24 - preValue));
                  buf[thisOffset] = (byte)(sbyte)diff;
                  buf[thisOffset + 1] = dobj.Samples[i].Data.Status24;
                  // preValue follows the value the decoder will rebuild, not the true sample, so a
                  // clamped step is made up on later records. Continuing the example, preValue
                  // becomes 227, and a next sample of 300 is written as 73, which brings the
                  // decoder back to 300.
                  preValue = (short)(preValue + diff);
                  thisOffset += dobj.DataRecordSize;
                }
              }
              break;
            case 2: // 10-bit amplitude difference compression
              // Waveform Data (1 byte * (frame size + 1))
              // Waveform Status (2 bits)                     // Data sign, data bit 8
              // Waveform Data (8 bits * (frame size))        // Data bits 0-7
              if (dobj.NumberOfDataRecords > 0)
              {
                short preValue = dobj.Samples[0].Data.Data24;
                Buffer.BlockCopy(ConversionUtil.GetBytes(preValue),
                                 0,
                                 buf,
                                 thisOffset,
                                 2);
                thisOffset += 4; // Lead value followed by 2 bytes of 0x00
                for (int i = 0; i < dobj.NumberOfDataRecords; ++i)
                {
                  // Ten-bit differences are clamped to -511..511 and then split into magnitude and
                  // sign. For -300 the magnitude is 300 = 0x12C, so 0x2C goes in the data byte,
                  // 0x80 is set for bit 8, and the sign flag stays clear because the difference is
                  // negative.
                  int diff = Math.Max(-0x1FF, Math.Min(0x1FF, dobj.Samples[i].Data.Data24 - preValue));
                  int magnitude = Math.Abs(diff);
                  // Only the low six status bits are kept, because the top two carry bit 8 and the
                  // sign.
                  byte thisStatus = (byte)(dobj.Samples[i].Data.Status24 & 0x3F);
                  if ((magnitude & 0x100) == 0x100)
                    thisStatus |= WaveformElementStatusDataBit8;
                  // A zero difference gets the sign flag, so it decodes as +0.
                  if (diff >= 0)
                    thisStatus |= WaveformElementStatusDataSign;
                  buf[thisOffset] = (byte)(magnitude & 0xFF);
                  buf[thisOffset + 1] = thisStatus;
                  // As in compression 1, the running value follows the decoded result, so clamping
                  // errors are recovered by later differences.
                  preValue = (short)(preValue + diff);
                  thisOffset += dobj.DataRecordSize;
                }
              }
              break;
          }
        }
      }
      catch (Exception ex)
      {
        String msg = "Error retrieving binary data. ";
        // Space left from the element start to the end of the buffer. The fallback copy is limited
        // to it, so an OriginalBinary that is too long is truncated rather than throwing again.
        // The failure is wrapped so that the original exception stays as its inner exception.
        int buflen = buf.Length - offset;
        if ((dobj.OriginalBinary != null) && (dobj.OriginalBinary.Length > 0) && (buflen > 0))
        {
          Buffer.BlockCopy(dobj.OriginalBinary, 0, buf, offset, Math.Min(buflen, dobj.OriginalBinary.Length));
          msg += "All available data was retrieved.";
        }
        dataExceptions = new List<Exception>();
        dataExceptions.Add(new ApplicationException(msg, ex));
      }
      return (dataExceptions);
    }

    #endregion

    #region FromBinary

    /// <summary>
    /// Converts a byte buffer into a WaveformData
    /// </summary>
    public static WaveformDataElement FromBinary(byte[] buf,
                                                 int offset,
                                                 DomainDataRecord container,
                                                 MediaRecord mediaRecord)
    {
      // Reads the header in the same order and with the same version tests as ToBinary. Any
      // failure, including a buffer too short for the header, is added to mediaRecord, and the
      // partly filled object is still returned.
      int thisOffset = offset;
      WaveformDataElement dobj = new WaveformDataElement(container);
      try
      {
        dobj.DataChannelUnitType = ConversionUtil.GetUshort(buf, iPlusPlus(ref thisOffset, 2));
        dobj.SourceLabel = ConversionUtil.GetShort(buf, iPlusPlus(ref thisOffset, 2));
        dobj.Status = ConversionUtil.GetUint(buf, iPlusPlus(ref thisOffset, 4));
        if (DataElementVersion(dobj.Container) > 2)
        {
            dobj.GeneralData = ConversionUtil.GetUint(buf, iPlusPlus(ref thisOffset, 4));
        }
        dobj.Compression = buf[iPlusPlus(ref thisOffset, 1)];
        if (DataElementVersion(dobj.Container) > 3)
        {
            dobj.Units = buf[iPlusPlus(ref thisOffset, 1)];
        }
        else if (DataElementVersion(dobj.Container) > 2)
        {
            dobj.Padding = buf[iPlusPlus(ref thisOffset, 1)];
        }
        else
        {
            dobj.NotchSetting = buf[iPlusPlus(ref thisOffset, 1)];
        }
        dobj.ResponseFilterLow = buf[iPlusPlus(ref thisOffset, 1)];
        dobj.ResponseFilterHigh = buf[iPlusPlus(ref thisOffset, 1)];
        if (DataElementVersion(dobj.Container) > 1)
        {
            dobj.TraceScaleLow = ConversionUtil.GetShort(buf, iPlusPlus(ref thisOffset, 2));
            dobj.TraceScaleHigh = ConversionUtil.GetShort(buf, iPlusPlus(ref thisOffset, 2));
        }
        dobj.SampleTime = ConversionUtil.GetUint(buf, iPlusPlus(ref thisOffset, 4));
        dobj.FrameSize = ConversionUtil.GetUshort(buf, iPlusPlus(ref thisOffset, 2));
        dobj.NumberOfDataRecords = ConversionUtil.GetUshort(buf, iPlusPlus(ref thisOffset, 2));
        // The sample array is sized from the stored count before any bounds check, so the decoders
        // fill slots past the end of the buffer with placeholder records whose status is 0xFF.
        dobj.Samples = new WaveformDataRecord[dobj.NumberOfDataRecords];
        // Compression codes other than 0, 1 and 2 are read as uncompressed data, with their status
        // kept, for layout versions below 4. From version 4 on they go to UnknownCompression,
        // which logs the code and invalidates every sample.
        if (dobj.Compression == 0)
            thisOffset = NoCompression(buf, thisOffset, dobj, mediaRecord);
        else if (dobj.Compression == 1)
            thisOffset = AmplitudeCompression(buf, thisOffset, dobj, mediaRecord);
        else if (dobj.Compression == 2)
            thisOffset = TenBitAmplitudeCompression(buf, thisOffset, dobj, mediaRecord);
        else if (DataElementVersion(dobj.Container) < 4)
            thisOffset = NoCompression(buf, thisOffset, dobj, mediaRecord);
        else
            thisOffset = UnknownCompression(buf, thisOffset, dobj, mediaRecord);
      }
      catch (Exception ex)
      {
        // A header or decoder failure lands here, and the object keeps whatever fields were parsed
        // before it.
        mediaRecord.AddException(ex);
      }
      try
      {
        // Sized with TotalByteCount, computed from the parsed compression and record count, so it
        // must run after decoding. It spans the header plus the sample data, including the 4 lead
        // bytes for compressions 1 and 2.
        CopyBuffer(buf, offset, dobj, TotalByteCount(dobj));
      }
      catch (Exception ex)
      {
        mediaRecord.AddException(ex);
      }
      return (dobj);
    }

    // Compression = 0
    // Waveform Data (2 bytes * (frame size + 1))
    // Waveform Status (1 byte * (frame size + 1))
    static int NoCompression(byte[] buf, int thisOffset, WaveformDataElement dobj, MediaRecord mediaRecord)
    {
      // Makes a truncated buffer yield one message per element rather than one per missing record.
      bool exceptionRecorded = false;
      for (int i = 0; i < dobj.NumberOfDataRecords; ++i)
      {
        // A record is read only if its whole DataRecordSize slot fits. Once one record fails,
        // thisOffset stops moving, so every later record also fails and becomes a placeholder with
        // status 0xFF.
        if (thisOffset + dobj.DataRecordSize <= buf.Length)
        {
          dobj.Samples[i] = new WaveformDataRecord();
          dobj.Samples[i].Data.Data24 = ConversionUtil.GetShort(buf, thisOffset);
          dobj.Samples[i].Data.Status24 = buf[thisOffset + 2];
          thisOffset += dobj.DataRecordSize;
        }
        else
        {
          if (!exceptionRecorded)
          {
            // The record number reported is the zero-based index of the first record that did not
            // fit.
            mediaRecord.AddException(new ApplicationException(
              String.Format(
                "Record count of {0} for waveform with data channel unit type {1} " +
                "exceeds data available in buffer (length = {2}).  Current record number is {3}. " +
                "All remaining record values will be set to 0 and invalidated. " +
                "Subsequent waveforms are unknown.",
                dobj.NumberOfDataRecords,
                dobj.DataChannelUnitType,
                buf.Length,
                i)));
            exceptionRecorded = true;
          }
          // Data24 is left as the new record sets it; only the 0xFF status marks the record
          // invalid.
          dobj.Samples[i] = new WaveformDataRecord();
          dobj.Samples[i].Data.Status24 = 0xFF;
        }
      }
      return (thisOffset);
    }

    // Compression = 1
    // Waveform Data (1 byte * (frame size + 1))
    // Waveform Status (1 byte)
    // Waveform Data (1 byte * (frame size))
    static int AmplitudeCompression(byte[] buf, int thisOffset, WaveformDataElement dobj, MediaRecord mediaRecord)
    {
      bool exceptionRecorded = false;
      if (dobj.NumberOfDataRecords > 0)
      {
        // The 2-byte lead value is read without a bounds check. A buffer too short for it throws
        // into FromBinary's catch and leaves Samples unfilled.
        short preValue = ConversionUtil.GetShort(buf, thisOffset);
        thisOffset += 4; // Skip extra 2 bytes (0x00) after data and an extra 2 bytes (0x00) before data.
        for (int i = 0; i < dobj.NumberOfDataRecords; ++i)
        {
          if (thisOffset + dobj.DataRecordSize <= buf.Length)
          {
            dobj.Samples[i] = new WaveformDataRecord();
            // The data byte is a signed difference added to the previous reconstructed value. For
            // example, a lead of 1000 with data bytes 0x05 and 0xFE gives samples 1005 and 1003.
            sbyte newByte = (sbyte)buf[thisOffset];
            // The cast to short wraps on overflow, so 32767 + 1 becomes -32768.
            dobj.Samples[i].Data.Data24 = (short)(preValue + newByte);
            dobj.Samples[i].Data.Status24 = buf[thisOffset + 1];
            thisOffset += dobj.DataRecordSize;
            preValue = dobj.Samples[i].Data.Data24; // Prepare preValue for next iteration
          }
          else
          {
            if (!exceptionRecorded)
            {
              mediaRecord.AddException(new ApplicationException(
                String.Format(
                "Record count of {0} for waveform with data channel unit type {1} " +
                "exceeds data available in buffer (length = {2}).  Current record number is {3}. " +
                "All remaining amplitude difference values will be set to 0 and invalidated. " +
                "Subsequent waveforms are unknown.",
                  dobj.NumberOfDataRecords,
                  dobj.DataChannelUnitType,
                  buf.Length,
                  i + 1)));
              exceptionRecorded = true;
            }
            dobj.Samples[i] = new WaveformDataRecord();
            // Missing records repeat the last decoded value rather than zero, marked invalid by
            // status 0xFF. The record number reported here is one-based.
            dobj.Samples[i].Data.Data24 = preValue;
            dobj.Samples[i].Data.Status24 = 0xFF;
          }
        }
      }
      return (thisOffset);
    }

    // Compression = 2
    // Waveform Data (1 byte * (frame size + 1))
    // Waveform Status (2 bits)
    // Waveform Data (8 bits * (frame size))
    static int TenBitAmplitudeCompression(byte[] buf, int thisOffset, WaveformDataElement dobj, MediaRecord mediaRecord)
    {
      bool exceptionRecorded = false;
      if (dobj.NumberOfDataRecords > 0)
      {
        short preValue = ConversionUtil.GetShort(buf, thisOffset);
        thisOffset += 4; // Skip extra 2 bytes (0x00 0x00) after data and extra 2 bytes (0x06, 0xB0  Forward Acceleration) before data.
        for (int i = 0; i < dobj.NumberOfDataRecords; ++i)
        {
          if (thisOffset + dobj.DataRecordSize <= buf.Length)
          {
            dobj.Samples[i] = new WaveformDataRecord();
            // Rebuilds the difference from ToBinary's split: the data byte holds bits 0-7, status
            // bit 0x80 adds 0x100, and a clear 0x40 makes the result negative. Data 0x2C with
            // status 0x80 gives 0x12C = 300, which is negated to -300.
            short newByte = buf[thisOffset];
            byte thisStatus = buf[thisOffset + 1];
            if ((thisStatus & 0x80) == 0x80)
            {
              // bit 8 is set
              newByte |= 0x100;
            }
            if ((thisStatus & 0x40) != 0x40)
            {
              // sign bit is NOT set
              newByte = (short)-newByte;
            }
            thisStatus = (byte)(thisStatus & 0x3F); // Clear bits 8 and sign
            dobj.Samples[i].Data.Data24 = (short)(preValue + newByte);
            dobj.Samples[i].Data.Status24 = thisStatus;
            thisOffset += dobj.DataRecordSize;
            preValue = dobj.Samples[i].Data.Data24; // Prepare preValue for next iteration
          }
          else
          {
            if (!exceptionRecorded)
            {
              mediaRecord.AddException(new ApplicationException(
                String.Format(
                "Record count of {0} for waveform with data channel unit type {1} " +
                "exceeds data available in buffer (length = {2}).  Current record number is {3}. " +
                "All remaining amplitude difference values will be set to 0 and invalidated. " +
                "Subsequent waveforms are unknown.",
                  dobj.NumberOfDataRecords,
                  dobj.DataChannelUnitType,
                  buf.Length,
                  i + 1)));
              exceptionRecorded = true;
            }
            dobj.Samples[i] = new WaveformDataRecord();
            // As in compression 1, missing records hold the last decoded value with status 0xFF.
            dobj.Samples[i].Data.Data24 = preValue;
            dobj.Samples[i].Data.Status24 = 0xFF;
          }
        }
      }
      return (thisOffset);
    }

    /// <summary>
    /// Handles compression codes other than 0, 1 and 2 in version 4 layouts. It logs once that the
    /// code is invalid, then reads each slot as an uncompressed 2-byte value but sets every status
    /// to 0xFF, so no sample counts as valid.
    /// </summary>
    static int UnknownCompression(byte[] buf, int thisOffset, WaveformDataElement dobj, MediaRecord mediaRecord)
    {
      bool exceptionRecorded = false;
      mediaRecord.AddException(new ApplicationException(
        String.Format(
          "Invalid compression type ({0}) specified for data channel unit type {1}. " +
          "An attempt will be made to read the data as uncompressed, " +
          "but all data will be invalidated.",
          dobj.Compression,
          dobj.DataChannelUnitType)));
      byte saveCompression = dobj.Compression;
      // While the loop runs, anything on dobj that reads Compression sees 0. The stored code is
      // restored afterwards, so the object still reports what the buffer held.
      dobj.Compression = 0; // No compression
      for (int i = 0; i < dobj.NumberOfDataRecords; ++i)
      {
        // Uses the same fit rule and placeholder handling as NoCompression.
        if (thisOffset + dobj.DataRecordSize <= buf.Length)
        {
          dobj.Samples[i] = new WaveformDataRecord();
          dobj.Samples[i].Data.Data24 = ConversionUtil.GetShort(buf, thisOffset);
          dobj.Samples[i].Data.Status24 = 0xFF;
          thisOffset += dobj.DataRecordSize;
        }
        else
        {
          if (!exceptionRecorded)
          {
            mediaRecord.AddException(new ApplicationException(
              String.Format(
                "Record count of {0} for waveform with data channel unit type {1} " +
                "exceeds data available in buffer (length = {2}).  Current record number is {3}. " +
                "All remaining record values will be set to 0 and invalidated. " +
                "Subsequent waveforms are unknown.",
                dobj.NumberOfDataRecords,
                dobj.DataChannelUnitType,
                buf.Length,
                i)));
            exceptionRecorded = true;
          }
          dobj.Samples[i] = new WaveformDataRecord();
          dobj.Samples[i].Data.Status24 = 0xFF;
        }
      }
      dobj.Compression = saveCompression;
      return (thisOffset);
    }

    #endregion

    #region GetBinaryDecsriptor

    /// <summary>
    /// waveDataOffset is the gap between the end of the header and the first sample, for example 4
    /// for the lead bytes of compressions 1 and 2. waveByteIncrement is the width shown for each
    /// sample, while the step from one sample to the next is always DataRecordSize.
    /// </summary>
    public static List<BinaryDescriptor> GetBinaryDescriptor(WaveformDataElement dobj,
                                                             Int32 maxLeadRecords,
                                                             ref List<Exception> dataExceptions,
                                                             Int32 waveDataOffset,
                                                             Int32 waveByteIncrement)
    {
      // Serialization errors are appended to dataExceptions. The descriptors still read from this
      // buffer even when it was only partly filled.
      byte[] buf = ToBinary(dobj, ref dataExceptions);
      List<BinaryDescriptor> binaryDescriptorList = new List<BinaryDescriptor>();
      int offset = 0;
      ulong tdrOffset = 0;

      binaryDescriptorList.Add(BinaryDescriptor.GetDescriptor(TdrTitleDataChannelUnitType,
                                                              buf,
                                                              iPlusPlus(ref offset, 2),
                                                              2, dobj.DataChannelUnitType,
                                                              tdrOffset));
      binaryDescriptorList.Add(BinaryDescriptor.GetDescriptor(TdrTitleSourceLabel,
                                                              buf,
                                                              iPlusPlus(ref offset, 2),
                                                              2,
                                                              dobj.SourceLabel,
                                                              tdrOffset));
      binaryDescriptorList.Add(BinaryDescriptor.GetDescriptor(TdrTitleStatus,
                                                              buf,
                                                              iPlusPlus(ref offset, 4),
                                                              4,
                                                              dobj.Status,
                                                              tdrOffset));
      // The version tests match ToBinary, so each label lines up with the bytes actually written.
      if (DataElementVersion(dobj.Container) > 2)
      {
        binaryDescriptorList.Add(BinaryDescriptor.GetDescriptor(TdrTitleGeneralData,
                                                                buf,
                                                                iPlusPlus(ref offset, 4),
                                                               4,
                                                               dobj.GeneralData,
                                                               tdrOffset));
      }
      binaryDescriptorList.Add(BinaryDescriptor.GetDescriptor(TdrTitleCompression,
                                                              buf,
                                                              iPlusPlus(ref offset, 1),
                                                              1,
                                                              dobj.Compression,
                                                              tdrOffset));
      if (DataElementVersion(dobj.Container) > 3)
      {
        binaryDescriptorList.Add(BinaryDescriptor.GetDescriptor(TdrTitleUnits,
                                                              buf,
                                                              iPlusPlus(ref offset, 1),
                                                              1,
                                                              dobj.Units,
                                                              tdrOffset));
      }
      else if (DataElementVersion(dobj.Container) > 2)
      {
        binaryDescriptorList.Add(BinaryDescriptor.GetDescriptor(TdrTitlePadding,
                                                                buf,
                                                                iPlusPlus(ref offset, 1),
                                                                1,
                                                                dobj.Padding,
                                                                tdrOffset));
      }
      else
      {
        binaryDescriptorList.Add(BinaryDescriptor.GetDescriptor(TdrTitleNotchSetting,
                                                                buf,
                                                                iPlusPlus(ref offset, 1),
                                                                1,
                                                                dobj.NotchSetting,
                                                                tdrOffset));
      }
      binaryDescriptorList.Add(BinaryDescriptor.GetDescriptor(TdrTitleResponseFilterLow,
                                                              buf,
                                                              iPlusPlus(ref offset, 1),
                                                              1,
                                                              dobj.ResponseFilterLow,
                                                              tdrOffset));
      binaryDescriptorList.Add(BinaryDescriptor.GetDescriptor(TdrTitleResponseFilterHigh,
                                                              buf,
                                                              iPlusPlus(ref offset, 1),
                                                              1,
                                                              dobj.ResponseFilterHigh,
                                                              tdrOffset));
      if (DataElementVersion(dobj.Container) > 1)
      {
          binaryDescriptorList.Add(BinaryDescriptor.GetDescriptor(TdrTitleTraceScaleLow,
                                                                buf,
                                                                iPlusPlus(ref offset, 2),
                                                                2,
                                                                dobj.TraceScaleLow,
                                                                tdrOffset));
          binaryDescriptorList.Add(BinaryDescriptor.GetDescriptor(TdrTitleTraceScaleHigh,
                                                                  buf,
                                                                  iPlusPlus(ref offset, 2),
                                                                  2,
                                                                  dobj.TraceScaleHigh,
                                                                  tdrOffset));
      }
      binaryDescriptorList.Add(BinaryDescriptor.GetDescriptor(TdrTitleSampleTime,
                                                              buf,
                                                              iPlusPlus(ref offset, 4),
                                                              4,
                                                              dobj.SampleTime,
                                                              tdrOffset));
      binaryDescriptorList.Add(BinaryDescriptor.GetDescriptor(TdrTitleFrameSize,
                                                              buf,
                                                              iPlusPlus(ref offset, 2),
                                                              2,
                                                              dobj.FrameSize,
                                                              tdrOffset));
      binaryDescriptorList.Add(BinaryDescriptor.GetDescriptor(TdrTitleNumberOfDataRecords,
                                                              buf,
                                                              iPlusPlus(ref offset, 2),
                                                              2,
                                                              dobj.NumberOfDataRecords,
                                                              tdrOffset));

      // Add some readable structure

      offset += waveDataOffset;
      for (int i = 0; i < dobj.NumberOfDataRecords; ++i)
      {
        BinaryDescriptor bd = null;
        // A null sample is listed with value 0 and the text "null", keeping one descriptor per
        // record position.
        if (dobj.Samples[i] != null)
        {
          bd = BinaryDescriptor.GetDescriptor(TdrTitleDataStatus, buf,
                                              offset,
                                              waveByteIncrement,
                                              dobj.Samples[i].Data.Data24,
                                              tdrOffset);
          // The text shows the value followed by a two-digit hex status, for example "-300 0x05".
          bd.TextData = String.Format("{0} 0x{1:X2}",
                                      dobj.Samples[i].Data.Data24,
                                      dobj.Samples[i].Data.Status24);
        }
        else
        {
          bd = BinaryDescriptor.GetDescriptor(TdrTitleDataStatus, buf,
                                              offset,
                                              waveByteIncrement,
                                              0,
                                              tdrOffset);
          bd.TextData = "null";
        }
        // Count is the one-based position. TotalCount is the full record count, even when the list
        // stops early.
        bd.Count = i + 1;
        bd.TotalCount = dobj.NumberOfDataRecords;
        binaryDescriptorList.Add(bd);
        offset += dobj.DataRecordSize;
        // Stops after maxLeadRecords entries. A limit of zero or less never matches, so in that
        // case every record is listed.
        if (i == maxLeadRecords - 1)
          break;
      }
      return (binaryDescriptorList);
    }

    #endregion

    #region Public Helper Methods

    /// <summary>
    /// Header size for the containing record's layout version: 28 for versions 3 and 4, 24 for
    /// version 2, and 20 otherwise.
    /// </summary>
    public static int ByteCount(DomainDataRecord dobj)
    {
      int count = 0;

      switch (DataElementVersion(dobj))
      {
      case 4:
      case 3:
          count = ByteCount_v3;
          break;
      case 2:
          count = ByteCount_v2;
          break;
      default: // Version = 1
        count = ByteCount_v1;
        break;
      }
      return (count);
    }

    /// <summary>
    /// Returns back offset from beginning of EventData
    /// </summary>
    public static int RecordCountOffset(DomainDataRecord dobj)
    {
      int offset = 0;

      // Always the header size minus the 2-byte count, so the record count can be located in a
      // header without parsing the fields before it.
      switch (DataElementVersion(dobj))
      {
      case 4:
      case 3:
          offset = RecordCountOffset_v3;
          break;
      case 2:
          offset = RecordCountOffset_v2;
          break;
      default: // Version = 1
        offset = RecordCountOffset_v1;
        break;
      }
      return (offset);
    }

    /// <summary>
    /// Returns total number of bytes of record count. Static because available without an object of type WaveformDataElement.
    /// </summary>
    public static int RecordCountBytes(DomainDataRecord dobj)
    {
      // The count field is 2 bytes in every layout version.
      return (2);
    }

    /// <summary>
    /// Header size plus sample bytes: the record count times DataRecordSize, plus 4 lead bytes for
    /// compressions 1 and 2 when there is at least one record. For version 2, compression 1, 10
    /// records and a DataRecordSize of 2, that is 24 + 20 + 4 = 48.
    /// </summary>
    public static int TotalByteCount(WaveformDataElement dobj)
    {
      int totalBytes = 0;
      switch (dobj.Compression)
      {
        case 0: // no compression
          // Waveform Data (2 bytes * (frame size + 1))
          // Waveform Status (1 byte * (frame size + 1))
          totalBytes = dobj.NumberOfDataRecords * dobj.DataRecordSize;
          break;
        case 1: // amplitude difference compression
          // Waveform Data (1 byte * (frame size + 1))
          // Waveform Status (1 byte)
          // Waveform Data (1 byte * (frame size))
          if (dobj.NumberOfDataRecords > 0)
            totalBytes = dobj.NumberOfDataRecords * dobj.DataRecordSize + 4;
          else
            totalBytes = 0;
          break;
        case 2: // 10-bit amplitude difference compression
          // Waveform Data (1 byte * (frame size + 1))
          // Waveform Status (2 bits)                     // Data sign, data bit 8
          // Waveform Data (8 bits * (frame size))        // Data bits 0-7
          if (dobj.NumberOfDataRecords > 0)
            totalBytes = dobj.NumberOfDataRecords * dobj.DataRecordSize + 4;
          else
            totalBytes = 0;
          break;
        // Unknown codes are sized like uncompressed data, matching how FromBinary reads them.
        default:
            totalBytes = dobj.NumberOfDataRecords * dobj.DataRecordSize;
            break;
      }
      return (ByteCount(dobj.Container) + totalBytes);
    }

    /// <summary>
    /// Returns total number of bytes of this dobj potentially written to data file.
    /// This is the size if the maximum number of data is returned from the device.
    /// </summary>
    public static int MaximumByteCount(WaveformDataElement dobj)
    {
      // Can record a total of 12,000 samples per waveform
      // for each type of data channel unit type.
      return (ByteCount(dobj.Container) + 12000 * dobj.DataRecordSize);
    }

    /// <summary>
    /// Maps the container's type and header RecordVersion to a layout version from 1 to 4, which
    /// every size and field-order decision here depends on. For WaveformData, 2 gives 2, 3 and 4
    /// give 4, and anything else gives 1. For SnapshotReport, 2-3 give 1, 4-5 give 2, 6 gives 3,
    /// 7-12 give 4, and anything else gives 1. Any other record type gets 4.
    /// </summary>
    public static ushort DataElementVersion(DomainDataRecord dobj)
    {
      ushort version = 0;

      if (dobj is WaveformData)
      {
        // Record versions outside 2-4 fall back to the oldest layout.
        if ((dobj.Header.RecordVersion < 2) || (dobj.Header.RecordVersion > 4))
        {
          version = 1;
        }
        else if (dobj.Header.RecordVersion == 4)
        {
          // STW Version 5.2 data
          version = 4;
        }
        else
        {
          switch (dobj.Header.RecordVersion)
          {
              case 3: // DOD AOA Version 1.1
                version = 4;
                break;
              case 2: // STW Version 3.1 data
                version = 2;
                break;
              default:
                version = 4;
                break;
          }
        }
      }
      else if (dobj is SnapshotReport)
      {
        // Snapshot record versions run on their own scale up to 12; anything outside 2-12 uses the
        // oldest layout.
        if ((dobj.Header.RecordVersion < 2) || (dobj.Header.RecordVersion > 12))
        {
          version = 1;
        }
        else if (dobj.Header.RecordVersion == 12)
        {
          // STW Version 5.2 data
          version = 4;
        }
        else
        {
          switch (dobj.Header.RecordVersion)
          {
              case 7: // DOD AOA Version 1.1
                  version = 4;
                  break;
              case 6: // STW Version 4.0 data
                  version = 3;
                  break;
              case 5: // STW Version 4.0 data
              case 4:
                version = 2;
                break;
              case 3:
              case 2: // STW Version 3.1 data
                version = 1;
                break;
              default:
                  version = 4;
                  break;
          }
        }
      }
      else
          version = 4;
      return (version);
    }

    #endregion
  }
}
