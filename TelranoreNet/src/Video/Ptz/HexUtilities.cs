/*
 * Converts between byte arrays and hex text. Spaces are ignored on input, and each byte is written
 * out as two lower-case digits followed by a space.
 */
using System.Text;

namespace Telranor.eNet.Video.Ptz
{
    internal static class HexUtilities
    {
        public static byte[] HexStringToBytes(string hexString)
        {
            hexString = hexString.Replace(" ", "");
            // After spaces are removed, an odd digit count makes the final Substring(i, 2) throw.
            byte[] raw = new byte[hexString.Length / 2];
            for (int i = 0; i < hexString.Length; i += 2)
            {
                raw[i / 2] = System.Convert.ToByte(hexString.Substring(i, 2), 16);
            }
            return raw;
        }

        public static string BytesToHexString(byte[] bytes)
        {
            StringBuilder hex = new StringBuilder(bytes.Length * 2);
            foreach (byte b in bytes)
                hex.AppendFormat("{0:x2} ", b);

            return hex.ToString();
        }
    }
}
