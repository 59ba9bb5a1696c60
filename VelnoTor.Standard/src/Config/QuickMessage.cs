/*
 * Describes a preset quick message. It holds the subject, body and priority, tracking and
 * acknowledgement flags, the recipients, and the list of screens to step through while composing.
 */
using System.Collections.Generic;

namespace VelnoTor.Config
{
    public enum QuickMessageDestinationType
    {
        Device,
        Facility,
        Organization
    }

    public enum QuickMessageScreenType
    {
        Destination,
        Attach,
        AttachFile,
        AttachAudio,
        AttachVideo,
        AttachCamera,
        AttachPicture,
        Form,
        MonitorData,
        NoSend,
        Send
    }

    public class QuickMessage
    {
        public string Subject { get; set; }
        public string Body { get; set; }
        public int Priority { get; set; }
        public bool EnableTracking { get; set; }
        public bool RequestAcknowledge { get; set; }
        public List<QuickMessageDestination> Destinations { get; set; }
        /// <summary>
        /// Kept as a list, so the screens are shown in list order.
        /// </summary>
        public List<QuickMessageScreen> Screens { get; set; }
    }

    public class QuickMessageDestination
    {
        public QuickMessageDestinationType Type { get; set; }
        /// <summary>
        /// Read together with Type: the number is a device, facility or organization id depending
        /// on that value.
        /// </summary>
        public int Id { get; set; }
    }

    /// <summary>
    /// One step of composing the quick message; a Form step names its template.
    /// </summary>
    public class QuickMessageScreen
    {
        public QuickMessageScreenType Type { get; set; }
        public FormTemplate FormTemplate { get; set; }
    }
}
