/*
 * Builds descriptors for labelled byte ranges of a binary buffer. Each descriptor carries a hex
 * dump of the range, a formatted text value, its position and an optional "n of m" count. Every
 * GetDescriptor, GetDescriptorAscii and GetDescriptorHex overload passes through
 * GetDescriptorCommon, which sets the titles, the position and the hex dump via BinaryString; the
 * overload then fills TextData from its typed value. Short overloads supply a startOffset of 0,
 * and where the title is omitted they pass a null title so the raw title is shown. AppendLists
 * joins two descriptor lists by shifting the second list's positions past the end of the first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Domain
{
    public class BinaryDescriptor
    {
        public const string XNameCountAttribute = "Count";

        /// <summary>
        /// Backing value for Title; while it is null, Title falls back to RawTitle.
        /// </summary>
        public string mTitle;
        public string RawTitle { get; set; }
        public string Title
        {
            get
            {
                if (mTitle != null) return mTitle;
                return RawTitle;
            }
            // A non-null title assigned while RawTitle is still null goes into RawTitle rather
            // than mTitle, so the getter returns it either way; any other assignment, including
            // null, replaces mTitle. Example: with RawTitle "A", Title = "B" gives Title "B" and
            // RawTitle "A"; with RawTitle null, Title = "B" gives RawTitle "B".
            set
            {
                if ((value != null) && (RawTitle == null))
                    RawTitle = value;
                else
                    mTitle = value;
            }
        }
        public string DisplayTitle
        {
            get
            {
                // Without a count the result keeps a trailing space, e.g. "Header "; with Count 2
                // and TotalCount 5 it gives "Header 2 of 5".
                return Title + " " + CountComment;
            }
        }
        public string CountComment
        {
            get
            {
                // The comment is empty whenever Count is zero or negative, whatever TotalCount
                // holds.
                if (!HasCount) { return ""; }
                return string.Format("{0} of {1}", Count, TotalCount );
            }
        }
        public string HexData { get; set; }
        public string TextData { get; set; }
        public bool Truncated { get; set; }
        /// <summary>
        /// Absolute position of the range: GetDescriptorCommon computes it as startOffset + start,
        /// and AppendLists shifts it.
        /// </summary>
        public int StartByte { get; set; }
        public int ByteCount { get; set; }
        public bool DetailView { get; set; }
        public ulong Uid { get; set; }
        public int Occurrance { get; set; }
        public int Count { get; set; }
        public int TotalCount { get; set; }
        public bool HasCount { get { return Count > 0; } }

        /// <summary>
        /// Count 0 means a new descriptor shows no count comment until a caller sets Count;
        /// Occurrance starts at 1.
        /// </summary>
        public BinaryDescriptor()
        {
            Occurrance = 1;
            Count = 0;
            TotalCount = 0;
        }

        /// <summary>
        /// Returns a new list holding inputList followed by appendList, with each appended
        /// descriptor's StartByte moved past the end of inputList as measured by TotalByteCount.
        /// Example: if inputList's last item has StartByte 40 and ByteCount 8, appended items at 0
        /// and 4 become 48 and 52.
        /// </summary>
        public static List<BinaryDescriptor> AppendLists(List<BinaryDescriptor> inputList, List<BinaryDescriptor> appendList)
        {
            // inputList must be non-empty, since TotalByteCount calls Last(), which throws on an
            // empty list.
            int currentSize = TotalByteCount(inputList);
            List<BinaryDescriptor> outputList = new List<BinaryDescriptor>(inputList);
            // Copying the list copies only references, so the loop below changes the StartByte of
            // the caller's appendList objects too; passing the same appendList twice shifts them
            // twice.
            List<BinaryDescriptor> fixupList = new List<BinaryDescriptor>(appendList);
            foreach (var item in fixupList)
            {
                item.StartByte += currentSize;
            }
            outputList.AddRange(fixupList);
            return outputList;
        }

        /// <summary>
        /// The result is only right when the last item ends furthest into the buffer, that is, when
        /// the list is in ascending position order.
        /// </summary>
        public static int TotalByteCount(List<BinaryDescriptor> tdrList)
        {
            // total byte count is sum of the last item in the list
            return tdrList.Last().StartByte + tdrList.Last().ByteCount;
        }

        public static BinaryDescriptor GetDescriptor( string rawTitle, string title, byte[] binary, int start, int bytes, string val, UInt64 uid )
        {
            return GetDescriptor( rawTitle, title, binary, 0, start, bytes, val, uid );
        }

        public static BinaryDescriptor GetDescriptor( string rawTitle, byte[] binary, int start, int bytes, string val, UInt64 uid )
        {
            return GetDescriptor(rawTitle, null, binary, 0, start, bytes, val, uid );
        }

        /// <summary>
        /// Keeps at most bytes / 2 characters of val and breaks them into lines of 8 characters,
        /// each followed by a newline; Truncated records whether characters were dropped. Example:
        /// bytes 20 with a 12-character val keeps 10 characters, as an 8-character line and a
        /// 2-character line, and sets Truncated.
        /// </summary>
        public static BinaryDescriptor GetDescriptor( string rawTitle, string title, byte[] binary, int startOffset, int start, int bytes, string val, UInt64 uid )
        {
            BinaryDescriptor bin = GetDescriptorCommon( rawTitle, title, binary, startOffset, start, bytes, uid );
            var sb = new StringBuilder();
            // A null val leaves TextData empty and Truncated false.
            if (val != null)
            {
                int lb = Math.Min(val.Length, bytes / 2);
                bin.Truncated = lb < val.Length;
                for (int i = 0; i < lb; i += 8)
                {
                    int m = Math.Min(8, lb - i);
                    sb.Append(val.Substring(i, m));
                    sb.Append(Environment.NewLine);
                }
            }

            bin.TextData = sb.ToString();
            return bin;
        }

        public static BinaryDescriptor GetDescriptorAscii( string rawTitle, string title, byte[] binary, int start, int bytes, string val, UInt64 uid )
        {
            return GetDescriptorAscii( rawTitle, title, binary, 0, start, bytes, val, uid );
        }

        public static BinaryDescriptor GetDescriptorAscii( string rawTitle, byte[] binary, int start, int bytes, string val, UInt64 uid )
        {
            return GetDescriptorAscii(rawTitle, null, binary, 0, start, bytes, val, uid );
        }

        /// <summary>
        /// Unlike the string GetDescriptor overload, keeps up to bytes characters rather than half
        /// and uses lines of 16. val must not be null because its Length is read unconditionally.
        /// Example: bytes 20 with a 40-character val gives a 16-character and a 4-character line
        /// and sets Truncated.
        /// </summary>
        public static BinaryDescriptor GetDescriptorAscii( string rawTitle, string title, byte[] binary, int startOffset, int start, int bytes, string val, UInt64 uid )
        {
            BinaryDescriptor bin = GetDescriptorCommon( rawTitle, title, binary, startOffset, start, bytes, uid );
            var sb = new StringBuilder();
            int lb = Math.Min(val.Length, bytes);
            bin.Truncated = lb < val.Length;
            for (int i = 0; i < lb; i += 16)
            {
                int m = Math.Min(16, lb - i);
                sb.Append(val.Substring(i, m));
                sb.Append(Environment.NewLine);
            }

            bin.TextData = sb.ToString();
            return bin;
        }

        public static BinaryDescriptor GetDescriptor( string rawTitle, string title, byte[] binary, int start, int bytes, byte val, UInt64 uid )
        {
            return GetDescriptor( rawTitle, title, binary, 0, start, bytes, val, uid );
        }

        public static BinaryDescriptor GetDescriptor( string rawTitle, byte[] binary, int start, int bytes, byte val, UInt64 uid )
        {
            return GetDescriptor(rawTitle, null, binary, 0, start, bytes, val, uid );
        }

        /// <summary>
        /// TextData is the decimal form of the value; the typed overloads for sbyte, UInt16, Int16,
        /// UInt32, Int32 and UInt64 below do the same.
        /// </summary>
        public static BinaryDescriptor GetDescriptor( string rawTitle, string title, byte[] binary, int startOffset, int start, int bytes, byte val, UInt64 uid )
        {
            BinaryDescriptor bin = GetDescriptorCommon( rawTitle, title, binary, startOffset, start, bytes, uid );
            bin.TextData = val.ToString();
            return bin;
        }

        public static BinaryDescriptor GetDescriptor( string rawTitle, string title, byte[] binary, int start, int bytes, byte[] val, UInt64 uid )
        {
            return GetDescriptor( rawTitle, title, binary, 0, start, bytes, val, uid );
        }

        public static BinaryDescriptor GetDescriptor( string rawTitle, byte[] binary, int start, int bytes, byte[] val, UInt64 uid )
        {
            return GetDescriptor(rawTitle, null, binary, 0, start, bytes, val, uid );
        }

        /// <summary>
        /// Renders val as two uppercase hex digits per byte with no separators, e.g. {0x0A, 0xFF}
        /// becomes "0AFF"; unlike BinaryString it neither groups nor wraps.
        /// </summary>
        public static BinaryDescriptor GetDescriptor( string rawTitle, string title, byte[] binary, int startOffset, int start, int bytes, byte[] val, UInt64 uid )
        {
            BinaryDescriptor bin = GetDescriptorCommon( rawTitle, title, binary, startOffset, start, bytes, uid );
            StringBuilder stringBuilder = new StringBuilder();
            foreach (byte b in val)
            {
                stringBuilder.Append(b.ToString("X2"));
            }
            bin.TextData = stringBuilder.ToString();
            return bin;
        }

        public static BinaryDescriptor GetDescriptor( string rawTitle, string title, byte[] binary, int start, int bytes, sbyte val, UInt64 uid )
        {
            return GetDescriptor( rawTitle, title, binary, 0, start, bytes, val, uid );
        }

        public static BinaryDescriptor GetDescriptor( string rawTitle, byte[] binary, int start, int bytes, sbyte val, UInt64 uid )
        {
            return GetDescriptor(rawTitle, null, binary, 0, start, bytes, val, uid );
        }

        public static BinaryDescriptor GetDescriptor( string rawTitle, string title, byte[] binary, int startOffset, int start, int bytes, sbyte val, UInt64 uid )
        {
            BinaryDescriptor bin = GetDescriptorCommon( rawTitle, title, binary, startOffset, start, bytes, uid );
            bin.TextData = val.ToString();
            return bin;
        }

        public static BinaryDescriptor GetDescriptor( string rawTitle, string title, byte[] binary, int start, int bytes, UInt16 val, UInt64 uid )
        {
            return GetDescriptor( rawTitle, title, binary, 0, start, bytes, val, uid );
        }

        public static BinaryDescriptor GetDescriptor( string rawTitle, byte[] binary, int start, int bytes, UInt16 val, UInt64 uid )
        {
            return GetDescriptor(rawTitle, null, binary, 0, start, bytes, val, uid );
        }

        public static BinaryDescriptor GetDescriptor( string rawTitle, string title, byte[] binary, int startOffset, int start, int bytes, UInt16 val, UInt64 uid )
        {
            BinaryDescriptor bin = GetDescriptorCommon( rawTitle, title, binary, startOffset, start, bytes, uid );
            bin.TextData = val.ToString();
            return bin;
        }

        public static BinaryDescriptor GetDescriptor( string rawTitle, string title, byte[] binary, int start, int bytes, Int16 val, UInt64 uid )
        {
            return GetDescriptor( rawTitle, title, binary, 0, start, bytes, val, uid );
        }

        public static BinaryDescriptor GetDescriptor( string rawTitle, byte[] binary, int start, int bytes, Int16 val, UInt64 uid )
        {
            return GetDescriptor(rawTitle, null, binary, 0, start, bytes, val, uid );
        }

        public static BinaryDescriptor GetDescriptor( string rawTitle, string title, byte[] binary, int startOffset, int start, int bytes, Int16 val, UInt64 uid )
        {
            BinaryDescriptor bin = GetDescriptorCommon( rawTitle, title, binary, startOffset, start, bytes, uid );
            bin.TextData = val.ToString();
            return bin;
        }

        public static BinaryDescriptor GetDescriptorHex( string rawTitle, string title, byte[] binary, int start, int bytes, UInt16 val, UInt64 uid )
        {
            return GetDescriptorHex( rawTitle, title, binary, 0, start, bytes, val, uid );
        }

        public static BinaryDescriptor GetDescriptorHex( string rawTitle, byte[] binary, int start, int bytes, UInt16 val, UInt64 uid )
        {
            return GetDescriptorHex(rawTitle, null, binary, 0, start, bytes, val, uid );
        }

        /// <summary>
        /// Formats as "0x" plus four zero-padded uppercase hex digits, e.g. 31 gives "0x001F".
        /// </summary>
        public static BinaryDescriptor GetDescriptorHex( string rawTitle, string title, byte[] binary, int startOffset, int start, int bytes, UInt16 val, UInt64 uid )
        {
            BinaryDescriptor bin = GetDescriptorCommon( rawTitle, title, binary, startOffset, start, bytes, uid );
            bin.TextData = string.Format( "0x{0:X4}", val );
            return bin;
        }

        public static BinaryDescriptor GetDescriptor( string rawTitle, string title, byte[] binary, int start, int bytes, UInt32 val, UInt64 uid )
        {
            return GetDescriptor( rawTitle, title, binary, 0, start, bytes, val, uid );
        }

        public static BinaryDescriptor GetDescriptor( string rawTitle, byte[] binary, int start, int bytes, UInt32 val, UInt64 uid )
        {
            return GetDescriptor(rawTitle, null, binary, 0, start, bytes, val, uid );
        }

        public static BinaryDescriptor GetDescriptor( string rawTitle, string title, byte[] binary, int startOffset, int start, int bytes, UInt32 val, UInt64 uid )
        {
            BinaryDescriptor bin = GetDescriptorCommon( rawTitle, title, binary, startOffset, start, bytes, uid );
            bin.TextData = val.ToString();
            return bin;
        }

        public static BinaryDescriptor GetDescriptorHex( string rawTitle, string title, byte[] binary, int start, int bytes, UInt32 val, UInt64 uid )
        {
            return GetDescriptorHex( rawTitle, title, binary, 0, start, bytes, val, uid );
        }

        public static BinaryDescriptor GetDescriptorHex( string rawTitle, byte[] binary, int start, int bytes, UInt32 val, UInt64 uid )
        {
            return GetDescriptorHex(rawTitle, null, binary, 0, start, bytes, val, uid );
        }

        /// <summary>
        /// Uses eight digits, e.g. 255 gives "0x000000FF".
        /// </summary>
        public static BinaryDescriptor GetDescriptorHex( string rawTitle, string title, byte[] binary, int startOffset, int start, int bytes, UInt32 val, UInt64 uid )
        {
            BinaryDescriptor bin = GetDescriptorCommon( rawTitle, title, binary, startOffset, start, bytes, uid );
            bin.TextData = string.Format( "0x{0:X8}", val );
            return bin;
        }

        public static BinaryDescriptor GetDescriptor( string rawTitle, string title, byte[] binary, int start, int bytes, Int32 val, UInt64 uid )
        {
            return GetDescriptor( rawTitle, title, binary, 0, start, bytes, val, uid );
        }

        public static BinaryDescriptor GetDescriptor( string rawTitle, byte[] binary, int start, int bytes, Int32 val, UInt64 uid )
        {
            return GetDescriptor(rawTitle, null, binary, 0, start, bytes, val, uid );
        }

        public static BinaryDescriptor GetDescriptor( string rawTitle, string title, byte[] binary, int startOffset, int start, int bytes, Int32 val, UInt64 uid )
        {
            BinaryDescriptor bin = GetDescriptorCommon( rawTitle, title, binary, startOffset, start, bytes, uid );
            bin.TextData = val.ToString();
            return bin;
        }

        public static BinaryDescriptor GetDescriptor( string rawTitle, string title, byte[] binary, int start, int bytes, UInt64 val, UInt64 uid )
        {
            return GetDescriptor( rawTitle, title, binary, 0, start, bytes, val, uid );
        }

        public static BinaryDescriptor GetDescriptor( string rawTitle, byte[] binary, int start, int bytes, UInt64 val, UInt64 uid )
        {
            return GetDescriptor(rawTitle, null, binary, 0, start, bytes, val, uid );
        }

        public static BinaryDescriptor GetDescriptor( string rawTitle, string title, byte[] binary, int startOffset, int start, int bytes, UInt64 val, UInt64 uid )
        {
            BinaryDescriptor bin = GetDescriptorCommon( rawTitle, title, binary, startOffset, start, bytes, uid );
            bin.TextData = val.ToString();
            return bin;
        }

        /// <summary>
        /// HexData is read from binary at start, while StartByte records startOffset + start, so
        /// startOffset moves only the reported position, not the bytes dumped. Example: startOffset
        /// 100 and start 4 dump from binary[4] and report StartByte 104.
        /// </summary>
        public static BinaryDescriptor GetDescriptorCommon( string rawTitle, string title, byte[] binary, int startOffset, int start, int bytes, UInt64 uid )
        {
            // RawTitle must be assigned before Title because the Title setter checks RawTitle. If
            // they were reversed, a non-null title would land in RawTitle and then be overwritten
            // by rawTitle.
            BinaryDescriptor bin = new BinaryDescriptor()
            {
                HexData = BinaryString( binary, start, bytes ),
                RawTitle = rawTitle,     // if title is null, rawTitle is copied
                Title = title,           // if title is set, rawTitle is not overwritten
                StartByte = startOffset + start,
                ByteCount = bytes,
                Truncated = false,
                DetailView = false,
                Uid = uid
            };

            return bin;
        }

        /// <summary>
        /// Ends every row of 16 bytes with a newline.
        /// </summary>
        public static string BinaryString(byte[] buf, int offset, int length)
        {
            return BinaryString( buf, offset, length, true );
        }

        /// <summary>
        /// Dumps up to length bytes from offset as rows of 16 bytes, each byte as two uppercase hex
        /// digits and each group of four preceded by a space, e.g. " 00010203 04050607 08090A0B
        /// 0C0D0E0F".
        /// </summary>
        public static string BinaryString(byte[] buf, int offset, int length, bool newLine)
        {
            // A range running past the buffer end is clipped to it: a 10-byte buffer with offset 6
            // and length 8 gives len 4. An offset beyond the buffer gives a negative len, so the
            // loop never runs and the result is empty.
            int len = (offset + length) <= buf.Length ? length : buf.Length - offset;
            StringBuilder result = new StringBuilder();
            StringBuilder infoBuffer = new StringBuilder();
            for (int i = 0; i < len; i += 16)
            {
                for (int j = 0; j < 16; j++)
                {
                    // The final row may hold fewer than 16 bytes; stopping here keeps reads within
                    // len.
                    if ((i + j) >= len)
                    {
                        break;
                    }
                    if (j % 4 == 0)
                    {
                        infoBuffer.Append(" ");
                    }
                    infoBuffer.Append(string.Format("{0:X2}", buf[offset + i + j]));
                }
                result.Append(infoBuffer.ToString());
                // With newLine false, rows run together and are divided only by the leading space
                // of each row's first group.
                if (newLine)
                {
                    result.Append(Environment.NewLine);
                }
                // Clears the row builder so the next row can reuse it.
                infoBuffer.Length = 0;
            }
            return result.ToString();
        }
    }
}
