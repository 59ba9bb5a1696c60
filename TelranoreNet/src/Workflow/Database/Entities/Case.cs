using Telranor.eNet.Workflow.Enums;
using Telranor.eNet.Workflow.Service.Dtos;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;

namespace Telranor.eNet.Workflow.Database.Entities
{
    public class Case
    {
        /// <summary>
        /// Same limit as CaseEvent.MAX_UPLOAD_ATTEMPT_COUNT. Nothing in this class compares
        /// UploadAttemptCount against it.
        /// </summary>
        public const int MAX_UPLOAD_ATTEMPT_COUNT = 3; // Can make the special case for videos an 'infinity' value.

        public int Id { get; set; } // The local DB Id

        /// <summary>
        /// The unique ID for this case used for track transactions down the line.
        /// </summary>
        public string ClientId { get; set; }

        /// <summary>
        /// The server generated Id
        /// </summary>
        public int ServerId { get; set; }

        public int TemplateId { get; set; }

        public int SequenceNumber { get; set; }

        public int OrganizationId { get; set; }

        public string Type { get; set; }

        public bool IsMuted { get; set; }

        /// <summary>
        /// The case status id
        /// </summary>
        public CaseStatusId StatusId { get; set; }

        /// <summary>
        /// Username
        /// </summary>
        public string CreatedBy { get; set; }

        /// <summary>
        /// Child device username
        /// </summary>
        public string CreatedByChild { get; set; }

        public string CreatedByDisplayName { get; set; }

        public string CreatedByFacilityName { get; set; }

        public string CreatedByOrganizationName { get; set; }

        public int CreatedByDeviceId { get; set; }

        /// <summary>
        /// Null when the case was not created from a child device.
        /// </summary>
        public int? CreatedByChildDeviceId { get; set; }

        /// <summary>
        /// The UTC time when the case was created
        /// </summary>
        public DateTime CreatedTime { get; set; }

        public CaseDirection Direction { get; set; }

        /// <summary>
        /// The number of attachments to this case at the time of creation. Refreshed when the channel is re-synced. Should probably update when the cases attachments change.
        /// </summary>
        public int AttachmentCount { get; set; }

        /// <summary>
        /// The UTC time of the most recently added case event
        /// </summary>
        public DateTime? LastUpdatedTime { get; set; }

        /// <summary>
        /// In the Channel List, files with 'conversations' having a blue bubble in the upper right corner signify conversations with new messages
        /// </summary>
        public bool HasUnopenedEvents { get; set; }

        /// <summary>
        /// Indicates whether the case has being successful uploaded to the server or not
        /// </summary>
        public bool IsUploaded { get; set; }

        /// <summary>
        /// Indicates the number of times this case has tried to upload
        /// </summary>
        public int UploadAttemptCount { get; set; }

        /// <summary>
        /// Case Events are considered by some to be 'pending' if they do not have a 'ServerEventId' assigned.
        /// This is a quick and dirty was to check if there are any cached events for this case that haven't been uploaded yet.
        /// </summary>
        public bool HasUnuploadedEvents { get; set; }

        /// <summary>
        /// Only set for non-imported cases. Lets the eNET Workflow know what user takes ownership of this case when transitioning to a new status.
        /// </summary>
        public string LocalOwnerUsername { get; set; }

        /// <summary>
        /// Lets the client/UI layer know whether the user has opened this case since the last update
        /// </summary>
        [NotMapped]
        public bool IsIncomingAlarmDismissed { get; set; }

        [ForeignKey("TemplateId")]
        public Template Template { get; set; }

        [InverseProperty(nameof(CaseEvent.Case))]
        public List<CaseEvent> Events { get; set; } = new List<CaseEvent>();

        /// <summary>
        /// Not persisted. A case loaded from the database starts with this list empty.
        /// </summary>
        [NotMapped]
        public List<OneTimeLinkGuest> OneTimeLinkGuests { get; set; } = new List<OneTimeLinkGuest>();

        public Priority Priority { get; set; }

        /// <summary>
        /// Specifies if this case has any attachments
        /// </summary>
        [NotMapped]
        public bool HasAttachments => AttachmentCount > 0;

        [NotMapped]
        public bool SkipNameUpdate { get; set; }

        [NotMapped]
        public string CaseLinkUrl { get; set; }

        /// <summary>
        /// Returns null when Events is null. Cast expects every Attachment/Upload event to be an
        /// AttachmentEvent; any other runtime type throws InvalidCastException when the result is
        /// enumerated.
        /// </summary>
        public IEnumerable<AttachmentEvent> GetAttachmentUploadedEvents()
        {
            return Events?.Where(e => e.TypeId == EventTypeId.Attachment && e.SubTypeId == EventSubTypeId.Upload).Cast<AttachmentEvent>();
        }

        /// <summary>
        /// Example: Type "Trauma" with SequenceNumber 12 gives "Trauma #12". A null Type gives "
        /// #12".
        /// </summary>
        public string TripSubject
        {
            get { return $"{Type} #{SequenceNumber}"; }
        }

        /// <summary>
        /// Track the case name configured by the CaseNameConfig from the template. This is the name shown to the user in the Channel List (with the exception of those organizations who are in legacy Case list display mode) and InfoBanner.
        /// </summary>
        public string NamePattern { get; set; }

        /// <summary>
        /// Track the name pushed by DataLink to be shown in the Channel List and InfoBanner.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// New rows default to 2 unless set otherwise.
        /// </summary>
        public int SchemaVersion { get; set; } = 2; // Alternatively, instead of storing in the database, I think we store it in the first case event.
    }

}
