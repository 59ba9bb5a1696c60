// Stand-in for AWSSDK.BedrockRuntime, which no registry serves: the model invocation types that
// the program uses, and a client that cannot reach the service (there is none here): each call
// fails with an AmazonServiceException, as a call to an unreachable service does.
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Amazon.BedrockRuntime.Model;
using Amazon.Runtime;

namespace Amazon.BedrockRuntime
{
    public class AmazonBedrockRuntimeClient : System.IDisposable
    {
        public AmazonBedrockRuntimeClient(AWSCredentials credentials, RegionEndpoint region)
        {
        }

        public Task<InvokeModelResponse> InvokeModelAsync(InvokeModelRequest request, CancellationToken cancellationToken = default)
        {
            return Task.FromException<InvokeModelResponse>(new AmazonServiceException("Bedrock is not available on this machine."));
        }

        public void Dispose()
        {
        }
    }
}

namespace Amazon.BedrockRuntime.Model
{
    public class InvokeModelRequest
    {
        public string ModelId { get; set; }
        public MemoryStream Body { get; set; }
        public string ContentType { get; set; }
        public string Accept { get; set; }
    }

    public class InvokeModelResponse : AmazonWebServiceResponse
    {
        public MemoryStream Body { get; set; }
        public string ContentType { get; set; }
    }
}
