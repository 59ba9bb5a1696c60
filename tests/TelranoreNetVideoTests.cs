/*
 * Tests the video call history kept in an XML file and the camera control paths. Each history test
 * runs inside WithOwnHistoryFile and reads back through a new CallHistoryXmlFile, so what it
 * checks has passed through the file on disk. The Axis driver tests point the driver at an
 * AxisCamera HTTP listener on a free local port and compare the request lines it records. The
 * remote controller test captures the messages given to a mocked IPubNubService. The incoming call
 * test feeds two messages in order to one call object.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Moq;
using PubNubSdk;
using PubNubSdk.Messages;
using Telranor.eNet.Video.History;
using Telranor.eNet.Video.Ptz;
using Telranor.Utilities;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Video calls and cameras (018 Video): the call history file and the PTZ camera control.
    /// </summary>
    public class TelranoreNetVideoTests
    {
        /// <summary>
        /// The history file, its set-aside copy and the recording file in the delete test all live
        /// in this one folder under the application data directory.
        /// </summary>
        private static string VideoDirectory => Path.Combine(Paths.GetGdAppDataDirectory(), "e-Net", "Video");
        private static string HistoryPath => Path.Combine(VideoDirectory, "CallHistory.xml");
        private static string InvalidHistoryPath => Path.Combine(VideoDirectory, "CallHistoryInvalid.xml");

        /// <summary>
        /// Runs the test with the machine's call history moved aside, and puts it back afterwards.
        /// </summary>
        private static void WithOwnHistoryFile(Action test)
        {
            // The folder is created first because the tests write files into it directly, and on a
            // new machine it may not exist yet.
            Directory.CreateDirectory(VideoDirectory);
            // Both paths are handed over because the unreadable-history test makes the second file
            // appear.
            TelranoreNetTests.WithOwnFiles(test, HistoryPath, InvalidHistoryPath);
        }

        /// <summary>
        /// Every call gets the same times and callback devices but a new Guid, so the tests tell
        /// calls apart by Guid; a null recording means there is no file to remove.
        /// </summary>
        private static CallHistoryItem Call(string local, string remote, string recording = null) => new CallHistoryItem
        {
            Guid = Guid.NewGuid(),
            StartTime = new DateTime(2024, 3, 5, 10, 15, 0),
            EndTime = new DateTime(2024, 3, 5, 10, 20, 30),
            Direction = CallDirection.Outgoing,
            LocalCallerName = local,
            RemoteCallerName = remote,
            CombinedVideoFile = recording,
            CallBackDeviceIds = new List<int> { 12, 34 }
        };

        [Fact]
        public void CallHistoryKeepsAddedCallsInTheFile()
        {
            WithOwnHistoryFile(() =>
            {
                // The remote side holds two names joined by a comma, and the name search at the
                // end of this test relies on that.
                var added = Call("Ambulance 7", "Dispatch, Ambulance 9");
                // Each add uses a new object, so the second add has to load the first call from
                // the file rather than from memory.
                new CallHistoryXmlFile().AddCall(added);
                new CallHistoryXmlFile().AddCall(Call("Ambulance 3", "Dispatch"));

                var calls = new CallHistoryXmlFile().GetCalls();
                Assert.Equal(2, calls.Count);
                // Index 0 is the first call added, which shows the file keeps calls in the order
                // they were added.
                var call = calls[0];
                Assert.Equal(added.Guid, call.Guid);
                Assert.Equal(added.StartTime, call.StartTime);
                Assert.Equal(added.EndTime, call.EndTime);
                Assert.Equal(CallDirection.Outgoing, call.Direction);
                Assert.Equal("Ambulance 7", call.LocalCallerName);
                Assert.Equal(new List<int> { 12, 34 }, call.CallBackDeviceIds);

                // A name picks the calls it made or that reached it among the remote callers.
                Assert.Equal(new[] { added.Guid }, new CallHistoryXmlFile().GetCalls("Ambulance 7").Select(c => c.Guid));
                // Ambulance 9 is only the second name in the remote list, yet it finds the call;
                // the other call, which has Dispatch alone as its remote side, is left out.
                Assert.Equal(new[] { added.Guid }, new CallHistoryXmlFile().GetCalls("Ambulance 9").Select(c => c.Guid));
            });
        }

        [Fact]
        public void DeletingACallRemovesItsEntryAndItsRecording()
        {
            WithOwnHistoryFile(() =>
            {
                // The recording sits next to the history, so the path stored in the call points at
                // a real file.
                string recording = Path.Combine(VideoDirectory, "call-test-recording.mp4");
                File.WriteAllText(recording, "video");
                try
                {
                    var kept = Call("Ambulance 7", "Dispatch");
                    // Only this call names the recording, so deleting it must remove the file,
                    // while the kept call has nothing to remove.
                    var deleted = Call("Ambulance 7", "Dispatch", recording);
                    var history = new CallHistoryXmlFile();
                    history.AddCall(kept);
                    history.AddCall(deleted);

                    // The add and the delete go through the same object, but the check afterwards
                    // reads with a new one, so the removal must have reached the file.
                    history.DeleteCall(deleted);

                    Assert.False(File.Exists(recording));
                    Assert.Equal(new[] { kept.Guid }, new CallHistoryXmlFile().GetCalls().Select(c => c.Guid));
                }
                finally
                {
                    // This runs even when an assertion fails, so no recording is left for later
                    // runs; File.Delete does nothing if the file is already gone.
                    File.Delete(recording);
                }
            });
        }

        [Fact]
        public void AnUnreadableHistoryIsSetAsideAndStartsAfresh()
        {
            WithOwnHistoryFile(() =>
            {
                // The text stops in the middle of an element, so it cannot be parsed as XML.
                File.WriteAllText(HistoryPath, "<CallHistory><Call");

                // Building the object is enough: before anything is added, the broken text is
                // already in the set-aside file.
                var history = new CallHistoryXmlFile();

                Assert.Empty(history.GetCalls());
                Assert.Equal("<CallHistory><Call", File.ReadAllText(InvalidHistoryPath));
                var call = Call("Ambulance 7", "Dispatch");
                history.AddCall(call);
                // A new reader sees only the one call, so the new file replaced the broken content
                // instead of adding to it.
                Assert.Equal(new[] { call.Guid }, new CallHistoryXmlFile().GetCalls().Select(c => c.Guid));
            });
        }

        /// <summary>
        /// A camera on this machine: answers every request (asking for Basic credentials first when
        /// told to) and records each request's path and query with the credentials that came with it.
        /// </summary>
        private sealed class AxisCamera : IDisposable
        {
            private readonly HttpListener _listener = new HttpListener();
            private readonly List<string> _requests = new List<string>();
            /// <summary>
            /// It starts at zero and is released once per answered request, so Await blocks until
            /// that many requests have arrived.
            /// </summary>
            private readonly SemaphoreSlim _received = new SemaphoreSlim(0);
            public int Port { get; }

            public AxisCamera(HttpStatusCode status = HttpStatusCode.OK)
            {
                Port = FakeService.FreePort();
                // The driver is given the same address and port in Init.
                _listener.Prefixes.Add($"http://127.0.0.1:{Port}/");
                // HttpListener itself answers a request without credentials with a 401 challenge,
                // so each context the loop receives carries a Basic identity and the cast below
                // holds.
                _listener.AuthenticationSchemes = AuthenticationSchemes.Basic;
                _listener.Start();
                new Thread(() =>
                {
                    try
                    {
                        // The loop ends when Dispose closes the listener: GetContext then throws
                        // one of the two exceptions caught below, and the thread exits quietly.
                        while (_listener.IsListening)
                        {
                            var context = _listener.GetContext();
                            var user = (HttpListenerBasicIdentity)context.User.Identity;
                            // This is locked because Await reads the list on the test thread while
                            // this listener thread adds to it.
                            lock (_requests) _requests.Add($"{context.Request.Url.PathAndQuery} {user.Name}:{user.Password}");
                            // Every request gets the status passed to the constructor, either OK
                            // or the server error used by the second driver test.
                            context.Response.StatusCode = (int)status;
                            context.Response.Close();
                            // The release comes after the line is recorded, so a waiter that wakes
                            // always finds the request in the list.
                            _received.Release();
                        }
                    }
                    catch (HttpListenerException) { }
                    catch (ObjectDisposedException) { }
                }) { IsBackground = true }.Start();
            }

            /// <summary>Waits for the next count requests and hands back all received so far, sorted.</summary>
            public List<string> Await(int count)
            {
                // Each wait allows ten seconds, so a missing request fails the test instead of
                // hanging it.
                for (int i = 0; i < count; i++)
                    Assert.True(_received.Wait(10000), "the camera got no request");
                // The list is never cleared, so later calls also return earlier requests; that is
                // why the first check in a test uses Assert.Equal and the later checks use
                // Assert.Contains.
                lock (_requests) return _requests.OrderBy(r => r, StringComparer.Ordinal).ToList();
            }

            public void Dispose() => _listener.Close();
        }

        // The drivers' speed scaling and LocalCameraController read Globals.Settings.Ptz, and
        // Globals holds the main window (a WPF type), which Mono cannot load: the tests below take
        // the driver paths that do not scale a speed.

        [Fact]
        public void AxisDriverSendsCameraCommandsOverHttp()
        {
            using (var camera = new AxisCamera())
            {
                var driver = new AxisM50CameraDriver();
                // The user and password given here come back after the path in each recorded line.
                driver.Init($"127.0.0.1:{camera.Port}", "operator", "secret");

                driver.StartGoingToPercentage(0, 0, 200);
                // The expected values fit 640,360 for the centre of the picture and 10000 divided
                // by the zoom: a zoom of 200 gives 50.
                Assert.Equal(new[] { "/axis-cgi/com/ptz.cgi?areazoom=640,360,50 operator:secret" }, camera.Await(1));

                driver.GotoPreset(2);
                Assert.Contains("/axis-cgi/com/ptz.cgi?gotoserverpresetname=2 operator:secret", camera.Await(1));

                driver.StartUpdatingPreset(1);
                Assert.Contains("/axis-cgi/com/ptzconfig.cgi?setserverpresetname=1 operator:secret", camera.Await(1));

                driver.PanStop();
                // Stopping the pan sends a continuous move with both speeds at zero.
                Assert.Contains("/axis-cgi/com/ptz.cgi?continuouspantiltmove=0,0 operator:secret", camera.Await(1));
            }
        }

        [Fact]
        public void AxisDriverClampsTheZoomAndOutlivesCameraErrors()
        {
            // This camera answers every request with 500.
            using (var camera = new AxisCamera(HttpStatusCode.InternalServerError))
            {
                var driver = new AxisM50CameraDriver();
                driver.Init($"127.0.0.1:{camera.Port}", "operator", "secret");

                // The top left corner with no zoom: the zoom is taken as 1, not divided by.
                driver.StartGoingToPercentage(-100, 100, 0);
                // With 10000 over the zoom as in the first Axis test, a zoom of 1 gives 10000; pan
                // -100 and tilt 100 land on the corner 0,0.
                Assert.Equal(new[] { "/axis-cgi/com/ptz.cgi?areazoom=0,0,10000 operator:secret" }, camera.Await(1));

                // The camera's error answer is logged, not thrown; the next command still goes out.
                driver.ZoomStop();
                Assert.Contains("/axis-cgi/com/ptz.cgi?continuouszoommove=0 operator:secret", camera.Await(1));
            }
        }

        [Fact]
        public void RemoteCameraControlSendsOneAxisPerMessageAndSetsOrRecallsPresetsOnTheChosenDevice()
        {
            // The mock records each message with its device list and reports success, so the
            // controller acts as if every send went out.
            var pubNub = new Mock<IPubNubService>();
            var sent = new List<(Message message, List<Device> devices)>();
            pubNub.Setup(p => p.SendMessageToDevices(It.IsAny<Message>(), It.IsAny<List<Device>>()))
                .Callback<Message, List<Device>>((m, d) => sent.Add((m, d)))
                .Returns(true);
            var controller = new RemotePubNubCameraController(pubNub.Object);

            // Nothing goes out before a device is chosen.
            controller.LeftPressed();
            Assert.Empty(sent);

            controller.SetRemoteDeviceId(5);
            controller.LeftPressed();
            controller.UpPressed();
            // A release sends a zoom speed of 0, which stops the zoom instead of starting a move.
            controller.ZoomOutReleased();
            controller.PresetClicked(1, false);
            controller.PresetClicked(2, true);

            // Every message goes to exactly one device: the chosen id 5, as a Monitor.
            Assert.All(sent, s => Assert.Equal((5, DeviceType.Monitor), (s.devices.Single().Id, s.devices.Single().Type)));
            // The first three messages are the moves in the order they were triggered; each sets
            // only its own axis and leaves the other two null.
            var moves = sent.Take(3).Select(s => (MovePtzCameraMessage)s.message).ToList();
            // Left gives a pan speed of -1, and up gives a tilt speed of +1.
            Assert.Equal(((float?)-1f, (float?)null, (float?)null), (moves[0].PanSpeed, moves[0].TiltSpeed, moves[0].ZoomSpeed));
            Assert.Equal(((float?)null, (float?)1f, (float?)null), (moves[1].PanSpeed, moves[1].TiltSpeed, moves[1].ZoomSpeed));
            Assert.Equal(((float?)null, (float?)null, (float?)0f), (moves[2].PanSpeed, moves[2].TiltSpeed, moves[2].ZoomSpeed));
            var preset = (GoToPtzPresetMessage)sent[3].message;
            // Recalling preset 1 sends speed 1 with it.
            Assert.Equal((1, (float?)1f), (preset.Index, preset.Speed));

            // A press in set mode asks the camera to store its position, not to go to the old one.
            Assert.Equal(2, Assert.IsType<SetPtzPresetMessage>(sent[4].message).Index);
        }

        [Fact]
        public void AnIncomingCallKeepsThePasswordOfTheMeetingItWasAskedTo()
        {
            var call = new Telranor.eNet.Video.Zoom.IncomingCall();
            // The start message sets the meeting, the caller, the password and the audio flag all
            // at once.
            call.Update(new StartZoomVideoCallMessage { MeetingId = "8512345678", FromDeviceId = 7, MeetingPassword = "pw1", IsAudioCall = true });

            Assert.Equal(("8512345678", 7, "pw1", true), (call.MeetingId, call.Caller.DeviceId.Value, call.MeetingPassword, call.IsAudioCall));

            // A busy answer names its sender but carries no password: the meeting's stays.
            call.Update(new ZoomVideoCallBusyMessage { MeetingId = "8512345678", FromDeviceId = 9 });
            // IsAudioCall follows the newer message, which leaves it at false.
            Assert.Equal((9, "pw1", false), (call.Caller.DeviceId.Value, call.MeetingPassword, call.IsAudioCall));
        }
    }
}
