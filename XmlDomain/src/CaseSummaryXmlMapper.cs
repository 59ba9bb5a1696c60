/*
 * Converts a CaseSummary record, with its standard header and patient data, to and from an
 * XElement. ToXml always writes the current short element names and turns the two Unix-second
 * times into XML date-time text. FromXml checks TdrProperties.XmlFileVersion and hands a fresh
 * CaseSummary to either the v4 or the v3 reader, which fills it field by field. Both public
 * methods catch any exception, record it on mediaInfo and still return their partly built result,
 * so callers get no exception but may find fields missing.
 */
using System;
using System.Xml.Linq;
using Domain;

namespace XmlDomain
{
	/// <summary>
	/// Maps the case summary and its patient data. Times are Unix seconds in memory and XML
	/// date-time text in v4 files.
	/// </summary>
	public class CaseSummaryXmlMapper : XmlBase
	{
		/// <summary>
		/// Element names written by ToXml and read back by FromXmlV4Plus. Renaming one means files
		/// already written under the old name are no longer read. "Closed" is used as an attribute
		/// name, not as an element name.
		/// </summary>
		public const string XNameCaseSummary = "CaseSummary";
		public const string XNameCaseClosed = "Closed";
		public const string XNameCaseStartTime = "StartTime";
		public const string XNameShockCounter = "ShockCnt";
		public const string XNameNumberOfTrendEvents = "TrendCnt";
		public const string XNameTreatmentSummaryEventCount = "TreatmentSummEvtCnt";
		public const string XNameTwelveLeadEventCount = "TwelveLeadCnt";
		public const string XNameElapsedTimeForCase = "ElapsedTime";
		public const string XNameTotalPacerTime = "TotalPacerTime";
		public const string XNameSerialNumber = "SerialNumber";
		public const string XNameSoftwareVersion = "SwVer";
		public const string XNameDepartmentId = "DeptId";
		public const string XNameUnitId = "UnitId";
		public const string XNameLastTreatmentTimeStamp = "LastTreatmentTimeStamp";




		/// <summary>
		/// These names are used only by FromXmlV3Minus. Several have the same string as their
		/// current counterparts (CaseSummary, TotalPacerTime, SerialNumber, UnitId,
		/// LastTreatmentTimeStamp), so the v3 reader reaches the same element with either constant.
		/// </summary>
		public const string XNameCaseSummary_v3 = "CaseSummary";
		public const string XNameCaseStartTime_v3 = "CaseStartTime";
		public const string XNameShockCounter_v3 = "ShockCounter";
		public const string XNameNumberOfTrendEvents_v3 = "NumberOfTrendEvents";
		public const string XNameEventCountAccessLevel1_v3 = "EventCountAccessLevel1";
		public const string XNameEventCountAccessLevel2_v3 = "EventCountAccessLevel2";
		public const string XNameEventCountAccessLevel3_v3 = "EventCountAccessLevel3";
		public const string XNameEventCountAccessLevel4_v3 = "EventCountAccessLevel4";
		public const string XNameTreatmentSummaryEventCount_v3 = "TreatmentSummaryEventCount";
		public const string XNameTwelveLeadEventCount_v3 = "TwelveLeadEventCount";
		public const string XNameElapsedTimeForCase_v3 = "ElapsedTimeForCase";
		public const string XNameTotalPacerTime_v3 = "TotalPacerTime";
		public const string XNameSerialNumber_v3 = "SerialNumber";
		public const string XNameSoftwareVersion_v3 = "SoftwareVersion";
		public const string XNameDepartmentId_v3 = "DepartmentId";
		public const string XNameUnitId_v3 = "UnitId";
		public const string XNameLastTreatmentTimeStamp_v3 = "LastTreatmentTimeStamp";





		#region ToXml method
		public static XElement ToXml ( CaseSummary dobj, IMediaInfo mediaInfo )
		{
			XElement xml  = new XElement ( XNameCaseSummary );
				

			try
			{

				// The record version attribute is written only when OptionalXml is set. Without
				// it, FromXmlV4Plus reads the version back as 4, whatever dobj held.
				if ( TdrProperties.OptionalXml )
				{
					xml.Add ( new XAttribute ( "TdrRecVer", dobj.Header.RecordVersion ) );
				}



				// CaseClosed is written as an attribute; the v4 reader restores it, closed when absent.
				xml.Add ( new XAttribute ( XNameCaseClosed, dobj.CaseClosed ) );
				xml.Add ( StandardHeaderXmlMapper.ToXml ( dobj.Header, dobj.Case, mediaInfo));
				// v4 stores times as XML date-time text. v3 files hold the raw Unix number, which
				// FromXmlV3Minus parses directly.
				xml.Add(new XElement(XNameCaseStartTime, ConversionUtil.UnixToXmlDateTime(dobj.CaseStartTime)));
				xml.Add ( new XElement ( XNameShockCounter, dobj.ShockCounter ) );
				xml.Add ( new XElement ( XNameNumberOfTrendEvents, dobj.NumberOfTrendEvents ) );
				xml.Add ( new XElement ( XNameTreatmentSummaryEventCount, dobj.TreatmentSummaryEventCount ) );
				xml.Add ( new XElement ( XNameTwelveLeadEventCount, dobj.TwelveLeadEventCount ) );
				xml.Add ( new XElement ( XNameElapsedTimeForCase, dobj.ElapsedTimeForCase ) );
				xml.Add ( new XElement ( XNameTotalPacerTime, dobj.TotalPacerTime ) );

				xml.Add ( new XElement ( XNameSerialNumber, dobj.SerialNumber ) );
				xml.Add ( new XElement ( XNameSoftwareVersion, dobj.SoftwareVersion ) );
				xml.Add ( new XElement ( XNameDepartmentId, dobj.DepartmentId ) );
				xml.Add ( new XElement ( XNameUnitId, dobj.UnitId ) );
				xml.Add ( new XElement ( XNameLastTreatmentTimeStamp, ConversionUtil.UnixToXmlDateTime(dobj.LastTreatmentTimeStamp )));
				
				// Patient Data element
				xml.Add ( PatientDataElementXmlMapper.ToXml(dobj.Patient) );
			}
			catch ( Exception e )
			{
				// A failure at any step leaves xml holding only the children added before it. That
				// partial element is still returned, and the error is kept on mediaInfo.
				mediaInfo.AddException ( e );
			}

			return xml;
		}
		#endregion


		#region FromXml method
		public static CaseSummary FromXml ( XElement xml, IMediaInfo mediaInfo )
		{
			CaseSummary dobj				= new CaseSummary();

			try
			{
				// Version 4 and above use the short names and date-time text. Any value of 3 or
				// less takes the v3 path.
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
				// A failed parse stops the chosen reader at that field. dobj keeps the values
				// assigned so far and its defaults for the rest, Patient included.
				mediaInfo.AddException ( e );
			}

			return dobj;
		}


		private static void FromXmlV4Plus ( XElement xml, IMediaInfo mediaInfo, CaseSummary dobj )
		{
			dobj.Header						= StandardHeaderXmlMapper.FromXml( xml.Element ( StandardHeaderXmlMapper.XNameStandardHeader ), mediaInfo );
			// The v4 layout has no RecordId attribute, so the fixed CaseSummary id is assigned
			// whatever the header element held.
			dobj.Header.RecordId			= (ushort) RecordId.CaseSummary;
			// The default record version is 4 here, while the other mappers default to 1.
			dobj.Header.RecordVersion		= (ushort) byte.Parse ( GetAttr ( xml, "TdrRecVer", "4" ) );
			// A missing attribute reads as closed. The v3 reader never assigns CaseClosed, so v3
			// records keep the default of a new CaseSummary.
			dobj.CaseClosed					= GetBoolAttr ( xml, XNameCaseClosed, true );

			// The default is the Unix epoch, so a missing start time converts to 0.
			string fromDate					= GetValue ( xml, XNameCaseStartTime, "1970-01-01T00:00:00.00" );
            dobj.CaseStartTime = ConversionUtil.XmlToUnixDateTime(fromDate);
			// The counts use ushort.Parse, so a value such as "70000" or "-1" throws. The
			// remaining fields, and the patient data, are then left unread.
			dobj.ShockCounter				= ushort.Parse ( GetValue ( xml, XNameShockCounter, "0" ) );
			dobj.NumberOfTrendEvents		= ushort.Parse ( GetValue ( xml, XNameNumberOfTrendEvents, "0" ) );
			dobj.TreatmentSummaryEventCount	= ushort.Parse ( GetValue ( xml, XNameTreatmentSummaryEventCount, "0" ) );
			dobj.TwelveLeadEventCount		= ushort.Parse ( GetValue ( xml, XNameTwelveLeadEventCount, "0" ) );
			// These two are uint, so they accept values up to 4294967295. A larger or negative
			// value throws like the counts above.
			dobj.ElapsedTimeForCase			= uint.Parse ( GetValue ( xml, XNameElapsedTimeForCase, "0" ) );
			dobj.TotalPacerTime				= uint.Parse ( GetValue ( xml, XNameTotalPacerTime, "0" ) );
			dobj.SerialNumber				= GetValue ( xml, XNameSerialNumber, "" );
			dobj.SoftwareVersion			= GetValue ( xml, XNameSoftwareVersion, "" );
			dobj.DepartmentId				= GetValue ( xml, XNameDepartmentId, "" );
			dobj.UnitId						= GetValue ( xml, XNameUnitId, "" );
			fromDate						= GetValue ( xml, XNameLastTreatmentTimeStamp, "1970-01-01T00:00:00.00" );
			dobj.LastTreatmentTimeStamp		= ConversionUtil.XmlToUnixDateTime(fromDate);


			// Patient Data element
			dobj.Patient					= PatientDataElementXmlMapper.FromXml( xml.Element ( "PatientData" ), dobj );
		}


		private static void FromXmlV3Minus ( XElement xml, IMediaInfo mediaInfo, CaseSummary dobj )
		{
			dobj.Header						= StandardHeaderXmlMapper.FromXml( xml.Element ( "StandardHeader" ), mediaInfo );
			// In v3, RecordId and RecordVersion are required attributes. A missing one makes
			// .Value throw, which skips every later field. byte.Parse also limits both to 0
			// through 255, so "300" throws.
			dobj.Header.RecordId			= (ushort) byte.Parse ( xml.Attribute ( "RecordId" ).Value );
			dobj.Header.RecordVersion		= (ushort) byte.Parse ( xml.Attribute ( "RecordVersion" ).Value );

			// This is read as raw Unix seconds with no date conversion. For example, "1500000000"
			// is stored as the number 1500000000.
			dobj.CaseStartTime				= uint.Parse ( GetValue ( xml, XNameCaseStartTime_v3, "0" ) );

			
			dobj.ShockCounter				= ushort.Parse ( GetValue ( xml, XNameShockCounter_v3, "0" ) );
			dobj.NumberOfTrendEvents		= ushort.Parse ( GetValue ( xml, XNameNumberOfTrendEvents_v3, "0" ) );
			// These access-level counts exist only in v3 files and are not written by ToXml.
			dobj.EventCountAccessLevel1		= ushort.Parse ( GetValue ( xml, XNameEventCountAccessLevel1_v3, "0" ) );
			dobj.EventCountAccessLevel2		= ushort.Parse ( GetValue ( xml, XNameEventCountAccessLevel2_v3, "0" ) );
			dobj.EventCountAccessLevel3		= ushort.Parse ( GetValue ( xml, XNameEventCountAccessLevel3_v3, "0" ) );
			dobj.EventCountAccessLevel4		= ushort.Parse ( GetValue ( xml, XNameEventCountAccessLevel4_v3, "0" ) );
			dobj.TreatmentSummaryEventCount	= ushort.Parse ( GetValue ( xml, XNameTreatmentSummaryEventCount_v3, "0" ) );
			dobj.TwelveLeadEventCount		= ushort.Parse ( GetValue ( xml, XNameTwelveLeadEventCount_v3, "0" ) );
			dobj.ElapsedTimeForCase			= uint.Parse ( GetValue ( xml, XNameElapsedTimeForCase_v3, "0" ) );
			// The current constant is used here. Its string equals the v3 name "TotalPacerTime",
			// so the same element is read.
			dobj.TotalPacerTime				= uint.Parse ( GetValue ( xml, XNameTotalPacerTime, "0" ) );

			// Record version 1 holds no identity fields or last-treatment time. In that case they
			// keep the defaults of a new CaseSummary.
			if ( dobj.Header.RecordVersion > 1 )
			{
				// Serial number and unit id use the current constants, whose strings equal the v3
				// names.
				dobj.SerialNumber				= GetValue ( xml, XNameSerialNumber, "" );
				dobj.SoftwareVersion			= GetValue ( xml, XNameSoftwareVersion_v3, "" );
				dobj.DepartmentId				= GetValue ( xml, XNameDepartmentId_v3, "" );
				dobj.UnitId						= GetValue ( xml, XNameUnitId, "" );
				// In v3, the last-treatment time is a raw Unix number, with 0 used when the
				// element is absent.
				dobj.LastTreatmentTimeStamp		= uint.Parse(GetValue(xml, XNameLastTreatmentTimeStamp, "0"));
			}

			// Patient Data element
			dobj.Patient					= PatientDataElementXmlMapper.FromXml( xml.Element ( "Patient" ), dobj );
		}
		#endregion
	}
}
