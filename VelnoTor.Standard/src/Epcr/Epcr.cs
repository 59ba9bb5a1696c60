/*
 * Holds the shapes for reading ePCR reports in three steps. A listing is filtered by agency, the
 * fields of one report are fetched by its ReportDbId, and one attachment is fetched by its Id.
 * Each request wraps its key in a Nemsis object, except the attachment request.
 */
using System;
using System.Collections.Generic;

namespace VelnoTor.Epcr
{
    /// <summary>
    /// One ePCR report in the list of an agency's reports.
    /// </summary>
    public class EpcrInfo
    {
        public string UnitNumber { get; set; }
        public string CadNumber { get; set; }
        public DateTime ModifiedTime { get; set; }
        public EpcrNemsisInfo Nemsis { get; set; }
    }

    public class EpcrNemsisInfo
    {
        /// <summary>
        /// Passed back in GetEpcrFieldsNemsisRequest to fetch this report's fields.
        /// </summary>
        public int ReportDbId { get; set; }
        public string UnitCallSign { get; set; }
        public List<EpcrAttachmentInfo> Attachments { get; set; }
    }

    public class EpcrAttachmentInfo
    {
        /// <summary>
        /// Passed back as GetEpcrAttachmentRequest.AttachmentId; the service returns the file as
        /// raw bytes.
        /// </summary>
        public int Id { get; set; }
        public string FileName { get; set; }
        public string FileExtension { get; set; }
    }

    public class GetEpcrFieldInfosRequest
    {
        public EpcrNemsisFilter Nemsis { get; set; }
    }

    public class EpcrNemsisFilter
    {
        /// <summary>
        /// Both agency ids go together in the filter that selects which reports are listed.
        /// </summary>
        public string AgencyId { get; set; }
        public string AgencyStateId { get; set; }
    }

    public class GetEpcrFieldsRequest
    {
        public GetEpcrFieldsNemsisRequest Nemsis { get; set; }
    }

    public class GetEpcrFieldsNemsisRequest
    {
        public int ReportDbId { get; set; }
    }

    /// <summary>
    /// The report's fields by NEMSIS element name, for example "ePatient.17".
    /// </summary>
    public class EpcrFieldsResponse
    {
        public List<EpcrField> Fields { get; set; }
    }

    public class EpcrField
    {
        public string Name { get; set; }
        public string Value { get; set; }
    }

    public class GetEpcrAttachmentRequest
    {
        public int AttachmentId { get; set; }
    }
}
