/*
 * Converts a Log Full record, which is only a standard header with no body, to and from bytes.
 * ToBinary writes the header and then stamps the total length, equal to the header size, into its
 * first four bytes. FromBinary takes an already parsed header, checks its stated length and
 * returns the object, recording any problem on the MediaRecord instead of throwing.
 * GetBinaryDescriptor therefore yields just the header's descriptors.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Domain;

namespace TdrDomain
{
    /// <summary>
    /// This class includes methods for converting to/from binary data as defined in
    /// Log Full.  This class implements version 1.0 of the specification.
    /// </summary>
    public class LogFullTdrMapper : TdrBase
    {
        #region Byte Counts

        /// <summary>
        /// @$MDIS=Byte(0,0)
        /// The total byte size of this data item.
        /// </summary>
        public const int ByteCount = 0;

        #endregion Byte Counts

        #region Methods to Convert To/From Binary

        /// <summary>
        /// This function returns the binary description of this Log Full object.
        /// </summary>
        /// <param name="dobj">The data object to convert.</param>
        /// <returns>The binary equivalent of the given object.</returns>
        public static byte[] ToBinary(LogFull dobj)
        {
            // The buffer is exactly the header's size, since there is no body.
            byte[] buf = new byte[TotalByteCount()];

            ToBinary(dobj, ref buf, 0);

            return buf;
        } // ToBinary

        /// <summary>
        /// This function fills the given buffer at the specified offset
        /// with the binary equivalent of this Log Full object.
        /// </summary>
        /// <param name="dobj">The data object to convert.</param>
        /// <param name="buf">The output binary buffer to fill.</param>
        /// <param name="offset">An argument to accept the zero based buffer offset.</param>
        public static void ToBinary(
            LogFull dobj,
            ref byte[] buf, 
            int offset)
        {
            // StandardHeader
            StandardHeaderTdrMapper.ToBinary(dobj.Header, ref buf, offset);

            // Scratch copy of uint return
            byte[] b;


            // No other members to convert

            // Max byte count
            b = ConversionUtil.GetBytes(TotalByteCount());
            // This is written after the header mapper so that this length is what remains in the
            // first four bytes. With no body, it equals StandardHeaderTdrMapper.TotalByteCount().
            Buffer.BlockCopy(b, 0, buf, offset, 4);
        } // ToBinary

        /// <summary>
        /// This function creates and returns a Log Full object as defined by the
        /// given binary data starting at the specified offset. 
        /// </summary>
        /// <param name="header">The byte buffer to convert.</param>
        /// <param name="buf">The buffer to convert.</param>
        /// <param name="offset">The zero based offset to begin parsing.</param>
        /// <param name="mediaRecord">The mediaRecord providing the source.</param>
        /// <returns>An Log Full object.</returns>
        public static LogFull FromBinary(
            StandardHeader header, byte[] buf, int offset, MediaRecord mediaRecord)
        {
            LogFull dobj = new LogFull();

            try{
                // StandardHeader
                dobj.Header = header;

                // Header.Length must equal the header size alone. A record claiming any body bytes
                // is recorded as a mismatch, but the object is still built.
                if (dobj.Header.Length != TotalByteCount())
                {
                    mediaRecord.AddException(new ApplicationException(
                        string.Format("Specified record length ({0}) for {1}, does not match expected length ({2}).",
                        dobj.Header.Length, dobj.DisplayName, TotalByteCount())));
                }
                // No additional data members
            } catch (Exception ex)
            {
                // Exceptions go to mediaRecord, never to the caller, and the object is returned
                // anyway.
                mediaRecord.AddException(ex);
            }

            return dobj;
        } // FromBinary

        /// <summary>
        /// This function creates and returns a Log Full object as defined by the
        /// given binary data starting at the specified offset. 
        /// </summary>
        /// <param name="buf">The input bytes.</param>
        /// <param name="offset">The zero based offset to begin parsing.</param>
        /// <returns>An Log Full object.</returns>
        public static LogFull FromBinary(byte[] buf, int offset)
        {
            // The header is parsed here, and the overload below only attaches and checks it.
            StandardHeader header = StandardHeaderTdrMapper.FromBinary(buf, offset);
            // This MediaRecord exists only inside this call, so exceptions recorded while parsing
            // are not handed back to the caller.
            MediaRecord mediaRecord = new MediaRecord(buf, MediaStatus.FileFound, offset);

            // The offset is moved past the header to match the worker overload's expected body
            // offset, although nothing is read from it.
            return FromBinary(header, buf, offset + StandardHeaderTdrMapper.TotalByteCount(), mediaRecord);
        } // FromBinary

        /// <summary>
        /// Create a collection of descriptors that document the binary representation
        /// of the given object.
        /// </summary>
        /// <param name="dobj">The LogFull object.</param>
        /// <returns>The collection of descriptors.</returns>
        public static List<BinaryDescriptor> GetBinaryDescriptor(LogFull dobj)
        {
            // The record is re-serialized as in the other mappers, but with no body fields there
            // is nothing after the header to describe.
            byte[] buf = LogFullTdrMapper.ToBinary(dobj);
            uint deviceTimestamp = dobj.Header.ElapsedTime;
            // The returned list holds only the header's descriptors.
            List<BinaryDescriptor> list = StandardHeaderTdrMapper.GetBinaryDescriptor(dobj.Header);
            int offset = BinaryDescriptor.TotalByteCount(list);

            // No other elements



            return list;
        } // GetBinaryDescriptor

        #endregion Methods to Convert To/From Binary

        #region Methods to Retrieve Versioned Byte Count and Link to Domain Object

        /// <summary>
        /// This function returns the total byte count of the indicated object.
        /// </summary>
        /// <returns>The total byte count.</returns>
        public static int TotalByteCount()
        {
         
            // The total is the header's bytes only, matching the zero-byte body.
            return StandardHeaderTdrMapper.TotalByteCount();
        } // TotalByteCount

        #endregion Methods to Retrieve Versioned Byte Count and Link to Domain Object
    } // class LogFull
} // namespace
