/*
 * Reads a control's "onStarted" section and runs it when the control starts. ExecuteAsync first
 * adds a start-metrics event, then the configured created events, and then runs each condition in
 * list order. FromJson returns null when the section is missing.
 */
using Telranor.eNet.Workflow.Controls.Conditions;
using Telranor.eNet.Workflow.Controls.Event;
using Telranor.eNet.Workflow.Controls.Metrics;
using Telranor.eNet.Workflow.Service;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Telranor.eNet.Workflow.Controls
{
    /// <summary>
    /// Provide the actions and events when a control is initialized.
    /// </summary>
    public class OnStarted
    {
        /// <summary>
        /// The template control receives every event that ExecuteAsync produces.
        /// </summary>
        private readonly TemplateControl _templateControl;
        public List<Condition> Conditions { get; set; }
        public CreateEvent CreateEvent { get; set; }
        public Metrics.StartMetrics StartMetrics { get; set; }

        public static OnStarted FromJson(JToken parent, TemplateControl templateControl)
        {
            var onStartedToken = parent?["onStarted"];
            if (onStartedToken == null)
            {
                return null;
            }

            return new OnStarted(templateControl)
            {
                Conditions = onStartedToken.ParseArray("conditions", Condition.FromJson, templateControl),
                CreateEvent = CreateEvent.FromJson(onStartedToken, templateControl),
                StartMetrics = StartMetrics.FromJson(onStartedToken)
            };
        }

        private OnStarted(TemplateControl templateControl)
        {
            _templateControl = templateControl;
        }

        /// <summary>
        /// Executes all onStarted actions.
        /// </summary>
        public async Task ExecuteAsync()
        {
            await _templateControl.AddEventAsync(StartMetrics?.ToCaseEvent());
            await _templateControl.AddEventsAsync(CreateEvent?.ToCaseEvents());

            // Each condition is awaited before the next one starts, so conditions never overlap.
            foreach (var condition in Conditions)
            {
                await condition.ExecuteAsync();
            }
        }
    }
}
