using System;

namespace PubNubSdk.Messages
{
    /// <summary>
    /// Both values are nullable; a null AreAlertsEnabled means the alert state is unknown.
    /// </summary>
    public class DeviceStatusChangedMessage : Message
    {
        public DeviceStatusChangedMessage()
        {
            Type = MessageType.DeviceStatusChanged;
        }

        public bool? AreAlertsEnabled { get; set; }
        public DateTime? NextAlertStatusChange { get; set; }
    }
}
