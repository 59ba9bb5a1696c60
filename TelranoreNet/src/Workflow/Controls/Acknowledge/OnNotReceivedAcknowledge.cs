/*
 * Parses the onNotReceivedAcknowledge section of a template. When run for a pending outgoing
 * request, it queues one case event per configured notification through the owning template
 * control.
 */
using System.Collections.Generic;
using Telranor.eNet.Workflow.Acknowledge;
using Telranor.eNet.Workflow.Database.Entities;
using Telranor.eNet.Workflow.Service;
using Telranor.eNet.Workflow.Service.Dtos;
using Newtonsoft.Json.Linq;

namespace Telranor.eNet.Workflow.Controls.Acknowledge
{
    public class OnNotReceivedAcknowledge
    {
        private readonly TemplateControl _templateControl;

        public bool AllNeedToAcknowledge { get; set; }

        public List<SendNotification> SendNotifications { get; set; }

        public static OnNotReceivedAcknowledge FromJson(JToken parent, TemplateControl templateControl)
        {
            var child = parent?["onNotReceivedAcknowledge"];
            if (child == null)
            {
                return null;
            }

            // If allNeedToAcknowledge is absent it defaults to true, so only an explicit false
            // turns it off.
            OnNotReceivedAcknowledge ret = new OnNotReceivedAcknowledge(templateControl)
            {
                AllNeedToAcknowledge = child.ParseNullableBool("allNeedToAcknowledge") ?? true,
                SendNotifications = child.ParseArray("sendNotifications", SendNotification.FromJsonArray, templateControl, true)
            };

            return ret;
        }

        /// <summary>
        /// The constructor is private, so instances come only from FromJson, which supplies the
        /// template control that Execute needs later.
        /// </summary>
        private OnNotReceivedAcknowledge(TemplateControl templateControl)
        {
            _templateControl = templateControl;
        }

        public async void Execute(PendingOutgoingRequest request)
        {
            if (SendNotifications != null)
            {
                foreach (SendNotification sendNotification in SendNotifications)
                {
                    // Notifications are added in list order, each awaited before the next. A null
                    // entry passes null to AddEventAsync. The true flag and the request are passed
                    // here, unlike in the opened-request handler.
                    await _templateControl.AddEventAsync(sendNotification?.ToCaseEvent("", null, null, true, request));
                }
            }
        }
    }
}
