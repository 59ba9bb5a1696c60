/*
 * Gives the PubNub SDK credentials for the first saved user that remembers its password, using
 * that user's stored name and password. With no such user the name is null, so the base returns
 * null unless credentials are already cached.
 */
using System.Threading.Tasks;
using VelnoTor;
using Telranor.eNet.Messenger;
using Telranor.eNet.Windows;
using Telranor.Utilities;
using PubNubSdk;
// ReSharper disable RedundantUsingDirective
using CredentialSdk = VelnoTor.Credentials;

namespace Telranor.eNet.Authorization
{
    public class DashboardCredentialService : BaseCredentialService, PubNubSdk.ICredentialService
    {
        public DashboardCredentialService(IMidatraService midaTraService)
        {
            _midaTraService = midaTraService;
        }
        
        public async Task<PubNubSdk.SdkCredentials> GetCredentials()
        {
            User loggedInStandardUser = Globals.UserSettings.Users.Find(u => u.RememberPassword);
            CredentialSdk.SdkCredentials sdkCredentials  = await GetCredentials(loggedInStandardUser?.Username, loggedInStandardUser?.Password);
            return GetPubNubCredentials(sdkCredentials);
        }
    }
}
