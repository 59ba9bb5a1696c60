using System.IO;

namespace GDUtilities
{
    /// <summary>
    /// CRC-16 (the IBM/ARC polynomial 0xA001 reflected, starting from 0) of a stream, read from
    /// its current position to its end.
    /// </summary>
    public class CRC16
    {
        private static readonly ushort[] table = MakeTable();

        private static ushort[] MakeTable()
        {
            ushort[] arrTable = new ushort[256];
            for (int n = 0; n < 256; n++)
            {
                int c = n;
                for (int k = 0; k < 8; k++)
                    c = (0 != (c & 1)) ? (0xA001 ^ (c >> 1)) : (c >> 1);
                arrTable[n] = (ushort)c;
            }
            return arrTable;
        }

        public static int Compute(Stream stream)
        {
            int crc = 0;
            byte[] buffer = new byte[4096];
            int nRead;
            while ((nRead = stream.Read(buffer, 0, buffer.Length)) > 0)
            {
                for (int i = 0; i < nRead; i++)
                    crc = table[(crc ^ buffer[i]) & 0xFF] ^ (crc >> 8);
            }
            return crc;
        }
    }
}
