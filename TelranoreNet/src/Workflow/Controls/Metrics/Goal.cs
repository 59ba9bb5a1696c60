/*
 * Holds one metrics goal parsed from JSON: a label, a numeric target read from the "goal" key, and
 * the name of the event that shows it. The parser never sets IsAdded, so it starts false.
 */
using Telranor.eNet.Workflow.Database.Entities;
using Telranor.eNet.Workflow.Enums;
using Telranor.eNet.Workflow.Service;
using Newtonsoft.Json.Linq;
using System.Windows;

namespace Telranor.eNet.Workflow.Controls.Metrics
{
    public class Goal
    {
        public string Label { get; set; }
        public int Target { get; set; }
        public string ShowOnEvent { get; set; }
        public bool IsAdded { get; set; }


        /// <summary>
        /// There is no null check here; the token goes straight to the parse helpers.
        /// </summary>
        public static Goal FromJson(JToken selectMemberToken)
        {
            return new Goal
            {
                Label = selectMemberToken.ParseString("label"),
                Target = selectMemberToken.ParseInt("goal"),
                ShowOnEvent = selectMemberToken.ParseString("showOnEvent")
            };
        }
    }
}
