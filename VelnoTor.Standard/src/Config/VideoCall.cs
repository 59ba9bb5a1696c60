using System.Collections.Generic;

namespace VelnoTor.Config
{
    public enum CallType
    {
        Video,
        Audio
    }

    public enum VideoCallDestinationType
    {
        User,
        Facility,
        Organization,
        SmsDestination,
        Email
    }

    public class VideoCall
    {
        public CallType CallType { get; set; }
        public List<VideoCallDestination> Destinations { get; set; }
    }

    /// <summary>
    /// Id names a device, facility or organization. SMS and email destinations carry the phone
    /// number or address in SmsEmailValue instead.
    /// </summary>
    public class VideoCallDestination
    {
        public VideoCallDestinationType Type { get; set; }
        public int Id { get; set; }
        public string SmsEmailValue { get; set; }
    }
}
