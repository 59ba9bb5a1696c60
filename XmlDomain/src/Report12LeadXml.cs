/*
 * Writes an empty Report12Lead element, and its reader returns null without looking at its input.
 */
using System.Xml.Linq;
using Domain;

namespace XmlDomain
{
  public class Report12LeadXml
  {
    public static string XNameReport12Lead = "Report12Lead";

    public static XElement ToXml(Report12Lead dobj)
    {
      XElement xc = new XElement(XNameReport12Lead);
      // NOT CURRENTLY NEEDED
      return xc;
    }

    public static Case FromXml(XElement xml)
    {
      return null;
    }

  }
}
