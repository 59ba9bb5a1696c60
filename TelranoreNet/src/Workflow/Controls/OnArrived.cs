/*
 * Holds the events to create when a case arrives, parsed from an optional onArrived JSON object.
 * FromJson returns null when the key is absent; otherwise it registers the new instance in the
 * template control's OnArrivedCache. Execute gathers the case events from the configured
 * create-event entries and adds them all to the template in one call.
 */
using Telranor.eNet.Workflow.Controls.Event;
using Telranor.eNet.Workflow.Database.Entities;
using Telranor.eNet.Workflow.Service;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Telranor.eNet.Workflow.Controls
{
    public class OnArrived
    {
        private readonly TemplateControl _templateControl;

        public string JsonPath { get; set; }

        /// <summary>
        /// Json is either a single createEvent or an array of createEvents.
        /// </summary>
        public CreateEvent CreateEvent { get; set; }
        public List<CreateEvent> CreateEvents { get; set; }

        public static OnArrived FromJson(JToken parent, TemplateControl templateControl)
        {
            JToken onArrivedToken = parent?["onArrived"];
            if ( onArrivedToken == null )
            {
                return null;
            }

            OnArrived onArrived = new OnArrived(templateControl)
            {
                JsonPath = onArrivedToken.Path,
                CreateEvent = CreateEvent.FromJson(onArrivedToken, templateControl),
                CreateEvents = onArrivedToken.ParseArray("createEvents", CreateEvent.FromJsonArray, templateControl, true)
            };
            templateControl.OnArrivedCache.Add(onArrived);

            return onArrived;
        }

        private OnArrived(TemplateControl templateControl)
        {
            _templateControl = templateControl;
        }

        public async Task Execute()
        {
            List<CaseEvent> allCreatedCaseEvents = new List<CaseEvent>();
            if (CreateEvents != null)
            {
                foreach (CreateEvent createEvent in CreateEvents)
                {
                    AddEvent(createEvent, allCreatedCaseEvents);
                }
            }
            else
            {
                AddEvent(CreateEvent, allCreatedCaseEvents);
            }
            // Called even when nothing was collected, in which case it passes an empty list.
            await _templateControl.AddEventsAsync(allCreatedCaseEvents);
        }

        private static void AddEvent(CreateEvent createEvent, List<CaseEvent> caseEvents)
        {
            // A null entry, or an entry that yields null, adds nothing instead of failing.
            List<CaseEvent> aux = createEvent?.ToCaseEvents();
            if (aux != null)
            {
                caseEvents.AddRange(aux);
            }
        }
    }
}
