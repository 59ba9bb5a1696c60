using Telranor.eNet.Messenger;
using Telranor.eNet.Workflow.Controls;
using Telranor.eNet.Workflow.Enums;
using System.ComponentModel.DataAnnotations.Schema;

namespace Telranor.eNet.Workflow.Database.Entities
{
    [Table("AttachmentEvents")]
    public class AttachmentEvent : CaseEvent
    {
        public string ControlName { get; set; }

        /// <summary>
        /// This is the ID of the attachment in the database, not the file system.
        /// </summary>
        public int FileId { get; set; }

        public AttachmentTypeId AttachmentTypeId { get; set; }

        public string FileName { get; set; }

        public string FolderPath { get; set; } // For relative paths

        /// <summary>
        /// Local path to the attachment file. Only used when the attachment becomes a local attachment.
        /// </summary>
        public string LocalPath { get; set; }
        [NotMapped]
        public Telranor.eNet.Messenger.Attachment Attachment { get; set; }

        public AttachmentEvent()
        {
            TypeId = EventTypeId.Attachment;
        }

        /// <summary>
        /// TemplateControl is stored first because the helpers and IsCreatedByLocalDevice read it.
        /// Add only shows a file for events from this device. Remote files appear through Upload,
        /// using FileId.
        /// </summary>
        public override void ApplyTo(TemplateControl templateControl)
        {
            TemplateControl = templateControl;

            if (SubTypeId == EventSubTypeId.Add)
            {
                if (IsCreatedByLocalDevice())
                {
                    AddAttachment(ServerId, ClientId); // Get the ServerId to prevent endless loop. If this event created the control it must be attached to it.
                }
            }
            else if (SubTypeId == EventSubTypeId.Remove)
            {
                AttachmentControl attachmentControl = GetAttachmentControl();
                attachmentControl?.RemoveAttachment(FileId);
            }
            else if (SubTypeId == EventSubTypeId.Upload)
            {
                if (IsCreatedByLocalDevice() == false) // Remote device passes 0 because FileID is the ServerId of the Case Event already.
                {
                    AddAttachment(FileId);
                }
            }

            // Set for every subtype. Stays null when no matching AttachmentControl is found.
            EventControlName = GetAttachmentControl()?.Name;

            if (IsCreatedByLocalDevice() == false)
            {
                // The outer check already excludes local events, so only Set, Upload and Remove
                // reach the marking below. A null IsOpened counts as unopened.
                if ((SubTypeId == EventSubTypeId.Add && IsCreatedByLocalDevice()) ||
                    SubTypeId == EventSubTypeId.Set ||
                    SubTypeId == EventSubTypeId.Upload ||
                    SubTypeId == EventSubTypeId.Remove)
                {
                    if (IsOpened != true)
                    {
                        GetAttachmentControl()?.SetIsUnopened(true);

                        if (SubTypeId != EventSubTypeId.Remove)
                        {
                            // Remove case updates the controlname when the control is actually removed from the case view
                            TemplateControl.CaseService.SetControlNameToCaseEvent(CaseId, Id, EventControlName);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing when LocalPath is null or empty, so an event with no local file adds no
        /// attachment. IsUnopened is true unless IsOpened is exactly true.
        /// </summary>
        private void AddAttachment(int fileId, string addAttachmentEventClientId = "")
        {
            if (string.IsNullOrEmpty(LocalPath))
            {
                return;
            }

            Attachment = new Messenger.Attachment(LocalPath)
            {
                FileId = fileId,
                AddAttachmentEventClientId = addAttachmentEventClientId,
                IsUnopened = IsOpened != true
            };

            GetAttachmentControl()?.AddAttachment(Attachment, TemplateControl.GetDisplayNameByDeviceId(CreatedByDeviceId), TemplateControl.GetDisplayNameByDeviceId(CreatedByChildDeviceId), CreatedTime, CreatedByDeviceId);

            // No need to set the EventControlName again , since it was already set in Apply()
        }

        /// <summary>
        /// Could return null.
        /// </summary>
        private AttachmentControl GetAttachmentControl()
        {
            // Returns null when the name is unknown or the control is not an AttachmentControl.
            return TemplateControl.GetControl(ControlName, ControlType.Undefined) as AttachmentControl;
        }
    }
}
