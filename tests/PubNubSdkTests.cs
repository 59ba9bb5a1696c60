/*
 * Integration tests for PubNubService, run against the live PubNub network with test keys. One
 * service connects as device 7 and another as device 8 through a shared fixture. The tests send
 * messages to a device, a facility, an organization and to all, then wait for each to reach its
 * typed handler on device 7. They also check that malformed payloads are dropped, that sending
 * before connecting fails, that a failed credential fetch is retried, and how PubNubMessage lays
 * out its push sections. xUnit shares one PubNubPair across the class, so a handler set by one
 * test replaces the one an earlier test set on Seven.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PubnubApi;
using PubNubSdk;
using PubNubSdk.Messages;
using PubNubSdk.Messages.Wrapper;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Hands out credentials from a queue; an empty queue gives the last ones again.
    /// </summary>
    public class QueuedCredentialService : ICredentialService
    {
        /// <summary>
        /// Filled from the constructor arguments in order. Each call to GetCredentials takes one
        /// entry while any remain.
        /// </summary>
        private readonly Queue<SdkCredentials> _credentials;
        /// <summary>
        /// Holds whatever was handed out last, including a queued null, and is returned again once
        /// the queue is empty.
        /// </summary>
        private SdkCredentials _last;
        /// <summary>
        /// Incremented with Interlocked so that calls from several threads are all counted; the
        /// retry test expects exactly two.
        /// </summary>
        public int Calls;

        public QueuedCredentialService(params SdkCredentials[] credentials)
        {
            _credentials = new Queue<SdkCredentials>(credentials);
        }

        public Task<SdkCredentials> GetCredentials()
        {
            Interlocked.Increment(ref Calls);
            // With the queue {null, K}, call 1 returns null, call 2 returns K, and every later
            // call returns K again.
            if (_credentials.Count > 0)
            {
                _last = _credentials.Dequeue();
            }
            return Task.FromResult(_last);
        }

        /// <summary>
        /// Builds a new instance on each call, so the two services never share one credentials
        /// object.
        /// </summary>
        public static SdkCredentials Keys() => new SdkCredentials
        {
            SdkPublishKey = "pub-test",
            SdkSubscribeKey = "sub-test",
            SdkSecret = "secret",
            IsNewKeySet = true,
            IsV1Fcm = true
        };
    }

    /// <summary>
    /// Two services on server "pnt": device 7 and device 8, both in facility 3 and organization 2.
    /// </summary>
    public class PubNubPair : IAsyncLifetime
    {
        /// <summary>
        /// Prefix of every channel name, as in the "pnt.device.7" channel the tests publish to
        /// directly.
        /// </summary>
        public const string Server = "pnt";
        public PubNubService Seven;
        public PubNubService Eight;
        /// <summary>
        /// Records each value passed to Seven's Connected callback. It is locked because the
        /// callback may run on another thread, and the first test expects exactly one true.
        /// </summary>
        public readonly List<bool> SevenConnected = new List<bool>();

        public async Task InitializeAsync()
        {
            Seven = new PubNubService(new QueuedCredentialService(QueuedCredentialService.Keys()), new SynchronizationContext());
            Eight = new PubNubService(new QueuedCredentialService(QueuedCredentialService.Keys()), new SynchronizationContext());
            // TrySetResult is used so that a second true from the callback does not throw on an
            // already completed source.
            var sevenUp = new TaskCompletionSource<bool>();
            var eightUp = new TaskCompletionSource<bool>();
            Seven.Connected = connected => { lock (SevenConnected) { SevenConnected.Add(connected); } if (connected) sevenUp.TrySetResult(true); };
            Eight.Connected = connected => { if (connected) eightUp.TrySetResult(true); };
            Seven.ConnectWithRetries(new Config(7, 3, 2, Server, "uuid-7"));
            Eight.ConnectWithRetries(new Config(8, 3, 2, Server, "uuid-8"));
            // Each wait is capped at 20 seconds. Within fails the assertion on timeout, so fixture
            // setup fails instead of hanging.
            await PubNubSdkTests.Within(sevenUp.Task, 20);
            await PubNubSdkTests.Within(eightUp.Task, 20);
            // Connect returns after its fixed wait; give the retry loop time to end.
            await Task.Delay(TimeSpan.FromSeconds(6));
        }

        public Task DisposeAsync()
        {
            // Both services are disconnected after all the tests in the class have run.
            Seven.Disconnect(true);
            Eight.Disconnect(true);
            return Task.FromResult(0);
        }
    }

    public class PubNubSdkTests : IClassFixture<PubNubPair>
    {
        private readonly PubNubPair _pair;

        public PubNubSdkTests(PubNubPair pair)
        {
            _pair = pair;
        }

        /// <summary>
        /// Races the task against a delay. If the delay finishes first, the assertion fails with
        /// "timed out". Otherwise the task is awaited again, which returns its result or rethrows
        /// its exception. The losing delay is not cancelled.
        /// </summary>
        public static async Task<T> Within<T>(Task<T> task, int seconds)
        {
            var finished = await Task.WhenAny(task, Task.Delay(TimeSpan.FromSeconds(seconds)));
            Assert.True(finished == task, "timed out");
            return await task;
        }

        [Fact]
        public async Task ConnectWithRetries_ConnectsAndListensOnItsChannels()
        {
            // Locks the same list that the Connected callback locks while adding to it.
            lock (_pair.SevenConnected)
            {
                Assert.Equal(new List<bool> { true }, _pair.SevenConnected);
            }

            // Published by a bare client on the device's own channel, as the server side would.
            var received = new TaskCompletionSource<RestartAppMessage>();
            // Overwrites any handler left on the shared Seven by another test.
            _pair.Seven.ReceivedRestartAppMessage = m => received.TrySetResult(m);
            var client = new Pubnub(new PNConfiguration { PublishKey = "pub-test", SubscribeKey = "sub-test" });
            // The payload is wrapped under "data" with its type name, which is the shape the
            // service turns into a RestartAppMessage. Sync blocks until the publish call returns.
            client.Publish().Message(new { data = new { type = "RestartApp", messageId = "m-1", fromDeviceId = 42 } })
                .Channel(PubNubPair.Server + ".device.7").Sync();

            var message = await Within(received.Task, 10);
            Assert.Equal("m-1", message.MessageId);
            Assert.Equal(42, message.FromDeviceId);
        }

        [Fact]
        public async Task SendMessage_ToEachKindOfDestination_ArrivesThroughItsTypedHandler()
        {
            var alert = new TaskCompletionSource<HandleAlertMessage>();
            var upload = new TaskCompletionSource<UploadLogsMessage>();
            var percentage = new TaskCompletionSource<GoToPercentageMessage>();
            var status = new TaskCompletionSource<DeviceStatusChangedMessage>();
            var zoom = new TaskCompletionSource<ZoomMessage>();
            var logout = new TaskCompletionSource<LogoutUserMessage>();
            var caseChanged = new TaskCompletionSource<CaseChangedMessage>();
            var seven = _pair.Seven;
            seven.ReceivedHandleAlertMessage = m => alert.TrySetResult(m);
            seven.ReceivedUploadLogsMessage = m => upload.TrySetResult(m);
            seven.ReceivedGoToPercentageMessage = m => percentage.TrySetResult(m);
            seven.ReceivedDeviceStatusChangedMessage = m => status.TrySetResult(m);
            seven.ReceivedZoomMessage = m => zoom.TrySetResult(m);
            seven.ReceivedLogoutUserMessage = m => logout.TrySetResult(m);
            seven.ReceivedCaseChangedMessage = m => caseChanged.TrySetResult(m);
            var eight = _pair.Eight;

            // Device 7 is in facility 3 and organization 2, so all four kinds of destination reach
            // Seven. Each send is asserted to return true.
            Assert.True(eight.SendMessageToDevices(new HandleAlertMessage { Action = "Ack", AlertType = "Case", ItemId = "12" }, Device.From(7, DeviceType.Dispatcher)));
            Assert.True(eight.SendMessageToFacilities(new UploadLogsMessage { IncludeDatabase = true }, new List<int> { 3 }));
            Assert.True(eight.SendMessageToOrganizations(new GoToPercentageMessage { X = 10, Y = 20, Z = 30 }, new List<int> { 2 }));
            // A fixed DateTime lets the round trip through serialization be compared exactly.
            var nextChange = new DateTime(2030, 1, 2, 3, 4, 5);
            Assert.True(eight.SendMessageToAll(new DeviceStatusChangedMessage { AreAlertsEnabled = false, NextAlertStatusChange = nextChange }));
            // A VoIP message goes to the voip channel, since the credentials are the new key set.
            Assert.True(eight.SendMessageToDevices(new StartZoomVideoCallMessage { MeetingId = "99", MeetingPassword = "pw" }, Device.From(7, DeviceType.Apple)));
            Assert.True(eight.SendMessageToDevices(new LogoutUserMessage(), Device.From(7)));
            Assert.True(eight.SendMessageToDevices(new CaseChangedMessage { CaseId = 5 }, Device.From(7)));

            var a = await Within(alert.Task, 10);
            // ToString joins Action, AlertType and ItemId with hyphens. FromDeviceId is 8 because
            // Eight sent the message.
            Assert.Equal("HandleAlertMessage: Ack-Case-12", a.ToString());
            Assert.Equal(8, a.FromDeviceId);
            Assert.False(string.IsNullOrEmpty(a.MessageId));
            Assert.True((await Within(upload.Task, 10)).IncludeDatabase);
            Assert.Equal("GoToPercentage: 10, 20, 30", (await Within(percentage.Task, 10)).ToString());
            var s = await Within(status.Task, 10);
            Assert.Equal(false, s.AreAlertsEnabled);
            Assert.Equal(nextChange, s.NextAlertStatusChange);
            // The zoom handler is typed ZoomMessage. IsType checks that the instance delivered is
            // exactly a StartZoomVideoCallMessage.
            var z = Assert.IsType<StartZoomVideoCallMessage>(await Within(zoom.Task, 10));
            Assert.Equal("pw", z.MeetingPassword);
            Assert.Equal(MessageType.StartZoomVideoCall, z.Type);
            Assert.Equal(8, (await Within(logout.Task, 10)).FromDeviceId);
            Assert.Equal(5, (await Within(caseChanged.Task, 10)).CaseId);
        }

        [Fact]
        public async Task MalformedMessages_AreDroppedAndLaterMessagesStillArrive()
        {
            // Counts every RestartApp delivery, so a malformed payload that slipped through would
            // show up as a second call.
            var restarts = 0;
            var received = new TaskCompletionSource<bool>();
            _pair.Seven.ReceivedRestartAppMessage = m => { Interlocked.Increment(ref restarts); received.TrySetResult(true); };
            var channel = PubNubPair.Server + ".device.7";
            var client = new Pubnub(new PNConfiguration { PublishKey = "pub-test", SubscribeKey = "sub-test" });
            // Four payloads that must not reach the handler: a bare string, a type with no "data"
            // wrapper, an unknown type name, and "data" given as a string rather than an object.
            client.Publish().Message("not json at all").Channel(channel).Sync();
            client.Publish().Message(new { type = "RestartApp" }).Channel(channel).Sync();
            client.Publish().Message(new { data = new { type = "NoSuchType" } }).Channel(channel).Sync();
            client.Publish().Message(new { data = "RestartApp" }).Channel(channel).Sync();

            Assert.True(_pair.Eight.SendMessageToDevices(new RestartAppMessage(), Device.From(7)));

            await Within(received.Task, 10);
            // Gives any late delivery of a malformed payload time to arrive before the count is
            // checked.
            await Task.Delay(500);
            Assert.Equal(1, restarts);
        }

        [Fact]
        public void SendMessage_BeforeConnecting_ReturnsFalse()
        {
            var service = new PubNubService(new QueuedCredentialService(QueuedCredentialService.Keys()), new SynchronizationContext());
            // ConnectWithRetries has not been called, so both sends are expected to return false
            // rather than throw.
            Assert.False(service.SendMessageToAll(new RestartAppMessage()));
            Assert.False(service.SendMessageToDevices(new RestartAppMessage(), Device.From(7)));
        }

        [Fact]
        public async Task ConnectWithRetries_WhenCredentialsFail_RetriesAndConnects()
        {
            // The first fetch yields null credentials, which makes the first attempt fail. The
            // second fetch yields working keys.
            var credentials = new QueuedCredentialService(null, QueuedCredentialService.Keys());
            var service = new PubNubService(credentials, new SynchronizationContext());
            var states = new List<bool>();
            var connected = new TaskCompletionSource<bool>();
            service.Connected = c => { lock (states) { states.Add(c); } if (c) connected.TrySetResult(true); };
            try
            {
                // A separate server prefix and device 70 keep this service's channels apart from
                // the fixture's devices.
                service.ConnectWithRetries(new Config(70, 30, 20, "pnt-retry", "uuid-70"));
                // The 30-second limit leaves room for a retry delay on top of the connection time.
                await Within(connected.Task, 30);
                Assert.Equal(2, credentials.Calls);
                lock (states)
                {
                    // The failed attempt reports "not connected" before the retry succeeds.
                    Assert.Equal(new List<bool> { false, true }, states);
                }
            }
            finally
            {
                // Runs even when an assertion fails, so the extra connection is always closed.
                service.Disconnect(true);
            }
        }

        [Fact]
        public void PubNubMessage_FillsThePushSectionsOfTheDeviceType()
        {
            var call = new StartZoomVideoCallMessage { MeetingId = "5", NotificationText = "Incoming call", Sound = "ring" };

            // Per this test, the sound "ring" is sent as "ring.caf" in the APNs section. The Apple
            // form has no FCM section, and the message also stays under top-level "data".
            var apple = JObject.Parse(JsonConvert.SerializeObject(new PubNubMessage(call, DeviceType.Apple, true, true, true)));
            Assert.Equal("voip", (string)apple["pn_apns"]["aps"]["apns-push-type"]);
            Assert.Equal(10, (int)apple["pn_apns"]["aps"]["apns-priority"]);
            Assert.Equal("ring.caf", (string)apple["pn_apns"]["aps"]["sound"]);
            Assert.Equal("production", (string)apple["pn_apns"]["pn_push"][0]["targets"][0]["environment"]);
            Assert.Null(apple["pn_fcm"]);
            Assert.Equal("5", (string)apple["data"]["meetingId"]);

            // FCM v1 carries the message as a JSON string; the legacy GCM layout nests it.
            var android = JObject.Parse(JsonConvert.SerializeObject(new PubNubMessage(call, DeviceType.Android, false, false, true)));
            // For Android the message appears only inside the push section; there is no top-level
            // "data" and no APNs section.
            Assert.Null(android["data"]);
            Assert.Null(android["pn_apns"]);
            var fcmData = android["pn_fcm"]["android"]["data"];
            Assert.Equal(JTokenType.String, fcmData.Type);
            Assert.Equal("5", (string)JObject.Parse((string)fcmData)["meetingId"]);
            // With the last flag false, the same call is laid out under "pn_gcm", with the data as
            // a nested object.
            var gcm = JObject.Parse(JsonConvert.SerializeObject(new PubNubMessage(call, DeviceType.Android, false, false, false)));
            Assert.Equal("5", (string)gcm["pn_gcm"]["data"]["meetingId"]);

            // A plain message to a Windows desk carries only the top-level data.
            var desk = JObject.Parse(JsonConvert.SerializeObject(new PubNubMessage(new RestartAppMessage(), DeviceType.Monitor, true, true, true)));
            // JObject is cast to IDictionary so that its property names can be compared as a key
            // set: "data" is the only key.
            Assert.Equal(new[] { "data" }, ((IDictionary<string, JToken>)desk).Keys);
        }

        [Fact]
        public void StartZoomVideoCallMessage_TravelsUnderItsOwnTypeName()
        {
            var start = JObject.Parse(JsonConvert.SerializeObject(new PubNubMessage(new StartZoomVideoCallMessage(), DeviceType.Dispatcher, true, true, true)));
            // Serialized as "StartZoomVideoCall", which is the type name the receiving side maps
            // to StartZoomVideoCallMessage.
            Assert.Equal("StartZoomVideoCall", (string)start["data"]["type"]);
        }
    }
}
