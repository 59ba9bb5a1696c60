/*
 * Converts a CaseSummary record to and from its binary form and builds a labelled descriptor for
 * each field. A body sits between a standard header and a patient data element, and the header's
 * record version sets its length: 28 bytes for version 1, 224 for versions 2 and 3, 236 for
 * versions 4 and 5. ToBinary, FromBinary and GetBinaryDescriptor each walk the same field order
 * with a running position. A field added to one must be added to all three at the same place and
 * size, and ByteCount must change with it. Errors met while reading the body are collected on the
 * MediaRecord rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Domain;

namespace TdrDomain
{
    public class CaseSummaryTdrMapper : TdrBase
    {
        #region Constants

        /// <summary>
        /// Body sizes per layout. Version 1 is 4 + 8×2 + 4 + 4 = 28 bytes of counters and times.
        /// Version 2 adds 40 + 32 + 80 + 40 + 4 = 196 bytes of strings and a timestamp, for 224.
        /// Version 4 widens three string slots, adding 44 + 32 + 84 + 44 + 4 = 208, for 236.
        /// </summary>
        public const int ByteCount_v1 = 28;
        public const int ByteCount_v2 = 224;
        public const int ByteCount_v3 = 224;
        public const int ByteCount_v4 = 236;

        /// <summary>
        /// Display titles that GetBinaryDescriptor attaches to each field's descriptor.
        /// </summary>
        public const string TdrTitleCaseStartTime = "Case Start Time";
        public const string TdrTitleShockCounter = "Shock Counter";
        public const string TdrTitleNumberOfTrendEvents = "Number Of Trend Events";
        public const string TdrTitleEventCountAccessLevel1 = "Event Count Access Level 1";
        public const string TdrTitleEventCountAccessLevel2 = "Event Count Access Level 2";
        public const string TdrTitleEventCountAccessLevel3 = "Event Count Access Level 3";
        public const string TdrTitleEventCountAccessLevel4 = "Event Count Access Level 4";
        public const string TdrTitleTreatmentSummaryEventCount = "TreatmentSummary Event Count";
        public const string TdrTitleTwelveLeadEventCount = "TwelveLeadEventCount";
        public const string TdrTitleElapsedTimeForCase = "Elapsed Time For Case";
        public const string TdrTitleTotalPacerTime = "Total Pacer Time";
        public const string TdrTitleSerialNumber = "Serial Number";
        public const string TdrTitleSoftwareVersion = "Software Version";
        public const string TdrTitleDepartmentId = "Department ID";
        public const string TdrTitleUnitId = "Unit ID";
        public const string TdrTitleLastTreatmentTimeStamp = "Last Treatment Time Stamp";

        #endregion Constants

        #region Public Methods

        /// <summary>
        /// Allocates exactly TotalByteCount bytes (header, body and patient element) and fills them
        /// from position 0.
        /// </summary>
        public static byte[] ToBinary(CaseSummary dobj, bool encrypted)
        {
            byte[] buf = new byte[CaseSummaryTdrMapper.TotalByteCount(dobj)];
            CaseSummaryTdrMapper.ToBinary(dobj, ref buf, 0, encrypted);
            return buf;
        }

        /// <summary>
        /// The caller's buffer must hold TotalByteCount bytes from offset. After the header is
        /// written, its first four bytes at offset are overwritten with TotalByteCount, so that
        /// value always matches the layout this method writes, whatever the header object held.
        /// </summary>
        public static void ToBinary(CaseSummary dobj, ref byte[] buf, int offset, bool encrypted)
        {
            StandardHeaderTdrMapper.ToBinary(dobj.Header, ref buf, offset);
            Buffer.BlockCopy(ConversionUtil.GetBytes(TotalByteCount(dobj)), 0, buf, offset, TdrBase.ByteCountUint32);

            // Body fields start right after the fixed-size header. Each iPlusPlus call hands the
            // current position to the copy and moves index past the field.
            int index = offset + StandardHeaderTdrMapper.TotalByteCount();

            // When raw body bytes were kept from a read, they are written back as they are instead
            // of re-encoding the fields, and only the patient element is rebuilt after them.
            if (dobj.OriginalBinary != null)
            {
                // Preserved Original Binary
                Buffer.BlockCopy(dobj.OriginalBinary, 0, buf, iPlusPlus(ref index, dobj.OriginalBinary.Length), dobj.OriginalBinary.Length);

                // The patient element follows directly after the preserved bytes, at whatever
                // position their length leaves.
                PatientDataElementTdrMapper.ToBinary(dobj.Patient, ref buf, iPlusPlus(ref index, PatientDataElementTdrMapper.TotalByteCount(dobj)), encrypted);
            }
            else
            {
                // Fields go out in a fixed order: start time (4 bytes), eight 2-byte counters,
                // then elapsed and pacer times (4 bytes each). These 28 bytes are common to every
                // version.
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.CaseStartTime), 0, buf, iPlusPlus(ref index, TdrBase.ByteCountUint32), TdrBase.ByteCountUint32);
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.ShockCounter), 0, buf, iPlusPlus(ref index, TdrBase.ByteCountUint16), TdrBase.ByteCountUint16);
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.NumberOfTrendEvents), 0, buf, iPlusPlus(ref index, TdrBase.ByteCountUint16), TdrBase.ByteCountUint16);
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.EventCountAccessLevel1), 0, buf, iPlusPlus(ref index, TdrBase.ByteCountUint16), TdrBase.ByteCountUint16);
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.EventCountAccessLevel2), 0, buf, iPlusPlus(ref index, TdrBase.ByteCountUint16), TdrBase.ByteCountUint16);
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.EventCountAccessLevel3), 0, buf, iPlusPlus(ref index, TdrBase.ByteCountUint16), TdrBase.ByteCountUint16);
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.EventCountAccessLevel4), 0, buf, iPlusPlus(ref index, TdrBase.ByteCountUint16), TdrBase.ByteCountUint16);
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.TreatmentSummaryEventCount), 0, buf, iPlusPlus(ref index, TdrBase.ByteCountUint16), TdrBase.ByteCountUint16);
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.TwelveLeadEventCount), 0, buf, iPlusPlus(ref index, TdrBase.ByteCountUint16), TdrBase.ByteCountUint16);
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.ElapsedTimeForCase), 0, buf, iPlusPlus(ref index, TdrBase.ByteCountUint32), TdrBase.ByteCountUint32);
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.TotalPacerTime), 0, buf, iPlusPlus(ref index, TdrBase.ByteCountUint32), TdrBase.ByteCountUint32);
                // Versions above 3 use the wider string slots. GetUnicodeBytes takes a character
                // count, and each slot is twice that in bytes; for example, 22 serial-number
                // characters fill 44 bytes.
                if (dobj.Header.RecordVersion > 3)
                {
                    Buffer.BlockCopy(ConversionUtil.GetUnicodeBytes(dobj.SerialNumber, 22), 0, buf, iPlusPlus(ref index, 44), 44);
                    Buffer.BlockCopy(ConversionUtil.GetUnicodeBytes(dobj.SoftwareVersion, 16), 0, buf, iPlusPlus(ref index, 32), 32);
                    Buffer.BlockCopy(ConversionUtil.GetUnicodeBytes(dobj.DepartmentId, 42), 0, buf, iPlusPlus(ref index, 84), 84);
                    Buffer.BlockCopy(ConversionUtil.GetUnicodeBytes(dobj.UnitId, 22), 0, buf, iPlusPlus(ref index, 44), 44);
                    Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.LastTreatmentTimeStamp), 0, buf, iPlusPlus(ref index, TdrBase.ByteCountUint32), TdrBase.ByteCountUint32);
                }
                else if (dobj.Header.RecordVersion > 1)
                {
                    // Versions 2 and 3 use narrower slots of 20, 16, 40 and 20 characters. Version
                    // 1 and lower write no strings and no timestamp.
                    Buffer.BlockCopy(ConversionUtil.GetUnicodeBytes(dobj.SerialNumber, 20), 0, buf, iPlusPlus(ref index, 40), 40);
                    Buffer.BlockCopy(ConversionUtil.GetUnicodeBytes(dobj.SoftwareVersion, 16), 0, buf, iPlusPlus(ref index, 32), 32);
                    Buffer.BlockCopy(ConversionUtil.GetUnicodeBytes(dobj.DepartmentId, 40), 0, buf, iPlusPlus(ref index, 80), 80);
                    Buffer.BlockCopy(ConversionUtil.GetUnicodeBytes(dobj.UnitId, 20), 0, buf, iPlusPlus(ref index, 40), 40);
                    Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.LastTreatmentTimeStamp), 0, buf, iPlusPlus(ref index, TdrBase.ByteCountUint32), TdrBase.ByteCountUint32);
                }

                // The patient element always closes the record, after whichever body layout was
                // written.
                PatientDataElementTdrMapper.ToBinary(dobj.Patient, ref buf, iPlusPlus(ref index, PatientDataElementTdrMapper.TotalByteCount(dobj)), encrypted);
            }
        }

        /// <summary>
        /// Reads a body that begins at offset, just past a header the caller already parsed.
        /// Anything that fails is added to mediaRecord, and a CaseSummary is still returned,
        /// possibly with only some fields set.
        /// </summary>
        public static CaseSummary FromBinary(StandardHeader header, byte[] buf, int offset, MediaRecord mediaRecord, bool encrypted)
        {
            CaseSummary dobj = new CaseSummary();

            int index = offset;
            try
            {
                dobj.Header = header;
                // Only this local copy is changed; dobj.Header.RecordVersion keeps the value read,
                // and TotalByteCount and ByteCount go by it. For a version above 5 both of those
                // fall to the 28-byte layout, which matches the local choice.
                ushort recordVersion = header.RecordVersion;
                // Versions above 5 are reported and the local copy is set to 1, which the layout
                // choices below test.
                if (recordVersion > 5)
                {
                    mediaRecord.AddException(new ApplicationException(string.Format("Record version ({0}) greater than current record version. Record version 1 assumed.", recordVersion)));
                    recordVersion = 1;
                }
                // A length mismatch is only reported; reading continues with the layout the
                // version selects.
                if (dobj.Header.Length != CaseSummaryTdrMapper.TotalByteCount(dobj))
                {
                    mediaRecord.AddException(new ApplicationException(string.Format("Specified record length ({0}) for {1}, does not match expected length ({2}).", dobj.Header.Length, dobj.DisplayName, CaseSummaryTdrMapper.TotalByteCount(dobj))));
                }

                // Same order and sizes as the non-preserved path of ToBinary, so the two must
                // change together.
                dobj.CaseStartTime = ConversionUtil.GetUint(buf, iPlusPlus(ref index, TdrBase.ByteCountUint32));
                dobj.ShockCounter = ConversionUtil.GetUshort(buf, iPlusPlus(ref index, TdrBase.ByteCountUint16));
                dobj.NumberOfTrendEvents = ConversionUtil.GetUshort(buf, iPlusPlus(ref index, TdrBase.ByteCountUint16));
                dobj.EventCountAccessLevel1 = ConversionUtil.GetUshort(buf, iPlusPlus(ref index, TdrBase.ByteCountUint16));
                dobj.EventCountAccessLevel2 = ConversionUtil.GetUshort(buf, iPlusPlus(ref index, TdrBase.ByteCountUint16));
                dobj.EventCountAccessLevel3 = ConversionUtil.GetUshort(buf, iPlusPlus(ref index, TdrBase.ByteCountUint16));
                dobj.EventCountAccessLevel4 = ConversionUtil.GetUshort(buf, iPlusPlus(ref index, TdrBase.ByteCountUint16));
                dobj.TreatmentSummaryEventCount = ConversionUtil.GetUshort(buf, iPlusPlus(ref index, TdrBase.ByteCountUint16));
                dobj.TwelveLeadEventCount = ConversionUtil.GetUshort(buf, iPlusPlus(ref index, TdrBase.ByteCountUint16));
                dobj.ElapsedTimeForCase = ConversionUtil.GetUint(buf, iPlusPlus(ref index, TdrBase.ByteCountUint32));
                dobj.TotalPacerTime = ConversionUtil.GetUint(buf, iPlusPlus(ref index, TdrBase.ByteCountUint32));
                // These tests use the local recordVersion, so a version above 5 reads only the 28
                // common bytes.
                if (recordVersion > 3)
                {
                    dobj.SerialNumber = ConversionUtil.GetUnicodeString(buf, iPlusPlus(ref index, 44), 22);
                    dobj.SoftwareVersion = ConversionUtil.GetUnicodeString(buf, iPlusPlus(ref index, 32), 16);
                    dobj.DepartmentId = ConversionUtil.GetUnicodeString(buf, iPlusPlus(ref index, 84), 42);
                    dobj.UnitId = ConversionUtil.GetUnicodeString(buf, iPlusPlus(ref index, 44), 22);
                    dobj.LastTreatmentTimeStamp = ConversionUtil.GetUint(buf, iPlusPlus(ref index, TdrBase.ByteCountUint32));
                }
                else if (recordVersion > 1)
                {
                    dobj.SerialNumber = ConversionUtil.GetUnicodeString(buf, iPlusPlus(ref index, 40), 20);
                    dobj.SoftwareVersion = ConversionUtil.GetUnicodeString(buf, iPlusPlus(ref index, 32), 16);
                    dobj.DepartmentId = ConversionUtil.GetUnicodeString(buf, iPlusPlus(ref index, 80), 40);
                    dobj.UnitId = ConversionUtil.GetUnicodeString(buf, iPlusPlus(ref index, 40), 20);
                    dobj.LastTreatmentTimeStamp = ConversionUtil.GetUint(buf, iPlusPlus(ref index, TdrBase.ByteCountUint32));
                }

                // The patient element is read from wherever the body ended, and
                // PatientDataElementTdrMapper.TotalByteCount(dobj) sets how far index moves past
                // it.
                dobj.Patient = PatientDataElementTdrMapper.FromBinary(buf, iPlusPlus(ref index, PatientDataElementTdrMapper.TotalByteCount(dobj)), dobj, mediaRecord, encrypted);

            }
            catch (Exception e)
            {
                // If the failure came before the patient was read, a blank patient with an empty
                // PatientId is attached, so the returned record still has a Patient.
                if (dobj.Patient == null)
                {
                    dobj.Patient = new PatientDataElement(dobj);
                    dobj.Patient.PatientId = "";
                }
                mediaRecord.AddException(e);
            }
            try
            {
                // Runs in its own try, so it happens even after a parse failure. It receives the
                // body's start offset and ByteCount, the body size for the header's version, which
                // excludes the patient element.
                CopyBuffer(buf, offset, dobj, ByteCount(dobj));
            }
            catch (Exception e)
            {
                mediaRecord.AddException(e);
            }

            return dobj;
        }

        /// <summary>
        /// Parses the header at offset, then the body right after it, with a new MediaRecord marked
        /// Ok. The header parse is outside the body's try blocks, so its errors are not caught
        /// here.
        /// </summary>
        public static CaseSummary FromBinary(byte[] buf, int offset, bool encrypted)
        {
            StandardHeader header = StandardHeaderTdrMapper.FromBinary(buf, offset);
            MediaRecord mediaRecord = new MediaRecord(buf, MediaStatus.Ok, offset);
            return CaseSummaryTdrMapper.FromBinary(header, buf, offset + StandardHeaderTdrMapper.TotalByteCount(), mediaRecord, encrypted);
        }

        /// <summary>
        /// Serializes without encryption into a buffer that starts at 0, so descriptor start bytes
        /// are positions in that buffer. Every descriptor is stamped with the header's ElapsedTime
        /// as its Uid. The encrypted flag reaches only the patient descriptors.
        /// </summary>
        public static List<BinaryDescriptor> GetBinaryDescriptor(CaseSummary dobj, bool encrypted)
        {
            byte[] buf = CaseSummaryTdrMapper.ToBinary(dobj, false);
            uint uid = dobj.Header.ElapsedTime;
            List<BinaryDescriptor> lst = StandardHeaderTdrMapper.GetBinaryDescriptor(dobj.Header);
            // Body descriptors begin where the header descriptors end.
            int startByte = BinaryDescriptor.TotalByteCount(lst);

            lst.Add(BinaryDescriptor.GetDescriptor(TdrTitleCaseStartTime, buf, iPlusPlus(ref startByte, TdrBase.ByteCountUint32), TdrBase.ByteCountUint32, dobj.CaseStartTime, uid));
            lst.Add(BinaryDescriptor.GetDescriptor(TdrTitleShockCounter, buf, iPlusPlus(ref startByte, TdrBase.ByteCountUint16), TdrBase.ByteCountUint16, dobj.ShockCounter, uid));
            lst.Add(BinaryDescriptor.GetDescriptor(TdrTitleNumberOfTrendEvents, buf, iPlusPlus(ref startByte, TdrBase.ByteCountUint16), TdrBase.ByteCountUint16, dobj.NumberOfTrendEvents, uid));
            lst.Add(BinaryDescriptor.GetDescriptor(TdrTitleEventCountAccessLevel1, buf, iPlusPlus(ref startByte, TdrBase.ByteCountUint16), TdrBase.ByteCountUint16, dobj.EventCountAccessLevel1, uid));
            lst.Add(BinaryDescriptor.GetDescriptor(TdrTitleEventCountAccessLevel2, buf, iPlusPlus(ref startByte, TdrBase.ByteCountUint16), TdrBase.ByteCountUint16, dobj.EventCountAccessLevel2, uid));
            lst.Add(BinaryDescriptor.GetDescriptor(TdrTitleEventCountAccessLevel3, buf, iPlusPlus(ref startByte, TdrBase.ByteCountUint16), TdrBase.ByteCountUint16, dobj.EventCountAccessLevel3, uid));
            lst.Add(BinaryDescriptor.GetDescriptor(TdrTitleEventCountAccessLevel4, buf, iPlusPlus(ref startByte, TdrBase.ByteCountUint16), TdrBase.ByteCountUint16, dobj.EventCountAccessLevel4, uid));
            lst.Add(BinaryDescriptor.GetDescriptor(TdrTitleTreatmentSummaryEventCount, buf, iPlusPlus(ref startByte, TdrBase.ByteCountUint16), TdrBase.ByteCountUint16, dobj.TreatmentSummaryEventCount, uid));
            lst.Add(BinaryDescriptor.GetDescriptor(TdrTitleTwelveLeadEventCount, buf, iPlusPlus(ref startByte, TdrBase.ByteCountUint16), TdrBase.ByteCountUint16, dobj.TwelveLeadEventCount, uid));
            lst.Add(BinaryDescriptor.GetDescriptor(TdrTitleElapsedTimeForCase, buf, iPlusPlus(ref startByte, TdrBase.ByteCountUint32), TdrBase.ByteCountUint32, dobj.ElapsedTimeForCase, uid));
            lst.Add(BinaryDescriptor.GetDescriptor(TdrTitleTotalPacerTime, buf, iPlusPlus(ref startByte, TdrBase.ByteCountUint32), TdrBase.ByteCountUint32, dobj.TotalPacerTime, uid));

            // Same version split and slot sizes as ToBinary, tested on the header's own version.
            if (dobj.Header.RecordVersion > 3)
            {
                lst.Add(BinaryDescriptor.GetDescriptor(TdrTitleSerialNumber, buf, iPlusPlus(ref startByte, 44), 44, dobj.SerialNumber, uid));
                lst.Add(BinaryDescriptor.GetDescriptor(TdrTitleSoftwareVersion, buf, iPlusPlus(ref startByte, 32), 32, dobj.SoftwareVersion, uid));
                lst.Add(BinaryDescriptor.GetDescriptor(TdrTitleDepartmentId, buf, iPlusPlus(ref startByte, 84), 84, dobj.DepartmentId, uid));
                lst.Add(BinaryDescriptor.GetDescriptor(TdrTitleUnitId, buf, iPlusPlus(ref startByte, 44), 44, dobj.UnitId, uid));
                lst.Add(BinaryDescriptor.GetDescriptor(TdrTitleLastTreatmentTimeStamp, buf, iPlusPlus(ref startByte, TdrBase.ByteCountUint32), TdrBase.ByteCountUint32, dobj.LastTreatmentTimeStamp, uid));
            }
            else if (dobj.Header.RecordVersion > 1)
            {
                lst.Add(BinaryDescriptor.GetDescriptor(TdrTitleSerialNumber, buf, iPlusPlus(ref startByte, 40), 40,  dobj.SerialNumber, uid));
                lst.Add(BinaryDescriptor.GetDescriptor(TdrTitleSoftwareVersion, buf, iPlusPlus(ref startByte, 32), 32, dobj.SoftwareVersion, uid));
                lst.Add(BinaryDescriptor.GetDescriptor(TdrTitleDepartmentId, buf, iPlusPlus(ref startByte, 80), 80, dobj.DepartmentId, uid));
                lst.Add(BinaryDescriptor.GetDescriptor(TdrTitleUnitId, buf, iPlusPlus(ref startByte, 40), 40, dobj.UnitId, uid));
                lst.Add(BinaryDescriptor.GetDescriptor(TdrTitleLastTreatmentTimeStamp, buf, iPlusPlus(ref startByte, TdrBase.ByteCountUint32), TdrBase.ByteCountUint32, dobj.LastTreatmentTimeStamp, uid));
            }

            // Patient descriptors come back relative to the patient element, so the body's end
            // position is added to each one, and the shared Uid replaces theirs.
            foreach (BinaryDescriptor desc in PatientDataElementTdrMapper.GetBinaryDescriptor(dobj.Patient, encrypted))
            {
                desc.StartByte += startByte;
                desc.Uid = uid;
                lst.Add(desc);
            }

            return lst;
        }

        #endregion Public Methods

        #region Public Static Methods

        /// <summary>
        /// Full record size is the fixed header, plus the patient element, plus the version's body
        /// size. For a version 4 record that is header + patient + 236.
        /// </summary>
        public static int TotalByteCount(CaseSummary dobj)
        {
            return StandardHeaderTdrMapper.TotalByteCount() + PatientDataElementTdrMapper.TotalByteCount(dobj) + ByteCount(dobj);
        }

        public static int ByteCount(CaseSummary dobj)
        {
            return ByteCount(dobj.Header.RecordVersion);
        }

        /// <summary>
        /// Versions 2 and 3 share a size, as do versions 4 and 5. Version 1 and any unknown version
        /// fall back to the 28-byte layout.
        /// </summary>
        public static int ByteCount(int recordVersion)
        {
            switch (recordVersion)
            {
                case 5:
                case 4:
                    return ByteCount_v4;
                case 3:
                case 2:
                    return ByteCount_v2;
                default:
                    return ByteCount_v1;
            }
        }

        /// <summary>
        /// Takes the largest body size over record versions 1 to 3 (224), then adds the header and
        /// the patient element's MaxBytes.
        /// </summary>
        public static int MaxBytes
        {
            get
            {
                int maxbc = 0;
                for (ushort i = 1; i <= 3; i++)
                {
                    maxbc = Math.Max(maxbc, CaseSummaryTdrMapper.ByteCount(i));
                }

                return StandardHeaderTdrMapper.TotalByteCount() + PatientDataElementTdrMapper.MaxBytes + maxbc;
            }
        }
        #endregion Public Static Methods
    }
}
