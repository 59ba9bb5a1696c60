/*
 * Shared helpers for the XML mappers: they read child elements and attributes as strings, booleans
 * and numbers with defaults, build dotted element paths for messages, and clean up text and
 * booleans for writing. The string getters return the default when the element or its parent is
 * null. The typed numeric getters use the default only for a missing node. For text that will not
 * parse, they record an ApplicationException in an IMediaInfo and return 0 rather than the
 * default. Those getters assume a non-null mediaInfo. Boolean parsing accepts a fixed set of words
 * and digits and throws on anything else unless a mediaInfo collects the error.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Domain;

namespace XmlDomain
{
  public class XmlBase
  {
    public const string XNameXidCode = "XidCode";
    public const string XNameXidCode_v3 = "XidCode";

    public static string GetValue(XElement xe, string name, string defaultVal)
    {
      // A null parent counts as a missing child, so passing the result of an Element lookup that
      // found nothing just yields the default.
      XElement xc = (xe == null) ? null : xe.Element(name);
      if (xc == null)
      {
        return defaultVal;
      }
      // Value joins all descendant text, so an empty element returns "" rather than the default.
      return xc.Value;
    }

    public static string GetOptionalValue(XElement xe, string name, string defaultVal, DomainDataRecord dobj, string member)
    {
      string val = null;
      XElement xc = (xe == null) ? null : xe.Element(name);
      if (xc != null)
      {
        val = xc.Value;
      }
      else
      {
        val = defaultVal;
        // dobj must be non-null whenever the element is absent; a present element never touches
        // it.
        dobj.AddMissingOptional(member);
      }
      return val;
    }

    public static string GetAttr(XElement xe, string name, string defaultVal)
    {
      XAttribute xa = (xe == null) ? null : xe.Attribute(name);
      if (xa == null)
      {
        return defaultVal;
      }
      return xa.Value;
    }

    public static bool GetBoolValue(XElement xe, string name, bool defaultVal)
    {
      // With no mediaInfo, invalid boolean text is thrown to the caller.
      return GetBoolValue(xe, name, defaultVal, null);
    }

    public static bool GetBoolValue(XElement xe, string name, bool defaultVal, IMediaInfo mediaInfo)
    {
      XElement xc = (xe == null) ? null : xe.Element(name);
      string val = (xc == null) ? null : xc.Value;
      bool result = defaultVal;
      try
      {
        result = ParseBoolValue(name, val, defaultVal);
      }
      catch (Exception ex)
      {
        if (mediaInfo != null)
        {
          mediaInfo.AddException(ex);
        }
        else
        {
          throw ex;
        }
      }
      // If the error was recorded, result still holds defaultVal, because the assignment in the
      // try never completed.
      return result;
    }

    public static bool GetBoolAttr(XElement xe, string name, bool defaultVal)
    {
      XAttribute xa = (xe == null) ? null : xe.Attribute(name);
      string val = (xa == null) ? null : xa.Value;
      // There is no collector here, so invalid attribute text always throws.
      bool result = ParseBoolValue(name, val, defaultVal);
      return result;
    }

    public static bool ParseBoolValue(string name, string val, bool defaultVal)
    {
      bool result = defaultVal;
      if (val != null)
      {
        // Matching ignores case, e.g. "YES" and "True" give true, while "2" or "on" throw. An
        // empty element also throws, since "" matches no case; only a null value keeps defaultVal.
        switch (val.ToLower())
        {
          case "false":
          case "no":
          case "0":
            result = false;
            break;
          case "true":
          case "yes":
          case "1":
            result = true;
            break;
          default:
            throw new ApplicationException(string.Format("Invalid value ({0}) for boolean element {1}", val, name));
        }
      }
      return result;
    }

    public static ulong GetUnixMsDateTime(XElement xe, string name, string defaultVal,  IMediaInfo mediaInfo)
    {
      // The default is converted outside the try, so an invalid defaultVal throws straight to the
      // caller instead of being recorded.
      ulong result = ConversionUtil.XmlToUnixMsDateTime(defaultVal);
      try
      {
        result = ConversionUtil.XmlToUnixMsDateTime(GetValue(xe, name, defaultVal));
      }
      catch (Exception ex)
      {
        // On failure the converted default from above is returned, and the message names the
        // parent and the child element.
        mediaInfo.AddException(new ApplicationException(string.Format("Failed to convert date/time for element {0}.{1}: {2}", xe.Name, name, ex.Message)));
      }
      return result;
    }

    public static int GetIntValue(XElement xe, string name, int defaultVal, IMediaInfo mediaInfo)
    {
      // result starts at 0, so text that will not parse returns 0, not defaultVal. Example:
      // "<N>abc</N>" with default 7 gives 0 and one recorded exception, while a missing N gives 7.
      int result = 0;
      string text = "";
      try
      {
        text = GetValue(xe, name, null);
        // Overflow is caught the same way: "3000000000" exceeds int and is recorded as an invalid
        // value.
        result = (text == null) ? defaultVal : int.Parse(text);
      } catch (Exception ex) {
        mediaInfo.AddException(new ApplicationException(string.Format("Invalid value ({0}) for element {1}. Exception: {2}",
          text, FullXmlName(xe, name), ex.Message)));
      }
      return result;
    }

    public static long GetLongValue(XElement xe, string name, long defaultVal, IMediaInfo mediaInfo)
    {
      long result = 0;
      string text = "";
      try
      {
        text = GetValue(xe, name, null);
        result = (text == null) ? defaultVal : long.Parse(text);
      }
      catch (Exception ex) {
        mediaInfo.AddException(new ApplicationException(string.Format("Invalid value ({0}) for element {1}. Exception: {2}",
          text, FullXmlName(xe, name), ex.Message)));
      }
      return result;
    }

    public static short GetShortValue(XElement xe, string name, short defaultVal, IMediaInfo mediaInfo)
    {
      short result = 0;
      string text = "";
      try
      {
        text = GetValue(xe, name, null);
        result = (text == null) ? defaultVal : short.Parse(text);
      }
      catch (Exception ex)
      {
        mediaInfo.AddException(new ApplicationException(string.Format("Invalid value ({0}) for element {1}. Exception: {2}",
          text, FullXmlName(xe, name), ex.Message)));
      }
      return result;
    }

    public static string FullXmlName(XElement xe, string name)
    {
      StringBuilder sb = new StringBuilder(name);
      // Each ancestor name is inserted at position 0, so the outermost ends up first. Example: xe
      // "Sub" under "Root" with name "Val" gives "Root.Sub.Val"; a null xe gives just "Val".
      for (XElement parent = xe; parent != null; parent = parent.Parent)
      {
        sb.Insert(0, parent.Name + ".");
      }
      return sb.ToString();
    }

    public static byte GetByteValue(XElement xe, string name, byte defaultVal, IMediaInfo mediaInfo)
    {
      byte result = 0;
      string text = "";
      try
      {
        text = GetValue(xe, name, null);
        // "256" overflows byte and is recorded like a format error, returning 0.
        result = (text == null) ? defaultVal : byte.Parse(text);
      }
      catch (Exception ex)
      {
        mediaInfo.AddException(new ApplicationException(string.Format("Invalid value ({0}) for element {1}. Exception: {2}",
          text, FullXmlName(xe, name), ex.Message)));
      }
      return result;
    }

    public static ulong GetUlongValue(XElement xe, string name, ulong defaultVal, IMediaInfo mediaInfo)
    {
      ulong result = 0;
      string text = "";
      try
      {
        text = GetValue(xe, name, null);
        result = (text == null) ? defaultVal : ulong.Parse(text);
      } catch (Exception ex) {
        mediaInfo.AddException(new ApplicationException(string.Format("Invalid value ({0}) for element {1}. Exception: {2}",
          text, FullXmlName(xe, name), ex.Message)));
      }
      return result;
    }

    public static uint GetUintValue(XElement xe, string name, uint defaultVal, IMediaInfo mediaInfo)
    {
      uint result = 0;
      string text = "";
      try
      {
        text = GetValue(xe, name, null);
        result = (text == null) ? defaultVal : uint.Parse(text);
      }
      catch (Exception ex)
      {
        mediaInfo.AddException(new ApplicationException(string.Format("Invalid value ({0}) for element {1}. Exception: {2}",
          text, FullXmlName(xe, name), ex.Message)));
      }
      return result;
    }

    public static ushort GetUshortValue(XElement xe, string name, ushort defaultVal, IMediaInfo mediaInfo)
    {
      ushort result = 0;
      string text = "";
      try
      {
        text = GetValue(xe, name, null);
        result = (text == null) ? defaultVal : ushort.Parse(text);
      }
      catch (Exception ex)
      {
        mediaInfo.AddException(new ApplicationException(string.Format("Invalid value ({0}) for element {1}. Exception: {2}",
          text, FullXmlName(xe, name), ex.Message)));
      }
      return result;
    }

    /// <summary>
    /// The attribute getters follow the same default and 0-on-error rules, but the message path
    /// ends with the attribute name after xe's ancestors.
    /// </summary>
    public static int GetIntAttr(XElement xe, string name, int defaultVal, IMediaInfo mediaInfo)
    {
      int result = 0;
      string text = "";
      try
      {
        text = GetAttr(xe, name, null);
        result = (text == null) ? defaultVal : int.Parse(text);
      }
      catch (Exception ex)
      {
        mediaInfo.AddException(new ApplicationException(string.Format("Invalid value ({0}) for attribute {1}. Exception: {2}",
          text, FullXmlName(xe, name), ex.Message)));
      }
      return result;
    }

    public static short GetShortAttr(XElement xe, string name, short defaultVal, IMediaInfo mediaInfo)
    {
      short result = 0;
      string text = "";
      try
      {
        text = GetAttr(xe, name, null);
        result = (text == null) ? defaultVal : short.Parse(text);
      }
      catch (Exception ex)
      {
        mediaInfo.AddException(new ApplicationException(string.Format("Invalid value ({0}) for attribute {1}. Exception: {2}",
          text, FullXmlName(xe, name), ex.Message)));
      }
      return result;
    }

    public static ushort GetUshortAttr(XElement xe, string name, ushort defaultVal, IMediaInfo mediaInfo)
    {
      ushort result = 0;
      string text = "";
      try
      {
        text = GetAttr(xe, name, null);
        result = (text == null) ? defaultVal : ushort.Parse(text);
      }
      catch (Exception ex)
      {
        mediaInfo.AddException(new ApplicationException(string.Format("Invalid value ({0}) for attribute {1}. Exception: {2}",
          text, FullXmlName(xe, name), ex.Message)));
      }
      return result;
    }
    /// <summary>
    /// The XML content is checked for legal XML characters.  Any illegal characters are replaced
    /// with Unicode code point, e.g [Invalid:0x98]
    /// </summary>
    public static XElement ValidXmlString(string xname, string content)
    {
      XElement xe;
      try {
        xe = new XElement(xname, content);
        // Serialising is where characters that XML cannot hold raise an exception; the string in
        // temp itself is discarded.
        var temp = xe.ToString();
      } catch (Exception) {
        // replace invalid characters with [Invalid:0x##]
        StringBuilder sb = new StringBuilder();
        foreach (char ch in content)
        {
          try
          {
            new XElement("test", ch).ToString();
            sb.Append(ch);
          }
          catch
          {
            sb.Append(string.Format("[Invalid:0x{0:X2}]", (int)ch));
          }
        }
        xe = new XElement(xname, sb.ToString());
      }
      return xe;
    }

    public static XElement ValidXmlBool(string xname, uint content, bool defValue)
    {
      bool val;
      // Only 0 and 1 map to false and true; any other number, e.g. 2, writes defValue.
      switch(content) {
        case 0: val = false; break;
        case 1: val = true; break;
        default: val = defValue; break;
      }
      // The bool is written as lowercase "true" or "false", which ParseBoolValue reads back.
      return new XElement(xname, val);
    }

    public static bool GetXmlFlag(XElement xml, string xname)
    {
      // Unlike the other getters, xml must be non-null here.
      XElement xe = xml.Element(xname);
      // A missing element is false. A present one is parsed, so "no" gives false and an empty
      // element throws, because its value is "" rather than null and the true default does not
      // apply.
      return (xe == null) ? false :
        GetBoolValue(xml, xname, true);
    }
  }
}
