/*
 * Converts a PatientDataElement to and from a fixed-size binary block that sits inside a larger
 * container record. It can Blowfish-encrypt the block and lists its fields as BinaryDescriptor
 * entries for display. DataElementVersion picks a layout version, 1 to 3, from the container's
 * type and header RecordVersion, and ByteCount turns that version into a block size. ToBinary,
 * FromBinary and GetBinaryDescriptor all branch on the same version, so their field widths agree.
 * The key comes from the container's header through StandardHeaderTdrMapper.EncryptionKey, so that
 * header must be set before either direction runs. The block carries no header of its own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Domain;
using BlowfishCS;

namespace TdrDomain
{
    /// <summary>
    /// TDR Mapper for PatientDataElement
    /// </summary>
    public class PatientDataElementTdrMapper : TdrBase
    {
        /// <summary>
        /// Block sizes per layout version. v1 has four 40-byte names, three 2-byte numbers, a
        /// 20-byte room number and 2-byte flags: 160+6+20+2 = 188. v2 adds the 4-byte Padding,
        /// giving 192. v3 widens names to 44 bytes and the room number to 24 bytes: 176+6+24+2+4 =
        /// 212.
        /// </summary>
        public const int ByteCount_v1 = 188;
        public const int ByteCount_v2 = 192; 
        public const int ByteCount_v3 = 212; 

        /// <summary>
        /// Field titles used as descriptor names in GetBinaryDescriptor.
        /// </summary>
        public const string TdrTitlePatientId = "Patient ID";
        public const string TdrTitleLastName = "Last Name";
        public const string TdrTitleFirstName = "First Name";
        public const string TdrTitleMiddleName = "Middle Name";
        public const string TdrTitleAge = "Age";
        public const string TdrTitleHeight = "Height";
        public const string TdrTitleWeight = "Weight";
        public const string TdrTitleRoomNumber = "Room Number";
        public const string TdrTitlePatientFlags = "Patient Flags";
        public const string TdrTitlePadding = "Padding";

        #region Byte Array Handling

        public static byte[] ToBinary(Domain.PatientDataElement dobj, bool encrypted)
        {
            // A null element gives an empty array. Otherwise the array is exactly the version's
            // block size and is filled from offset 0.
            byte[] binaryArray = dobj != null ? new byte[TotalByteCount(dobj.Container)] : new byte[0];
            ToBinary(dobj, ref binaryArray, 0, encrypted);
            return binaryArray;
        }

        /// <summary>
        /// Copy the binary encoded Tdr Record into the provided byte array at the specified offset
        /// </summary>
        public static void ToBinary(Domain.PatientDataElement dobj, ref byte[] buf, int offset, bool encrypted)
        {
           // Write cursor. Each iPlusPlus call is given the field width, and the widths in each
           // branch add up to the version's ByteCount.
           int iLocal = offset;

           if (dobj != null)
            {
                // raw binary copy if available
                if (dobj.OriginalBinary != null)
                {
                    // When OriginalBinary is set, its bytes are written verbatim at offset and the
                    // field values are not encoded at all. The encryption step below still applies
                    // to those bytes.
                    Buffer.BlockCopy(dobj.OriginalBinary, 0, buf, offset, dobj.OriginalBinary.Length);
                }
                else
                {


                    // Version 3 gives each name 22 characters in 44 bytes; versions 1 and 2 use 20
                    // characters in 40 bytes. The character count passed is always half the byte
                    // width copied.
                    if (DataElementVersion(dobj.Container) > 2)
                    {
                        Buffer.BlockCopy(ConversionUtil.GetUnicodeBytes(dobj.PatientId, 22), 0, buf, iPlusPlus(ref iLocal, 44), 44);
                        Buffer.BlockCopy(ConversionUtil.GetUnicodeBytes(dobj.LastName, 22), 0, buf, iPlusPlus(ref iLocal, 44), 44);
                        Buffer.BlockCopy(ConversionUtil.GetUnicodeBytes(dobj.FirstName, 22), 0, buf, iPlusPlus(ref iLocal, 44), 44);
                        Buffer.BlockCopy(ConversionUtil.GetUnicodeBytes(dobj.MiddleName, 22), 0, buf, iPlusPlus(ref iLocal, 44), 44);
                    }
                    else
                    {
                        Buffer.BlockCopy(ConversionUtil.GetUnicodeBytes(dobj.PatientId, 20), 0, buf, iPlusPlus(ref iLocal, 40), 40);
                        Buffer.BlockCopy(ConversionUtil.GetUnicodeBytes(dobj.LastName, 20), 0, buf, iPlusPlus(ref iLocal, 40), 40);
                        Buffer.BlockCopy(ConversionUtil.GetUnicodeBytes(dobj.FirstName, 20), 0, buf, iPlusPlus(ref iLocal, 40), 40);
                        Buffer.BlockCopy(ConversionUtil.GetUnicodeBytes(dobj.MiddleName, 20), 0, buf, iPlusPlus(ref iLocal, 40), 40);
                    }

                    // Age, Height and Weight take two bytes each in every version, so they shift
                    // position only with the name widths.
                    Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Age), 0, buf, iPlusPlus(ref iLocal, 2), 2);
                    Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Height), 0, buf, iPlusPlus(ref iLocal, 2), 2);
                    Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Weight), 0, buf, iPlusPlus(ref iLocal, 2), 2);

                    if (DataElementVersion(dobj.Container) > 2)
                    {
                        // Room number holds 12 characters in 24 bytes for version 3, and 10
                        // characters in 20 bytes otherwise.
                        Buffer.BlockCopy(ConversionUtil.GetUnicodeBytes(dobj.RoomNumber, 12), 0, buf, iPlusPlus(ref iLocal, 24), 24);
                    }
                    else
                    {
                        Buffer.BlockCopy(ConversionUtil.GetUnicodeBytes(dobj.RoomNumber, 10), 0, buf, iPlusPlus(ref iLocal, 20), 20);
                    }

                    Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.PatientFlags), 0, buf, iPlusPlus(ref iLocal, 2), 2);
                    // Padding exists only from version 2 on, so a version 1 block ends right after
                    // the flags, at byte 188.
                    if (DataElementVersion(dobj.Container) > 1)
                    {
                        Buffer.BlockCopy(ConversionUtil.GetBytes(dobj.Padding), 0, buf, iPlusPlus(ref iLocal, 4), 4);
                    }
                }

                // Encryption runs only after the whole block is written. It covers ByteCount bytes
                // of buf starting at offset, whether the bytes came from OriginalBinary or from
                // the fields.
                if (encrypted)
                {
                    BlowfishCS.ZBlowfishCS bf = new BlowfishCS.ZBlowfishCS();
                    // The key is 16 bytes built from the container header's DateTime, ElapsedTime
                    // and MillisecondMarker, so the same header values are needed to decrypt. Each
                    // key byte becomes one password char.
                    byte[] key = StandardHeaderTdrMapper.EncryptionKey(dobj.Container.Header);
                    char[] password = new char[key.Length];
                    Array.Copy(key, password, key.Length);
                    bf.SetPassword(password, password.Length);

                    // Preceed to encrypt the next TDR element in the buffer.  Length of TDR element must be a multiple of 8 bytes. 
                    int result = bf.Encrypt(buf, offset, ByteCount(dobj.Container));
                    // A result of 1 signals that the length is not a multiple of 8. Writing fails
                    // with an exception here, whereas FromBinary only records the same condition
                    // on the MediaRecord.
                    if (result == 1)
                    {
                        throw new ApplicationException("Blowfish requires the input to be a multiple of 8 bytes (64 bits).");
                    }
                }
            }
        }

        /// <summary>
        /// Builds a PatientDataElement for the container from the block at offset, decrypting it
        /// first when asked. No error escapes: each one is added to mediaRecord and the partly
        /// filled element is still returned, so callers must check mediaRecord.
        /// </summary>
        public static PatientDataElement FromBinary(byte[] buf, int offset, DomainDataRecord container, MediaRecord mediaRecord, bool encrypted)
        {
            int iLocal = offset;

            PatientDataElement dobj = new PatientDataElement(container);

            try
            {

                // Decryption happens before any field is read and uses the same buf and offset
                // that the reads then use. The key depends on container.Header, which must already
                // be set.
                if (encrypted)
                {
                    BlowfishCS.ZBlowfishCS bf = new BlowfishCS.ZBlowfishCS();
                    byte[] key = StandardHeaderTdrMapper.EncryptionKey(dobj.Container.Header);
                    char[] password = new char[key.Length];
                    Array.Copy(key, password, key.Length);
                    bf.SetPassword(password, password.Length);

                    // Preceed to decrypt the next TDR element in the buffer.  Length of TDR element must be a multiple of 8 bytes. 
                    int result = bf.Decrypt(buf, offset, ByteCount(dobj.Container));
                    if (result == 1)
                    {
                        // A bad length is recorded rather than thrown, and reading continues with
                        // the same bytes.
                        mediaRecord.AddException(new ApplicationException("Blowfish requires the input to be a multiple of 8 bytes (64 bits)."));
                    }
                }

                // Field order and widths mirror ToBinary for the same version. A change here must
                // also be made there and in GetBinaryDescriptor.
                if (DataElementVersion(dobj.Container) > 2)
                {
                    dobj.PatientId = ConversionUtil.GetUnicodeString(buf, iPlusPlus(ref iLocal, 44), 22);
                    dobj.LastName = ConversionUtil.GetUnicodeString(buf, iPlusPlus(ref iLocal, 44), 22);
                    dobj.FirstName = ConversionUtil.GetUnicodeString(buf, iPlusPlus(ref iLocal, 44), 22);
                    dobj.MiddleName = ConversionUtil.GetUnicodeString(buf, iPlusPlus(ref iLocal, 44), 22);
                }
                else
                {
                    dobj.PatientId = ConversionUtil.GetUnicodeString(buf, iPlusPlus(ref iLocal, 40), 20);
                    dobj.LastName = ConversionUtil.GetUnicodeString(buf, iPlusPlus(ref iLocal, 40), 20);
                    dobj.FirstName = ConversionUtil.GetUnicodeString(buf, iPlusPlus(ref iLocal, 40), 20);
                    dobj.MiddleName = ConversionUtil.GetUnicodeString(buf, iPlusPlus(ref iLocal, 40), 20);
                }

                // The three numbers are read back as 2-byte unsigned values, matching the 2-byte
                // slots ToBinary writes.
                dobj.Age = ConversionUtil.GetUshort(buf, iPlusPlus(ref iLocal, 2));
                dobj.Height = ConversionUtil.GetUshort(buf, iPlusPlus(ref iLocal, 2));
                dobj.Weight = ConversionUtil.GetUshort(buf, iPlusPlus(ref iLocal, 2));

                if (DataElementVersion(dobj.Container) > 2)
                {
                    dobj.RoomNumber = ConversionUtil.GetUnicodeString(buf, iPlusPlus(ref iLocal, 24), 12);
                }
                else
                {
                    dobj.RoomNumber = ConversionUtil.GetUnicodeString(buf, iPlusPlus(ref iLocal, 20), 10);
                }

                dobj.PatientFlags = ConversionUtil.GetUshort(buf, iPlusPlus(ref iLocal, 2));
                // Padding is read only from version 2 on; for a version 1 block it keeps the
                // element's default value.
                if (DataElementVersion(dobj.Container) > 1)
                {
                    dobj.Padding = ConversionUtil.GetUint(buf, iPlusPlus(ref iLocal, 4));
                }
            }
            catch (Exception ex)
            {
                mediaRecord.AddException(ex);
            }

            try
            {
                // Runs even when field parsing failed, handing ByteCount bytes starting at offset
                // to CopyBuffer. Because this comes after decryption, these are the same bytes the
                // fields were read from.
                CopyBuffer(buf, offset, dobj, ByteCount(dobj.Container));
            }
            catch (Exception ex)
            {
                mediaRecord.AddException(ex);
            }

            return dobj;
        }
        #endregion

        #region Binary Descriptor handling

        /// <summary>
        /// Describes each field's byte range for display. The bytes come from an unencrypted
        /// ToBinary image starting at 0, so offsets are relative to the block. For an encrypted
        /// record they show the plaintext. A null element yields an empty list.
        /// </summary>
        public static List<BinaryDescriptor> GetBinaryDescriptor(PatientDataElement dobj, bool encrypted)
        {
            List<BinaryDescriptor> returnList = new List<BinaryDescriptor>();

            if (dobj != null)
            {
                byte[] buf = ToBinary(dobj, false);

                // Only the display title changes with encrypted. The descriptor name and the bytes
                // are the same either way.
                string decrypted = encrypted ? " (decrypted)" : "";
                int iLocal = 0;
                // No timestamp is attached to these descriptors; dt stays 0 for every entry.
                ulong dt = 0;
                if (DataElementVersion(dobj.Container) > 2)
                {
                    returnList.Add(BinaryDescriptor.GetDescriptor(TdrTitlePatientId, TdrTitlePatientId + decrypted, buf, iPlusPlus(ref iLocal, 44), 44, dobj.PatientId, dt));
                    returnList.Add(BinaryDescriptor.GetDescriptor(TdrTitleLastName, TdrTitleLastName + decrypted, buf, iPlusPlus(ref iLocal, 44), 44, dobj.LastName, dt));
                    returnList.Add(BinaryDescriptor.GetDescriptor(TdrTitleFirstName, TdrTitleFirstName + decrypted, buf, iPlusPlus(ref iLocal, 44), 44, dobj.FirstName, dt));
                    returnList.Add(BinaryDescriptor.GetDescriptor(TdrTitleMiddleName, TdrTitleMiddleName + decrypted, buf, iPlusPlus(ref iLocal, 44), 44, dobj.MiddleName, dt));
                }
                else
                {
                    returnList.Add(BinaryDescriptor.GetDescriptor(TdrTitlePatientId, TdrTitlePatientId + decrypted, buf, iPlusPlus(ref iLocal, 40), 40, dobj.PatientId, dt));
                    returnList.Add(BinaryDescriptor.GetDescriptor(TdrTitleLastName, TdrTitleLastName + decrypted, buf, iPlusPlus(ref iLocal, 40), 40, dobj.LastName, dt));
                    returnList.Add(BinaryDescriptor.GetDescriptor(TdrTitleFirstName, TdrTitleFirstName + decrypted, buf, iPlusPlus(ref iLocal, 40), 40, dobj.FirstName, dt));
                    returnList.Add(BinaryDescriptor.GetDescriptor(TdrTitleMiddleName, TdrTitleMiddleName + decrypted, buf, iPlusPlus(ref iLocal, 40), 40, dobj.MiddleName, dt));
                }

                returnList.Add(BinaryDescriptor.GetDescriptor(TdrTitleAge, TdrTitleAge + decrypted, buf, iPlusPlus(ref iLocal, 2), 2, dobj.Age, dt));
                returnList.Add(BinaryDescriptor.GetDescriptor(TdrTitleHeight, TdrTitleHeight + decrypted, buf, iPlusPlus(ref iLocal, 2), 2, dobj.Height, dt));
                returnList.Add(BinaryDescriptor.GetDescriptor(TdrTitleWeight, TdrTitleWeight + decrypted, buf, iPlusPlus(ref iLocal, 2), 2, dobj.Weight, dt));
                if (DataElementVersion(dobj.Container) > 2)
                {
                    returnList.Add(BinaryDescriptor.GetDescriptor(TdrTitleRoomNumber, TdrTitleRoomNumber + decrypted, buf, iPlusPlus(ref iLocal, 24), 24, dobj.RoomNumber, dt));
                }
                else
                {
                    returnList.Add(BinaryDescriptor.GetDescriptor(TdrTitleRoomNumber, TdrTitleRoomNumber + decrypted, buf, iPlusPlus(ref iLocal, 20), 20, dobj.RoomNumber, dt));
                }
                returnList.Add(BinaryDescriptor.GetDescriptor(TdrTitlePatientFlags, TdrTitlePatientFlags + decrypted, buf, iPlusPlus(ref iLocal, 2), 2, dobj.PatientFlags, dt));
                if (DataElementVersion(dobj.Container) > 1)
                {
                    returnList.Add(BinaryDescriptor.GetDescriptor(TdrTitlePadding, TdrTitlePadding + decrypted, buf, iPlusPlus(ref iLocal, 4), 4, dobj.Padding, dt));
                }
            }

            return returnList;
        }
        #endregion

        #region  Type Specific Methods

        /// <summary>
        /// The block has no header of its own, so its total size is just its ByteCount.
        /// </summary>
        public static int TotalByteCount(DomainDataRecord dobj)
        {
            return ByteCount(dobj);
        }

        public static int ByteCount(DomainDataRecord dobj)
        {
            return ByteCount(DataElementVersion(dobj));
        }


        /// <summary>
        /// Maps a layout version to its size: 3 gives 212, 2 gives 192, and any other value,
        /// including 0 or 1, gives 188.
        /// </summary>
        public static int ByteCount(int recordVersion)
        {
            int byteCount = 0;

            switch (recordVersion)
            {
                case 3:
                    byteCount = ByteCount_v3;
                    break;
                case 2:
                    byteCount = ByteCount_v2;
                    break;
                default:
                    byteCount = ByteCount_v1;
                    break;
            }
            return byteCount;
        }

        /// <summary>
        /// Largest block size over versions 1 to 3, which is 212 with the current constants.
        /// </summary>
        public static int MaxBytes
        {
            get
            {
                int max = 0;
                for (int nn = 1; nn <= 3; nn++)
                    max = Math.Max(max, ByteCount(nn));
                return max;
            }
        }

        /// <summary>
        /// Chooses the layout version from the container. For example, a CaseSummary with header
        /// RecordVersion 3 gives version 2: 40-byte names, padding and a 192-byte block. A
        /// PatientData with RecordVersion 3 gives version 3 and 212 bytes. Any other container type
        /// gets version 3.
        /// </summary>
        public static UInt16 DataElementVersion(DomainDataRecord dobj)
        {
            UInt16 version = 0;

            if (dobj is PatientData)
            {
                // For PatientData, record versions 2, 3 and 4 map to layout versions 2, 3 and 3.
                // Anything outside 2 to 4 falls back to layout 1.
                if (dobj.Header.RecordVersion < 2 || dobj.Header.RecordVersion > 4)
                {
                    version = 1;
                }
                else if (dobj.Header.RecordVersion == 4)
                {
                    version = 3;
                }
                else
                {
                    switch (dobj.Header.RecordVersion)
                    {
                        case 3:
                            // Var Bytes Probe model, No right pressure transducer channels          Expanded WardId/RoomNumber to handle up to 24
                            version = 3;
                            break;
                        case 2:
                            // Fixed Log format of firmware model  Patient element does not handle location id 24
                            version = 2;
                            break;
                        default:
                            version = 3;
                            break;
                    }
                }
            }
            else if (dobj is CaseSummary)
            {
                // CaseSummary runs one step later: record versions 2, 3, 4 and 5 map to layouts 1,
                // 2, 3 and 3. Anything outside 2 to 5 falls back to layout 1.
                if (dobj.Header.RecordVersion < 2 || dobj.Header.RecordVersion > 5)
                {
                    version = 1;
                }
                else if (dobj.Header.RecordVersion== 5)
                {
                    version = 3;
                }
                else
                {
                    switch (dobj.Header.RecordVersion)
                    {
                        case 4:
                            version = 3;
                            break;
                        case 3:
                            version = 2;
                            break;
                        case 2:
                            version = 1;
                            break;
                        default:
                            version = 3;
                            break;
                    }
                }
            }
            else
            {
                version = 3;
            }
           
            return version;
        }
        #endregion

    }
}
