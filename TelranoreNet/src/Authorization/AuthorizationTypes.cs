/*
 * Holds the small types the login flow passes around: a callback target run with a
 * LoginCallbackType, login status values, status colors and types, and a native input-time struct.
 */
namespace Telranor.eNet.Authorization
{
    public interface ILoginCallbackTarget
    {
        void Execute(LoginCallbackType loginCallbackType);
    }

    /// <summary>
    /// Mirrors the Win32 LASTINPUTINFO layout: cbSize must be set to the struct's size before
    /// GetLastInputInfo is called, and dwTime receives a tick count in milliseconds.
    /// </summary>
    internal struct LASTINPUTINFO
    {
        public uint cbSize;
        public uint dwTime;
    }

    public enum LoginCallbackType
    {
        Default,
        DeleteMessage,
        ShowCreateMessageWindow,
        SelectCasesTab,
        SelectMessagesTab,
        ShowQuickMessageMenu,
        ClickCreateCaseButton,
        ShowVideoCallContactMenu,
        ShowAudioCallContactMenu,
        ShowConferenceCallContactMenu
    }

    public enum LoginStatus
    {
        NotLoggedIn,
        LoggingIn,
        ErrorLoggingIn,
        ErrorLoggingInDueToNoParent,
        ErrorLoggingInDueToChildNotBelongingToParent,
        LoggedIn,
        NotApplicable,
        ErrorConnectingToJalnoDex,
        AuthenticationWasCancelled,
        DynamicError,
        ErrorLoggingInWithOrganization,
        // The names that AuthService gives the two outcomes of a failed server login.
        InvalidLoginCredentialsResponse = ErrorLoggingIn,
        ServerErrorMessageResponse = DynamicError
    }

    public enum StatusColor
    {
        Gray,
        Green,
        Orange,
        Red
    }

    public enum StatusType
    {
        LoggedInUser,
        LoggedInDevice
    }
}
