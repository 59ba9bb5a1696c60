/*
 * Converts an AlarmLimits record to and from a fixed binary layout that follows a StandardHeader,
 * and lists that layout field by field with labels. ToBinary writes the header, overwrites its
 * first 4 bytes with the record's total length, then writes the body. It uses the cached
 * OriginalBinary bytes when present and the individual properties otherwise. FromBinary reads the
 * body back from an offset just past the header, records problems on a MediaRecord rather than
 * throwing, and returns whatever it managed to fill. GetBinaryDescriptor re-serializes the object
 * and labels each byte range. All three gate the same optional fields on Header.RecordVersion, so
 * their field order and widths, the length constants and ByteCount must be changed together.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using Domain;

namespace TdrDomain
{
	/// <summary />
	public class AlarmLimitsTdrMapper : TdrBase
	{

    #region Length Constants

    /// <summary>
    /// Body sizes in bytes, without the StandardHeader. Version 1 is 20 measurement groups of four
    /// one-byte flags: 20 × 4 = 80.
    /// </summary>
    public const int ByteCount_v1 = 80;
    /// <summary>
    /// Version 2 adds five two-byte source labels and a two-byte padding value after the version 1
    /// block: 80 + 6 × 2 = 92.
    /// </summary>
    public const int ByteCount_v2 = 92;
    /// <summary>
    /// Version 3 adds eight one-byte SpCO and SpMet flags after the version 2 block: 92 + 8 = 100.
    /// </summary>
    public const int ByteCount_v3 = 100;

    #endregion

    #region Title Constants

    /// <summary>
    /// Labels used only by GetBinaryDescriptor to name each byte range. They are declared in the
    /// same order the fields sit in the binary body, which makes it easier to keep the descriptor
    /// list aligned with ToBinary and FromBinary.
    /// </summary>
    public const string TdrTitleHeartRateULimEnabled = "Heart Rate Upper Limit Enabled";
    public const string TdrTitleHeartRateULimChanged = "Heart Rate Upper Limit Changed";
    public const string TdrTitleHeartRateLLimEnabled = "Heart Rate Lower Limit Enabled";
    public const string TdrTitleHeartRateLLimChanged = "Heart Rate Lower Limit Changed";
    public const string TdrTitleNibpSysULimEnabled = "Nibp Systolic Upper Limit Enabled";
    public const string TdrTitleNibpSysULimChanged = "Nibp Systolic Upper Limit Changed";
    public const string TdrTitleNibpSysLLimEnabled = "Nibp Systolic Lower Limit Enabled";
    public const string TdrTitleNibpSysLLimChanged = "Nibp Systolic Lower Limit Changed";
    public const string TdrTitleNibpDiaULimEnabled = "Nibp Diastolic Upper Limit Enabled";
    public const string TdrTitleNibpDiaULimChanged = "Nibp Diastolic Upper Limit Changed";
    public const string TdrTitleNibpDiaLLimEnabled = "Nibp Diastolic Lower Limit Enabled";
    public const string TdrTitleNibpDiaLLimChanged = "Nibp Diastolic Lower Limit Changed";
    public const string TdrTitleNibpMapULimEnabled = "Nibp MAP Upper Limit Enabled";
    public const string TdrTitleNibpMapULimChanged = "Nibp MAP Upper Limit Changed";
    public const string TdrTitleNibpMapLLimEnabled = "Nibp MAP Lower Limit Enabled";
    public const string TdrTitleNibpMapLLimChanged = "Nibp MAP Lower Limit Changed";
    public const string TdrTitleRespULimEnabled = "Resp Upper Limit Enabled";
    public const string TdrTitleRespULimChanged = "Resp Upper Limit Changed";
    public const string TdrTitleRespLLimEnabled = "Resp Lower Limit Enabled";
    public const string TdrTitleRespLLimChanged = "Resp Lower Limit Changed";
    public const string TdrTitleEtco2ULimEnabled = "Etco2 Upper Limit Enabled";
    public const string TdrTitleEtco2ULimChanged = "Etco2 Upper Limit Changed";
    public const string TdrTitleEtco2LLimEnabled = "Etco2 Lower Limit Enabled";
    public const string TdrTitleEtco2LLimChanged = "Etco2 Lower Limit Changed";
    public const string TdrTitleFico2ULimEnabled = "Fico2 Upper Limit Enabled";
    public const string TdrTitleFico2ULimChanged = "Fico2 Upper Limit Changed";
    public const string TdrTitleFico2LLimEnabled = "Fico2 Lower Limit Enabled";
    public const string TdrTitleFico2LLimChanged = "Fico2 Lower Limit Changed";
    public const string TdrTitleSpo2ULimEnabled = "Spo2 Upper Limit Enabled";
    public const string TdrTitleSpo2ULimChanged = "Spo2 Upper Limit Changed";
    public const string TdrTitleSpo2LLimEnabled = "Spo2 Lower Limit Enabled";
    public const string TdrTitleSpo2LLimChanged = "Spo2 Lower Limit Changed";
    public const string TdrTitleIbp1SysULimEnabled = "Ibp 1 Systolic Upper Limit Enabled";
    public const string TdrTitleIbp1SysULimChanged = "Ibp 1 Systolic Upper Limit Changed";
    public const string TdrTitleIbp1SysLLimEnabled = "Ibp 1 Systolic Lower Limit Enabled";
    public const string TdrTitleIbp1SysLLimChanged = "Ibp 1 Systolic Lower Limit Changed";
    public const string TdrTitleIbp1DiaULimEnabled = "Ibp 1 Diastolic Upper Limit Enabled";
    public const string TdrTitleIbp1DiaULimChanged = "Ibp 1 Diastolic Upper Limit Changed";
    public const string TdrTitleIbp1DiaLLimEnabled = "Ibp 1 Diastolic Lower Limit Enabled";
    public const string TdrTitleIbp1DiaLLimChanged = "Ibp 1 Diastolic Lower Limit Changed";
    public const string TdrTitleIbp1MapULimEnabled = "Ibp 1 MAP Upper Limit Enabled";
    public const string TdrTitleIbp1MapULimChanged = "Ibp 1 MAP Upper Limit Changed";
    public const string TdrTitleIbp1MapLLimEnabled = "Ibp 1 MAP Lower Limit Enabled";
    public const string TdrTitleIbp1MapLLimChanged = "Ibp 1 MAP Lower Limit Changed";
    public const string TdrTitleIbp2SysULimEnabled = "Ibp 2 Systolic Upper Limit Enabled";
    public const string TdrTitleIbp2SysULimChanged = "Ibp 2 Systolic Upper Limit Changed";
    public const string TdrTitleIbp2SysLLimEnabled = "Ibp 2 Systolic Lower Limit Enabled";
    public const string TdrTitleIbp2SysLLimChanged = "Ibp 2 Systolic Lower Limit Changed";
    public const string TdrTitleIbp2DiaULimEnabled = "Ibp 2 Diastolic Upper Limit Enabled";
    public const string TdrTitleIbp2DiaULimChanged = "Ibp 2 Diastolic Upper Limit Changed";
    public const string TdrTitleIbp2DiaLLimEnabled = "Ibp 2 Diastolic Lower Limit Enabled";
    public const string TdrTitleIbp2DiaLLimChanged = "Ibp 2 Diastolic Lower Limit Changed";
    public const string TdrTitleIbp2MapULimEnabled = "Ibp 2 MAP Upper Limit Enabled";
    public const string TdrTitleIbp2MapULimChanged = "Ibp 2 MAP Upper Limit Changed";
    public const string TdrTitleIbp2MapLLimEnabled = "Ibp 2 MAP Lower Limit Enabled";
    public const string TdrTitleIbp2MapLLimChanged = "Ibp 2 MAP Lower Limit Changed";
    public const string TdrTitleIbp3SysULimEnabled = "Ibp 3 Systolic Upper Limit Enabled";
    public const string TdrTitleIbp3SysULimChanged = "Ibp 3 Systolic Upper Limit Changed";
    public const string TdrTitleIbp3SysLLimEnabled = "Ibp 3 Systolic Lower Limit Enabled";
    public const string TdrTitleIbp3SysLLimChanged = "Ibp 3 Systolic Lower Limit Changed";
    public const string TdrTitleIbp3DiaULimEnabled = "Ibp 3 Diastolic Upper Limit Enabled";
    public const string TdrTitleIbp3DiaULimChanged = "Ibp 3 Diastolic Upper Limit Changed";
    public const string TdrTitleIbp3DiaLLimEnabled = "Ibp 3 Diastolic Lower Limit Enabled";
    public const string TdrTitleIbp3DiaLLimChanged = "Ibp 3 Diastolic Lower Limit Changed";
    public const string TdrTitleIbp3MapULimEnabled = "Ibp 3 MAP Upper Limit Enabled";
    public const string TdrTitleIbp3MapULimChanged = "Ibp 3 MAP Upper Limit Changed";
    public const string TdrTitleIbp3MapLLimEnabled = "Ibp 3 MAP Lower Limit Enabled";
    public const string TdrTitleIbp3MapLLimChanged = "Ibp 3 MAP Lower Limit Changed";
    public const string TdrTitleTemp1ULimEnabled = "Temp 1 Upper Limit Enabled";
    public const string TdrTitleTemp1ULimChanged = "Temp 1 Upper Limit Changed";
    public const string TdrTitleTemp1LLimEnabled = "Temp 1 Lower Limit Enabled";
    public const string TdrTitleTemp1LLimChanged = "Temp 1 Lower Limit Changed";
    public const string TdrTitleTemp2ULimEnabled = "Temp 2 Upper Limit Enabled";
    public const string TdrTitleTemp2ULimChanged = "Temp 2 Upper Limit Changed";
    public const string TdrTitleTemp2LLimEnabled = "Temp 2 Lower Limit Enabled";
    public const string TdrTitleTemp2LLimChanged = "Temp 2 Lower Limit Changed";
    public const string TdrTitleTempDeltaULimEnabled = "Temp Delta Upper Limit Enabled";
    public const string TdrTitleTempDeltaULimChanged = "Temp Delta Upper Limit Changed";
    public const string TdrTitleTempDeltaLLimEnabled = "Temp Delta Lower Limit Enabled";
    public const string TdrTitleTempDeltaLLimChanged = "Temp Delta Lower Limit Changed";

    /// <summary>
    /// Labels for the two-byte fields that exist only when RecordVersion is 2 or higher.
    /// </summary>
    public const string TdrTitleIbp1SourceLabel = "IBP 1 Source Label";
    public const string TdrTitleIbp2SourceLabel = "IBP 2 Source Label";
    public const string TdrTitleIbp3SourceLabel = "IBP 3 Source Label";
    public const string TdrTitleTemp1SourceLabel = "Temp 1 Source Label";
    public const string TdrTitleTemp2SourceLabel = "Temp 2 Source Label";

    /// <summary>
    /// Label for the two-byte value that follows the five source labels in the version 2 block.
    /// </summary>
    public const string TdrTitlePadding = "Padding";

    /// <summary>
    /// Labels for the one-byte flags that exist only when RecordVersion is 3 or higher.
    /// </summary>
    public const string TdrTitleSpCoULimEnabled = "SpCO Upper Limit Enabled";
    public const string TdrTitleSpCoULimChanged = "SpCO Upper Limit Changed";
    public const string TdrTitleSpCoLLimEnabled = "SpCO Lower Limit Enabled";
    public const string TdrTitleSpCoLLimChanged = "SpCO Lower Limit Changed";
    public const string TdrTitleSpMetULimEnabled = "SpMet Upper Limit Enabled";
    public const string TdrTitleSpMetULimChanged = "SpMet Upper Limit Changed";
    public const string TdrTitleSpMetLLimEnabled = "SpMet Lower Limit Enabled";
    public const string TdrTitleSpMetLLimChanged = "SpMet Lower Limit Changed";

    #endregion

        #region ToBinary Methods

		/// <summary />
		public static byte[] ToBinary( AlarmLimits dobj )
		{
			// The buffer is sized from the header's RecordVersion through TotalByteCount, so the
			// header must be set before calling. For version 3 this is the header size plus 100.
			// For a RecordVersion of 0, ByteCount falls to its default and allocates the header
			// plus 100 bytes, but the body writer below emits only the 80 version 1 bytes, so the
			// remaining 20 stay zero.
			byte[] buf = new byte[TotalByteCount( dobj )];
			// Serializes at offset 0 of the freshly allocated buffer, so the returned array holds
			// exactly one record, header first.
			ToBinary( dobj, ref buf, 0 );
			return buf;
		}

		/// <summary />
		public static void ToBinary( AlarmLimits dobj, ref byte[] buf, int offset )
		{
			// The header is written first so that the 4-byte length copy just below can overwrite
			// its leading bytes. Reversing the two steps would lose the total length.
			StandardHeaderTdrMapper.ToBinary( dobj.Header, ref buf, offset );

			// Use the 1st 4 bytes to hold the total # bytes of this packet
			Buffer.BlockCopy( ConversionUtil.GetBytes( TotalByteCount( dobj ) ), 0, buf, offset,
			    4 );

			// Body fields start right after the header. The length just written counts the header
			// plus the body, not the body alone.
			int i = offset + StandardHeaderTdrMapper.TotalByteCount();

			// Some of the conversion methods misbehave on unusual platforms so
			// ensure standardization by using Buffer.BlockCopy and native byte arrays

			// We sometimes cache the buffer, so use it 1st if it exists.
			if( dobj.OriginalBinary != null )
			{
				// When cached bytes exist, they replace the whole property-by-property write, so
				// later changes to dobj's properties do not reach the output. The cached array
				// must fit in buf from position i, or BlockCopy throws.
				Buffer.BlockCopy( dobj.OriginalBinary, 0, buf, i, dobj.OriginalBinary.Length );
			}
			else
			{
		    // Every field in this version 1 block is one byte wide. The second argument to
		    // iPlusPlus is the field width, and the widths here add up to ByteCount_v1 (80). The
		    // order below is the wire order and must match FromBinary and GetBinaryDescriptor
		    // exactly.
		    buf[iPlusPlus(ref i, 1)] = dobj.HeartRateULimEnabled;
            buf[iPlusPlus(ref i, 1)] = dobj.HeartRateULimChanged;
            buf[iPlusPlus(ref i, 1)] = dobj.HeartRateLLimEnabled;
            buf[iPlusPlus(ref i, 1)] = dobj.HeartRateLLimChanged;
            buf[iPlusPlus(ref i, 1)] = dobj.NibpSysULimEnabled;
            buf[iPlusPlus(ref i, 1)] = dobj.NibpSysULimChanged;
            buf[iPlusPlus(ref i, 1)] = dobj.NibpSysLLimEnabled;
            buf[iPlusPlus(ref i, 1)] = dobj.NibpSysLLimChanged;
            buf[iPlusPlus(ref i, 1)] = dobj.NibpDiaULimEnabled;
            buf[iPlusPlus(ref i, 1)] = dobj.NibpDiaULimChanged;
            buf[iPlusPlus(ref i, 1)] = dobj.NibpDiaLLimEnabled;
            buf[iPlusPlus(ref i, 1)] = dobj.NibpDiaLLimChanged;
            buf[iPlusPlus(ref i, 1)] = dobj.NibpMapULimEnabled;
            buf[iPlusPlus(ref i, 1)] = dobj.NibpMapULimChanged;
            buf[iPlusPlus(ref i, 1)] = dobj.NibpMapLLimEnabled;
            buf[iPlusPlus(ref i, 1)] = dobj.NibpMapLLimChanged;
            buf[iPlusPlus(ref i, 1)] = dobj.RespULimEnabled;
            buf[iPlusPlus(ref i, 1)] = dobj.RespULimChanged;
            buf[iPlusPlus(ref i, 1)] = dobj.RespLLimEnabled;
            buf[iPlusPlus(ref i, 1)] = dobj.RespLLimChanged;
            buf[iPlusPlus(ref i, 1)] = dobj.Etco2ULimEnabled;
            buf[iPlusPlus(ref i, 1)] = dobj.Etco2ULimChanged;
            buf[iPlusPlus(ref i, 1)] = dobj.Etco2LLimEnabled;
            buf[iPlusPlus(ref i, 1)] = dobj.Etco2LLimChanged;
            buf[iPlusPlus(ref i, 1)] = dobj.Fico2ULimEnabled;
            buf[iPlusPlus(ref i, 1)] = dobj.Fico2ULimChanged;
            buf[iPlusPlus(ref i, 1)] = dobj.Fico2LLimEnabled;
            buf[iPlusPlus(ref i, 1)] = dobj.Fico2LLimChanged;
            buf[iPlusPlus(ref i, 1)] = dobj.Spo2ULimEnabled;
            buf[iPlusPlus(ref i, 1)] = dobj.Spo2ULimChanged;
            buf[iPlusPlus(ref i, 1)] = dobj.Spo2LLimEnabled;
            buf[iPlusPlus(ref i, 1)] = dobj.Spo2LLimChanged;
            buf[iPlusPlus(ref i, 1)] = dobj.Ibp1SysULimEnabled;
            buf[iPlusPlus(ref i, 1)] = dobj.Ibp1SysULimChanged;
            buf[iPlusPlus(ref i, 1)] = dobj.Ibp1SysLLimEnabled;
            buf[iPlusPlus(ref i, 1)] = dobj.Ibp1SysLLimChanged;
            buf[iPlusPlus(ref i, 1)] = dobj.Ibp1DiaULimEnabled;
            buf[iPlusPlus(ref i, 1)] = dobj.Ibp1DiaULimChanged;
            buf[iPlusPlus(ref i, 1)] = dobj.Ibp1DiaLLimEnabled;
            buf[iPlusPlus(ref i, 1)] = dobj.Ibp1DiaLLimChanged;
            buf[iPlusPlus(ref i, 1)] = dobj.Ibp1MapULimEnabled;
            buf[iPlusPlus(ref i, 1)] = dobj.Ibp1MapULimChanged;
            buf[iPlusPlus(ref i, 1)] = dobj.Ibp1MapLLimEnabled;
            buf[iPlusPlus(ref i, 1)] = dobj.Ibp1MapLLimChanged;
            buf[iPlusPlus(ref i, 1)] = dobj.Ibp2SysULimEnabled;
            buf[iPlusPlus(ref i, 1)] = dobj.Ibp2SysULimChanged;
            buf[iPlusPlus(ref i, 1)] = dobj.Ibp2SysLLimEnabled;
            buf[iPlusPlus(ref i, 1)] = dobj.Ibp2SysLLimChanged;
            buf[iPlusPlus(ref i, 1)] = dobj.Ibp2DiaULimEnabled;
            buf[iPlusPlus(ref i, 1)] = dobj.Ibp2DiaULimChanged;
            buf[iPlusPlus(ref i, 1)] = dobj.Ibp2DiaLLimEnabled;
            buf[iPlusPlus(ref i, 1)] = dobj.Ibp2DiaLLimChanged;
            buf[iPlusPlus(ref i, 1)] = dobj.Ibp2MapULimEnabled;
            buf[iPlusPlus(ref i, 1)] = dobj.Ibp2MapULimChanged;
            buf[iPlusPlus(ref i, 1)] = dobj.Ibp2MapLLimEnabled;
            buf[iPlusPlus(ref i, 1)] = dobj.Ibp2MapLLimChanged;
            buf[iPlusPlus(ref i, 1)] = dobj.Ibp3SysULimEnabled;
            buf[iPlusPlus(ref i, 1)] = dobj.Ibp3SysULimChanged;
            buf[iPlusPlus(ref i, 1)] = dobj.Ibp3SysLLimEnabled;
            buf[iPlusPlus(ref i, 1)] = dobj.Ibp3SysLLimChanged;
            buf[iPlusPlus(ref i, 1)] = dobj.Ibp3DiaULimEnabled;
            buf[iPlusPlus(ref i, 1)] = dobj.Ibp3DiaULimChanged;
            buf[iPlusPlus(ref i, 1)] = dobj.Ibp3DiaLLimEnabled;
            buf[iPlusPlus(ref i, 1)] = dobj.Ibp3DiaLLimChanged;
            buf[iPlusPlus(ref i, 1)] = dobj.Ibp3MapULimEnabled;
            buf[iPlusPlus(ref i, 1)] = dobj.Ibp3MapULimChanged;
            buf[iPlusPlus(ref i, 1)] = dobj.Ibp3MapLLimEnabled;
            buf[iPlusPlus(ref i, 1)] = dobj.Ibp3MapLLimChanged;
            buf[iPlusPlus(ref i, 1)] = dobj.Temp1ULimEnabled;
            buf[iPlusPlus(ref i, 1)] = dobj.Temp1ULimChanged;
            buf[iPlusPlus(ref i, 1)] = dobj.Temp1LLimEnabled;
            buf[iPlusPlus(ref i, 1)] = dobj.Temp1LLimChanged;
            buf[iPlusPlus(ref i, 1)] = dobj.Temp2ULimEnabled;
            buf[iPlusPlus(ref i, 1)] = dobj.Temp2ULimChanged;
            buf[iPlusPlus(ref i, 1)] = dobj.Temp2LLimEnabled;
            buf[iPlusPlus(ref i, 1)] = dobj.Temp2LLimChanged;
            buf[iPlusPlus(ref i, 1)] = dobj.TempDeltaULimEnabled;
            buf[iPlusPlus(ref i, 1)] = dobj.TempDeltaULimChanged;
            buf[iPlusPlus(ref i, 1)] = dobj.TempDeltaLLimEnabled;
            buf[iPlusPlus(ref i, 1)] = dobj.TempDeltaLLimChanged;

            // Versions 2 and above append six two-byte values, taking the body from 80 to 92
            // bytes. A version 1 record stops here, which matches ByteCount_v1.
            if( dobj.Header.RecordVersion > 1 )
            {
                // Each label is turned into bytes by ConversionUtil.GetBytes, and only the first 2
                // of those bytes are copied, matching the width given to iPlusPlus.
                Buffer.BlockCopy( ConversionUtil.GetBytes(dobj.Ibp1SourceLabel), 0, buf, iPlusPlus(ref i, 2 ),
                                    2 );
                Buffer.BlockCopy( ConversionUtil.GetBytes(dobj.Ibp2SourceLabel), 0, buf, iPlusPlus(ref i, 2 ),
                                    2 );
                Buffer.BlockCopy( ConversionUtil.GetBytes(dobj.Ibp3SourceLabel), 0, buf, iPlusPlus(ref i, 2 ),
                                    2 );
                Buffer.BlockCopy( ConversionUtil.GetBytes(dobj.Temp1SourceLabel), 0, buf, iPlusPlus(ref i, 2 ),
                                    2 );
                Buffer.BlockCopy( ConversionUtil.GetBytes(dobj.Temp2SourceLabel), 0, buf, iPlusPlus(ref i, 2 ),
                                    2 );

                // Padding occupies the last two bytes of the version 2 block. It is still written
                // from dobj.Padding, so whatever value the object holds round-trips through
                // FromBinary.
                Buffer.BlockCopy( ConversionUtil.GetBytes(dobj.Padding), 0, buf, iPlusPlus(ref i, 2 ),
                                    2 );
            }
            // Versions 3 and above append eight one-byte flags, taking the body from 92 to 100
            // bytes. Because this test is "> 2" and not "== 3", any higher version also writes
            // these fields.
            if( dobj.Header.RecordVersion > 2 )
            {
                buf[iPlusPlus(ref i, 1)] = dobj.SpCoULimEnabled;
                buf[iPlusPlus(ref i, 1)] = dobj.SpCoULimChanged;
                buf[iPlusPlus(ref i, 1)] = dobj.SpCoLLimEnabled;
                buf[iPlusPlus(ref i, 1)] = dobj.SpCoLLimChanged;
                buf[iPlusPlus(ref i, 1)] = dobj.SpMetULimEnabled;
                buf[iPlusPlus(ref i, 1)] = dobj.SpMetULimChanged;
                buf[iPlusPlus(ref i, 1)] = dobj.SpMetLLimEnabled;
                buf[iPlusPlus(ref i, 1)] = dobj.SpMetLLimChanged;
            }
			}
		}

    #endregion

    #region FromBinary Methods

		/// <summary />
		public static AlarmLimits FromBinary( StandardHeader header, byte[] buf, int offset,
		    MediaRecord mediaRecord )
		{
			// A new object is created up front so that a partially parsed record can still be
			// returned when a read fails partway through.
			AlarmLimits dobj = new AlarmLimits();

			// Any failure while reading fields, such as running past the end of buf, is caught
			// below and added to mediaRecord. The fields read before the failure keep their
			// values.
			try
			{
				// Here offset is expected to point at the first body byte, after the header. The
				// header-only overload below advances its offset by the header size before calling
				// this one.
				int i = offset;

				// Header must be assigned before TotalByteCount is called, because ByteCount reads
				// dobj.Header.RecordVersion to choose the body size.
				dobj.Header = header;

				// Header.Length is compared with the header size plus the version's body size. For
				// example, a version 2 header with a Length of header size plus 92 passes, while
				// one claiming header size plus 100 is reported.
				if( dobj.Header.Length != TotalByteCount( dobj ) )
				{
					// A length mismatch is only recorded, not thrown. Parsing continues, and the
					// number of bytes read is still decided by RecordVersion, not by
					// Header.Length.
					mediaRecord.AddException( new ApplicationException( string.Format(
					    "Specified record length ({0}) for {1}, does not match expected length ({2}).",
					    dobj.Header.Length, dobj.DisplayName,
					    TotalByteCount( dobj ) ) ) );
				}

        // Reads the version 1 block, one byte per flag, in the same order ToBinary writes it.
        // Moving or inserting a field here without the same change in ToBinary and
        // GetBinaryDescriptor would shift every later field.
        dobj.HeartRateULimEnabled = buf[iPlusPlus(ref i, 1)];
        dobj.HeartRateULimChanged = buf[iPlusPlus(ref i, 1)];
        dobj.HeartRateLLimEnabled = buf[iPlusPlus(ref i, 1)];
        dobj.HeartRateLLimChanged = buf[iPlusPlus(ref i, 1)];
        dobj.NibpSysULimEnabled = buf[iPlusPlus(ref i, 1)];
        dobj.NibpSysULimChanged = buf[iPlusPlus(ref i, 1)];
        dobj.NibpSysLLimEnabled = buf[iPlusPlus(ref i, 1)];
        dobj.NibpSysLLimChanged = buf[iPlusPlus(ref i, 1)];
        dobj.NibpDiaULimEnabled = buf[iPlusPlus(ref i, 1)];
        dobj.NibpDiaULimChanged = buf[iPlusPlus(ref i, 1)];
        dobj.NibpDiaLLimEnabled = buf[iPlusPlus(ref i, 1)];
        dobj.NibpDiaLLimChanged = buf[iPlusPlus(ref i, 1)];
        dobj.NibpMapULimEnabled = buf[iPlusPlus(ref i, 1)];
        dobj.NibpMapULimChanged = buf[iPlusPlus(ref i, 1)];
        dobj.NibpMapLLimEnabled = buf[iPlusPlus(ref i, 1)];
        dobj.NibpMapLLimChanged = buf[iPlusPlus(ref i, 1)];
        dobj.RespULimEnabled = buf[iPlusPlus(ref i, 1)];
        dobj.RespULimChanged = buf[iPlusPlus(ref i, 1)];
        dobj.RespLLimEnabled = buf[iPlusPlus(ref i, 1)];
        dobj.RespLLimChanged = buf[iPlusPlus(ref i, 1)];
        dobj.Etco2ULimEnabled = buf[iPlusPlus(ref i, 1)];
        dobj.Etco2ULimChanged = buf[iPlusPlus(ref i, 1)];
        dobj.Etco2LLimEnabled = buf[iPlusPlus(ref i, 1)];
        dobj.Etco2LLimChanged = buf[iPlusPlus(ref i, 1)];
        dobj.Fico2ULimEnabled = buf[iPlusPlus(ref i, 1)];
        dobj.Fico2ULimChanged = buf[iPlusPlus(ref i, 1)];
        dobj.Fico2LLimEnabled = buf[iPlusPlus(ref i, 1)];
        dobj.Fico2LLimChanged = buf[iPlusPlus(ref i, 1)];
        dobj.Spo2ULimEnabled = buf[iPlusPlus(ref i, 1)];
        dobj.Spo2ULimChanged = buf[iPlusPlus(ref i, 1)];
        dobj.Spo2LLimEnabled = buf[iPlusPlus(ref i, 1)];
        dobj.Spo2LLimChanged = buf[iPlusPlus(ref i, 1)];
        dobj.Ibp1SysULimEnabled = buf[iPlusPlus(ref i, 1)];
        dobj.Ibp1SysULimChanged = buf[iPlusPlus(ref i, 1)];
        dobj.Ibp1SysLLimEnabled = buf[iPlusPlus(ref i, 1)];
        dobj.Ibp1SysLLimChanged = buf[iPlusPlus(ref i, 1)];
        dobj.Ibp1DiaULimEnabled = buf[iPlusPlus(ref i, 1)];
        dobj.Ibp1DiaULimChanged = buf[iPlusPlus(ref i, 1)];
        dobj.Ibp1DiaLLimEnabled = buf[iPlusPlus(ref i, 1)];
        dobj.Ibp1DiaLLimChanged = buf[iPlusPlus(ref i, 1)];
        dobj.Ibp1MapULimEnabled = buf[iPlusPlus(ref i, 1)];
        dobj.Ibp1MapULimChanged = buf[iPlusPlus(ref i, 1)];
        dobj.Ibp1MapLLimEnabled = buf[iPlusPlus(ref i, 1)];
        dobj.Ibp1MapLLimChanged = buf[iPlusPlus(ref i, 1)];
        dobj.Ibp2SysULimEnabled = buf[iPlusPlus(ref i, 1)];
        dobj.Ibp2SysULimChanged = buf[iPlusPlus(ref i, 1)];
        dobj.Ibp2SysLLimEnabled = buf[iPlusPlus(ref i, 1)];
        dobj.Ibp2SysLLimChanged = buf[iPlusPlus(ref i, 1)];
        dobj.Ibp2DiaULimEnabled = buf[iPlusPlus(ref i, 1)];
        dobj.Ibp2DiaULimChanged = buf[iPlusPlus(ref i, 1)];
        dobj.Ibp2DiaLLimEnabled = buf[iPlusPlus(ref i, 1)];
        dobj.Ibp2DiaLLimChanged = buf[iPlusPlus(ref i, 1)];
        dobj.Ibp2MapULimEnabled = buf[iPlusPlus(ref i, 1)];
        dobj.Ibp2MapULimChanged = buf[iPlusPlus(ref i, 1)];
        dobj.Ibp2MapLLimEnabled = buf[iPlusPlus(ref i, 1)];
        dobj.Ibp2MapLLimChanged = buf[iPlusPlus(ref i, 1)];
        dobj.Ibp3SysULimEnabled = buf[iPlusPlus(ref i, 1)];
        dobj.Ibp3SysULimChanged = buf[iPlusPlus(ref i, 1)];
        dobj.Ibp3SysLLimEnabled = buf[iPlusPlus(ref i, 1)];
        dobj.Ibp3SysLLimChanged = buf[iPlusPlus(ref i, 1)];
        dobj.Ibp3DiaULimEnabled = buf[iPlusPlus(ref i, 1)];
        dobj.Ibp3DiaULimChanged = buf[iPlusPlus(ref i, 1)];
        dobj.Ibp3DiaLLimEnabled = buf[iPlusPlus(ref i, 1)];
        dobj.Ibp3DiaLLimChanged = buf[iPlusPlus(ref i, 1)];
        dobj.Ibp3MapULimEnabled = buf[iPlusPlus(ref i, 1)];
        dobj.Ibp3MapULimChanged = buf[iPlusPlus(ref i, 1)];
        dobj.Ibp3MapLLimEnabled = buf[iPlusPlus(ref i, 1)];
        dobj.Ibp3MapLLimChanged = buf[iPlusPlus(ref i, 1)];
        dobj.Temp1ULimEnabled = buf[iPlusPlus(ref i, 1)];
        dobj.Temp1ULimChanged = buf[iPlusPlus(ref i, 1)];
        dobj.Temp1LLimEnabled = buf[iPlusPlus(ref i, 1)];
        dobj.Temp1LLimChanged = buf[iPlusPlus(ref i, 1)];
        dobj.Temp2ULimEnabled = buf[iPlusPlus(ref i, 1)];
        dobj.Temp2ULimChanged = buf[iPlusPlus(ref i, 1)];
        dobj.Temp2LLimEnabled = buf[iPlusPlus(ref i, 1)];
        dobj.Temp2LLimChanged = buf[iPlusPlus(ref i, 1)];
        dobj.TempDeltaULimEnabled = buf[iPlusPlus(ref i, 1)];
        dobj.TempDeltaULimChanged = buf[iPlusPlus(ref i, 1)];
        dobj.TempDeltaLLimEnabled = buf[iPlusPlus(ref i, 1)];
        dobj.TempDeltaLLimChanged = buf[iPlusPlus(ref i, 1)];

        // The same version gates as ToBinary. A version 1 record leaves these properties at their
        // default values.
        if( dobj.Header.RecordVersion > 1 )
        {
            // Source labels are read back as shorts from two bytes at each position. Their values
            // are kept as they are; nothing here checks their range.
            dobj.Ibp1SourceLabel = ConversionUtil.GetShort( buf, iPlusPlus(ref i, 2 ) );
            dobj.Ibp2SourceLabel = ConversionUtil.GetShort( buf, iPlusPlus(ref i, 2 ) );
            dobj.Ibp3SourceLabel = ConversionUtil.GetShort( buf, iPlusPlus(ref i, 2 ) );
            dobj.Temp1SourceLabel = ConversionUtil.GetShort( buf, iPlusPlus(ref i, 2 ) );
            dobj.Temp2SourceLabel = ConversionUtil.GetShort( buf, iPlusPlus(ref i, 2 ) );

            // Padding is read as an unsigned short, unlike the signed source labels before it, and
            // is stored on the object so ToBinary can write it back.
            dobj.Padding = ConversionUtil.GetUshort( buf, iPlusPlus(ref i, 2 ) );
        }
        // Version 3 and higher records carry eight more one-byte flags. For versions 1 and 2 these
        // properties keep their default values.
        if( dobj.Header.RecordVersion > 2 )
        {
            dobj.SpCoULimEnabled = buf[iPlusPlus(ref i, 1)];
            dobj.SpCoULimChanged = buf[iPlusPlus(ref i, 1)];
            dobj.SpCoLLimEnabled = buf[iPlusPlus(ref i, 1)];
            dobj.SpCoLLimChanged = buf[iPlusPlus(ref i, 1)];
            dobj.SpMetULimEnabled = buf[iPlusPlus(ref i, 1)];
            dobj.SpMetULimChanged = buf[iPlusPlus(ref i, 1)];
            dobj.SpMetLLimEnabled = buf[iPlusPlus(ref i, 1)];
            dobj.SpMetLLimChanged = buf[iPlusPlus(ref i, 1)];
        }
    }
			catch( Exception e )
			{
				// Exceptions from parsing are collected instead of propagated, so the caller must
				// inspect mediaRecord to learn whether the returned object is complete.
				mediaRecord.AddException( e );
			}

			// Kept in its own try so that a failure while copying the raw body does not discard
			// fields that were already parsed, and so the copy is still attempted after a parse
			// failure.
			try
			{
				// Passes the body start offset (not the advanced position i) and the body length
				// alone: TotalByteCount minus the header size equals ByteCount, for example 100
				// for version 3.
				CopyBuffer( buf, offset, dobj, TotalByteCount( dobj ) - StandardHeaderTdrMapper.TotalByteCount() );
			}
			catch( Exception e )
			{
				mediaRecord.AddException( e );
			}
			// Returned even when exceptions were recorded, so callers receive a possibly partial
			// object rather than null.
			return dobj;
		}

		/// <summary />
		public static AlarmLimits FromBinary( byte[] buf, int offset )
		{
			// In this overload offset points at the start of the header. Header parsing happens
			// outside any try here, so errors from it reach the caller directly instead of being
			// recorded.
			StandardHeader standardHeader = StandardHeaderTdrMapper.FromBinary( buf, offset );
			// A MediaRecord with Active status is created over the whole buffer at the header's
			// offset, so it can collect the exceptions that the parsing overload records.
			MediaRecord mediaRecord = new MediaRecord( buf, MediaStatus.Active, offset );
			// Skips past the header so the parsing overload starts at the first body byte.
			return FromBinary( standardHeader, buf, offset + StandardHeaderTdrMapper.TotalByteCount(), mediaRecord );
		}

		#endregion

    /// <summary>
    /// Builds one BinaryDescriptor per field, each with its label, its byte position inside a
    /// freshly serialized copy of dobj, its width and its value. The header's descriptors come
    /// first, followed by the body's in wire order.
    /// </summary>
    public static List<BinaryDescriptor> GetBinaryDescriptor(AlarmLimits dobj)
    {
			  // The bytes come from ToBinary, so when OriginalBinary is set the buffer holds those
			  // cached bytes. The values attached to each descriptor, however, are read from
			  // dobj's properties.
			  byte[] tdrBuffer = ToBinary( dobj );
			  // Every descriptor is stamped with the header's elapsed time, so all fields of one
			  // record share the same time value.
			  uint elapsedSeconds = dobj.Header.ElapsedTime;
			  // The list starts with the header's own descriptors, and the body descriptors are
			  // appended to the same list.
			  List<BinaryDescriptor> bufferDetail = StandardHeaderTdrMapper.GetBinaryDescriptor( dobj.Header );
			  BinaryDescriptor bd = null;

			  // Body positions start where the header descriptors end. This lines up with
			  // tdrBuffer only if the header descriptors' byte total equals
			  // StandardHeaderTdrMapper.TotalByteCount, because ToBinary places the body at that
			  // offset.
			  int offset = BinaryDescriptor.TotalByteCount( bufferDetail );

    // Each pair of calls creates a descriptor at the current offset with width 1 and appends it.
    // The offset advances by the same widths that ToBinary uses, so descriptor n covers the same
    // bytes as field n.
    bd = BinaryDescriptor.GetDescriptor( TdrTitleHeartRateULimEnabled, tdrBuffer, iPlusPlus(ref offset, 1 ), 1, dobj.HeartRateULimEnabled, elapsedSeconds );
    bufferDetail.Add( bd );
    bd = BinaryDescriptor.GetDescriptor( TdrTitleHeartRateULimChanged, tdrBuffer, iPlusPlus(ref offset, 1 ), 1, dobj.HeartRateULimChanged, elapsedSeconds );
    bufferDetail.Add( bd );
    bd = BinaryDescriptor.GetDescriptor( TdrTitleHeartRateLLimEnabled, tdrBuffer, iPlusPlus(ref offset, 1 ), 1, dobj.HeartRateLLimEnabled, elapsedSeconds );
    bufferDetail.Add( bd );
    bd = BinaryDescriptor.GetDescriptor( TdrTitleHeartRateLLimChanged, tdrBuffer, iPlusPlus(ref offset, 1 ), 1, dobj.HeartRateLLimChanged, elapsedSeconds );
    bufferDetail.Add( bd );
    bd = BinaryDescriptor.GetDescriptor( TdrTitleNibpSysULimEnabled, tdrBuffer, iPlusPlus(ref offset, 1 ), 1, dobj.NibpSysULimEnabled, elapsedSeconds );
    bufferDetail.Add( bd );
    bd = BinaryDescriptor.GetDescriptor( TdrTitleNibpSysULimChanged, tdrBuffer, iPlusPlus(ref offset, 1 ), 1, dobj.NibpSysULimChanged, elapsedSeconds );
    bufferDetail.Add( bd );
    bd = BinaryDescriptor.GetDescriptor( TdrTitleNibpSysLLimEnabled, tdrBuffer, iPlusPlus(ref offset, 1 ), 1, dobj.NibpSysLLimEnabled, elapsedSeconds );
    bufferDetail.Add( bd );
    bd = BinaryDescriptor.GetDescriptor( TdrTitleNibpSysLLimChanged, tdrBuffer, iPlusPlus(ref offset, 1 ), 1, dobj.NibpSysLLimChanged, elapsedSeconds );
    bufferDetail.Add( bd );
    bd = BinaryDescriptor.GetDescriptor( TdrTitleNibpDiaULimEnabled, tdrBuffer, iPlusPlus(ref offset, 1 ), 1, dobj.NibpDiaULimEnabled, elapsedSeconds );
    bufferDetail.Add( bd );
    bd = BinaryDescriptor.GetDescriptor( TdrTitleNibpDiaULimChanged, tdrBuffer, iPlusPlus(ref offset, 1 ), 1, dobj.NibpDiaULimChanged, elapsedSeconds );
    bufferDetail.Add( bd );
    bd = BinaryDescriptor.GetDescriptor( TdrTitleNibpDiaLLimEnabled, tdrBuffer, iPlusPlus(ref offset, 1 ), 1, dobj.NibpDiaLLimEnabled, elapsedSeconds );
    bufferDetail.Add( bd );
    bd = BinaryDescriptor.GetDescriptor( TdrTitleNibpDiaLLimChanged, tdrBuffer, iPlusPlus(ref offset, 1 ), 1, dobj.NibpDiaLLimChanged, elapsedSeconds );
    bufferDetail.Add( bd );
    bd = BinaryDescriptor.GetDescriptor( TdrTitleNibpMapULimEnabled, tdrBuffer, iPlusPlus(ref offset, 1 ), 1, dobj.NibpMapULimEnabled, elapsedSeconds );
    bufferDetail.Add( bd );
    bd = BinaryDescriptor.GetDescriptor( TdrTitleNibpMapULimChanged, tdrBuffer, iPlusPlus(ref offset, 1 ), 1, dobj.NibpMapULimChanged, elapsedSeconds );
    bufferDetail.Add( bd );
    bd = BinaryDescriptor.GetDescriptor( TdrTitleNibpMapLLimEnabled, tdrBuffer, iPlusPlus(ref offset, 1 ), 1, dobj.NibpMapLLimEnabled, elapsedSeconds );
    bufferDetail.Add( bd );
    bd = BinaryDescriptor.GetDescriptor( TdrTitleNibpMapLLimChanged, tdrBuffer, iPlusPlus(ref offset, 1 ), 1, dobj.NibpMapLLimChanged, elapsedSeconds );
    bufferDetail.Add( bd );
    bd = BinaryDescriptor.GetDescriptor( TdrTitleRespULimEnabled, tdrBuffer, iPlusPlus(ref offset, 1 ), 1, dobj.RespULimEnabled, elapsedSeconds );
    bufferDetail.Add( bd );
    bd = BinaryDescriptor.GetDescriptor( TdrTitleRespULimChanged, tdrBuffer, iPlusPlus(ref offset, 1 ), 1, dobj.RespULimChanged, elapsedSeconds );
    bufferDetail.Add( bd );
    bd = BinaryDescriptor.GetDescriptor( TdrTitleRespLLimEnabled, tdrBuffer, iPlusPlus(ref offset, 1 ), 1, dobj.RespLLimEnabled, elapsedSeconds );
    bufferDetail.Add( bd );
    bd = BinaryDescriptor.GetDescriptor( TdrTitleRespLLimChanged, tdrBuffer, iPlusPlus(ref offset, 1 ), 1, dobj.RespLLimChanged, elapsedSeconds );
    bufferDetail.Add( bd );
    bd = BinaryDescriptor.GetDescriptor( TdrTitleEtco2ULimEnabled, tdrBuffer, iPlusPlus(ref offset, 1 ), 1, dobj.Etco2ULimEnabled, elapsedSeconds );
    bufferDetail.Add( bd );
    bd = BinaryDescriptor.GetDescriptor( TdrTitleEtco2ULimChanged, tdrBuffer, iPlusPlus(ref offset, 1 ), 1, dobj.Etco2ULimChanged, elapsedSeconds );
    bufferDetail.Add( bd );
    bd = BinaryDescriptor.GetDescriptor( TdrTitleEtco2LLimEnabled, tdrBuffer, iPlusPlus(ref offset, 1 ), 1, dobj.Etco2LLimEnabled, elapsedSeconds );
    bufferDetail.Add( bd );
    bd = BinaryDescriptor.GetDescriptor( TdrTitleEtco2LLimChanged, tdrBuffer, iPlusPlus(ref offset, 1 ), 1, dobj.Etco2LLimChanged, elapsedSeconds );
    bufferDetail.Add( bd );
    bd = BinaryDescriptor.GetDescriptor( TdrTitleFico2ULimEnabled, tdrBuffer, iPlusPlus(ref offset, 1 ), 1, dobj.Fico2ULimEnabled, elapsedSeconds );
    bufferDetail.Add( bd );
    bd = BinaryDescriptor.GetDescriptor( TdrTitleFico2ULimChanged, tdrBuffer, iPlusPlus(ref offset, 1 ), 1, dobj.Fico2ULimChanged, elapsedSeconds );
    bufferDetail.Add( bd );
    bd = BinaryDescriptor.GetDescriptor( TdrTitleFico2LLimEnabled, tdrBuffer, iPlusPlus(ref offset, 1 ), 1, dobj.Fico2LLimEnabled, elapsedSeconds );
    bufferDetail.Add( bd );
    bd = BinaryDescriptor.GetDescriptor( TdrTitleFico2LLimChanged, tdrBuffer, iPlusPlus(ref offset, 1 ), 1, dobj.Fico2LLimChanged, elapsedSeconds );
    bufferDetail.Add( bd );
    bd = BinaryDescriptor.GetDescriptor( TdrTitleSpo2ULimEnabled, tdrBuffer, iPlusPlus(ref offset, 1 ), 1, dobj.Spo2ULimEnabled, elapsedSeconds );
    bufferDetail.Add( bd );
    bd = BinaryDescriptor.GetDescriptor( TdrTitleSpo2ULimChanged, tdrBuffer, iPlusPlus(ref offset, 1 ), 1, dobj.Spo2ULimChanged, elapsedSeconds );
    bufferDetail.Add( bd );
    bd = BinaryDescriptor.GetDescriptor( TdrTitleSpo2LLimEnabled, tdrBuffer, iPlusPlus(ref offset, 1 ), 1, dobj.Spo2LLimEnabled, elapsedSeconds );
    bufferDetail.Add( bd );
    bd = BinaryDescriptor.GetDescriptor( TdrTitleSpo2LLimChanged, tdrBuffer, iPlusPlus(ref offset, 1 ), 1, dobj.Spo2LLimChanged, elapsedSeconds );
    bufferDetail.Add( bd );
    bd = BinaryDescriptor.GetDescriptor( TdrTitleIbp1SysULimEnabled, tdrBuffer, iPlusPlus(ref offset, 1 ), 1, dobj.Ibp1SysULimEnabled, elapsedSeconds );
    bufferDetail.Add( bd );
    bd = BinaryDescriptor.GetDescriptor( TdrTitleIbp1SysULimChanged, tdrBuffer, iPlusPlus(ref offset, 1 ), 1, dobj.Ibp1SysULimChanged, elapsedSeconds );
    bufferDetail.Add( bd );
    bd = BinaryDescriptor.GetDescriptor( TdrTitleIbp1SysLLimEnabled, tdrBuffer, iPlusPlus(ref offset, 1 ), 1, dobj.Ibp1SysLLimEnabled, elapsedSeconds );
    bufferDetail.Add( bd );
    bd = BinaryDescriptor.GetDescriptor( TdrTitleIbp1SysLLimChanged, tdrBuffer, iPlusPlus(ref offset, 1 ), 1, dobj.Ibp1SysLLimChanged, elapsedSeconds );
    bufferDetail.Add( bd );
    bd = BinaryDescriptor.GetDescriptor( TdrTitleIbp1DiaULimEnabled, tdrBuffer, iPlusPlus(ref offset, 1 ), 1, dobj.Ibp1DiaULimEnabled, elapsedSeconds );
    bufferDetail.Add( bd );
    bd = BinaryDescriptor.GetDescriptor( TdrTitleIbp1DiaULimChanged, tdrBuffer, iPlusPlus(ref offset, 1 ), 1, dobj.Ibp1DiaULimChanged, elapsedSeconds );
    bufferDetail.Add( bd );
    bd = BinaryDescriptor.GetDescriptor( TdrTitleIbp1DiaLLimEnabled, tdrBuffer, iPlusPlus(ref offset, 1 ), 1, dobj.Ibp1DiaLLimEnabled, elapsedSeconds );
    bufferDetail.Add( bd );
    bd = BinaryDescriptor.GetDescriptor( TdrTitleIbp1DiaLLimChanged, tdrBuffer, iPlusPlus(ref offset, 1 ), 1, dobj.Ibp1DiaLLimChanged, elapsedSeconds );
    bufferDetail.Add( bd );
    bd = BinaryDescriptor.GetDescriptor( TdrTitleIbp1MapULimEnabled, tdrBuffer, iPlusPlus(ref offset, 1 ), 1, dobj.Ibp1MapULimEnabled, elapsedSeconds );
    bufferDetail.Add( bd );
    bd = BinaryDescriptor.GetDescriptor( TdrTitleIbp1MapULimChanged, tdrBuffer, iPlusPlus(ref offset, 1 ), 1, dobj.Ibp1MapULimChanged, elapsedSeconds );
    bufferDetail.Add( bd );
    bd = BinaryDescriptor.GetDescriptor( TdrTitleIbp1MapLLimEnabled, tdrBuffer, iPlusPlus(ref offset, 1 ), 1, dobj.Ibp1MapLLimEnabled, elapsedSeconds );
    bufferDetail.Add( bd );
    bd = BinaryDescriptor.GetDescriptor( TdrTitleIbp1MapLLimChanged, tdrBuffer, iPlusPlus(ref offset, 1 ), 1, dobj.Ibp1MapLLimChanged, elapsedSeconds );
    bufferDetail.Add( bd );
    bd = BinaryDescriptor.GetDescriptor( TdrTitleIbp2SysULimEnabled, tdrBuffer, iPlusPlus(ref offset, 1 ), 1, dobj.Ibp2SysULimEnabled, elapsedSeconds );
    bufferDetail.Add( bd );
    bd = BinaryDescriptor.GetDescriptor( TdrTitleIbp2SysULimChanged, tdrBuffer, iPlusPlus(ref offset, 1 ), 1, dobj.Ibp2SysULimChanged, elapsedSeconds );
    bufferDetail.Add( bd );
    bd = BinaryDescriptor.GetDescriptor( TdrTitleIbp2SysLLimEnabled, tdrBuffer, iPlusPlus(ref offset, 1 ), 1, dobj.Ibp2SysLLimEnabled, elapsedSeconds );
    bufferDetail.Add( bd );
    bd = BinaryDescriptor.GetDescriptor( TdrTitleIbp2SysLLimChanged, tdrBuffer, iPlusPlus(ref offset, 1 ), 1, dobj.Ibp2SysLLimChanged, elapsedSeconds );
    bufferDetail.Add( bd );
    bd = BinaryDescriptor.GetDescriptor( TdrTitleIbp2DiaULimEnabled, tdrBuffer, iPlusPlus(ref offset, 1 ), 1, dobj.Ibp2DiaULimEnabled, elapsedSeconds );
    bufferDetail.Add( bd );
    bd = BinaryDescriptor.GetDescriptor( TdrTitleIbp2DiaULimChanged, tdrBuffer, iPlusPlus(ref offset, 1 ), 1, dobj.Ibp2DiaULimChanged, elapsedSeconds );
    bufferDetail.Add( bd );
    bd = BinaryDescriptor.GetDescriptor( TdrTitleIbp2DiaLLimEnabled, tdrBuffer, iPlusPlus(ref offset, 1 ), 1, dobj.Ibp2DiaLLimEnabled, elapsedSeconds );
    bufferDetail.Add( bd );
    bd = BinaryDescriptor.GetDescriptor( TdrTitleIbp2DiaLLimChanged, tdrBuffer, iPlusPlus(ref offset, 1 ), 1, dobj.Ibp2DiaLLimChanged, elapsedSeconds );
    bufferDetail.Add( bd );
    bd = BinaryDescriptor.GetDescriptor( TdrTitleIbp2MapULimEnabled, tdrBuffer, iPlusPlus(ref offset, 1 ), 1, dobj.Ibp2MapULimEnabled, elapsedSeconds );
    bufferDetail.Add( bd );
    bd = BinaryDescriptor.GetDescriptor( TdrTitleIbp2MapULimChanged, tdrBuffer, iPlusPlus(ref offset, 1 ), 1, dobj.Ibp2MapULimChanged, elapsedSeconds );
    bufferDetail.Add( bd );
    bd = BinaryDescriptor.GetDescriptor( TdrTitleIbp2MapLLimEnabled, tdrBuffer, iPlusPlus(ref offset, 1 ), 1, dobj.Ibp2MapLLimEnabled, elapsedSeconds );
    bufferDetail.Add( bd );
    bd = BinaryDescriptor.GetDescriptor( TdrTitleIbp2MapLLimChanged, tdrBuffer, iPlusPlus(ref offset, 1 ), 1, dobj.Ibp2MapLLimChanged, elapsedSeconds );
    bufferDetail.Add( bd );
    bd = BinaryDescriptor.GetDescriptor( TdrTitleIbp3SysULimEnabled, tdrBuffer, iPlusPlus(ref offset, 1 ), 1, dobj.Ibp3SysULimEnabled, elapsedSeconds );
    bufferDetail.Add( bd );
    bd = BinaryDescriptor.GetDescriptor( TdrTitleIbp3SysULimChanged, tdrBuffer, iPlusPlus(ref offset, 1 ), 1, dobj.Ibp3SysULimChanged, elapsedSeconds );
    bufferDetail.Add( bd );
    bd = BinaryDescriptor.GetDescriptor( TdrTitleIbp3SysLLimEnabled, tdrBuffer, iPlusPlus(ref offset, 1 ), 1, dobj.Ibp3SysLLimEnabled, elapsedSeconds );
    bufferDetail.Add( bd );
    bd = BinaryDescriptor.GetDescriptor( TdrTitleIbp3SysLLimChanged, tdrBuffer, iPlusPlus(ref offset, 1 ), 1, dobj.Ibp3SysLLimChanged, elapsedSeconds );
    bufferDetail.Add( bd );
    bd = BinaryDescriptor.GetDescriptor( TdrTitleIbp3DiaULimEnabled, tdrBuffer, iPlusPlus(ref offset, 1 ), 1, dobj.Ibp3DiaULimEnabled, elapsedSeconds );
    bufferDetail.Add( bd );
    bd = BinaryDescriptor.GetDescriptor( TdrTitleIbp3DiaULimChanged, tdrBuffer, iPlusPlus(ref offset, 1 ), 1, dobj.Ibp3DiaULimChanged, elapsedSeconds );
    bufferDetail.Add( bd );
    bd = BinaryDescriptor.GetDescriptor( TdrTitleIbp3DiaLLimEnabled, tdrBuffer, iPlusPlus(ref offset, 1 ), 1, dobj.Ibp3DiaLLimEnabled, elapsedSeconds );
    bufferDetail.Add( bd );
    bd = BinaryDescriptor.GetDescriptor( TdrTitleIbp3DiaLLimChanged, tdrBuffer, iPlusPlus(ref offset, 1 ), 1, dobj.Ibp3DiaLLimChanged, elapsedSeconds );
    bufferDetail.Add( bd );
    bd = BinaryDescriptor.GetDescriptor( TdrTitleIbp3MapULimEnabled, tdrBuffer, iPlusPlus(ref offset, 1 ), 1, dobj.Ibp3MapULimEnabled, elapsedSeconds );
    bufferDetail.Add( bd );
    bd = BinaryDescriptor.GetDescriptor( TdrTitleIbp3MapULimChanged, tdrBuffer, iPlusPlus(ref offset, 1 ), 1, dobj.Ibp3MapULimChanged, elapsedSeconds );
    bufferDetail.Add( bd );
    bd = BinaryDescriptor.GetDescriptor( TdrTitleIbp3MapLLimEnabled, tdrBuffer, iPlusPlus(ref offset, 1 ), 1, dobj.Ibp3MapLLimEnabled, elapsedSeconds );
    bufferDetail.Add( bd );
    bd = BinaryDescriptor.GetDescriptor( TdrTitleIbp3MapLLimChanged, tdrBuffer, iPlusPlus(ref offset, 1 ), 1, dobj.Ibp3MapLLimChanged, elapsedSeconds );
    bufferDetail.Add( bd );
    bd = BinaryDescriptor.GetDescriptor( TdrTitleTemp1ULimEnabled, tdrBuffer, iPlusPlus(ref offset, 1 ), 1, dobj.Temp1ULimEnabled, elapsedSeconds );
    bufferDetail.Add( bd );
    bd = BinaryDescriptor.GetDescriptor( TdrTitleTemp1ULimChanged, tdrBuffer, iPlusPlus(ref offset, 1 ), 1, dobj.Temp1ULimChanged, elapsedSeconds );
    bufferDetail.Add( bd );
    bd = BinaryDescriptor.GetDescriptor( TdrTitleTemp1LLimEnabled, tdrBuffer, iPlusPlus(ref offset, 1 ), 1, dobj.Temp1LLimEnabled, elapsedSeconds );
    bufferDetail.Add( bd );
    bd = BinaryDescriptor.GetDescriptor( TdrTitleTemp1LLimChanged, tdrBuffer, iPlusPlus(ref offset, 1 ), 1, dobj.Temp1LLimChanged, elapsedSeconds );
    bufferDetail.Add( bd );
    bd = BinaryDescriptor.GetDescriptor( TdrTitleTemp2ULimEnabled, tdrBuffer, iPlusPlus(ref offset, 1 ), 1, dobj.Temp2ULimEnabled, elapsedSeconds );
    bufferDetail.Add( bd );
    bd = BinaryDescriptor.GetDescriptor( TdrTitleTemp2ULimChanged, tdrBuffer, iPlusPlus(ref offset, 1 ), 1, dobj.Temp2ULimChanged, elapsedSeconds );
    bufferDetail.Add( bd );
    bd = BinaryDescriptor.GetDescriptor( TdrTitleTemp2LLimEnabled, tdrBuffer, iPlusPlus(ref offset, 1 ), 1, dobj.Temp2LLimEnabled, elapsedSeconds );
    bufferDetail.Add( bd );
    bd = BinaryDescriptor.GetDescriptor( TdrTitleTemp2LLimChanged, tdrBuffer, iPlusPlus(ref offset, 1 ), 1, dobj.Temp2LLimChanged, elapsedSeconds );
    bufferDetail.Add( bd );
    bd = BinaryDescriptor.GetDescriptor( TdrTitleTempDeltaULimEnabled, tdrBuffer, iPlusPlus(ref offset, 1 ), 1, dobj.TempDeltaULimEnabled, elapsedSeconds );
    bufferDetail.Add( bd );
    bd = BinaryDescriptor.GetDescriptor( TdrTitleTempDeltaULimChanged, tdrBuffer, iPlusPlus(ref offset, 1 ), 1, dobj.TempDeltaULimChanged, elapsedSeconds );
    bufferDetail.Add( bd );
    bd = BinaryDescriptor.GetDescriptor( TdrTitleTempDeltaLLimEnabled, tdrBuffer, iPlusPlus(ref offset, 1 ), 1, dobj.TempDeltaLLimEnabled, elapsedSeconds );
    bufferDetail.Add( bd );
    bd = BinaryDescriptor.GetDescriptor( TdrTitleTempDeltaLLimChanged, tdrBuffer, iPlusPlus(ref offset, 1 ), 1, dobj.TempDeltaLLimChanged, elapsedSeconds );
    bufferDetail.Add( bd );

    // Mirrors the version 2 gate in ToBinary. These six entries are two bytes wide, which is why
    // both the iPlusPlus step and the width argument are 2.
    if( dobj.Header.RecordVersion > 1 )
    {
        bd = BinaryDescriptor.GetDescriptor( TdrTitleIbp1SourceLabel, tdrBuffer, iPlusPlus(ref offset, 2 ), 2, dobj.Ibp1SourceLabel, elapsedSeconds );
        bufferDetail.Add( bd );
        bd = BinaryDescriptor.GetDescriptor( TdrTitleIbp2SourceLabel, tdrBuffer, iPlusPlus(ref offset, 2 ), 2, dobj.Ibp2SourceLabel, elapsedSeconds );
        bufferDetail.Add( bd );
        bd = BinaryDescriptor.GetDescriptor( TdrTitleIbp3SourceLabel, tdrBuffer, iPlusPlus(ref offset, 2 ), 2, dobj.Ibp3SourceLabel, elapsedSeconds );
        bufferDetail.Add( bd );
        bd = BinaryDescriptor.GetDescriptor( TdrTitleTemp1SourceLabel, tdrBuffer, iPlusPlus(ref offset, 2 ), 2, dobj.Temp1SourceLabel, elapsedSeconds );
        bufferDetail.Add( bd );
        bd = BinaryDescriptor.GetDescriptor( TdrTitleTemp2SourceLabel, tdrBuffer, iPlusPlus(ref offset, 2 ), 2, dobj.Temp2SourceLabel, elapsedSeconds );
        bufferDetail.Add( bd );

        // Padding is listed as a field of its own, so its two bytes show up in the descriptor list
        // rather than being left out of it.
        bd = BinaryDescriptor.GetDescriptor( TdrTitlePadding, tdrBuffer, iPlusPlus(ref offset, 2 ), 2, dobj.Padding, elapsedSeconds );
        bufferDetail.Add( bd );
    }
			// Mirrors the version 3 gate in ToBinary: eight one-byte entries that are added only
			// when RecordVersion is above 2.
			if( dobj.Header.RecordVersion > 2 )
			{
				bd = BinaryDescriptor.GetDescriptor(TdrTitleSpCoULimEnabled, tdrBuffer, iPlusPlus(ref offset, 1), 1, dobj.SpCoULimEnabled, elapsedSeconds);
				bufferDetail.Add(bd);
				bd = BinaryDescriptor.GetDescriptor(TdrTitleSpCoULimChanged, tdrBuffer, iPlusPlus(ref offset, 1), 1, dobj.SpCoULimChanged, elapsedSeconds);
				bufferDetail.Add(bd);
				bd = BinaryDescriptor.GetDescriptor(TdrTitleSpCoLLimEnabled, tdrBuffer, iPlusPlus(ref offset, 1), 1, dobj.SpCoLLimEnabled, elapsedSeconds);
				bufferDetail.Add(bd);
				bd = BinaryDescriptor.GetDescriptor(TdrTitleSpCoLLimChanged, tdrBuffer, iPlusPlus(ref offset, 1), 1, dobj.SpCoLLimChanged, elapsedSeconds);
				bufferDetail.Add(bd);
				bd = BinaryDescriptor.GetDescriptor(TdrTitleSpMetULimEnabled, tdrBuffer, iPlusPlus(ref offset, 1), 1, dobj.SpMetULimEnabled, elapsedSeconds);
				bufferDetail.Add(bd);
				bd = BinaryDescriptor.GetDescriptor(TdrTitleSpMetULimChanged, tdrBuffer, iPlusPlus(ref offset, 1), 1, dobj.SpMetULimChanged, elapsedSeconds);
				bufferDetail.Add(bd);
				bd = BinaryDescriptor.GetDescriptor(TdrTitleSpMetLLimEnabled, tdrBuffer, iPlusPlus(ref offset, 1), 1, dobj.SpMetLLimEnabled, elapsedSeconds);
				bufferDetail.Add(bd);
				bd = BinaryDescriptor.GetDescriptor(TdrTitleSpMetLLimChanged, tdrBuffer, iPlusPlus(ref offset, 1), 1, dobj.SpMetLLimChanged, elapsedSeconds);
				bufferDetail.Add(bd);
			}

			// For a version 3 record the body adds 80 + 6 + 8 = 94 descriptors after the header's.
			// Version 2 adds 86, and version 1 adds 80.
			return bufferDetail;
    }

    #region Miscellaneous Methods

		/// <summary />
		public static int TotalByteCount( AlarmLimits dobj )
		{
			// Total record size is the header size plus the version-dependent body size. This
			// total is what ToBinary writes into the first 4 bytes and what FromBinary compares
			// with Header.Length.
			return StandardHeaderTdrMapper.TotalByteCount() + ByteCount( dobj );
		}

		/// <summary />
		public static int ByteCount( AlarmLimits dobj )
		{
    // Body size only, chosen from the header's RecordVersion, which must be set because it is
    // dereferenced directly.
    int numBytes = 0;
    // Version 1 gives 80, version 2 gives 92 and version 3 gives 100.
    switch (dobj.Header.RecordVersion)
    {
        case 3:
            numBytes = ByteCount_v3;
            break;
        case 2:
            numBytes = ByteCount_v2;
            break;
        case 1:
            numBytes = ByteCount_v1;
            break;
        // Any other version, including 0 or a number above 3, is sized as version 3 (100 bytes).
        // The serializers' "> 1" and "> 2" tests emit all 100 bytes for versions above 3, but only
        // 80 for version 0.
        default :
            numBytes = ByteCount_v3;
            break;
    }

    // The result never includes the header. Callers that need the full record length use
    // TotalByteCount instead.
    return numBytes;
}
    #endregion 
	}
}
