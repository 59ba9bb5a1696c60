using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Telranor.eNet.Video.History;
using Telranor.Utilities;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Video calls and cameras (018 Video): the call history file.
    /// </summary>
    public class TelranoreNetVideoTests
    {
        private static string VideoDirectory => Path.Combine(Paths.GetGdAppDataDirectory(), "e-Net", "Video");
        private static string HistoryPath => Path.Combine(VideoDirectory, "CallHistory.xml");
        private static string InvalidHistoryPath => Path.Combine(VideoDirectory, "CallHistoryInvalid.xml");

        /// <summary>
        /// Runs the test with the machine's call history moved aside, and puts it back afterwards.
        /// </summary>
        private static void WithOwnHistoryFile(Action test)
        {
            Directory.CreateDirectory(VideoDirectory);
            var files = new[] { HistoryPath, InvalidHistoryPath };
            var kept = files.ToDictionary(f => f, f => File.Exists(f) ? File.ReadAllBytes(f) : null);
            try
            {
                foreach (var f in files) File.Delete(f);
                test();
            }
            finally
            {
                foreach (var f in files)
                {
                    File.Delete(f);
                    if (kept[f] != null) File.WriteAllBytes(f, kept[f]);
                }
            }
        }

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
                var added = Call("Ambulance 7", "Dispatch, Ambulance 9");
                new CallHistoryXmlFile().AddCall(added);
                new CallHistoryXmlFile().AddCall(Call("Ambulance 3", "Dispatch"));

                var calls = new CallHistoryXmlFile().GetCalls();
                Assert.Equal(2, calls.Count);
                var call = calls[0];
                Assert.Equal(added.Guid, call.Guid);
                Assert.Equal(added.StartTime, call.StartTime);
                Assert.Equal(added.EndTime, call.EndTime);
                Assert.Equal(CallDirection.Outgoing, call.Direction);
                Assert.Equal("Ambulance 7", call.LocalCallerName);
                Assert.Equal(new List<int> { 12, 34 }, call.CallBackDeviceIds);

                // A name picks the calls it made or that reached it among the remote callers.
                Assert.Equal(new[] { added.Guid }, new CallHistoryXmlFile().GetCalls("Ambulance 7").Select(c => c.Guid));
                Assert.Equal(new[] { added.Guid }, new CallHistoryXmlFile().GetCalls("Ambulance 9").Select(c => c.Guid));
            });
        }

        [Fact]
        public void DeletingACallRemovesItsEntryAndItsRecording()
        {
            WithOwnHistoryFile(() =>
            {
                string recording = Path.Combine(VideoDirectory, "call-test-recording.mp4");
                File.WriteAllText(recording, "video");
                try
                {
                    var kept = Call("Ambulance 7", "Dispatch");
                    var deleted = Call("Ambulance 7", "Dispatch", recording);
                    var history = new CallHistoryXmlFile();
                    history.AddCall(kept);
                    history.AddCall(deleted);

                    history.DeleteCall(deleted);

                    Assert.False(File.Exists(recording));
                    Assert.Equal(new[] { kept.Guid }, new CallHistoryXmlFile().GetCalls().Select(c => c.Guid));
                }
                finally
                {
                    File.Delete(recording);
                }
            });
        }

        [Fact]
        public void AnUnreadableHistoryIsSetAsideAndStartsAfresh()
        {
            WithOwnHistoryFile(() =>
            {
                File.WriteAllText(HistoryPath, "<CallHistory><Call");

                var history = new CallHistoryXmlFile();

                Assert.Empty(history.GetCalls());
                Assert.Equal("<CallHistory><Call", File.ReadAllText(InvalidHistoryPath));
                var call = Call("Ambulance 7", "Dispatch");
                history.AddCall(call);
                Assert.Equal(new[] { call.Guid }, new CallHistoryXmlFile().GetCalls().Select(c => c.Guid));
            });
        }
    }
}
