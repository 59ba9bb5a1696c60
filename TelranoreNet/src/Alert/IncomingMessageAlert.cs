/*
 * A message alert of type IncomingMessage; the rest of its content is handled by the MessageAlert
 * base.
 */
using Telranor.eNet.Authorization;
using Telranor.eNet.Messenger;

namespace Telranor.eNet.Alert
{
    public class IncomingMessageAlert : MessageAlert
    {
        public IncomingMessageAlert(AuthService authService, SoundInfo soundInfo, IMessageListControl messageListControl, Message message)
        :base(authService, soundInfo, messageListControl, message)
        {
            Type = AlertType.IncomingMessage;
        }
    }
}
