/*
 * Serves one cached credential set to both the PubNub SDK and the map-tracking SDK, each through
 * an explicit interface method that loads credentials for the logged-in account and keeps only its
 * own section. When PubNub delivers a message asking for new credentials, the cache is dropped and
 * refilled, and the PubNub connection is torn down and rebuilt for the account's device.
 * SetPubNubService must be called with a service for that refresh to happen.
 */
using System;
using System.Threading.Tasks;
using VelnoTor;
using Telranor.eNet.Messenger;
using Telranor.eNet.Windows;
using Telranor.Utilities;
using PubNubSdk;
// ReSharper disable RedundantUsingDirective
using CredentialSdk = VelnoTor.Credentials;
using ShadowSdk = Telranor.eNet.Tracking.Mapbox;

namespace Telranor.eNet.Authorization
{
    public class CredentialService : BaseCredentialService, PubNubSdk.ICredentialService , ShadowSdk.ICredentialService
    {
        private readonly AuthService _authService;
        private IPubNubService _pubNubService;

        public CredentialService(IMidatraService midaTraService, AuthService authService)
        {
            _midaTraService = midaTraService;
            _authService = authService;
        }

        public void SetPubNubService(IPubNubService pubNubService)
        {
            _pubNubService = pubNubService;
            // set Re-subscribe ability
            if (_pubNubService != null)
            {
                _pubNubService.ReceivedUpdateCachedDataMessage += OnReceivedUpdateCachedDataMessage;
            }
        }

        private async void OnReceivedUpdateCachedDataMessage(PubNubSdk.Messages.UpdateCachedDataMessage message)
        {
            if (message.UpdatePubNubCredentials)
            {
                Messenger.Device device = _authService.LoggedInStandardOrParentAccount.Device;
                // Without a device there is no channel to reconnect to, so the message is ignored
                // and the old credentials stay cached.
                if (device == Messenger.Device.Null)
                {
                    return;
                }

                // Reset must come first, otherwise GetAllSdkCredentials would return the old
                // cached set instead of fetching anew.
                Reset();
                await GetAllSdkCredentials();
                _pubNubService?.Disconnect(true);
                ProxySettings ps = PubNubProxyHelper.GetProxySettings();
                // The connection name joins app name, environment name and device id with dots,
                // e.g. app.env.42 for device 42; proxy values are null when no proxy settings are
                // returned.
                _pubNubService?.ConnectWithRetries(new Config(device.Id, device.Facility.Id, device.OrganizationId, Globals.Settings.Messenger.GetPubNubServerChannelName(),
                                                              $"{Globals.Settings.Messenger.PubNubAppName}.{Globals.Settings.Messenger.GetPunNubEnvironmentName()}.{device.Id}",
                                                              Globals.Settings.General.PubNubPresenceTimeoutInSeconds, false, ps?.ProxyUri, ps?.ProxyCredentials));
            }
        }

        private Task<CredentialSdk.SdkCredentials> GetAllSdkCredentials()
        {
            User loggedInStandardUser = _authService.LoggedInStandardOrParentAccount?.User;
            // A null-object user yields a completed null task without touching the login service.
            if (loggedInStandardUser == User.Null)
            {
                return Task.FromResult<CredentialSdk.SdkCredentials>(null);
            }

            return GetCredentials(loggedInStandardUser?.Username, loggedInStandardUser?.Password);
        }

        async Task<PubNubSdk.SdkCredentials> PubNubSdk.ICredentialService.GetCredentials()
        {
            CredentialSdk.SdkCredentials sdkCredentials = await GetAllSdkCredentials();
            return GetPubNubCredentials(sdkCredentials);
        }

        async Task<ShadowSdk.SdkCredentials> ShadowSdk.ICredentialService.GetCredentials()
        {
            CredentialSdk.SdkCredentials sdkCredentials = await GetAllSdkCredentials();
            // Null when there are no credentials or they lack a map section.
            if (sdkCredentials?.MapBox == null)
            {
                return null;
            }

            return new ShadowSdk.SdkCredentials { AccessToken = sdkCredentials.MapBox.AccessToken };
        }
    }
}
