/*
 * Maps a TreatmentSnapshotEvent record to and from XML. The element name comes from
 * XNameTreatmentSnapshotEvent, which depends on TdrProperties.XmlFileVersion. The writer always
 * emits the newer child layout: header, hex XidCode, an optional event name, device code and
 * summary flag, a single space-separated Payload, and the label. Reading chooses between that
 * layout and an older one with separate Payload1 to Payload4, AccessLevel and a hex device code.
 * Both directions catch exceptions, report them to the IMediaInfo and return whatever was built so
 * far.
 */
using System;
using System.Xml.Linq;
using Domain;
using System.Globalization;

namespace XmlDomain
{
	public class TreatmentSnapshotEventXmlMapper : XmlBase
	{
		public const string XNameTreatmentSnapshotEvent_v4		= "TreatmentSnapshotEvt";
		public const string XNameEventName						= "EvtName";
		public const string XNameDeviceEventCode				= "DevEvtCode";
		public const string XNameTreatmentSummary				= "TreatmentSummary";
		public const string XNamePayload						= "Payload";
		public const string XNameSnapshotString					= "TreatmentLbl";


		public const string XNameTreatmentSnapshotEvent_v3		= "TreatmentSnapshotEvent";
		public const string XNameEventName_v3					= "EventName";
		public const string XNameDeviceEventCode_v3				= "DeviceEventCode";
		public const string XNameAccessLevel_v3					= "AccessLevel";
		public const string XNameTreatmentSummary_v3			= "TreatmentSummary";
		public const string XNamePayload1_v3					= "Payload1";
		public const string XNamePayload2_v3					= "Payload2";
		public const string XNamePayload3_v3					= "Payload3";
		public const string XNamePayload4_v3					= "Payload4";
		public const string XNameSnapshotString_v3 = "SnapshotString";


		#region Release Version Handling
		public static string XNameTreatmentSnapshotEvent
		{
			get
			{
				// Files of version 3 or lower use the longer element name; any higher version uses
				// the short one.
				if ( TdrProperties.XmlFileVersion <= 3 ) 
				{
					return XNameTreatmentSnapshotEvent_v3;
				}
				else
				{
					return XNameTreatmentSnapshotEvent_v4;
				}
			}
		}
		#endregion



		#region ToXml methods
        /// <summary>
        /// Appends to the element the caller supplies and returns that same element, so it can fill
        /// an element created elsewhere.
        /// </summary>
        public static XElement ToXml ( TreatmentSnapshotEvent dobj, XElement xml, IMediaInfo mediaInfo )
		{
			try
			{
				if ( TdrProperties.OptionalXml )
				{
					DomainBase db = dobj as DomainBase;
					xml.Add ( new XAttribute ( "TdrRecVer", dobj.Header.RecordVersion ) );
                    xml.Add( new XAttribute(XNameEventName, db.DisplayName));
				}

                xml.Add(StandardHeaderXmlMapper.ToXml(dobj.Header, dobj.Case, mediaInfo));
                // Written as eight hex digits, so 26 becomes 0000001A; both readers parse it back
                // with NumberStyles.HexNumber.
                xml.Add(new XElement("XidCode", dobj.XidCode.ToString("X8")));

                if (TdrProperties.OptionalXml)
				{
                    xml.Add(new XElement(XNameDeviceEventCode, dobj.DeviceEventCode));
					xml.Add ( ValidXmlBool ( "TreatmentSummary", dobj.TreatmentSummary, false ) );
				}

				// The four payload values share one element, for example "1 2 3 4"; FromXmlV4Plus
				// splits them apart again on spaces.
				xml.Add ( new XElement ( XNamePayload, string.Format ( "{0} {1} {2} {3}", dobj.Payload1, dobj.Payload2, dobj.Payload3, dobj.Payload4 )));
                xml.Add(ValidXmlString(XNameSnapshotString, dobj.TreatmentLabel));
            }
			catch ( Exception e )
			{
				mediaInfo.AddException ( e );
            }

            return xml;
        }


		public static XElement ToXml ( TreatmentSnapshotEvent dobj, IMediaInfo mediaInfo )
		{
			XElement treatmentSnapshotEvent = new XElement ( XNameTreatmentSnapshotEvent );
			XElement xml;

			xml = ToXml ( dobj, treatmentSnapshotEvent, mediaInfo );
			return xml;
		}
		#endregion


		#region FromXml methods
		/// <summary>
		/// Fills the object passed in rather than creating a new one, and returns that same
		/// reference.
		/// </summary>
		public static TreatmentSnapshotEvent FromXml ( XElement xml, TreatmentSnapshotEvent dobj, IMediaInfo mediaInfo )
		{
			try
			{
				if ( TdrProperties.XmlFileVersion > 3 )
				{
					FromXmlV4Plus ( xml, mediaInfo, dobj );
				}
				else
				{
					FromXmlV3Minus ( xml, mediaInfo, dobj );
				}
			}
			catch ( Exception e )
			{
				mediaInfo.AddException ( e );
			}

			return dobj;
		}


		private static void FromXmlV4Plus ( XElement xml, IMediaInfo mediaInfo, TreatmentSnapshotEvent dobj )
		{
            dobj.Header                     = StandardHeaderXmlMapper.FromXml(xml.Element(StandardHeaderXmlMapper.XNameStandardHeader), mediaInfo);
            // The id is set from the enum, not read from the XML.
            dobj.Header.RecordId            = (ushort) RecordId.TreatmentSnapshotEvent;
			dobj.Header.RecordVersion		= (ushort) byte.Parse ( GetAttr ( xml, "TdrRecVer", "1" ) );

            dobj.XidCode					= uint.Parse(GetValue(xml, "XidCode", "0"), NumberStyles.HexNumber);
            // The device code is decimal in this layout but hex in the v3 layout.
            dobj.DeviceEventCode			= uint.Parse(GetValue(xml, XNameDeviceEventCode, "0"));
			// The flag is stored as 1 or 0, and a missing element gives 0.
			dobj.TreatmentSummary			= (ushort)(GetBoolValue ( xml, "TreatmentSummary", false ) ? 1 : 0);

			string[] delimiter = new string[ 1 ] { " " };
			string[] payload;
			// RemoveEmptyEntries makes a run of spaces act as one separator; a missing element
			// gives four zeros.
			payload							= GetValue ( xml, XNamePayload, "0 0 0 0" ).Split ( delimiter, StringSplitOptions.RemoveEmptyEntries );
			// With fewer than four tokens, the remaining payload fields keep the values dobj
			// already had; any tokens after the fourth are ignored.
			if ( payload.Length > 0 )
			{
				dobj.Payload1				= uint.Parse ( payload [ 0 ] );
			}
			if ( payload.Length > 1 )
			{
				dobj.Payload2				= uint.Parse ( payload [ 1 ] );
			}
			if ( payload.Length > 2 )
			{
				dobj.Payload3				= uint.Parse ( payload [ 2 ] );
			}
			if ( payload.Length > 3 )
			{
				dobj.Payload4				= uint.Parse ( payload [ 3 ] );
			}

			dobj.TreatmentLabel				= GetValue ( xml, XNameSnapshotString, "" );
		}

		private static void FromXmlV3Minus ( XElement xml, IMediaInfo mediaInfo, TreatmentSnapshotEvent dobj )
		{
            dobj.Header = StandardHeaderXmlMapper.FromXml(xml.Element("StandardHeader"), mediaInfo);
			// If the RecordId or RecordVersion attribute is missing, Attribute returns null and
			// this line throws; FromXml reports the error and the later fields stay unset.
			dobj.Header.RecordId			= (ushort) byte.Parse ( xml.Attribute ( "RecordId" ).Value );
			dobj.Header.RecordVersion		= (ushort) byte.Parse ( xml.Attribute ( "RecordVersion" ).Value );

            dobj.DeviceEventCode			= uint.Parse ( GetValue ( xml, XNameDeviceEventCode_v3, "0" ), NumberStyles.HexNumber );
            dobj.XidCode					= uint.Parse ( GetValue ( xml, "XidCode", "0" ), NumberStyles.HexNumber );

			// AccessLevel is read only in the v3 layout; the v4 path leaves it untouched.
			dobj.AccessLevel				= ushort.Parse ( GetValue ( xml, XNameAccessLevel_v3, "0" ) );
			dobj.TreatmentSummary			= ushort.Parse ( GetValue ( xml, "TreatmentSummary", "0" ) );
			dobj.Payload1					= uint.Parse ( GetValue ( xml, XNamePayload1_v3, "0" ) );
			dobj.Payload2					= uint.Parse ( GetValue ( xml, XNamePayload2_v3, "0" ) );
			dobj.Payload3					= uint.Parse ( GetValue ( xml, XNamePayload3_v3, "0" ) );
			dobj.Payload4					= uint.Parse ( GetValue ( xml, XNamePayload4_v3, "0" ) );

			dobj.TreatmentLabel				= GetValue ( xml, XNameSnapshotString_v3, "" );
		}


		public static TreatmentSnapshotEvent FromXml ( XElement xml, IMediaInfo mediaInfo )
		{
			// Starts from a default-constructed event, so any field the XML lacks keeps its
			// default value.
			TreatmentSnapshotEvent eventData = new TreatmentSnapshotEvent();

			eventData						 = FromXml ( xml, eventData, mediaInfo );

			return eventData;
		}
		#endregion
	}
}
