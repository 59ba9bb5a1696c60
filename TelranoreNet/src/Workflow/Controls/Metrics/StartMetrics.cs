/*
 * Reads a metrics control name from a token's "startMetrics" key and turns it into a metrics event
 * with the Start subtype for that control.
 */
using Telranor.eNet.Workflow.Database.Entities;
using Telranor.eNet.Workflow.Enums;
using Telranor.eNet.Workflow.Service;
using Newtonsoft.Json.Linq;

namespace Telranor.eNet.Workflow.Controls.Metrics
{
    public class StartMetrics
    {
        /// <summary>
        /// A null token, or a null parsed name, gives null. An empty name still produces an
        /// instance.
        /// </summary>
        public static StartMetrics FromJson(JToken onStartedToken)
        {
            var metricsControlName = onStartedToken?.ParseString("startMetrics");

            if (metricsControlName == null)
                return null;

            return new StartMetrics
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
                SubTypeId = EventSubTypeId.Start,
                ControlName = MetricsControlName
            };
        }
    }
}
