/*
 * Holds the notifications to send when a control's value changes, parsed from an optional
 * onChanged JSON object; FromJson returns null when the key is absent. ToCaseEvents turns them
 * into case events tagged with the changed control's name.
 */
using Telranor.eNet.Workflow.Database.Entities;
using Telranor.eNet.Workflow.Service;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace Telranor.eNet.Workflow.Controls
{
    public class OnChanged
    {
        private readonly TemplateControl _templateControl;

        public SendNotification SendNotification { get; set; }
        
        /// <summary>
        /// May either contain a single SendNotification (Json Object) or an array of SendNotifications (Json Array)
        /// </summary>
        public List<SendNotification> SendNotifications { get; set; }

        public static OnChanged FromJson(JToken parent, TemplateControl templateControl)
        {
            JToken onChangedToken = parent?["onChanged"];
            if (onChangedToken == null)
            {
                return null;
            }

            return new OnChanged(templateControl)
            {
                SendNotification = SendNotification.FromJson(onChangedToken, templateControl),
                SendNotifications = onChangedToken.ParseArray("sendNotifications", SendNotification.FromJsonArray, templateControl, true)
            };
        }

        private OnChanged(TemplateControl templateControl)
        {
            _templateControl = templateControl;
        }


        public List<CaseEvent> ToCaseEvents(string sourceControlName)
        {
            List<CaseEvent> caseEvents = new List<CaseEvent>();
            // The array is used whenever it is present. Unlike OnArrived, null entries and null
            // results are added as nulls. For example, when neither form was configured, the list
            // holds one null item.
            if (SendNotifications != null)
            {
                foreach (var sendNotification in SendNotifications)
                {
                    caseEvents.Add(sendNotification?.ToCaseEvent(sourceControlName));
                }
            }
            else
            {
                caseEvents.Add(this.SendNotification?.ToCaseEvent(sourceControlName));
            }

            return caseEvents;
        }
    }
}
