/*
 * Decodes a 20-byte link header from a buffer into a status word, a CRC, a length and three
 * pointers, read at offsets 0, 2, 4, 8, 12 and 16. Status bits are active-low: each written flag
 * is true when its bit is clear. A status of 0xFFFF therefore leaves every flag false and
 * RecordNotWritten true.
 */
using System;

namespace Domain
{
    public class PreambleLink
    {
        public const int LinkSize = 20;
        public const UInt32 PointerEndOfData = 0xffffffff;
        const UInt16 StatusBackwardPtrWritten = 0x0001;
        const UInt16 StatusPayloadWritten = 0x0002;
        const UInt16 StatusForwardPtr1Written = 0x0004;
        const UInt16 StatusForwardPtr2Written = 0x0008;
        const UInt16 StatusPartitionWrapAround = 0x0010;
        const UInt16 StatusRecordNotWritten = 0xffff;
        public UInt16 Status { get; set; } 
        public UInt16 Crc { get; set; }     
        public UInt32 Length { get; set; }
        public UInt32 BackwardPointer { get; set; }
        public UInt32 ForwardPointer1 { get; set; }
        public UInt32 ForwardPointer2 { get; set; }

        public PreambleLink(byte[] buffer)
        {
            Status = ConversionUtil.GetUshort( buffer, 0 );
            Crc = ConversionUtil.GetUshort( buffer, 2 );
            Length = ConversionUtil.GetUint(buffer, 4);
            BackwardPointer = ConversionUtil.GetUint( buffer, 8 );
            ForwardPointer1 = ConversionUtil.GetUint( buffer, 12 );
            ForwardPointer2 = ConversionUtil.GetUint( buffer, 16 );
        }

        public bool BackwardPointerWritten
        {
            get { return ( Status & StatusBackwardPtrWritten ) == 0; }
        }

        public bool PayloadWritten
        {
            get { return ( Status & StatusPayloadWritten ) == 0; }
        }

        public bool ForwardPtr1Written
        {
            get { return ( Status & StatusForwardPtr1Written ) == 0; }
        }

        public bool ForwardPtr2Written
        {
            get { return ( Status & StatusForwardPtr2Written ) == 0; }
        }

        public UInt32 ForwardPointer
        {
            get
            {
                // Prefers ForwardPointer1, then ForwardPointer2, then PointerEndOfData. Example:
                // Status 0xFFFB clears bit 2 and yields ForwardPointer1; 0xFFF7 clears only bit 3
                // and yields ForwardPointer2; 0xFFFF yields 0xFFFFFFFF.
                return ForwardPtr1Written ? ForwardPointer1 : ForwardPtr2Written ? ForwardPointer2 : PointerEndOfData;
            }
        }

        public bool PartitionWrapAround
        {
            get { return ( Status & StatusPartitionWrapAround ) == 0; }
        }

        public bool RecordNotWritten
        {
            // True only when all 16 status bits are set; clearing any single bit makes it false.
            get { return ( Status & StatusRecordNotWritten ) == StatusRecordNotWritten; }
        }

     }
}
