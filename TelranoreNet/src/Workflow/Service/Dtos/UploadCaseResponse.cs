/*
 * Upload result for a case: an error, the client and server case ids, a sequence number, and a
 * list of per-event results.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Telranor.eNet.Workflow.Service.Dtos
{
    public class UploadCaseResponse
    {
        public Error Error { get; set; }
        public string ClientCaseId { get; set; }
        public int ServerCaseId { get; set; }
        public int SequenceNumber { get; set; }
        public List<UploadCaseEventResponse> EventResults { get; set; }
    }
}
