/*
 * Converts a DataChannel between its domain object and an XML element holding four child values:
 * unit type, scalar type, data type and scalar. Writing uses the version 4 child names. Reading
 * picks the version 3 or version 4 names from TdrProperties.XmlFileVersion, so that setting must
 * be in place before FromXml is called. A missing child falls back to "0" through
 * XmlBase.GetValue. Text that is present but not numeric, or out of range, throws from the Parse
 * calls straight to the caller.
 */
using System;
using System.Xml.Linq;
using Domain;

namespace XmlDomain
{
  public class DataChannelXmlMapper : XmlBase
  {
    // Version 4 names
    public const string XNameDataChannel_v4 = "DataChannel";
    public const string XNameDataChannelUnitType = "ChanType";
    public const string XNameScalar = "Scalar";
    public const string XNameScalarType = "ScalarType";
    public const string XNameDataType = "ValueDataType";

    // Version 3 names
    public const string XNameDataChannel_v3 = "DataChannel";
    public const string XNameDataChannelUnitType_v3 = "DataChannelUnitType";
    public const string XNameScalar_v3 = "Scalar";
    public const string XNameScalarType_v3 = "ScalarType";
    public const string XNameDataType_v3 = "DataType";

    // Current names
    public static string XNameDataChannel
    {
      // Versions 3 and below select the v3 constant and anything higher the v4 one; both currently
      // hold "DataChannel".
      get { return TdrProperties.XmlFileVersion <= 3 ? XNameDataChannel_v3 : XNameDataChannel_v4; }
    }

    public static XElement ToXml(DataChannel dobj)
    {
      XElement xc = new XElement(XNameDataChannel);
      // These child names are the v4 ones whatever XmlFileVersion says, so output always carries
      // "ChanType" and "ValueDataType".
      xc.Add(new XElement(XNameDataChannelUnitType, dobj.DataChannelUnitType));
      xc.Add(new XElement(XNameScalarType, dobj.ScalarType));
      xc.Add(new XElement(XNameDataType, dobj.DataType));
      xc.Add(new XElement(XNameScalar, dobj.Scalar));

      return xc;
    }

    public static DataChannel FromXml(XElement xml, DomainDataRecord container)
    {
      DataChannel dobj = new DataChannel(container);
      // Example: XmlFileVersion 4 routes to FromXmlV4Plus, while 3 or 2 routes to FromXmlV3Minus.
      if(TdrProperties.XmlFileVersion > 3) {
        FromXmlV4Plus(xml, dobj);
      } else {
        FromXmlV3Minus(xml, dobj);
      }
      return dobj;
    }

    private static void FromXmlV4Plus(XElement xml, DataChannel dobj)
    {
      dobj.DataChannelUnitType = ushort.Parse(GetValue(xml, XNameDataChannelUnitType, "0"));
      // byte.Parse throws OverflowException for text above 255, e.g. "300", and nothing here
      // catches it.
      dobj.ScalarType = byte.Parse(GetValue(xml, XNameScalarType, "0"));
      dobj.DataType = byte.Parse(GetValue(xml, XNameDataType, "0"));
      dobj.Scalar = uint.Parse(GetValue(xml, XNameScalar, "0"));
    }

    private static void FromXmlV3Minus(XElement xml, DataChannel dobj)
    {
      // Only the unit type and data type names differ from v4; the scalar and scalar type names
      // are the same strings in both versions.
      dobj.DataChannelUnitType = ushort.Parse(GetValue(xml, XNameDataChannelUnitType_v3, "0"));
      dobj.Scalar = uint.Parse(GetValue(xml, XNameScalar, "0"));
      dobj.ScalarType = byte.Parse(GetValue(xml, XNameScalarType, "0"));
      dobj.DataType = byte.Parse(GetValue(xml, XNameDataType_v3, "0"));
    }
  }
}
