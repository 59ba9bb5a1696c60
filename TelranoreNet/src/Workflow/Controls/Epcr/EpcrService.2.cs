/*
 * Turns the three ePCR lookups into IMidatraService requests: listing reports for an agency,
 * fetching one report's fields by database id, and downloading an attachment's bytes. It holds no
 * state beyond the injected service, which is used unchanged for every call.
 */
using VelnoTor;
using VelnoTor.Epcr;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Telranor.eNet.Workflow.Controls.Epcr
{
    /// <summary>
    /// Thin wrapper over IMidatraService. Each method builds one request and returns the service
    /// task as is, so failures reach the awaiting caller.
    /// </summary>
    public class EpcrService
    {
        private readonly IMidatraService _midatraService;
        public EpcrService(IMidatraService midatraService)
        {
            _midatraService = midatraService;
        }

        public Task<List<EpcrInfo>> GetFieldInfosAsync(EpcrNemsisDownloadConfig nemsis)
        {
            // Only AgencyId and AgencyStateId are sent. nemsis must be non-null, otherwise a
            // NullReferenceException is thrown before any request is made.
            return _midatraService.GetEpcrFieldInfos(new GetEpcrFieldInfosRequest
            {
                Nemsis = new EpcrNemsisFilter
                {
                    AgencyId = nemsis.AgencyId,
                    AgencyStateId = nemsis.AgencyStateId,
                }
            });
        }

        public Task<EpcrFieldsResponse> GetFieldsAsync(int reportDbId)
        {
            // The report is identified solely by reportDbId; no agency filter is sent.
            return _midatraService.GetEpcrFields(new GetEpcrFieldsRequest
            {
                Nemsis = new GetEpcrFieldsNemsisRequest
                {
                    ReportDbId = reportDbId,
                }
            });
        }

        public Task<byte[]> GetAttachmentAsync(int attachmentId)
        {
            // The attachment is fetched by id alone, and its bytes are returned exactly as the
            // service task delivers them.
            return _midatraService.GetEpcrAttachment(new GetEpcrAttachmentRequest
            {
                AttachmentId = attachmentId,
            });
        }
    }
}
