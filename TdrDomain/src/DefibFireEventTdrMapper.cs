/*
 * Converts a defib fire event to and from a binary record whose body layout depends on the
 * header's RecordVersion. Version 2 and above adds an initial-current ushort, shrinks charge time
 * to one byte, and replaces the eight phase ushorts with seven single-byte schedule, error and
 * warning fields. ToBinary, FromBinary and GetBinaryDescriptor each branch on RecordVersion the
 * same way and must keep the same field order. ByteCount picks the expected body size from the
 * version, so the header has to be set on the object before any size is computed. Parse problems
 * are collected on a MediaRecord rather than thrown.
 */
using System;
using System.Collections.Generic;
using Domain;

namespace TdrDomain
{
    public class DefibFireEventTdrMapper : TdrBase
    {
        /// <summary>
        /// Version 1 body: 4 + 4 + six ushorts (12) + a ushort charge time (2) + eight phase
        /// ushorts (16) = 40. Version 2 body: 4 + 4 + seven ushorts (14) + a one-byte charge time +
        /// seven one-byte fields = 32.
        /// </summary>
        public const int ByteCount_v1 = 40;
        public const int ByteCount_v2 = 32;

        public const string TdrTitleEventCode = "Event Code";
        public const string TdrTitleAccessLevel = "Access Level";
        public const string TdrTitleTreatmentSummary = "Treatment Summary";
        public const string TdrTitleShockCounter = "Shock Counter";
        public const string TdrTitlePadding = "Padding";
        public const string TdrTitlePatientCurrent = "Patient Current";
        public const string TdrTitleSelectedEnergyLevel = "Selected Energy Level";
        public const string TdrTitleDeliveredEnergyLevel = "Delivered Energy Level";
        public const string TdrTitlePatientTti = "Patient TTI";
        public const string TdrTitleChargeTime = "Charge Time";
        /// <summary>
        /// Titles marked v1 label only the phase fields of version 1 records. Titles marked v2
        /// label only the trailing byte fields that replace them.
        /// </summary>
        public const string TdrTitlePhase1StartVoltage = "Phase 1 Start Voltage"; //v1
        public const string TdrTitlePhase1EndVoltage = "Phase 1 End Voltage"; //v1
        public const string TdrTitlePhase1Energy = "Phase 1 Energy"; //v1
        public const string TdrTitlePhase1Time = "Phase 1 Time"; //v1
        public const string TdrTitlePhase2StartVoltage = "Phase 2 Start Voltage"; //v1
        public const string TdrTitlePhase2EndVoltage = "Phase 2 End Voltage"; //v1
        public const string TdrTitlePhase2Energy = "Phase 2 Energy"; //v1
        public const string TdrTitlePhase2Time = "Phase 2 Time"; //v1
        public const string TdrTitleSchedule = "Schedule"; //v2
        public const string TdrTitleNumErrors = "Number of Errors"; //v2
        public const string TdrTitleError1 = "Error 1"; //v2
        public const string TdrTitleError2 = "Error 2"; //v2
        public const string TdrTitleNumWarnings = "Number of Warnings"; //v2
        public const string TdrTitleWarning1 = "Warning 1"; //v2
        public const string TdrTitleWarning2 = "Warning 2"; //v2

        /// <summary>
        /// The buffer size comes from TotalByteCount(dobj), which reads dobj.Header.RecordVersion,
        /// so the header must be set before calling.
        /// </summary>
        public static byte[] ToBinary(DefibFireEvent dobj)
        {
            var buf = new byte[TotalByteCount(dobj)];
            ToBinary(dobj, ref buf, 0);
            return buf;
        }

        public static void ToBinary(DefibFireEvent dobj, ref byte[] buf, int offset)
        {
            StandardHeaderTdrMapper.ToBinary(dobj.Header, ref buf, offset);
            // Replaces the leading uint the header mapper wrote with this record's
            // version-dependent total size.
            Buffer.BlockCopy(ConversionUtil.GetBytes(TotalByteCount(dobj)), 0, buf, offset, FieldByteCountUint);
            var loc = offset + StandardHeaderTdrMapper.TotalByteCount();
            //original binary
            if (dobj.OriginalBinary != null)
            {
                // When OriginalBinary is set, those bytes are copied verbatim in place of every
                // field below, whatever the version.
                Buffer.BlockCopy(dobj.OriginalBinary, 0, buf, iPlusPlus(ref loc, dobj.OriginalBinary.Length), dobj.OriginalBinary.Length);
            }
            else
            {
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.DeviceEventCode), 0, buf, iPlusPlus(ref loc, FieldByteCountUint), FieldByteCountUint);
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.XidCode), 0, buf, iPlusPlus(ref loc, FieldByteCountUint), FieldByteCountUint);
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.AccessLevel), 0, buf, iPlusPlus(ref loc, FieldByteCountUshort), FieldByteCountUshort);
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.TreatmentSummary), 0, buf, iPlusPlus(ref loc, FieldByteCountUshort), FieldByteCountUshort);
                // Padding is written from the property, not zeroed, so whatever was read is
                // written back unchanged.
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.ShockCounter), 0, buf, iPlusPlus(ref loc, FieldByteCountUshort), FieldByteCountUshort);
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Padding), 0, buf, iPlusPlus(ref loc, FieldByteCountUshort), FieldByteCountUshort);
                // Version 2 and above inserts InitialCurrent here. This pushes every later field
                // two bytes further into the body, from 16 to 18 for SelectedEnergyLevel.
                if (dobj.Header.RecordVersion >= 2)
                {
                    Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.InitialCurrent), 0, buf, iPlusPlus(ref loc, FieldByteCountUshort), FieldByteCountUshort);
                }
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.SelectedEnergyLevel), 0, buf, iPlusPlus(ref loc, FieldByteCountUshort), FieldByteCountUshort);
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.DeliveredEnergyLevel), 0, buf, iPlusPlus(ref loc, FieldByteCountUshort), FieldByteCountUshort);
                Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.PatientTti), 0, buf, iPlusPlus(ref loc, FieldByteCountUshort), FieldByteCountUshort);
                // Charge time is one byte from version 2 and a ushort before it. In version 2 it
                // sits at body offset 24; in version 1 it sits at 22.
                if (dobj.Header.RecordVersion >= 2)
                {
                    buf[iPlusPlus(ref loc, FieldByteCountByte)] = dobj.ChargeTime;
                }
                else
                {
                    Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.ChargeTime_v1), 0, buf, iPlusPlus(ref loc, FieldByteCountUshort), FieldByteCountUshort);
                }
                // The version 2 tail is seven single bytes at body offsets 25 through 31, ending
                // the body at 32.
                if (dobj.Header.RecordVersion >= 2)
                {
                    buf[iPlusPlus(ref loc, FieldByteCountByte)] = dobj.Schedule;
                    buf[iPlusPlus(ref loc, FieldByteCountByte)] = dobj.NumErrors;
                    buf[iPlusPlus(ref loc, FieldByteCountByte)] = dobj.Error1;
                    buf[iPlusPlus(ref loc, FieldByteCountByte)] = dobj.Error2;
                    buf[iPlusPlus(ref loc, FieldByteCountByte)] = dobj.NumWarnings;
                    buf[iPlusPlus(ref loc, FieldByteCountByte)] = dobj.Warning1;
                    buf[iPlusPlus(ref loc, FieldByteCountByte)] = dobj.Warning2;
                }
                else
                {
                    // The version 1 tail is eight ushorts at body offsets 24 through 38, ending
                    // the body at 40.
                    Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Phase1StartVoltage), 0, buf, iPlusPlus(ref loc, FieldByteCountUshort), FieldByteCountUshort);
                    Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Phase1EndVoltage), 0, buf, iPlusPlus(ref loc, FieldByteCountUshort), FieldByteCountUshort);
                    Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Phase1Energy), 0, buf, iPlusPlus(ref loc, FieldByteCountUshort), FieldByteCountUshort);
                    Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Phase1Time), 0, buf, iPlusPlus(ref loc, FieldByteCountUshort), FieldByteCountUshort);
                    Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Phase2StartVoltage), 0, buf, iPlusPlus(ref loc, FieldByteCountUshort), FieldByteCountUshort);
                    Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Phase2EndVoltage), 0, buf, iPlusPlus(ref loc, FieldByteCountUshort), FieldByteCountUshort);
                    Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Phase2Energy), 0, buf, iPlusPlus(ref loc, FieldByteCountUshort), FieldByteCountUshort);
                    Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Phase2Time), 0, buf, iPlusPlus(ref loc, FieldByteCountUshort), FieldByteCountUshort);
                }
            }
        }


        /// <summary>
        /// Here offset points at the body, past the already-parsed header. A new object is always
        /// created and returned, even if parsing fails partway.
        /// </summary>
        public static DefibFireEvent FromBinary(StandardHeader header, byte[] buf, int offset, MediaRecord mediaRecord)
        {
            var dobj = new DefibFireEvent();
            var loc = offset;
            try
            {
                // The header must be assigned before TotalByteCount(dobj), because the size is
                // chosen from Header.RecordVersion. If header is null, the length check throws,
                // that exception is recorded, and no fields are read.
                dobj.Header = header;
                // A length mismatch is recorded but does not stop parsing. The fields are still
                // read using the layout chosen by RecordVersion.
                if (dobj.Header.Length != TotalByteCount(dobj))
                {
                    mediaRecord.AddException(new ApplicationException(string.Format("Specified record length ({0}) for {1}, does not match expected length ({2}).",
                        dobj.Header.Length, dobj.DisplayName, TotalByteCount(dobj))));
                }

                // The read order and widths mirror ToBinary exactly, with the same three
                // RecordVersion branches.
                dobj.DeviceEventCode = ConversionUtil.GetUint(buf, iPlusPlus(ref loc, FieldByteCountUint));
                dobj.XidCode = ConversionUtil.GetUint(buf, iPlusPlus(ref loc, FieldByteCountUint));
                dobj.AccessLevel = ConversionUtil.GetUshort(buf, iPlusPlus(ref loc, FieldByteCountUshort));
                dobj.TreatmentSummary = ConversionUtil.GetUshort(buf, iPlusPlus(ref loc, FieldByteCountUshort));
                dobj.ShockCounter = ConversionUtil.GetUshort(buf, iPlusPlus(ref loc, FieldByteCountUshort));
                dobj.Padding = ConversionUtil.GetUshort(buf, iPlusPlus(ref loc, FieldByteCountUshort));
                if (dobj.Header.RecordVersion >= 2)
                {
                    dobj.InitialCurrent = ConversionUtil.GetUshort(buf, iPlusPlus(ref loc, FieldByteCountUshort));
                }
                dobj.SelectedEnergyLevel = ConversionUtil.GetUshort(buf, iPlusPlus(ref loc, FieldByteCountUshort));
                dobj.DeliveredEnergyLevel = ConversionUtil.GetUshort(buf, iPlusPlus(ref loc, FieldByteCountUshort));
                dobj.PatientTti = ConversionUtil.GetUshort(buf, iPlusPlus(ref loc, FieldByteCountUshort));
                if (dobj.Header.RecordVersion >= 2)
                {
                    // A single byte is read directly from the buffer. No conversion is needed.
                    dobj.ChargeTime = buf[iPlusPlus(ref loc, FieldByteCountByte)];
                }
                else
                {
                    dobj.ChargeTime_v1 = ConversionUtil.GetUshort(buf, iPlusPlus(ref loc, FieldByteCountUshort));
                }
                // The tail is chosen by the same RecordVersion test as in ToBinary. Reading the
                // wrong branch would misalign every field after offset 24.
                if (dobj.Header.RecordVersion >= 2)
                {
                    dobj.Schedule      = buf[iPlusPlus(ref loc, FieldByteCountByte)];
                    dobj.NumErrors     = buf[iPlusPlus(ref loc, FieldByteCountByte)];
                    dobj.Error1        = buf[iPlusPlus(ref loc, FieldByteCountByte)];
                    dobj.Error2        = buf[iPlusPlus(ref loc, FieldByteCountByte)];
                    dobj.NumWarnings   = buf[iPlusPlus(ref loc, FieldByteCountByte)];
                    dobj.Warning1      = buf[iPlusPlus(ref loc, FieldByteCountByte)];
                    dobj.Warning2      = buf[iPlusPlus(ref loc, FieldByteCountByte)];
                }
                else
                {
                    dobj.Phase1StartVoltage = ConversionUtil.GetUshort(buf, iPlusPlus(ref loc, FieldByteCountUshort));
                    dobj.Phase1EndVoltage = ConversionUtil.GetUshort(buf, iPlusPlus(ref loc, FieldByteCountUshort));
                    dobj.Phase1Energy = ConversionUtil.GetUshort(buf, iPlusPlus(ref loc, FieldByteCountUshort));
                    dobj.Phase1Time = ConversionUtil.GetUshort(buf, iPlusPlus(ref loc, FieldByteCountUshort));
                    dobj.Phase2StartVoltage = ConversionUtil.GetUshort(buf, iPlusPlus(ref loc, FieldByteCountUshort));
                    dobj.Phase2EndVoltage = ConversionUtil.GetUshort(buf, iPlusPlus(ref loc, FieldByteCountUshort));
                    dobj.Phase2Energy = ConversionUtil.GetUshort(buf, iPlusPlus(ref loc, FieldByteCountUshort));
                    dobj.Phase2Time = ConversionUtil.GetUshort(buf, iPlusPlus(ref loc, FieldByteCountUshort));                    
                }
            }
            catch (Exception ex)
            {
                // An exception, such as the buffer ending early, leaves the remaining fields at
                // their defaults and is attached to mediaRecord.
                mediaRecord.AddException(ex);
            }

            try
            {
                // Attempted even after a parse failure, with its own exception recorded
                // separately. The length passed is the version-dependent body size.
                CopyBuffer(buf, offset, dobj, ByteCount(dobj));
            }
            catch (Exception ex)
            {
                mediaRecord.AddException(ex);
            }

            return dobj;
        }

        /// <summary>
        /// Entry point for a buffer positioned at the header. It parses the header first, so
        /// RecordVersion is known, then parses the body at offset plus the header size against a
        /// fresh passing MediaRecord.
        /// </summary>
        public static DefibFireEvent FromBinary(byte[] buf, int offset)
        {
            var header = StandardHeaderTdrMapper.FromBinary(buf, offset);
            var mediaRecord = new MediaRecord(buf, MediaStatus.Pass, offset);
            return FromBinary(header, buf, offset + StandardHeaderTdrMapper.TotalByteCount(), mediaRecord);
        }

        /// <summary>
        /// Serializes the object first so each descriptor's byte span is cut from the same layout
        /// ToBinary produces for this version.
        /// </summary>
        public static List<BinaryDescriptor> GetBinaryDescriptor(DefibFireEvent dobj)
        {
            var buf = ToBinary(dobj);
            var elapsedTime = dobj.Header.ElapsedTime;

            var list = StandardHeaderTdrMapper.GetBinaryDescriptor(dobj.Header);
            // The body descriptors begin right after the header descriptors. Each iPlusPlus step
            // advances offset by the field width used in ToBinary.
            var offset = BinaryDescriptor.TotalByteCount(list);

            list.Add(BinaryDescriptor.GetDescriptor(TdrTitleEventCode, buf, iPlusPlus(ref offset, FieldByteCountUint), FieldByteCountUint, dobj.DeviceEventCode, elapsedTime));
            list.Add(BinaryDescriptor.GetDescriptor(TdrTitleXidCode, buf, iPlusPlus(ref offset, FieldByteCountUint), FieldByteCountUint, dobj.XidCode, elapsedTime));
            list.Add(BinaryDescriptor.GetDescriptor(TdrTitleAccessLevel, buf, iPlusPlus(ref offset, FieldByteCountUshort), FieldByteCountUshort, dobj.AccessLevel, elapsedTime));
            list.Add(BinaryDescriptor.GetDescriptor(TdrTitleTreatmentSummary, buf, iPlusPlus(ref offset, FieldByteCountUshort), FieldByteCountUshort, dobj.TreatmentSummary, elapsedTime));
            list.Add(BinaryDescriptor.GetDescriptor(TdrTitleShockCounter, buf, iPlusPlus(ref offset, FieldByteCountUshort), FieldByteCountUshort, dobj.ShockCounter, elapsedTime));
            list.Add(BinaryDescriptor.GetDescriptor(TdrTitlePadding, buf, iPlusPlus(ref offset, FieldByteCountUshort), FieldByteCountUshort, dobj.Padding, elapsedTime));
            if (dobj.Header.RecordVersion >= 2)
            {
                // InitialCurrent is shown under the Patient Current title and exists only for
                // version 2 and above.
                list.Add(BinaryDescriptor.GetDescriptor(TdrTitlePatientCurrent, buf, iPlusPlus(ref offset, FieldByteCountUshort), FieldByteCountUshort, dobj.InitialCurrent, elapsedTime));
            }
            list.Add(BinaryDescriptor.GetDescriptor(TdrTitleSelectedEnergyLevel, buf, iPlusPlus(ref offset, FieldByteCountUshort), FieldByteCountUshort, dobj.SelectedEnergyLevel, elapsedTime));
            list.Add(BinaryDescriptor.GetDescriptor(TdrTitleDeliveredEnergyLevel, buf, iPlusPlus(ref offset, FieldByteCountUshort), FieldByteCountUshort, dobj.DeliveredEnergyLevel, elapsedTime));
            list.Add(BinaryDescriptor.GetDescriptor(TdrTitlePatientTti, buf, iPlusPlus(ref offset, FieldByteCountUshort), FieldByteCountUshort, dobj.PatientTti, elapsedTime));
            // Both charge-time widths share one title. Only the span size differs: 1 byte for
            // version 2 and above, 2 bytes before it.
            if (dobj.Header.RecordVersion >= 2)
            {
                list.Add(BinaryDescriptor.GetDescriptor(TdrTitleChargeTime, buf, iPlusPlus(ref offset, FieldByteCountByte), FieldByteCountByte, dobj.ChargeTime, elapsedTime));
            }
            else
            {
                list.Add(BinaryDescriptor.GetDescriptor(TdrTitleChargeTime, buf, iPlusPlus(ref offset, FieldByteCountUshort), FieldByteCountUshort, dobj.ChargeTime_v1, elapsedTime));
            }
            // The same version test as ToBinary chooses between the seven single-byte fields and
            // the eight phase ushorts.
            if (dobj.Header.RecordVersion >= 2)
            {
                list.Add(BinaryDescriptor.GetDescriptor(TdrTitleSchedule, buf, iPlusPlus(ref offset, FieldByteCountByte),
                    FieldByteCountByte, dobj.Schedule, elapsedTime));
                list.Add(BinaryDescriptor.GetDescriptor(TdrTitleNumErrors, buf, iPlusPlus(ref offset, FieldByteCountByte),
                    FieldByteCountByte, dobj.NumErrors, elapsedTime));
                list.Add(BinaryDescriptor.GetDescriptor(TdrTitleError1, buf, iPlusPlus(ref offset, FieldByteCountByte),
                    FieldByteCountByte, dobj.Error1, elapsedTime));
                list.Add(BinaryDescriptor.GetDescriptor(TdrTitleError2, buf, iPlusPlus(ref offset, FieldByteCountByte),
                    FieldByteCountByte, dobj.Error2, elapsedTime));
                list.Add(BinaryDescriptor.GetDescriptor(TdrTitleNumWarnings, buf, iPlusPlus(ref offset, FieldByteCountByte),
                    FieldByteCountByte, dobj.NumWarnings, elapsedTime));
                list.Add(BinaryDescriptor.GetDescriptor(TdrTitleWarning1, buf, iPlusPlus(ref offset, FieldByteCountByte),
                    FieldByteCountByte, dobj.Warning1, elapsedTime));
                list.Add(BinaryDescriptor.GetDescriptor(TdrTitleWarning2, buf, iPlusPlus(ref offset, FieldByteCountByte),
                    FieldByteCountByte, dobj.Warning2, elapsedTime));
            }
            else
            {
                list.Add(BinaryDescriptor.GetDescriptor(TdrTitlePhase1StartVoltage, buf, iPlusPlus(ref offset, FieldByteCountUshort), FieldByteCountUshort, dobj.Phase1StartVoltage, elapsedTime));
                list.Add(BinaryDescriptor.GetDescriptor(TdrTitlePhase1EndVoltage, buf, iPlusPlus(ref offset, FieldByteCountUshort), FieldByteCountUshort, dobj.Phase1EndVoltage, elapsedTime));
                list.Add(BinaryDescriptor.GetDescriptor(TdrTitlePhase1Energy, buf, iPlusPlus(ref offset, FieldByteCountUshort), FieldByteCountUshort, dobj.Phase1Energy, elapsedTime));
                list.Add(BinaryDescriptor.GetDescriptor(TdrTitlePhase1Time, buf, iPlusPlus(ref offset, FieldByteCountUshort), FieldByteCountUshort, dobj.Phase1Time, elapsedTime));
                list.Add(BinaryDescriptor.GetDescriptor(TdrTitlePhase2StartVoltage, buf, iPlusPlus(ref offset, FieldByteCountUshort), FieldByteCountUshort, dobj.Phase2StartVoltage, elapsedTime));
                list.Add(BinaryDescriptor.GetDescriptor(TdrTitlePhase2EndVoltage, buf, iPlusPlus(ref offset, FieldByteCountUshort), FieldByteCountUshort, dobj.Phase2EndVoltage, elapsedTime));
                list.Add(BinaryDescriptor.GetDescriptor(TdrTitlePhase2Energy, buf, iPlusPlus(ref offset, FieldByteCountUshort), FieldByteCountUshort, dobj.Phase2Energy, elapsedTime));
                list.Add(BinaryDescriptor.GetDescriptor(TdrTitlePhase2Time, buf, iPlusPlus(ref offset, FieldByteCountUshort), FieldByteCountUshort, dobj.Phase2Time, elapsedTime));
            }
            return list;
        }

        /// <summary>
        /// Full record size, header plus the body size that ByteCount picks from the header's
        /// version.
        /// </summary>
        public static int TotalByteCount(DefibFireEvent dobj)
        {
            return StandardHeaderTdrMapper.TotalByteCount() + ByteCount(dobj);
        }

        /// <summary>
        /// Only a RecordVersion equal to 2 selects the 32-byte body. Every other value, including
        /// 0, 1 and anything above 2, selects 40. The object's Header must not be null.
        /// </summary>
        public static int ByteCount(DefibFireEvent dobj)
        {
           var byteCount = 0;
            var recordVersion = dobj.Header.RecordVersion;
            if (recordVersion == 2)
            {
               byteCount = ByteCount_v2;
            }
            else
            {
                byteCount = ByteCount_v1;
            }
            return byteCount;
        }
    }
}
