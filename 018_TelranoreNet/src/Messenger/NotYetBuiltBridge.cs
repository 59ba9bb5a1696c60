// Build scaffolding, not part of the program (like the root NotYetBuiltBridge.cs): the built
// Messenger files use a few members of files that are still `not yet built`. Those members stand
// here as exact copies of their declarations in the files named below; when such a file is built,
// its copy here is deleted, and with the last of them this file.
using Path = Delimon.Win32.IO.Path;

namespace Telranor.eNet.Messenger
{
    // Copies of members of AttachmentManager.cs (waits for MessageService, Workflow and the
    // audio window), used by Attachment.
    public class AttachmentManager
    {
        private const string ENCRYPTION_PREFIX = "enc_";

        public static bool IsFileEncrypted(string path, bool validateEncription = false)
        {
            if (path == null)
                return false;

            return Path.GetFileName(path).StartsWith(ENCRYPTION_PREFIX) && (!validateEncription || Telranor.Utilities.Encryption.CanBeDecrypted(path, ""));
        }

        public static string GenerateDecryptedFileName(string encryptedPath)
        {
            string fileName = Path.GetFileName(encryptedPath);

            if (fileName.StartsWith(ENCRYPTION_PREFIX))
                fileName = fileName.Remove(0, ENCRYPTION_PREFIX.Length);

            return fileName;
        }
    }

    // Copies of members of MessengerTypes.cs (waits for CreateMessageWindow, which its
    // OnAddedAttachmentHandler names); AlarmTypes, Priorities and ServerType stand in the root
    // bridge.
    public enum AddMessageReasons
    {
        Sending,
        Receiving
    }

    public enum Directions
    {
        Undefined,
        Incoming,
        Outgoing
    }

    public enum FlagUpdateReasons
    {
        UpdatingDatabase,
        SendingMessage,
        ReceivingMessage,
        ReceivedMessageStatus,
        ServerUpdatedFlag
    }

    /// <summary>
    /// Undefined is 0, so an unset error reads as Undefined rather than as a real failure.
    /// </summary>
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

    public enum TransactionTypes
    {
        Undefined,
        Text,
        File,
        Sms,
        Mms
    }
}
