/*
 * Records that the case with a given server id was deleted, by whom and when.
 */
using System;

namespace Telranor.eNet.Workflow.Database.Entities
{
    public class DeletedCase
    {
        public int Id { get; set; }

        public int CaseServerId { get; set; }

        public string DeletedByUsername { get; set; }

        public DateTime DeletedTime { get; set; }
    }
}
