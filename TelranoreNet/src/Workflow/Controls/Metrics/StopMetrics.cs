/*
 * Reads a metrics control name from a token's "stopMetrics" key and turns it into a metrics event
 * with the Stop subtype for that control.
 */
using Telranor.eNet.Workflow.Database.Entities;
using Telranor.eNet.Workflow.Enums;
using Telranor.eNet.Workflow.Service;
using Newtonsoft.Json.Linq;
using System.Windows.Controls;

namespace Telranor.eNet.Workflow.Controls.Metrics
{
    public class StopMetrics
    {
        /// <summary>
        /// A null token, or a null parsed name, gives null. An empty name still produces an
        /// instance.
        /// </summary>
        public static StopMetrics FromJson(JToken onStartedToken)
        {
            var metricsControlName = onStartedToken?.ParseString("stopMetrics");

            if (metricsControlName == null)
                return null;

            return new StopMetrics
            {
                MetricsControlName = metricsControlName,
            };
        }

        public string MetricsControlName { get; set; }

        /// <summary>
        /// Returns null for an empty name, so callers must check the result before recording it.
        /// </summary>
        public MetricsEvent ToCaseEvent()
        {
            if (string.IsNullOrEmpty(MetricsControlName))
                return null;

            return new MetricsEvent
            {
                SubTypeId = EventSubTypeId.Stop,
                ControlName = MetricsControlName
            };
        }
    }
}
