// Stand-in for AWSSDK.TranscribeService, which no registry serves: the batch transcription job
// types that the program uses, and a client that cannot reach the service (there is none here):
// each call fails with an AmazonServiceException, as a call to an unreachable service does.
using System.Threading;
using System.Threading.Tasks;
using Amazon.Runtime;
using Amazon.TranscribeService.Model;

namespace Amazon.TranscribeService
{
    /// <summary>
    /// String constants in this stub, as is TranscriptionJobStatus below; the SDK declares both as
    /// ConstantClass types with static readonly instances.
    /// </summary>
    public static class LanguageCode
    {
        public const string EnUS = "en-US";
    }

    public static class TranscriptionJobStatus
    {
        public const string QUEUED = "QUEUED";
        public const string IN_PROGRESS = "IN_PROGRESS";
        public const string COMPLETED = "COMPLETED";
        public const string FAILED = "FAILED";
    }

    public interface IAmazonTranscribeService : System.IDisposable
    {
        Task<StartTranscriptionJobResponse> StartTranscriptionJobAsync(StartTranscriptionJobRequest request, CancellationToken cancellationToken = default);
        Task<GetTranscriptionJobResponse> GetTranscriptionJobAsync(GetTranscriptionJobRequest request, CancellationToken cancellationToken = default);
    }

    public class AmazonTranscribeServiceClient : IAmazonTranscribeService
    {
        /// <summary>
        /// Credentials and region are ignored in this stub, unlike the SDK's client, which uses
        /// them to sign and route requests.
        /// </summary>
        public AmazonTranscribeServiceClient(AWSCredentials credentials, RegionEndpoint region)
        {
        }

        private static Task<T> Unavailable<T>() => Task.FromException<T>(new AmazonServiceException("Transcribe is not available on this machine."));

        public Task<StartTranscriptionJobResponse> StartTranscriptionJobAsync(StartTranscriptionJobRequest request, CancellationToken cancellationToken = default) => Unavailable<StartTranscriptionJobResponse>();
        public Task<GetTranscriptionJobResponse> GetTranscriptionJobAsync(GetTranscriptionJobRequest request, CancellationToken cancellationToken = default) => Unavailable<GetTranscriptionJobResponse>();

        public void Dispose()
        {
        }
    }
}

namespace Amazon.TranscribeService.Model
{
    public class Media
    {
        public string MediaFileUri { get; set; }
    }

    public class Transcript
    {
        public string TranscriptFileUri { get; set; }
    }

    public class TranscriptionJob
    {
        public string TranscriptionJobName { get; set; }
        public string TranscriptionJobStatus { get; set; }
        public string FailureReason { get; set; }
        public Transcript Transcript { get; set; }
    }

    public class StartTranscriptionJobRequest
    {
        public string TranscriptionJobName { get; set; }
        public Media Media { get; set; }
        public string LanguageCode { get; set; }
        public string MediaFormat { get; set; }
    }

    public class StartTranscriptionJobResponse : AmazonWebServiceResponse
    {
        public TranscriptionJob TranscriptionJob { get; set; }
    }

    public class GetTranscriptionJobRequest
    {
        public string TranscriptionJobName { get; set; }
    }

    public class GetTranscriptionJobResponse : AmazonWebServiceResponse
    {
        public TranscriptionJob TranscriptionJob { get; set; }
    }
}
