using System;

namespace Telranor.eNet.Workflow.Database.Entities
{
    /// <summary>
    /// Records a local deletion. Both ids are nullable, so items that were never uploaded can still
    /// be recorded.
    /// </summary>
    public class DeletedCard
    {
        public int Id { get; set; }

        /// <summary>
        /// The server id of the deleted Case. This may be null if it hasn't been uploaded yet.
        /// </summary>
        public int? CaseServerId { get; set; }

        /// <summary>
        /// The transaction id of the deleted message posted to a Case. This may be null if it hasn't been uploaded yet.
        /// </summary>
        public int? MessageTransactionId { get; set; }

        public string DeletedByUsername { get; set; }

        public DateTime DeletedTime { get; set; }
    }
}
