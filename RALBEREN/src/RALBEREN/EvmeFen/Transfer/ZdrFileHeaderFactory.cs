/*
 * Turns a received buffer into the ZdrFileHeader subclass for its version, or returns null with an
 * error code. The checks run in order: exact 1024-byte length, "ZDR_ZOL" in the first seven bytes,
 * then the version pair against the supported list. Only after all three pass is the subclass
 * created by reflection, from a type name built from the version.
 */
using System;
using System.Reflection;

namespace RALBEREN.EvmeFen.Transfer
{
  public partial class ZdrFileHeaderFactory
  {
    public enum SupportedHeaderIds : byte
    {
      ZDR_ZOL
    }

    private sealed partial class SupportedVersion
    {
      readonly byte myMajor;
      readonly byte myMinor;

      public SupportedVersion(byte major, byte minor)
      {
        myMajor = major;
        myMinor = minor;
      }

      public bool IsEqual(byte major, byte minor)
      {
        return myMajor == major && myMinor == minor;
      }
    }

    /// <summary>
    /// Only version 1.0 is listed. Any version added here also needs a matching
    /// ZdrFileHeader_major_minor class with a byte-array constructor.
    /// </summary>
    private static SupportedVersion[] supportedVersions = 
      {
        new SupportedVersion(1, 0)
      };

    private static bool IsValidVersion(byte major, byte minor)
    {
      foreach (SupportedVersion version in supportedVersions)
      {
        if (version.IsEqual(major, minor))
          return true;
      }

      return false;
    }

    public static ZdrFileHeader CreateHeader(byte[] bytes, out ZdrResponse.ErrorCodes error)
    {
      error = ZdrResponse.ErrorCodes.NO_ERROR;
      if (bytes.Length < ZdrFileHeader.HEADER_SIZE)
      {
        error = ZdrResponse.ErrorCodes.HEADER_TOO_SMALL;
        return null;
      }
      if (bytes.Length > ZdrFileHeader.HEADER_SIZE)
      {
        error = ZdrResponse.ErrorCodes.HEADER_TOO_LARGE;
        return null;
      }

      string id = ZdrFileHeader.BytesToString(bytes, 0, 7);

      if (id != ZdrFileHeaderFactory.SupportedHeaderIds.ZDR_ZOL.ToString())
      {
        error = ZdrResponse.ErrorCodes.UNSUPPORTED_HEADER_ID;
        return null;
      }

      // Minor comes before major in the header, matching ZdrFileHeader.Offsets.
      byte minor = bytes[8];
      byte major = bytes[9];

      if (!IsValidVersion(major, minor))
      {
        error = ZdrResponse.ErrorCodes.UNSUPPORTED_VERSION;
        return null;
      }

      // Version 1.0 gives "RALBEREN.EvmeFen.Transfer.ZdrFileHeader_1_00".
      string type_name = string.Format("{0}_{1}_{2:00}", typeof(ZdrFileHeader).FullName, major, minor);
      ZdrFileHeader header;

      try
      {
        object[] args = { bytes };
        // Passes the buffer to the subclass's byte-array constructor. If the type is missing,
        // CreateInstance returns null, and that is turned into an exception so it is logged and
        // reported like a failing constructor.
        header = (ZdrFileHeader)Assembly.GetExecutingAssembly().CreateInstance(type_name, false, BindingFlags.CreateInstance, null, args, null, null);
        if (header == null)
          throw new ApplicationException("Header object creation failed");
      }
      catch (Exception ex)
      {
        ZdrFileHeaderLogger.FailureCreatingObject(type_name, ex);
        error = ZdrResponse.ErrorCodes.GENERAL_SYSTEM_FAILURE;
        return null;
      }

      return header;
    }
  }
}
