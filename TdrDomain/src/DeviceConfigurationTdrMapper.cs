/*
 * Converts a device configuration record between its object form and a binary layout of a standard
 * header followed by a fixed-width payload, and lists each field's byte span for display. ToBinary
 * writes the header, patches its leading four bytes with the full record length, then either
 * copies stored original payload bytes or writes each field end to end. FromBinary reads the same
 * fields in the same order, starting just past the header. ByteCount picks the payload size from
 * Header.RecordVersion, and versions above 1 append three fixed-width version strings, so every
 * writer, reader and descriptor list must make the same version test. Errors met while reading the
 * payload are added to a MediaRecord rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Domain;

namespace TdrDomain
{
    /// <summary>
    /// Tdr layer format for binary device configuration record maintained by the device.
    /// This is a shared record; each interested application would have its own customized copy.
    /// </summary>
    public class DeviceConfigurationTdrMapper : TdrBase
    {
        #region Constants

        /// <summary>
        /// Payload sizes only, without the standard header; TotalByteCount adds the header size on
        /// top of whichever one ByteCount chooses.
        /// </summary>
        public const int ByteCount_v1 = 448;
        public const int ByteCount_v2 = 504;

        /// <summary>
        /// Display titles that GetBinaryDescriptor attaches to each payload field, one per field in
        /// the same order the bytes are laid out.
        /// </summary>
        public const string TdrTitleDeviceSerialNumber          = "Device Serial Number";
        public const string TdrTitleDeviceSoftwareVersion       = "Device Software Version";
        public const string TdrTitleDeviceProductId             = "Device Product ID";
        /// <summary>
        /// The padding word is carried as a real field and round-tripped, so its bytes are
        /// preserved rather than zeroed on write.
        /// </summary>
        public const string TdrTitlePadding                     = "Padding";
        public const string TdrTitleOptionConfiguration         = "Option Configuration";
        public const string TdrTitleFacility                    = "Facility";
        public const string TdrTitleDept                        = "Department";
        public const string TdrTitleUnitId                      = "Unit ID";
        public const string TdrTitleContactName                 = "Contact Name";
        public const string TdrTitleContactPhone                = "Contact Phone";
        public const string TdrTitleTimeZone                    = "Time Zone";
        public const string TdrTitleRegulatorySetting           = "Regulatory Setting";
        public const string TdrTitleLanguage                    = "Language";
        public const string TdrTitleTimeFormat                  = "Time Format";
        public const string TdrTitleDateFormat                  = "Date Format";
        public const string TdrTitleDecimalFormat               = "Decimal Format";
        public const string TdrTitleEcgLeadLabels               = "ECG Lead Labels";
        /// <summary>
        /// These three titles are used only when RecordVersion is above 1, matching the extra
        /// fields at the end of the v2 payload.
        /// </summary>
        public const string TdrTitleFpgaVersion                 = "FPGA Version";
        public const string TdrTitlePdSoftwareVersion           = "PD Software Version";
        public const string TdrTitleHc08Version                 = "HC08 Version";
        #endregion

        #region Public Methods

        /// <summary>
        /// Allocates exactly header plus payload for the record's version and serializes at offset
        /// 0. For example, a RecordVersion 2 record gets the header size plus 504 bytes.
        /// </summary>
        public static byte[] ToBinary(DeviceConfiguration dobj)
        {
            Byte[] buf = new byte[ TotalByteCount(dobj) ];
            ToBinary(dobj, ref buf, 0);
            return buf;
        }

        /// <summary>
        /// Writes the whole record into a caller-supplied buffer at offset; the caller must ensure
        /// buf has TotalByteCount(dobj) bytes free from offset, since nothing here grows the
        /// buffer.
        /// </summary>
        public static void ToBinary(DeviceConfiguration dobj, ref byte[] buf, int offset)
        {
            int i;

            // Header
            StandardHeaderTdrMapper.ToBinary(dobj.Header, ref buf, offset);
            // Overwrites the first four bytes the header mapper just wrote with the computed total
            // length, so this must run after the header write; reversing the two would lose the
            // length. FromBinary later checks Header.Length against this same TotalByteCount
            // value.
            System.Buffer.BlockCopy(
                ConversionUtil.GetBytes(TotalByteCount(dobj)),
                0,
                buf,
                offset,
                4);

            // Record Payload
            i = offset + StandardHeaderTdrMapper.TotalByteCount();
            // When stored original bytes exist they are copied as-is and the object's field values
            // are not written at all, so edits to fields have no effect on the output; the copy
            // length is OriginalBinary.Length, not ByteCount, so the buffer must have room for it.
            if (dobj.OriginalBinary != null)
            {
                System.Buffer.BlockCopy(
                    dobj.OriginalBinary,
                    0,
                    buf,
                    TdrBase.iPlusPlus(ref i, dobj.OriginalBinary.Length),
                    dobj.OriginalBinary.Length);
            }
            else
            {
                // Each field is written at the running index i, which is advanced past the field's
                // width via iPlusPlus, so fields lie end to end in exactly this order; FromBinary
                // and GetBinaryDescriptor walk the same sequence, so a field moved here alone
                // would misalign them.
                System.Buffer.BlockCopy(
                    ConversionUtil.GetUnicodeBytes(dobj.DeviceSerialNumber, DeviceConfiguration.SizeOfDeviceSerialNumber),
                    0,
                    buf,
                    TdrBase.iPlusPlus(ref i, DeviceConfiguration.SizeOfDeviceSerialNumber * DeviceConfiguration.BytesPerChar),
                    DeviceConfiguration.SizeOfDeviceSerialNumber * DeviceConfiguration.BytesPerChar);

                System.Buffer.BlockCopy(
                    ConversionUtil.GetUnicodeBytes(dobj.DeviceSoftwareVersion, DeviceConfiguration.SizeOfDeviceSoftwareVersion),
                    0,
                    buf,
                    TdrBase.iPlusPlus(ref i, DeviceConfiguration.SizeOfDeviceSoftwareVersion * DeviceConfiguration.BytesPerChar),
                    DeviceConfiguration.SizeOfDeviceSoftwareVersion * DeviceConfiguration.BytesPerChar);

                // Numeric fields use ConversionUtil.GetBytes and copy exactly the type's byte
                // width, so the value's encoding width must match BytesPerUshort, BytesPerUint or
                // BytesPerShort.
                System.Buffer.BlockCopy(
                    ConversionUtil.GetBytes(dobj.DeviceProductId),
                    0,
                    buf,
                    TdrBase.iPlusPlus(ref i, DeviceConfiguration.BytesPerUshort),
                    DeviceConfiguration.BytesPerUshort);

                System.Buffer.BlockCopy(
                    ConversionUtil.GetBytes(dobj.Padding),
                    0,
                    buf,
                    TdrBase.iPlusPlus(ref i, DeviceConfiguration.BytesPerUshort),
                    DeviceConfiguration.BytesPerUshort);

                System.Buffer.BlockCopy(
                    ConversionUtil.GetBytes(dobj.OptionConfiguration),
                    0,
                    buf,
                    TdrBase.iPlusPlus(ref i, DeviceConfiguration.BytesPerUint),
                    DeviceConfiguration.BytesPerUint);

                // Text fields are written with a fixed character count, and the byte span copied
                // is that count times BytesPerChar, so each string always occupies the same slot
                // whatever its actual length.
                System.Buffer.BlockCopy(
                    ConversionUtil.GetUnicodeBytes(dobj.Facility, DeviceConfiguration.SizeOfFacility),
                    0,
                    buf,
                    TdrBase.iPlusPlus(ref i, DeviceConfiguration.SizeOfFacility * DeviceConfiguration.BytesPerChar),
                    DeviceConfiguration.SizeOfFacility * DeviceConfiguration.BytesPerChar);

                System.Buffer.BlockCopy(
                   ConversionUtil.GetUnicodeBytes(dobj.Dept, DeviceConfiguration.SizeOfDept),
                   0,
                   buf,
                   TdrBase.iPlusPlus(ref i, DeviceConfiguration.SizeOfDept * DeviceConfiguration.BytesPerChar),
                   DeviceConfiguration.SizeOfDept * DeviceConfiguration.BytesPerChar);

                System.Buffer.BlockCopy(
                  ConversionUtil.GetUnicodeBytes(dobj.UnitId, DeviceConfiguration.SizeOfUnitId),
                  0,
                  buf,
                  TdrBase.iPlusPlus(ref i, DeviceConfiguration.SizeOfUnitId * DeviceConfiguration.BytesPerChar),
                  DeviceConfiguration.SizeOfUnitId * DeviceConfiguration.BytesPerChar);

                System.Buffer.BlockCopy(
                 ConversionUtil.GetUnicodeBytes(dobj.ContactName, DeviceConfiguration.SizeOfContactName),
                 0,
                 buf,
                 TdrBase.iPlusPlus(ref i, DeviceConfiguration.SizeOfContactName * DeviceConfiguration.BytesPerChar),
                 DeviceConfiguration.SizeOfContactName * DeviceConfiguration.BytesPerChar);

                System.Buffer.BlockCopy(
                 ConversionUtil.GetUnicodeBytes(dobj.ContactPhone, DeviceConfiguration.SizeOfContactPhone),
                 0,
                 buf,
                 TdrBase.iPlusPlus(ref i, DeviceConfiguration.SizeOfContactPhone * DeviceConfiguration.BytesPerChar),
                 DeviceConfiguration.SizeOfContactPhone * DeviceConfiguration.BytesPerChar);

                System.Buffer.BlockCopy(
                   ConversionUtil.GetBytes(dobj.TimeZone),
                   0,
                   buf,
                   TdrBase.iPlusPlus(ref i, DeviceConfiguration.BytesPerShort),
                   DeviceConfiguration.BytesPerShort);

                // Single-byte settings are stored directly into the buffer without conversion, one
                // byte each, in the order FromBinary reads them back.
                buf[TdrBase.iPlusPlus(ref i, DeviceConfiguration.BytesPerByte)] = dobj.RegulatorySetting;
                buf[TdrBase.iPlusPlus(ref i, DeviceConfiguration.BytesPerByte)] = dobj.Language;
                buf[TdrBase.iPlusPlus(ref i, DeviceConfiguration.BytesPerByte)] = dobj.TimeFormat;
                buf[TdrBase.iPlusPlus(ref i, DeviceConfiguration.BytesPerByte)] = dobj.DateFormat;
                buf[TdrBase.iPlusPlus(ref i, DeviceConfiguration.BytesPerByte)] = dobj.DecimalFormat;
                buf[TdrBase.iPlusPlus(ref i, DeviceConfiguration.BytesPerByte)] = dobj.EcgLeadLabels;

                // Must use the same version test as ByteCount: the buffer from the single-argument
                // ToBinary is sized by ByteCount, so writing these strings for a version that
                // ByteCount sizes as v1 would run past the allocation.
                if (dobj.Header.RecordVersion > 1)
                {
                    System.Buffer.BlockCopy(ConversionUtil.GetUnicodeBytes(dobj.FpgaVersion, DeviceConfiguration.SizeOfFpgaVersion), 0, buf,
                        TdrBase.iPlusPlus(ref i, DeviceConfiguration.SizeOfFpgaVersion * DeviceConfiguration.BytesPerChar),
                        DeviceConfiguration.SizeOfFpgaVersion * DeviceConfiguration.BytesPerChar);
                    
                    System.Buffer.BlockCopy(ConversionUtil.GetUnicodeBytes(dobj.PdSoftwareVersion, DeviceConfiguration.SizeOfPdSoftwareVersion), 0, buf,
                        TdrBase.iPlusPlus(ref i, DeviceConfiguration.SizeOfPdSoftwareVersion * DeviceConfiguration.BytesPerChar),
                        DeviceConfiguration.SizeOfPdSoftwareVersion * DeviceConfiguration.BytesPerChar);

                    System.Buffer.BlockCopy(ConversionUtil.GetUnicodeBytes(dobj.Hc08Version, DeviceConfiguration.SizeOfHc08Version), 0, buf,
                        TdrBase.iPlusPlus(ref i, DeviceConfiguration.SizeOfHc08Version * DeviceConfiguration.BytesPerChar),
                        DeviceConfiguration.SizeOfHc08Version * DeviceConfiguration.BytesPerChar);
                }
            }
        }

        /// <summary>
        /// Interprets the binary data starting a 'offset' and ending (length per header) as a 'DeviceConfiguration'.  Any exceptions encountered are added to the media record.
        /// </summary>
        public static DeviceConfiguration FromBinary(StandardHeader header, byte[] buf, int offset, MediaRecord mediaRecord)
        {
            // The record is created before the try so that a partly filled object can still be
            // returned when a read fails midway.
            DeviceConfiguration tDevCfg = new DeviceConfiguration();
            try
            {
                // The header must be assigned first because the expected length below comes from
                // ByteCount, which reads Header.RecordVersion; a null header throws here and is
                // recorded by the catch.
                tDevCfg.Header = header;

                // A length mismatch is only recorded, not fatal: parsing continues with the widths
                // implied by RecordVersion. For example, a version 1 header expects header size
                // plus 448 bytes.
                if (tDevCfg.Header.Length != DeviceConfigurationTdrMapper.TotalByteCount(tDevCfg))
                {
                    mediaRecord.AddException(new ApplicationException(String.Format("Specified record length ({0}) for {1}, does not match expected length ({2}).", tDevCfg.Header.Length, tDevCfg.DisplayName, DeviceConfigurationTdrMapper.TotalByteCount(tDevCfg))));
                }

                // Here offset already points at the payload start; the two-argument overload adds
                // the header size before calling in.
                int i = offset;
                // Strings are read by character count while i advances by the byte width,
                // mirroring how ToBinary wrote them; if buf is too short the resulting exception
                // stops reading at that field and earlier fields keep their values.
                tDevCfg.DeviceSerialNumber = ConversionUtil.GetUnicodeString(buf, TdrBase.iPlusPlus(ref i, DeviceConfiguration.SizeOfDeviceSerialNumber * DeviceConfiguration.BytesPerChar), DeviceConfiguration.SizeOfDeviceSerialNumber);
                tDevCfg.DeviceSoftwareVersion = ConversionUtil.GetUnicodeString(buf, TdrBase.iPlusPlus(ref i, DeviceConfiguration.SizeOfDeviceSoftwareVersion * DeviceConfiguration.BytesPerChar), DeviceConfiguration.SizeOfDeviceSoftwareVersion);
                tDevCfg.DeviceProductId = ConversionUtil.GetUshort(buf, TdrBase.iPlusPlus(ref i, DeviceConfiguration.BytesPerUshort));
                tDevCfg.Padding = ConversionUtil.GetUshort(buf, TdrBase.iPlusPlus(ref i, DeviceConfiguration.BytesPerUshort));
                tDevCfg.OptionConfiguration = ConversionUtil.GetUint(buf, TdrBase.iPlusPlus(ref i, DeviceConfiguration.BytesPerUint));
                tDevCfg.Facility = ConversionUtil.GetUnicodeString(buf, TdrBase.iPlusPlus(ref i, DeviceConfiguration.SizeOfFacility * DeviceConfiguration.BytesPerChar), DeviceConfiguration.SizeOfFacility);
                tDevCfg.Dept = ConversionUtil.GetUnicodeString(buf, TdrBase.iPlusPlus(ref i, DeviceConfiguration.SizeOfDept * DeviceConfiguration.BytesPerChar), DeviceConfiguration.SizeOfDept);
                tDevCfg.UnitId = ConversionUtil.GetUnicodeString(buf, TdrBase.iPlusPlus(ref i, DeviceConfiguration.SizeOfUnitId * DeviceConfiguration.BytesPerChar), DeviceConfiguration.SizeOfUnitId);
                tDevCfg.ContactName = ConversionUtil.GetUnicodeString(buf, TdrBase.iPlusPlus(ref i, DeviceConfiguration.SizeOfContactName * DeviceConfiguration.BytesPerChar), DeviceConfiguration.SizeOfContactName);
                tDevCfg.ContactPhone = ConversionUtil.GetUnicodeString(buf, TdrBase.iPlusPlus(ref i, DeviceConfiguration.SizeOfContactPhone * DeviceConfiguration.BytesPerChar), DeviceConfiguration.SizeOfContactPhone);
                tDevCfg.TimeZone = ConversionUtil.GetShort(buf, TdrBase.iPlusPlus(ref i, DeviceConfiguration.BytesPerShort));
                // Each single-byte setting is taken straight from the buffer and i moves one byte
                // per field.
                tDevCfg.RegulatorySetting = buf[TdrBase.iPlusPlus(ref i, DeviceConfiguration.BytesPerByte)];
                tDevCfg.Language = buf[TdrBase.iPlusPlus(ref i, DeviceConfiguration.BytesPerByte)];
                tDevCfg.TimeFormat = buf[TdrBase.iPlusPlus(ref i, DeviceConfiguration.BytesPerByte)];
                tDevCfg.DateFormat = buf[TdrBase.iPlusPlus(ref i, DeviceConfiguration.BytesPerByte)];
                tDevCfg.DecimalFormat = buf[TdrBase.iPlusPlus(ref i, DeviceConfiguration.BytesPerByte)];
                tDevCfg.EcgLeadLabels = buf[TdrBase.iPlusPlus(ref i, DeviceConfiguration.BytesPerByte)];
                
                // For RecordVersion 0 or 1 the three version strings are not read and stay at
                // whatever DeviceConfiguration assigns by default.
                if (tDevCfg.Header.RecordVersion > 1)
                {
                    tDevCfg.FpgaVersion = ConversionUtil.GetUnicodeString(buf, TdrBase.iPlusPlus(ref i, DeviceConfiguration.SizeOfFpgaVersion * DeviceConfiguration.BytesPerChar), DeviceConfiguration.SizeOfFpgaVersion);
                    tDevCfg.PdSoftwareVersion = ConversionUtil.GetUnicodeString(buf, TdrBase.iPlusPlus(ref i, DeviceConfiguration.SizeOfPdSoftwareVersion * DeviceConfiguration.BytesPerChar), DeviceConfiguration.SizeOfPdSoftwareVersion);
                    tDevCfg.Hc08Version = ConversionUtil.GetUnicodeString(buf, TdrBase.iPlusPlus(ref i, DeviceConfiguration.SizeOfHc08Version * DeviceConfiguration.BytesPerChar), DeviceConfiguration.SizeOfHc08Version);
                }
            }
            catch (Exception e) { mediaRecord.AddException(e); }

            //  backup a copy of the original payload
            try
            {
                // Runs in its own try so the raw payload is kept even when field parsing failed;
                // the byte count comes from ByteCount, so it follows RecordVersion rather than
                // Header.Length.
                TdrBase.CopyBuffer(buf, offset, tDevCfg, ByteCount(tDevCfg));
            }
            catch (Exception e) { mediaRecord.AddException(e); }
            
            return tDevCfg;
        }

        /// <summary>
        /// Builds header from binary data starting a 'offset'.  Uses the init of a new 'MediaRecord' to hold any exceptions encountered.
        /// </summary>
        public static DeviceConfiguration FromBinary(byte[] buf, int offset)
        {
            // Here offset is the start of the whole record, header included; a header parse
            // failure is not caught in this overload.
            StandardHeader tHeader = StandardHeaderTdrMapper.FromBinary(buf, offset);
            // The MediaRecord is local and not returned, so exceptions collected during parsing
            // are not passed back to the caller; the four-argument overload lets a caller supply
            // its own record to inspect them.
            MediaRecord tMr = new MediaRecord(buf, MediaStatus.Default, offset);
            return DeviceConfigurationTdrMapper.FromBinary(tHeader, buf, offset + StandardHeaderTdrMapper.TotalByteCount(), tMr);
        }

        public static List<BinaryDescriptor> GetBinaryDescriptor(DeviceConfiguration dobj)
        {
            // The spans are taken from freshly serialized bytes, so if OriginalBinary is set the
            // bytes shown come from it while the displayed values come from the object's fields.
            byte[] buf = ToBinary(dobj);
            // Every payload descriptor is stamped with the header's ElapsedTime as its timestamp.
            uint minTimestamp = dobj.Header.ElapsedTime;

            List<BinaryDescriptor> lstBd   = StandardHeaderTdrMapper.GetBinaryDescriptor(dobj.Header);
            // The header descriptors' combined byte count is used as the starting index, placing
            // the first payload field right after the header bytes in buf.
            int currentBinaryIndex = BinaryDescriptor.TotalByteCount(lstBd);

            // Each descriptor records title, the shared buffer, the field's start index, its width
            // and its value, advancing the index exactly as ToBinary did so each span lines up
            // with the written bytes.
            lstBd.Add(BinaryDescriptor.GetDescriptor(TdrTitleDeviceSerialNumber, buf, TdrBase.iPlusPlus(ref currentBinaryIndex, DeviceConfiguration.SizeOfDeviceSerialNumber * DeviceConfiguration.BytesPerChar), DeviceConfiguration.SizeOfDeviceSerialNumber * DeviceConfiguration.BytesPerChar, dobj.DeviceSerialNumber, minTimestamp));
            lstBd.Add(BinaryDescriptor.GetDescriptor(TdrTitleDeviceSoftwareVersion, buf, TdrBase.iPlusPlus(ref currentBinaryIndex, DeviceConfiguration.SizeOfDeviceSoftwareVersion * DeviceConfiguration.BytesPerChar), DeviceConfiguration.SizeOfDeviceSoftwareVersion * DeviceConfiguration.BytesPerChar, dobj.DeviceSoftwareVersion, minTimestamp));
            lstBd.Add(BinaryDescriptor.GetDescriptor(TdrTitleDeviceProductId, buf, TdrBase.iPlusPlus(ref currentBinaryIndex, DeviceConfiguration.BytesPerUshort), DeviceConfiguration.BytesPerUshort, dobj.DeviceProductId, minTimestamp));
            lstBd.Add(BinaryDescriptor.GetDescriptor(TdrTitlePadding, buf, TdrBase.iPlusPlus(ref currentBinaryIndex, DeviceConfiguration.BytesPerUshort), DeviceConfiguration.BytesPerUshort, dobj.Padding, minTimestamp));
            lstBd.Add(BinaryDescriptor.GetDescriptor(TdrTitleOptionConfiguration, buf, TdrBase.iPlusPlus(ref currentBinaryIndex, DeviceConfiguration.BytesPerUint), DeviceConfiguration.BytesPerUint, dobj.OptionConfiguration, minTimestamp));
            lstBd.Add(BinaryDescriptor.GetDescriptor(TdrTitleFacility, buf, TdrBase.iPlusPlus(ref currentBinaryIndex, DeviceConfiguration.SizeOfFacility * DeviceConfiguration.BytesPerChar), DeviceConfiguration.SizeOfFacility * DeviceConfiguration.BytesPerChar, dobj.Facility, minTimestamp));
            lstBd.Add(BinaryDescriptor.GetDescriptor(TdrTitleDept, buf, TdrBase.iPlusPlus(ref currentBinaryIndex, DeviceConfiguration.SizeOfDept * DeviceConfiguration.BytesPerChar), DeviceConfiguration.SizeOfDept * DeviceConfiguration.BytesPerChar, dobj.Dept, minTimestamp));
            lstBd.Add(BinaryDescriptor.GetDescriptor(TdrTitleUnitId, buf, TdrBase.iPlusPlus(ref currentBinaryIndex, DeviceConfiguration.SizeOfUnitId * DeviceConfiguration.BytesPerChar), DeviceConfiguration.SizeOfUnitId * DeviceConfiguration.BytesPerChar, dobj.UnitId, minTimestamp));
            lstBd.Add(BinaryDescriptor.GetDescriptor(TdrTitleContactName, buf, TdrBase.iPlusPlus(ref currentBinaryIndex, DeviceConfiguration.SizeOfContactName * DeviceConfiguration.BytesPerChar), DeviceConfiguration.SizeOfContactName * DeviceConfiguration.BytesPerChar, dobj.ContactName, minTimestamp));
            lstBd.Add(BinaryDescriptor.GetDescriptor(TdrTitleContactPhone, buf, TdrBase.iPlusPlus(ref currentBinaryIndex, DeviceConfiguration.SizeOfContactPhone * DeviceConfiguration.BytesPerChar), DeviceConfiguration.SizeOfContactPhone * DeviceConfiguration.BytesPerChar, dobj.ContactPhone, minTimestamp));
            lstBd.Add(BinaryDescriptor.GetDescriptor(TdrTitleTimeZone, buf, TdrBase.iPlusPlus(ref currentBinaryIndex, DeviceConfiguration.BytesPerShort), DeviceConfiguration.BytesPerShort, dobj.TimeZone, minTimestamp));
            lstBd.Add(BinaryDescriptor.GetDescriptor(TdrTitleRegulatorySetting, buf, TdrBase.iPlusPlus(ref currentBinaryIndex, DeviceConfiguration.BytesPerByte), DeviceConfiguration.BytesPerByte, dobj.RegulatorySetting, minTimestamp));
            lstBd.Add(BinaryDescriptor.GetDescriptor(TdrTitleLanguage, buf, TdrBase.iPlusPlus(ref currentBinaryIndex, DeviceConfiguration.BytesPerByte), DeviceConfiguration.BytesPerByte, dobj.Language, minTimestamp));
            lstBd.Add(BinaryDescriptor.GetDescriptor(TdrTitleTimeFormat, buf, TdrBase.iPlusPlus(ref currentBinaryIndex, DeviceConfiguration.BytesPerByte), DeviceConfiguration.BytesPerByte, dobj.TimeFormat, minTimestamp));
            lstBd.Add(BinaryDescriptor.GetDescriptor(TdrTitleDateFormat, buf, TdrBase.iPlusPlus(ref currentBinaryIndex, DeviceConfiguration.BytesPerByte), DeviceConfiguration.BytesPerByte, dobj.DateFormat, minTimestamp));
            lstBd.Add(BinaryDescriptor.GetDescriptor(TdrTitleDecimalFormat, buf, TdrBase.iPlusPlus(ref currentBinaryIndex, DeviceConfiguration.BytesPerByte), DeviceConfiguration.BytesPerByte, dobj.DecimalFormat, minTimestamp));
            lstBd.Add(BinaryDescriptor.GetDescriptor(TdrTitleEcgLeadLabels, buf, TdrBase.iPlusPlus(ref currentBinaryIndex, DeviceConfiguration.BytesPerByte), DeviceConfiguration.BytesPerByte, dobj.EcgLeadLabels, minTimestamp));
            // Same version test as ToBinary and ByteCount, so the extra descriptors appear only
            // when the buffer actually contains those fields.
            if (dobj.Header.RecordVersion > 1)
            {
                lstBd.Add(BinaryDescriptor.GetDescriptor(TdrTitleFpgaVersion, buf, TdrBase.iPlusPlus(ref currentBinaryIndex, DeviceConfiguration.SizeOfFpgaVersion * DeviceConfiguration.BytesPerChar), DeviceConfiguration.SizeOfFpgaVersion * DeviceConfiguration.BytesPerChar, dobj.FpgaVersion, minTimestamp));
                lstBd.Add(BinaryDescriptor.GetDescriptor(TdrTitlePdSoftwareVersion, buf, TdrBase.iPlusPlus(ref currentBinaryIndex, DeviceConfiguration.SizeOfPdSoftwareVersion * DeviceConfiguration.BytesPerChar), DeviceConfiguration.SizeOfPdSoftwareVersion * DeviceConfiguration.BytesPerChar, dobj.PdSoftwareVersion, minTimestamp));
                lstBd.Add(BinaryDescriptor.GetDescriptor(TdrTitleHc08Version, buf, TdrBase.iPlusPlus(ref currentBinaryIndex, DeviceConfiguration.SizeOfHc08Version * DeviceConfiguration.BytesPerChar), DeviceConfiguration.SizeOfHc08Version * DeviceConfiguration.BytesPerChar, dobj.Hc08Version, minTimestamp));
            }
            return lstBd;
        }

        /// <summary>
        /// Whole-record size used both to allocate in ToBinary and as the length written into the
        /// header's first four bytes.
        /// </summary>
        public static int TotalByteCount(DeviceConfiguration dobj)
        {
            return StandardHeaderTdrMapper.TotalByteCount() + ByteCount(dobj);
        }

        /// <summary>
        /// RecordVersion 2 or higher gives the longer 504-byte payload; 0 and 1 are sized as
        /// the 448-byte v1 payload. The 56-byte gap is the three v2 version
        /// strings.
        /// </summary>
        public static int ByteCount(DeviceConfiguration dobj)
        {
            int byteCount = 0;
            ushort version = dobj.Header.RecordVersion;
            // This is the single place the version decides the payload size; the same
            // version-above-1 test guards the extra fields in ToBinary, FromBinary and
            // GetBinaryDescriptor. For example, version 3 yields 504 and version 1 yields 448.
            if (version > 1)
            {
                byteCount = ByteCount_v2;
            }
            else
            {
                byteCount = ByteCount_v1;
            }
            return byteCount;
        }
        #endregion

    }
}
