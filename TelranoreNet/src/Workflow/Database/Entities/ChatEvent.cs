using Telranor.eNet.Messenger;
using Telranor.eNet.Workflow.Controls;
using Telranor.eNet.Workflow.Controls.Chat;
using Telranor.eNet.Workflow.Controls.Team;
using Telranor.eNet.Workflow.Enums;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;

namespace Telranor.eNet.Workflow.Database.Entities
{
    /// <summary>
    /// One row per device that receives a chat message. ChatEventId links the row to its owning
    /// ChatEvent.
    /// </summary>
    public class ChatEventDestination
    {
        public int Id { get; set; }

        /// <summary>
        /// Foreign key for the ChatEventModel
        /// </summary>
        public int ChatEventId { get; set; }

        /// <summary>
        /// This is the DeviceId of the Device that receives the chat message
        /// </summary>
        public int DeviceId { get; set; }

        // Navigation properties
        [ForeignKey("ChatEventId")]
        public ChatEvent ChatEvent { get; set; }
    }

    [Table("ChatEvents")]
    public class ChatEvent : CaseEvent
    {
        public string ControlName { get; set; } // The ChatControl

        public string Text { get; set; } // The encrypted message text

        /// <summary>
        /// @field Whether to send this message to everyone attached to the case, or just the current team.
        /// Note: Anyone can manage case attachments, and this flag is used to determine the recipients when sending a message. This allows the template designer to include 'Team' chat controls for 1-1 direct messaging.
        /// </summary>
        public bool IsPrivate { get; set; }

        public bool IsEncrypted { get; set; }

        [InverseProperty(nameof(ChatEventDestination.ChatEvent))]
        public List<ChatEventDestination> Destinations { get; set; } = new List<ChatEventDestination>(); // If blank means everyone on the team

        public bool IsRead { get; set; }

        /// <summary>
        /// Cached decrypted version of the text
        /// </summary>
        [NotMapped]
        public string DecryptedText { get; set; }

        public ChatEvent()
        {
            TypeId = EventTypeId.Chat;
        }

        /// <summary>
        /// An event whose TeamControl is not found is skipped without error. Only Send adds a
        /// message.
        /// </summary>
        public override void ApplyTo(TemplateControl templateControl)
        {
            var teamControl = templateControl.GetControl(ControlName, ControlType.Undefined) as TeamControl;
            if (teamControl == null)
            {
                // The chat event could be for nested control that hasn't been expanded
                return;
            }

            if (SubTypeId == EventSubTypeId.Send)
            {
                if (templateControl.AuthService.LoggedInStandardOrParentAccount.IsLoggedIn == false)
                {
                    // This should happen only in a Missed Communication scenario because it is applied after login and not first thing when the app opens
                    return;
                }

                var sender = templateControl.GetDeviceById(CreatedByDeviceId);
                var childSender = templateControl.GetDeviceById(CreatedByChildDeviceId); // Will be null if there is no child
                // A sender that GetDeviceById cannot resolve gives null, and null counts as
                // incoming.
                var isIncoming = sender?.Id != templateControl.AuthService.LoggedInStandardOrParentAccount.Device.Id;
                var recipients = ChatDestinationsToDevices(Destinations, templateControl);
                // False when no destination resolves to a known device. A private incoming message
                // with no resolvable destinations is therefore skipped.
                var isForCurrentDevice = recipients.Any(r => r.Id == templateControl.AuthService.LoggedInStandardOrParentAccount.Device.Id);
                // Outgoing and non-private messages are always shown. Private incoming ones are
                // shown only when this device is a recipient.
                if (IsPrivate && isIncoming && !isForCurrentDevice)
                {
                    return; // Skip the private messages that were sent to other devices
                }

                // Only the first resolved recipient is kept on the message. Text comes from
                // DecryptedText, so it is null unless the text was decrypted before this call.
                var chatMsg = new ChatMessage()
                {
                    ChatEvent = this,
                    ChatEventId = Id,
                    Text = DecryptedText,
                    Sender = sender,
                    ChildSender = childSender,
                    Recipient = recipients.FirstOrDefault(),
                    IsIncoming = isIncoming,
                    TimeSent = CreatedTime,
                    IsPrivate = IsPrivate,
                    IsRead = IsRead
                };

                teamControl.ChatManager.AddChatMessage(chatMsg);
            }
        }

        /// <summary>
        /// Transfer a list of destinations for a chat message to a list chat recipients the template control can display.
        /// </summary>
        /// <param name="chatDestinations"></param>
        /// <param name="templateControl"></param>
        /// <returns></returns>
        private List<Device> ChatDestinationsToDevices(IEnumerable<ChatEventDestination> chatDestinations, TemplateControl templateControl)
        {
            // Destinations whose device is unknown are dropped, so the result can be shorter than
            // the input or empty.
            var list = new List<Device>();
            foreach (var dest in chatDestinations)
            {
                var device = templateControl.GetDeviceById(dest.DeviceId);
                if (device != null)
                {
                    list.Add(device);
                }
            }

            return list;
        }
    }
}
