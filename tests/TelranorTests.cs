/*
 * Runs UpdateManager against a compiled fake wyUpdate.exe and checks the command lines it
 * launches, how the updater's exit codes become UpdateCheckResult values, and what the log
 * records. The fixture compiles the fake program once per class, and each test copies it next to
 * the Telranor assembly with its own list of exit codes. The fake program records every call in
 * wyUpdate.calls, and the test reads those calls back. UpdateManager reports through two events:
 * UpdateLogEvent fills a locked list and UpdateCheckEvent signals an AutoResetEvent. The tests
 * share the current directory and the files beside the assembly, so they run one at a time and
 * each test restores both when it ends.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.CSharp;
using Telranor;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Builds, once for the class, a stand-in for the wyUpdate program: it appends its arguments
    /// (joined with '|') to wyUpdate.calls, waits while wyUpdate.hold exists (30 s at most) and
    /// exits with the code on the line of wyUpdate.codes that matches its call number.
    /// </summary>
    public class WyUpdateStandIn : IDisposable
    {
        /// <summary>
        /// The fake program reads its side files from its own base directory, so it must be copied
        /// into this directory, next to the Telranor assembly.
        /// </summary>
        public readonly string BinDirectory = Path.GetDirectoryName(typeof(UpdateManager).Assembly.Location);
        /// <summary>
        /// A fresh GUID per fixture keeps the compiled program from clashing with another run's
        /// file in the shared temp folder.
        /// </summary>
        public readonly string BuiltExe = Path.Combine(Path.GetTempPath(), "wyUpdate-standin-" + Guid.NewGuid().ToString("N") + ".exe");

        /// <summary>
        /// n counts the lines after this call has appended its own line, so the first call reads
        /// codes[0]. Math.Min reuses the last code once the calls outnumber the codes: with codes 2
        /// and 0, a third call reads index 1 and exits 0. The hold loop polls 600 times at 50 ms,
        /// which gives at most 30 seconds.
        /// </summary>
        private const string Source = @"
using System; using System.IO; using System.Threading;
class WyUpdate {
    static int Main(string[] args) {
        string dir = AppDomain.CurrentDomain.BaseDirectory;
        string calls = Path.Combine(dir, ""wyUpdate.calls"");
        File.AppendAllText(calls, string.Join(""|"", args) + Environment.NewLine);
        int n = File.ReadAllLines(calls).Length;
        string[] codes = File.ReadAllLines(Path.Combine(dir, ""wyUpdate.codes""));
        for (int i = 0; i < 600 && File.Exists(Path.Combine(dir, ""wyUpdate.hold"")); i++) Thread.Sleep(50);
        return int.Parse(codes[Math.Min(n, codes.Length) - 1]);
    }
}";

        /// <summary>
        /// xUnit builds the fixture once for the test class, so compilation is paid once and not
        /// per test.
        /// </summary>
        public WyUpdateStandIn()
        {
            var parameters = new CompilerParameters { GenerateExecutable = true, OutputAssembly = BuiltExe };
            CompilerResults results = new CSharpCodeProvider().CompileAssemblyFromSource(parameters, Source);
            // Compiler errors throw with the compiler's output text, so a broken Source fails
            // every test with a readable message.
            if (results.Errors.HasErrors)
                throw new InvalidOperationException(string.Join(Environment.NewLine, results.Output.Cast<string>()));
        }

        public string InBin(string name) { return Path.Combine(BinDirectory, name); }

        /// <summary>
        /// Overwriting the copy and deleting wyUpdate.calls restarts the fake program's call count
        /// at 1 for each Install. A test can therefore call Install again with new codes, as the
        /// service-mode test does.
        /// </summary>
        public void Install(params int[] exitCodes)
        {
            File.Copy(BuiltExe, InBin("wyUpdate.exe"), true);
            File.WriteAllLines(InBin("wyUpdate.codes"), exitCodes.Select(c => c.ToString()));
            File.Delete(InBin("wyUpdate.calls"));
        }

        /// <summary>
        /// Each returned line is one launch with its arguments joined by '|'. No file means the
        /// updater never ran.
        /// </summary>
        public string[] Calls()
        {
            return File.Exists(InBin("wyUpdate.calls")) ? File.ReadAllLines(InBin("wyUpdate.calls")) : new string[0];
        }

        /// <summary>
        /// File.Delete does not throw for a missing file, so this also runs when nothing was
        /// installed.
        /// </summary>
        public void Remove()
        {
            foreach (string name in new[] { "wyUpdate.exe", "wyUpdate.codes", "wyUpdate.calls", "wyUpdate.hold" })
                File.Delete(InBin(name));
        }

        /// <summary>
        /// Remove only clears the copies next to the assembly, so the compiled original in the temp
        /// folder is deleted here as well.
        /// </summary>
        public void Dispose()
        {
            Remove();
            File.Delete(BuiltExe);
        }
    }

    /// <summary>
    /// Runs alone: the tests change the process's current directory.
    /// </summary>
    [CollectionDefinition("TelranorTests", DisableParallelization = true)]
    public class TelranorTestsCollection
    {
    }

    [Collection("TelranorTests")]
    public class TelranorTests : IClassFixture<WyUpdateStandIn>, IDisposable
    {
        /// <summary>
        /// Shared fixture, so Install overwrites files that every test in the class uses.
        /// </summary>
        private readonly WyUpdateStandIn _wy;
        private readonly UpdateManager _manager = new UpdateManager();
        private readonly List<string> _log = new List<string>();
        private readonly AutoResetEvent _checked = new AutoResetEvent(false);
        /// <summary>
        /// Written by the event handler on another thread; it is read only after _checked is
        /// signalled.
        /// </summary>
        private UpdateCheckResult _result;
        /// <summary>
        /// Captured before the constructor clears the context, so Dispose can put the runner's
        /// context back.
        /// </summary>
        private readonly SynchronizationContext _oldContext = SynchronizationContext.Current;
        private readonly string _oldDirectory = Environment.CurrentDirectory;
        private readonly string _tempDir = Path.Combine(Path.GetTempPath(), "telranor-tests-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// A new instance runs for each test, so every test gets a fresh UpdateManager, log and
        /// temp folder.
        /// </summary>
        public TelranorTests(WyUpdateStandIn wy)
        {
            _wy = wy;
            // Clearing leftover updater files first lets the missing-updater test see no
            // wyUpdate.exe at all.
            _wy.Remove();
            Directory.CreateDirectory(_tempDir);
            // The completion event then comes on a pool thread, not through the test runner's context.
            SynchronizationContext.SetSynchronizationContext(null);
            // Windows finds wyUpdate.exe in the start info's working directory; Mono looks in the current one.
            Environment.CurrentDirectory = _wy.BinDirectory;
            // Log messages can arrive on a pool thread, so every access to _log takes its lock.
            _manager.UpdateLogEvent += (s, e) => { lock (_log) _log.Add(e.Message); };
            _manager.UpdateCheckEvent += (s, e) => { _result = e.Result; _checked.Set(); };
        }

        public void Dispose()
        {
            // Stopping the manager before the directory and context are restored keeps a running
            // schedule from outliving the test.
            _manager.Stop();
            Environment.CurrentDirectory = _oldDirectory;
            SynchronizationContext.SetSynchronizationContext(_oldContext);
            _wy.Remove();
            Directory.Delete(_tempDir, true);
        }

        /// <summary>
        /// The 60-second limit turns a check that never completes into a failed assertion instead
        /// of a hung test run.
        /// </summary>
        private UpdateCheckResult WaitForCheck()
        {
            Assert.True(_checked.WaitOne(TimeSpan.FromSeconds(60)), "no update check event");
            return _result;
        }

        private string[] Log()
        {
            lock (_log) return _log.ToArray();
        }

        [Fact]
        public void JustCheckRunsTheUpdaterQuietlyAndReportsItsAnswer()
        {
            // Exit code 2 is what this test maps to NewUpdate.
            _wy.Install(2);

            Assert.True(_manager.JustCheckForUpdates());

            Assert.Equal(UpdateCheckResult.NewUpdate, WaitForCheck());
            // JustCheckForUpdates adds /justcheck to /quickcheck and /noerr, and it launches the
            // updater only once.
            Assert.Equal(new[] { "/quickcheck|/justcheck|/noerr" }, _wy.Calls());
            Assert.Contains("New update found.", Log());
        }

        [Fact]
        public void ServiceModeUpdatesTheServiceOnlyWhenTheCheckFindsAnUpdate()
        {
            // In service mode, finding an update leads to a second launch with /fromservice.
            _manager.SetServiceMode(true);

            // The first launch exits 2 and the second exits 0. After both runs the event reports
            // NoUpdate.
            _wy.Install(2, 0);
            Assert.True(_manager.CheckForUpdatesAndUpdate());
            Assert.Equal(UpdateCheckResult.NoUpdate, WaitForCheck());
            Assert.Equal(new[] { "/quickcheck|/justcheck|/noerr", "/fromservice" }, _wy.Calls());

            // Exit code 3 is reported as UpdateCanceled, and no /fromservice launch follows it.
            _wy.Install(3);
            Assert.True(_manager.CheckForUpdatesAndUpdate());
            Assert.Equal(UpdateCheckResult.UpdateCanceled, WaitForCheck());
            Assert.Equal(new[] { "/quickcheck|/justcheck|/noerr" }, _wy.Calls());
        }

        [Fact]
        public void LoadedSettingsPassProxyServerAndLogFileAndTheLogHidesThePassword()
        {
            // The file is written fresh for each test in its own temp folder, so LoadSettings
            // reads only these values.
            string config = Path.Combine(_tempDir, "Telranor.UpdateManager.config");
            // The flags are written as "yes", "TRUE" and "1", and all three are read as on. The
            // password holds double quotes, a space and a slash, which tests how the value is
            // quoted on the command line.
            File.WriteAllText(config,
                "<settings>" +
                "<use_proxy>yes</use_proxy><proxy_server>proxy.local:8080</proxy_server>" +
                "<proxy_user>bob</proxy_user><proxy_pass>se\"cret\" /evil</proxy_pass>" +
                "<use_custom_server_path>TRUE</use_custom_server_path>" +
                "<custom_server_path>http://localhost/updates.wys</custom_server_path>" +
                "<enable_wyupdate_log>1</enable_wyupdate_log>" +
                "</settings>");
            _wy.Install(0);
            // The custom_server_path from the file is what reaches -server, not this override.
            _manager.OverrideServerPath = "http://localhost/other.wys";

            Assert.True(_manager.LoadSettings(config));
            Assert.True(_manager.CheckForUpdatesAndUpdate());

            Assert.Equal(UpdateCheckResult.NoUpdate, WaitForCheck());
            // The updater receives the password as one argument with its quotes gone, so the space
            // does not split it. /outputinfo points at wyUpdateLog.txt in the updater's directory
            // because enable_wyupdate_log is on. /justcheck is absent because this call checks and
            // updates.
            string expected = string.Join("|", "/quickcheck", "/noerr", "-proxy:proxy.local:8080", "-proxyp:secret /evil",
                "-proxyu:bob", "-server=http://localhost/updates.wys", "/outputinfo=" + _wy.InBin("wyUpdateLog.txt"));
            Assert.Equal(new[] { expected }, _wy.Calls());
            string[] log = Log();
            // Both the settings dump and the logged command line mask the password, and no part of
            // it reaches the log.
            Assert.Contains("\tProxy pass: ********", log);
            Assert.Contains(log, l => l.StartsWith("Command Line: ") && l.Contains("-proxyp:\"********\""));
            Assert.DoesNotContain(log, l => l.Contains("cret"));
        }

        [Fact]
        public void MissingSettingsAreCopiedFromTheSampleAndUnreadableValuesKeepTheirDefaults()
        {
            string config = Path.Combine(_tempDir, "Telranor.UpdateManager.config");
            // Only the sample file exists, so LoadSettings must create the real config from it.
            // Three of its values cannot be parsed.
            File.WriteAllText(Path.Combine(_tempDir, "Telranor.UpdateManager_sample.config"),
                "<settings><config_version>7</config_version><update_time>not a time</update_time>" +
                "<max_random_delay>many</max_random_delay><update_on_startup>nope</update_on_startup></settings>");

            Assert.True(_manager.LoadSettings(config));

            Assert.True(File.Exists(config));
            string[] log = Log();
            Assert.Contains("\tConfig Version: 7", log);
            // When a value cannot be parsed the default is kept: 9:00 update time, 60-minute
            // maximum delay and no update on startup. Only the time of day from this DateTime is
            // compared.
            Assert.Contains("\tUpdate time: " + new DateTime(2013, 2, 20, 9, 0, 0).ToShortTimeString(), log);
            Assert.Contains("\tMax random minute delay: 60", log);
            Assert.Contains("\tUpdate on startup: NO", log);

            // The settings element is never closed, so the XML cannot be read and loading falls
            // back to the defaults, with config version 0.
            File.WriteAllText(config, "<settings><config_version>8</config_version>");
            // A separate manager keeps its log apart from _log, which already holds the first
            // load's lines.
            var other = new UpdateManager();
            var otherLog = new List<string>();
            other.UpdateLogEvent += (s, e) => otherLog.Add(e.Message);
            Assert.False(other.LoadSettings(config));
            Assert.Contains("Using default settings.", otherLog);
            Assert.Contains("\tConfig Version: 0", otherLog);
        }

        [Fact]
        public void AMissingUpdaterIsReportedAsAnException()
        {
            Assert.True(_manager.JustCheckForUpdates());

            Assert.Equal(UpdateCheckResult.Exception, WaitForCheck());
            // The prefix is matched exactly as UpdateManager spells it in its log line.
            Assert.Contains(Log(), l => l.StartsWith("Update check excpetion: "));
        }

        [Fact]
        public void ASecondRunWhileTheUpdaterRunsIsRefused()
        {
            _wy.Install(0);
            // The hold file keeps the first updater process running, so the second request arrives
            // while that process is alive.
            File.WriteAllText(_wy.InBin("wyUpdate.hold"), "");

            Assert.True(_manager.JustCheckForUpdates());
            // UpdateService is refused while the first run is in progress, and the refusal is
            // logged.
            Assert.False(_manager.UpdateService());
            Assert.Contains("Cannot run background process (another process in progress)!", Log());

            File.Delete(_wy.InBin("wyUpdate.hold"));
            Assert.Equal(UpdateCheckResult.NoUpdate, WaitForCheck());
            // A single recorded call proves the refused request never launched the updater.
            Assert.Single(_wy.Calls());
        }

        [Fact]
        public void StartChecksAtOnceAndSchedulesTheNextCheckForTomorrowWithinTheRandomDelay()
        {
            _wy.Install(0);

            // Start checks at once with check-and-update arguments, without /justcheck.
            _manager.Start();

            Assert.Equal(UpdateCheckResult.NoUpdate, WaitForCheck());
            Assert.Equal(new[] { "/quickcheck|/noerr" }, _wy.Calls());
            // Single also asserts that exactly one scheduling line was logged.
            string scheduled = Log().Single(l => l.StartsWith("Next update check scheduled for: "));
            DateTime next = DateTime.Parse(scheduled.Substring("Next update check scheduled for: ".Length));
            // The default update time is 9:00 with a 60-minute maximum random delay, so the next
            // check must fall within the hour after tomorrow's 9:00. Both ends of InRange are
            // included.
            DateTime tomorrowAtNine = DateTime.Today.AddDays(1).AddHours(9);
            Assert.InRange(next, tomorrowAtNine, tomorrowAtNine.AddMinutes(60));
        }
    }
}
