/*
 * Version 1.0 of the request header maps each field to a fixed byte offset. The byte-array
 * constructor decodes the fields and the Bytes getter encodes them. IsValid checks a decoded
 * header and chooses the response code to send back, and Process then routes the request to the
 * ClientHandler's ping or file path. The password is carried encrypted with the key from the same
 * header.
 */
using System;
using System.Collections.Generic;
using System.Text;
using RALBEREN.EvmeFen.Utils;

namespace RALBEREN.EvmeFen.Transfer
{
  public class ZdrFileHeader_1_00 : ZdrFileHeader
  {
    public ZdrFileHeader_1_00(string Operation, string FileName, uint FileSize, byte[] EncryptionKey, string CustomerId, string Password, byte DestinationType, string DestinationName, string Destination)
      : base((byte)1, 0, Operation, FileName, FileSize, EncryptionKey, CustomerId, Password, DestinationType, DestinationName, Destination)
    {
    }

    /// <summary>
    /// Layout: operation at 10 (3 bytes), size at 16 (4), file name at 20 (31), key length at 52,
    /// key at 53 (up to 62), destination type at 116, destination name at 117 (64), destination at
    /// 182 (64), customer at 247 (32), encrypted password at 280 (32).
    /// </summary>
    public ZdrFileHeader_1_00(byte[] RawBytes)
      : base((byte)1, 0, RawBytes)
    {
      myOperation = BytesToString(RawBytes, 10, 3);
      myFileName = BytesToString(RawBytes, 20, 31);
      // BitConverter uses the machine's byte order, the same order the Bytes getter writes.
      myFileSize = BitConverter.ToUInt32(RawBytes, 16);

      byte encryption_key_length = RawBytes[52];
      // A key length of 0 or more than 62 leaves the key empty and the password blank, which
      // IsValid rejects with INVALID_KEY_LENGTH. The largest key, 53 + 62 = 115, stops short of
      // the destination type at 116.
      if (0 < encryption_key_length && 62 >= encryption_key_length)
      {
        myEncryptionKey = new byte[encryption_key_length];
        Array.Copy(RawBytes, 53, myEncryptionKey, 0, encryption_key_length);

        byte[] enc_pass = new byte[32];
        Array.Copy(RawBytes, 280, enc_pass, 0, enc_pass.Length);
        byte[] clear_pass = BlowFish.RALBERENDecrypt(myEncryptionKey, enc_pass);
        myPassword = BytesToString(clear_pass, 0, clear_pass.Length);
      }
      else
      {
        myEncryptionKey = new byte[0];
        myPassword = string.Empty;
      }
      myCustomerId = BytesToString(RawBytes, 247, 32);

      myDestinationType = RawBytes[116];
      myDestinationName = BytesToString(RawBytes, 117, 64);
      myDestination = BytesToString(RawBytes, 182, 64);

      // Logs every decoded request, whether or not it later passes IsValid.
      ZdrFileHeaderLogger.ReceivedRequest(myCustomerId, myOperation, myFileName, myFileSize, myDestinationType, myDestination, myDestinationName);
    }

    public override bool IsValid(out ZdrResponse.Responses response, out ZdrResponse.ErrorCodes error)
    {
      // A ping is recognised by ClientHandler.oursPNG and needs only a key. Every other operation
      // also goes through the destination, operation and size checks.
      bool isPing = myOperation == ClientHandler.oursPNG;
      ZdrResponse.Responses fail_response = isPing ? ZdrResponse.Responses.PNG_FAIL : ZdrResponse.Responses.HDR_FAIL;
      if (myEncryptionKey.Length == 0)
      {
        response = fail_response;
        error = ZdrResponse.ErrorCodes.INVALID_KEY_LENGTH;
        return false;
      }

      if (!isPing)
      {
        // A distribution-list request may omit the destination name, but email, fax or any other
        // type must give one.
        if (myDestinationType != DestinationTypes.DistributionList)
        {
          if (myDestinationName == null || myDestinationName == string.Empty)
          {
            response = fail_response;
            error = ZdrResponse.ErrorCodes.NO_DESTINATION_NAME_SPECIFIED;
            return false;
          }
        }

        if (!ClientHandler.IsValidOperation(myOperation))
        {
          ClientHandlerLogger.UnsupportedOperation(myOperation, myCustomerId);
          response = fail_response;
          error = ZdrResponse.ErrorCodes.UNSUPPORTED_OPERATION;
          return false;
        }

        const uint MIN_FILE_SIZE = 64;
        const uint MAX_MIN_FILE_SIZE = 327680; //320k

        // Accepted sizes run from 64 to 327680 bytes inclusive: 63 fails with INVALID_FILE_SIZE
        // and 327681 fails with FILE_TOO_LARGE.
        if (myFileSize < MIN_FILE_SIZE)
        {
          response = fail_response;
          error = ZdrResponse.ErrorCodes.INVALID_FILE_SIZE;
          ZdrFileHeaderLogger.InvalidFileSize(myCustomerId, myFileName, myOperation, myFileSize, MIN_FILE_SIZE);
          return false;
        }

        if (myFileSize > MAX_MIN_FILE_SIZE)
        {
          response = fail_response;
          error = ZdrResponse.ErrorCodes.FILE_TOO_LARGE;
          ZdrFileHeaderLogger.FileTooLarge(myCustomerId, myFileName, myOperation, myFileSize, MAX_MIN_FILE_SIZE);
          return false;
        }
      }

      response = isPing ? ZdrResponse.Responses.PNG_OK : ZdrResponse.Responses.HDR_OK;
      error = ZdrResponse.ErrorCodes.NO_ERROR;
      return true;
    }

    public override byte[] Bytes
    {
      get
      {
        // A buffer assigned through the setter is returned as it is. Otherwise a new buffer is
        // built on every call and is not stored.
        if (myBytes != null)
          return myBytes;

        byte[] header = new byte[ZdrFileHeader.HEADER_SIZE];
        CopyTo(header, 0, myHeaderId);
        header[(int)Offsets.MajorVersion] = myMajorVersion;
        header[(int)Offsets.MinorVersion] = myMinorVersion;
        CopyTo(header, 10 /* op */, myOperation);
        CopyTo(header, 20, myFileName);
        BitConverter.GetBytes(myFileSize).CopyTo(header, 16);
        header[52] = (byte)myEncryptionKey.Length;
        myEncryptionKey.CopyTo(header, 53);
        CopyTo(header, 247, myCustomerId);

        // The password is zero-padded to 32 bytes before encryption and written at 280, the slot
        // the constructor decrypts from.
        byte[] password = new byte[32];
        Array.Clear(password, 0, password.Length);
        Array.Copy(ASCIIEncoding.ASCII.GetBytes(myPassword), password, myPassword.Length);

        byte[] encrypted_pass = BlowFish.RALBERENEncrypt(myEncryptionKey, password);
        Array.Copy(encrypted_pass, 0, header, 280, encrypted_pass.Length);
        header[116] = myDestinationType;
        CopyTo(header, 117, myDestinationName);
        CopyTo(header, 182, myDestination);
        return header;
      }
      set
      {
        myBytes = value;
      }
    }

    public override bool Process(ClientHandler handler)
    {
      if (myOperation == ClientHandler.oursPNG)
        return handler.ProcessPing(myCustomerId, myPassword, myDestinationType, myDestination);

      // Passes the raw header bytes along with the decoded fields; the raw bytes are null for a
      // header built from values.
      return handler.ProcessFile(myOperation, myCustomerId, myPassword, myDestinationType, myDestination, myDestinationName, myFileName, myFileSize, myEncryptionKey, myRawBytes);
    }
  }
}
