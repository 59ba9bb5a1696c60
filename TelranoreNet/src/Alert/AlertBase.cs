/*
 * Base for alerts that holds alert details (type, priority, sender, creation time, info text) and
 * routes user actions to the SoundInfo given at construction. Open, Dismiss and Snooze only
 * forward to SoundInfo, so they change the alert's sound state.
 */
using Telranor.eNet.Authorization;

namespace Telranor.eNet.Alert
{
    public abstract class AlertBase : IAlert
    {
        public AlertType Type { get; set; }
        public Messenger.Priorities Priority { get; set;}
        public string From { get; set; }
        public virtual string ItemId { get; }
        public System.DateTime CreatedTime { get; set; }
        public SoundInfo SoundInfo { get; }
        public string Info { get; set; }
        protected AuthService AuthService { get; }

        protected AlertBase(AuthService authService, SoundInfo soundInfo)
        {
            AuthService = authService;
            SoundInfo = soundInfo;
        }

        /// <summary>
        /// Opening an alert counts as dismissing its sound, with reason ItemOpened.
        /// </summary>
        public virtual void Open()
        {
            SoundInfo.Dismiss(DismissReason.ItemOpened);
        }

        public void Dismiss(DismissReason reason)
        {
            SoundInfo.Dismiss(reason);
        }

        public void Snooze(bool isRemoteSnooze)
        {
            SoundInfo.Snooze(isRemoteSnooze);
        }
    }
}
