/*
 * Builds an AlarmLimits element with ScaleFactor, Units, HighLimVal and LowLimVal children, and
 * can mark each limit with a Changed attribute. Each reader takes the AlarmLimits element itself
 * and parses one child on its own, so a caller can read the values in any order.
 */
using System.Xml.Linq;

namespace XmlDomain
{
	/// <summary>
	/// Defines XML element names and methods to convert AlarmLimits
	/// into an XML element, or AlarmLimits XML element into member variables.
	/// </summary>
	public class AlarmLimitsXml : XmlBase
	{
		#region XML element names

		public const string XNameAlarmLimitVals = "AlarmLimits";
		public const string XNameScaleFactor = "ScaleFactor";
		public const string XNameUnits = "Units";
		public const string XNameHighLimVal = "HighLimVal";
		public const string XNameLowLimVal = "LowLimVal";
		public const string XNameChanged = "Changed";

		#endregion

		#region ToXml methods

		/// <summary>
		/// Writes the limits without Changed attributes; the upper limit goes into HighLimVal and
		/// the lower limit into LowLimVal.
		/// </summary>
		public static XElement ToXml(ushort scaleFactor, uint units, short upperLimit, short lowerLimit)
		{
			XElement xml = new XElement(XNameAlarmLimitVals);
			xml.Add(new XElement(XNameScaleFactor, scaleFactor));
			xml.Add(new XElement(XNameUnits, units));

			xml.Add(new XElement(XNameHighLimVal, upperLimit));
			xml.Add(new XElement(XNameLowLimVal, lowerLimit));
			return xml;
		}

		/// <summary>
		/// Version 4 and above.
		/// </summary>
		public static XElement ToXml(ushort scaleFactor, uint units, short upperLimit, bool upperLimitChanged, short lowerLimit,	bool lowerLimitChanged)
		{
			XElement xmlAlarmLimitVals = new XElement(XNameAlarmLimitVals);

			xmlAlarmLimitVals.Add(new XElement(XNameScaleFactor, scaleFactor));
			xmlAlarmLimitVals.Add(new XElement(XNameUnits, units));

			XElement xmlLimit = new XElement(XNameHighLimVal, upperLimit);
			xmlLimit.Add(new XAttribute(XNameChanged, upperLimitChanged));
			xmlAlarmLimitVals.Add(xmlLimit);

			xmlLimit = new XElement(XNameLowLimVal, lowerLimit);
			xmlLimit.Add(new XAttribute(XNameChanged, lowerLimitChanged));
			xmlAlarmLimitVals.Add(xmlLimit);

			return xmlAlarmLimitVals;
		}

		#endregion

		#region FromXml methods

		public static ushort ScaleFactor(XElement xml)
		{
			// Parse throws on non-numeric text or on a value outside the target type, such as "-1"
			// here or "40000" for the short limits, and nothing in these readers catches it.
			return ushort.Parse(GetValue(xml, XNameScaleFactor, "0"));
		}

		public static uint Units(XElement xml)
		{
			return uint.Parse(GetValue(xml, XNameUnits, "0"));
		}

		public static short UpperLimit(XElement xml)
		{
			return short.Parse(GetValue(xml, XNameHighLimVal, "0"));
		}

		public static short LowerLimit(XElement xml)
		{
			return short.Parse(GetValue(xml, XNameLowLimVal, "0"));
		}

		#endregion
	}
}
