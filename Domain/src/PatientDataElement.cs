/*
 * Patient demographics element owned by a DomainDataRecord. PatientFlags packs four fields into
 * one UInt16: gender in bits 0-1, height unit in bit 2, weight unit in bit 3 and patient mode in
 * bits 4-5. Each property reads its field by masking and writes it by clearing the field with the
 * complement mask, then OR-ing in the new value. Static helpers map patient mode bytes to and from
 * enum names.
 */
using System;

namespace Domain
{
    public class PatientDataElement : DomainBase
    {
        public const UInt16 CurrentRecordVersion = 3;

        const UInt16 GenderBits = 0x0003;        // Bits 0 and 1
        /// <summary>
        /// Each complement mask clears just its own field, so setting one field leaves the other
        /// bits unchanged.
        /// </summary>
        const UInt16 GenderBitsComp = unchecked((UInt16) ~GenderBits);
        const UInt16 HeightBit = 0x0004;         // Bit 2
        const UInt16 HeightBitComp = unchecked((UInt16) ~HeightBit);
        const UInt16 WeightBit = 0x0008;        // Bit 3
        const UInt16 WeightBitComp = unchecked((UInt16) ~WeightBit);
        const UInt16 PatientModeBits = 0x0030;   // Bits 4 and 5
        const UInt16 PatientModeBitsComp = unchecked((UInt16)~PatientModeBits);

        public PatientDataElement(DomainDataRecord container)
        {
            Container = container;
        }
        /// <summary>
        /// These four values are the full range of the two gender bits.
        /// </summary>
        public const UInt32 GenderMale = 0;
        public const UInt32 GenderFemale = 1;
        public const UInt32 GenderOther = 2;
        public const UInt32 GenderUnknown = 3;
        

        [RequiredMember]
        public String PatientId { get; set; }

        [RequiredMember]
        public String LastName{ get; set; }

        [RequiredMember]
        public String FirstName { get; set; }

        [RequiredMember]
        public String MiddleName { get; set; }

        [RequiredMember]
        public UInt16 Age { get; set; }

        [RequiredMember]
        public UInt16 Height { get; set; }

        [RequiredMember]
        public UInt16 Weight { get; set; }

        [RequiredMember]
        public String RoomNumber { get; set; }

        public UInt16 PatientFlags { get; set; }

        public UInt32 Padding { get; set; }

        public enum PatientModeEnum
        {         
            Adult = 0,
            Pediatric,
            Neonate,
            Invalid,
            Unknown = 99}; 

        public UInt16 Gender
        {
            get
            {
                return (ushort)(PatientFlags & GenderBits);
            }
            set
            {
                // The value is OR-ed in unmasked, so callers must pass 0-3; for example 4 would
                // also set the height bit.
                PatientFlags = (ushort)((PatientFlags & GenderBitsComp) | value);
            }
        }

        [RequiredMember]
        public String GenderName
        {
            get { return PatientGenderDisplay(Gender); }
        }

        [RequiredMember]
        public String HeightUnits
        {
            get
            {
                // A clear bit 2 means inches and a set bit means centimetres.
                if (0 == (PatientFlags & HeightBit))
                {
                    return "in";
                }
                else
                {
                    if (HeightBit == (PatientFlags & HeightBit))
                    {
                        return "cm";
                    }
                    else
                    {
                        return "Unknown";
                    }
                }
            }
            set
            {
                // Only the exact, case-sensitive string "cm" sets the bit; any other text,
                // including "CM", clears it and so selects inches.
                PatientFlags = (UInt16)((value == "cm") ? PatientFlags | HeightBit : PatientFlags & HeightBitComp);
            }
        }

        [RequiredMember]
        public String WeightUnits
        {
            get
            {
                if (0 == (PatientFlags & WeightBit))
                {
                    return "lb";
                }
                else
                {
                    if (WeightBit == (PatientFlags & WeightBit))
                    {
                        return "kg";
                    }
                    else
                    {
                        return "Unknown";
                    }
                }
            }
            set
            {
                // Only the exact string "kg" sets bit 3; anything else selects pounds.
                PatientFlags = (UInt16)((value == "kg") ? PatientFlags | WeightBit : PatientFlags & WeightBitComp);
            }
        }

        public PatientModeEnum PatientMode
        {
            get
            {
                UInt16 patientMode = (UInt16)(PatientFlags & PatientModeBits);
                // Dividing by 16 shifts bits 4-5 down. Example: flags 0x0025 mask to 0x20, and
                // 32/16 = 2 gives Neonate. The result is always 0-3, never Unknown.
                return (PatientModeEnum)(patientMode / 16);
            }
            set
            {
                // Multiplying by 16 shifts the mode into bits 4-5. Only modes 0-3 fit; Unknown
                // (99) times 16 is 0x630, which also sets bits outside the mask.
                PatientFlags = (UInt16)((PatientFlags & PatientModeBitsComp) | ((int)value*16));
            }
        }

        [RequiredMember]
        public String PatientModeName
        {
            get
            {
                return PatientModeString((byte)PatientMode);
            }
        }

        public static String PatientModeString(byte patientModeValue)
        {
            // Enum.GetName returns null for a byte with no matching member, e.g. 5.
            return Enum.GetName(typeof(PatientModeEnum), patientModeValue);
        }

        public static byte PatientModeValue(String patientModeString)
        {
            PatientModeEnum patientMode = PatientModeEnum.Unknown;
            try
            {
                // Accepts member names such as "Adult" (0) and numeric strings; any text Parse
                // rejects leaves Unknown, so the method returns 99.
                patientMode = (PatientModeEnum)Enum.Parse(typeof(PatientModeEnum), patientModeString);
            }
            catch (Exception)
            {
            }
            return (byte)patientMode;
        }

        public static String PatientModeDisplay(byte patientModeValue)
        {
            // Example: 1 formats as "Pediatric (1)".
            return String.Format("{0} ({1})", PatientModeString(patientModeValue), patientModeValue);
        }
    }
}
