/*
 * Maps a LeadData sample, a status word plus eight lead values, to and from XML. ToXml packs all
 * nine values into the text of one element, separated by spaces. FromXml instead reads each value
 * from its own named child element.
 */
using System.Xml.Linq;
using Domain;

namespace XmlDomain
{
	public class LeadDataXmlMapper : XmlBase
	{
		public const string XNameLeadData = "LeadData";
		public const string XNameLeadStatus = "LeadStatus";
		public const string XNameLeadI = "LeadI";
		public const string XNameLeadII = "LeadII";
		public const string XNameLeadV1 = "LeadV1";
		public const string XNameLeadV2 = "LeadV2";
		public const string XNameLeadV3 = "LeadV3";
		public const string XNameLeadV4 = "LeadV4";
		public const string XNameLeadV5 = "LeadV5";
		public const string XNameLeadV6 = "LeadV6";

		#region ToXml method
		public static XElement ToXml ( LeadData dobj )
		{
			XElement xml = null;

			// In compact format the status is written in decimal; otherwise it is written as 0x
			// plus four hex digits, so 255 becomes 0x00FF. Both forms end with a trailing space
			// after the last value.
			if ( TdrProperties.CompactDataFormat )
			{
				xml = new XElement ( XNameLeadData, 
									 string.Format ( "{0} {1} {2} {3} {4} {5} {6} {7} {8} ", 
									dobj.LeadStatus, 
									dobj.LeadI, 
									dobj.LeadII, 
									dobj.LeadV1, 
									dobj.LeadV2, 
									dobj.LeadV3, 
									dobj.LeadV4, 
									dobj.LeadV5, 
									dobj.LeadV6 ) );
			}
			else
			{
				xml = new XElement ( XNameLeadData, 
									 string.Format ( "0x{0} {1} {2} {3} {4} {5} {6} {7} {8} ", 
									dobj.LeadStatus.ToString("X4"), 
									dobj.LeadI, 
									dobj.LeadII, 
									dobj.LeadV1, 
									dobj.LeadV2, 
									dobj.LeadV3, 
									dobj.LeadV4, 
									dobj.LeadV5, 
									dobj.LeadV6 ) );
			}
			return xml;
		}
		#endregion


		#region FromXml method
		/// <summary>
		/// Each missing child counts as "0". Values are parsed as plain decimal with no exception
		/// handling here, so text such as 0x00FF throws to the caller.
		/// </summary>
		public static LeadData FromXml ( XElement xml, DomainDataRecord container )
		{
			LeadData dobj = new LeadData ( container );

			dobj.LeadStatus = ushort.Parse ( GetValue ( xml, XNameLeadStatus, "0" ) );
			dobj.LeadI = short.Parse ( GetValue ( xml, XNameLeadI, "0" ) );
			dobj.LeadII = short.Parse ( GetValue ( xml, XNameLeadII, "0" ) );
			dobj.LeadV1 = short.Parse ( GetValue ( xml, XNameLeadV1, "0" ) );
			dobj.LeadV2 = short.Parse ( GetValue ( xml, XNameLeadV2, "0" ) );
			dobj.LeadV3 = short.Parse ( GetValue ( xml, XNameLeadV3, "0" ) );
			dobj.LeadV4 = short.Parse ( GetValue ( xml, XNameLeadV4, "0" ) );
			dobj.LeadV5 = short.Parse ( GetValue ( xml, XNameLeadV5, "0" ) );
			dobj.LeadV6 = short.Parse ( GetValue ( xml, XNameLeadV6, "0" ) );

			return dobj;
		}
		#endregion
	}
}
