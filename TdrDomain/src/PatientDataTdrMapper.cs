using System;
using System.Collections.Generic;
using System.Text;
using Domain;

namespace TdrDomain
{
    /// <summary>
    /// Mapper for patient data records; unlike the others it keeps no fixed block of its own, so
    /// every body byte belongs to the patient element.
    /// </summary>
    public class PatientDataTdrMapper
    {
        #region Record Constants
        /// <summary>
        /// Zero because the record body is all patient element data.
        /// </summary>
        public const int ByteCount = 0;
        #endregion

        #region Conversion Routines

        /// <summary>
        /// Convert a Domain PatientData object to it's binary TDR format.
        /// </summary>
        /// <param name="dobj">PatientData object to convert</param>
        /// <returns>Binary array representing a TDR file</returns>
        public static Byte[] ToBinary(PatientData dobj, bool encrypted)
        {
            byte[] buf = new byte[TotalByteCount(dobj)];
            ToBinary(dobj, ref buf, 0, encrypted);
            return buf;
        }

        /// <summary>
        ///  Convert a Domain PatientData object to it's TDR binary format
        /// </summary>
        /// <param name="dobj">PatientData Object to convert</param>
        /// <param name="buf">Output buffer</param>
        public static void ToBinary(PatientData dobj, ref Byte[] buf, int offset, bool encrypted)
        {
            // Standard Data Header
            StandardHeaderTdrMapper.ToBinary(dobj.Header, ref buf, offset);

            // Record length
            System.Buffer.BlockCopy(ConversionUtil.GetBytes(TotalByteCount(dobj)), 0, buf, offset, 4);

            // Main data structure
            int ofst = offset + StandardHeaderTdrMapper.TotalByteCount();

            if (dobj.OriginalBinary != null)
            {
                // OriginalBinary is set to zero length by FromBinary, so this copy writes nothing
                // and the patient element is always re-serialized.
                System.Buffer.BlockCopy(dobj.OriginalBinary, 0, buf, ofst, dobj.OriginalBinary.Length);
                PatientDataElementTdrMapper.ToBinary(dobj.Patient, ref buf, ofst, encrypted);
                return;
            }

            // When encrypted, the element is written and encrypted from offset 0 of a separate
            // buffer, then copied into the record.
            int patientOffset = (encrypted ? 0 : ofst); // if encrypted, buf is encrypted block, if not, data should be at offset
            byte[] patientBuf = (encrypted ? new byte[TotalByteCount(dobj)] : buf); // if encrypted, create buffer to encrypt
            PatientDataElementTdrMapper.ToBinary(dobj.Patient, ref patientBuf, patientOffset, encrypted);
            if (encrypted)
            {
                System.Buffer.BlockCopy(patientBuf, 0, buf, ofst, PatientDataElementTdrMapper.ByteCount(dobj));
            }
        }

        /// <summary>
        /// Read the Treatise TDR header.
        /// </summary>
        /// <param name="buf">Input buffer</param>
        /// <param name="offset">Read offset (in bytes)</param>
        /// <returns>PatientData object</returns>
        public static PatientData FromBinary(StandardHeader header, Case caseInfo, Byte[] buf, int offset, MediaRecord mediaRecord, bool encrypted)
        {
            PatientData dobj = new PatientData();

            try
            {
                int ofst = offset;
                dobj.Header = header;
                // A length mismatch is only reported; the patient element is still read.
                if ((long)dobj.Header.Length != TotalByteCount(dobj))
                {
                    mediaRecord.AddException(new ApplicationException(String.Format(
                        "Specified record length ({0}) for {1}, does not match expected length ({2}).",
                        dobj.Header.Length, dobj.DisplayName, TotalByteCount(dobj))));
                }

                // Case
                dobj.Case = caseInfo;

                dobj.Patient = PatientDataElementTdrMapper.FromBinary(buf, ofst, dobj, mediaRecord, encrypted);

                // The raw copy is kept empty, so writing this record back always serializes the
                // patient element again.
                dobj.OriginalBinary = new byte[0];
                System.Buffer.BlockCopy(buf, offset, dobj.OriginalBinary, 0, 0);
            }
            catch (Exception ex)
            {
                // After a failure a placeholder patient with an empty id is set so callers never
                // get a null Patient.
                if (dobj.Patient == null)
                {
                    dobj.Patient = new PatientDataElement(dobj);
                    dobj.Patient.PatientId = "";
                }
                mediaRecord.AddException(ex);
            }

            return dobj;
        }

        public static PatientData FromBinary(Case caseInfo, Byte[] buf, int offset, bool encrypted)
        {
            StandardHeader header = StandardHeaderTdrMapper.FromBinary(buf, offset);
            MediaRecord mediaRecord = new MediaRecord(buf, MediaStatus.OK, (long)offset);
            return FromBinary(header, caseInfo, buf, (offset + StandardHeaderTdrMapper.TotalByteCount()), mediaRecord, encrypted);
        }

        public static List<BinaryDescriptor> GetBinaryDescriptor(PatientData dobj, bool encrypted)
        {
            Byte[] data = ToBinary(dobj, encrypted);
            uint xid = dobj.Header.ElapsedTime;

            List<BinaryDescriptor> desc = StandardHeaderTdrMapper.GetBinaryDescriptor(dobj.Header);
            int ofst = BinaryDescriptor.TotalByteCount(desc);
            foreach (BinaryDescriptor wdobj in PatientDataElementTdrMapper.GetBinaryDescriptor(dobj.Patient, encrypted))
            {
                // Patient element descriptors are relative to the element, so the header length is
                // added to place them in the record.
                wdobj.StartByte += ofst;
                wdobj.Uid = xid;
                desc.Add(wdobj);
            }

            return desc;
        }

        #endregion

        #region "Size" Properties

        /// <summary>
        /// The header plus the patient element; the record body has no other fields.
        /// </summary>
        public static int TotalByteCount(PatientData dobj)
        {
            return StandardHeaderTdrMapper.TotalByteCount() + PatientDataElementTdrMapper.TotalByteCount(dobj);
        }

        #endregion
    }

}
