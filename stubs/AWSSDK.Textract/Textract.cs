// Stand-in for AWSSDK.Textract, which no registry serves: the request, response and block types
// that the program uses, and a client that cannot reach the service (there is none here): each
// call fails with an AmazonServiceException, as a call to an unreachable service does.
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Amazon.Runtime;
using Amazon.Textract.Model;

namespace Amazon.Textract
{
    /// <summary>
    /// These are plain string constants in this stub, whereas the SDK's FeatureType is a
    /// ConstantClass of static readonly instances that convert implicitly to and from string.
    /// </summary>
    public static class FeatureType
    {
        public const string FORMS = "FORMS";
        public const string QUERIES = "QUERIES";
    }

    public static class JobStatus
    {
        public const string IN_PROGRESS = "IN_PROGRESS";
        public const string SUCCEEDED = "SUCCEEDED";
        public const string FAILED = "FAILED";
        public const string PARTIAL_SUCCESS = "PARTIAL_SUCCESS";
    }

    public interface IAmazonTextract : System.IDisposable
    {
        Task<AnalyzeDocumentResponse> AnalyzeDocumentAsync(AnalyzeDocumentRequest request, CancellationToken cancellationToken = default);
        Task<StartDocumentAnalysisResponse> StartDocumentAnalysisAsync(StartDocumentAnalysisRequest request, CancellationToken cancellationToken = default);
        Task<GetDocumentAnalysisResponse> GetDocumentAnalysisAsync(GetDocumentAnalysisRequest request, CancellationToken cancellationToken = default);
    }

    public class AmazonTextractClient : IAmazonTextract
    {
        /// <summary>
        /// Credentials and region are ignored in this stub; the SDK's client uses them to sign
        /// requests and pick the service endpoint.
        /// </summary>
        public AmazonTextractClient(AWSCredentials credentials, RegionEndpoint region)
        {
        }

        private static Task<T> Unavailable<T>() => Task.FromException<T>(new AmazonServiceException("Textract is not available on this machine."));

        public Task<AnalyzeDocumentResponse> AnalyzeDocumentAsync(AnalyzeDocumentRequest request, CancellationToken cancellationToken = default) => Unavailable<AnalyzeDocumentResponse>();
        public Task<StartDocumentAnalysisResponse> StartDocumentAnalysisAsync(StartDocumentAnalysisRequest request, CancellationToken cancellationToken = default) => Unavailable<StartDocumentAnalysisResponse>();
        public Task<GetDocumentAnalysisResponse> GetDocumentAnalysisAsync(GetDocumentAnalysisRequest request, CancellationToken cancellationToken = default) => Unavailable<GetDocumentAnalysisResponse>();

        /// <summary>
        /// Empty in this stub; the SDK's client disposes its underlying HTTP resources here.
        /// </summary>
        public void Dispose()
        {
        }
    }
}

namespace Amazon.Textract.Model
{
    public class Document
    {
        public MemoryStream Bytes { get; set; }
        public S3Object S3Object { get; set; }
    }

    public class S3Object
    {
        public string Bucket { get; set; }
        public string Name { get; set; }
    }

    public class DocumentLocation
    {
        public S3Object S3Object { get; set; }
    }

    public class Query
    {
        public string Text { get; set; }
        public string Alias { get; set; }
    }

    public class QueriesConfig
    {
        public List<Query> Queries { get; set; } = new List<Query>();
    }

    public class Relationship
    {
        public string Type { get; set; }
        public List<string> Ids { get; set; } = new List<string>();
    }

    public class Block
    {
        public string Id { get; set; }
        /// <summary>
        /// A string in this stub; the SDK types BlockType as its own ConstantClass.
        /// </summary>
        public string BlockType { get; set; }
        public string Text { get; set; }
        public float? Confidence { get; set; }
        public int? Page { get; set; }
        public string SelectionStatus { get; set; }
        public List<string> EntityTypes { get; set; } = new List<string>();
        public List<Relationship> Relationships { get; set; } = new List<Relationship>();
        public Query Query { get; set; }
    }

    public class AnalyzeDocumentRequest
    {
        public Document Document { get; set; }
        public List<string> FeatureTypes { get; set; } = new List<string>();
        public QueriesConfig QueriesConfig { get; set; }
    }

    public class AnalyzeDocumentResponse : AmazonWebServiceResponse
    {
        public List<Block> Blocks { get; set; } = new List<Block>();
    }

    public class StartDocumentAnalysisRequest
    {
        public DocumentLocation DocumentLocation { get; set; }
        public List<string> FeatureTypes { get; set; } = new List<string>();
        public QueriesConfig QueriesConfig { get; set; }
    }

    public class StartDocumentAnalysisResponse : AmazonWebServiceResponse
    {
        public string JobId { get; set; }
    }

    public class GetDocumentAnalysisRequest
    {
        public string JobId { get; set; }
        public string NextToken { get; set; }
    }

    public class GetDocumentAnalysisResponse : AmazonWebServiceResponse
    {
        public string JobStatus { get; set; }
        public string StatusMessage { get; set; }
        public string NextToken { get; set; }
        public List<Block> Blocks { get; set; } = new List<Block>();
    }
}
