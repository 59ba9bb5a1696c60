/*
 * Reads an "addMetricsLabel" object nested under a parent JSON token. It turns that object into a
 * metrics case event that records label text against a named control at a given time.
 */
using Telranor.eNet.Workflow.Database.Entities;
using Telranor.eNet.Workflow.Enums;
using Telranor.eNet.Workflow.Service;
using Newtonsoft.Json.Linq;
using System;
using System.Windows;

namespace Telranor.eNet.Workflow.Controls.Metrics
{
    public class AddMetricsLabel
    {
        public string ControlName { get; set; }
        public string LabelText { get; set; }

        /// <summary>
        /// Takes the parent token rather than the label object. A null parent or an absent key
        /// gives null.
        /// </summary>
        public static AddMetricsLabel FromJson(JToken parent)
        {
            var wrapper = parent?["addMetricsLabel"];

            if (wrapper == null)
                return null;

            return new AddMetricsLabel
            {
                ControlName = wrapper.ParseString("controlName"),
                LabelText = wrapper.ParseString("labelText")
            };
        }

        /// <summary>
        /// The subtype defaults to AddLabel and the time defaults to the current UTC time. Either
        /// default can be overridden, and the resulting time is passed through TrimMilliseconds
        /// before the event is returned.
        /// </summary>
        public CaseEvent ToCaseEvent(DateTime? labelTime = null, EventSubTypeId subTypeId = EventSubTypeId.AddLabel)
        {
            var caseEvent = new MetricsEvent
            {
                SubTypeId = subTypeId,
                ControlName = ControlName,
                LabelText = LabelText,
                LabelTime = labelTime ?? DateTime.UtcNow
            };

            caseEvent.LabelTime = caseEvent.LabelTime?.TrimMilliseconds();

            return caseEvent;
        }
    }
}
