/*
 * Writes log lines for header events through the inherited Log method. Every method catches its
 * own exceptions, so a logging failure never reaches the caller.
 */
using System;

namespace RALBEREN.EvmeFen.Transfer
{
  public class ZdrFileHeaderLogger: DunLogger
  {

    public static void ReceivedRequest(string Customer, string Operation, string FileName, uint FileSize, byte DestinationType, string Destination, string DestinationName)
    {
      try
      {
        // A zero destination type is shown as the character '0', so the log line contains a
        // visible placeholder instead of a null character.
        if (DestinationType == 0)
          DestinationType = (byte)'0';

        if (DestinationName == null || DestinationName == string.Empty)
          DestinationName = "(none)";

        Log(Level.INFO, string.Format("Client {0}: {1}: {2}: size {3} type {4} destination:{5}: destination name: {6}", Customer, Operation, FileName, FileSize, (char)DestinationType, Destination, DestinationName ));
      }
      catch (Exception) { }
    }

    public static void FailureCreatingObject(string ClassName, Exception ex)
    {
      try
      {
        Log(Level.ERROR, string.Format("Failure creating object from class {0}; {1}", ClassName, ex.Message));
        // Recurses down the InnerException chain and logs one ERROR line for each nested
        // exception.
        if (ex.InnerException != null)
          FailureCreatingObject(ClassName, ex.InnerException);
      }
      catch (Exception) { }
    }

    public static void InvalidFileSize(string CustomerId, string FileName, string Operation, uint FileSize, uint MinFileSize)
    {
      try
      {
        // The arguments are placed out of order so the line starts with customer, file name and
        // operation, for example "C1: a.txt: OP: Invalid file size 10; expected 64".
        Log(Level.WARN, string.Format("{2}: {3}: {4}: Invalid file size {0}; expected {1}", FileSize, MinFileSize, CustomerId, FileName, Operation));
      }
      catch (Exception) { }
    }

    public static void FileTooLarge(string CustomerId, string FileName, string Operation, uint FileSize, uint MaxFileSize)
    {
      try
      {
        Log(Level.WARN, string.Format("{2}: {3}: {4}: File size too large {0}; max {1}.", FileSize, MaxFileSize, CustomerId, FileName, Operation));
      }
      catch (Exception) { }
    }
  }
}
