/*
 * Declares the window side of alerting: alerts are added and removed one at a time, and
 * SetAlertManager hands it an AlertManager instance.
 */
using System;

namespace Telranor.eNet.Alert
{
    public interface IAlertWindowManager
    {
        void AddAlert(IAlert alert);
        void RemoveAlert(IAlert alert);
        void OpenAlertWindow();
        void CloseAlertWindow();
        void SetAlertManager(AlertManager alertManager);
        void SetDeviceAlertsStatus(System.Nullable<bool> areAlertsEnabled, System.Nullable<DateTime> nextAlertStatusChange = default);
    }
}
