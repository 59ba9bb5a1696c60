/*
 * Renders byte data as short hex text for logging. It offers a length-prefixed preview of at most
 * ten bytes and a dash-separated dump of a whole array. A stream dump reads line-sized chunks,
 * passes each one to the array dump, and adds an ellipsis when the stream is longer than ten
 * bytes.
 */
using System.IO;

namespace RALBEREN.EvmeFen.Utils
{
    public static class ByteArrayUtils
    {
        /// <summary>
        /// Because byte[] already inherits object.ToString, a call written as array.ToString()
        /// binds to that instance method, so this one must be called as
        /// ByteArrayUtils.ToString(array); for {0x01, 0xAB} it gives "(2)01 AB ".
        /// </summary>
        public static string ToString(this byte[] array)
        {
            if (array == null)
            {
                return "not initialized";
            }

            System.Text.StringBuilder text = new System.Text.StringBuilder();
            text.AppendFormat("({0})", array.Length);
            for (int i = 0; i < 10 && i < array.Length; i++)
            {
                text.AppendFormat("{0:X2} ", array[i]);
            }

            if (array.Length > 10)
            {
                text.Append("...");
            }

            return text.ToString();
        }

        public static void HexDump(this byte[] array, TextWriter output)
        {
            if ((array != null) && (array.Length > 0))
            {
                output.WriteLine(System.BitConverter.ToString(array));
            }
        }

        /// <summary>
        /// Length needs a seekable stream, and disposing the reader at the end also closes input.
        /// </summary>
        public static void HexDump(this Stream input, TextWriter output, int bytesPerLine = 16)
        {
            using (BinaryReader reader = new BinaryReader(input))
            {
                long length = input.Length;
                long max = System.Math.Min(10, length);

                // The do-while reads at least once, so an empty stream yields one empty chunk that
                // prints nothing; with 16 bytes per line, a 100-byte stream stops after one read
                // because Position 16 already passes max 10.
                do
                {
                    byte[] bytes = reader.ReadBytes(bytesPerLine);

                    HexDump(bytes, output);
                } while (input.Position < max);

                if (10 < length)
                {
                    output.WriteLine("...");
                }
            }
        }
    }
}
