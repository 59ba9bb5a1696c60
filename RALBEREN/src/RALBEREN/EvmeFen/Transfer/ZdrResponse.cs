/*
 * Represents the short reply sent for a request: a response name and an error code packed into 17
 * bytes. The value constructor builds a reply and GetBytes serialises it. The byte-array
 * constructor parses a received reply and falls back to UNK_FAIL or UNKNOWN when either part is
 * not recognised.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace RALBEREN.EvmeFen.Transfer
{
  public class ZdrResponse
  {
    public enum Responses : byte
    {
        UNK_FAIL = 0,
        PNG_OK = 1,
        PNG_FAIL,
        HDR_OK,
        HDR_FAIL,
        RECV_OK,
        RECV_FAIL,
        ERR,
        OK,
        HDRD,
        CH,
        PNG
    }
    public enum ErrorCodes : byte
    {
      NO_ERROR = 0,

      /// <summary>
      /// The codes are grouped by tens: the 10s for timeouts and size limits, the 20s for header
      /// content, the 40s for logon and the 50s for system failures.
      /// </summary>
      TIMED_OUT_WAITING_FOR_FULL_HEADER = 10,
      TIMED_OUT_WAITING_FOR_FULL_FILE,
      HEADER_TOO_LARGE,
      FILE_TOO_LARGE,
      HEADER_TOO_SMALL,
      
      UNSUPPORTED_HEADER_ID = 20,
      UNSUPPORTED_VERSION,
      UNSUPPORTED_OPERATION,
      INVALID_FILE_SIZE,
      INVALID_KEY_LENGTH,
      DESTINATION_TYPE_UNRECOGNIZED,
      NO_DESTINATION_NAME_SPECIFIED,
      INVALID_FAX_NUMBER,
      INVALID_EMAIL_ADDRESS,
      DISTRIBUTION_LIST_DOES_NOT_EXIST,
      DISTRIBUTION_LIST_IS_EMPTY,
      DISTRIBUTION_LIST_SOME_INVALID_CONTENTS,
      DISTRIBUTION_LIST_ALL_INVALID_CONTENTS,
      DESTINATION_TYPE_REQUIRED,

      LOGON_FAILURE = 40,
      LOGON_SYSTEM_FAILURE,
      
      SYSTEM_FAILURE_RECEIVING_FILE = 50,
      GENERAL_SYSTEM_FAILURE,
 
      UNKNOWN = 200
    }
    public const int HeaderSize = 17;

    private readonly Responses myResponse;
    private readonly ErrorCodes myError;

    public ZdrResponse(Responses response, ErrorCodes error)
    {
      myResponse = response;
      myError = error;
    }

    public ZdrResponse(byte[] bytes)
    {
      // The response is the enum name as zero-padded ASCII at the start of the buffer. An empty or
      // unknown name makes Enum.Parse throw, which gives UNK_FAIL.
      string resp = ZdrFileHeader.BytesToString(bytes, 0, 15);
      try
      {
        myResponse = (Responses)Enum.Parse(typeof(Responses), resp);
      }
      catch (Exception)
      {
        myResponse = Responses.UNK_FAIL;
      }

      // The error code is the single byte at offset 16. A value outside the enum, such as 99,
      // becomes UNKNOWN.
      byte err = bytes[16];
      if (Enum.IsDefined(typeof(ErrorCodes), err))
        myError = (ErrorCodes)err;
      else
        myError = ErrorCodes.UNKNOWN;
    }

    public override string ToString()
    {
      return string.Format("Response {0} error {1}", myResponse.ToString(), myError.ToString());
    }

    public Responses Response
    {
      get { return myResponse; }
    }

    public ErrorCodes ErrorCode
    {
      get { return myError; }
    }

    public byte[] GetBytes()
    {
      byte[] bytes = new byte[ZdrResponse.HeaderSize];
      // The longest name, "RECV_FAIL" at nine characters, ends well before the error byte, and the
      // bytes in between stay zero.
      System.Text.Encoding.ASCII.GetBytes(myResponse.ToString()).CopyTo(bytes, 0);
      bytes[16] = (byte)myError;

      return bytes;
    }
  }
}
