/*
 * Lists the three jobs an SSO web view window can be opened for.
 */
namespace Telranor.eNet.Authorization.SSO
{
    public enum SsoWebViewWindowType
    {
        Login,
        Logout,
        DeleteAllCookies
    }
}
