/*
 * Wraps a messenger Message as an alert. The constructor copies the message's priority, sender,
 * creation time and subject into the base alert's display fields. Open first asks the auth service
 * to show a login window, passing a LoginCallback that points back at this alert. When that
 * callback fires, Execute runs Open again; if no login window was needed, the read window opens
 * directly.
 */
using Telranor.eNet.Authorization;
using Telranor.eNet.Messenger;

namespace Telranor.eNet.Alert
{
    public abstract class MessageAlert : AlertBase, ILoginCallbackTarget
    {
        private readonly IMessageListControl _messageListControl;

        protected readonly Message _message;

        /// <summary>
        /// The item id is the message's group id, while IsAssociatedWithMessage matches on
        /// transaction id instead.
        /// </summary>
        public override string ItemId => _message.GroupId;

        protected MessageAlert(AuthService authService, SoundInfo soundInfo, IMessageListControl messageListControl, Message message) : base(authService, soundInfo)
        {
            _messageListControl = messageListControl;
            _message = message;

            // A null message leaves Priority, From, CreatedTime and Info at whatever the base
            // alert holds.
            if (_message == null)
            {
                return;
            }

            Priority = _message.Priority;
            From = _message.ToFrom;
            CreatedTime = _message.CreatedTime;
            Info = _message.Subject;
        }

        public override void Open()
        {
            base.Open();

            var isLoginWindowShown = AuthService.ShowLoginWindowIfStandardOrChildAccountNotLoggedIn(new LoginCallback(this, LoginCallbackType.Default));

            // A shown login window defers the read window until the callback runs Open again.
            if (!isLoginWindowShown)
            {
                _messageListControl.ShowReadMessageWindow(_message);
            }
        }

        public bool IsAssociatedWithMessage(Message message)
        {
            return _message.TransactionId == message.TransactionId;
        }

        #region ILoginCallbackTarget Members

        void ILoginCallbackTarget.Execute(LoginCallbackType loginCallbackType)
        {
            Open();
        }

        #endregion ILoginCallbackTarget Members
    }
}
