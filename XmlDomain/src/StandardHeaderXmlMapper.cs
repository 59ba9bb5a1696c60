/*
 * Converts the standard header that the record mappers embed to and from XML, together with media
 * details (source file, partition and offset) held in IMediaInfo. Writing uses the v4 element
 * names, and the optional fields and media details appear only when TdrProperties.OptionalXml is
 * set. Reading selects the v3 or v4 name set from TdrProperties.XmlFileVersion and fills a new
 * StandardHeader. Media details are written back into mediaInfo, not into the header. Callers
 * overwrite RecordId and RecordVersion after this mapper returns.
 */
using System;
using System.Globalization;
using System.Xml.Linq;
using Domain;

namespace XmlDomain
{
  public class StandardHeaderXmlMapper : XmlBase
  {
    // Version 4 Names
    private const string XNameStandardHeader_v4 = "StdHdr";
    public const string XNameLength = "Length";
    public const string XNameHeaderVersion = "HdrVer";
    public const string XNameCaseListId = "CaseListId";
    public const string XNameCaseId = "CaseId";
    public const string XNameRecordVersion = "TdrRecVer";
    public const string XNameDateTime = "DevDateTime";
    public const string XNameRawDateTime = "RawDateTime";
    public const string XNameElapsedTime = "ElapsedTime";
    public const string XNameMillisecondMarker = "MsecTime";
    public const string XNameSourceFile = "SrcFile";
    public const string XNameSourcePartition = "SrcPart";
    public const string XNameSourceOffset = "SrcOffset";
    public const string XNameError = "Error";

    // Version 3 Names
    public const string XNameStandardHeader_v3 = "StandardHeader";
    public const string XNameLength_v3 = "Length";
    public const string XNameHeaderVersion_v3 = "HeaderVersion";
    public const string XNameCaseListId_v3 = "CaseListId";
    public const string XNameRecordId_v3 = "RecordId";
    public const string XNameRecordVersion_v3 = "RecordVersion";
    public const string XNameDateTime_v3 = "DateTime";
    public const string XNameElapsedTime_v3 = "ElapsedTime";
    public const string XNameMillisecondMarker_v3 = "MillisecondMarker";
    public const string XNameSourceFile_v3 = "SourceFile";
    public const string XNameSourcePartition_v3 = "SourcePartition";
    public const string XNameSourceOffset_v3 = "SourceOffset";

    public static string XNameStandardHeader
    {
      // Versions 3 and below use "StandardHeader" and later versions use "StdHdr"; ToXml ignores
      // this property.
      get { return (TdrProperties.XmlFileVersion <= 3)? XNameStandardHeader_v3 : XNameStandardHeader_v4; }
    }

    /// <summary>
    /// Writes the v4 layout, whatever the configured file version. Every failure is collected
    /// into mediaInfo, so mediaInfo must not be null when an exception occurs.
    /// </summary>
    public static XElement ToXml(StandardHeader dobj, Case caseInfo, IMediaInfo mediaInfo)
    {
      // The element is always named "StdHdr", so with XmlFileVersion 3, FromXml looks for
      // "StandardHeader" and would not find this output.
      XElement xc = new XElement(XNameStandardHeader_v4);
      try
      {
        xc.Add(new XElement(XNameMillisecondMarker, dobj.MillisecondMarker.ToString()));
        // Length, header version and case list id are optional on output; readers default each of
        // them to 0 when missing.
        if (TdrProperties.OptionalXml)
        {
          xc.Add(new XElement(XNameLength, dobj.Length.ToString()));
          xc.Add(new XElement(XNameHeaderVersion, dobj.HeaderVersion.ToString()));
          xc.Add(new XElement(XNameCaseListId, dobj.CaseListId.ToString()));
          if(caseInfo != null) {
            xc.Add(new XElement("UniqueCaseId", caseInfo.UniqueCaseId));
          }
        }
        // The date, elapsed time and millisecond marker are written unconditionally, because the
        // readers treat them as required.
        xc.Add(new XElement(XNameDateTime, ConversionUtil.DateTimeToXml(dobj.LocalDateTime)));
        xc.Add(new XElement(XNameElapsedTime, dobj.ElapsedTime.ToString()));
        if (TdrProperties.OptionalXml)
        {
          // Media information
          if (mediaInfo != null) xc.Add(new XElement(XNameSourceFile, mediaInfo.Source));
          if (mediaInfo != null)
          {
            // The partition element is skipped when no Partition is set, but the offset is still
            // written.
            if (mediaInfo.Partition != null)
            {
              xc.Add(new XElement(XNameSourcePartition, mediaInfo.Partition.PartitionName));
            }
            // The offset is written as at least eight uppercase hex digits, e.g. 255 becomes
            // "000000FF", matching the HexNumber parse on read.
            xc.Add(new XElement(XNameSourceOffset, mediaInfo.MediaLinkOffset.ToString("X8")));
          }
        }

      }
      catch (Exception ex)
      {
        // Any failure leaves xc holding only the children added so far.
        mediaInfo.AddException(ex);
      }
      return xc;
    }

    public static StandardHeader FromXml(XElement xml, IMediaInfo mediaInfo)
    {
      StandardHeader dobj = new StandardHeader();
      try
      {
        if (TdrProperties.XmlFileVersion > 3) {
          FromXmlV4Plus(xml, mediaInfo, dobj);
        } else {
          FromXmlV3Minus(xml, mediaInfo, dobj);
        }
      }
      catch (Exception ex)
      {
        mediaInfo.AddException(ex);
      }
      return dobj;
    }

    private static void FromXmlV4Plus(XElement xml, IMediaInfo mediaInfo, StandardHeader dobj)
    {
      // Optional Elements
      dobj.Length = uint.Parse(GetValue(xml, XNameLength, "0"));
      dobj.HeaderVersion = ushort.Parse(GetValue(xml, XNameHeaderVersion, "0"));
      // Parse failures in any field, including overflow such as a Length beyond uint range, abort
      // the rest of the read, and FromXml records them.
      dobj.CaseListId = ushort.Parse(GetValue(xml, XNameCaseListId, "0"));

      // Required Elements
      string sDateTime = GetValue(xml, XNameDateTime, "1970-01-01T00:00:00.00");
      // A missing date falls back to midnight 1970-01-01 before conversion, so the header always
      // gets some date.
      dobj.LocalDateTime = ConversionUtil.XmlToDateTime(sDateTime, false);
      dobj.ElapsedTime = uint.Parse(GetValue(xml, XNameElapsedTime, "0"));
      dobj.MillisecondMarker = ulong.Parse(GetValue(xml, XNameMillisecondMarker, "0"));

      // Media information
      if (mediaInfo != null) mediaInfo.Source = GetValue(xml, XNameSourceFile, null);
      // Partition name and offset are read only if the caller already supplied a mediaInfo with a
      // Partition; otherwise they are ignored.
      if (mediaInfo != null && mediaInfo.Partition != null)
      {
        mediaInfo.Partition.PartitionName = GetValue(xml, XNameSourcePartition, null);
        // HexNumber accepts digits without a prefix, so "000000FF" yields 255 but "0xFF" throws.
        mediaInfo.MediaLinkOffset = long.Parse(GetValue(xml, XNameSourceOffset, "0"),
          System.Globalization.NumberStyles.HexNumber);
      }
      // Each Error child becomes an ApplicationException in mediaInfo. When Error children exist,
      // a null mediaInfo makes both this call and the catch in FromXml throw.
      var errors = xml.Elements(XNameError);
      foreach (var elem in errors)
      {
        mediaInfo.AddException(new ApplicationException("XML or transmission error: " + elem.Value));
      }
    }

    private static void FromXmlV3Minus(XElement xml, IMediaInfo mediaInfo, StandardHeader dobj)
    {
      // Optional Elements
      dobj.Length = uint.Parse(GetValue(xml, XNameLength_v3, "0"));
      dobj.HeaderVersion = ushort.Parse(GetValue(xml, XNameHeaderVersion_v3, "0"));
      dobj.CaseListId = ushort.Parse(GetValue(xml, XNameCaseListId_v3, "0"));

      // Required Elements
      string sDateTime = GetValue(xml, XNameDateTime_v3, "1970-01-01T00:00:00.00");
      IFormatProvider ifp = new CultureInfo("en-US");
      // The v3 date must match this pattern exactly, with two fractional digits; one or three
      // digits throw FormatException, which FromXml records.
      dobj.LocalDateTime = DateTime.ParseExact(sDateTime,"yyyy-MM-ddTHH:mm:ss.ff", ifp);
      dobj.ElapsedTime = uint.Parse(GetValue(xml, XNameElapsedTime_v3, "0"));
      dobj.MillisecondMarker = ulong.Parse(GetValue(xml, XNameMillisecondMarker_v3, "0"));

      // Media information
      if (mediaInfo != null) mediaInfo.Source = GetValue(xml, XNameSourceFile_v3, null);
      // Same rule as v4: media details are read only into an existing Partition.
      if (mediaInfo != null && mediaInfo.Partition != null)
      {
        mediaInfo.Partition.PartitionName = GetValue(xml, XNameSourcePartition_v3, null);
        mediaInfo.MediaLinkOffset = long.Parse(GetValue(xml, XNameSourceOffset_v3, "0"), System.Globalization.NumberStyles.HexNumber);
      }
    }

  }
}
