/*
 * Collects the messenger's shared enums and three delegate types for message, message info and
 * attachment events.
 */
namespace Telranor.eNet.Messenger
{
    public enum AddMessageReasons
    {
        /// <summary>
        /// Unlike most enums here, the zero value is a real reason, Sending, so an unset field
        /// cannot be told apart from one set to Sending.
        /// </summary>
        Sending,
        Receiving
    }

    public enum AlarmTypes
    {
        None,
        Silent,
        Audible
    }

    public enum Directions
    {
        Undefined,
        Incoming,
        Outgoing
    }

    public enum FlagUpdateReasons
    {
        /// <summary>
        /// UpdatingDatabase is zero, so an unset reason reads as that member.
        /// </summary>
        UpdatingDatabase,
        SendingMessage,
        ReceivingMessage,
        ReceivedMessageStatus,
        ServerUpdatedFlag
    }

    public enum JalnoDexErrors
    {
        Undefined,
        ErrorInitializingSdk,
        CannotReachServer,
        InvalidCredentials,
        InvalidPassword,
        InvalidUsername,
        UserLockedOut,
        InvalidHandle,
        InvalidLogin,
        WrongTime,
        CommunicationError,
        RefreshTokenError,
        UnExpectedError
    }

    public enum LoginType
    {
        Undefined,
        Standard,
        Parent,
        Child
    }

    public delegate void MessageEventHandler(Message message);

    public delegate void MessageInfoEventHandler(MessageInfo messageInfo);

    public delegate void OnAddedAttachmentHandler(Attachment attachment, CreateMessageWindow window, bool success);

    /// <summary>
    /// Declared in ascending order, so comparing values with &lt; or &gt; ranks Low below Medium
    /// below High, with Undefined lowest.
    /// </summary>
    public enum Priorities
    {
        Undefined,
        Low,
        Medium,
        High
    }

    public enum ServerType
    {
        Undefined,
        Production,
        Staging,
        Development,
        Primary,
        Secondary,
        Localhost,
        Local
    }

    public enum TransactionTypes
    {
        Undefined,
        Text,
        File,
        Sms,
        Mms
    }
}
