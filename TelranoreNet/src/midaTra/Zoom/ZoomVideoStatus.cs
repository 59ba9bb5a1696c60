/*
 * Connection states reported through StatusChanged: Initialized through Disconnected track
 * progress, and the remaining values name the setup step that failed or a lost service link.
 */
using DALVOBEX;

namespace Telranor.eNet.midaTra.Zoom
{
    public enum ZoomVideoStatus
    {
        Unknown,
        Initialized,
        Ready,
        Connecting,
        Connected,
        Disconnected,
        CannotInitializeIxvoFen,
        CannotAuthenticateWithMidatraService,
        CannotObtainSdkCredentials,
        CannotAuthorizeIxvoFen,
        CannotObtainZoomAccessTokens,
        DisconnectedFromPubNubService

    }
}
