/*
 * Turns the template's onCallStarted section into a list of CreateEvent entries, then flattens
 * them into case events. FromJson builds the object from the parsed template. ToCaseEvents runs
 * when a meeting for the case is connecting, and StartCall adds its result after the Start event.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using Telranor.eNet.Workflow.Controls.Event;
using Telranor.eNet.Workflow.Database.Entities;
using Telranor.eNet.Workflow.Service;
using Telranor.eNet.Workflow.Service.Dtos;
using CaseEvent = Telranor.eNet.Workflow.Database.Entities.CaseEvent;

namespace Telranor.eNet.Workflow.Controls.Calls
{
    /// <summary>
    /// OnCallStarted
    /// </summary>
    public class OnCallStarted
    {
        /// <summary>
        /// Filled from the template's onCallStarted.createEvents array. ToCaseEvents enumerates it
        /// without a null check.
        /// </summary>
        public List<CreateEvent> CreateEvents { get; set; }

        /// <summary>
        /// FromJson
        /// </summary>
        /// <param name="parent"></param>
        /// <param name="templateControl"></param>
        /// <returns></returns>
        public static OnCallStarted FromJson(JToken parent, TemplateControl templateControl)
        {
            var child = parent?["onCallStarted"];
            // A null parent or a missing onCallStarted key gives null, not an empty object, so
            // StartCall reaches this class through ?. only.
            if (child == null)
            {
                return null;
            }


            return new OnCallStarted
            {
                CreateEvents = child.ParseArray("createEvents", CreateEvent.FromJsonArray, templateControl)
            };
        }

        /// <summary>
        /// ToCaseEvents
        /// </summary>
        /// <returns></returns>
        public List<CaseEvent> ToCaseEvents()
        {
            List<CaseEvent> caseEvents = new List<CaseEvent>();
            // Entries are appended in template order. An entry that returns null is skipped, and
            // the loop carries on with the rest.
            foreach (var createEvent in CreateEvents)
            {
                List<CaseEvent> caseEventList = createEvent.ToCaseEvents();
                if (caseEventList != null)
                {
                    caseEvents.AddRange(caseEventList);
                }
            }

            // An empty createEvents array gives an empty list, not null.
            return caseEvents;
        }
    }
}
