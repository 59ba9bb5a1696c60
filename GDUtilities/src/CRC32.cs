using System.IO;

namespace GDUtilities
{
    /// <summary>
    /// CRC-32 (the polynomial of zip and Ethernet, 0xEDB88320 reflected) of a stream, read from
    /// its current position to its end.
    /// </summary>
    public class CRC32
    {
        private static readonly uint[] table = MakeTable();

        private static uint[] MakeTable()
        {
            uint[] arrTable = new uint[256];
            for (uint n = 0; n < 256; n++)
            {
                uint c = n;
                for (int k = 0; k < 8; k++)
                    c = (0 != (c & 1)) ? (0xEDB88320 ^ (c >> 1)) : (c >> 1);
                arrTable[n] = c;
            }
            return arrTable;
        }

        public static int Compute(Stream stream)
        {
            uint crc = 0xFFFFFFFF;
            byte[] buffer = new byte[4096];
            int nRead;
            while ((nRead = stream.Read(buffer, 0, buffer.Length)) > 0)
            {
                for (int i = 0; i < nRead; i++)
                    crc = table[(crc ^ buffer[i]) & 0xFF] ^ (crc >> 8);
            }
            return unchecked((int)(crc ^ 0xFFFFFFFF));
        }
    }
}
