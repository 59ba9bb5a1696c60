/*
 * Reads the "onChecked" section of a template control and turns it into case events when the
 * control becomes checked. FromJson builds the instance and returns null when the section is
 * missing. ToCaseEvents later gathers, in this order, team selection events, a tracking event,
 * notification events and created events into one list for the caller to add.
 */
using System;
using NLog;
using System.Collections.Generic;
using System.Linq;
using Telranor.eNet.Workflow.Controls.Event;
using Telranor.eNet.Workflow.Controls.Team;
using Telranor.eNet.Workflow.Database.Entities;
using Telranor.eNet.Workflow.Service;
using Newtonsoft.Json.Linq;
using Console = System.Console;
using Guid = System.Guid;

namespace Telranor.eNet.Workflow.Controls
{
    /// <summary>
    /// Provides the actions and events when a checkbox value changes.
    /// </summary>
    public class OnChecked
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        public SendNotification SendNotification { get; set; }
        /// <summary>
        /// When this list is present it replaces SendNotification in ToCaseEvents; the single
        /// notification is used only when this list is null.
        /// </summary>
        public List<SendNotification> SendNotifications { get; set; }
        public Tracking Tracking { get; set; }
        public SelectTeams SelectTeams { get; set; }
        public List<CreateEvent> CreateEvents { get; set; }

        public static OnChecked FromJson(JToken parent, TemplateControl templateControl)
        {
            JToken onCheckedToken = parent["onChecked"];
            if (onCheckedToken == null)
            {
                return null;
            }

            return new OnChecked()
            {
                SendNotification = SendNotification.FromJson(onCheckedToken, templateControl),
                SendNotifications = onCheckedToken.ParseArray("sendNotifications", SendNotification.FromJsonArray, templateControl),
                Tracking = Tracking.FromJson(onCheckedToken, templateControl),
                SelectTeams = SelectTeams.FromJson(onCheckedToken, templateControl),
                CreateEvents = onCheckedToken.ParseArray("createEvents", CreateEvent.FromJsonArray, templateControl)
            };
        }

        /// <summary>
        /// Converts all relevant values to CaseEvent list, which can be added to the caseEvents in the Execute method.
        /// </summary>
        public List<CaseEvent> ToCaseEvents(string sourceControlName)
        {
            List<CaseEvent> caseEvents = new List<CaseEvent>();

            // Team events are added only when SelectTeams exists and its Execute returns true; a
            // false or missing result adds nothing and does not stop the remaining steps.
            if (SelectTeams?.Execute() == true)
            {
                caseEvents.AddRange(SelectTeams.ToCaseEvents());
            }

            if (Tracking != null)
            {
                caseEvents.Add(Tracking.ToCaseEvent());
            }

            // Support both single SendNotification and SendNotifications array
            if (SendNotifications != null)
            {
                foreach (var sendNotification in SendNotifications)
                {
                    // A null entry in the list adds a null item to the result instead of being
                    // skipped.
                    caseEvents.Add(sendNotification?.ToCaseEvent(sourceControlName));
                }
            }
            else if (SendNotification != null)
            {
                caseEvents.Add(SendNotification?.ToCaseEvent(sourceControlName));
            }

            if (CreateEvents != null)
            {
                foreach (CreateEvent createEvent in CreateEvents)
                {
                    // One CreateEvent can yield several events; a null result is logged and
                    // skipped, so the other entries are still added.
                    var nested = createEvent.ToCaseEvents();
                    if (nested != null)
                    {
                        caseEvents.AddRange(nested);
                    }
                    else
                    {
                        _logger.Warn($"OnChecked.ToCaseEvents: skipping null event payload from createEvent (type={createEvent?.Type}, name={createEvent?.Name}) on '{sourceControlName}' - likely unregistered Custom event name in template");
                    }
                }
            }

            return caseEvents;
        }
    }
}
