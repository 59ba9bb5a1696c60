/*
 * Groups the DTOs that make up one 12-lead report (new case, patient data and 12-lead ECG) around
 * a single Report12Lead domain object. Each sub-DTO getter builds a wrapper from the domain object
 * on first use and caches it. Each setter caches the given DTO and writes its domain part back
 * into the Report12Lead, so that object must be present. AddDto routes an incoming record DTO to
 * the matching setter and marks the report populated once an ECG DTO is held.
 */
using System;
using Domain;
using DataTransfer;
using XmlDomain;
using System.Xml.Linq;

namespace DataTransfer
{
	public class Report12LeadDto
	{
		protected Report12Lead mReport12Lead;
		protected NewCaseDto mNewCaseDto;
		protected PatientDataDto mPatientDataDto;
		protected Ecg12LeadDto mEcg12LeadDto;
		protected XElement mOriginalXml;

		public bool Populated { get; set; }

		public NewCaseDto NewCaseDto
		{
			get
			{
				if (!HasNewCase)
				{
					mNewCaseDto = new NewCaseDto(mReport12Lead.NewCase);
				}
				return mNewCaseDto;
			}
			set
			{
				mNewCaseDto = value;
				mReport12Lead.NewCase = value.NewCase;
			}
		}
		/// <summary>
		/// True only once a NewCaseDto has been set or the getter has built one, not merely when
		/// the domain object holds case data.
		/// </summary>
		public bool HasNewCase { get { return mNewCaseDto != null; } }
		public PatientDataDto PatientDataDto
		{
			get
			{
				if (!HasPatientData)
				{
					mPatientDataDto = new PatientDataDto(mReport12Lead.PatientData);
				}
				return mPatientDataDto;
			}
			set
			{
				mPatientDataDto = value;
				mReport12Lead.PatientData = value.PatientData;
			}
		}
		public bool HasPatientData { get { return mPatientDataDto != null; } }
		public Ecg12LeadDto Ecg12LeadDto
		{
			get
			{
				if (!HasEcg12Lead)
				{
					mEcg12LeadDto = new Ecg12LeadDto(mReport12Lead.Ecg12Lead);
				}
				return mEcg12LeadDto;
			}
			set
			{
				mEcg12LeadDto = value;
				mReport12Lead.Ecg12Lead = value.Ecg12Lead;
			}
		}
		public bool HasEcg12Lead { get { return mEcg12LeadDto != null; } }

		/// <summary>
		/// Returns a placeholder element when nothing was kept, so callers always get non-null XML.
		/// </summary>
		public XElement OriginalXml
		{
			get
			{
				if (mOriginalXml == null)
				{
					return new XElement("NotAvailable", new XComment("Original XML is not available. Turn on the 'Keep Original XML' option and reload"));
				}
				return mOriginalXml;
			}
			set
			{
				// The value is stored only while the Keep Original XML option is on; otherwise it
				// is dropped.
				if (TdrProperties.KeepOriginalXml)
				{
					mOriginalXml = value;
				}
			}
		}

		public Report12LeadDto()
		{
			Populated = false;
		}

		public Report12LeadDto(Report12Lead report12Lead) : this() { mReport12Lead = report12Lead; }
		
		public Report12Lead Report12Lead { get { return mReport12Lead; } }

		/// <summary>
		/// Reads 0 when there is no Report12Lead, but writing without one throws.
		/// </summary>
		public UInt16 CaseListId 
		{ 
			get 
			{ 
				if (mReport12Lead == null) { return 0; }
				return mReport12Lead.CaseListId; 
			}
			set
			{
				if (mReport12Lead != null)
				{
					mReport12Lead.CaseListId = value;
				}
				else
				{
					throw new ApplicationException("There is no Report12Lead object in this case");
				}
			}
		}

		public String UniqueCaseId 
		{
			get
			{
				if (mReport12Lead == null) { return ""; }
				return mReport12Lead.UniqueCaseId; 
			}
		}

		public XElement Xml { get { return XmlDomain.Report12LeadXml.ToXml(this.Report12Lead); } }

		public void AddDto(DtoDataRecord dto)
		{
			if(dto is NewCaseDto)
			{
				this.NewCaseDto = dto as NewCaseDto;
			}
			else if (dto is PatientDataDto)
			{
				this.PatientDataDto = dto as PatientDataDto;
			}
			else if (dto is Ecg12LeadDto)
			{
				this.Ecg12LeadDto = dto as Ecg12LeadDto;
			}
			// Recomputed on every call, including for DTO types that match none of the branches
			// and are otherwise ignored.
			Populated = mEcg12LeadDto != null;
		}

	}
}
