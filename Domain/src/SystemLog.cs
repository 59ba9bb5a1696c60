/*
 * Holds one system log entry: the task, an error code with two data words, the source file and
 * line, two debug bytes and a packed software version. Two sets of helper properties view parts of
 * those packed integers: four byte properties over SoftwareVersionNumber and two 16-bit halves
 * over ErrorCode. Each helper converts the integer to a byte array with ConversionUtil.GetBytes
 * and reads or overwrites its slice. When setting, it rebuilds the integer with
 * ConversionUtil.GetUint from offset 0.
 */
using System;

namespace Domain
{
    public class SystemLog : DomainDataRecord
    {
        /// <summary>
        /// Version 2 for this record type, unlike the 1 used by the other record classes shown.
        /// </summary>
        public const UInt16 CurrentRecordVersion = 2;

        [RequiredMember]
        public String TaskOfExecution
        {
            get;
            set;
        }


        [RequiredMember]
        public UInt32 ErrorCode
        {
            get;
            set;
        }

        [RequiredMember]
        public UInt32 ErrorData1
        {
            get;
            set;
        }

        [RequiredMember]
        public UInt32 ErrorData2
        {
            get;
            set;
        }

        [RequiredMember]
        public String File
        {
            get;
            set;
        }

        [RequiredMember]
        public UInt16 Line
        {
            get;
            set;
        }

        [RequiredMember]
        public Byte Debug1
        {
            get;
            set;
        }

        [RequiredMember]
        public Byte Debug2
        {
            get;
            set;
        }

        [RequiredMember]
        public UInt32 SoftwareVersionNumber
        {
            get;
            set;
        }


        public SystemLog()
        {
        }


        public Byte SoftwareVersionMajor
        {
            get
            {
                Byte[] bArray = ConversionUtil.GetBytes(this.SoftwareVersionNumber);
                // Byte index 0 of the array from ConversionUtil.GetBytes; which end of the number
                // that is depends on that helper's byte order.
                return bArray[0];
            }
            set
            {
                // Read-modify-write: only index 0 changes, so the other three version bytes
                // survive. The Minor, Revision and Build setters follow the same pattern at
                // indices 1, 2 and 3.
                Byte[] bArray = ConversionUtil.GetBytes(this.SoftwareVersionNumber);
                bArray[0] = value;
                SoftwareVersionNumber = ConversionUtil.GetUint(bArray, 0);
            }
        }

        public Byte SoftwareVersionMinor
        {
            get
            {
                Byte[] bArray = ConversionUtil.GetBytes(this.SoftwareVersionNumber);
                return bArray[1];
            }
            set
            {
                Byte[] bArray = ConversionUtil.GetBytes(this.SoftwareVersionNumber);
                bArray[1] = value;
                SoftwareVersionNumber = ConversionUtil.GetUint(bArray, 0);
            }
        }

        public Byte SoftwareVersionRevision
        {
            get
            {
                Byte[] bArray = ConversionUtil.GetBytes(this.SoftwareVersionNumber);
                return bArray[2];
            }
            set
            {
                Byte[] bArray = ConversionUtil.GetBytes(this.SoftwareVersionNumber);
                bArray[2] = value;
                SoftwareVersionNumber = ConversionUtil.GetUint(bArray, 0);
            }
        }

        public Byte SoftwareVersionBuild
        {
            get
            {
                Byte[] bArray = ConversionUtil.GetBytes(this.SoftwareVersionNumber);
                return bArray[3];
            }
            set
            {
                Byte[] bArray = ConversionUtil.GetBytes(this.SoftwareVersionNumber);
                bArray[3] = value;
                SoftwareVersionNumber = ConversionUtil.GetUint(bArray, 0);
            }
        }

        public UInt16 ErrorCodeValue
        {
            get
            {
                // Reads the UInt16 made from bytes 0 and 1 of ErrorCode's byte array;
                // ErrorCodeCategory reads bytes 2 and 3, so the two never overlap.
                Byte[] bArray = ConversionUtil.GetBytes(this.ErrorCode);
                return (ConversionUtil.GetUshort(bArray, 0));
            }
            set
            {
                // Copies the two bytes of value into positions 0 and 1, leaving category bytes 2
                // and 3 of ErrorCode unchanged.
                Byte[] bErrCode = ConversionUtil.GetBytes(this.ErrorCode);
                Byte[] bValue = ConversionUtil.GetBytes(value);
                bErrCode[0] = bValue[0];
                bErrCode[1] = bValue[1];
                this.ErrorCode = ConversionUtil.GetUint(bErrCode, 0);
            }
        }

        public UInt16 ErrorCodeCategory
        {
            get
            {
                Byte[] bArray = ConversionUtil.GetBytes(this.ErrorCode);
                return (ConversionUtil.GetUshort(bArray, 2));
            }
            set
            {
                // Same splice at positions 2 and 3; for example, setting the category leaves a
                // previously set ErrorCodeValue intact.
                Byte[] bErrCode = ConversionUtil.GetBytes(this.ErrorCode);
                Byte[] bValue = ConversionUtil.GetBytes(value);
                bErrCode[2] = bValue[0];
                bErrCode[3] = bValue[1];
                this.ErrorCode = ConversionUtil.GetUint(bErrCode, 0);
            }
        }

    }
}
