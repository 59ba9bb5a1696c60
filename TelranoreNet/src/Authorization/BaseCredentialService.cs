/*
 * Fetches SDK credentials once per login and caches them until Reset is called. GetCredentials
 * logs in only when no device has been assigned yet, then asks the service for the credentials and
 * stores them. Subclasses set the service field and reshape the cached result for each SDK.
 */
using System.Threading.Tasks;
using VelnoTor;
using VelnoTor.Credentials;
using Telranor.Utilities;
using MidatraSdk = VelnoTor.Credentials;
using ShadowSdk = Telranor.eNet.Tracking.Mapbox;

namespace Telranor.eNet.Authorization
{
    public abstract class BaseCredentialService
    {
        protected IMidatraService _midaTraService;
        SdkCredentials _sdkCredentials;

        public void Reset()
        {
            _sdkCredentials = null;
        }

        public async Task<SdkCredentials> GetCredentials(string username, string password)
        {
            // A cached value wins over the arguments, so a different username only takes effect
            // after Reset.
            if (_sdkCredentials != null)
            {
                return _sdkCredentials;
            }

            if (string.IsNullOrWhiteSpace(username))
            {
                return null;
            }

            // login as user
            if (_midaTraService.AuthenticateResponse == null || _midaTraService.AuthenticateResponse.DeviceId == 0)
            {
                // Runs only when there is no response or its DeviceId is 0; a failed login returns
                // null and leaves the cache empty.
                if (!await _midaTraService.Authenticate(username, password, "", true))
                {
                    return null;
                }
            }

            _sdkCredentials = await _midaTraService.GetSdkCredentials();
            return _sdkCredentials;
        }

        protected PubNubSdk.SdkCredentials GetPubNubCredentials(SdkCredentials sdkCredentials)
        {
            if (sdkCredentials?.PubNub == null)
            {
                return null;
            }

            return new PubNubSdk.SdkCredentials()
                   {
                       SdkPublishKey = sdkCredentials.PubNub.SdkPublishKey,
                       SdkSubscribeKey = sdkCredentials.PubNub.SdkSubscribeKey,
                       SdkSecret = sdkCredentials.PubNub.SdkSecret,
                       IsNewKeySet = sdkCredentials.PubNub.IsNewKeySet,
                       IsV1Fcm = sdkCredentials.PubNub.IsV1Fcm
                   };
        }

    }
}
