/*
 * Tests the GDUtilities library: mail sending against a local SMTP server, logging and
 * configuration-driven helpers run in separate application domains, the event logger, the
 * nbtstat-based MAC lookup, and the validation, hashing, text, file and database helpers. Each
 * test instance creates its own temporary folder in the constructor and deletes it in Dispose.
 * Code that reads configuration runs through RunConfigured, which writes a configuration file,
 * runs a callback in a new application domain and carries values in and out with SetData and
 * GetData, so the callbacks capture no locals. Tests that change PATH or other environment
 * variables share a collection with parallel runs turned off.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web.UI.WebControls;
using GDUtilities;
using Xunit;

namespace Tests
{
    /// <summary>
    /// A mail server on 127.0.0.1 for the tests: it answers SMTP and keeps each mail it is given.
    /// </summary>
    public sealed class SmtpSink : IDisposable
    {
        /// <summary>
        /// One message as received: From and To hold the text between angle brackets of the MAIL
        /// FROM and RCPT TO lines, and Data holds the DATA lines, each followed by a newline,
        /// without the closing dot line.
        /// </summary>
        public class Mail
        {
            public string From;
            public List<string> To = new List<string>();
            public string Data;
        }

        /// <summary>
        /// Bound to loopback; a port of 0 lets the system pick a free one, which Port then reports.
        /// </summary>
        private readonly TcpListener _listener;
        /// <summary>
        /// Written by the serving thread and read by the test thread, so every access locks the
        /// list itself.
        /// </summary>
        private readonly List<Mail> _mails = new List<Mail>();

        /// <summary>
        /// The listener starts before the thread, so a client that connects right after
        /// construction waits in the backlog until the first accept.
        /// </summary>
        public SmtpSink(int port)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            // A background thread does not keep the process alive if Dispose is never called.
            new Thread(Serve) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Reads the bound endpoint, so it gives the real port even when 0 was passed in.
        /// </summary>
        public int Port { get { return ((IPEndPoint)_listener.LocalEndpoint).Port; } }

        /// <summary>
        /// Returns a copy made under the lock, so callers can enumerate it while the serving thread
        /// adds mail.
        /// </summary>
        public Mail[] Mails { get { lock (_mails) return _mails.ToArray(); } }

        /// <summary>
        /// Serves one client at a time, in arrival order; when Dispose stops the listener, the
        /// pending accept throws and the catches below end the thread quietly.
        /// </summary>
        private void Serve()
        {
            try
            {
                while (true)
                {
                    // Disposing the client closes the connection once Handle returns, whether by
                    // QUIT, end of stream or an I/O error.
                    using (TcpClient client = _listener.AcceptTcpClient())
                        Handle(client);
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
            catch (InvalidOperationException) { }
        }

        /// <summary>
        /// Speaks a minimal SMTP dialogue: a greeting, then one reply per command line, with the
        /// DATA body read up to a line holding a single dot.
        /// </summary>
        private void Handle(TcpClient client)
        {
            // A 10-second receive timeout lets a silent client end its session with an IOException
            // instead of holding the only serving thread.
            client.ReceiveTimeout = 10000;
            NetworkStream stream = client.GetStream();
            var reader = new StreamReader(stream, Encoding.ASCII);
            // AutoFlush sends each reply at once, and SMTP needs CRLF line ends.
            var writer = new StreamWriter(stream, Encoding.ASCII) { AutoFlush = true, NewLine = "\r\n" };
            writer.WriteLine("220 localhost ready");
            // A new Mail starts at each MAIL FROM, so a second message in the same session is
            // stored separately.
            Mail mail = null;
            string line;
            try
            {
                while ((line = reader.ReadLine()) != null)
                {
                    // Commands are matched on an upper-cased copy, while addresses are cut from
                    // the original line so their case is kept.
                    string command = line.ToUpperInvariant();
                    if (command.StartsWith("EHLO") || command.StartsWith("HELO"))
                        writer.WriteLine("250 localhost");
                    else if (command.StartsWith("MAIL FROM:"))
                    {
                        mail = new Mail { From = Address(line) };
                        writer.WriteLine("250 OK");
                    }
                    else if (command.StartsWith("RCPT TO:"))
                    {
                        // Each RCPT TO adds one recipient, in the order the client sends them.
                        mail.To.Add(Address(line));
                        writer.WriteLine("250 OK");
                    }
                    else if (command == "DATA")
                    {
                        writer.WriteLine("354 end with .");
                        var data = new StringBuilder();
                        // Body lines are kept exactly as sent until the lone dot or the end of the
                        // stream.
                        while ((line = reader.ReadLine()) != null && line != ".")
                            data.AppendLine(line);
                        mail.Data = data.ToString();
                        // The mail is stored before the 250 reply, so a client whose send has
                        // returned finds it in Mails.
                        lock (_mails) _mails.Add(mail);
                        writer.WriteLine("250 OK");
                    }
                    else if (command == "QUIT")
                    {
                        writer.WriteLine("221 bye");
                        // Leaving the loop ends Handle, and Serve then closes the connection and
                        // accepts the next client.
                        break;
                    }
                    else if (command == "RSET" || command == "NOOP")
                        writer.WriteLine("250 OK");
                    else
                        writer.WriteLine("502 not implemented");
                }
            }
            catch (IOException) { }
        }

        /// <summary>
        /// Takes the text between the first '&lt;' and the first '&gt;': "MAIL FROM:&lt;abc&gt;"
        /// has '&lt;' at 10 and '&gt;' at 14, giving Substring(11, 3), which is "abc".
        /// </summary>
        private static string Address(string line)
        {
            int start = line.IndexOf('<');
            return line.Substring(start + 1, line.IndexOf('>') - start - 1);
        }

        public void Dispose()
        {
            // Stopping the listener makes the blocked AcceptTcpClient throw, which ends the
            // serving thread.
            _listener.Stop();
        }
    }

    /// <summary>
    /// Runs alone: the tests set process environment variables.
    /// </summary>
    [CollectionDefinition("GDUtilitiesTests", DisableParallelization = true)]
    public class GDUtilitiesTestsCollection
    {
    }

    /// <summary>
    /// xUnit makes a new instance for each test, so every test gets its own folder.
    /// </summary>
    [Collection("GDUtilitiesTests")]
    public class GDUtilitiesTests : IDisposable
    {
        /// <summary>
        /// A GUID in "N" format keeps folders from parallel or repeated runs apart.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "gdutilities-tests-" + Guid.NewGuid().ToString("N"));

        public GDUtilitiesTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            // Deletes recursively, taking the log, upload, event log and script folders that tests
            // create inside it.
            Directory.Delete(_dir, true);
        }

        private string WriteFile(string name, string text)
        {
            string path = Path.Combine(_dir, name);
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>
        /// Runs the callback in an application domain whose configuration file holds the given
        /// content of its configuration element; values go in and out through SetData/GetData.
        /// </summary>
        private AppDomain RunConfigured(string configuration, CrossAppDomainDelegate callback, params object[] data)
        {
            // Each domain gets its own uniquely named configuration file, so no two domains share
            // settings.
            string configFile = WriteFile("domain-" + Guid.NewGuid().ToString("N") + ".config",
                "<?xml version=\"1.0\"?><configuration>" + configuration + "</configuration>");
            var setup = new AppDomainSetup
            {
                // The original folder, not the runner's shadow copy, which holds the test assembly alone.
                ApplicationBase = Path.GetDirectoryName(new Uri(typeof(GDUtilitiesTests).Assembly.CodeBase).LocalPath),
                ConfigurationFile = configFile,
            };
            // The domain reads configuration from its own file, so settings in the test runner's
            // configuration do not leak in.
            AppDomain domain = AppDomain.CreateDomain("GDUtilitiesTests-" + Guid.NewGuid().ToString("N"), null, setup);
            // The data array alternates name and value; values must be able to cross domains.
            for (int i = 0; i < data.Length; i += 2)
                domain.SetData((string)data[i], data[i + 1]);
            // The callback runs inside the new domain, where static state and configuration are
            // separate from the test domain.
            domain.DoCallBack(callback);
            // The domain is returned still loaded so the caller can read results with GetData; the
            // caller must unload it.
            return domain;
        }

        /// <summary>
        /// Builds appSettings from key/value pairs: ("A", "1") gives &lt;appSettings&gt;&lt;add
        /// key="A" value="1"/&gt;&lt;/appSettings&gt;. Values are inserted without XML escaping.
        /// </summary>
        private static string AppSettings(params string[] keysAndValues)
        {
            var settings = new StringBuilder("<appSettings>");
            for (int i = 0; i < keysAndValues.Length; i += 2)
                settings.AppendFormat("<add key=\"{0}\" value=\"{1}\"/>", keysAndValues[i], keysAndValues[i + 1]);
            return settings.Append("</appSettings>").ToString();
        }

        [Fact]
        public void SendMailWithoutReceiverIsRefusedBeforeAnyServerIsAsked()
        {
            // Only a CC address is given, with a null receiver array, so the expected exception is
            // the missing-receiver check.
            var handler = new GDEmailHandler();
            handler.AddCCList("cc@example.test");

            // Assert.Throws needs the exact type Exception, not a subclass.
            Exception error = Assert.Throws<Exception>(() => handler.SendMail("s", "b", "TXT", (string[])null));
            Assert.Equal("At least 1 receiver email address is required", error.Message);
        }

        [Fact]
        public void HtmlMailGoesFromTheDefaultSenderWithTheFirstAttachmentOnly()
        {
            // Gives the images folder a file named email_header.gif holding GIF header bytes.
            WriteFile("email_header.gif", "GIF89a");
            string first = WriteFile("readings.csv", "a,b\n1,2\n");
            string second = WriteFile("notes.txt", "second");
            using (var sink = new SmtpSink(0))
            {
                // The mailSettings network element points mail clients in the new domain at the
                // sink's port.
                AppDomain domain = RunConfigured(
                    "<system.net><mailSettings><smtp><network host=\"127.0.0.1\" port=\"" + sink.Port + "\"/></smtp></mailSettings></system.net>",
                    () =>
                    {
                        AppDomain current = AppDomain.CurrentDomain;
                        // The sender argument is empty, and the paths come from GetData because
                        // the callback runs in the other domain.
                        GDEmailHandler.SendHtmlMail("", "to@example.test", "Alert",
                            "<html><body><img src=\"cid:uniqueId\"/>Alert</body></html>",
                            (string)current.GetData("images"), (string)current.GetData("first"), (string)current.GetData("second"));
                    },
                    "images", _dir + Path.DirectorySeparatorChar, "first", first, "second", second);
                // Sending is done by the time the callback returns, and the sink stores mail
                // before acknowledging it, so the mail can be checked now.
                AppDomain.Unload(domain);

                SmtpSink.Mail mail = Assert.Single(sink.Mails);
                Assert.Equal("do-notreply@portal-mailer.example", mail.From);
                Assert.Equal(new[] { "to@example.test" }, mail.To);
                Assert.Contains("Subject: Alert", mail.Data);
                Assert.Contains("text/html", mail.Data);
                Assert.Contains("filename=readings.csv", mail.Data);
                // The attachment is checked through its Base64 body, which is short enough to sit
                // on one line.
                Assert.Contains(Convert.ToBase64String(Encoding.ASCII.GetBytes("a,b\n1,2\n")), mail.Data);
                // The second attachment path is passed but must not appear in the message.
                Assert.DoesNotContain("notes.txt", mail.Data);
            }
        }

        [Fact]
        public void LoggerWritesEntriesAtTheConfiguredLevelIntoTheLogFolder()
        {
            // Ends with a separator because the expected log path below is built by plain
            // concatenation.
            string logFolder = Path.Combine(_dir, "logs") + Path.DirectorySeparatorChar;
            // The appender names first.log, yet the test expects entries in GDUtilities.log under
            // LOG_FILE_LOCATION. The root level WARN filters what is written.
            string configuration =
                "<configSections><section name=\"log4net\" type=\"log4net.Config.Log4NetConfigurationSectionHandler, log4net\"/></configSections>" +
                AppSettings("LOG_FILE_LOCATION", logFolder) +
                "<log4net><appender name=\"LogFileAppender\" type=\"log4net.Appender.RollingFileAppender\">" +
                "<file value=\"" + Path.Combine(_dir, "first.log") + "\"/><appendToFile value=\"true\"/>" +
                "<layout type=\"log4net.Layout.PatternLayout\"><conversionPattern value=\"%level %message%newline\"/></layout></appender>" +
                "<root><level value=\"WARN\"/><appender-ref ref=\"LogFileAppender\"/></root></log4net>";

            AppDomain domain = RunConfigured(configuration, () =>
            {
                GDLogger.WriteLog(LogLevels.INFO, "routine detail");
                GDLogger.WriteLog(LogLevels.ERROR, "transfer failed");
                GDLogger.WriteLog(LogLevels.WARN, "slow line");
            });
            AppDomain.Unload(domain);

            // The INFO entry falls below WARN and is dropped; each kept entry is followed by a
            // line of 80 dashes at the same level.
            string[] lines = File.ReadAllLines(logFolder + "GDUtilities.log");
            string dashes = new string('-', 80);
            Assert.Equal(new[] { "ERROR transfer failed", "ERROR " + dashes, "WARN slow line", "WARN " + dashes }, lines);
        }

        [Fact]
        public void EventLoggerWritesToTheBraneZaLogUnderTheCallingAssembly()
        {
            string oldType = Environment.GetEnvironmentVariable("MONO_EVENTLOG_TYPE");
            // On Mono this variable keeps event log entries in files under the given folder; the
            // old value is restored in finally.
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + Path.Combine(_dir, "eventlog"));
            try
            {
                EventLogger logger = EventLogger.GetEventLogger();
                logger.WriteEntry("case upload failed", EventLogEntryType.Warning);

                // Asking again returns the cached instance instead of a new logger.
                Assert.Same(logger, EventLogger.GetEventLogger());
                // Another component asking for its own source writes under that source.
                EventLogger.GetEventLogger("Other").WriteEntry("mail sent", EventLogEntryType.Information);
                // Entries come back in the order they were written, which lets the sources be
                // compared by position.
                EventLogEntry[] entries = new EventLog("BraneZa").Entries.Cast<EventLogEntry>().ToArray();
                Assert.Equal(new[] { typeof(GDUtilitiesTests).Assembly.GetName().Name, "Other" }, entries.Select(e => e.Source));
                Assert.Equal("case upload failed", entries[0].Message);
                Assert.Equal(EventLogEntryType.Warning, entries[0].EntryType);
            }
            finally
            {
                Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", oldType);
            }
        }

        [Fact]
        public void MacAddressIsTheMacLineOfNbtstatForTheParsedAddress()
        {
            // A stand-in nbtstat that records its arguments and answers like the real one.
            string bin = Path.Combine(_dir, "bin");
            Directory.CreateDirectory(bin);
            string calls = Path.Combine(_dir, "nbtstat.calls");
            // The script appends its arguments to the calls file, then prints lines shaped like
            // nbtstat output, one of them a MAC line with surrounding spaces.
            string script = Path.Combine(bin, "nbtstat");
            File.WriteAllText(script, "#!/bin/sh\necho \"$@\" >> '" + calls + "'\n" +
                "echo 'NetBIOS Remote Machine Name Table'\necho ''\necho '    MAC Address = 00-1A-2B-3C-4D-5E  '\necho 'done'\n");
            // Waits for chmod so the script is executable before the lookup starts a process by
            // name.
            Process.Start(new ProcessStartInfo("chmod", "+x \"" + script + "\"") { UseShellExecute = false }).WaitForExit();
            string oldPath = Environment.GetEnvironmentVariable("PATH");
            // Putting the folder first on PATH makes a lookup by name find this script before any
            // other nbtstat.
            Environment.SetEnvironmentVariable("PATH", bin + Path.PathSeparator + oldPath);
            try
            {
                var lookup = new GetMacAddressFromIPAddress();

                // Input that does not parse as an address gives "", and the missing calls file
                // shows no process was started.
                Assert.Equal("", lookup.GetMacAddress("127.0.0.1 & del x"));
                Assert.False(File.Exists(calls));

                Assert.Equal("MAC Address = 00-1A-2B-3C-4D-5E", lookup.GetMacAddress("127.000.000.001"));
                Assert.Equal(new[] { "-A 127.0.0.1" }, File.ReadAllLines(calls));
            }
            finally
            {
                // PATH is restored even on failure so later tests find the usual programs.
                Environment.SetEnvironmentVariable("PATH", oldPath);
            }
        }

        [Fact]
        public void MacAddressIsEmptyWhenNbtstatFindsNoHost()
        {
            string bin = Path.Combine(_dir, "bin");
            Directory.CreateDirectory(bin);
            string script = Path.Combine(bin, "nbtstat");
            // Output with no MAC line makes the lookup return "".
            File.WriteAllText(script, "#!/bin/sh\necho 'Host not found.'\n");
            Process.Start(new ProcessStartInfo("chmod", "+x \"" + script + "\"") { UseShellExecute = false }).WaitForExit();
            string oldPath = Environment.GetEnvironmentVariable("PATH");
            Environment.SetEnvironmentVariable("PATH", bin + Path.PathSeparator + oldPath);
            try
            {
                Assert.Equal("", new GetMacAddressFromIPAddress().GetMacAddress("127.0.0.1"));
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", oldPath);
            }
        }

        [Fact]
        public void StrongPasswordNeedsTheRequiredCountOfNonLetters()
        {
            // Eight characters with only one non-letter fails when two are required.
            Assert.False(GDUtil.IsStrongPass("abcdefg1", 8, 2));
        }

        [Fact]
        public void ValidatorsAcceptWellFormedInputOnly()
        {
            Assert.True(GDUtil.ValidatePhoneNumberSyntax("+1 (555) 123-4567 x 120"));
            Assert.True(GDUtil.ValidatePhoneNumberSyntax("555-1234"));
            // Too few digits in the first group make the number invalid.
            Assert.False(GDUtil.ValidatePhoneNumberSyntax("55-1234"));
            Assert.False(GDUtil.ValidatePhoneNumberSyntax("555-12#34"));

            // Surrounding spaces are accepted, while a host with no dot or an address with a space
            // inside is refused.
            Assert.True(GDUtil.ValidateEmailAddressSyntax(" first.last@mail.example.co.uk "));
            Assert.False(GDUtil.ValidateEmailAddressSyntax("first.last@localhost"));
            Assert.False(GDUtil.ValidateEmailAddressSyntax("first last@example.com"));

            Assert.True(GDUtil.ValidateURLSyntax("https://www.example.com:8443/a/b?x=1"));
            // The scheme is optional; a space in the host is refused.
            Assert.True(GDUtil.ValidateURLSyntax("127.0.0.1/status"));
            Assert.False(GDUtil.ValidateURLSyntax("http://exa mple.com"));

            Assert.True(GDUtil.IsStrongPass("abcdefg1", 8, 1));
            Assert.False(GDUtil.IsStrongPass("abcdefgh", 8, 1));
            Assert.False(GDUtil.IsStrongPass("abc1", 8, 1));

            // Leap years are honoured, and a year as early as 1700 is refused.
            Assert.True(GDUtil.isValidDate("2020-02-29"));
            Assert.False(GDUtil.isValidDate("2021-02-29"));
            Assert.False(GDUtil.isValidDate("1700-01-01"));
        }

        [Fact]
        public void InputChecksMarkTheLabelAndExplainEachBadField()
        {
            var label = new Label { Text = "Visit date" };
            string validation = "";

            // Each check adds a message naming the label in bold and sets the label to the error
            // color; a passing check sets it back to the normal color.
            GDUtil.InputDateCheck(ref label, "someday", ref validation, Color.White, Color.Red);
            Assert.Equal("<b>Visit date</b> must be a valid date (or blank).<br>", validation);
            Assert.Equal(Color.Red, label.BackColor);

            validation = "";
            // A well-formed date outside years 1900 to 3000 gets its own message.
            GDUtil.InputDateCheck(ref label, "1850-06-01", ref validation, Color.White, Color.Red);
            Assert.Equal("<b>Visit date</b> can only be a year between 1900 and 3000.<br>", validation);

            validation = "";
            // Valid values and blanks pass; for the required-string check, a single space counts
            // as not blank.
            GDUtil.InputDateCheck(ref label, "2020-06-01", ref validation, Color.White, Color.Red);
            GDUtil.InputIntCheck(ref label, "12", ref validation, Color.White, Color.Red);
            GDUtil.InputDecimalCheck(ref label, "", ref validation, Color.White, Color.Red);
            GDUtil.InputStrReqCheck(ref label, " ", ref validation, Color.White, Color.Red);
            Assert.Equal("", validation);
            Assert.Equal(Color.White, label.BackColor);

            // Messages pile up in call order, and the integer and decimal checks share one
            // wording.
            GDUtil.InputIntCheck(ref label, "1.5", ref validation, Color.White, Color.Red);
            GDUtil.InputDecimalCheck(ref label, "abc", ref validation, Color.White, Color.Red);
            GDUtil.InputStrReqCheck(ref label, "", ref validation, Color.White, Color.Red);
            Assert.Equal("<b>Visit date</b> must be a positive number (or blank).<br>" +
                         "<b>Visit date</b> must be a positive number (or blank).<br>" +
                         "<b>Visit date</b> cannot be blank.<br>", validation);
        }

        [Fact]
        public void HashesOfFilesAndContentsAgree()
        {
            // The same nine bytes go in through a file and through a byte array, so each pair of
            // results must match.
            byte[] content = Encoding.ASCII.GetBytes("123456789");
            string file = Path.Combine(_dir, "digits.txt");
            File.WriteAllBytes(file, content);

            Assert.Equal("CBF43926", GDUtil.GetCRC32HashFromFile(file));
            Assert.Equal("CBF43926", GDUtil.GetGetCRC32HashFromFileStream(content));
            Assert.Equal("BB3D", GDUtil.GetCRC16HashFromFile(file));
            Assert.Equal("BB3D", GDUtil.GetGetCRC16HashFromFileStream(content));
            Assert.Equal("JfnnlDI7RTiF9RgfG2JNCw==", GDUtil.GetMD5HashFromFile(file));
            Assert.Equal("JfnnlDI7RTiF9RgfG2JNCw==", GDUtil.GetMD5HashFromFileStream(content));

            // Empty input gives "0", not a padded hex string.
            Assert.Equal("0", GDUtil.GetGetCRC32HashFromFileStream(new byte[0]));
            Assert.Equal("0", GDUtil.GetGetCRC16HashFromFileStream(new byte[0]));
        }

        [Fact]
        public void HexStringsRoundTrip()
        {
            byte[] bytes = { 0x00, 0x0F, 0xA5, 0xFF };

            // Output is upper-case, input of either case is accepted, and the byte count is half
            // the number of hex digits.
            Assert.Equal("000FA5FF", GDUtil.BytesToHexString(bytes));
            Assert.Equal(bytes, GDUtil.HexStringToBytes("000fa5FF"));
            Assert.Equal(4, GDUtil.HexStringBytesCount("000FA5FF"));
        }

        [Fact]
        public void MultiselectValuesSplitAndJoin()
        {
            // Non-numeric and empty parts are skipped and negatives kept; an empty separator
            // treats the whole text as one value.
            Assert.Equal(new[] { 3, 14, -2 }, GDUtil.MultiselectParseCattedValue_ToInt("3,x,14,,-2", ","));
            Assert.Equal(new[] { 42 }, GDUtil.MultiselectParseCattedValue_ToInt("42", ""));
            // -9999 is dropped, so this list comes back empty.
            Assert.Empty(GDUtil.MultiselectParseCattedValue_ToInt("-9999", ""));
            Assert.Equal(new[] { "a,b" }, GDUtil.MultiselectParseCattedValue("a,b", ""));
            Assert.Equal(new[] { "a", "b" }, GDUtil.MultiselectParseCattedValue("a;b", ";"));

            Assert.Equal("a|b", GDUtil.MultiselectBuildCattedValue(new[] { "a", "b" }, '|'));
            // An empty list joins to "".
            Assert.Equal("", GDUtil.MultiselectBuildCattedValue(new string[0], '|'));
            Assert.Equal("x,y", GDUtil.MultiselectBuildCattedValue(new StringArrayList { "x", "y" }, ','));
            Assert.Equal("1.5,2", GDUtil.MultiselectBuildCattedValue(new DecimalArrayList { 1.5m, 2m }, ','));
        }

        [Fact]
        public void TextHelpersFindTokensAndBlankUnsetValues()
        {
            int token = 99;
            // The earliest position among all tokens wins: "lo" is at 7, "hel" and "he" both at 4,
            // and the first token in list order at that position is index 1.
            Assert.Equal(4, GDUtil.FirstIndexOf("say hello", new[] { "lo", "hel", "he" }, ref token));
            Assert.Equal(1, token);
            // Starting at 1 skips "say" at 0, so both the position and the token index come back
            // -1.
            Assert.Equal(-1, GDUtil.FirstIndexOf("say hello", new[] { "say" }, ref token, 1));
            Assert.Equal(-1, token);

            Assert.Equal("a b c d", GDUtil.WhitespaceToSpace("a\nb\rc\td"));
            // 1801-01-01 counts as unset and prints as "", like negative values; zero still
            // prints.
            Assert.Equal("", GDUtil.DateToString(new DateTime(1801, 1, 1)));
            Assert.Equal(new DateTime(2020, 3, 4).ToShortDateString(), GDUtil.DateToString(new DateTime(2020, 3, 4)));
            Assert.Equal("", GDUtil.PositiveValueToString(-0.5m));
            Assert.Equal("0", GDUtil.PositiveValueToString(0m));

            var table = new Hashtable { { 7, "seven" } };
            Assert.Equal("seven", GDUtil.Hashtable_CleanGet(ref table, 7));
            // A missing key gives "", not null.
            Assert.Equal("", GDUtil.Hashtable_CleanGet(ref table, 8));
        }

        [Fact]
        public void FilesAreDeletedUntilTheFirstFailure()
        {
            string first = WriteFile("one.tmp", "1");
            string third = WriteFile("three.tmp", "3");

            // Deletion stops at the null entry and reports false, so files after it stay.
            Assert.False(GDUtil.DeleteUploadedFiles(new List<string> { first, null, third }));
            Assert.False(File.Exists(first));
            Assert.True(File.Exists(third));
            Assert.True(GDUtil.DeleteUploadedFiles(new List<string> { third }));
        }

        [Fact]
        public void UploadedFilesGoTwoFolderLevelsDeepUnderTheUploadLocation()
        {
            string uploads = Path.Combine(_dir, "uploads") + Path.DirectorySeparatorChar;

            // The name is split 2/3/3 into a backslash-joined relative path, and the first-level
            // folder is created under the upload location.
            AppDomain domain = RunConfigured(AppSettings("UploadFileLocation", uploads), () =>
                AppDomain.CurrentDomain.SetData("path", GDUtil.GetFilePath("ABCDEFGH")));
            string path = (string)domain.GetData("path");
            AppDomain.Unload(domain);

            Assert.Equal(@"AB\CDE\FGH", path);
            Assert.True(Directory.Exists(Path.Combine(uploads, "AB")));
        }

        [Fact]
        public void SequenceNamesThatCouldCarrySqlAreRefused()
        {
            SqlConnection conn = null;
            SqlTransaction trans = null;

            // A name with a semicolon and spaces is refused before any database call, with the
            // name in the message.
            Exception refused = Assert.Throws<Exception>(() => GDDB.MSSQL_SequenceGetNext("seq_case; DROP TABLE cases", ref conn, ref trans));
            Assert.Equal("Invalid sequence name seq_case; DROP TABLE cases", refused.Message);

            // An accepted name goes on to the database, here to a missing connection.
            Exception failed = Assert.Throws<Exception>(() => GDDB.MSSQL_SequenceGetNext("dbo.[seq_case]", ref conn, ref trans));
            // A schema-qualified, bracketed name passes the check and fails only when the null
            // connection is used.
            Assert.StartsWith("Error getting next sequence id for dbo.[seq_case].", failed.Message);
        }

        [Fact]
        public void DatabaseNullsAndEmptyStringsMapBothWays()
        {
            var table = new DataTable();
            table.Columns.Add("name", typeof(string));
            table.Columns.Add("note", typeof(string));
            table.Rows.Add("Ann", DBNull.Value);
            // A DataTable reader gives a real IDataReader without a database.
            using (IDataReader reader = table.CreateDataReader())
            {
                Assert.True(reader.Read());
                Assert.Equal("Ann", GDDB.ReturnEmtyStringIfNull(reader, "name"));
                Assert.Equal("", GDDB.ReturnEmtyStringIfNull(reader, "note"));
                Assert.ThrowsAny<Exception>(() => GDDB.ReturnEmtyStringIfNull(reader, "missing"));
            }

            // Null and empty both map to DBNull, while any other text passes through unchanged.
            Assert.Equal(DBNull.Value, GDDB.ReturnNullValueIfEmpty(""));
            Assert.Equal(DBNull.Value, GDDB.ReturnNullValueIfEmpty(null));
            Assert.Equal("x", GDDB.ReturnNullValueIfEmpty("x"));
        }

        [Fact]
        public void ConnectionsAreClosedOnlyByWhoeverOpenedThem()
        {
            SqlConnection missing = null;
            bool wasOpen = true;
            // A null connection is refused with a message instead of being opened.
            Assert.Equal("Connection Object to be opened was null",
                Assert.Throws<Exception>(() => GDDB.CondOpenConn(ref missing, ref wasOpen)).Message);

            var conn = new SqlConnection();
            // True says the connection was already open before, so it is left as is; false closes
            // it and sets the reference to null.
            GDDB.CondCloseConn(ref conn, true);
            Assert.NotNull(conn);
            GDDB.CondCloseConn(ref conn, false);
            Assert.Null(conn);
        }
    }
}
