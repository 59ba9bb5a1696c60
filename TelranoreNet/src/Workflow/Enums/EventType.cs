/*
 * Converts event type ids to names and back using the DictionaryEnum helpers, falling back to
 * Undefined for unknown input.
 */
using System.Collections.Generic;

namespace Telranor.eNet.Workflow.Enums
{
	public class EventType : DictionaryEnum
	{
        /// <summary>
        /// Custom, FieldValue and CaseType are the types that CacheService.UpdateValues acts on. It
        /// ignores every other type.
        /// </summary>
        private static readonly Dictionary<EventTypeId, string> _idToNames = new Dictionary<EventTypeId, string>
        {
            { EventTypeId.Undefined, "Undefined" },
            { EventTypeId.Button, "Button" },
            { EventTypeId.CaseStatus, "CaseStatus" },
            { EventTypeId.FieldValue, "FieldValue" },
            { EventTypeId.Attachment, "Attachment" },
            { EventTypeId.Custom, "Custom" },
            { EventTypeId.Metrics, "Metrics" },
            { EventTypeId.Notification, "Notification" },
            { EventTypeId.Chat, "Chat" },
            { EventTypeId.Tracking, "Tracking" },
            { EventTypeId.Acknowledge, "Acknowledge" },
            { EventTypeId.VideoCall, "VideoCall" },
            { EventTypeId.CaseType, "CaseType" }
        };

        #region "Static utilities methods"

        public static EventTypeId NameToId(string name)
        {
            // Matching ignores case. A null or unknown name gives Undefined.
            return NameToId(_idToNames, name, EventTypeId.Undefined);
        }

        public static string IdToName(EventTypeId eventTypeId)
        {
            return IdToName(_idToNames, eventTypeId, EventTypeId.Undefined);
        }
        #endregion
    }
}
