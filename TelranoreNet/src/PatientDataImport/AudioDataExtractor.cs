/*
 * Transcribes a local audio file to English text with AWS Transcribe. The file is uploaded to an
 * S3 bucket under a unique key, and a batch transcription job is started on that S3 URI. The job
 * is polled once a second until it completes, fails or runs past the time limit. The transcript
 * JSON the job produces is then downloaded and reduced to its first transcript string, and the
 * uploaded object is deleted whether or not the job succeeded.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Amazon;
using Amazon.Runtime;
using Amazon.S3;
using Amazon.S3.Transfer;
using Amazon.TranscribeService;
using Amazon.TranscribeService.Model;
using Newtonsoft.Json;
using NLog;

namespace Telranor.eNet.PatientDataImport
{
    public class AudioDataExtractor : IAudioDataExtractor
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        private readonly IAmazonTranscribeService _transcribeClient;
        private readonly IAmazonS3 _s3;
        private readonly string _bucketName;

        /// <summary>
        /// The limit is measured from just after the job is started, not from the upload.
        /// </summary>
        private const int MAX_COMPLETION_WAIT_MINUTES = 15; // Maximum time to wait for a transcription job to complete, in minutes

        /// <summary>
        /// Both clients share the given credentials and region, and the bucket name is fixed here.
        /// </summary>
        public AudioDataExtractor(AWSCredentials credentials, RegionEndpoint regionEndpoint)
        {
            _transcribeClient = new AmazonTranscribeServiceClient(credentials, regionEndpoint);
            _s3 = new AmazonS3Client(credentials, regionEndpoint);
            _bucketName = "gd-textract";
        }

        /// <summary>
        /// Argument errors, a missing file and upload failures are thrown to the caller; after a
        /// successful upload, every later error, timeout or failed job is logged and returned as
        /// null.
        /// </summary>
        public async Task<Transcription> Transcribe(string audioFilePath)
        {
            if (string.IsNullOrWhiteSpace(audioFilePath))
                throw new ArgumentException("File path must be provided.", nameof(audioFilePath));

            if (!File.Exists(audioFilePath))
                throw new FileNotFoundException("File not found.", audioFilePath);

            // A fresh GUID on each call keeps two uploads of files with the same name, such as two
            // copies of note.wav, from overwriting each other.
            var key = $"temp/audio/{Guid.NewGuid()}/{Path.GetFileName(audioFilePath)}";
            using (var fileTransferUtility = new TransferUtility(_s3))
            {
                await fileTransferUtility.UploadAsync(audioFilePath, _bucketName, key);
            }

            // The try starts only after the upload, so the finally block deletes the S3 object
            // only once it has been created.
            try
            {
                // Combining the UTC second with a GUID keeps the name unique even when several
                // jobs start within the same second, and the same name is used for polling.
                var jobName = $"Transcribe_{DateTime.UtcNow:yyyyMMddHHmmss}_{Guid.NewGuid()}";
                // The media format is the file extension lower-cased without its dot, so
                // Interview.WAV is sent as wav.
                var request = new StartTranscriptionJobRequest
                {
                    TranscriptionJobName = jobName,
                    Media = new Media { MediaFileUri = $"s3://{_bucketName}/{key}" },
                    LanguageCode = LanguageCode.EnUS,
                    MediaFormat = Path.GetExtension(audioFilePath).TrimStart('.').ToLowerInvariant()
                };

                await _transcribeClient.StartTranscriptionJobAsync(request);

                var startTime = DateTime.UtcNow;
                TranscriptionJob job;
                while (true)
                {
                    if ((DateTime.UtcNow - startTime) > TimeSpan.FromMinutes(MAX_COMPLETION_WAIT_MINUTES))
                        throw new TimeoutException($"Transcription job did not complete within {MAX_COMPLETION_WAIT_MINUTES} minutes");

                    var getRequest = new GetTranscriptionJobRequest { TranscriptionJobName = jobName };
                    var response = await _transcribeClient.GetTranscriptionJobAsync(getRequest);
                    job = response.TranscriptionJob;
                    if (job.TranscriptionJobStatus == TranscriptionJobStatus.COMPLETED)
                        break;
                    else if (job.TranscriptionJobStatus == TranscriptionJobStatus.FAILED)
                        throw new Exception("Transcription job failed: " + job.FailureReason);

                    await Task.Delay(1000);
                }

                using (var httpClient = new HttpClient())
                {
                    // The transcript location comes from the completed job, and only the first
                    // transcript's text is kept; missing parts of the JSON give an empty string,
                    // while an empty transcript list throws and ends in the catch.
                    var jsonContent = await httpClient.GetStringAsync(job.Transcript.TranscriptFileUri);
                    var transcriptResult = JsonConvert.DeserializeObject<TranscriptResult>(jsonContent);

                    var result = new Transcription
                    {
                        Text = transcriptResult?.Results?.Transcripts?[0]?.Transcript ?? string.Empty
                    };

                    _logger.Info("Transcription completed. Text: " + result.Text);
                    return result;
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Error transcribing audio file.");
                return null;
            }
            finally
            {
                // Cleanup temporary file.
                await _s3.DeleteObjectAsync(_bucketName, key);
            }
        }

        // This helper class is used to deserialize the transcript JSON.
        private class TranscriptResult
        {
            /// <summary>
            /// Json.NET binds these properties to the transcript JSON's keys without regard to
            /// case.
            /// </summary>
            public ResultsContainer Results { get; set; }

            public class ResultsContainer
            {
                public System.Collections.Generic.List<TranscriptItem> Transcripts { get; set; }
                public System.Collections.Generic.List<ItemResult> Items { get; set; }
            }

            public class TranscriptItem
            {
                public string Transcript { get; set; }
            }

            public class ItemResult
            {
                public float? Confidence { get; set; }
            }
        }
    }
}
