/*
 * Tests trip tracking and monitor telemetry with small local helpers in place of network and
 * clock. RecordingLibrary records outgoing SignalR messages and raises send results on demand.
 * ManualTimer ticks only when Fire is called, so the retry rounds can be stepped one at a time.
 * QueuedCredentials hands out tokens in order, and LoopbackHttpServer answers HTTP on a free
 * loopback port through a Respond delegate while recording each request. The map client is pointed
 * at that server by base URL, and the server client uses it as its web proxy, so each test
 * inspects exactly what was sent. Culture-sensitive steps switch CurrentCulture to de-DE and back.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Telranor.eNet;
using Telranor.eNet.SignalR;
using Telranor.eNet.Telemetry.Ralberen.Control;
using Telranor.eNet.Telemetry.Zentevik;
using Telranor.eNet.Tracking;
using Telranor.eNet.Tracking.Gps;
using Telranor.eNet.Tracking.Mapbox;
using VelnoTor;
using VelnoTor.Zentevik;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Trip tracking and monitor telemetry of the program (018): the SignalR trip events, their
    /// send queue and connection retries, the map service client (against a service on this
    /// machine), the GPS position feed, the TLM converter's refusals, and the cloud monitor data
    /// through the server client.
    /// </summary>
    [Collection("eNet settings file")]
    public class TelranoreNetTrackingTests
    {
        #region SignalR trip events

        [Fact]
        public void SignalrTripEventsReachTheirCallbacks()
        {
            // The factory is built with sending device id 7, and each factory numbers its messages
            // from 1 upwards.
            var factory = new SignalrMessageFactory(7);
            var arrived = factory.CreateArrivedMessage(42, new List<int> { 3, 9 }, 5, 1.5, 2.5, 0, false);
            // Null arguments become empty-string fields, not missing keys, as the asserts on
            // ReceivingDeviceIds and Latitude below show.
            var stop = factory.CreateStopTrackingMessage(43, null, null, null, null, null, true);

            // Ids count per factory; every field is text.
            Assert.Equal(1, arrived.MessageId);
            Assert.Equal(2, stop.MessageId);
            // The receiving device ids are joined with commas and no spaces: 3 and 9 become "3,9".
            Assert.Equal("3,9", arrived.Fields["ReceivingDeviceIds"]);
            Assert.Equal("7", arrived.Fields["SendingDeviceId"]);
            Assert.Equal("", stop.Fields["ReceivingDeviceIds"]);
            Assert.Equal("", stop.Fields["Latitude"]);

            // Coordinates keep a decimal point under a culture that writes decimals with a comma.
            var culture = CultureInfo.CurrentCulture;
            // The culture is put back before any assertion, so a failing assert cannot leave de-DE
            // in place for later tests. Under de-DE, 52.5 would format as "52,5" if the current
            // culture were used.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            var comma = factory.CreateArrivedMessage(42, null, 5, 52.5, 13.25, 0, false);
            var message = new SignalrMessage();
            message.AddField(FieldType.Longitude, 13.25);
            CultureInfo.CurrentCulture = culture;
            Assert.Equal("52.5", comma.Fields["Latitude"]);
            Assert.Equal("13.25", message.Fields["Longitude"]);

            var parser = new SignalrParser();
            var updates = new List<ISignalrMessage>();
            var stops = new List<int>();
            parser.ReceivedTripUpdateMessage += updates.Add;
            parser.ReceivedStopTrackingMessage += stops.Add;

            // A received message is a plain field dictionary, read back through SignalrMessage.
            parser.Parse(new SignalrMessage { Fields = new Dictionary<string, string>(arrived.Fields) });
            parser.Parse(new SignalrMessage { Fields = new Dictionary<string, string>(stop.Fields) });
            Assert.Equal(Telranor.eNet.SignalR.EventType.Arrived, Assert.Single(updates).EventType);
            // The stop callback receives the trip id as an int, here 43.
            Assert.Equal(new[] { 43 }, stops);

            // A stop without a numeric trip id, a Register and an unknown event are dropped.
            var badStop = new SignalrMessage { MessageType = MessageType.TripEvent, EventType = Telranor.eNet.SignalR.EventType.StopTracking };
            // A trip id that does not parse as an int makes the parser drop the stop without
            // throwing, so no callback runs.
            badStop.AddField(FieldType.TripId, "abc");
            parser.Parse(badStop);
            // Register is not a trip event, and "Divert" is not a known event type, so neither
            // reaches a callback, as the unchanged counts below show.
            parser.Parse(factory.CreateRegisterMessage());
            var unknown = new SignalrMessage { MessageType = MessageType.TripEvent };
            unknown.AddField(FieldType.EventType, "Divert");
            parser.Parse(unknown);
            Assert.Single(updates);
            Assert.Single(stops);

            // The location tracker's message adds its id and type to its own fields, not the caller's.
            var data = new Dictionary<string, string> { { "TripId", "43" } };
            // The message adds MessageId "5" and MessageType to a dictionary of its own, so the
            // caller's data keeps its single entry.
            var location = new Telranor.eNet.SignalRLocationTracking.SendSignalrMessage(5, "Register", data);
            Assert.Equal("5", location.Fields["MessageId"]);
            Assert.Equal("Register", location.Fields["MessageType"]);
            Assert.Single(data);
        }

        /// <summary>
        /// Traces the send queue: nothing leaves before ServerStarted, only one message is
        /// unacknowledged at a time, and each failed attempt raises ErrorSendingMessage. The third
        /// failed attempt drops the message and sends the next one.
        /// </summary>
        [Fact]
        public void SignalrMessagesGoOutOneAtATimeWithThreeAttempts()
        {
            var library = new RecordingLibrary();
            var timer = new ManualTimer();
            var manager = new SignalrMessageManager(library, timer);
            var factory = new SignalrMessageFactory(1);
            var first = factory.CreateRegisterMessage();
            var second = factory.CreateArrivedMessage(1, null, null, null, null, null, false);
            var third = factory.CreateStopTrackingMessage(1, null, null, null, null, null, false);
            var errors = 0;
            var successes = 0;
            manager.ErrorSendingMessage += () => errors++;
            manager.SuccessSendingMessage += () => successes++;

            // Nothing goes out before the server has started.
            manager.Send(first);
            Assert.Empty(library.Sent);

            manager.IsConnected = true;
            manager.ServerStarted();
            Assert.Equal(new[] { first }, library.Sent);
            // Each sent message starts the timer with the send interval, so a Fire stands for a
            // send that got no answer in time.
            Assert.Equal(SignalrMessageManager.SEND_TIMER_INTERVAL_IN_SECONDS, timer.Interval);

            // While the first is unacknowledged, the next one waits.
            manager.Send(second);
            Assert.Equal(new[] { first }, library.Sent);

            // Result type 0 counts as success: the success event fires, and the waiting message
            // goes out straight away.
            library.Result(0);
            Assert.Equal(1, successes);
            Assert.Equal(new[] { first, second }, library.Sent);

            // Timeouts and error results retry the same message: three attempts, then it is
            // dropped and the queue moves on.
            manager.Send(third);
            // Attempt two goes out after the timeout. Result type 1 is an error and sends attempt
            // three, and the final timeout makes three failures, so second is dropped and third is
            // sent.
            timer.Fire();
            library.Result(1);
            Assert.Equal(new[] { first, second, second, second }, library.Sent);
            timer.Fire();
            Assert.Equal(3, errors);
            Assert.Equal(new[] { first, second, second, second, third }, library.Sent);

            // Clearing the queue drops what is in flight and stops the timer.
            manager.ClearSendingQueue();
            Assert.False(timer.IsStarted());
            Assert.False(manager.IsBusySending);
        }

        /// <summary>
        /// Traces the connection rounds. A send triggers the first attempt and starts the timer.
        /// The first two timeouts each trigger another attempt, the third ends the round with three
        /// errors in all, and a disconnect the client requested does not reconnect.
        /// </summary>
        [Fact]
        public void SignalrServerConnectionIsRetriedThreeTimes()
        {
            var timer = new ManualTimer();
            var manager = new SignalrServerManager(timer);
            var connects = 0;
            var errors = 0;
            var connected = 0;
            manager.ConnectToSignalrServer += () => connects++;
            manager.ErrorConnecting += () => errors++;
            manager.Connected += () => connected++;

            manager.OnSendingSignalrMessage();
            Assert.Equal(1, connects);
            Assert.Equal(SignalrServerManager.CONNECTION_TIMER_INTERVAL_IN_SECONDS, timer.Interval);

            // A disconnect report while an attempt is pending is no failure.
            manager.OnServerDisconnected();
            Assert.Equal(0, errors);

            timer.Fire();
            timer.Fire();
            Assert.Equal(3, connects);
            timer.Fire();
            Assert.Equal(3, connects);
            Assert.Equal(3, errors);
            Assert.False(manager.IsConnecting);

            // A new trigger starts a new round; a connection ends it.
            manager.OnReceivedMidatraTrackingMessage();
            Assert.Equal(4, connects);
            manager.OnServerConnected();
            Assert.True(manager.IsConnected);
            Assert.False(timer.IsStarted());
            Assert.Equal(1, connected);

            // A disconnect the client asked for does not reconnect.
            manager.RequestDisconnectFromSignalrServer();
            manager.OnServerDisconnected();
            Assert.Equal(4, connects);
            Assert.Equal(3, errors);
        }

        #endregion

        #region Map service and GPS

        /// <summary>
        /// The first token, old-token, gets a 401. The client then asks for credentials again and
        /// repeats the request once with new-token, so two directions requests reach the server.
        /// </summary>
        [Fact]
        public async Task MapServiceAsksForATokenAndRetriesOnceAfter401()
        {
            using (var server = new LoopbackHttpServer())
            {
                var credentials = new QueuedCredentials("old-token", "new-token");
                server.Respond = request =>
                {
                    if (request.Path.Contains("access_token=old-token")) return (401, "{}");
                    if (request.Path.StartsWith("/directions/")) return (200, "{\"code\":\"Ok\",\"routes\":[{\"duration\":754.9,\"distance\":1200}]}");
                    if (request.Path.StartsWith("/matching/")) return (200, "{\"code\":\"Ok\",\"tracepoints\":[null,{\"location\":[-74.01,40.85]}]}");
                    return (404, "");
                };
                {
                    // The address that the setting Tracking.MapServiceUrl gives the main window's
                    // service (Globals holds a WPF window, which Mono cannot load).
                    var service = new MapService(credentials, server.Url);

                    // The request path is built before the first await, here under a culture that writes
                    // decimals with a comma; the coordinates still go out with points.
                    var culture = CultureInfo.CurrentCulture;
                    // The call runs synchronously up to its first await, so the request path is
                    // built under de-DE. The culture is restored before awaiting, and the asserts
                    // run under the original culture.
                    CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                    var durationTask = service.GetRouteDurationInSeconds(new DirectionsParameters
                    {
                        StartPosition = new GpsPoint(40.85, -74.01),
                        EndPosition = new GpsPoint(40.83, -74.0),
                        RoutingMode = RoutingMode.DrivingWithTraffic
                    });
                    CultureInfo.CurrentCulture = culture;
                    var duration = await durationTask;
                    // The route duration of 754.9 comes back as 754, so the fraction is cut off,
                    // not rounded.
                    Assert.Equal(754, duration);
                    var directions = server.Requests.Where(r => r.Path.StartsWith("/directions/")).ToList();
                    Assert.Equal(2, directions.Count);
                    // Longitude first, start then end (the separators may arrive encoded).
                    Assert.StartsWith("/directions/v5/mapbox/driving-traffic/-74.01,40.85;-74,40.83.json",
                        Uri.UnescapeDataString(Uri.UnescapeDataString(directions[1].Path)));
                    Assert.Contains("access_token=new-token", directions[1].Path);

                    // The first tracepoint is null and is skipped. The location array [-74.01,
                    // 40.85] is longitude first, giving latitude 40.85. The radius is repeated
                    // once per coordinate, two here, hence "10;10".
                    var snapped = await service.GetSnappedGpsPoint(new MatchingParameters
                    {
                        Coordinates = new List<GpsPoint> { new GpsPoint(40.8, -74.0), new GpsPoint(40.851, -74.011) },
                        Radius = 10
                    });
                    Assert.Equal(40.85, snapped.Latitude);
                    Assert.Equal(-74.01, snapped.Longitude);
                    Assert.Contains("radiuses=10;10", Uri.UnescapeDataString(Uri.UnescapeDataString(server.Requests.Last().Path)));

                    // No start position: no request, no result.
                    Assert.Null(await service.GetRouteDurationInSeconds(new DirectionsParameters { EndPosition = new GpsPoint(1, 1) }));
                    // Only two credential requests happened: the new token is kept for the
                    // matching call, and a request with no start position never asks for a token.
                    Assert.Equal(2, credentials.Calls);
                }
            }
        }

        [Fact]
        public void GpsPositionsFeedTheRecentHistory()
        {
            // The history keeps two positions. All three updates reach PositionChanged, but only
            // 40.2 and 40.3 remain. The order of GetRecentPositions is not asserted, hence the
            // sort.
            var gps = new GpsService(positionHistorySize: 2);
            var reported = new List<GpsPoint>();
            gps.PositionChanged += reported.Add;

            gps.SetPosition(40.1, -74.1);
            gps.SetPosition(40.2, -74.2);
            gps.SetPosition(40.3, -74.3);

            Assert.Equal(3, reported.Count);
            Assert.Equal(40.3, gps.LastPosition.Latitude);
            Assert.Equal(new[] { 40.2, 40.3 }, gps.GetRecentPositions().Select(p => p.Latitude).OrderBy(l => l));
        }

        #endregion

        #region Monitor telemetry

        /// <summary>
        /// A null input path or an empty output path gives false without throwing. Valid JSON that
        /// is not a recording throws JsonToTlmConverterException with the parse failure inside, and
        /// no output file is left behind.
        /// </summary>
        [Fact]
        public void TlmConverterRefusesMissingAndUnreadableInput()
        {
            var directory = Path.Combine(Path.GetTempPath(), "TlmTest" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(directory);
            try
            {
                Assert.False(JsonToTlmConverter.Instance.Convert(null, Path.Combine(directory, "a.tlm")));
                Assert.False(JsonToTlmConverter.Instance.Convert(Path.Combine(directory, "a.json"), ""));

                var json = Path.Combine(directory, "not-a-recording.json");
                File.WriteAllText(json, "{ \"x\": 1 }");
                var error = Assert.Throws<JsonToTlmConverterException>(() => JsonToTlmConverter.Instance.Convert(json, Path.Combine(directory, "a.tlm")));
                Assert.NotNull(error.InnerException);
                Assert.False(File.Exists(Path.Combine(directory, "a.tlm")));
            }
            finally
            {
                Directory.Delete(directory, true);
            }
        }

        // LifenetService reads its age and count limits from Globals.Settings (Globals holds a WPF
        // window, which Mono cannot load): it is checked by building.
        [Fact]
        public async Task CloudMonitorDataComesThroughTheServerClient()
        {
            using (var server = new LoopbackHttpServer())
            {
                server.Respond = request =>
                {
                    if (request.Path.EndsWith("/api/telemetry/zentevik/v1/get-12-lead-infos"))
                        return (200, "{\"twelveLeadInfos\":[{\"incidentId\":\"i2\",\"eventId\":\"e2\",\"label\":\"12-lead\"}]}");
                    return (404, "");
                };
                // The client names its own server; this machine's listener stands in as its proxy.
                var midatra = new MidatraService(ServerType.Local, "Tests", new WebProxy(server.Url));
                var settings = new ServerSettingsService(midatra, null, null);
                var zentevik = new ZentevikService(midatra, settings);
                Assert.False(zentevik.IsConfigured());
                // The .invalid host can never resolve, so the request reaches nothing but the
                // proxy.
                settings.CorsiumBaseUrl = "https://corsium.invalid";
                settings.CorsiumUsername = "user";
                settings.CosriumPassword = "secret";
                settings.CorsiumOrganizationName = "org";
                settings.MaxCorsiumMonitorDataCount = 3;
                Assert.True(zentevik.IsConfigured());

                var infos = await zentevik.Get12LeadInfos();
                Assert.Equal("e2", Assert.Single(infos.TwelveLeadInfos).EventId);
                var zentevikRequest = JObject.Parse(server.Requests.Last().Body);
                Assert.Equal("org", (string)zentevikRequest["CorsiumOrganizationName"]);
                Assert.Equal(3, (int)zentevikRequest["MaxItemCount"]);
                Assert.Equal("secret", (string)zentevikRequest["CorsiumCredentials"]["Password"]);
            }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// SendMessage only records the message, and Result raises the result event on the calling
        /// thread with an empty dictionary, so the manager reacts before Result returns.
        /// </summary>
        private class RecordingLibrary : ISignalrLibrary
        {
            public List<ISignalrMessage> Sent { get; } = new List<ISignalrMessage>();

            public event SendSignalrLibraryMessageResultHandler SendSignalrLibraryMessageResult;

            public void SendMessage(ISignalrMessage message) => Sent.Add(message);

            public void Result(int resultType) => SendSignalrLibraryMessageResult?.Invoke(resultType, new Dictionary<string, string>());
        }

        /// <summary>
        /// StartTimer only records the interval and sets the started flag, with no real clock. Fire
        /// raises Tick whether or not the timer is started, so each test decides exactly when a
        /// timeout happens.
        /// </summary>
        private class ManualTimer : Telranor.eNet.Common.ITimer
        {
            private bool _started;

            public int Interval { get; private set; }

            public event Telranor.eNet.Common.TickHandler Tick;

            public void StartTimer(int seconds)
            {
                Interval = seconds;
                _started = true;
            }

            public void StopTimer() => _started = false;

            public bool IsStarted() => _started;

            public DateTime GetCurrentTime() => DateTime.Now;

            public void Fire() => Tick?.Invoke();
        }

        /// <summary>
        /// Each GetCredentials call is counted and takes the next token. Once the queue is empty it
        /// returns a completed task holding null.
        /// </summary>
        private class QueuedCredentials : ICredentialService
        {
            private readonly Queue<string> _tokens;

            public QueuedCredentials(params string[] tokens) => _tokens = new Queue<string>(tokens);

            public int Calls { get; private set; }

            public Task<SdkCredentials> GetCredentials()
            {
                Calls++;
                return Task.FromResult(_tokens.Count == 0 ? null : new SdkCredentials { AccessToken = _tokens.Dequeue() });
            }
        }

        private class RecordedRequest
        {
            public string Method { get; set; }
            public string Path { get; set; }
            public string Body { get; set; }
        }

        /// <summary>
        /// A minimal HTTP server on 127.0.0.1 that also takes proxy-style requests (an absolute
        /// URI in the request line); each connection carries one request.
        /// </summary>
        private sealed class LoopbackHttpServer : IDisposable
        {
            /// <summary>
            /// Port 0 lets the system pick a free port, and the constructor reads the chosen port
            /// back after Start to build Url.
            /// </summary>
            private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
            private readonly List<RecordedRequest> _requests = new List<RecordedRequest>();

            public LoopbackHttpServer()
            {
                _listener.Start();
                Url = $"http://127.0.0.1:{((IPEndPoint)_listener.LocalEndpoint).Port}";
                Task.Run(AcceptLoop);
            }

            public string Url { get; }

            public Func<RecordedRequest, (int Status, string Body)> Respond { get; set; }

            /// <summary>
            /// Returns a copy made under the lock, so tests can enumerate it while Serve threads
            /// keep adding. Requests whose path is exactly "/" are left out.
            /// </summary>
            public List<RecordedRequest> Requests
            {
                get { lock (_requests) return _requests.Where(r => r.Path != "/").ToList(); }
            }

            /// <summary>
            /// Stopping the listener makes the pending accept throw, and the catch in AcceptLoop
            /// ends the loop.
            /// </summary>
            public void Dispose() => _listener.Stop();

            private async Task AcceptLoop()
            {
                while (true)
                {
                    TcpClient client;
                    try
                    {
                        client = await _listener.AcceptTcpClientAsync();
                    }
                    catch (Exception)
                    {
                        return;
                    }

                    // Each connection is served on its own task, so the loop returns to accepting
                    // at once and requests can overlap.
                    _ = Task.Run(() => Serve(client));
                }
            }

            private void Serve(TcpClient client)
            {
                using (client)
                using (var stream = client.GetStream())
                {
                    // The head is read byte by byte up to the blank line, so no body byte ends up
                    // in it. Casting bytes to char suits ASCII headers only. If the stream ends
                    // first, the connection closes without a response.
                    var head = new StringBuilder();
                    while (!head.ToString().EndsWith("\r\n\r\n"))
                    {
                        int b = stream.ReadByte();
                        if (b < 0) return;
                        head.Append((char)b);
                    }

                    var lines = head.ToString().Split(new[] { "\r\n" }, StringSplitOptions.None);
                    var requestLine = lines[0].Split(' ');
                    // "Content-Length:" is 15 characters, so the number follows at index 15.
                    // Without the header the length is 0, and the body loop reads until it has
                    // that many bytes or the stream ends.
                    var length = lines.Where(l => l.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                        .Select(l => int.Parse(l.Substring(15).Trim())).FirstOrDefault();
                    var body = new byte[length];
                    for (int read = 0; read < length;)
                    {
                        int n = stream.Read(body, read, length - read);
                        if (n <= 0) break;
                        read += n;
                    }

                    var path = requestLine[1];
                    // A request sent through a proxy carries an absolute URI, which is cut to path
                    // and query so that proxied and direct requests are recorded alike.
                    if (Uri.TryCreate(path, UriKind.Absolute, out var absolute))
                    {
                        path = absolute.PathAndQuery;
                    }

                    var request = new RecordedRequest { Method = requestLine[0], Path = path, Body = Encoding.UTF8.GetString(body) };
                    lock (_requests) _requests.Add(request);
                    // Without a Respond delegate the answer is 404 with an empty body.
                    // Content-Length and Connection: close tell the client where the body ends and
                    // that the connection carries no further request.
                    var (status, text) = Respond?.Invoke(request) ?? (404, "");
                    var content = Encoding.UTF8.GetBytes(text);
                    var header = Encoding.ASCII.GetBytes($"HTTP/1.1 {status} X\r\nContent-Type: application/json\r\nContent-Length: {content.Length}\r\nConnection: close\r\n\r\n");
                    stream.Write(header, 0, header.Length);
                    stream.Write(content, 0, content.Length);
                }
            }
        }

        #endregion
    }
}
