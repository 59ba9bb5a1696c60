/*
 * Case event for a notification sent to listed devices, with text, sound and an acknowledge
 * request string, plus optional reminder settings. Every reminder field is nullable, so an absent
 * value stays null rather than zero or false.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Collections.Generic;

namespace Telranor.eNet.Workflow.Service.Dtos
{
    [JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class NotificationEvent : CaseEvent
    {
        public string Text { get; set; }
        public string ControlName { get; set; }
        public string SoundName { get; set; }
        public string AcknowledgeRequest { get; set; }
        public List<EventDestination> Destinations { get; set; }
        public string ReminderText { get; set; }
        public int? ReminderIntervalInMinutes { get; set; }
        public int? ReminderIntervalMultiplier { get; set; }
        public int? ReminderMaxCount { get; set; }
        public string ReminderSoundName { get; set; }
        public bool? ReminderIsCriticalAlert { get; set; }
    }
}
