/*
 * Converts event subtype ids to names and back using the DictionaryEnum helpers, falling back to
 * Undefined for unknown input.
 */
using System.Collections.Generic;

namespace Telranor.eNet.Workflow.Enums
{
	public class EventSubType : DictionaryEnum
	{
        /// <summary>
        /// Names match the id names exactly, so converting an id to a name and back returns the
        /// same id. Send and Acknowledge are the subtypes AcknowledgeService uses to find outgoing
        /// requests and incoming acknowledgements. Set, Add and Remove drive the writes and deletes
        /// in CacheService.
        /// </summary>
        private static readonly Dictionary<EventSubTypeId, string> _idToNames = new Dictionary<EventSubTypeId, string>
        {
            { EventSubTypeId.Undefined, "Undefined" },
            { EventSubTypeId.Add, "Add" },
            { EventSubTypeId.Remove, "Remove" },
            { EventSubTypeId.Set, "Set" },
            { EventSubTypeId.Clear, "Clear" },
            { EventSubTypeId.Click, "Click" },
            { EventSubTypeId.Press, "Press" },
            { EventSubTypeId.Release, "Release" },
            { EventSubTypeId.Start, "Start" },
            { EventSubTypeId.Stop, "Stop" },
            { EventSubTypeId.Pause, "Pause" },
            { EventSubTypeId.Resume, "Resume" },
            { EventSubTypeId.Upload, "Upload" },
            { EventSubTypeId.Send, "Send" },
            { EventSubTypeId.Open, "Open" },
            { EventSubTypeId.Close, "Close" },
            { EventSubTypeId.AddLabel, "AddLabel" },
            { EventSubTypeId.UpdateLabel, "UpdateLabel" },
            { EventSubTypeId.RemoveLabel, "RemoveLabel" },
            { EventSubTypeId.Request, "Request" },
            { EventSubTypeId.Acknowledge, "Acknowledge" },
            { EventSubTypeId.AcknowledgeTimeout, "AcknowledgeTimeout" },
            { EventSubTypeId.Join, "Join" },
            { EventSubTypeId.Leave, "Leave" }
        };

        #region "Static utilities methods"

        public static EventSubTypeId NameToId(string name)
        {
            // The lookup ignores case and scans all entries, so each call takes time in proportion
            // to the table size.
            return NameToId(_idToNames, name, EventSubTypeId.Undefined);
        }

        public static string IdToName(EventSubTypeId eventSubTypeId)
        {
            return IdToName(_idToNames, eventSubTypeId, EventSubTypeId.Undefined);
        }
        #endregion
    }
}
