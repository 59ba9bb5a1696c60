/*
 * Internal result of downloading case events; Error starts as a non-null empty Error object.
 */
using System.Collections.Generic;

namespace Telranor.eNet.Workflow.Service.Dtos
{
    class DownloadCaseEventsResult
    {
        public Error Error { get; set; } = new Error();

        public List<CaseEvent> CaseEvents { get; set; }

        public int TotalEventCount { get; set; }
    }
}
