using System.Collections.Generic;

namespace VelnoTor.Zoom
{
    /// <summary>
    /// The signed-in user's own Zoom identity, used to start meetings without a pooled user.
    /// </summary>
    public class ZoomToken
    {
        public string ZoomUsername { get; set; }
        public string UserToken { get; set; }
        public string ZakToken { get; set; }
    }

    /// <summary>
    /// Someone to call: a device, or an SMS number, email address or SIP address.
    /// </summary>
    public class ZoomCallee
    {
        public int? DeviceId { get; set; }
        public string Sms { get; set; }
        public string Email { get; set; }
        public string SipAddress { get; set; }
    }

    /// <summary>
    /// A created meeting. The PoolUser fields are set when the meeting is hosted by a pooled
    /// Zoom user.
    /// </summary>
    public class ZoomMeeting
    {
        public long Id { get; set; }
        public string Password { get; set; }
        public string PoolUserId { get; set; }
        public string PoolUserToken { get; set; }
        public string PoolUserZakToken { get; set; }
    }

    public class CreateZoomMeetingRequest
    {
        public List<ZoomCallee> Callees { get; set; }
        public bool IsPasswordProtected { get; set; }
        public bool IsAudioOnly { get; set; }
    }

    public class EndZoomMeetingRequest
    {
        public ulong MeetingId { get; set; }
    }

    public class EndZoomMeetingResponse
    {
        public bool Success { get; set; }
    }

    public class JoinZoomMeetingRequest
    {
        public long MeetingId { get; set; }
    }

    public class JoinZoomMeetingResponse
    {
        public bool Success { get; set; }
    }

    public class AddToZoomMeetingRequest
    {
        public long MeetingId { get; set; }
        public List<ZoomCallee> Callees { get; set; }
    }

    public class AddToZoomMeetingResponse
    {
        public bool Success { get; set; }
    }

    public class HasActiveHostedConferenceResponse
    {
        public bool HasActiveConference { get; set; }
    }
}
