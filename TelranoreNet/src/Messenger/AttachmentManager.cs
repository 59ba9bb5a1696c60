/*
 * Manages message attachments on disk. Each file is copied into a per-date, per-GUID folder under
 * the app-data Attachments directory, converted with ffmpeg when its format needs it, and
 * encrypted under an "enc_" name prefix, after which the plaintext copy is removed. Opening an
 * attachment decrypts it into a fresh GUID folder under Temp, records it in _decryptedFiles and
 * launches it. A DispatcherTimer later deletes those decrypted copies. Adding files goes through
 * ProcessAttachment, which feeds one BackgroundWorker one request at a time and reports each
 * result, and the end of a caller's batch, to its IAttachmentCallback.
 */
using Telranor.eNet.Windows;
using Telranor.eNet.Workflow.Controls;
using Telranor.Utilities;
using Microsoft.Win32;
using NLog;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Path = Delimon.Win32.IO.Path;
using FilesClass = Telranor.Utilities.Files;
using Directory = Delimon.Win32.IO.Directory;
using DirectoryInfo = Delimon.Win32.IO.DirectoryInfo;
using File = Delimon.Win32.IO.File;
using FileInfo = Delimon.Win32.IO.FileInfo;

namespace Telranor.eNet.Messenger
{
    public class AttachmentManager
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        private readonly MessageService _messageService;
        /// <summary>
        /// Extensions are kept without a leading dot: IsExtensionAllowed strips the dot before
        /// comparing, and GetExtensionFilter puts "*." in front of each entry. While the list is
        /// empty, ShowAttachmentWindow refuses to add attachments.
        /// </summary>
        public List<string> AllowedExtensions { get; set; }

        /// <summary>
        /// Marks the encrypted copy by its name, e.g. report.pdf becomes enc_report.pdf.
        /// IsFileEncrypted and GenerateDecryptedFileName look for it only at the start of the file
        /// name.
        /// </summary>
        private const string ENCRYPTION_PREFIX = "enc_";
        private readonly string _attachmentsDirectory;
        /// <summary>
        /// Temp subfolder of the attachments directory. Each decrypted copy gets its own GUID
        /// folder here, and the whole folder is cleared when the manager is constructed.
        /// </summary>
        private readonly string _decryptedDirectory;
        public string DecryptedDirectory
        {
            get
            {
                return _decryptedDirectory;
            }
        }
        /// <summary>
        /// Every decrypted copy made by Decrypt, with its time and launching process id. Each
        /// method that touches it takes lock(_decryptedFiles), and the nested locks work on one
        /// thread because Monitor is re-entrant.
        /// </summary>
        private readonly List<DecryptedFile> _decryptedFiles;

        /// <summary>
        /// With a 10-minute check and a 1-minute lifetime, a copy lives about 1 to 11 minutes. One
        /// made just after a tick goes at the next tick; one made in the last minute before a tick
        /// survives it and goes at the one after.
        /// </summary>
        private const int CHECKING_FOR_UNUSED_DECRYPTED_FILES_INTERVAL_IN_MINUTES = 10;
        private const int MAXIMUM_LIFETIME_OF_DECRYPTED_FILE_IN_MINUTES = 1;
        private readonly Transcoder _transcoder;

        /// <summary>
        /// 20 MiB, which is 20,971,520 bytes. IsFileSizeWithinLimit requires a size strictly below
        /// this.
        /// </summary>
        private const int MAXIMUM_FILE_SIZE_IN_BYTES = 20 * 1024 * 1024;

        /// <summary>
        /// Single-instance windows: each one is reused while it is open and rebuilt once it has
        /// closed.
        /// </summary>
        private PromptWindow _noAllowedExtensionsPrompt;
        private VideoWindow _videoWindow;
        private AudioWindow _audioWindow;

        /// <summary>
        /// ProcessAttachment adds each request here before it is started or queued, so this list
        /// also holds queued requests. Entries leave only as results come back in
        /// OnProcessedAttachment.
        /// </summary>
        private readonly List<ProcessedAttachment> _attachmentsBeingProcessed = new List<ProcessedAttachment>();
        /// <summary>
        /// Requests that arrived while the worker was busy. RunWorkerCompleted takes them out one
        /// at a time.
        /// </summary>
        private readonly Queue<ProcessedAttachment> _attachmentsToBeProcessed = new Queue<ProcessedAttachment>();
        private PromptWindow _processingAttachmentsPrompt;
        private PromptWindow _rejectedAttachmentPrompt;
        /// <summary>
        /// Created on the first request and reused after that.
        /// </summary>
        private BackgroundWorker _attachmentWorker;

        /// <summary>
        /// Builds the ffmpeg and attachment paths from Paths, deletes any decrypted copies left in
        /// Temp, then starts the cleanup timer. A DispatcherTimer ticks on the dispatcher of the
        /// thread that creates it.
        /// </summary>
        public AttachmentManager(MessageService messageService)
        {
            _messageService = messageService;

            AllowedExtensions = new List<string>();

            string transcoderPath = System.IO.Path.Combine(Paths.GetGdProgramFilesDirectory(), "e-Net", "ffmpeg.exe");
            _transcoder = new Transcoder(transcoderPath);

            _attachmentsDirectory = System.IO.Path.Combine(Paths.GetGdAppDataDirectory(), "e-Net", "Messenger", "Attachments");

            _decryptedDirectory = Path.Combine(_attachmentsDirectory, "Temp");
            // Clearing at construction removes copies on disk that no _decryptedFiles entry refers
            // to, because the list is created empty just below.
            ClearDecryptedDirectory();

            _decryptedFiles = new List<DecryptedFile>();
            DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromMinutes(CHECKING_FOR_UNUSED_DECRYPTED_FILES_INTERVAL_IN_MINUTES) };
            timer.Tick += _decryptedTimer_Tick;
            timer.Start();
        }

        /// <summary>
        /// Touches only the disk: any _decryptedFiles entries stay in the list after the folder is
        /// cleared.
        /// </summary>
        public void ClearDecryptedDirectory()
        {
            Files.ClearDirectory(_decryptedDirectory, true);
        }

        #region Opening Attachment Methods

        /// <summary>
        /// Returns false for a null attachment, for a failed decryption, or for a failed launch. A
        /// decrypted copy already on disk is reused rather than decrypted again, so repeated opens
        /// within its lifetime share one file.
        /// </summary>
        public bool OpenAttachment(Attachment attachment)
        {
            if (attachment == null)
                return false;

            if (!IsDecrypted(attachment))
            {
                if (!Decrypt(attachment))
                    return false;
            }

            return LaunchAttachmentProcess(attachment);
        }

        /// <summary>
        /// The decrypted file itself is the start target. Process.Start returns false when no new
        /// process is started, for example when an existing process is reused. In that case no
        /// process id is recorded, and only the timer removes the copy.
        /// </summary>
        private bool LaunchAttachmentProcess(Attachment attachment)
        {
            try
            {
                Process openAttachmentProcess = new Process
                {
                    StartInfo = new ProcessStartInfo(attachment.DecryptedPath),
                    EnableRaisingEvents = true
                };

                if (openAttachmentProcess.Start())
                {
                    // The id lets DeleteDecryptedFiles(int) find this copy when its process is
                    // handled later.
                    UpdateDecryptedFileProcessId(attachment, openAttachmentProcess.Id);
                    return true;
                }

                return false;
            }
            catch (Exception exception)
            {
                _logger.Error(exception, "Error opening attachment!");
                return false;
            }
        }

        #endregion Opening Attachment Methods

        #region Deleting Attachment Methods

        /// <summary>
        /// Tries every attachment even after one fails. The &amp;= makes the result false if any
        /// deletion failed, and the result is true for a message with no attachments.
        /// </summary>
        public bool DeleteAttachments(Message message)
        {
            bool success = true;

            foreach (Attachment attachment in message.Attachments)
            {
                success &= DeleteAttachment(attachment);
            }

            return success;
        }

        /// <summary>
        /// The GUID folder is removed only for an encrypted file inside the attachments directory.
        /// Files stored elsewhere are never deleted here and still count as success. The registered
        /// decrypted copy, if there is one, is removed either way.
        /// </summary>
        public bool DeleteAttachment(Attachment attachment)
        {
            bool success = true;
            if (IsFileLocatedInAttachmentDirectory(attachment.EncryptedPath))
            {
                success = DeleteFileAndParentGuidFolder(attachment.EncryptedPath);
            }

            DeleteDecryptedFile(attachment);

            return success;
        }

        /// <summary>
        /// A plain case-sensitive prefix test against the attachments directory; a null path gives
        /// false.
        /// </summary>
        private bool IsFileLocatedInAttachmentDirectory(string path)
        {
            if (path == null)
                return false;

            return path.StartsWith(_attachmentsDirectory);
        }

        /// <summary>
        /// Deletes the whole parent folder of path recursively, so everything else in that GUID
        /// folder goes too. It returns false instead of throwing in three cases: the parent name
        /// does not end with '}', the folder is missing (logged as a warning), or any exception
        /// occurs.
        /// </summary>
        public static bool DeleteFileAndParentGuidFolder(string path)
        {
            try
            {
                DirectoryInfo parentGuidFolder = Directory.GetParent(path);

                // Each attachment is stored in its own GUID folder: ...\{GUID}\FILENAME.ext
                if (!parentGuidFolder.FullName.EndsWith("}"))
                    return false;// error

                if (!parentGuidFolder.Exists)
                {
                    _logger.Warn("Attachment and parent Guid folder does not exists (" + parentGuidFolder.FullName + ")");
                    return false; // error
                }

                Directory.Delete(parentGuidFolder.FullName, true);
                return true;
            }
            catch (Exception exception)
            {
                _logger.Error(exception, "Error deleting attachment and parent Guid folder!");
                return false;
            }
        }

        #endregion

        #region Decrypted Files Methods

        /// <summary>
        /// Sets the id on the first entry whose Attachment is the same object. It does nothing for
        /// an attachment that was never decrypted through Decrypt.
        /// </summary>
        private void UpdateDecryptedFileProcessId(Attachment attachment, int processId)
        {
            lock (_decryptedFiles)
            {
                foreach (DecryptedFile decryptedFile in _decryptedFiles)
                {
                    if (decryptedFile.Attachment == attachment)
                    {
                        decryptedFile.ProcessId = processId;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Deletes every decrypted copy recorded with the id of the process that exited.
        /// </summary>
        private void _openAttachmentProcess_Exited(object sender, EventArgs e)
        {
            Process process = sender as Process;
            if (process == null)
                return;

            DeleteDecryptedFiles(process.Id);
        }

        /// <summary>
        /// Runs on the dispatcher thread. The empty-list check skips building a delete list when
        /// nothing is tracked.
        /// </summary>
        private void _decryptedTimer_Tick(object sender, EventArgs e)
        {
            lock (_decryptedFiles)
            {
                if (_decryptedFiles.Count <= 0)
                    return;

                // Example: a tick at 10:10 uses a cutoff of 10:09. A copy decrypted at 10:00 is
                // deleted, while one decrypted at 10:09:30 waits for the next tick.
                DeleteDecryptedFiles(DateTime.Now - TimeSpan.FromMinutes(MAXIMUM_LIFETIME_OF_DECRYPTED_FILE_IN_MINUTES));
            }
        }

        /// <summary>
        /// Collects entries older than cutoffTime under the lock and passes them to the list
        /// overload. The test is strict, so an entry exactly at the cutoff stays.
        /// </summary>
        private void DeleteDecryptedFiles(DateTime cutoffTime)
        {
            List<DecryptedFile> decryptedFilestoBeDeleted = new List<DecryptedFile>();

            lock (_decryptedFiles)
            {
                // Find any decrypted files with an out-dated decryption time and remove them
                foreach (DecryptedFile decryptedFile in _decryptedFiles)
                {
                    if (decryptedFile.DecryptionTime < cutoffTime)
                    {
                        decryptedFilestoBeDeleted.Add(decryptedFile);
                    }
                }
            }

            DeleteDecryptedFiles(decryptedFilestoBeDeleted);
        }

        /// <summary>
        /// Removes the decrypted copy of each attachment in message; a null message does nothing.
        /// </summary>
        public void DeleteDecryptedFiles(Message message)
        {
            message?.Attachments.ForEach(attachment => DeleteDecryptedFile(attachment));
        }

        /// <summary>
        /// Deletes the folder of the first entry that holds this same attachment object, but leaves
        /// the entry in _decryptedFiles.
        /// </summary>
        private void DeleteDecryptedFile(Attachment attachment)
        {
            lock (_decryptedFiles)
            {
                foreach (DecryptedFile decryptedFile in _decryptedFiles)
                {
                    if (decryptedFile.Attachment == attachment)
                    {
                        DeleteDecryptedFile(decryptedFile);
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Entries that were never launched keep ProcessId 0, so they match only a process id of 0.
        /// </summary>
        private void DeleteDecryptedFiles(int processId)
        {
            List<DecryptedFile> decryptedFilestoBeDeleted = new List<DecryptedFile>();

            // Find any decrypted files that belong to the process and remove them
            lock (_decryptedFiles)
            {
                foreach (DecryptedFile decryptedFile in _decryptedFiles)
                {
                    if (decryptedFile.ProcessId == processId)
                    {
                        decryptedFilestoBeDeleted.Add(decryptedFile);
                    }
                }
            }

            DeleteDecryptedFiles(decryptedFilestoBeDeleted);
        }

        /// <summary>
        /// Iterating a separate list allows removals from _decryptedFiles during the loop. An entry
        /// is removed only when DeleteDecryptedFile reports success; otherwise it stays for a later
        /// pass.
        /// </summary>
        private void DeleteDecryptedFiles(List<DecryptedFile> decryptedFilestoBeDeleted)
        {
            lock (_decryptedFiles)
            {
                foreach (DecryptedFile decryptedFile in decryptedFilestoBeDeleted)
                {
                    if (DeleteDecryptedFile(decryptedFile))
                    {
                        _decryptedFiles.Remove(decryptedFile);
                    }
                }
            }
        }

        /// <summary>
        /// Returns true whenever DeleteFileAndParentGuidFolder returns, whatever it returned,
        /// because that method catches its own exceptions. It returns false only if an exception
        /// escapes, such as one from reading a null Attachment.
        /// </summary>
        private bool DeleteDecryptedFile(DecryptedFile decryptedFile)
        {
            try
            {
                DeleteFileAndParentGuidFolder(decryptedFile.Attachment.DecryptedPath);
                return true;
            }
            catch (Exception exception)
            {
                _logger.Error(exception, "Error deleting decrypted file!");
                return false;
            }
        }

        #endregion Decrypted Files Methods

        #region Copy/Move Attachment Methods

        /// <summary>
        /// Same as a copy, except the source file is deleted right after copying, before
        /// transcoding and encryption, so a later failure no longer has the source to fall back on.
        /// </summary>
        public bool MoveAttachmentToAttachmentDirectory(Attachment attachment, bool transcode = true, bool validateEncription = false)
        {
            return CopyAttachmentToAttachmentDirectory(attachment, true, transcode, validateEncription);
        }

        public bool CopyAttachmentToAttachmentDirectory(Attachment attachment, bool transcode = true, bool validateEncription = false)
        {
            return CopyAttachmentToAttachmentDirectory(attachment, false, transcode, validateEncription);
        }

        /// <summary>
        /// Copies the source to a new date/GUID folder (overwriting), optionally deletes the
        /// source, and points the attachment at the copy. It then transcodes when needed and
        /// encrypts when no encrypted file exists yet, deleting the plaintext copy. The result is
        /// false on a transcoding or encryption failure or any exception, and the exception path
        /// leaves already written files in place.
        /// </summary>
        private bool CopyAttachmentToAttachmentDirectory(Attachment attachment, bool deleteSource, bool transcode, bool validateEncription)
        {
            string sourcePath = "";
            string targetPath = "";

            try
            {
                sourcePath = attachment.GetPath();
                // A new GUID folder is made on every call, so two copies of the same file never
                // collide.
                targetPath = GetDateTargetPath(attachment);

                FilesClass.CreateDirectoryRecursively(Path.GetDirectoryName(targetPath));

                File.Copy(sourcePath, targetPath, true);

                if (deleteSource)
                {
                    FilesClass.Delete(sourcePath);
                }

                _logger.Info((deleteSource ? "Moved" : "Copied") + " attachment from [" + sourcePath + "] to [" + targetPath + "]");

                attachment.SetPath(targetPath, validateEncription);

                // Transcoding is tried only when it was requested and the extension needs it. If
                // it fails, the decrypted working file is removed and the copy is abandoned.
                if (transcode && IsTranscodeRequired(attachment) && !Transcode(attachment))
                {
                    _logger.Error("Error transcoding attachment [" + attachment.GetPath() + "]");
                    FilesClass.Delete(attachment.DecryptedPath);
                    return false;
                }

                // After a transcode EncryptedPath is empty, so this branch always encrypts the
                // converted output.
                if (!IsEncrypted(attachment))
                {
                    bool success = Encrypt(attachment);
                    if (!success)
                    {
                        _logger.Error("Error encrypting attachment [" + attachment.GetPath() + "].");
                    }

                    // The plaintext copy is removed whether or not encryption succeeded, leaving
                    // at most the encrypted file on disk.
                    FilesClass.Delete(attachment.DecryptedPath);

                    return success;
                }

                return true;
            }
            catch (Exception exception)
            {
                // Matches the start of the system's file-not-found message text, so this status
                // depends on that message wording.
                if (exception.Message.StartsWith("The system cannot find the "))
                    attachment.ValidationStatus = Attachment.ValidationStatuses.FileDoesNotExist;

                _logger.Error(exception, "Error " + (deleteSource ? "moving" : "copying") + " [" + sourcePath + "] to [" + targetPath + "].");

                return false;
            }
        }

        /// <summary>
        /// Uses DesiredName when it is set, otherwise the source file name, giving &lt;date
        /// directory&gt;\{GUID}\name under the attachments directory.
        /// </summary>
        private string GetDateTargetPath(Attachment attachment)
        {
            string fileName = attachment.DesiredName;
            if (string.IsNullOrEmpty(fileName))
            {
                fileName = Path.GetFileName(attachment.GetPath());
            }

            return System.IO.Path.Combine(FilesClass.GetDateDirectory(_attachmentsDirectory), GetGuidDirectoryName(), fileName);
        }

        /// <summary>
        /// Checks only the file name prefix; for example, C:\x\enc_a.pdf passes. With
        /// validateEncription it also requires Encryption.CanBeDecrypted to accept the file. A null
        /// path gives false.
        /// </summary>
        public static bool IsFileEncrypted(string path, bool validateEncription = false)
        {
            if (path == null)
                return false;

            return Path.GetFileName(path).StartsWith(ENCRYPTION_PREFIX) && (!validateEncription || Telranor.Utilities.Encryption.CanBeDecrypted(path, ""));
        }

        /// <summary>
        /// "N" formats the GUID as 32 hex digits without hyphens. Upper-cased and wrapped in
        /// braces, the name ends in '}', which DeleteFileAndParentGuidFolder checks before
        /// deleting. With fileName the result is "name - {GUID}", which still ends in '}'.
        /// </summary>
        private string GetGuidDirectoryName(string fileName = null)
        {
            Guid guid = Guid.NewGuid();
            string directoryName = "{" + guid.ToString("N").ToUpper() + "}";

            return (fileName == null) ? directoryName : fileName + " - " + directoryName;
        }

        #endregion Copy/Move Attachment Methods

        #region Video Transcode Methods

        /// <summary>
        /// The test is case-insensitive through ToLower. It must list the same extensions that
        /// GetTranscodedPath maps, or Transcode would get an empty output path.
        /// </summary>
        private bool IsTranscodeRequired(Attachment attachment)
        {
            string extension = Path.GetExtension(attachment.GetPath()).ToLower();
            if (extension == ".avi" || extension == ".wmv" || extension == ".wav" || extension == ".m4a")
                return true;
            return false;
        }

        /// <summary>
        /// Decrypts the stored file if needed, which also registers it in _decryptedFiles, then
        /// converts the decrypted copy to outputPath. On success it deletes both old files, clears
        /// EncryptedPath and points DecryptedPath at the converted file, so the caller encrypts
        /// that file next. A failed conversion keeps the old files.
        /// </summary>
        private bool Transcode(Attachment attachment)
        {
            // Get the paths for the input and output files
            string inputPath = attachment.GetPath();
            // Derived from GetPath, not from the decrypted copy in Temp.
            string outputPath = GetTranscodedPath(inputPath);

            // Decrypt the input file
            if (!IsDecrypted(attachment) && !Decrypt(attachment))
                return false;

            int exitCode;
            bool success = _transcoder.Convert(attachment.DecryptedPath, outputPath, out exitCode, "");
            if (success)
            {
                // Delete the original file and its encrypted copy
                try { File.Delete(attachment.EncryptedPath); } catch { }
                attachment.EncryptedPath = "";
                try { File.Delete(attachment.DecryptedPath); } catch { }
                attachment.DecryptedPath = outputPath;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Example: clip.AVI has extension .avi and is given an mp4 extension through
        /// Files.ChangeExtension; voice.m4a is given mp3. Any other extension gives an empty
        /// string.
        /// </summary>
        private string GetTranscodedPath(string inputPath)
        {
            string extension = Path.GetExtension(inputPath).ToLower();

            switch (extension)
            {
                case ".avi":
                case ".wmv":
                    return Files.ChangeExtension(inputPath, "mp4");
                case ".wav":
                case ".m4a":
                    return Files.ChangeExtension(inputPath, "mp3");
                default:
                    return "";
            }
        }

        #endregion Video Transcode Methods

        #region Encryption/Decryption Methods

        /// <summary>
        /// True only when a non-empty EncryptedPath names an existing file.
        /// </summary>
        public bool IsEncrypted(Attachment attachment)
        {
            if (string.IsNullOrEmpty(attachment.EncryptedPath))
                return false;

            return File.Exists(attachment.EncryptedPath);
        }

        /// <summary>
        /// Writes the encrypted copy next to the decrypted file under the enc_ prefix and records
        /// its path on success. The decrypted file is left for the caller to delete.
        /// </summary>
        public bool Encrypt(Attachment attachment)
        {
            string encryptedPath = GetEncryptedPath(attachment.DecryptedPath);
            // The case-insensitive equality check keeps the input from being passed as its own
            // output.
            if (string.Compare(attachment.DecryptedPath, encryptedPath, true) == 0)
                return false;

            if (Telranor.Utilities.Encryption.EncryptFile(attachment.DecryptedPath, encryptedPath, "YOUR_ENCRYPTION_KEY_16"))
            {
                attachment.EncryptedPath = encryptedPath;
                return true;
            }

            return false;
        }

        private string GetEncryptedPath(string decryptedPath)
        {
            string fileName = Path.GetFileName(decryptedPath);
            fileName = ENCRYPTION_PREFIX + fileName;

            return Path.Combine(Path.GetDirectoryName(decryptedPath), fileName);
        }

        /// <summary>
        /// A false result makes OpenAttachment and Transcode decrypt again, into a new GUID folder.
        /// </summary>
        public bool IsDecrypted(Attachment attachment)
        {
            return File.Exists(attachment.DecryptedPath);
        }

        /// <summary>
        /// Decrypts into Temp\{new GUID}\name-without-prefix, then records the path and adds a
        /// timestamped DecryptedFile, which starts its lifetime for the cleanup timer. Returns
        /// false when there is no encrypted path or decryption fails.
        /// </summary>
        public bool Decrypt(Attachment attachment)
        {
            if (string.IsNullOrEmpty(attachment.EncryptedPath))
                return false;

            string decryptedPath = GetDecryptedPath(attachment.EncryptedPath);
            // The folder is created before the check and the decryption, so a failure leaves an
            // empty GUID folder under Temp until the next construction clears it.
            Files.CreateDirectoryRecursively(Path.GetDirectoryName(decryptedPath));

            if (string.Compare(attachment.EncryptedPath, decryptedPath, true) == 0)
                return false;

            if (Telranor.Utilities.Encryption.DecryptFile(attachment.EncryptedPath, decryptedPath, "YOUR_ENCRYPTION_KEY_16"))
            {
                attachment.DecryptedPath = decryptedPath;
                lock (_decryptedFiles)
                {
                    _decryptedFiles.Add(new DecryptedFile(attachment));
                }
                return true;
            }

            return false;
        }

        private string GetDecryptedPath(string encryptedPath)
        {
            string fileName = GenerateDecryptedFileName(encryptedPath);

            return System.IO.Path.Combine(_decryptedDirectory, GetGuidDirectoryName(), fileName);
        }

        /// <summary>
        /// Strips one leading enc_: enc_report.pdf becomes report.pdf and enc_enc_a.txt becomes
        /// enc_a.txt. Other names come back unchanged.
        /// </summary>
        public static string GenerateDecryptedFileName(string encryptedPath)
        {
            string fileName = Path.GetFileName(encryptedPath);

            if (fileName.StartsWith(ENCRYPTION_PREFIX))
                fileName = fileName.Remove(0, ENCRYPTION_PREFIX.Length);

            return fileName;
        }

        #endregion Encryption/Decryption Methods

        #region Adding Attachment Methods

        /// <summary>
        /// The extension is checked before the size, so a file that fails both reports
        /// DisallowedExtension. ValidationStatus is written on every path, including success.
        /// </summary>
        public bool ValidateAttachment(Attachment attachment)
        {
            if (!IsExtensionAllowed(attachment))
            {
                attachment.ValidationStatus = Attachment.ValidationStatuses.DisallowedExtension;
                return false;
            }

            if (!IsFileSizeWithinLimit(attachment))
            {
                attachment.ValidationStatus = Attachment.ValidationStatuses.FileSizeTooBig;
                return false;
            }

            attachment.ValidationStatus = Attachment.ValidationStatuses.Validated;
            return true;
        }

        /// <summary>
        /// Compared case-insensitively after the dots are stripped: photo.JPG gives JPG, which
        /// matches an allowed "jpg". A name with no extension gives an empty string.
        /// </summary>
        private bool IsExtensionAllowed(Attachment attachment)
        {
            string extension = Path.GetExtension(attachment.GetPath());
            extension = extension.TrimStart(new char[] { '.' });

            foreach (string allowedExtension in AllowedExtensions)
            {
                if (string.Compare(extension, allowedExtension, true) == 0)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Any exception, such as one for a missing file, yields false, and ValidateAttachment then
        /// reports FileSizeTooBig.
        /// </summary>
        private bool IsFileSizeWithinLimit(Attachment attachment)
        {
            try
            {
                if ((new FileInfo(attachment.GetPath())).Length < MAXIMUM_FILE_SIZE_IN_BYTES)
                    return true;
            }
            catch
            {
            }

            return false;
        }

        /// <summary>
        /// Shows a prompt and stops while AllowedExtensions is empty. Without attachmentPaths the
        /// user picks files in a dialog, and a cancelled dialog gives an empty list, so nothing is
        /// processed. Each path becomes its own request.
        /// </summary>
        public void ShowAttachmentWindow(IAttachmentCallback callback, string directoryPath = null, List<string> attachmentPaths = null, bool deleteAttachmentSources = false)
        {
            if (!HasReceivedDisallowedExtensionsFromServer())
            {
                ShowNoAllowedExtensionsPrompt(callback);
                return;
            }

            if (attachmentPaths == null)
                attachmentPaths = ShowAttachmentDialog(callback, directoryPath);

            foreach (string attachmentPath in attachmentPaths)
            {
                ProcessAttachment(callback, new Attachment(attachmentPath, true), deleteAttachmentSources);
            }
        }

        /// <summary>
        /// True when at least one allowed extension is known.
        /// </summary>
        private bool HasReceivedDisallowedExtensionsFromServer()
        {
            return (AllowedExtensions.Count > 0);
        }

        private void ShowNoAllowedExtensionsPrompt(IAttachmentCallback callback)
        {
            if (_noAllowedExtensionsPrompt == null || _noAllowedExtensionsPrompt.IsClosed)
            {
                _noAllowedExtensionsPrompt = new PromptWindow
                {
                    Owner = (callback != null) ? callback.Window : null,
                    Title = "Attachment Error",
                    Image = "/Resources/Buttons/GradientImages/cross_red_32x32.png",
                    Text = "Attachment functionality is unavailable.  Make sure e-Bridge is online.",
                    ShowOkButton = true
                };
                _noAllowedExtensionsPrompt.Show();
            }
            else
            {
                _noAllowedExtensionsPrompt.Activate();
            }
        }

        /// <summary>
        /// The filter limits the choices to the allowed extensions, and several files may be picked
        /// at once.
        /// </summary>
        private List<string> ShowAttachmentDialog(IAttachmentCallback callback, string directoryPath = null)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog
            {
                Title = "Select Attachment(s)",
                InitialDirectory = directoryPath,
                Filter = GetExtensionFilter(AllowedExtensions),
                Multiselect = true
            };

            bool? dialogResult = openFileDialog.ShowDialog((callback != null) ? callback.Window : null);
            if (dialogResult == true)
            {
                return new List<string>(openFileDialog.FileNames);
            }

            return new List<string>();
        }

        public string AllowedExtensionsFilter
        {
            get
            {
                return GetExtensionFilter(AllowedExtensions);
            }
        }

        /// <summary>
        /// Example: pdf and jpg give "Allowed Files (*.pdf;*.jpg)|*.pdf;*.jpg", the same pattern
        /// list serving as both label and filter. A null or empty list allows all files.
        /// </summary>
        public string GetExtensionFilter(List<string> allowedExtensions)
        {
            if (allowedExtensions == null || allowedExtensions.Count == 0)
                return "All files (*.*)|*.*";

            string extensions = "";
            foreach (string extension in allowedExtensions)
            {
                extensions += ("*." + extension + ";");
            }
            extensions = extensions.TrimEnd(';');

            return string.Format("Allowed Files ({0})|{1}", extensions, extensions);
        }

        /// <summary>
        /// Creates the window only when none is open, wiring its camera and attach events once per
        /// window. Callback is replaced on every call, and the window passes a callback back with
        /// each recorded file.
        /// </summary>
        public void ShowVideoWindow(IAttachmentCallback callback)
        {
            if (_videoWindow == null || _videoWindow.IsClosed)
            {
                _videoWindow = new VideoWindow
                {
                    Owner = (callback != null) ? callback.Window : null
                };
                _videoWindow.OnRequestingCamera += _videoWindow_OnRequestingCamera;
                _videoWindow.OnReleasedCamera += _videoWindow_OnReleasedCamera;
                _videoWindow.OnAttachFile += delegate(string path, IAttachmentCallback callback1) { _videoWindow_AttachFile(callback1, path); };
                _videoWindow.Show();
            }

            _videoWindow.Callback = callback;

            _videoWindow.Activate();
        }

        public void ShowAudioWindow(IAttachmentCallback callback)
        {
            if (_audioWindow == null || _audioWindow.IsClosed)
            {
                // Whether the window is for messaging is decided when it is created, from whether
                // that caller is an AttachmentControl, and later callers do not change it.
                bool forMessaging = callback is AttachmentControl;
                _audioWindow = new AudioWindow(forMessaging)
                {
                    Owner = (callback != null) ? callback.Window : null
                };
                _audioWindow.OnAttachFile += delegate(string path, string transcriptionText, IAttachmentCallback callback1) { _audioWindow_AttachFile(callback1, path, transcriptionText); };
                _audioWindow.Show();
            }

            _audioWindow.Callback = callback;

            _audioWindow.Activate();
        }

        /// <summary>
        /// Raised whenever the open video window raises its matching camera event.
        /// </summary>
        public delegate void OnRequestingCameraHandler();
        public event OnRequestingCameraHandler OnRequestingCamera;

        public delegate void OnReleasedCameraHandler();
        public event OnReleasedCameraHandler OnReleasedCamera;

        private void _videoWindow_OnRequestingCamera()
        {
            if (OnRequestingCamera != null)
                OnRequestingCamera();
        }

        private void _videoWindow_OnReleasedCamera()
        {
            if (OnReleasedCamera != null)
                OnReleasedCamera();
        }

        /// <summary>
        /// Does nothing when no video window is open.
        /// </summary>
        public void AcquireCamera()
        {
            if (_videoWindow != null && !_videoWindow.IsClosed)
            {
                _videoWindow.AcquireCamera();
            }
        }

        /// <summary>
        /// Recordings are processed with deleteAttachmentSource true, so the recorded file is
        /// removed once its stored copy is accepted.
        /// </summary>
        private void _videoWindow_AttachFile(IAttachmentCallback callback, string path)
        {
            ProcessAttachment(callback, new Attachment(path, false), true);
        }

        /// <summary>
        /// The transcription text is set before processing so that it travels with the attachment.
        /// </summary>
        private void _audioWindow_AttachFile(IAttachmentCallback callback, string path, string transcriptionText)
        {
            var attachment = new Attachment(path, false);
            attachment.TranscriptionText = transcriptionText;
            ProcessAttachment(callback, attachment, true);
        }

        /// <summary>
        /// Registers the request before starting it, so IsProcessingAttachments already counts it.
        /// It then shows the processing prompt and runs the request now, or queues it behind the
        /// busy worker.
        /// </summary>
        public void ProcessAttachment(IAttachmentCallback callback, Attachment attachment, bool deleteAttachmentSource = false)
        {
            ProcessedAttachment processedAttachment = new ProcessedAttachment
            {
                Callback = callback,
                Attachment = attachment,
                DeleteAttachmentSource = deleteAttachmentSource
            };
            _attachmentsBeingProcessed.Add(processedAttachment);

            ShowProcessingAttachmentsPrompt(callback, true);

            StartProcessingAttachment(processedAttachment);
        }

        /// <summary>
        /// The rejection prompt comes first, then the request is removed. The processing prompt
        /// closes only when no request from any caller remains. The caller then gets this result,
        /// followed by OnProcessedAllAttachments if it has nothing else running or queued.
        /// </summary>
        private void OnProcessedAttachment(ProcessedAttachment processedAttachment)
        {
            if (!processedAttachment.Success)
            {
                ShowRejectedAttachmentPrompt(processedAttachment.Callback, processedAttachment.Attachment);
            }

            _attachmentsBeingProcessed.Remove(processedAttachment);
            if (_attachmentsBeingProcessed.Count == 0)
            {
                ShowProcessingAttachmentsPrompt(processedAttachment.Callback, false);
            }

            processedAttachment.Callback.OnProcessedAttachment(processedAttachment.Success, processedAttachment.Attachment);

            if (!IsProcessingAttachments(processedAttachment.Callback))
            {
                processedAttachment.Callback.OnProcessedAllAttachments();
            }
        }

        /// <summary>
        /// Counts queued requests too, because they join _attachmentsBeingProcessed before they are
        /// queued.
        /// </summary>
        public bool IsProcessingAttachments(IAttachmentCallback callback)
        {
            return _attachmentsBeingProcessed.Any(a => a.Callback == callback);
        }

        /// <summary>
        /// With show true, an open prompt is brought forward or a new one is built. With show
        /// false, an open prompt is closed and a missing one is left alone. The owner is set only
        /// when the caller's window is loaded.
        /// </summary>
        public void ShowProcessingAttachmentsPrompt(IAttachmentCallback callback, bool show)
        {
            if (_processingAttachmentsPrompt == null || _processingAttachmentsPrompt.IsClosed)
            {
                if (show)
                {
                    _processingAttachmentsPrompt = new PromptWindow();

                    Window callbackWindow = callback != null ? callback.Window : null;
                    if (callbackWindow != null && callbackWindow.IsLoaded)
                    {
                        _processingAttachmentsPrompt.Owner = callbackWindow;
                    }

                    _processingAttachmentsPrompt.Title = "Processing Attachments";
                    _processingAttachmentsPrompt.Image = "/Resources/Buttons/HighResImages/attach_gray_64x64.png";
                    _processingAttachmentsPrompt.ShowSpinner = true;
                    _processingAttachmentsPrompt.Text = "Processing Attachments.  Please Wait...";
                    _processingAttachmentsPrompt.ShowOkButton = true;

                    _processingAttachmentsPrompt.Show();
                }
            }
            else
            {
                if (show)
                    _processingAttachmentsPrompt.Activate();
                else
                    _processingAttachmentsPrompt.Close();
            }
        }

        /// <summary>
        /// One prompt collects rejections: each call adds a line, so several failures while it is
        /// open are listed together.
        /// </summary>
        public void ShowRejectedAttachmentPrompt(IAttachmentCallback callback, Attachment attachment)
        {
            if (_rejectedAttachmentPrompt == null || _rejectedAttachmentPrompt.IsClosed)
            {
                _rejectedAttachmentPrompt = new PromptWindow
                {
                    Owner = (callback != null) ? callback.Window : null,
                    Title = "Attachment Error",
                    Image = "/Resources/Buttons/GradientImages/cross_red_32x32.png",
                    MessageAlignment = TextAlignment.Left,
                    Text = "The following attachments were rejected:",
                    ShowOkButton = true
                };
                _rejectedAttachmentPrompt.Show();
            }
            else
            {
                _rejectedAttachmentPrompt.Activate();
            }

            _rejectedAttachmentPrompt.Text += GetAttachmentErrorText(attachment);
        }

        /// <summary>
        /// Example: photo.exe rejected for its extension adds a new line reading "- photo.exe
        /// (disallowed extension)". Other statuses end with just a trailing space.
        /// </summary>
        private string GetAttachmentErrorText(Attachment attachment)
        {

            string fileName = System.IO.Path.GetFileName(attachment.GetPath());

            string errorText;
            switch (attachment.ValidationStatus)
            {
                case Attachment.ValidationStatuses.DisallowedExtension:
                    errorText = "(disallowed extension)"; break;
                case Attachment.ValidationStatuses.FileSizeTooBig:
                    errorText = "(file size > 20MB)"; break;
                case Attachment.ValidationStatuses.FileDoesNotExist:
                    errorText = "(file does not exist)"; break;
                default:
                    errorText = ""; break;
            }

            return "\n- " + fileName + " " + errorText;
        }

        /// <summary>
        /// A single worker handles one request at a time, and while it is busy new requests wait in
        /// _attachmentsToBeProcessed.
        /// </summary>
        private void StartProcessingAttachment(ProcessedAttachment processedAttachment)
        {
            if (_attachmentWorker == null)
            {
                _attachmentWorker = new BackgroundWorker();
                _attachmentWorker.DoWork += _attachmentWorker_DoWork;
                _attachmentWorker.RunWorkerCompleted += _attachmentWorker_RunWorkerCompleted;
            }

            if (_attachmentWorker.IsBusy)
            {
                _attachmentsToBeProcessed.Enqueue(processedAttachment);
                return;
            }

            _attachmentWorker.RunWorkerAsync(processedAttachment);
        }

        /// <summary>
        /// Runs on a worker thread. It stores the copy, then validates it; a rejected copy is
        /// deleted with its GUID folder. The source is deleted only for an accepted copy whose
        /// request asked for that.
        /// </summary>
        private void _attachmentWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            ProcessedAttachment processedAttachment = e.Argument as ProcessedAttachment;
            if (processedAttachment == null)
                return;

            // The source is copied and goes only once the stored copy is accepted: a rejected file stays
            // where it was, and its stored copy is deleted.
            string sourcePath = processedAttachment.Attachment.GetPath();
            // Three arguments select the public copy overload, so transcode and validateEncription
            // are true and deleteSource is false. sourcePath is read first because the copy points
            // the attachment at the new file.
            bool success = CopyAttachmentToAttachmentDirectory(processedAttachment.Attachment, true, true);

            if (success)
            {
                success = ValidateAttachment(processedAttachment.Attachment);
                if (!success)
                {
                    DeleteAttachment(processedAttachment.Attachment);
                }
                else if (processedAttachment.DeleteAttachmentSource)
                {
                    // A failed source deletion is only logged, and the attachment still counts as
                    // accepted.
                    try { FilesClass.Delete(sourcePath); } catch (Exception exception) { _logger.Error(exception, "Error deleting attachment source [" + sourcePath + "]."); }
                }
            }
            processedAttachment.Success = success;

            e.Result = processedAttachment;
        }

        /// <summary>
        /// Reports the finished request, then starts the next queued one. A null result returns
        /// before the queue is checked.
        /// </summary>
        private void _attachmentWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            ProcessedAttachment processedAttachment = e.Result as ProcessedAttachment;
            if (processedAttachment == null)
                return;

            OnProcessedAttachment(processedAttachment);

            if (_attachmentsToBeProcessed.Count > 0)
            {
                ProcessedAttachment nextProcessedAttachment = _attachmentsToBeProcessed.Dequeue();
                StartProcessingAttachment(nextProcessedAttachment);
            }
        }

        /// <summary>
        /// One add request and its outcome; the worker fills in Success.
        /// </summary>
        private class ProcessedAttachment
        {
            public IAttachmentCallback Callback { get; set; }
            public Attachment Attachment { get; set; }
            public bool DeleteAttachmentSource { get; set; }
            public bool Success { get; set; }
        }

        #endregion
    }

    /// <summary>
    /// Tracks one decrypted copy for cleanup. It is matched by Attachment reference, or by
    /// ProcessId after a launch (0 until then), and aged by DecryptionTime, which uses local time
    /// like the timer's cutoff.
    /// </summary>
    class DecryptedFile
    {
        public Attachment Attachment { get; set; }
        public DateTime DecryptionTime { get; set; }
        public int ProcessId { get; set; }

        public DecryptedFile(Attachment attachment)
        {
            Attachment = attachment;
            DecryptionTime = DateTime.Now;
        }
    }
}
