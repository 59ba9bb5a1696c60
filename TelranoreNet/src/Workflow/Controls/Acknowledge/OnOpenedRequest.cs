/*
 * Parses the onOpenedRequest section of a template. When run, it queues each configured
 * notification as a case event on the owning template control.
 */
using System.Collections.Generic;
using Telranor.eNet.Workflow.Database.Entities;
using Telranor.eNet.Workflow.Service;
using Telranor.eNet.Workflow.Service.Dtos;
using Newtonsoft.Json.Linq;

namespace Telranor.eNet.Workflow.Controls.Acknowledge
{
    public class OnOpenedRequest
    {
        private readonly TemplateControl _templateControl;
        public List<SendNotification> SendNotifications { get; set; }

        public static OnOpenedRequest FromJson(JToken parent, TemplateControl templateControl)
        {
            var child = parent?["onOpenedRequest"];
            if (child == null)
            {
                return null;
            }

            OnOpenedRequest ret = new OnOpenedRequest(templateControl)
            {
                SendNotifications = child.ParseArray("sendNotifications", SendNotification.FromJsonArray, templateControl, true)
            };

            return ret;
        }

        /// <summary>
        /// The constructor is private, so FromJson is the only way to create an instance with its
        /// template control.
        /// </summary>
        private OnOpenedRequest(TemplateControl templateControl)
        {
            _templateControl = templateControl;
        }

        /// <summary>
        /// Execute
        /// </summary>
        public async void Execute()
        {
            if (SendNotifications != null)
            {
                foreach (SendNotification sendNotification in SendNotifications)
                {
                    // Each notification is awaited in list order; a null entry passes null. The
                    // false flag and a null request are passed here, unlike in the not-received
                    // handler.
                    await _templateControl.AddEventAsync(sendNotification?.ToCaseEvent("", null, null, false, null));
                }
            }
        }
    }
}
