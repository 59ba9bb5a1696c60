/*
 * Message alert that sets its type to UnacknowledgedMessage and prefixes the subject in Info with
 * "Unacknowledged Message - ".
 */
using Telranor.eNet.Authorization;
using Telranor.eNet.Messenger;

namespace Telranor.eNet.Alert
{
    public class UnacknowledgedMessageAlert : MessageAlert
    {
        public UnacknowledgedMessageAlert(AuthService authService, SoundInfo soundInfo, IMessageListControl messageListControl, Message message) : base(authService, soundInfo, messageListControl, message)
        {
            Type = AlertType.UnacknowledgedMessage;
            // This runs after the base constructor, replacing the plain subject it stored in Info.
            Info = "Unacknowledged Message - " + _message.Subject;
        }
    }
}
