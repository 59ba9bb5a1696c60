/*
 * Reads a template's "createEvent" JSON into a small description of an event to create, then turns
 * it into case events. FromJson looks up a "createEvent" child of a parent token, while
 * FromJsonArray takes the event token itself, such as an array element. Both go through
 * FromEventToken, which copies four string fields and rewrites one subtype form. ToCaseEvents
 * picks the kind of case event from Type, using the template control for the case's past events
 * and for the event control's menu.
 */
using Telranor.eNet.Workflow.Database.Entities;
using Telranor.eNet.Workflow.Enums;
using Telranor.eNet.Workflow.Service;
using Newtonsoft.Json.Linq;
using NLog;
using System.Collections.Generic;
using System.Linq;

namespace Telranor.eNet.Workflow.Controls.Event
{
    public class CreateEvent
    {
        private readonly TemplateControl _templateControl;
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        public string Type { get; set; }
        public string SubType { get; set; }
        public string Name { get; set; }
        public string CaseType { get; set; }

        public static CreateEvent FromJson(JToken parent, TemplateControl templateControl)
        {
            // A null parent or a parent without "createEvent" yields null, not an empty object.
            var token = parent?["createEvent"];
            if (token == null)
                return null;
            return FromEventToken(token, templateControl);
        }

        public static CreateEvent FromJsonArray(JToken createEventToken, TemplateControl templateControl)
        {
            if (createEventToken == null)
                return null;
            return FromEventToken(createEventToken, templateControl);
        }

        private static CreateEvent FromEventToken(JToken createEventToken, TemplateControl templateControl)
        {
            var createEvent = new CreateEvent(templateControl)
            {
                Type = createEventToken.ParseString("type"),
                SubType = createEventToken.ParseString("subType"),
                Name = createEventToken.ParseString("name"),
                CaseType = createEventToken.ParseString("caseType")
            };
            // A subtype that starts with this prefix moves into Name and SubType becomes "Add",
            // e.g. subType "EmsArrivedX" gives Name "EmsArrivedX" and SubType "Add"; a null
            // SubType skips the rewrite.
            if (createEvent.SubType?.StartsWith("EmsArrived") ?? false)
            {
                createEvent.Name = createEvent.SubType;
                createEvent.SubType = "Add";
            }
            return createEvent;
        }

        public CreateEvent(TemplateControl templateControl)
        {
            _templateControl = templateControl;
        }

        /// <summary>
        /// Returns null for an unrecognised Type or when no event control exists, so callers must
        /// handle null as well as a list.
        /// </summary>
        public List<CaseEvent> ToCaseEvents()
        {
            switch (Type)
            {
                case "CaseStatus":
                    return new List<CaseEvent>
                    {
                        new CaseStatusEvent{ TypeId = EventTypeId.CaseStatus, SubTypeId = EventSubType.NameToId(SubType) }
                    };
                case "Custom":
                    var eventControl = _templateControl.GetEventControl();
                    if (eventControl == null)
                        return null;
                    // Name picks the menu item whose case events are built by the event list.
                    return eventControl.EventList.CreateCaseEventsFromMenuItem(Name);
                case "Acknowledge":
                    // Finds the newest acknowledge request with the same Name; its creator device
                    // becomes the only destination of the Send, and with no such request
                    // Destinations stays null.
                    var lastEvent = _templateControl.Case.Events.LastOrDefault(e => e.TypeId == EventTypeId.Acknowledge && e.SubTypeId == EventSubTypeId.Request && ((AcknowledgeEvent)e).Name == Name);
                    int? createdByDeviceId = lastEvent?.CreatedByDeviceId;
                    return new List<CaseEvent>
                    {
                        new AcknowledgeEvent
                        {
                            SubTypeId = EventSubTypeId.Send, 
                            Name = Name,
                            Destinations = createdByDeviceId.HasValue ? new List<AcknowledgeEventDestination> { new AcknowledgeEventDestination {DeviceId = createdByDeviceId.Value } } : null
                        }
                    };
                case "CaseType":
                    return new List<CaseEvent>
                    {
                        new CaseTypeEvent{ TypeId = EventTypeId.CaseType, SubTypeId = EventSubTypeId.Set, CaseType = CaseType}
                    };
            }
            // Reached for any Type not matched above, including null.
            _logger.Error("Unknown 'createEvent' type: " + Type);
            return null;
        }
    }
}
