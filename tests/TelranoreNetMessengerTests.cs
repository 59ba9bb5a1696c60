/*
 * Checks the forwarding, folder-monitor, PDF routing, message store and alarm sound classes by
 * driving them and checking what they raise, save or delete. Each test works in a temp directory
 * or with the machine's settings files moved aside. Small test doubles stand in for the WPF
 * dispatcher, the routing dialog and the timer. The forwarding tests hand a file to a
 * ForwardingManager and block on its event; the watcher and routing tests poll with WaitUntil,
 * because that work finishes on other threads. Settings are saved and then read back through a
 * fresh instance, so each value makes the round trip through the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Telranor.eNet;
using Telranor.eNet.Alert;
using Telranor.eNet.Common;
using Telranor.eNet.Messenger;
using Telranor.eNet.Messenger.Forwarding;
using Telranor.Utilities;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Messages and alerts of the program (018 Messenger, Alert): the forwarding files, the PDF
    /// routing queue, the folder monitor and quick message settings, and the alarm sound stages.
    /// The message store, the message services, the screens and whatever reads Globals (its main
    /// window field) touch WPF at run time, which Mono lacks; they are checked by building.
    /// </summary>
    [Collection("eNet settings file")]
    public class TelranoreNetMessengerTests
    {
        private static string SettingsDirectory => Path.Combine(Paths.GetGdAppDataDirectory(), "e-Net", "Settings");

        /// <summary>
        /// Runs the test with the machine's settings files of these names moved aside, and puts
        /// them back afterwards.
        /// </summary>
        private static void WithOwnSettingsFiles(Action test, params string[] fileNames)
        {
            // The directory is created up front so the settings files that the test saves have
            // somewhere to go.
            Directory.CreateDirectory(SettingsDirectory);
            // The bare file names become full paths in the settings directory before they go to
            // the shared helper.
            TelranoreNetTests.WithOwnFiles(test, fileNames.Select(f => Path.Combine(SettingsDirectory, f)).ToArray());
        }

        private static string NewTempDirectory()
        {
            // The "N" format gives 32 hex digits with no hyphens, and a new GUID on each call
            // keeps tests from seeing one another's files.
            string path = Path.Combine(Path.GetTempPath(), "eNetMessengerTests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// Hands a forwarding file to the manager and waits for what it raises.
        /// </summary>
        private static Info ParseWithManager(ForwardingManager manager, string path, int timeoutSeconds = 5)
        {
            // This stays null when no event arrives in time, because Wait returns false on timeout
            // instead of throwing; callers assert on null to mean "nothing raised".
            Info parsed = null;
            var done = new ManualResetEventSlim();
            // The handler is attached before Parse so that a quick raise is not missed. It stays
            // attached, but a handler from an earlier call only writes that call's own locals.
            manager.OnParsedForwardingInfo += info => { parsed = info; done.Set(); };
            manager.Parse(path);
            done.Wait(TimeSpan.FromSeconds(timeoutSeconds));
            return parsed;
        }

        [Fact]
        public void ForwardingManagerParsesAForwardingFileRaisesItAndDeletesTheFile()
        {
            string dir = NewTempDirectory();
            string path = Path.Combine(dir, "forwarding_info_1.xml");
            // The destinations are split on ';' and each kind follows '#'. The assertions expect "
            // 12#id, Bed 4" to give id 12 with the alias "Bed 4", so the leading space is trimmed
            // and the text after the comma becomes an alias.
            File.WriteAllText(path,
                "<?xml version=\"1.0\" encoding=\"us-ascii\"?>\n<forwarding_info>" +
                "<version>3</version><destinations>Icu#group; 12#id, Bed 4;Unit 7#name</destinations>" +
                "<file_to_forward>C:\\data\\strip.pdf</file_to_forward><delete_when_done>No</delete_when_done>" +
                "<document_type>TELEMETRY</document_type><subject>undefined</subject><auto_send>No</auto_send>" +
                "</forwarding_info>");

            Info info = ParseWithManager(new ForwardingManager(), path);

            Assert.NotNull(info);
            Assert.Equal(Info.Statuses.Parsed, info.Status);
            Assert.Equal(new[] { "Icu" }, info.Destinations.FacilityNames);
            Assert.Equal(new[] { 12 }, info.Destinations.DeviceIds);
            Assert.Equal(new[] { "Bed 4" }, info.Destinations.DeviceAliases);
            Assert.Equal(new[] { "Unit 7" }, info.Destinations.DeviceNames);
            Assert.Equal(Info.DocumentTypes.Telemetry, info.DocumentType);
            // A subject of "undefined" reads as no subject at all.
            Assert.Null(info.Subject);
            // Version 3 and older: destinations mean auto-send, and the file is always deleted.
            Assert.True(info.AutoSend);
            Assert.True(info.DeleteWhenDone);
            // These device-style destinations with version 3 give a Message forward; the version-6
            // file below, whose destinations hold a braced GUID, gives a Case forward.
            Assert.Equal(Info.ForwardingTypes.Message, info.ForwardingType);
            Assert.False(File.Exists(path));
        }

        [Fact]
        public void ForwardingFilesWithABareAmpersandAreRepairedAndThoseThatCannotBeReadAreQuarantined()
        {
            string dir = NewTempDirectory();
            var manager = new ForwardingManager();

            string repairable = Path.Combine(dir, "forwarding_info_2.xml");
            // The bare '&' in "R&D" is not well-formed XML, so the first read fails and the
            // manager's repair is what lets the subject through unchanged.
            File.WriteAllText(repairable, "<forwarding_info><version>6</version><destinations>{0A1B}</destinations><subject>R&D results</subject></forwarding_info>");
            Info info = ParseWithManager(manager, repairable);
            Assert.NotNull(info);
            Assert.True(info.WasRepaired);
            Assert.Equal("R&D results", info.Subject);
            Assert.Equal(Info.ForwardingTypes.Case, info.ForwardingType);
            // The original is forwarded and deleted; a copy stays for diagnosis.
            Assert.False(File.Exists(repairable));
            // The quarantine copy sits in a subdirectory next to the forwarding file, under the
            // same file name.
            Assert.True(File.Exists(Path.Combine(dir, ForwardingManager.QUARANTINE_DIRECTORY_NAME, "forwarding_info_2.xml")));

            string broken = Path.Combine(dir, "forwarding_info_3.xml");
            File.WriteAllText(broken, "<forwarding_info><subject>never closed</forwarding_info>");
            // Three attempts, three seconds apart, and then no event.
            Assert.Null(ParseWithManager(manager, broken, 12));
            // This pause gives the move into quarantine time to finish after the last attempt,
            // before the file checks run.
            Thread.Sleep(500);
            Assert.False(File.Exists(broken));
            Assert.True(File.Exists(Path.Combine(dir, ForwardingManager.QUARANTINE_DIRECTORY_NAME, "forwarding_info_3.xml")));
        }

        /// <summary>
        /// The watcher of the forwarding directory and of the folder monitors, with its handler
        /// called in place instead of on the WPF dispatcher.
        /// </summary>
        private class DirectFileWatcher : FileWatcher
        {
            public DirectFileWatcher(string searchPattern) : base(searchPattern) { }

            /// <summary>
            /// The handler runs synchronously on the watcher's own thread, so detections land in
            /// the list without a dispatcher.
            /// </summary>
            protected override Task DispatchDetectedFileAsync(OnDetectedFileHandler handler, string path)
            {
                handler(path);
                return Task.CompletedTask;
            }
        }

        [Fact]
        public void FileWatcherReportsEachFinishedFileOnceAndDeletesIgnoredExtensions()
        {
            string dir = NewTempDirectory();
            string existing = Path.Combine(dir, "waiting.pdf");
            string ignored = Path.Combine(dir, "spool.tmp");
            File.WriteAllText(existing, "%PDF-1.4 waiting");
            File.WriteAllText(ignored, "spool");
            // "doc" is part of the listed "docx" but not on the list.
            File.WriteAllText(Path.Combine(dir, "letter.doc"), "letter");

            var detected = new List<string>();
            // The extension list is split on ';' and matched as whole extensions: spool.tmp is
            // deleted, while letter.doc is reported even though "doc" is a prefix of "docx".
            var watcher = new DirectFileWatcher("*.*") { IgnoreAndDeleteExtensions = "tmp;log;docx" };
            watcher.OnDetectedFile += path => { lock (detected) detected.Add(Path.GetFileName(path)); };

            // Start refuses a directory that does not exist and reports false.
            Assert.False(watcher.Start(Path.Combine(dir, "missing")));
            // Detect makes the files already present (waiting.pdf and letter.doc) count as
            // detections, along with new.pdf, which is written after the start.
            Assert.True(watcher.Start(dir, ExistingFilesAction.Detect));
            File.WriteAllText(Path.Combine(dir, "new.pdf"), "%PDF-1.4 new");
            // 250 tries at 20 ms allow about five seconds. The extra 1.5 s afterwards lets any
            // duplicate report arrive, so the exact three-name list below proves that each file
            // was reported once.
            WaitUntil(() => { lock (detected) return detected.Count >= 3; }, 250);
            Thread.Sleep(1500);
            watcher.Stop();

            Assert.Equal(new[] { "letter.doc", "new.pdf", "waiting.pdf" }, detected.OrderBy(n => n));
            Assert.False(File.Exists(ignored));
            // The watcher leaves reported files in place; only files with ignored extensions are
            // deleted.
            Assert.True(File.Exists(existing));
        }

        [Fact]
        public void QuickMessageSettingsKeepEveryPresetFieldAndTheirOrder()
        {
            WithOwnSettingsFiles(() =>
            {
                var settings = new QuickMessageSettings();
                settings.QuickMessages.Add(new QuickMessage
                {
                    Title = "Stroke", DestinationsString = "Icu#group;12#id", Subject = "Stroke alert", AttachmentsString = "C:\\a.pdf",
                    Body = "Patient en route", PriorityString = "High", EnableTracking = true, RequestAcknowledge = true, AutoSend = true, IsHidden = true
                });
                // This preset turns Enabled off and gives a priority name that does not parse, so
                // the load path has to fall back.
                settings.QuickMessages.Add(new QuickMessage { Title = "Arrived", Enabled = false, PriorityString = "no such priority" });
                settings.Save();

                // A new instance reads QuickMessages.xml, so the values come from the file and not
                // from the object that saved them.
                var loaded = new QuickMessageSettings().QuickMessages;

                Assert.Equal(new[] { "Stroke", "Arrived" }, loaded.Select(q => q.Title));
                QuickMessage stroke = loaded[0];
                Assert.Equal("Icu#group;12#id", stroke.DestinationsString);
                Assert.Equal("Stroke alert", stroke.Subject);
                Assert.Equal("C:\\a.pdf", stroke.AttachmentsString);
                Assert.Equal("Patient en route", stroke.Body);
                Assert.Equal(Priorities.High, stroke.Priority);
                // Enabled was never set on the first preset, so its true value comes from the
                // default.
                Assert.True(stroke.EnableTracking && stroke.RequestAcknowledge && stroke.AutoSend && stroke.IsHidden && stroke.Enabled);
                Assert.False(loaded[1].Enabled);
                // An unknown priority name reads as Medium.
                Assert.Equal(Priorities.Medium, loaded[1].Priority);
            }, "QuickMessages.xml");
        }

        [Fact]
        public void FolderMonitorSettingsKeepTheRoutingModeAndStartArguments()
        {
            WithOwnSettingsFiles(() =>
            {
                var settings = new FolderMonitorSettings();
                settings.FolderMonitors.Add(new FolderMonitor
                {
                    Title = "Scanner", Path = "C:\\Scans", IgnoredExtensions = ".tmp", QuickMessageTitle = "Stroke", CaseTemplateGuid = "{0A1B}",
                    RoutingMode = FolderMonitorRoutingMode.Prompt, StartArguments = "{\"caseType\":\"ECG\"}"
                });
                // No routing mode is set here; the load below expects AutoForward as the default.
                settings.FolderMonitors.Add(new FolderMonitor { Title = "Printer", Enabled = false });
                settings.Save();

                var loaded = new FolderMonitorSettings().FolderMonitors;

                Assert.Equal(2, loaded.Count);
                Assert.Equal(FolderMonitorRoutingMode.Prompt, loaded[0].RoutingMode);
                Assert.Equal("{\"caseType\":\"ECG\"}", loaded[0].StartArguments);
                Assert.Equal("C:\\Scans", loaded[0].Path);
                Assert.Equal("{0A1B}", loaded[0].CaseTemplateGuid);
                Assert.Equal(FolderMonitorRoutingMode.AutoForward, loaded[1].RoutingMode);
                Assert.False(loaded[1].Enabled);
            }, "FolderMonitors.xml");
        }

        /// <summary>
        /// The routing dialog as the coordinator sees it: each prompt waits until the test lets
        /// it finish.
        /// </summary>
        private class WaitingPrompt : IPdfRoutingPrompt
        {
            /// <summary>
            /// These are read by the test to see which files reached the dialog and in what order.
            /// </summary>
            public readonly List<string> Prompted = new List<string>();
            /// <summary>
            /// Each pending dialog is keyed by file name. The test ends a dialog by calling
            /// SetResult on its completion source.
            /// </summary>
            public readonly Dictionary<string, TaskCompletionSource<PdfRoutingOutcome>> Pending = new Dictionary<string, TaskCompletionSource<PdfRoutingOutcome>>();

            public Task<PdfRoutingOutcome> PromptAsync(PdfRoutingRequest request)
            {
                // The coordinator calls this from its own thread, so the list and the dictionary
                // are updated under one lock.
                lock (this)
                {
                    Prompted.Add(request.FileName);
                    var completion = new TaskCompletionSource<PdfRoutingOutcome>();
                    Pending[request.FileName] = completion;
                    return completion.Task;
                }
            }
        }

        /// <summary>
        /// This polls every 20 ms for up to tries attempts (100 by default, about two seconds) and
        /// returns quietly on timeout, leaving the assert that follows to fail.
        /// </summary>
        private static void WaitUntil(Func<bool> condition, int tries = 100)
        {
            for (int i = 0; i < tries && !condition(); i++)
                Thread.Sleep(20);
        }

        [Fact]
        public void PdfRoutingAsksForOneCaptureAtATimeAndDeletesEachWhenDone()
        {
            string dir = NewTempDirectory();
            string first = Path.Combine(dir, "first.pdf");
            string second = Path.Combine(dir, "second.pdf");
            string empty = Path.Combine(dir, "empty.pdf");
            string offline = Path.Combine(dir, "offline.pdf");
            foreach (var f in new[] { first, second, empty, offline }) File.WriteAllText(f, "%PDF-1.4");

            var prompt = new WaitingPrompt();
            var unavailable = new List<string>();
            // The validator marks empty.pdf Invalid, offline.pdf Unavailable and the rest Select.
            // The last callback records monitor and file for each Unavailable capture.
            var coordinator = new PdfRoutingCoordinator(prompt,
                path => path == empty ? PdfIntakeValidation.Invalid : path == offline ? PdfIntakeValidation.Unavailable : PdfIntakeValidation.Select,
                request => unavailable.Add(request.MonitorTitle + ":" + request.FileName));
            var monitor = new FolderMonitor { Title = "Printer" };

            coordinator.Enqueue(monitor, first);
            coordinator.Enqueue(monitor, second);
            // The same file reported again while it waits is ignored.
            coordinator.Enqueue(monitor, first.ToUpperInvariant());
            WaitUntil(() => prompt.Prompted.Count == 1);
            // This pause gives the coordinator a chance to open a second dialog too early, which
            // the next assert would catch.
            Thread.Sleep(100);
            Assert.Equal(new[] { "first.pdf" }, prompt.Prompted);
            Assert.True(File.Exists(first));

            // Even a cancelled dialog leads to the capture being deleted, as the check below
            // shows.
            prompt.Pending["first.pdf"].SetResult(PdfRoutingOutcome.Cancelled);
            WaitUntil(() => prompt.Prompted.Count == 2);
            Assert.Equal(new[] { "first.pdf", "second.pdf" }, prompt.Prompted);
            Assert.False(File.Exists(first));

            coordinator.Enqueue(monitor, empty);
            coordinator.Enqueue(monitor, offline);
            prompt.Pending["second.pdf"].SetResult(PdfRoutingOutcome.Attached);
            // offline.pdf is queued last, so its deletion marks the end of the queue.
            WaitUntil(() => !File.Exists(offline));

            // Files that cannot be routed are dropped without a dialog; only Unavailable tells the user.
            Assert.Equal(2, prompt.Prompted.Count);
            Assert.Equal(new[] { "Printer:offline.pdf" }, unavailable);
            Assert.False(File.Exists(second) || File.Exists(empty) || File.Exists(offline));
        }

        [Fact]
        public void MessageDatabaseRunsLaterTasksAfterOneThrows()
        {
            // Its constructor needs the WPF dispatcher, so the store is made bare and its pump run here.
            var database = (MessageDatabase)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(MessageDatabase));
            // The finalizer is suppressed so that it never runs on this half-built object.
            GC.SuppressFinalize(database);
            bool ran = false;
            // The first task throws, and the second task shows whether the pump carried on after
            // the throw.
            var queue = new System.Collections.Concurrent.BlockingCollection<Action> { () => throw new InvalidDataException("unreadable row"), () => ran = true };
            // Completing the collection lets a pump that consumes it finish once both tasks are
            // taken, so the synchronous Invoke below returns.
            queue.CompleteAdding();
            const System.Reflection.BindingFlags Private = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
            // The private field and method are found by name, so renaming either makes these
            // lookups return null and the test fail.
            typeof(MessageDatabase).GetField("_taskQue", Private).SetValue(database, queue);
            typeof(MessageDatabase).GetMethod("TaskPump", Private).Invoke(database, null);
            Assert.True(ran);
        }

        /// <summary>
        /// This timer fires Tick only when Ticks is called. StartTimer ignores its interval, and
        /// Started records whether the sound has the timer running.
        /// </summary>
        private class ManualTimer : Telranor.eNet.Common.ITimer
        {
            public event TickHandler Tick;
            public bool Started;
            public void StartTimer(int seconds) { Started = true; }
            public void StopTimer() { Started = false; }
            public bool IsStarted() { return Started; }
            public DateTime GetCurrentTime() { return DateTime.Now; }
            /// <summary>
            /// Each tick is raised synchronously, so the stage can be checked as soon as this
            /// returns.
            /// </summary>
            public void Ticks(int count) { for (int i = 0; i < count; i++) Tick?.Invoke(); }
        }

        [Fact]
        public void AlarmSoundRunsItsStagesAndSnoozeRestartsThem()
        {
            var timer = new ManualTimer();
            // Durations are counted in ticks. Start gives InitialAudio (started 1); 2 ticks give
            // RepeatSilence (stopped 1); 3 ticks give RepeatAudio (started 2); 1 tick gives
            // RepeatSilence again (stopped 2).
            var soundInfo = new SoundInfo(timer) { InitialAudioDuration = 2, RepeatSilenceDuration = 3, RepeatAudioDuration = 1, SnoozeDuration = 2 };
            int started = 0, stopped = 0;
            var snoozes = new List<bool>();
            DismissReason? dismissed = null;
            soundInfo.StartedAudio += () => started++;
            soundInfo.StoppedAudio += () => stopped++;
            soundInfo.SnoozedAlarm += (isSnoozed, isRemote) => snoozes.Add(isSnoozed);
            soundInfo.DismissedAlarm += reason => dismissed = reason;

            Assert.Equal(SoundStage.InitialSilence, soundInfo.Stage);
            soundInfo.Start();
            Assert.Equal(SoundStage.InitialAudio, soundInfo.Stage);
            timer.Ticks(2);
            Assert.Equal(SoundStage.RepeatSilence, soundInfo.Stage);
            timer.Ticks(3);
            Assert.Equal(SoundStage.RepeatAudio, soundInfo.Stage);
            timer.Ticks(1);
            Assert.Equal(SoundStage.RepeatSilence, soundInfo.Stage);
            Assert.Equal(2, started);
            Assert.Equal(2, stopped);

            // Snoozing raises SnoozedAlarm with true. The snooze then stays silent through 2
            // ticks, and on the third it ends, raising false and restarting with InitialAudio.
            soundInfo.Snooze(false);
            Assert.Equal(SoundStage.SnoozeSilence, soundInfo.Stage);
            timer.Ticks(2);
            Assert.Equal(SoundStage.SnoozeSilence, soundInfo.Stage);
            timer.Ticks(1);
            // The snooze lasts SnoozeDuration + 1 ticks, then the cycle starts again with audio.
            Assert.Equal(SoundStage.InitialAudio, soundInfo.Stage);
            Assert.Equal(new[] { true, false }, snoozes);

            // Dismissing passes its reason to the event and stops the timer, so no later tick can
            // restart the sound.
            soundInfo.Dismiss(DismissReason.ItemDismissed);
            Assert.Equal(SoundStage.DismissedSilence, soundInfo.Stage);
            Assert.Equal(DismissReason.ItemDismissed, dismissed);
            Assert.False(timer.Started);
        }
    }
}
