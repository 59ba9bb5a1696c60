/*
 * Turns a parsed "sendNotification" JSON block into a NotificationEvent for the current case.
 * ToCaseEvent evaluates the text expression and collects destination device ids from the device
 * infos, or uses a single device passed in. Collected ids are filtered through ShouldBeNotified's
 * linked-alarm and role rules, and the logged-in account's own device is dropped unless
 * self-notifications are allowed. Reminder settings are copied on. The result is null when the
 * notification is hidden, or when a Send subtype ends up with no destinations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telranor.eNet.Messenger.Devices;
using Telranor.eNet.Workflow.Acknowledge;
using Telranor.eNet.Workflow.CaseNaming;
using Telranor.eNet.Workflow.Controls.Devices;
using Telranor.eNet.Workflow.Controls.Expressions;
using Telranor.eNet.Workflow.Database.Entities;
using Telranor.eNet.Workflow.Enums;
using Telranor.eNet.Workflow.Service;
using Newtonsoft.Json.Linq;
using Device = Telranor.eNet.Messenger.Device;
using Task = System.Threading.Tasks.Task;

namespace Telranor.eNet.Workflow.Controls
{
    public class SendNotification
    {
        private readonly TemplateControl _templateControl;

        public string SubType { get; set; }
        public bool Default { get; set; }
        public string Text { get; set; }
        public List<DeviceInfo> DeviceInfos { get; set; }
        public List<Role> Roles { get; set; }
        public string SoundName { get; set; }
        public string AcknowledgeRequest { get; set; }
        public VisibilityInfo VisibilityInfo { get; set; }
        public bool IsCriticalAlert { get; set; }
        public Reminder Reminder { get; set; }

        /// <summary>
        /// Reads a single object token; a missing subType becomes "Send" and a missing default
        /// becomes true.
        /// </summary>
        public static SendNotification FromJsonArray(JToken sendNotificationToken, TemplateControl templateControl)
        {
            if (sendNotificationToken == null)
            {
                return null;
            }
            var sendNotification = new SendNotification(templateControl)
            {
                SubType = sendNotificationToken.ParseString("subType") ?? "Send",
                Text = sendNotificationToken.ParseString("text"),
                SoundName = sendNotificationToken.ParseString("soundName"),
                DeviceInfos = sendNotificationToken.ParseArray("devices", DeviceInfo.FromJson, templateControl),
                Default = sendNotificationToken.ParseNullableBool("default") ?? true,
                Roles = sendNotificationToken.ParseArray("roles", token => Role.FromJson(token, templateControl)),
                AcknowledgeRequest = sendNotificationToken.ParseString("acknowledgeRequest"),
                VisibilityInfo = VisibilityInfo.FromJson(sendNotificationToken, templateControl),
                IsCriticalAlert = sendNotificationToken.ParseBool("isCriticalAlert"),
                Reminder = Reminder.FromJson(sendNotificationToken["reminder"])
            };
            return sendNotification;
        }

        public static SendNotification FromJson(JToken parent, TemplateControl templateControl)
        {
            // Yields null when parent is null or has no "sendNotification" key, because
            // FromJsonArray returns null for a null token.
            var sendNotificationToken = parent?["sendNotification"];
            return FromJsonArray(sendNotificationToken, templateControl);
        }

        public SendNotification(TemplateControl templateControl)
        {
            _templateControl = templateControl;
        }

        /// <summary>
        /// A non-null text replaces the evaluated Text expression, and a destinationDeviceId
        /// replaces the device lookup and role filtering entirely.
        /// </summary>
        public CaseEvent ToCaseEvent(string sourceControlName, string text = null, int? destinationDeviceId = null, bool allowSelfNotifications = false, PendingOutgoingRequest request = null) 
        {
            // Only an explicit false hides the notification; with no VisibilityInfo it always goes
            // ahead.
            if (VisibilityInfo?.IsVisible(false) == false)
            {
                return null;
            }
            var expressionParser = new ExpressionParser(Text, _templateControl.CaseType, _templateControl);
            var caseEvent = new NotificationEvent
            {
                SubTypeId = EventSubType.NameToId(SubType),
                Text = text ?? expressionParser.GetValue(),
                ControlName = sourceControlName,
                SoundName = SoundName,
                AcknowledgeRequest = AcknowledgeRequest,
                IsCriticalAlert = IsCriticalAlert
            };
            if (destinationDeviceId == null)
            {
                foreach (var deviceInfo in DeviceInfos)
                {
                    // Device ids are resolved per device info with the acknowledge request, then
                    // each one is checked against the linked-alarm and role rules before being
                    // added.
                    foreach (var deviceId in deviceInfo.GetDeviceIds(AcknowledgeRequest))
                    {
                        if (ShouldBeNotified(deviceId))
                        {
                            caseEvent.Destinations.Add(new NotificationEventDestination
                            {
                                DeviceId = deviceId,
                            });
                        }
                    }
                }
            }
            else
            {
                // An explicit destination skips ShouldBeNotified, but it is still subject to the
                // self-notification removal below.
                caseEvent.Destinations.Add(new NotificationEventDestination
                {
                    DeviceId = destinationDeviceId.Value,
                });
            }

            if (allowSelfNotifications == false)
            {
                caseEvent.Destinations.RemoveAll(d => d.DeviceId == _templateControl.AuthService.LoggedInStandardOrParentAccount.Device.Id);
            }

            // Only the Send subtype is dropped for having no destinations; other subtypes are
            // returned even with an empty list.
            if (caseEvent.SubTypeId == EventSubTypeId.Send && caseEvent.Destinations.Count == 0)
            {
                return null;
            }

            if (Reminder != null)
            {
                // The reminder text is evaluated now, when the event is created, from the case's
                // current values.
                var reminderExpressionParser = new ExpressionParser(Reminder.Text, _templateControl.CaseType, _templateControl);
                caseEvent.ReminderIntervalInMinutes = Reminder.IntervalInMinutes;
                caseEvent.ReminderIntervalMultiplier = Reminder.IntervalMultiplier;
                caseEvent.ReminderMaxCount = Reminder.MaxCount;
                caseEvent.ReminderText = reminderExpressionParser.GetValue();
                caseEvent.ReminderSoundName = Reminder.SoundName;
                caseEvent.ReminderIsCriticalAlert = Reminder.IsCriticalAlert;
            }
            return caseEvent;
        }

        /// <summary>
        /// When linked-alarm suppression is enabled, devices in the server's linked alert list are
        /// always excluded first. Role rules follow: Default true requires every device role to
        /// notify, and Default false needs any one. Example: Default true, device roles Nurse and
        /// Doctor, Roles with Doctor notify false gives Nurse true and Doctor false, so All fails
        /// and the device is not notified.
        /// </summary>
        public bool ShouldBeNotified(int deviceId)
        {
            if (Globals.Settings.Workflow.SuppressNotificationsToLinkedAlarmDevices)
            {
                if (_templateControl.ServerSettingsService.LinkedAlertDeviceIds?.Contains(deviceId) == true)
                {
                    return false;
                }
            }

            // With no roles and Default true, every device passes without a lookup. With no roles
            // and Default false, every clone gets Notify false, so Any fails.
            if (Roles.Count == 0 && Default)
            {
                return true;
            }
            var device = _templateControl.GetDeviceById(deviceId);
            if (device == null)
            {
                return false;
            }
            // Copies are made so the device's own CaseRoles are never modified; each copy starts
            // with Notify equal to Default.
            var deviceRoleClones = new List<Role>();
            foreach (var deviceRole in device.CaseRoles)
            {
                deviceRoleClones.Add(new Role
                {
                    Type = deviceRole.Name,
                    Notify = Default,
                });
            }
            foreach (var notifyRole in Roles)
            {
                // Configured roles whose type the device lacks are ignored, and only the first
                // copy with a matching type is changed.
                var deviceRoleClone = deviceRoleClones.FirstOrDefault(r => r.Type == notifyRole.Type);
                if (deviceRoleClone != null)
                {
                    deviceRoleClone.Notify = notifyRole.Notify;
                }
            }

            if (Default)
            {
                // A device with no case roles passes here, since All over an empty list is true,
                // but fails the Any below.
                return deviceRoleClones.All(r => r.Notify);
            }
            return deviceRoleClones.Any(r => r.Notify);
        }
    }
}
