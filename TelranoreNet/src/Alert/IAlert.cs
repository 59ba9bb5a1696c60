/*
 * Declares the contract for an alert item, together with two enums. AlertType classifies the
 * alert, and DismissReason records why it went away and is the argument each Dismiss call carries.
 */
using System;
using Telranor.eNet.Messenger;

namespace Telranor.eNet.Alert
{
    public enum AlertType
    {
        /// <summary>
        /// Undefined is zero, so a default or unset AlertType reads as Undefined.
        /// </summary>
        Undefined,
        IncomingMessage,
        UnacknowledgedMessage,
        AmbulanceArrived,
        IncomingCase,
        CaseNotification
    }

    public enum DismissReason
    {
        Undefined,
        ItemDismissed,
        ItemOpened,
        ItemDeleted,
        ItemAcknowledged,
        RemoteDismissal
    }

    public interface IAlert
    {
        AlertType Type { get; set; }
        Priorities Priority { get; set; }
        string From { get; set; }
        DateTime CreatedTime { get; set; }
        string Info { get; set; }
        SoundInfo SoundInfo { get; }
        string ItemId { get; }
        void Open();
        void Dismiss(DismissReason reason);
        void Snooze(bool isRemoteSnooze);
    }
}
