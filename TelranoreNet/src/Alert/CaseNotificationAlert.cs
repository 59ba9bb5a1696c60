/*
 * A case alert built from a NotificationEvent, whose control name becomes the scroll target when
 * the case is opened.
 */
using Telranor.eNet.Authorization;
using Telranor.eNet.Messenger;
using Telranor.eNet.Workflow;
using Telranor.eNet.Workflow.Database.Entities;

namespace Telranor.eNet.Alert
{
    class CaseNotificationAlert : CaseAlert
    {
        private readonly NotificationEvent _notificationEvent;

        public CaseNotificationAlert(AuthService authService, SoundInfo soundInfo, ICaseListControl caseListControl, IMessageListControl messageListControl, NotificationEvent notificationEvent)
        :base(authService, soundInfo, caseListControl, notificationEvent.Case, notificationEvent.ControlName)
        {
            Type = AlertType.CaseNotification;
            _notificationEvent = notificationEvent;
            var device = messageListControl.GetDeviceById(notificationEvent.CreatedByDeviceId);
            // The sender is the device's alias when the device id resolves, otherwise the event's
            // CreatedBy, shown for example as "alias (Case #12)".
            var messageAuthor = device == null ? notificationEvent.CreatedBy : device.Alias;
            // Replaces the case creation time set by the base with the event's own time.
            CreatedTime = _notificationEvent?.CreatedTime.ToLocalTime() ?? System.DateTime.Now;
            From = $"{messageAuthor} (Case #{notificationEvent.Case?.SequenceNumber})";
            Info = _notificationEvent.Text;
        }
    }
}
