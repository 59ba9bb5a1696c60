/*
 * Maps a SelfTestFailure record, made of a standard header and a list of self-test entries, to and
 * from XML. Writing emits the header, an optional device count and then one element per entry
 * through SelfTestDataElementXmlMapper. Reading picks the v3 or v4 layout from
 * TdrProperties.XmlFileVersion and adds each parsed entry back with AddSelfTest. In both
 * directions exceptions go to mediaInfo, so callers get a possibly partial result rather than an
 * error.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Domain;

namespace XmlDomain
{
  public class SelfTestFailureXmlMapper : XmlBase
  {
    // Version 4 names
    public const string XNameSelfTestFailure_v4 = "SelfTestFailure";
    public const string XNameDeviceCount = "DevCnt";
    // Version 3 names
    public const string XNameSelfTestFailure_v3 = "SelfTestFailure";
    public const string XNameDeviceCount_v3 = "DeviceCount";
    // Current names
    public static string XNameSelfTestFailure
    {
      get { return TdrProperties.XmlFileVersion <= 3 ? XNameSelfTestFailure_v3 : XNameSelfTestFailure_v4; }
    }

    public static XElement ToXml(SelfTestFailure dobj, IMediaInfo mediaInfo)
    {
      XElement xc = new XElement(XNameSelfTestFailure);
      try
      {
        // TdrRecVer is written only with optional XML; the v4 reader then falls back to version 1.
        if(TdrProperties.OptionalXml) {
          xc.Add(new XAttribute("TdrRecVer", dobj.Header.RecordVersion));
        }
        xc.Add(StandardHeaderXmlMapper.ToXml(dobj.Header, dobj.Case, mediaInfo));
        // DevCnt is also optional, and when it is absent the v4 reader derives the count from the
        // self-test elements.
        if(TdrProperties.OptionalXml) {
          xc.Add(new XElement(XNameDeviceCount, dobj.DeviceCount.ToString()));
        }
        foreach (SelfTestDataElement dselfTest in dobj.SelfTestList)
        {
          xc.Add(SelfTestDataElementXmlMapper.ToXml(dselfTest));
        }
      }
      catch (Exception ex)
      {
        mediaInfo.AddException(ex);
      }
      return xc;
    }

    public static SelfTestFailure FromXml(XElement xml, IMediaInfo mediaInfo)
    {
      SelfTestFailure dobj = new SelfTestFailure();
      try
      {
        if (TdrProperties.XmlFileVersion > 3)
        {
          FromXmlV4Plus(xml, mediaInfo, dobj);
        }
        else
        {
          FromXmlV3Minus(xml, mediaInfo, dobj);
        }
      }
      catch (Exception ex)
      {
        mediaInfo.AddException(ex);
      }
      return dobj;
    }

    private static void FromXmlV4Plus(XElement xml, IMediaInfo mediaInfo, SelfTestFailure dobj)
    {
      dobj.Header = StandardHeaderXmlMapper.FromXml(xml.Element(StandardHeaderXmlMapper.XNameStandardHeader), mediaInfo);
      dobj.Header.RecordId = (ushort)RecordId.SelfTestFailure;
      // Record version defaults to 1 when the TdrRecVer attribute is missing.
      dobj.Header.RecordVersion = byte.Parse(GetAttr(xml, "TdrRecVer", "1"));
      dobj.DeviceCount = ushort.Parse(GetValue(xml, XNameDeviceCount, "0"));

      // Elements() is evaluated lazily, so Count() and the foreach below each enumerate the
      // children separately.
      var selfs = xml.Elements(SelfTestDataElementXmlMapper.XNameSelfTest);
      // A count of zero is treated as absent. Example: no DevCnt and three SelfTest children gives
      // DeviceCount 3. An explicit DevCnt of 5 is kept even if fewer children are present.
      if (dobj.DeviceCount == 0)
      {
        dobj.DeviceCount = (ushort)selfs.Count();
      }
      foreach (var sel in selfs)
      {
        dobj.AddSelfTest(SelfTestDataElementXmlMapper.FromXml(sel, dobj));
      }
    }

    private static void FromXmlV3Minus(XElement xml, IMediaInfo mediaInfo, SelfTestFailure dobj)
    {
      dobj.Header = StandardHeaderXmlMapper.FromXml(xml.Element("StandardHeader"), mediaInfo);
      // Parsing through byte limits the v3 RecordId and RecordVersion to 0..255; larger text
      // throws and is recorded by FromXml.
      dobj.Header.RecordId = (ushort)byte.Parse(xml.Attribute("RecordId").Value);
      dobj.Header.RecordVersion = (ushort)byte.Parse(xml.Attribute("RecordVersion").Value);
      // Unlike v4, a missing or zero v3 device count is kept as read and not recomputed from the
      // entries.
      dobj.DeviceCount = ushort.Parse(GetValue(xml, XNameDeviceCount_v3, "0"));

      var selfs = xml.Elements("SelfTest");
      foreach (var sel in selfs)
      {
        dobj.AddSelfTest(SelfTestDataElementXmlMapper.FromXml(sel, dobj));
      }
    }
  }
}
