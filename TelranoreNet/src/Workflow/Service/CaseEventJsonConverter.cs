/*
 * Serializes case events to JSON and back, moving each event type's specific fields into a nested
 * "details" object instead of leaving them at the top level. WriteJson first serializes the whole
 * event, then builds details from the subtype's properties according to the id that
 * EventType.NameToId gives for TypeName, and strips the duplicated top-level copies. ReadJson
 * reverses this: it reads the top-level "typeName" to pick the concrete subtype, fills the common
 * fields from the top level, then overwrites the subtype fields from details. The top-level
 * "typeName" key therefore acts as the type discriminator and must survive writing.
 */
using System;
using System.Collections.Generic;
using Telranor.eNet.Workflow.Enums;
using Telranor.eNet.Workflow.Service.Dtos;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Telranor.eNet.Workflow.Service
{
    /// <summary>
    /// Applies to CaseEvent itself and to any type derived from it, so one converter covers the
    /// whole event hierarchy.
    /// </summary>
    public class CaseEventJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            if (objectType == typeof(CaseEvent))
            {
                return true;
            }

            return typeof(CaseEvent).IsAssignableFrom(objectType);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Anything that is not a CaseEvent, including null, writes nothing to the writer.
            if (!(value is CaseEvent caseEvent))
            {
                return;
            }

            // The full event, including subtype properties, is serialized first; the switch below
            // then copies the subtype fields into details under the key names ReadJson expects.
            var jObject = JObject.FromObject(caseEvent);
            var details = new JObject();
            var typeId = EventType.NameToId(caseEvent.TypeName);
            // The case is chosen from the event's TypeName, not its runtime class, and each case
            // casts to the matching subtype, so TypeName and runtime type must agree or the cast
            // throws; kinds with no case here, such as CaseStatus, leave details empty.
            switch (typeId)
            {
                case EventTypeId.Attachment:
                {
                    var attachmentEvent = (AttachmentEvent)caseEvent;
                    details.Add(new JProperty("controlName", attachmentEvent.ControlName));
                    details.Add(new JProperty("fileId", attachmentEvent.FileId));
                    details.Add(new JProperty("type", attachmentEvent.AttachmentType));
                    details.Add(new JProperty("fileName", attachmentEvent.FileName));
                    details.Add(new JProperty("folderPath", attachmentEvent.FolderPath));
                    break;
                }
                case EventTypeId.Button:
                {
                    var buttonEvent = (ButtonEvent)caseEvent;
                    details.Add(new JProperty("buttonName", buttonEvent.ButtonName));
                    details.Add(new JProperty("buttonText", buttonEvent.ButtonText));
                    break;
                }
                case EventTypeId.FieldValue:
                {
                    var filedValueEvent = (FieldValueEvent)caseEvent;
                    details.Add(new JProperty("fieldName", filedValueEvent.FieldName));
                    // FieldValues becomes a JSON array, which ReadJson converts back to a
                    // List<FieldValueEventFieldValue>.
                    details.Add(new JProperty("fieldValues", JArray.FromObject(filedValueEvent.FieldValues)));
                    break;
                }
                case EventTypeId.Custom:
                {
                    var customEvent = (CustomEvent)caseEvent;
                    // The custom event's own Name is stored as the detail key "typeName", separate
                    // from the top-level typeName that identifies the event kind.
                    details.Add(new JProperty("typeName", customEvent.Name));
                    details.Add(new JProperty("fields", JArray.FromObject(customEvent.Fields)));
                    details.Add(new JProperty("objectId", customEvent.ObjectId));
                    break;
                }
                case EventTypeId.Metrics:
                {
                    var metricsEvent = (MetricsEvent)caseEvent;
                    details.Add(new JProperty("controlName", metricsEvent.ControlName));
                    details.Add(new JProperty("labelText", metricsEvent.LabelText));
                    details.Add(new JProperty("labelTime", metricsEvent.LabelTime));
                    break;
                }
                case EventTypeId.Notification:
                {
                    var notificationEvent = (NotificationEvent)caseEvent;
                    details.Add(new JProperty("text", notificationEvent.Text));
                    details.Add(new JProperty("controlName", notificationEvent.ControlName));
                    details.Add(new JProperty("soundName", notificationEvent.SoundName));
                    details.Add(new JProperty("acknowledgeRequest", notificationEvent.AcknowledgeRequest));
                    details.Add(new JProperty("destinations", JArray.FromObject(notificationEvent.Destinations)));
                    details.Add(new JProperty("isCriticalAlert", notificationEvent.IsCriticalAlert));
                    // The reminder block is written only when both the interval and the maximum
                    // count are positive; for example an interval of 5 minutes with a max count of
                    // 0 produces no "reminder" key.
                    if (notificationEvent.ReminderIntervalInMinutes > 0 && notificationEvent.ReminderMaxCount > 0)
                    {
                        var reminderJObject = new JObject
                        {
                            new JProperty("text", notificationEvent.ReminderText),
                            new JProperty("intervalInMinutes", notificationEvent.ReminderIntervalInMinutes),
                            new JProperty("intervalMultiplier", notificationEvent.ReminderIntervalMultiplier),
                            new JProperty("maxCount", notificationEvent.ReminderMaxCount),
                            new JProperty("soundName", notificationEvent.ReminderSoundName),
                            new JProperty("isCriticalAlert", notificationEvent.ReminderIsCriticalAlert)
                        };
                        details.Add(new JProperty("reminder", reminderJObject));
                    }

                    break;
                }
                case EventTypeId.Chat:
                {
                    var chatEvent = (ChatEvent)caseEvent;
                    details.Add(new JProperty("controlName", chatEvent.ControlName));
                    details.Add(new JProperty("text", chatEvent.Text));
                    details.Add(new JProperty("isPrivate", chatEvent.IsPrivate));
                    details.Add(new JProperty("destinations", JArray.FromObject(chatEvent.Destinations)));
                    break;
                }
                case EventTypeId.Acknowledge:
                {
                    var acknowledgeEvent = (AcknowledgeEvent)caseEvent;
                    details.Add(new JProperty("name", acknowledgeEvent.Name));
                    details.Add(new JProperty("destinations", JArray.FromObject(acknowledgeEvent.Destinations)));
                    break;
                }
                case EventTypeId.VideoCall:
                {
                    var videoCallEvent = (VideoCallEvent)caseEvent;
                    details.Add(new JProperty("meetingId", videoCallEvent.MeetingId));
                    details.Add(new JProperty("isAudioOnly", videoCallEvent.IsAudioOnly));
                    details.Add(new JProperty("destinations", JArray.FromObject(videoCallEvent.Destinations)));
                    break;
                }
                case EventTypeId.CaseType:
                {
                    var caseTypeEvent = (CaseTypeEvent)caseEvent;
                    details.Add(new JProperty("caseType", caseTypeEvent.CaseType));
                    break;
                }
            }

            // Removes top-level properties whose names exactly match a detail key so each value
            // appears once, inside details. "typeName" is kept because the Custom case uses it as
            // a detail key while the top-level typeName is what ReadJson reads to choose the
            // subtype; removing it would leave ReadJson unable to pick the subtype.
            foreach (var detailProperty in details.Properties())
            {
                if (detailProperty.Name != "typeName")
                {
                    jObject.Remove(detailProperty.Name);
                }
            }

            // An empty details object is left out entirely, so event kinds without specific fields
            // carry no "details" key.
            if (details.HasValues)
            {
                jObject.Add(new JProperty("details", details));
            }

            jObject.WriteTo(writer);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // The whole object is loaded first so the discriminator can be read before choosing
            // the target type.
            var jObject = JObject.Load(reader);
            // details may be absent; the ?. lookups below then yield null for each field instead
            // of failing on the missing object.
            var details = jObject["details"];
            var eventType = EventType.NameToId((string)jObject["typeName"]);
            switch (eventType)
            {
                case EventTypeId.Attachment:
                {
                    // Each case follows the same order: ToObject fills the common top-level
                    // properties, then the subtype fields are assigned from details, overriding
                    // anything the top level held.
                    var attachmentEvent = jObject.ToObject<AttachmentEvent>();
                    attachmentEvent.ControlName = (string)details?["controlName"];
                    attachmentEvent.FileId = (int)details?["fileId"];
                    attachmentEvent.AttachmentType = (string)details?["type"];
                    attachmentEvent.FileName = (string)details?["fileName"];
                    attachmentEvent.FolderPath = (string)details?["folderPath"];
                    return attachmentEvent;
                }
                case EventTypeId.Button:
                {
                    var buttonEvent = jObject.ToObject<ButtonEvent>();
                    buttonEvent.ButtonName = (string)details?["buttonName"];
                    buttonEvent.ButtonText = (string)details?["buttonText"];
                    return buttonEvent;
                }
                case EventTypeId.CaseStatus:
                {
                    var caseStatusEvent = jObject.ToObject<CaseStatusEvent>();
                    return caseStatusEvent;
                }
                case EventTypeId.FieldValue:
                {
                    var fieldValueEvent = jObject.ToObject<FieldValueEvent>();
                    // A missing field name becomes an empty string rather than null.
                    fieldValueEvent.FieldName = (string)details?["fieldName"] ?? "";
                    fieldValueEvent.FieldValues = details?["fieldValues"]?.ToObject<List<FieldValueEventFieldValue>>();
                    return fieldValueEvent;
                }
                case EventTypeId.Custom:
                {
                    var customEvent = jObject.ToObject<CustomEvent>();
                    // Read from the detail key "typeName", matching how WriteJson stored the
                    // custom event's Name.
                    customEvent.Name = (string)details?["typeName"];
                    customEvent.Fields = details?["fields"]?.ToObject<List<CustomEventField>>();
                    customEvent.ObjectId = (string)details?["objectId"];
                    return customEvent;
                }
                case EventTypeId.Metrics:
                {
                    var metricsEvent = jObject.ToObject<MetricsEvent>();
                    metricsEvent.ControlName = (string)details?["controlName"];
                    metricsEvent.LabelText = (string)details?["labelText"];
                    metricsEvent.LabelTime = (DateTime?)details?["labelTime"];
                    return metricsEvent;
                }
                case EventTypeId.Notification:
                {
                    var notificationEvent = jObject.ToObject<NotificationEvent>();
                    notificationEvent.Text = (string)details?["text"];
                    notificationEvent.ControlName = (string)details?["controlName"];
                    notificationEvent.SoundName = (string)details?["soundName"];
                    notificationEvent.AcknowledgeRequest = (string)details?["acknowledgeRequest"];
                    notificationEvent.Destinations = details?["destinations"]?.ToObject<List<EventDestination>>();
                    // If details has no isCriticalAlert, the value already deserialized from the
                    // top level is kept instead of being reset.
                    notificationEvent.IsCriticalAlert = (bool?)details?["isCriticalAlert"] ?? notificationEvent.IsCriticalAlert;
                    return notificationEvent;
                }
                case EventTypeId.Chat:
                {
                    var chatEvent = jObject.ToObject<ChatEvent>();
                    chatEvent.ControlName = (string)details?["controlName"];
                    chatEvent.Text = (string)details?["text"];
                    chatEvent.IsPrivate = (bool)details?["isPrivate"];
                    chatEvent.Destinations = details?["destinations"]?.ToObject<List<EventDestination>>();
                    return chatEvent;
                }
                case EventTypeId.Acknowledge:
                {
                    var acknowledgeEvent = jObject.ToObject<AcknowledgeEvent>();
                    acknowledgeEvent.Name = (string)details?["name"];
                    acknowledgeEvent.Destinations = details?["destinations"]?.ToObject<List<AcknowledgeEventDestination>>();
                    return acknowledgeEvent;
                }
                case EventTypeId.VideoCall:
                {
                    var videoCallEvent = jObject.ToObject<VideoCallEvent>();
                    videoCallEvent.Destinations = details?["destinations"]?.ToObject<List<VideoCallEventDestination>>();
                    // The nullable casts leave MeetingId and IsAudioOnly null when their keys are
                    // absent.
                    videoCallEvent.MeetingId = (long?)details?["meetingId"];
                    videoCallEvent.IsAudioOnly = (bool?)details?["isAudioOnly"];
                    return videoCallEvent;
                }
                case EventTypeId.CaseType:
                {
                    var caseTypeEvent = jObject.ToObject<CaseTypeEvent>();
                    caseTypeEvent.CaseType = (string)details?["caseType"];
                    return caseTypeEvent;
                }
                default:
                    // Unrecognized type ids fall back to a base CaseEvent holding only the
                    // top-level fields.
                    return jObject.ToObject<CaseEvent>();
            }
        }
    }
}
