using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Telranor.Utilities
{
    /// <summary>
    /// Encrypts text and files at rest with a pass phrase: AES-256 in CBC mode with PKCS7 padding,
    /// the key being the SHA-256 hash of the pass phrase in UTF-8, and a random 16-byte IV written
    /// in front of the cipher text. Strings come back as Base64.
    /// </summary>
    public static class Encryption
    {
        /// <summary>
        /// The pass phrase of the message store.
        /// </summary>
        public const string GdKey = "GD_KEY_PLACEHOLDER";

        private const int IV_SIZE = 16;

        public static string EncryptString(string text, string passPhrase)
        {
            if (text == null)
                return null;
            return Convert.ToBase64String(Encrypt(Encoding.UTF8.GetBytes(text), passPhrase));
        }

        /// <summary>
        /// Null stays null; text that is not Base64, or not encrypted with this pass phrase, gives
        /// an empty string.
        /// </summary>
        public static string DecryptString(string encryptedText, string passPhrase)
        {
            if (encryptedText == null)
                return null;
            try
            {
                return Encoding.UTF8.GetString(Decrypt(Convert.FromBase64String(encryptedText), passPhrase));
            }
            catch (FormatException)
            {
                return "";
            }
            catch (CryptographicException)
            {
                return "";
            }
        }

        public static bool EncryptFile(string inputPath, string outputPath, string passPhrase)
        {
            try
            {
                File.WriteAllBytes(outputPath, Encrypt(File.ReadAllBytes(inputPath), passPhrase));
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool DecryptFile(string inputPath, string outputPath, string passPhrase)
        {
            try
            {
                File.WriteAllBytes(outputPath, Decrypt(File.ReadAllBytes(inputPath), passPhrase));
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// With a pass phrase: whether the file decrypts with it. Without one (null or empty):
        /// whether the file has the layout of an encrypted file (an IV and whole cipher blocks).
        /// </summary>
        public static bool CanBeDecrypted(string path, string passPhrase)
        {
            try
            {
                if (string.IsNullOrEmpty(passPhrase))
                {
                    long length = new FileInfo(path).Length;
                    return length >= IV_SIZE * 2 && length % IV_SIZE == 0;
                }
                Decrypt(File.ReadAllBytes(path), passPhrase);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static byte[] Encrypt(byte[] data, string passPhrase)
        {
            using (var aes = CreateAes(passPhrase))
            {
                aes.GenerateIV();
                using (var encryptor = aes.CreateEncryptor())
                using (var output = new MemoryStream())
                {
                    output.Write(aes.IV, 0, IV_SIZE);
                    using (var cryptoStream = new CryptoStream(output, encryptor, CryptoStreamMode.Write))
                    {
                        cryptoStream.Write(data, 0, data.Length);
                    }
                    return output.ToArray();
                }
            }
        }

        private static byte[] Decrypt(byte[] data, string passPhrase)
        {
            if (data.Length < IV_SIZE * 2)
                throw new CryptographicException("Too short to be encrypted.");
            using (var aes = CreateAes(passPhrase))
            {
                var iv = new byte[IV_SIZE];
                Array.Copy(data, iv, IV_SIZE);
                aes.IV = iv;
                using (var decryptor = aes.CreateDecryptor())
                {
                    return decryptor.TransformFinalBlock(data, IV_SIZE, data.Length - IV_SIZE);
                }
            }
        }

        private static Aes CreateAes(string passPhrase)
        {
            var aes = Aes.Create();
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            using (var sha = SHA256.Create())
            {
                aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(passPhrase ?? ""));
            }
            return aes;
        }
    }
}
