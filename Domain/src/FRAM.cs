/*
 * Describes a directory of up to 200 fixed-size slots: an offset and a preamble per slot, plus a
 * record count, a free-space position and a CRC.
 */
using System;

namespace Domain
{
    public class FRAM : DomainDataRecord
    {
        public const UInt16 CurrentRecordVersion = 1;
        public const UInt16 MAX_FRAM_RECORDS = 200;
        /// <summary>
        /// 200 * 2 + 8 = 408; FRAM_RECORD_START, 816, equals twice this.
        /// </summary>
        public const UInt16 FRAM_RECORD_DIR_SIZE = MAX_FRAM_RECORDS * 2 + 8;
        public const UInt16 FRAM_RECORD_START = 816;


        public UInt16 RecordVersion
        {
            get;
            set;
        }

        public UInt16 RecordCount
        {
            get;
            set;
        }

        /// <summary>
        /// Both arrays are created with MAX_FRAM_RECORDS entries regardless of RecordCount; struct
        /// slots that are not filled stay zeroed.
        /// </summary>
        public UInt16[] FRAMRecordOffset = new UInt16[MAX_FRAM_RECORDS];

        public FRAMRecordPreambleStruct[] FRAMRecordPreambles = new FRAMRecordPreambleStruct[MAX_FRAM_RECORDS];

        public UInt16 StartOfOpenSpace
        {
            get;
            set;
        }

        public Int16 CRC
        {
            get;
            set;
        }


        public FRAM()
        {
        }


        public struct FRAMRecordPreambleStruct
        {
            public UInt16 RecordID;
            public Byte ParameterCount;
            public Byte DataSetCount;
            public UInt16 DataSetSize;
            public Int16 CRC;
        }
    }
}
