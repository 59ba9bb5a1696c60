/*
 * A stored metrics event that is replayed onto a template. ApplyTo finds the named MetricsControl
 * and calls the start, stop or label method matching SubTypeId with the event's times. A missing
 * control or an unlisted subtype changes nothing.
 */
using Telranor.eNet.Workflow.Controls;
using Telranor.eNet.Workflow.Controls.Metrics;
using Telranor.eNet.Workflow.Enums;
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace Telranor.eNet.Workflow.Database.Entities
{
    [Table("MetricsEvents")]
    public class MetricsEvent : CaseEvent
    {
        public string ControlName { get; set; }
        public string LabelText { get; set; }
        public DateTime? LabelTime { get; set; }

        public MetricsEvent()
        {
            TypeId = EventTypeId.Metrics;
        }

        public override void ApplyTo(TemplateControl templateControl)
        {
            MetricsControl metricsControl = templateControl.GetControl(ControlName) as MetricsControl;

            if (metricsControl == null)
            {
                return;
            }

            // The UTC result is written back with Kind Utc, so a second ApplyTo on the same object
            // leaves it unchanged.
            LabelTime = LabelTime?.ToUniversalTime();

            if (SubTypeId == EventSubTypeId.Start)
            {
                metricsControl.Start(CreatedTime);
            }
            else if (SubTypeId == EventSubTypeId.Stop)
            {
                metricsControl.Stop(CreatedTime);
            }
            else if (SubTypeId == EventSubTypeId.AddLabel)
            {
                // Add and update fall back to CreatedTime when no label time is set; removal
                // passes LabelTime even when it is null.
                metricsControl.AddLabel(LabelText, LabelTime ?? CreatedTime);
            }
            else if (SubTypeId == EventSubTypeId.UpdateLabel)
            {
                metricsControl.UpdateLabel(LabelText, LabelTime ?? CreatedTime);
            }
            else if (SubTypeId == EventSubTypeId.RemoveLabel)
            {
                metricsControl.RemoveLabel(LabelText, LabelTime);
            }
        }
    }
}
