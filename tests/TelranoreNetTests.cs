/*
 * Exercises the program's shared pieces with xUnit facts. It covers settings that round-trip
 * through the real per-user settings folder, status-line rotation, the dispatcher-based timer, the
 * transcoder's process call, search-term matching, video capability choice and the embedded WPF
 * image resources. Every settings test runs inside WithOwnSettingsFile, which snapshots the
 * settings files, deletes them, runs the test and writes the snapshot back, so the machine's own
 * configuration survives. Timer and status tests let time pass by pumping the current WPF
 * dispatcher with RunDispatcher, because a DispatcherTimer ticks only while its dispatcher runs.
 * The class belongs to the same non-parallel test collection as the tracking tests.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Threading;
using Telranor.eNet;
using Telranor.eNet.Common;
using Telranor.Utilities;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The shared pieces of the program (018): local settings, the status line, the transcoder,
    /// the search terms, the video capability match and the dispatcher timer.
    /// </summary>
    [Collection("eNet settings file")]
    public class TelranoreNetTests
    {
        /// <summary>
        /// The folder that Settings reads and writes, under the user's app-data directory from
        /// Paths, so these tests act on real files of the current user.
        /// </summary>
        private static string SettingsDirectory => Path.Combine(Paths.GetGdAppDataDirectory(), "e-Net", "Settings");
        private static string SettingsPath => Path.Combine(SettingsDirectory, "Settings.xml");

        /// <summary>
        /// Runs the test with the machine's Settings.xml (and an old midaTraSettings.xml) moved
        /// aside, and puts them back afterwards.
        /// </summary>
        private static void WithOwnSettingsFile(Action test)
        {
            // File.Delete throws DirectoryNotFoundException when the folder is missing, so the
            // folder must exist before the helper snapshots and deletes files in it.
            Directory.CreateDirectory(SettingsDirectory);
            // The old file name is held aside too, because Load takes over a midaTraSettings.xml
            // it finds (see SettingsOfTheOldFileNameAreTakenOver), and a leftover one on the
            // machine would leak its values into every test.
            WithOwnFiles(test, SettingsPath, Path.Combine(SettingsDirectory, "midaTraSettings.xml"));
        }

        /// <summary>
        /// Runs the test with the machine's files at these paths moved aside, and puts them back afterwards.
        /// </summary>
        internal static void WithOwnFiles(Action test, params string[] files)
        {
            // A path that is absent maps to null, so the finally block knows to leave it absent. A
            // path given twice makes ToDictionary throw before anything is deleted.
            var kept = files.ToDictionary(f => f, f => File.Exists(f) ? File.ReadAllBytes(f) : null);
            try
            {
                // Deleting a file that does not exist is no error, so each test starts with none
                // of these files, whatever the machine had.
                foreach (var f in files) File.Delete(f);
                test();
            }
            finally
            {
                foreach (var f in files)
                {
                    // Runs even when the test throws or an assertion fails. It first removes
                    // whatever the test wrote, then restores only the files that existed before.
                    File.Delete(f);
                    if (kept[f] != null) File.WriteAllBytes(f, kept[f]);
                }
            }
        }

        /// <summary>
        /// Sets at least one value in every section, saves, checks that none of the four secret
        /// values appears as plain text in the XML, then loads into a fresh Settings and compares
        /// each value.
        /// </summary>
        [Fact]
        public void SettingsSaveAndLoadKeepEverySection()
        {
            WithOwnSettingsFile(() =>
            {
                var settings = new Settings();
                settings.Alarm.SnoozeDuration = 42;
                settings.Alarm.HighPriorityAlarmType = Telranor.eNet.Messenger.AlarmTypes.Silent;
                settings.Audio.HeadsetMicName = "Headset mic";
                settings.Audio.DefaultAudioMode = Telranor.eNet.Video.Settings.AudioSettings.Mode.Headset;
                settings.Midatra.IsEnabled = true;
                settings.General.StartupTabPage = TabPages.Cases;
                settings.General.StartupPosition = GeneralSettings.StartupPositions.Maximized;
                settings.General.ProxyPort = 3128;
                settings.General.ProxyPassword = "proxy secret";
                settings.General.AwsSecretKey = "aws secret";
                settings.General.AiModel = "us.anthropic.claude-3-5-haiku-20241022-v1:0";
                settings.Messenger.ServerAddress = "http://127.0.0.1:1794/";
                settings.Messenger.CheckForNewMessagesInterval = 5;
                settings.Misc.EnableSettingsPassword = false;
                settings.Ptz.EnablePtz = true;
                settings.Ptz.CameraIp = "127.0.0.1";
                settings.Ptz.CameraUsername = "camera user";
                settings.Ptz.CameraPassword = "camera password";
                settings.Ptz.CameraModel = Telranor.eNet.Video.Settings.PtzSettings.CameraModels.Axis_M50;
                // Index 1 is written directly, so a new Settings must already hold a preset list
                // with at least two entries.
                settings.Ptz.LocalPresets[1].Name = "Door";
                settings.Ptz.LocalPresets[1].PanPosition = 120;
                settings.SipAccount.Password = "sip secret";
                settings.Telemetry.MaxLifenetRecordAgeUnits = Time.Unit.Hours;
                settings.Tracking.GpsSnapBufferSize = 7;
                settings.Tracking.MapServiceUrl = "http://localhost:5000";
                // The cast picks the enum member with value 1 without naming it, so the test
                // checks that a non-zero member survives the round trip.
                settings.Dashboard.CardSortOrder = (Telranor.eNet.Dashboard.CardSortOrder)1;
                settings.Dashboard.RemoteDeviceIds = new List<string> { "11", "12" };
                settings.Video.Devices = new List<Telranor.eNet.Video.Zoom.Device>
                {
                    new Telranor.eNet.Video.Zoom.Device { Name = "Camera A", HardwareId = "hw-a", IsSelected = true, Enabled = true },
                };
                settings.Workflow.TemplateGuids = new List<string> { "a", "b" };
                settings.Workflow.CaseDeleteThresholdUnit = Time.Unit.Months;
                settings.Save();

                // The raw file is read to prove the secrets are not stored as plain text. The
                // later asserts show that Load turns them back into the original strings.
                string xml = File.ReadAllText(SettingsPath);
                Assert.DoesNotContain("proxy secret", xml);
                Assert.DoesNotContain("sip secret", xml);
                Assert.DoesNotContain("aws secret", xml);
                Assert.DoesNotContain("camera password", xml);

                var loaded = new Settings();
                loaded.Load();

                // The fresh Settings was never given a version, so the 1 here comes from loading a
                // file that Save wrote.
                Assert.Equal(1, loaded.Version);
                Assert.Equal(42, loaded.Alarm.SnoozeDuration);
                Assert.Equal(Telranor.eNet.Messenger.AlarmTypes.Silent, loaded.Alarm.HighPriorityAlarmType);
                Assert.Equal("Headset mic", loaded.Audio.HeadsetMicName);
                Assert.Equal(Telranor.eNet.Video.Settings.AudioSettings.Mode.Headset, loaded.Audio.DefaultAudioMode);
                Assert.True(loaded.Midatra.IsEnabled);
                Assert.Equal(TabPages.Cases, loaded.General.StartupTabPage);
                Assert.Equal(GeneralSettings.StartupPositions.Maximized, loaded.General.StartupPosition);
                Assert.Equal(3128, loaded.General.ProxyPort);
                Assert.Equal("proxy secret", loaded.General.ProxyPassword);
                Assert.Equal("aws secret", loaded.General.AwsSecretKey);
                // The loaded model id differs from the one saved: Load turns the saved id into
                // another, and the test pins the id that Load yields.
                Assert.Equal("us.anthropic.claude-haiku-4-5-20251001-v1:0", loaded.General.AiModel);
                Assert.Equal("http://127.0.0.1:1794/", loaded.Messenger.ServerAddress);
                Assert.Equal(5, loaded.Messenger.CheckForNewMessagesInterval);
                Assert.False(loaded.Misc.EnableSettingsPassword);
                Assert.True(loaded.Ptz.EnablePtz);
                Assert.Equal("127.0.0.1", loaded.Ptz.CameraIp);
                Assert.Equal("camera user", loaded.Ptz.CameraUsername);
                Assert.Equal("camera password", loaded.Ptz.CameraPassword);
                Assert.Equal(Telranor.eNet.Video.Settings.PtzSettings.CameraModels.Axis_M50, loaded.Ptz.CameraModel);
                Assert.Equal("Door", loaded.Ptz.LocalPresets[1].Name);
                Assert.Equal(120, loaded.Ptz.LocalPresets[1].PanPosition);
                Assert.Equal("sip secret", loaded.SipAccount.Password);
                Assert.Equal(Time.Unit.Hours, loaded.Telemetry.MaxLifenetRecordAgeUnits);
                Assert.Equal(7, loaded.Tracking.GpsSnapBufferSize);
                Assert.Equal("http://localhost:5000", loaded.Tracking.MapServiceUrl);
                Assert.Equal((Telranor.eNet.Dashboard.CardSortOrder)1, loaded.Dashboard.CardSortOrder);
                Assert.Equal(new[] { "11", "12" }, loaded.Dashboard.RemoteDeviceIds);
                // Assert.Single fails unless the list holds exactly one device, and it returns
                // that device for the field checks below.
                var camera = Assert.Single(loaded.Video.Devices);
                Assert.Equal("hw-a", camera.HardwareId);
                Assert.True(camera.IsSelected);
                Assert.Equal(new[] { "a", "b" }, loaded.Workflow.TemplateGuids);
                Assert.Equal(Time.Unit.Months, loaded.Workflow.CaseDeleteThresholdUnit);
            });
        }

        /// <summary>
        /// A file that is not XML makes Load keep the defaults (17 for the message interval), set
        /// Version to 1 and rewrite the file as an empty settings root, all without throwing.
        /// </summary>
        [Fact]
        public void SettingsFileThatIsNoXmlIsReplacedByDefaults()
        {
            WithOwnSettingsFile(() =>
            {
                File.WriteAllText(SettingsPath, "this is not xml <");

                var settings = new Settings();
                settings.Load();

                Assert.Equal(17, settings.Messenger.CheckForNewMessagesInterval);
                Assert.Equal(1, settings.Version);
                // DisableFormatting makes the comparison independent of the indentation Save
                // writes, so the check is only that the file now holds an empty settings element.
                Assert.Equal("<settings></settings>", System.Xml.Linq.XDocument.Load(SettingsPath).ToString(System.Xml.Linq.SaveOptions.DisableFormatting));
            });
        }

        /// <summary>
        /// A GUID in "N" form (32 hex digits, no dashes) gives a temp file name no other test uses,
        /// and the finally block removes it.
        /// </summary>
        [Fact]
        public void XmlSettingsAddSiblingsUpToTheIndex()
        {
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml");
            try
            {
                var xml = new Telranor.XmlSettings(path, "user_settings");
                // Index 2 is zero-based. On an empty file it creates three user elements, and the
                // value lands in the third, which XPath addresses as users/user[3] because XPath
                // positions are one-based.
                xml.SetSiblingSetting("users/user", "name", 2, "c");
                Assert.Equal(3, xml.GetSiblingSettingCount("users/user"));
                Assert.Equal("c", xml.GetSetting("users/user[3]/name", ""));
            }
            finally
            {
                File.Delete(path);
            }
        }

        /// <summary>
        /// Load applies the file in order and stops at the first value it cannot parse. The alarm
        /// value before it is taken, the interval after it keeps its default of 17, and Version
        /// stays 0 because the load never finished.
        /// </summary>
        [Fact]
        public void SettingsLoadStopsAtAFlagThatIsNoBoolean()
        {
            WithOwnSettingsFile(() =>
            {
                File.WriteAllText(SettingsPath,
                    "<settings><alarm><snooze_duration>33</snooze_duration></alarm>" +
                    "<messenger><enable>maybe</enable><check_for_new_messages_interval>9</check_for_new_messages_interval></messenger></settings>");

                var settings = new Settings();

                // "maybe" is not a boolean, and the FormatException from parsing it leaves Load
                // uncaught, which gives the partly loaded state checked below.
                Assert.Throws<FormatException>(() => settings.Load());
                Assert.Equal(33, settings.Alarm.SnoozeDuration);
                Assert.Equal(17, settings.Messenger.CheckForNewMessagesInterval);
                Assert.Equal(0, settings.Version);
            });
        }

        /// <summary>
        /// When only the old file name exists, its values are taken over. The plain camera password
        /// is read as it stands, and the old file is deleted afterwards.
        /// </summary>
        [Fact]
        public void SettingsOfTheOldFileNameAreTakenOver()
        {
            WithOwnSettingsFile(() =>
            {
                // A camera password as older versions stored it, plain.
                File.WriteAllText(Path.Combine(SettingsDirectory, "midaTraSettings.xml"),
                    "<settings><tracking><gps_snap_buffer_size>9</gps_snap_buffer_size></tracking>" +
                    "<ptz><camera_password>plain camera</camera_password></ptz></settings>");

                // The helper removed Settings.xml, so Load has only the old file to read from.
                var settings = new Settings();
                settings.Load();

                Assert.Equal(9, settings.Tracking.GpsSnapBufferSize);
                Assert.Equal("plain camera", settings.Ptz.CameraPassword);
                Assert.False(File.Exists(Path.Combine(SettingsDirectory, "midaTraSettings.xml")));
            });
        }

        /// <summary>
        /// Runs the current dispatcher for the given time, so that its timers tick.
        /// </summary>
        private static void RunDispatcher(TimeSpan duration)
        {
            // PushFrame runs a nested message loop on this thread until frame.Continue turns
            // false, so other DispatcherTimers of this thread's dispatcher tick meanwhile. The
            // stop timer ends the loop after the given time and stops itself first, so it cannot
            // fire into a later frame.
            var frame = new DispatcherFrame();
            var stopTimer = new DispatcherTimer { Interval = duration };
            stopTimer.Tick += (sender, args) => { stopTimer.Stop(); frame.Continue = false; };
            stopTimer.Start();
            Dispatcher.PushFrame(frame);
        }

        /// <summary>
        /// Three statuses in a row: the error takes the general line in red ahead of the connecting
        /// status queued before it, and the sending status goes to the specific line. Within 3.5 s
        /// the general line rotates to the queued connecting status. Later the custom "Messaging
        /// ready" text shows at once, and after another wait the error comes back while the
        /// specific line keeps "Message sent".
        /// </summary>
        [Fact]
        public void StatusLineShowsNewStatusesAndRotatesTheQueuedOnes()
        {
            var viewModel = new StatusViewModel();
            var statusManager = new StatusManager(viewModel);

            // Status None gives an empty general line instead of a text.
            statusManager.AddStatus(Status.Ids.None);
            Assert.Equal("", viewModel.GeneralStatusText);

            statusManager.AddStatus(Status.Ids.ConnectingToJalnoDex);
            statusManager.AddStatus(Status.Ids.ErrorInitializingVideoSdk);
            statusManager.AddStatus(Status.Ids.SendingMessage);
            Assert.Equal("Error initializing Video component", viewModel.GeneralStatusText);
            Assert.Equal(System.Drawing.Color.Red, viewModel.GeneralStatusColor);
            Assert.Equal("Sending message...", viewModel.SpecificStatusText);

            RunDispatcher(TimeSpan.FromSeconds(3.5));
            Assert.Equal("Initializing Messaging...", viewModel.GeneralStatusText);

            statusManager.AddStatus(Status.Ids.MessageSent);
            statusManager.AddStatus(Status.Ids.ConnectedToJalnoDex, "Messaging ready");
            Assert.Equal("Message sent", viewModel.SpecificStatusText);
            Assert.Equal("Messaging ready", viewModel.GeneralStatusText);

            RunDispatcher(TimeSpan.FromSeconds(3.5));
            Assert.Equal("Error initializing Video component", viewModel.GeneralStatusText);
            Assert.Equal("Message sent", viewModel.SpecificStatusText);
        }

        /// <summary>
        /// Each dialing status shows "Dialing..." in orange on the specific line, and a later
        /// status such as sending a message replaces it.
        /// </summary>
        [Fact]
        public void TheVideoServicesDialingStatusesShowAsDialing()
        {
            // VideoService adds CallingSMS or CallingDevices when it places a call; the status line
            // knows them as ZoomSmsOrEmailCalling and Dialing.
            var viewModel = new StatusViewModel();
            var statusManager = new StatusManager(viewModel);

            statusManager.AddStatus(Status.Ids.CallingSMS);
            Assert.Equal("Dialing...", viewModel.SpecificStatusText);
            Assert.Equal(System.Drawing.Color.Orange, viewModel.SpecificStatusColor);

            statusManager.AddStatus(Status.Ids.SendingMessage);
            Assert.Equal("Sending message...", viewModel.SpecificStatusText);
            statusManager.AddStatus(Status.Ids.CallingDevices);
            Assert.Equal("Dialing...", viewModel.SpecificStatusText);
        }

        /// <summary>
        /// StartTimer(1) with 2.5 s of pumping gives two ticks, at about 1 s and 2 s. After
        /// StopTimer, another 1.5 s adds none, so the count stays at 2.
        /// </summary>
        [Fact]
        public void DispatcherTimerTicksUntilStopped()
        {
            var timer = new Timer();
            int ticks = 0;
            timer.Tick += () => ticks++;
            Assert.False(timer.IsStarted());

            timer.StartTimer(1);
            Assert.True(timer.IsStarted());
            RunDispatcher(TimeSpan.FromSeconds(2.5));
            timer.StopTimer();
            RunDispatcher(TimeSpan.FromSeconds(1.5));

            Assert.Equal(2, ticks);
            Assert.False(timer.IsStarted());
        }

        /// <summary>
        /// Writes an executable shell script named ffmpeg into the directory. It writes each
        /// argument it receives on its own line to args.txt and exits with the given code. It needs
        /// sh and chmod, so it runs only on a Unix-like system.
        /// </summary>
        private static string MakeStandInProgram(string directory, int exitCode)
        {
            string path = Path.Combine(directory, "ffmpeg");
            // Looping over "$@" keeps an argument with spaces as one line, which lets the test
            // check that "in put.wav" arrived as a single argument.
            File.WriteAllText(path, "#!/bin/sh\nfor a in \"$@\"; do echo \"$a\"; done > \"" + Path.Combine(directory, "args.txt") + "\"\nexit " + exitCode + "\n");
            Process.Start("chmod", "+x \"" + path + "\"").WaitForExit();
            return path;
        }

        [Fact]
        public void TranscoderPassesBothPathsAndReportsTheExitCode()
        {
            string directory = Path.Combine(Path.GetTempPath(), "eNetTranscoder" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(directory);
            try
            {
                var transcoder = new Transcoder(MakeStandInProgram(directory, 0));
                // The arguments come in the order -y, -i, input, extra arguments, output. The
                // default extra part is "-ar 22050", and the upper-case extension of the output
                // passes through unchanged.
                Assert.True(transcoder.Convert("in put.wav", "out put.MP3", out int processId));
                Assert.Equal(new[] { "-y", "-i", "in put.wav", "-ar", "22050", "out put.MP3" },
                    File.ReadAllLines(Path.Combine(directory, "args.txt")));

                // The extra-arguments string is split on spaces into separate arguments and takes
                // the place of the default "-ar 22050".
                Assert.True(transcoder.Convert("in.mp4", "out.mp3", out processId, "-ar 8000"));
                Assert.Equal(new[] { "-y", "-i", "in.mp4", "-ar", "8000", "out.mp3" },
                    File.ReadAllLines(Path.Combine(directory, "args.txt")));

                // An empty input path gives false, and the process id is not checked.
                Assert.False(transcoder.Convert("", "out.mp3", out processId));

                // A non-zero exit code, here 3, gives false, and so does a program path that does
                // not exist, instead of an exception reaching the caller.
                var failing = new Transcoder(MakeStandInProgram(directory, 3));
                Assert.False(failing.Convert("in.avi", "out.mp4", out processId));
                Assert.False(new Transcoder(Path.Combine(directory, "missing")).Convert("in.avi", "out.mp4", out processId));
            }
            finally
            {
                Directory.Delete(directory, true);
            }
        }

        /// <summary>
        /// A plain search splits on whitespace, so the double space yields no empty term. Every
        /// term must occur, ignoring case, and null never matches. A quoted phrase in braces sets
        /// SearchDeviceTypeOnly and must match the exact phrase with its case.
        /// </summary>
        [Fact]
        public void SearcherMatchesAllTermsOrTheQuotedPhrase()
        {
            var searcher = new Searcher();

            searcher.SetSearchString("north  HOSP");
            Assert.False(searcher.SearchDeviceTypeOnly);
            Assert.True(searcher.Matches("North General Hospital"));
            Assert.False(searcher.Matches("North Clinic"));
            Assert.False(searcher.Matches(null));

            searcher.SetSearchString("{\"Ambulance 7\"}");
            Assert.True(searcher.SearchDeviceTypeOnly);
            Assert.True(searcher.Matches("Ambulance 7"));
            Assert.False(searcher.Matches("ambulance 7"));
        }

        /// <summary>
        /// An exact fit on all four fields wins and rates 4. Without an exact fit, cheaper
        /// (640x720, 12 bits) is chosen over otherSize (1280x720, 24 bits), though cheaper matches
        /// the desired height less well. An empty list gives null.
        /// </summary>
        [Fact]
        public void BestVideoCapabilityIsTheClosestAndCheapestOnATie()
        {
            var desired = new VideoCapability { Width = 640, Height = 480, BitCount = 24, FrameRate = 30 };
            var exact = new VideoCapability { Index = 0, Width = 640, Height = 480, BitCount = 24, FrameRate = 30 };
            var lowRate = new VideoCapability { Index = 1, Width = 640, Height = 480, BitCount = 12, FrameRate = 15 };
            var otherSize = new VideoCapability { Index = 2, Width = 1280, Height = 720, BitCount = 24, FrameRate = 30 };

            Assert.Same(exact, VideoCapability.GetBestMatch(new List<VideoCapability> { otherSize, lowRate, exact }, desired));
            Assert.Equal(4, exact.MatchRating);

            var cheaper = new VideoCapability { Index = 3, Width = 640, Height = 720, BitCount = 12, FrameRate = 30 };
            Assert.Same(cheaper, VideoCapability.GetBestMatch(new List<VideoCapability> { otherSize, cheaper }, desired));
            Assert.Null(VideoCapability.GetBestMatch(new List<VideoCapability>(), desired));
        }

        [Fact]
        public void ProgramHoldsTheImagesItsScreensLoad()
        {
            // eNet.g.resources, where WPF's pack URIs look (names in lower case).
            var names = new HashSet<string>();
            // Resource keys of the compiled WPF resources are read from the assembly that holds
            // Constants. If that resource were missing, the stream would be null and the
            // ResourceReader constructor would throw.
            using (var stream = typeof(Constants).Assembly.GetManifestResourceStream("eNet.g.resources"))
            using (var reader = new System.Resources.ResourceReader(stream))
            {
                var entries = reader.GetEnumerator();
                while (entries.MoveNext())
                    names.Add((string)entries.Key);
            }

            // The volume button, the case window's banners and buttons, the alert window and its
            // rows (green, orange, red, blue by priority), the tracking map's pins.
            var buttons = new[] { "volume_0_gray", "volume_1_gray", "volume_1_blue", "volume_2_gray", "volume_2_blue",
                "refresh_gray", "alarm_gray", "alarm_crossed_red", "add_event_gray", "add_user_gray", "check_gray", "cross_gray",
                "camera_gray", "microphone_gray", "alarm_green", "ok_blue", "alarm_blue" };
            foreach (var name in buttons)
                Assert.Contains($"resources/buttons/highresimages/{name}_64x64.png", names);
            foreach (var color in new[] { "green", "orange", "red", "blue" })
            {
                Assert.Contains($"resources/buttons/highresimages/case_notification_{color}_64x64_96dpi.png", names);
                // The orange rows go with the yellow ambulance pin, so the pin name swaps orange
                // for yellow, while the notification images keep all four colours.
                Assert.Contains($"resources/images/ambulance_pin_{(color == "orange" ? "yellow" : color)}_128x128.png", names);
            }
            Assert.Contains("resources/images/hospital_pin_blue_128x128.png", names);
        }
    }

    /// <summary>
    /// Both test classes name this collection, so their tests run one after another.
    /// DisableParallelization also keeps the collection from running alongside any other, since all
    /// these tests share one settings folder and global culture.
    /// </summary>
    [CollectionDefinition("eNet settings file", DisableParallelization = true)]
    public class ENetSettingsFileCollection
    {
    }
}
