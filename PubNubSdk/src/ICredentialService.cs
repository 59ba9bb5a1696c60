/*
 * Contract for fetching SdkCredentials asynchronously; callers await the returned task.
 */
using System.Threading.Tasks;

namespace PubNubSdk
{
    public interface ICredentialService
    {
        Task<SdkCredentials> GetCredentials();
    }
}
