/*
 * Converts four alarm limit flags into an element with HighLimOn and LowLimOn children, and reads
 * such an element back into byte flags. Each child holds its on flag as text and its changed flag
 * as a Changed attribute. The byte overloads use 1 for true and 0 for false, so only that encoding
 * survives a round trip through ToXml and FromXml.
 */
using System.Xml.Linq;

namespace XmlDomain
{
	/// <summary>
	/// Defines XML element names and methods to convert an AlarmConfig
	/// into an XML element, or an AlarmConfig XML element into member variables.
	/// </summary>
	public class AlarmConfigXml : XmlBase
	{
		#region XML element names

		public const string XNameHighLimOn = "HighLimOn";
		public const string XNameLowLimOn = "LowLimOn";
		public const string XNameChanged = "Changed";

		#endregion

		#region ToXml methods

		/// <summary>
		/// Version 4 and above.
		/// </summary>
		/// <param name="name">XML element name.</param>
		public static XElement ToXml(XName name, bool highLimOn, bool highLimChanged, bool lowLimOn, bool lowLimChanged)
		{
			// The caller chooses the wrapper name; only the child and attribute names are fixed.
			XElement xmlAlarmConfig = new XElement(name);

			XElement xmlAlarmConfigElement = new XElement(XNameHighLimOn, highLimOn);
			xmlAlarmConfigElement.Add(new XAttribute(XNameChanged, highLimChanged));
			xmlAlarmConfig.Add(xmlAlarmConfigElement);

			xmlAlarmConfigElement = new XElement(XNameLowLimOn, lowLimOn);
			xmlAlarmConfigElement.Add(new XAttribute(XNameChanged, lowLimChanged));
			xmlAlarmConfig.Add(xmlAlarmConfigElement);

			return xmlAlarmConfig;
		}

		public static XElement ToXml(XName name, byte highLimOn, byte highLimChanged, byte lowLimOn, byte lowLimChanged)
		{
			// Only exactly 1 counts as true, so a stored 2 or 255 is written as false.
			return ToXml(name, (highLimOn == 1), (highLimChanged == 1), (lowLimOn == 1), (lowLimChanged == 1));
		}

		#endregion

		#region FromXml methods

		public static void FromXml(XElement xml, ref byte highLimOn, ref byte highLimChanged, ref byte lowLimOn, ref byte lowLimChanged)
		{
			if (xml != null)
			{
				highLimOn = GetBoolValue(xml, XNameHighLimOn, false) ? (byte)1 : (byte)0;
				highLimChanged = GetBoolAttr(xml.Element(XNameHighLimOn), XNameChanged, false) ? (byte)1 : (byte)0;
				lowLimOn = GetBoolValue(xml, XNameLowLimOn, false) ? (byte)1 : (byte)0;
				lowLimChanged = GetBoolAttr(xml.Element(XNameLowLimOn), XNameChanged, false) ? (byte)1 : (byte)0;
			}
			else
			{
				// A null element sets every flag to 0 rather than leaving the caller's values in
				// place.
				highLimOn = 0;
				highLimChanged = 0;
				lowLimOn = 0;
				lowLimChanged = 0;
			}
		}

		#endregion
	}
}
