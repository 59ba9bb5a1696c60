/*
 * Shared base for the record mappers. It holds field-width constants, the iPlusPlus cursor used to
 * walk buffers field by field, default waveform hooks that waveform mappers hide with their own
 * static methods, and CopyBuffer, which keeps a record's raw bytes in OriginalBinary after
 * parsing.
 */
using System;
using Domain;

namespace TdrDomain
{
    public class TdrBase
    {
        public const string TdrTitleXidCode = "XID Code";

        /// <summary>
        /// Byte widths of the fixed-size fields.
        /// </summary>
        public const int ByteCountUint16 = 2;
        public const int ByteCountUint32 = 4;
        protected const int FieldByteCountByte = 1;
        protected const int FieldByteCountUshort = ByteCountUint16;
        protected const int FieldByteCountUint = ByteCountUint32;

        /// <summary>
        /// Works like a post-increment by a field width. With val 10 and increment 2 it returns 10
        /// and leaves val at 12, so each field is read at its start and the next field follows on.
        /// </summary>
        protected static int iPlusPlus(ref int val, int increment)
        {
            int temp = val;
            val += increment;
            return temp;
        }

        public TdrBase()
        {
        }

        /// <summary>
        /// These are defaults for records without waveforms. Being static, they are hidden, not
        /// overridden, by same-named methods in derived mappers, so the class name used in the call
        /// picks the version.
        /// </summary>
        public static int[] GetWaveformOffsets(DomainBase dobj)
        {
            return null;
        }

        public static int GetWaveformByteIncrement(DomainBase dobj)
        {
            return 0;
        }

        /// <summary>
        /// OriginalBinary is replaced before any copy, so on a short buffer it still holds the
        /// available bytes, with the rest left zero, when the exception is thrown. The message
        /// takes the version from the record's own header or its container's header, or leaves it
        /// out.
        /// </summary>
        protected static void CopyBuffer(byte[] buf, int offset, DomainBase dobj, int recordLength)
        {
            dobj.OriginalBinary = new byte[recordLength];

            if ((buf.Length - offset) >= dobj.OriginalBinary.Length)
            {
                // If the data buffer is larger than our allocation, copy just what we have space for.
                System.Buffer.BlockCopy(buf, offset, dobj.OriginalBinary, 0, dobj.OriginalBinary.Length);
            }
            else
            {
                // We should only get here if version of the media object being processed is out of sync with the
                // media object it was expecting.  We can only use what is available.
                System.Buffer.BlockCopy(buf, offset, dobj.OriginalBinary, 0, (buf.Length - offset));

                if (dobj is DomainDataRecord)
                {
                    throw new ApplicationException(String.Format(
                        "The input buffer size ({0}) for the {1} record (version {2}) is less then the expected size ({3}). Missing data fields will be set to zero and invalidated.  Available data fields may be incorrect.",
                        buf.Length - offset,
                        dobj.DisplayName,
                        (dobj as DomainDataRecord).Header.RecordVersion,
                        dobj.OriginalBinary.Length));
                }
                else if (dobj.Container != null)
                {
                    throw new ApplicationException(String.Format(
                        "The input buffer size ({0}) for the {1} record (version {2}) is less then the expected size ({3}). Missing data fields will be set to zero and invalidated.  Available data fields may be incorrect.",
                        buf.Length - offset,
                        dobj.DisplayName,
                        dobj.Container.Header.RecordVersion,
                        dobj.OriginalBinary.Length));
                }
                else
                {
                    throw new ApplicationException(String.Format(
                        "The input buffer size ({0}) for the {1} record is less then the expected size ({2}). Missing data fields will be set to zero and invalidated.  Available data fields may be incorrect.",
                        buf.Length - offset,
                        dobj.DisplayName,
                        dobj.OriginalBinary.Length));
                }
            }
        }
    }
}
