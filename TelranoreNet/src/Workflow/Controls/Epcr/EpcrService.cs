/*
 * Thin wrapper over IMidatraService for ePCR data. Each method builds a single request object from
 * its arguments and returns the service's task directly, without awaiting it.
 */
using VelnoTor;
using VelnoTor.Epcr;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Telranor.eNet.Workflow.Controls.Epcr
{
    public class EpcrService
    {
        private readonly IMidatraService _midatraService;

        public EpcrService(IMidatraService midatraService)
        {
            _midatraService = midatraService;
        }

        /// <summary>
        /// Only AgencyId and AgencyStateId from the config go into the filter.
        /// </summary>
        public Task<List<EpcrInfo>> GetFieldInfosAsync(EpcrNemsisDownloadConfig nemsis) => _midatraService.GetEpcrFieldInfos(new GetEpcrFieldInfosRequest
        {
            Nemsis = new EpcrNemsisFilter { AgencyId = nemsis.AgencyId, AgencyStateId = nemsis.AgencyStateId }
        });

        public Task<EpcrFieldsResponse> GetFieldsAsync(int reportDbId) => _midatraService.GetEpcrFields(new GetEpcrFieldsRequest
        {
            Nemsis = new GetEpcrFieldsNemsisRequest { ReportDbId = reportDbId }
        });

        public Task<byte[]> GetAttachmentAsync(int attachmentId) => _midatraService.GetEpcrAttachment(new GetEpcrAttachmentRequest
        {
            AttachmentId = attachmentId
        });
    }
}
