/*
 * Converts a NoBreath record to and from binary: a standard header followed by a fixed 52-byte
 * body of event codes, access and treatment values, and last, alarm and resume breath readings.
 * ToBinary sizes a buffer with TotalByteCount, writes the header through StandardHeaderTdrMapper
 * and then writes the body fields in a fixed order. FromBinary reads the same fields back in the
 * same order, so ToBinary, FromBinary and GetBinaryDescriptor must keep identical field lists and
 * widths. Exceptions raised while reading the body are added to the MediaRecord instead of being
 * thrown, and the object is still returned. Body size comes from ByteCount, which switches on the
 * header's RecordVersion.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Domain;

// Custom namespace manually set
namespace TdrDomain
{
    public class NoBreathTdrMapper : TdrBase
    {
        #region Publics

        //----------------------------------------------------------------------------
        // Constants
        //----------------------------------------------------------------------------

        public const int ByteCount_v1 =  52;

        //----------------------------------------------------------------------------
        // Public Data Item Titles
        //----------------------------------------------------------------------------
 
        public const string TdrTitleDeviceEventCode           = "Device Event Code";
        /// <summary>
        /// These titles label the descriptors built in GetBinaryDescriptor, one for each body
        /// field.
        /// </summary>
        public const string TdrTitleAccessLevel               = "Access Level";
        public const string TdrTitleTreatmentSummary          = "Treatment Summary";

        public const string TdrTitleLastBreathTime            = "Last Breath Time";
        public const string TdrTitleLastBreathTimeValid       = "Last Breath Time Valid";
        public const string TdrTitleLastBreathHrValue         = "Last Breath HR Value";
        public const string TdrTitleLastBreathHrRange         = "Last Breath HR Range";
        public const string TdrTitleLastBreathSpo2Value       = "Last Breath SPO2 Value";
        public const string TdrTitleLastBreathSpo2Range       = "Last Breath SPO2 Range";

        public const string TdrTitleAlarmBreathTime           = "Alarm Breath Time";
        public const string TdrTitleAlarmBreathHrValue        = "Alarm Breath HR Value";
        public const string TdrTitleAlarmBreathHrRange        = "AlarmB reath HR Range";
        public const string TdrTitleAlarmBreathSpo2Value      = "Alarm Breath SPO2 Value";
        public const string TdrTitleAlarmBreathSpo2Range      = "Alarm Breath SPO2 Range";

        public const string TdrTitleResumeBreathTime          = "Resume Breath Time";
        public const string TdrTitleResumeBreathHrValue       = "Resume Breath HR Value";
        public const string TdrTitleResumeBreathHrRange       = "Resume Breath HR Range";
        public const string TdrTitleResumeBreathSpo2Value     = "Resume Breath SPO2 Value";
        public const string TdrTitleResumeBreathSpo2Range     = "Resume Breath SPO2 Range";


        //---------------------------------------------------------------------------
        // NoBreath
        //---------------------------------------------------------------------------

        public static byte[] ToBinary(NoBreath dobj)
        {
            // The array holds exactly one record, header plus 52 body bytes, and the record is
            // written at offset 0.
            byte[] buf = new byte[TotalByteCount(dobj)];
            ToBinary(dobj, ref buf, 0);
            return buf;
        }

        /// <summary>
        /// Writes one record starting at offset, so buf must already have TotalByteCount(dobj)
        /// bytes free from that position; the body follows directly after the header.
        /// </summary>
        public static void ToBinary(NoBreath dobj, ref byte[] buf, int offset)
        {
            // Standard Header
            StandardHeaderTdrMapper.ToBinary(dobj.Header, ref buf, offset);
            // After the header is written, its first four bytes are replaced with this mapper's
            // computed total size, so the stored size always equals header size plus ByteCount for
            // the record's version.
            Buffer.BlockCopy(ConversionUtil.GetBytes(NoBreathTdrMapper.TotalByteCount(dobj)), 0, buf, offset, sizeof(UInt32));

            // Body fields start immediately after the fixed-size standard header.
            int passingOffset = offset + StandardHeaderTdrMapper.TotalByteCount();

            // When the object still carries the body bytes it was read from, those bytes are
            // copied unchanged and the properties are not serialized, so edits made to the
            // properties do not reach the output in that case.
            if (dobj.OriginalBinary != null)
            {
                Buffer.BlockCopy(dobj.OriginalBinary, 0, buf, iPlusPlus(ref passingOffset, dobj.OriginalBinary.Length), dobj.OriginalBinary.Length);
                return;
            }

            // Field widths in order are 4+4, 2+2, then 4+4+2+2+2+2 for last breath, 4+2+2+2+2 for
            // alarm and 4+2+2+2+2 for resume, giving 8+4+16+12+12 = 52, which equals ByteCount_v1;
            // adding, removing or resizing a field means changing ByteCount_v1, FromBinary and
            // GetBinaryDescriptor to match.
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.DeviceEventCode),       0, buf, iPlusPlus(ref passingOffset, 4), 4);
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.XidCode),               0, buf, iPlusPlus(ref passingOffset, 4), 4);

            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.AccessLevel),           0, buf, iPlusPlus(ref passingOffset, 2), 2);
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.TreatmentSummary),      0, buf, iPlusPlus(ref passingOffset, 2), 2);

            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.LastBreathTime),        0, buf, iPlusPlus(ref passingOffset, 4), 4);
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.LastBreathTimeValid),   0, buf, iPlusPlus(ref passingOffset, 4), 4);
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.LastBreathHrValue),     0, buf, iPlusPlus(ref passingOffset, 2), 2);
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.LastBreathHrRange),     0, buf, iPlusPlus(ref passingOffset, 2), 2);
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.LastBreathSpo2Value),   0, buf, iPlusPlus(ref passingOffset, 2), 2);
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.LastBreathSpo2Range),   0, buf, iPlusPlus(ref passingOffset, 2), 2);

            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.AlarmBreathTime),       0, buf, iPlusPlus(ref passingOffset, 4), 4);
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.AlarmBreathHrValue),    0, buf, iPlusPlus(ref passingOffset, 2), 2);
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.AlarmBreathHrRange),    0, buf, iPlusPlus(ref passingOffset, 2), 2);
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.AlarmBreathSpo2Value),  0, buf, iPlusPlus(ref passingOffset, 2), 2);
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.AlarmBreathSpo2Range),  0, buf, iPlusPlus(ref passingOffset, 2), 2);

            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.ResumeBreathTime),      0, buf, iPlusPlus(ref passingOffset, 4), 4);
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.ResumeBreathHrValue),   0, buf, iPlusPlus(ref passingOffset, 2), 2);
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.ResumeBreathHrRange),   0, buf, iPlusPlus(ref passingOffset, 2), 2);
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.ResumeBreathSpo2Value), 0, buf, iPlusPlus(ref passingOffset, 2), 2);
            Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.ResumeBreathSpo2Range), 0, buf, iPlusPlus(ref passingOffset, 2), 2);
        }

        /// <summary>
        /// Reads the body of a record whose header is already parsed; offset must point at the
        /// first body byte just past the header, which is how the two-argument overload calls it.
        /// </summary>
        public static NoBreath FromBinary(StandardHeader header, byte[] buf, int offset, MediaRecord mediaRecord)
        {
            NoBreath dobj = new NoBreath();
            try
            {
                int passingOffset = offset;

                // The header has to be set before the length check, because TotalByteCount reads
                // its RecordVersion to choose the body size.
                dobj.Header = header;

                // A mismatch is only recorded: parsing continues and reads the 52-byte layout no
                // matter what length the header states.
                if (dobj.Header.Length != TotalByteCount(dobj))
                {
                    mediaRecord.AddException(new ApplicationException(
                        String.Format("Specified record length ({0}) for {1}, does not match expected length ({2}).", 
                        dobj.Header.Length, dobj.DisplayName, TotalByteCount(dobj))));
                }

                // Fields are read in the same order and widths as ToBinary writes them; the
                // heart-rate and SpO2 values and ranges use GetShort, while the codes, levels and
                // times use GetUint or GetUshort.
                dobj.DeviceEventCode          = ConversionUtil.GetUint(buf,  iPlusPlus(ref passingOffset, 4));
                dobj.XidCode                  = ConversionUtil.GetUint(buf,  iPlusPlus(ref passingOffset, 4));

                dobj.AccessLevel              = ConversionUtil.GetUshort(buf, iPlusPlus(ref passingOffset, 2));
                dobj.TreatmentSummary         = ConversionUtil.GetUshort(buf, iPlusPlus(ref passingOffset, 2));

                dobj.LastBreathTime           = ConversionUtil.GetUint(buf,   iPlusPlus(ref passingOffset, 4));
                dobj.LastBreathTimeValid      = ConversionUtil.GetUint(buf,   iPlusPlus(ref passingOffset, 4));
                dobj.LastBreathHrValue        = ConversionUtil.GetShort(buf,  iPlusPlus(ref passingOffset, 2));
                dobj.LastBreathHrRange        = ConversionUtil.GetShort(buf,  iPlusPlus(ref passingOffset, 2));
                dobj.LastBreathSpo2Value      = ConversionUtil.GetShort(buf,  iPlusPlus(ref passingOffset, 2));
                dobj.LastBreathSpo2Range      = ConversionUtil.GetShort(buf,  iPlusPlus(ref passingOffset, 2));

                dobj.AlarmBreathTime          = ConversionUtil.GetUint(buf,   iPlusPlus(ref passingOffset, 4));
                dobj.AlarmBreathHrValue       = ConversionUtil.GetShort(buf,  iPlusPlus(ref passingOffset, 2));
                dobj.AlarmBreathHrRange       = ConversionUtil.GetShort(buf,  iPlusPlus(ref passingOffset, 2));
                dobj.AlarmBreathSpo2Value     = ConversionUtil.GetShort(buf,  iPlusPlus(ref passingOffset, 2));
                dobj.AlarmBreathSpo2Range     = ConversionUtil.GetShort(buf,  iPlusPlus(ref passingOffset, 2));

                dobj.ResumeBreathTime         = ConversionUtil.GetUint(buf,   iPlusPlus(ref passingOffset, 4));
                dobj.ResumeBreathHrValue      = ConversionUtil.GetShort(buf,  iPlusPlus(ref passingOffset, 2));
                dobj.ResumeBreathHrRange      = ConversionUtil.GetShort(buf,  iPlusPlus(ref passingOffset, 2));
                dobj.ResumeBreathSpo2Value    = ConversionUtil.GetShort(buf,  iPlusPlus(ref passingOffset, 2));
                dobj.ResumeBreathSpo2Range    = ConversionUtil.GetShort(buf,  iPlusPlus(ref passingOffset, 2));

            }
            catch (Exception ex)
            {
                // Any exception while reading is stored in mediaRecord; fields assigned before it
                // keep their values and the rest keep whatever the new NoBreath started with.
                mediaRecord.AddException(ex);
            }

            // Catch copy buffer exceptions in case of incomplete data in DOBJ
            // Exception does not bubble down or match standard methodology
            // of catching exceptions in this try-catch block
            try
            {
                // This runs in its own try so it is still attempted after a read failure; it is
                // given the body start and the 52-byte body size, not the header.
                TdrBase.CopyBuffer(buf, offset, dobj, ByteCount(dobj));
            }
            catch (Exception ex)
            {
                mediaRecord.AddException(ex);
            }

            // The object is returned whether or not errors were recorded.
            return dobj;
        }

        /// <summary>
        /// Parses a whole record from its header onward: the header is read at offset and the body
        /// at offset plus the header size.
        /// </summary>
        public static NoBreath FromBinary(byte[] buf, int offset)
        {
            StandardHeader header = StandardHeaderTdrMapper.FromBinary(buf, offset);
            // Body errors are collected in a new MediaRecord with status Unknown, built over the
            // same buffer and offset.
            MediaRecord    mr     = new MediaRecord(buf, MediaStatus.Unknown, offset);

            int passingOffset = offset + StandardHeaderTdrMapper.TotalByteCount();
            return FromBinary(header, buf, passingOffset, mr);
        }

        public static List<BinaryDescriptor> GetBinaryDescriptor(NoBreath dobj)
        {
            // Serializing first gives a buffer laid out exactly as ToBinary writes it, so each
            // descriptor can refer to its bytes there.
            byte[] buf      = ToBinary(dobj);
            // The header's ElapsedTime is passed as the uid of every body descriptor.
            uint   duid     = dobj.Header.ElapsedTime;

            List<BinaryDescriptor> list        = StandardHeaderTdrMapper.GetBinaryDescriptor(dobj.Header);
            // Body descriptors start at the byte count covered by the header descriptors, and
            // startAt moves on by the width passed for each field, following the same 52-byte
            // layout as ToBinary.
            int                    startAt     = BinaryDescriptor.TotalByteCount(list);

            // Add data items to the list
            list.Add(BinaryDescriptor.GetDescriptor(TdrTitleDeviceEventCode,         buf, iPlusPlus(ref startAt,  4), 4, dobj.DeviceEventCode, duid));
            list.Add(BinaryDescriptor.GetDescriptor(TdrTitleXidCode,                 buf, iPlusPlus(ref startAt,  4), 4, dobj.XidCode, duid));

            list.Add(BinaryDescriptor.GetDescriptor(TdrTitleAccessLevel,             buf, iPlusPlus(ref startAt,  2), 2, dobj.AccessLevel, duid));
            list.Add(BinaryDescriptor.GetDescriptor(TdrTitleTreatmentSummary,        buf, iPlusPlus(ref startAt,  2), 2, dobj.TreatmentSummary, duid));

            list.Add(BinaryDescriptor.GetDescriptor(TdrTitleLastBreathTime,          buf, iPlusPlus(ref startAt,  4), 4, dobj.LastBreathTime, duid));
            list.Add(BinaryDescriptor.GetDescriptor(TdrTitleLastBreathTimeValid,     buf, iPlusPlus(ref startAt,  4), 4, dobj.LastBreathTimeValid, duid));
            list.Add(BinaryDescriptor.GetDescriptor(TdrTitleLastBreathHrValue,       buf, iPlusPlus(ref startAt,  2), 2, dobj.LastBreathHrValue, duid));
            list.Add(BinaryDescriptor.GetDescriptor(TdrTitleLastBreathHrRange,       buf, iPlusPlus(ref startAt,  2), 2, dobj.LastBreathHrRange, duid));
            list.Add(BinaryDescriptor.GetDescriptor(TdrTitleLastBreathSpo2Value,     buf, iPlusPlus(ref startAt,  2), 2, dobj.LastBreathSpo2Value, duid));
            list.Add(BinaryDescriptor.GetDescriptor(TdrTitleLastBreathSpo2Range,     buf, iPlusPlus(ref startAt,  2), 2, dobj.LastBreathSpo2Range, duid));

            list.Add(BinaryDescriptor.GetDescriptor(TdrTitleAlarmBreathTime,         buf, iPlusPlus(ref startAt,  4), 4, dobj.AlarmBreathTime, duid));
            list.Add(BinaryDescriptor.GetDescriptor(TdrTitleAlarmBreathHrValue,      buf, iPlusPlus(ref startAt,  2), 2, dobj.AlarmBreathHrValue, duid));
            list.Add(BinaryDescriptor.GetDescriptor(TdrTitleAlarmBreathHrRange,      buf, iPlusPlus(ref startAt,  2), 2, dobj.AlarmBreathHrRange, duid));
            list.Add(BinaryDescriptor.GetDescriptor(TdrTitleAlarmBreathSpo2Value,    buf, iPlusPlus(ref startAt,  2), 2, dobj.AlarmBreathSpo2Value, duid));
            list.Add(BinaryDescriptor.GetDescriptor(TdrTitleAlarmBreathSpo2Range,    buf, iPlusPlus(ref startAt,  2), 2, dobj.AlarmBreathSpo2Range, duid));

            list.Add(BinaryDescriptor.GetDescriptor(TdrTitleResumeBreathTime,        buf, iPlusPlus(ref startAt,  4), 4, dobj.ResumeBreathTime, duid));
            list.Add(BinaryDescriptor.GetDescriptor(TdrTitleResumeBreathHrValue,     buf, iPlusPlus(ref startAt,  2), 2, dobj.ResumeBreathHrValue, duid));
            list.Add(BinaryDescriptor.GetDescriptor(TdrTitleResumeBreathHrRange,     buf, iPlusPlus(ref startAt,  2), 2, dobj.ResumeBreathHrRange, duid));
            list.Add(BinaryDescriptor.GetDescriptor(TdrTitleResumeBreathSpo2Value,   buf, iPlusPlus(ref startAt,  2), 2, dobj.ResumeBreathSpo2Value, duid));
            list.Add(BinaryDescriptor.GetDescriptor(TdrTitleResumeBreathSpo2Range,   buf, iPlusPlus(ref startAt,  2), 2, dobj.ResumeBreathSpo2Range, duid));

            return list;
        }

        public static int TotalByteCount(NoBreath dobj)
        {
            // Whole record size is the fixed header size plus the body size, for example header
            // size + 52 for version 1.
            return StandardHeaderTdrMapper.TotalByteCount() + NoBreathTdrMapper.ByteCount(dobj);
        }

        public static int ByteCount(NoBreath dobj)
        {
            int byteCount = 0;

            // The header's RecordVersion picks the body size; version 1 and every other value both
            // give 52, so unknown versions are handled the same way as version 1.
            ushort version = dobj.Header.RecordVersion;

            switch (version)
            {
                case 1:
                {
                    byteCount = ByteCount_v1;
                }
                break;


                default:
                {
                    byteCount = ByteCount_v1;
                }
                break;
            }

            return byteCount;
        }
        #endregion
    }
}
