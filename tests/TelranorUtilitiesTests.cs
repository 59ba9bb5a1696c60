/*
 * Checks the Telranor.Utilities helpers one small contract at a time: where the shared folders
 * lie, encryption of strings and files by pass phrase, converting seconds to the largest whole
 * time unit, splitting and joining delimited lists, keeping the newest items in a ring buffer,
 * running batched items after a wait, and deleting files and picking free file names. Every test
 * that touches the disk works in its own GUID-named temp directory and deletes it in a finally
 * block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Telranor.Utilities;
using Xunit;

namespace Tests
{
    public class TelranorUtilitiesTests
    {
        [Fact]
        public void GdDirectoriesAreTheFolderUnderTheSharedRoots()
        {
            string appData = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);

            // The expected folder name is fixed in the helpers. The data folder sits under the
            // machine-wide application data folder, and the program folder under the program files
            // directory.
            Assert.Equal(Path.Combine(appData, "Contoso Instruments"), Paths.GetGdAppDataDirectory());
            Assert.Equal(Path.Combine(Paths.GetProgramFilesDirectory(), "Contoso Instruments"), Paths.GetGdProgramFilesDirectory());
        }

        [Fact]
        public void EncryptedTextAndFilesOpenOnlyWithTheirPassPhrase()
        {
            // The cipher text must not contain the plain words, and it must decrypt back exactly
            // with the same key.
            string encrypted = Encryption.EncryptString("Patient arrives in 5 min", Encryption.GdKey);
            Assert.DoesNotContain("Patient", encrypted);
            Assert.Equal("Patient arrives in 5 min", Encryption.DecryptString(encrypted, Encryption.GdKey));
            // A wrong key and input that is not base64 both give an empty string instead of an
            // exception.
            Assert.Equal("", Encryption.DecryptString(encrypted, "another key"));
            Assert.Equal("", Encryption.DecryptString("not base64!", Encryption.GdKey));

            string directory = Path.Combine(Path.GetTempPath(), "TelranorEncryption" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(directory);
            try
            {
                string plain = Path.Combine(directory, "photo.jpg");
                string sealedPath = Path.Combine(directory, "enc_photo.jpg");
                string opened = Path.Combine(directory, "photo copy.jpg");
                var bytes = new byte[1000];
                // A fixed seed gives the same 1000 bytes on every run, so a failure can be
                // repeated.
                new Random(7).NextBytes(bytes);
                File.WriteAllBytes(plain, bytes);

                Assert.True(Encryption.EncryptFile(plain, sealedPath, "file key"));
                Assert.True(Encryption.CanBeDecrypted(sealedPath, "file key"));
                Assert.False(Encryption.CanBeDecrypted(sealedPath, "other key"));
                // CanBeDecrypted tells the sealed file from the plain one, and the right key from
                // a wrong one.
                Assert.False(Encryption.CanBeDecrypted(plain, "file key"));
                Assert.True(Encryption.CanBeDecrypted(sealedPath, ""));
                Assert.False(Encryption.CanBeDecrypted(plain, ""));
                Assert.True(Encryption.DecryptFile(sealedPath, opened, "file key"));
                Assert.Equal(bytes, File.ReadAllBytes(opened));
                // A missing source file makes EncryptFile return false instead of throwing.
                Assert.False(Encryption.EncryptFile(Path.Combine(directory, "missing"), sealedPath, "file key"));
            }
            finally
            {
                Directory.Delete(directory, true);
            }
        }

        [Fact]
        public void SecondsGoToTheLargestWholeUnitAndBack()
        {
            // 7200 s is exactly 2 hours. 90 s is not a whole number of minutes, so it stays in
            // seconds.
            Assert.Equal((2, Time.Unit.Hours), 7200.SecondsToFriendlyUnit());
            Assert.Equal((90, Time.Unit.Seconds), 90.SecondsToFriendlyUnit());
            // 2592000 s is 30 days, and that counts as one month in both directions, as
            // GetTimeSpan shows below.
            Assert.Equal((1, Time.Unit.Months), 2592000.SecondsToFriendlyUnit());
            Assert.Equal((0, Time.Unit.Seconds), 0.SecondsToFriendlyUnit());
            Assert.Equal(2592000, Time.GetTimeSpan(1, Time.Unit.Months).TotalSeconds);

            // Every unit survives a round trip through its name, and an unknown name falls back to
            // Seconds.
            foreach (Time.Unit unit in Enum.GetValues(typeof(Time.Unit)))
                Assert.Equal(unit, Time.NameToUnit(Time.UnitToName(unit)));
            Assert.Equal(Time.Unit.Seconds, Time.NameToUnit("fortnights"));
        }

        [Fact]
        public void ListsKeepTheirPositionsAndNumbersSkipTheRest()
        {
            // Without a separator the list is split on '|', and the empty middle entry is kept so
            // later entries keep their positions.
            Assert.Equal(new[] { "2020-01-31", "", "Years" }, Conversion.StringToList("2020-01-31||Years"));
            Assert.Equal(new[] { "a", "b" }, Conversion.StringToList(Conversion.ListToString(new List<string> { "a", "b" }, ","), ","));
            // An empty string gives an empty list, not a list with one empty entry.
            Assert.Empty(Conversion.StringToList("", ","));
            // Entries that are not numbers, such as " x", are dropped, while " 9" still parses.
            Assert.Equal(new[] { 4, 9 }, Conversion.StringToIntList("4, x,9", ","));
            // Trailing letters make the whole string fall back to the default, but surrounding
            // spaces are accepted.
            Assert.Equal(-1, "12a".StringToInt(-1));
            Assert.Equal(12, " 12 ".StringToInt(-1));
        }

        [Fact]
        public void RingBufferKeepsTheNewestItemsOldestFirst()
        {
            // With a capacity of 3, enqueuing 1 to 5 pushes out 1 and 2.
            var buffer = new RingBuffer<int>(3);
            Assert.Empty(buffer.Peek(3));
            for (int i = 1; i <= 5; i++)
                buffer.Enqueue(i);

            Assert.Equal(new[] { 3, 4, 5 }, buffer.Peek(3));
            // Peek(n) returns the newest n items in oldest-first order. Asking for more than the
            // buffer holds returns everything it holds.
            Assert.Equal(new[] { 4, 5 }, buffer.Peek(2));
            Assert.Equal(new[] { 3, 4, 5 }, buffer.Peek(10));
        }

        [Fact]
        public void BatcherRunsTheItemsLeftWhenTheWaitRunsOut()
        {
            var done = new List<string>();
            var ran = new ManualResetEventSlim();
            // The action runs on another thread, so done is locked. Setting ran on "c" tells the
            // test that the last item has run.
            var batcher = new Batcher<string>(1, item => { lock (done) done.Add(item); if (item == "c") ran.Set(); });

            batcher.Add("a");
            batcher.Add("b");
            batcher.Add("c");
            batcher.Remove("b");
            // Added items do not run at once; they wait for the batch time given to the
            // constructor.
            lock (done) Assert.Empty(done);

            Assert.True(ran.Wait(TimeSpan.FromSeconds(10)));
            // "b" was removed before the wait ran out, so only "a" and "c" run, in the order they
            // were added.
            lock (done) Assert.Equal(new[] { "a", "c" }, done);
        }

        [Fact]
        public void FilesAreDeletedEvenWhenReadOnlyAndGetFreeNames()
        {
            string directory = Path.Combine(Path.GetTempPath(), "TelranorFiles" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(directory, "sub"));
            try
            {
                string report = Path.Combine(directory, "report.pdf");
                File.WriteAllText(report, "x");
                File.WriteAllText(Path.Combine(directory, "sub", "inner.txt"), "x");

                // A taken name gets " (1)" before the extension.
                Assert.Equal(Path.Combine(directory, "report (1).pdf"), Files.GetUniquePath(report));
                File.SetAttributes(report, FileAttributes.ReadOnly);
                // The read-only flag does not stop Files.Delete. Once the file is gone, its own
                // path is free again.
                Files.Delete(report);
                Assert.False(File.Exists(report));
                Assert.Equal(report, Files.GetUniquePath(report));

                File.WriteAllText(report, "x");
                // Without the flag, ClearDirectory deletes only the files and leaves subfolders
                // and their contents. Passing true removes the subfolders too.
                Files.ClearDirectory(directory);
                Assert.False(File.Exists(report));
                Assert.True(File.Exists(Path.Combine(directory, "sub", "inner.txt")));
                Files.ClearDirectory(directory, true);
                Assert.False(Directory.Exists(Path.Combine(directory, "sub")));
            }
            finally
            {
                Directory.Delete(directory, true);
            }
        }
    }
}
