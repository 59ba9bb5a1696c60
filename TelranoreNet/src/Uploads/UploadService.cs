/*
 * Zips the app's log folder, settings folder or two SQLite databases and posts each archive to the
 * configured upload URL, either on a push message or by direct calls. A directory is copied to a
 * timestamped sibling and zipped, while loose files are first gathered into a timestamped folder
 * next to the first file. The working copy is deleted once the archive exists. UploadFile reads
 * the whole archive into memory, makes up to three attempts, and reports success only for an HTTP
 * 200 response. Every failure is logged and turned into null or false rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Telranor.eNet.Authorization;
using Telranor.Utilities;
using Microsoft.VisualBasic.Devices;
using NLog;
using PubNubSdk;
using PubNubSdk.Messages;
using RestSharp;

namespace Telranor.eNet.Uploads
{
    public class UploadService
    {
        private readonly Logger _logger = LogManager.GetCurrentClassLogger();
        private readonly AuthService _authService;
        private readonly IPubNubService _pubNubService;

        public UploadService(AuthService authService, IPubNubService pubNubService)
        {
            _authService = authService;
            _pubNubService = pubNubService;

            if (_pubNubService != null)
            {
                _pubNubService.ReceivedUploadLogsMessage += OnReceivedUploadLogsMessage;
            }
        }

        private void OnReceivedUploadLogsMessage(UploadLogsMessage message)
        {
            // Logs are always uploaded; databases and settings only when the message asks. Each
            // goes as a separate archive, and all run synchronously on the thread that raised the
            // message.
            UploadLogs();

            if (message.IncludeDatabase)
            {
                UploadDatabases();
            }

            if (message.IncludeSettings)
            {
                UploadSettings();
            }
        }

        public bool UploadLogs()
        {
            string directory = Path.Combine(Paths.GetGdAppDataDirectory(), "e-Net", "Logs");
            return ZipAndUploadDirectory(directory);
        }

        public bool UploadSettings()
        {
            string directory = Path.Combine(Paths.GetGdAppDataDirectory(), "e-Net", "Settings");
            return ZipAndUploadDirectory(directory);
        }

        public bool UploadDatabases()
        {
            var files = new List<string>()
            {
                Path.Combine(Paths.GetGdAppDataDirectory(), "e-Net", "Workflow", "Workflow.sqlite"),
                Path.Combine(Paths.GetGdAppDataDirectory(), "e-Net", "Messenger", "MessageDatabase.sqlite")
            };

            // "Databases" names the temporary folder and so the archive, e.g.
            // Databases__yyyy-MM-dd__HH-mm-ss.zip inside the Workflow folder.
            return ZipAndUploadFiles(files, "Databases");
        }

        public bool ZipAndUploadDirectory(string directory)
        {
            string filePath = ZipDirectory(directory);
            // A null path from a failed zip makes UploadFile return false without sending
            // anything.
            return UploadFile(filePath);
        }

        public bool ZipAndUploadFiles(List<string> files, string collectionName)
        {
            string filePath = ZipFiles(files, collectionName);
            return UploadFile(filePath);
        }

        private string ZipDirectory(string sourceDirectory, bool copyDirectoryBeforeZipping = true)
        {
            try
            {
                string directoryToZip = sourceDirectory;
                if (copyDirectoryBeforeZipping)
                {
                    // copying to make it unique to better handle cases where it is zipped multiple times at the same time
                    directoryToZip = $"{sourceDirectory}__{DateTime.Now:yyyy-MM-dd__HH-mm-ss}";
                    var computer = new Computer();
                    computer.FileSystem.CopyDirectory(sourceDirectory, directoryToZip);
                }

                // The archive sits next to the copied folder under the same name. The .txt
                // extension only changes the file name; the content is still a zip.
                string zipFilePath = directoryToZip + (Globals.Settings.General.UploadZippedLogFilesAsTxt ? ".txt" : ".zip");
                ZipFile.CreateFromDirectory(directoryToZip, zipFilePath);

                // Removes the copy, or the temp folder when called from ZipFiles, leaving only the
                // archive. When the folder was copied first, the source directory is untouched.
                Directory.Delete(directoryToZip, true);
                return zipFilePath;
            }
            catch (Exception e)
            {
                _logger.Error(e, "Error zipping directory: " + sourceDirectory);
                return null;
            }
        }

        private string ZipFiles(List<string> sourceFiles, string collectionName)
        {
            try
            {
                // An empty list gives null, which UploadFile treats as failure.
                if (!sourceFiles.Any())
                {
                    return null;
                }

                string tempDirectory = Path.Combine(Path.GetDirectoryName(sourceFiles.First()),
                                                    $"{collectionName}__{DateTime.Now:yyyy-MM-dd__HH-mm-ss}");
                Directory.CreateDirectory(tempDirectory);

                foreach (string file in sourceFiles)
                {
                    string tempFilePath = Path.Combine(tempDirectory,
                                                       $"{Path.GetFileNameWithoutExtension(file)}__{DateTime.Now:yyyy-MM-dd__HH-mm-ss}{Path.GetExtension(file)}");
                    // Each copy gets a timestamp suffix, e.g.
                    // Workflow__yyyy-MM-dd__HH-mm-ss.sqlite. A missing source file throws here, is
                    // logged below and ends in null.
                    File.Copy(file, tempFilePath, true);
                }

                // Copying is skipped because this temp folder belongs to this call alone and is
                // deleted after zipping.
                return ZipDirectory(tempDirectory, false);
            }
            catch (Exception e)
            {
                _logger.Error(e, "Error zipping files: " + collectionName);
                return null;
            }
        }

        private bool UploadFile(string filePath)
        {
            bool success = false;
            int maxRetries = 3;
            int retryWaitTime = 2000;

            try
            {
                if (string.IsNullOrEmpty(filePath))
                {
                    return false;
                }

                string filename = Path.GetFileName(filePath);
                // Falls back to the machine name when there is no auth service or no username.
                string username = _authService?.LoggedInStandardOrParentAccount.User.Username;
                if (string.IsNullOrEmpty(username))
                {
                    username = Environment.MachineName;
                }

                var client = new RestClient(new RestClientOptions { BaseUrl = new Uri(Globals.Settings.General.UploadUrl) });
                var request = new RestRequest($"upload_android.php?filename={filename}&device=Desktop&product=e-Bridge&username={username}&token=UPLOAD_TOKEN_PLACEHOLDER", Method.Post);
                request.AddHeader("Content-Type", "application/x-www-form-urlencoded");

                // Create body
                var body = File.ReadAllBytes(filePath);
                request.AddBody(body, ContentType.Plain);

                // Attempt to upload
                for (int attempt = 0; attempt < maxRetries; attempt++)
                {
                    try
                    {
                        var response = client.Execute(request);
                        if (response.StatusCode == HttpStatusCode.OK)
                        {
                            success = true;
                            break;
                        }
                        else
                        {
                            LogError(response, filePath);
                        }
                    }
                    catch (Exception e)
                    {
                        _logger.Error(e, "Error uploading file: " + filePath);
                    }

                    // Reached only after a failed attempt, so three failures block the thread for
                    // about six seconds of sleeping plus request time.
                    System.Threading.Thread.Sleep(retryWaitTime);
                }
            }
            catch (Exception e)
            {
                _logger.Error(e, "Error uploading file: " + filePath);
            }

            // Runs for every non-empty path, so the archive is removed whether or not the upload
            // succeeded. The early return for an empty path skips it.
            Files.Delete(filePath);
            return success;
        }

        private void LogError(RestResponse response, string filePath)
        {
            var sb = new StringBuilder();
            sb.AppendLine("Error uploading file: " + filePath);
            sb.AppendLine($"\tStatusCode: {response.StatusCode}");
            sb.AppendLine("\tContent: " + response.Content);
            sb.AppendLine("\tStatusDescription: " + response.StatusDescription);
            // Only the scheme, host and path are logged, so the request's query string and its
            // parameters stay out of the log.
            sb.AppendLine($"\tResponseUri: {response.ResponseUri?.GetLeftPart(UriPartial.Path)}");
            sb.AppendLine("\tServer: " + response.Server);
            sb.AppendLine("\tErrorMessage: " + response.ErrorMessage);
            sb.AppendLine("\tErrorException: " + response.ErrorException?.Message);
            if (response.ErrorException?.InnerException != null)
            {
                sb.AppendLine("\tInnerException: " + response.ErrorException?.InnerException.Message);
            }

            sb.AppendLine($"\tProtocolVersion: {response.Version}");
            _logger.Error(sb.ToString());
        }
    }
}
