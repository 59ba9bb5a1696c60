/*
 * Builds the draft of an outgoing message (recipients, subject, body, attachments and send
 * options) from one of several sources: nothing, an existing message being replied to, forwarded
 * or resent, a forwarding request, or either kind of quick message. Every constructor first runs
 * Init to reset all properties to defaults, then overlays what its source supplies. Constructors
 * that resolve recipients store the DeviceService before doing so, because the recipient helpers
 * look devices up through it. The private strip helpers clean quoted subjects and bodies, and
 * IsMaximizeRequired is read afterwards to decide how the compose window is shown.
 */
using VelnoTor.Config;
using Telranor.eNet.Messenger.Forwarding;
using System.Collections.Generic;

namespace Telranor.eNet.Messenger
{
    public class MessageInfo
    {
        #region Constants

        /// <summary>
        /// Put in front of the quoted text in Reply and Forward bodies, so new text typed above it
        /// stays apart from the quoted message.
        /// </summary>
        private const string SEPARATOR = "\r\n----------------------------------------\r\n";
        /// <summary>
        /// Subject prefixes for replies and forwards; StripSubjectPrefixes removes earlier copies
        /// first so they do not pile up.
        /// </summary>
        private const string REPLY_PREFIX = "RE: ";
        private const string FORWARD_PREFIX = "FW: ";

        #endregion Constants

        #region Members

        /// <summary>
        /// Set only by the constructors that take a DeviceService and stays null otherwise, in
        /// which case PopulateRecipients adds nobody.
        /// </summary>
        DeviceService _deviceService;

        #endregion Members

        #region Properties


        public Device Sender { get; set; }

        public List<Device> Recipients { get; set; }

        public string Subject { get; set; }

        public string Body { get; set; }

        public List<Attachment> Attachments { get; set; }
        public bool DeleteAttachmentSource { get; set; }
        public bool IsRequestingAcknowledge { get; set; }
        public Priorities Priority { get; set; }
        public Modes Mode { get; set; }
        public Message SourceMessage { get; set; }
        public bool AutoSend { get; set; }
        /// <summary>
        /// Null means no per-message choice, so IsMaximizeRequired falls back to the global
        /// Messenger setting.
        /// </summary>
        public bool? MaximizeWhenAutoSending { get; set; }
        public bool IsTrackingEnabled { get; set; }
        public enum Modes
        {
            New,
            Reply,
            Forward,
            Resend,
            ExternalForward,
            QuickMessage
        }

        #endregion Properties

        #region Construction

        public MessageInfo()
        {
            Init();
        }

        /// <summary>
        /// Resets every property to its default: empty recipient and attachment lists, empty
        /// subject and body, Medium priority, New mode, no source message and no auto-send. It
        /// leaves _deviceService alone, which is why constructors may set that field before calling
        /// Init.
        /// </summary>
        void Init()
        {
            Sender = null;
            Recipients = new List<Device>();

            Subject = "";
            Body = "";

            Attachments = new List<Attachment>();
            DeleteAttachmentSource = false;
            IsTrackingEnabled = false;
            IsRequestingAcknowledge = false;
            Priority = Priorities.Medium;
            Mode = Modes.New;

            SourceMessage = null;

            AutoSend = false;
            MaximizeWhenAutoSending = null;

        }

        /// <summary>
        /// Draft based on an existing message. A null message yields a blank draft with only Mode
        /// set. Reply, Forward and Resend fill fields as below; any other mode keeps only the
        /// source message and its priority.
        /// </summary>
        public MessageInfo(Message message,
                           Modes mode)
        {
            Init();

            Mode = mode;

            if (message == null)
            {
                return;
            }

            SourceMessage = message;

            // A reply goes to the other party: for a message this client sent, that is its
            // recipient; for one it received, its sender.
            if (mode == Modes.Reply)
            {
                if (message.Direction == Directions.Outgoing)
                {
                    Recipients.Add(message.Recipient);
                }
                else
                {
                    Recipients.Add(message.Sender);
                }

                // Example: subject "RE: FW: Status" becomes "RE: Status"; the body starts with
                // SEPARATOR so the quoted text sits below the reply.
                Subject = REPLY_PREFIX + StripSubjectPrefixes(message.Subject);
                Body = SEPARATOR + StripAttachmentSuffixes(message.Text);
            }
            else if (mode == Modes.Forward)
            {
                // Forward copies each attachment by its path but leaves Recipients empty for the
                // user to fill.
                foreach (Attachment attachment in message.Attachments)
                {
                    Attachments.Add(new Attachment(attachment.GetPath(), false));
                }

                Subject = FORWARD_PREFIX + StripSubjectPrefixes(message.Subject);
                Body = SEPARATOR + StripAttachmentSuffixes(message.Text);
            }
            else if (mode == Modes.Resend)
            {
                foreach (Attachment attachment in message.Attachments)
                {
                    Attachments.Add(new Attachment(attachment.GetPath(), false));
                }

                // Resend reuses the source message's recipient and subject unchanged and quotes
                // the body without a separator.
                Recipients.Add(message.Recipient);
                Subject = message.Subject;
                Body = StripAttachmentSuffixes(message.Text);
            }

            // Runs for every mode once the message is non-null.
            Priority = message.Priority;

        }

        /// <summary>
        /// Draft from a forwarding request. _deviceService must be set before PopulateRecipients
        /// runs. A null or empty subject gets a default chosen by document type, with "Forwarding
        /// File" for any type not listed.
        /// </summary>
        public MessageInfo(Telranor.eNet.Messenger.Forwarding.Info forwardingInfo, DeviceService deviceService)
        {
            _deviceService = deviceService;

            Init();

            Mode = Modes.ExternalForward;

            PopulateRecipients(forwardingInfo.Destinations);

            Subject = forwardingInfo.Subject;
            if (string.IsNullOrEmpty(Subject))
            {
                switch (forwardingInfo.DocumentType)
                {
                    case Telranor.eNet.Messenger.Forwarding.Info.DocumentTypes.AudioClip:
                        Subject = "Forwarding Recording";
                        break;

                    case Telranor.eNet.Messenger.Forwarding.Info.DocumentTypes.Form:
                        Subject = "Forwarding Form";
                        break;

                    case Telranor.eNet.Messenger.Forwarding.Info.DocumentTypes.Telemetry:
                        Subject = "Forwarding Telemetry";
                        break;

                    default:
                        Subject = "Forwarding File";
                        break;
                }
            }

            Attachments = new List<Attachment>();
            // Only a non-empty file path becomes an attachment, so a request without a file
            // forwards no attachment.
            if (!string.IsNullOrEmpty(forwardingInfo.FileToForward))
            {
                Attachments.Add(new Attachment(forwardingInfo.FileToForward, false));
            }

            DeleteAttachmentSource = forwardingInfo.DeleteWhenDone;
            AutoSend = forwardingInfo.AutoSend;
            ReferenceId = forwardingInfo.ReferenceId;

        }

        /// <summary>
        /// Draft from a locally defined quick message: recipients are resolved from its destination
        /// text, attachments come from its semicolon-separated list, and its send options are
        /// copied as they stand.
        /// </summary>
        public MessageInfo(QuickMessage quickMessage, DeviceService deviceService)
        {
            _deviceService = deviceService;

            Init();

            Mode = Modes.QuickMessage;

            PopulateRecipients(quickMessage.DestinationsString);

            Subject = quickMessage.Subject;
            Body = quickMessage.Body;

            // Splits the attachment text on ';' and turns each resulting path into one attachment.
            foreach (string attStr in quickMessage.AttachmentsString.ToStringList(';', true))
            {
                Attachments.Add(new Attachment(attStr, false));
            }

            DeleteAttachmentSource = quickMessage.DeleteAttachmentsAfterSending;

            Priority = quickMessage.Priority;
            IsTrackingEnabled = quickMessage.EnableTracking;
            IsRequestingAcknowledge = quickMessage.RequestAcknowledge;
            AutoSend = quickMessage.AutoSend;
            MaximizeWhenAutoSending = quickMessage.MaximizeWhenAutoSending;
        }
        public List<QuickMessageScreen> Screens { get; }
        public string ReferenceId { get; set; }
        /// <summary>
        /// Draft from a configured quick message whose destinations are typed: a device id, or a
        /// facility or organization whose devices are all considered. Every candidate goes through
        /// AddDeviceToRecipients, so its filtering and de-duplication apply across all
        /// destinations.
        /// </summary>
        public MessageInfo(VelnoTor.Config.QuickMessage quickMessage, DeviceService deviceService)
        {
            _deviceService = deviceService;

            Init();

            Mode = Modes.QuickMessage;

            foreach (var destination in quickMessage.Destinations)
            {
                if (destination.Type == QuickMessageDestinationType.Device)
                {
                    AddDeviceToRecipients(_deviceService.GetDeviceById(destination.Id));
                }
                else if (destination.Type == QuickMessageDestinationType.Facility)
                {
                    var facilityDevices = _deviceService.GetFacilityDevices(destination.Id);
                    foreach (var facilityDevice in facilityDevices)
                    {
                        AddDeviceToRecipients(facilityDevice);
                    }
                }
                else if (destination.Type == QuickMessageDestinationType.Organization)
                {
                    var organizationDevices = _deviceService.GetOrganizationDevices(destination.Id);
                    foreach (var orgDevice in organizationDevices)
                    {
                        AddDeviceToRecipients(orgDevice);
                    }
                }
            }

            Subject = quickMessage.Subject;
            Body = quickMessage.Body;

            // The numeric priority from configuration is cast straight to Priorities.
            Priority = (Priorities)quickMessage.Priority;
            IsTrackingEnabled = quickMessage.EnableTracking;
            IsRequestingAcknowledge = quickMessage.RequestAcknowledge;
            // AutoSend is forced off, so IsMaximizeRequired returns true for this draft whatever
            // MaximizeWhenAutoSending holds.
            AutoSend = false;
            Screens = quickMessage.Screens;
            MaximizeWhenAutoSending = true;
        }

        /// <summary>
        /// Adds a device only if it is non-null, not yet in Recipients, marked as a visible
        /// destination and not of the Child login type; anything else is skipped without notice.
        /// </summary>
        private void AddDeviceToRecipients(Device device)
        {
            if (device != null && !Recipients.Contains(device) && device.IsVisibleDestination && device.LoginType != LoginType.Child)
            {
                Recipients.Add(device);
            }
        }

        /// <summary>
        /// Parses the destination text into a Destinations object and resolves it like the overload
        /// below.
        /// </summary>
        void PopulateRecipients(string destinationsString)
        {
            Destinations destinations = new Destinations(destinationsString);

            PopulateRecipients(destinations);
        }

        /// <summary>
        /// Looks devices up by alias, name, id and facility name, in that order, then adds each to
        /// Recipients. Lookups that return null are skipped, and a device reached by two routes,
        /// e.g. by name and through its facility, is added once. Unlike AddDeviceToRecipients, no
        /// visibility or login-type check is made.
        /// </summary>
        void PopulateRecipients(Destinations destinations)
        {
            if (_deviceService == null)
            {
                return;
            }

            List<Device> devices = new List<Device>();

            foreach (string deviceAlias in destinations.DeviceAliases)
            {
                devices.Add(_deviceService.GetDeviceByAlias(deviceAlias));
            }

            foreach (string deviceName in destinations.DeviceNames)
            {
                devices.Add(_deviceService.GetDeviceByName(deviceName));
            }

            foreach (int deviceId in destinations.DeviceIds)
            {
                devices.Add(_deviceService.GetDeviceById(deviceId));
            }

            foreach (string facilityName in destinations.FacilityNames)
            {
                foreach (Device facilityDevice in _deviceService.GetFacilityDevices(facilityName))
                {
                    devices.Add(facilityDevice);
                }
            }

            foreach (Device device in devices)
            {
                if (device != null
                    && !Recipients.Contains(device))
                {
                    Recipients.Add(device);
                }
            }
        }

        /// <summary>
        /// Removes leading "RE: " and "FW: " prefixes in any mix, repeating until neither starts
        /// the text. Example: "FW: RE: RE: Hi" becomes "Hi". The match is case-sensitive, so "Re: "
        /// stays; subject must be non-null.
        /// </summary>
        string StripSubjectPrefixes(string subject)
        {
            while (true)
            {
                if (subject.StartsWith(REPLY_PREFIX))
                {
                    subject = subject.Substring(REPLY_PREFIX.Length);
                }
                else if (subject.StartsWith(FORWARD_PREFIX))
                {
                    subject = subject.Substring(FORWARD_PREFIX.Length);
                }
                else
                {
                    break;
                }
            }

            return subject;
        }

        /// <summary>
        /// Removes the notes "&lt;&lt;See attached file&gt;&gt;" and "&lt;&lt;See attached
        /// files&gt;&gt;" from the end, repeating so stacked notes all go, while text before them
        /// is kept as is; body must be non-null.
        /// </summary>
        string StripAttachmentSuffixes(string body)
        {
            while (true)
            {
                if (body.EndsWith("<<See attached file>>"))
                {
                    body = body.Substring(0, body.Length - "<<See attached file>>".Length);
                }
                else if (body.EndsWith("<<See attached files>>"))
                {
                    body = body.Substring(0, body.Length - "<<See attached files>>".Length);
                }
                else
                {
                    break;
                }
            }

            return body;
        }

        /// <summary>
        /// True unless the draft auto-sends. When it does, a per-message MaximizeWhenAutoSending
        /// value wins over the global setting. Example: AutoSend true, override null, global false
        /// gives false; the same with override true gives true.
        /// </summary>
        public bool IsMaximizeRequired()
        {
            bool shouldMaximizeWhenAutoSending = Globals.Settings.Messenger.MaximizeWhenAutoSending;
            if (MaximizeWhenAutoSending.HasValue)
            {
                shouldMaximizeWhenAutoSending = MaximizeWhenAutoSending.Value;
            }

            return !AutoSend || shouldMaximizeWhenAutoSending;
        }

        #endregion Construction
    }
}
