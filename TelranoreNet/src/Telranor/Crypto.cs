/*
 * Encrypts text with RC2 using a fixed key and initialization vector and returns base64, and
 * reverses that in DecryptText. Encryption and decryption both encode text as UTF-16 and decode
 * the same two constants, so data round-trips only while both stay unchanged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Security.Cryptography;

namespace Telranor
{
  class Crypto
  {
    /// <summary>
    /// Both constants are base64 text that every call decodes into raw bytes for the key and the
    /// vector.
    /// </summary>
    private const string _encryptionKey = "AAECAwQFBgcICQoLDA0ODw==";
    private const string _encryptionVector = "AAECAwQFBgcICQoLDA0ODw==";

    public string EncryptText(string decryptedText)
    {
      RC2 rc2 = new RC2CryptoServiceProvider();
      byte[] key = Convert.FromBase64String(_encryptionKey);
      byte[] vector = Convert.FromBase64String(_encryptionVector);
      ICryptoTransform cryptoTransform = rc2.CreateEncryptor(key, vector);

      using(var memoryStream = new MemoryStream())
      using(var cryptoStream = new CryptoStream(memoryStream, cryptoTransform, CryptoStreamMode.Write))
      {
        // Null is treated as an empty string, so it still yields a valid ciphertext instead of
        // throwing.
        if(decryptedText == null)
          decryptedText = "";

        byte[] bytText = Encoding.Unicode.GetBytes(decryptedText);
        cryptoStream.Write(bytText, 0, bytText.Length);
        // FlushFinalBlock writes the padded last block into the memory stream; reading the stream
        // before this step would drop the tail of the ciphertext.
        cryptoStream.FlushFinalBlock();
        return Convert.ToBase64String(memoryStream.ToArray());
      }
    }
    /// <summary>
    /// Returns defaultValue whenever the bool overload reports failure, including for null or empty
    /// input.
    /// </summary>
    public string DecryptText(string encryptedText, string defaultValue)
    {
      string result;
      if(!DecryptText(encryptedText, out result))
        result = defaultValue;
      return result;
    }
    public bool DecryptText(string encryptedText, out string decryptedText)
    {
      decryptedText = "";
      if(string.IsNullOrEmpty(encryptedText))
        return false;
      // Invalid base64, wrong padding or any other exception below is caught, returning false with
      // decryptedText left empty.
      try
      {
        RC2 rc2 = new RC2CryptoServiceProvider();
        byte[] key = Convert.FromBase64String(_encryptionKey);
        byte[] vector = Convert.FromBase64String(_encryptionVector);
        ICryptoTransform cryptoTransform = rc2.CreateDecryptor(key, vector);

        using(var memoryStream = new MemoryStream(Convert.FromBase64String(encryptedText)))
        using(var cryptoStream = new CryptoStream(memoryStream, cryptoTransform, CryptoStreamMode.Read))
        {
          List<byte> bytes = new List<byte>();
          int c;
          // Reads one byte at a time until ReadByte returns -1 at the end of the decrypted stream.
          do
          {
            c = cryptoStream.ReadByte();
            if(c != -1)
              bytes.Add(Convert.ToByte(c));
          }
          while(c != -1);
          decryptedText = Encoding.Unicode.GetString(bytes.ToArray());
          return true;
        }
      }
      catch { return false; }
    }
  }
}
