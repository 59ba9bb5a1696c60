// Stand-in for the PubNub C# client (PubnubApi): its configuration, callback and result types,
// with only the members PubNubSdk calls.
using System;
using System.Net;

namespace PubnubApi
{
    public class PNConfiguration
    {
        public string SubscribeKey { get; set; }
        public string PublishKey { get; set; }
        public string SecretKey { get; set; }
        public string Uuid { get; set; }
        public string Origin { get; set; }
        public bool Secure { get; set; }
        public int PresenceTimeout { get; set; }
        public PNLogVerbosity LogVerbosity { get; set; }
        public IPubnubLog PubnubLog { get; set; }
        public PNReconnectionPolicy ReconnectionPolicy { get; set; }
        public Proxy Proxy { get; set; }
    }

    public class Proxy
    {
        public Uri Address { get; }
        public ICredentials Credentials { get; set; }

        public Proxy(Uri address) { Address = address; }
    }

    public interface IPubnubLog
    {
        void WriteToLog(string logText);
    }

    public enum PNLogVerbosity { NONE, BODY }

    /// <summary>
    /// Only NONE is defined in this stub; the PubNub client's enum also has LINEAR and EXPONENTIAL.
    /// </summary>
    public enum PNReconnectionPolicy { NONE }

    /// <summary>
    /// Just three categories exist here; the PubNub client defines many more, such as
    /// PNDisconnectedCategory and PNTimeoutCategory.
    /// </summary>
    public enum PNStatusCategory
    {
        PNUnknownCategory,
        PNConnectedCategory,
        PNReconnectedCategory
    }

    public class SubscribeCallbackExt
    {
        internal Action<Pubnub, PNMessageResult<object>> MessageCallback { get; }
        internal Action<Pubnub, PNPresenceEventResult> PresenceCallback { get; }
        internal Action<Pubnub, PNStatus> StatusCallback { get; }

        public SubscribeCallbackExt(Action<Pubnub, PNMessageResult<object>> messageCallback,
            Action<Pubnub, PNPresenceEventResult> presenceCallback, Action<Pubnub, PNStatus> statusCallback)
        {
            MessageCallback = messageCallback;
            PresenceCallback = presenceCallback;
            StatusCallback = statusCallback;
        }
    }

    public class PNMessageResult<T>
    {
        public T Message { get; set; }
        public string Channel { get; set; }
        public string Subscription { get; set; }
        public long Timetoken { get; set; }
        public string Publisher { get; set; }
    }

    public class PNPresenceEventResult
    {
        public string Event { get; set; }
        public string Channel { get; set; }
        public int Occupancy { get; set; }
    }

    public class PNStatus
    {
        public PNStatusCategory Category { get; set; }
        public bool Error { get; set; }
        public PNErrorData ErrorData { get; set; }
    }

    public class PNErrorData
    {
        public string Information { get; set; }
        public Exception Throwable { get; set; }
    }

    public class PNPublishResult
    {
        public long Timetoken { get; set; }
    }
}
