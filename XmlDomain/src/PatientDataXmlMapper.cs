/*
 * Maps a PatientData record to and from XML as a standard header plus a patient element. In both
 * directions the header goes through StandardHeaderXmlMapper and the patient body through
 * PatientDataElementXmlMapper. Any exception is handed to mediaInfo instead of propagating, so the
 * returned element or object may be only partly filled. Reading chooses the v3 or v4 layout from
 * TdrProperties.XmlFileVersion. The v4 path sets the record id itself and takes the version from
 * an optional attribute; the v3 path requires RecordId and RecordVersion attributes.
 */
using System;
using System.Xml.Linq;
using Domain;

namespace XmlDomain
{
  public class PatientDataXmlMapper : XmlBase
  {
    public const string XNamePatientData_v4 = "PatientInfo";
    public const string XNamePatientData_v3 = "PatientData";
    public static string XNamePatientData
    {
      get { return (TdrProperties.XmlFileVersion <= 3)? XNamePatientData_v3 : XNamePatientData_v4; }
    }

    public static XElement ToXml(PatientData dobj, IMediaInfo mediaInfo)
    {
      XElement xc = new XElement(XNamePatientData);
      try
      {
        // The record version is written only with optional XML enabled; when it is absent, the v4
        // reader defaults it to 3.
        if(TdrProperties.OptionalXml) {
          xc.Add(new XAttribute("TdrRecVer", dobj.Header.RecordVersion));
        }
        xc.Add(StandardHeaderXmlMapper.ToXml(dobj.Header, dobj.Case, mediaInfo));
        xc.Add(PatientDataElementXmlMapper.ToXml(dobj.Patient));
      }
      catch (Exception ex)
      {
        // mediaInfo must be non-null here, or the catch itself throws.
        mediaInfo.AddException(ex);
      }
      return xc;
    }

    public static PatientData FromXml(XElement xml, IMediaInfo mediaInfo)
    {
      PatientData dobj = new PatientData();
      try
      {
        if(TdrProperties.XmlFileVersion > 3) {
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

    private static void FromXmlV4Plus(XElement xml, IMediaInfo mediaInfo, PatientData dobj)
    {
      dobj.Header = StandardHeaderXmlMapper.FromXml(xml.Element(StandardHeaderXmlMapper.XNameStandardHeader), mediaInfo);
      // In v4 the record id comes from the enum, not the file, and it overrides whatever the
      // header mapper set.
      dobj.Header.RecordId = (ushort)RecordId.PatientData;
      dobj.Header.RecordVersion = byte.Parse(GetAttr(xml, "TdrRecVer", "3"));
      // The patient child is looked up by the v3 name "PatientData", not by the outer v4 name
      // "PatientInfo".
      dobj.Patient = PatientDataElementXmlMapper.FromXml(xml.Element(XNamePatientData_v3), dobj);
    }

    private static void FromXmlV3Minus(XElement xml, IMediaInfo mediaInfo, PatientData dobj)
    {
      dobj.Header = StandardHeaderXmlMapper.FromXml(xml.Element("StandardHeader"), mediaInfo);
      // A missing attribute makes Attribute return null, so .Value throws; FromXml catches this,
      // records it and returns the partly filled record.
      dobj.Header.RecordId = ushort.Parse(xml.Attribute("RecordId").Value);
      dobj.Header.RecordVersion = ushort.Parse(xml.Attribute("RecordVersion").Value);
      dobj.Patient = PatientDataElementXmlMapper.FromXml(xml.Element("Patient"), dobj);
    }
  }
}
