/*
 * Per-event upload result mapping the client's event id to the server id, with the added time and
 * item order given in the response.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Telranor.eNet.Workflow.Service.Dtos
{
    public class UploadCaseEventResponse
    {
        public Error Error { get; set; }
        public string ClientEventId { get; set; }
        public int ServerEventId { get; set; }
        public DateTime? AddedTime { get; set; }
        public int ItemOrder { get; set; }
    }
}
