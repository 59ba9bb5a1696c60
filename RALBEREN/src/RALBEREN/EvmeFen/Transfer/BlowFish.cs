// Written for this build: the Blowfish helper of the dial-up header was missing. It hands on to
// the Blowfish cipher of BlowfishCS (ECB, block by block, in place on a copy).
using BlowfishCS;

namespace RALBEREN.EvmeFen.Transfer
{
    /// <summary>
    /// Encrypts and decrypts the password field of a ZDR header with the header's key.
    /// </summary>
    internal static class BlowFish
    {
        public static byte[] RALBERENEncrypt(byte[] key, byte[] data)
        {
            return Process(key, data, true);
        }

        public static byte[] RALBERENDecrypt(byte[] key, byte[] data)
        {
            return Process(key, data, false);
        }

        private static byte[] Process(byte[] key, byte[] data, bool encrypt)
        {
            char[] password = new char[key.Length];
            for (int i = 0; i < key.Length; i++)
            {
                password[i] = (char)key[i];
            }
            ZBlowfishCS cipher = new ZBlowfishCS();
            cipher.SetPassword(password, password.Length);
            byte[] result = (byte[])data.Clone();
            if (encrypt)
            {
                cipher.Encrypt(result, 0, result.Length);
            }
            else
            {
                cipher.Decrypt(result, 0, result.Length);
            }
            return result;
        }
    }
}
