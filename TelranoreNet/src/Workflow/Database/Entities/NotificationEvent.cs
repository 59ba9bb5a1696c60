/*
 * Stored notification events and their destination devices, replayed onto a template. A Send
 * carrying an acknowledge request marks every destination except the sender as unacknowledged. On
 * the sending device the request is cached for later acknowledgements. On a receiving destination
 * device the received callback runs, and the opened callback runs once. An Acknowledge event marks
 * its creating device as acknowledged. States reach the team control only when one exists.
 */
using Telranor.eNet.Workflow.Controls;
using Telranor.eNet.Workflow.Controls.Acknowledge;
using Telranor.eNet.Workflow.Enums;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;

namespace Telranor.eNet.Workflow.Database.Entities
{
    /// <summary>
    /// One row per target device of a notification, linked by NotificationEventId.
    /// </summary>
    public class NotificationEventDestination
    {
        public int Id { get; set; }
        public int NotificationEventId { get; set; }
        public int DeviceId { get; set; }

        [ForeignKey("NotificationEventId")]
        public NotificationEvent NotificationEvent { get; set; }
    }

    [Table("NotificationEvents")]
    public class NotificationEvent : CaseEvent
    {
        public string Text { get; set; }
        public string ControlName { get; set; }
        public string SoundName { get; set; }
        public string ReminderText { get; set; }
        public int? ReminderIntervalInMinutes { get; set; }
        public int? ReminderIntervalMultiplier { get; set; }
        public int? ReminderMaxCount { get; set; }
        public string ReminderSoundName { get; set; }
        public bool? ReminderIsCriticalAlert { get; set; }

        [InverseProperty("NotificationEvent")]
        public List<NotificationEventDestination> Destinations { get; set; } = new List<NotificationEventDestination>();

        public NotificationEvent()
        {
            TypeId = EventTypeId.Notification;
        }

        public override void ApplyTo(TemplateControl templateControl)
        {
            _logger.Trace("Applying Notification-" + EventSubType.IdToName(SubTypeId) + " to template (text: " + Text + ")");

            if (SubTypeId == EventSubTypeId.Send)
            {
                // A Send without an acknowledge request changes nothing beyond the trace log.
                if (string.IsNullOrEmpty(AcknowledgeRequest))
                {
                    return;
                }

                // set the unacknowledged state for everyone except the sender
                UpdateAcknowledgeStates(templateControl, Destinations.Where(d => d.DeviceId != CreatedByDeviceId).Select(d => d.DeviceId), false);

                // The sender and receiver branches are exclusive. The sending device never runs
                // the received or opened callbacks, even when it is listed as a destination.
                if (CreatedByDeviceId == templateControl.AuthService.LoggedInStandardOrParentAccount.Device.Id)
                {
                    // cache the request info for when the aknowledge event comes back from another device
                    templateControl.AcknowledgeService.CacheRequestInfo(templateControl.Case.TemplateId, templateControl.GetAcknowledgeRequest(AcknowledgeRequest));
                }
                else
                {
                    if (IsLoggedInDeviceInDestinations(templateControl))
                    {
                        // execute the callback to run the received request action on the receiving device
                        templateControl.GetAcknowledgeRequest(AcknowledgeRequest)?.OnReceivedRequest?.Execute();

                        // if this event hasn't been opened before, execute the callback for opened state
                        if (IsOpened != true)
                        {
                            templateControl.GetAcknowledgeRequest(AcknowledgeRequest)?.OnOpenedRequest?.Execute();

                            // mark it as opened so we don't do this again
                            templateControl.CaseService.SetNotificationEventIsOpened(Id, true);
                        }
                    }
                }
            }
            else if (SubTypeId == EventSubTypeId.Acknowledge)
            {
                // update the acknowledgement states on all devices
                UpdateAcknowledgeStates(templateControl, new List<int>() { CreatedByDeviceId }, true);
            }
        }

        /// <summary>
        /// Builds one state per device id with the same flag. An empty id list still passes an
        /// empty list, and with no team control nothing is applied.
        /// </summary>
        private void UpdateAcknowledgeStates(TemplateControl templateControl, IEnumerable<int> deviceIds, bool? isAcknowledged)
        {
            List<AcknowledgeState> acknowledgeStates = new List<AcknowledgeState>();

            foreach (int deviceId in deviceIds)
            {
                acknowledgeStates.Add(new AcknowledgeState { DeviceId = deviceId, IsAcknowledged = isAcknowledged });
            }

            templateControl.GetTeamControl()?.UpdateAcknowledgeStates(acknowledgeStates);
        }

        /// <summary>
        /// Uses the same logged-in standard or parent device id that the sender check uses.
        /// </summary>
        private bool IsLoggedInDeviceInDestinations(TemplateControl templateControl)
        {
            return Destinations.Any(d => d.DeviceId == templateControl.AuthService.LoggedInStandardOrParentAccount.Device.Id);
        }
    }
}
