using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace Domain
{
    /// <summary>
    /// Conversions between the fields of the binary records and their values: integers in the
    /// byte order set by BigEndian, fixed-length Unicode and ASCII strings, and the Unix and XML
    /// forms of dates.
    /// </summary>
    public static class ConversionUtil
    {
        public const int SIZEOF_USHORT = 2;
        public const int SIZEOF_UINT = 4;

        /// <summary>
        /// Byte order of the binary records (TdrProperties.BigEndian is the same value).
        /// </summary>
        public static bool BigEndian { get; set; }

        private static readonly DateTime sUnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0);

        private const string XmlDateTimeFormat = "yyyy-MM-ddTHH:mm:ss.ff";
        private const string XmlDateTimeMsFormat = "yyyy-MM-ddTHH:mm:ss.fff";

        /// <summary>
        /// Puts bytes that are in machine (little-endian) order into the record's order, or back.
        /// </summary>
        private static byte[] Ordered(byte[] bytes)
        {
            if (BigEndian == BitConverter.IsLittleEndian)
            {
                Array.Reverse(bytes);
            }
            return bytes;
        }

        private static byte[] Field(byte[] buf, int offset, int count)
        {
            byte[] bytes = new byte[count];
            Buffer.BlockCopy(buf, offset, bytes, 0, count);
            return Ordered(bytes);
        }

        public static byte[] GetBytes(ushort value) { return Ordered(BitConverter.GetBytes(value)); }
        public static byte[] GetBytes(short value) { return Ordered(BitConverter.GetBytes(value)); }
        public static byte[] GetBytes(uint value) { return Ordered(BitConverter.GetBytes(value)); }
        public static byte[] GetBytes(int value) { return Ordered(BitConverter.GetBytes(value)); }
        public static byte[] GetBytes(ulong value) { return Ordered(BitConverter.GetBytes(value)); }
        public static byte[] GetBytes(long value) { return Ordered(BitConverter.GetBytes(value)); }

        public static ushort GetUshort(byte[] buf, int offset) { return BitConverter.ToUInt16(Field(buf, offset, 2), 0); }
        public static short GetShort(byte[] buf, int offset) { return BitConverter.ToInt16(Field(buf, offset, 2), 0); }
        public static uint GetUint(byte[] buf, int offset) { return BitConverter.ToUInt32(Field(buf, offset, 4), 0); }
        public static int GetInt(byte[] buf, int offset) { return BitConverter.ToInt32(Field(buf, offset, 4), 0); }
        public static ulong GetUlong(byte[] buf, int offset) { return BitConverter.ToUInt64(Field(buf, offset, 8), 0); }

        private static Encoding UnicodeEncoding
        {
            get { return BigEndian ? Encoding.BigEndianUnicode : Encoding.Unicode; }
        }

        /// <summary>
        /// A field of charCount Unicode characters (2 bytes each): the text cut to fit, the rest
        /// zero.
        /// </summary>
        public static byte[] GetUnicodeBytes(string value, int charCount)
        {
            byte[] result = new byte[charCount * 2];
            byte[] text = UnicodeEncoding.GetBytes(value ?? String.Empty);
            Buffer.BlockCopy(text, 0, result, 0, Math.Min(text.Length, result.Length));
            return result;
        }

        /// <summary>
        /// The text of a field of up to charCount Unicode characters, ending at the first zero
        /// character.
        /// </summary>
        public static string GetUnicodeString(byte[] buf, int offset, int charCount)
        {
            string text = UnicodeEncoding.GetString(buf, offset, Math.Max(0, Math.Min(charCount * 2, buf.Length - offset)));
            int end = text.IndexOf('\0');
            return end < 0 ? text : text.Substring(0, end);
        }

        /// <summary>
        /// A field of byteCount ASCII characters: the text cut to fit, the rest zero.
        /// </summary>
        public static byte[] GetAsciiBytes(string value, int byteCount)
        {
            byte[] result = new byte[byteCount];
            byte[] text = Encoding.ASCII.GetBytes(value ?? String.Empty);
            Buffer.BlockCopy(text, 0, result, 0, Math.Min(text.Length, result.Length));
            return result;
        }

        /// <summary>
        /// The text of a field of up to byteCount ASCII characters, ending at the first zero.
        /// </summary>
        public static string GetAsciiString(byte[] buf, int offset, int byteCount)
        {
            string text = Encoding.ASCII.GetString(buf, offset, Math.Max(0, Math.Min(byteCount, buf.Length - offset)));
            int end = text.IndexOf('\0');
            return end < 0 ? text : text.Substring(0, end);
        }

        /// <summary>
        /// Seconds since 1970-01-01 as a date and time; the device counts in its local time.
        /// </summary>
        public static DateTime UnixToDateTime(uint seconds)
        {
            return sUnixEpoch.AddSeconds(seconds);
        }

        public static uint DateTimeToUnix(DateTime dateTime)
        {
            return (uint)(dateTime - sUnixEpoch).TotalSeconds;
        }

        public static string DateTimeToXml(DateTime dateTime)
        {
            return dateTime.ToString(XmlDateTimeFormat, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Reads an XML date and time; with utc the value is marked as UTC, else it is kept as
        /// written.
        /// </summary>
        public static DateTime XmlToDateTime(string xmlDateTime, bool utc)
        {
            return DateTime.Parse(xmlDateTime, CultureInfo.InvariantCulture,
                utc ? DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal : DateTimeStyles.None);
        }

        public static string UnixToXmlDateTime(uint seconds)
        {
            return DateTimeToXml(UnixToDateTime(seconds));
        }

        public static uint XmlToUnixDateTime(string xmlDateTime)
        {
            return DateTimeToUnix(XmlToDateTime(xmlDateTime, false));
        }

        /// <summary>
        /// Milliseconds since 1970-01-01 as XML, to the millisecond.
        /// </summary>
        public static string UnixMsToXmlDateTime(ulong milliseconds)
        {
            return sUnixEpoch.AddMilliseconds(milliseconds).ToString(XmlDateTimeMsFormat, CultureInfo.InvariantCulture);
        }

        public static ulong XmlToUnixMsDateTime(string xmlDateTime)
        {
            return (ulong)Math.Round((XmlToDateTime(xmlDateTime, false) - sUnixEpoch).TotalMilliseconds);
        }

        /// <summary>
        /// Parses a date and time written by a device in one of the given formats.
        /// </summary>
        public static DateTime ParseToDateTime(string text, string[] formats)
        {
            return DateTime.ParseExact(text.Trim(), formats, CultureInfo.InvariantCulture, DateTimeStyles.None);
        }

        /// <summary>
        /// The text of a gzip-compressed UTF-8 message.
        /// </summary>
        public static string UnZipData(byte[] data)
        {
            using (GZipStream zip = new GZipStream(new MemoryStream(data), CompressionMode.Decompress))
            using (StreamReader reader = new StreamReader(zip, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
