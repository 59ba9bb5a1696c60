// Stand-in for BlowfishCS.ZBlowfishCS, the Blowfish cipher library that the record mappers call.
// The cipher itself is BouncyCastle's Blowfish engine, used block by block (ECB) in place.
using System;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;

namespace BlowfishCS
{
    public class ZBlowfishCS
    {
        private const int BlockSize = 8;

        private byte[] mKey;

        /// <summary>
        /// Sets the key: the first length characters, one byte each.
        /// </summary>
        public void SetPassword(char[] password, int length)
        {
            mKey = new byte[length];
            for (int i = 0; i < length; i++)
            {
                mKey[i] = (byte)password[i];
            }
        }

        /// <summary>
        /// Encrypts length bytes of buf from offset in place; returns 1 when length is not a
        /// multiple of 8 bytes (nothing is changed), else 0.
        /// </summary>
        public int Encrypt(byte[] buf, int offset, int length)
        {
            return Process(true, buf, offset, length);
        }

        /// <summary>
        /// Decrypts length bytes of buf from offset in place; returns 1 when length is not a
        /// multiple of 8 bytes (nothing is changed), else 0.
        /// </summary>
        public int Decrypt(byte[] buf, int offset, int length)
        {
            return Process(false, buf, offset, length);
        }

        private int Process(bool encrypt, byte[] buf, int offset, int length)
        {
            if (length % BlockSize != 0)
            {
                return 1;
            }
            BlowfishEngine engine = new BlowfishEngine();
            engine.Init(encrypt, new KeyParameter(mKey));
            for (int i = offset; i < offset + length; i += BlockSize)
            {
                engine.ProcessBlock(buf, i, buf, i);
            }
            return 0;
        }
    }
}
