// Stand-in for the PubNub C# client (PubnubApi), which no registry serves. An in-process
// publish/subscribe: what a client of this process publishes on a channel reaches every client of
// this process that subscribed to that channel, as the client hands it over (a PNMessageResult
// whose Message is the parsed JSON). Nothing leaves the process. Only the members PubNubSdk calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace PubnubApi
{
    public class Pubnub
    {
        private static readonly object _registryLock = new object();
        private static readonly List<Pubnub> _subscribedClients = new List<Pubnub>();
        private static long _lastTimetoken;

        private readonly PNConfiguration _config;
        private readonly List<SubscribeCallbackExt> _listeners = new List<SubscribeCallbackExt>();
        private readonly HashSet<string> _channels = new HashSet<string>();
        // Callbacks of one client run one after another, in publish order, off the caller's thread.
        private Task _delivery = Task.FromResult(0);

        public IJsonPluggableLibrary JsonPluggableLibrary { get; } = new NewtonsoftJsonLibrary();

        public Pubnub(PNConfiguration config)
        {
            _config = config ?? throw new ArgumentNullException(nameof(config));
        }

        public void AddListener(SubscribeCallbackExt listener)
        {
            lock (_listeners) { _listeners.Add(listener); }
        }

        public bool RemoveListener(SubscribeCallbackExt listener)
        {
            lock (_listeners) { return _listeners.Remove(listener); }
        }

        public SubscribeOperation<T> Subscribe<T>() => new SubscribeOperation<T>(this);

        public PublishOperation Publish() => new PublishOperation(this);

        /// <summary>
        /// Stops receiving on every channel; no status is announced.
        /// </summary>
        public void Disconnect<T>()
        {
            lock (_registryLock) { _subscribedClients.Remove(this); }
        }

        public void Destroy()
        {
            Disconnect<string>();
            lock (_listeners) { _listeners.Clear(); }
            lock (_channels) { _channels.Clear(); }
        }

        internal void AddChannels(IEnumerable<string> channels)
        {
            if (string.IsNullOrEmpty(_config.SubscribeKey))
            {
                throw new InvalidOperationException("Subscribe key is missing.");
            }
            lock (_channels)
            {
                foreach (var channel in channels) { _channels.Add(channel); }
            }
            lock (_registryLock)
            {
                if (!_subscribedClients.Contains(this)) { _subscribedClients.Add(this); }
            }
            Log($"Subscribed to {string.Join(",", channels)}");
            var status = new PNStatus { Category = PNStatusCategory.PNConnectedCategory };
            // The connected status is announced here as soon as the channels are added, with no
            // server round trip behind it. The PubNub client announces it only after its subscribe
            // request to the PubNub service has been answered.
            Deliver(listener => listener.StatusCallback?.Invoke(this, status));
        }

        internal PNPublishResult PublishMessage(object message, string channel)
        {
            if (string.IsNullOrEmpty(_config.PublishKey))
            {
                throw new InvalidOperationException("Publish key is missing.");
            }
            if (string.IsNullOrEmpty(channel))
            {
                throw new ArgumentException("Channel is missing.", nameof(channel));
            }

            var json = JsonPluggableLibrary.SerializeToJsonString(message);
            long timetoken;
            List<Pubnub> receivers;
            lock (_registryLock)
            {
                // Time tokens are 100 ns units since 1970, kept rising within the process.
                timetoken = Math.Max((DateTime.UtcNow - new DateTime(1970, 1, 1)).Ticks, _lastTimetoken + 1);
                _lastTimetoken = timetoken;
                receivers = _subscribedClients.Where(client => client.IsSubscribedTo(channel)).ToList();
            }
            Log($"Published to {channel}: {json}");

            foreach (var receiver in receivers)
            {
                var result = new PNMessageResult<object>
                {
                    Message = JsonConvert.DeserializeObject<object>(json),
                    Channel = channel,
                    Timetoken = timetoken,
                    Publisher = _config.Uuid
                };
                receiver.Deliver(listener => listener.MessageCallback?.Invoke(receiver, result));
            }

            return new PNPublishResult { Timetoken = timetoken };
        }

        private bool IsSubscribedTo(string channel)
        {
            lock (_channels) { return _channels.Contains(channel); }
        }

        private void Deliver(Action<SubscribeCallbackExt> callback)
        {
            SubscribeCallbackExt[] listeners;
            lock (_listeners) { listeners = _listeners.ToArray(); }
            lock (_listeners)
            {
                _delivery = _delivery.ContinueWith(_ =>
                {
                    foreach (var listener in listeners) { callback(listener); }
                }, TaskScheduler.Default);
            }
        }

        private void Log(string text)
        {
            if (_config.LogVerbosity == PNLogVerbosity.BODY)
            {
                _config.PubnubLog?.WriteToLog(text);
            }
        }
    }

    public class SubscribeOperation<T>
    {
        private readonly Pubnub _pubnub;
        private string[] _channels = new string[0];

        internal SubscribeOperation(Pubnub pubnub) { _pubnub = pubnub; }

        public SubscribeOperation<T> Channels(string[] channels)
        {
            _channels = channels ?? new string[0];
            return this;
        }

        public void Execute() => _pubnub.AddChannels(_channels);
    }

    public class PublishOperation
    {
        private readonly Pubnub _pubnub;
        private object _message;
        private string _channel;

        internal PublishOperation(Pubnub pubnub) { _pubnub = pubnub; }

        public PublishOperation Message(object message)
        {
            _message = message;
            return this;
        }

        public PublishOperation Channel(string channel)
        {
            _channel = channel;
            return this;
        }

        public PNPublishResult Sync() => _pubnub.PublishMessage(_message, _channel);
    }

    public interface IJsonPluggableLibrary
    {
        string SerializeToJsonString(object objectToSerialize);
    }

    internal class NewtonsoftJsonLibrary : IJsonPluggableLibrary
    {
        public string SerializeToJsonString(object objectToSerialize) => JsonConvert.SerializeObject(objectToSerialize);
    }
}
