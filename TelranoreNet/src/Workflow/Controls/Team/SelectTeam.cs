/*
 * Describes one team option read from JSON: its name, add mode, whether the user picks it in a
 * dialog, and the events to create once the team is chosen. The template control is kept, and it
 * is also handed to each event reader.
 */
using Telranor.eNet.Workflow.Controls.Event;
using Telranor.eNet.Workflow.Database.Entities;
using Telranor.eNet.Workflow.Service;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace Telranor.eNet.Workflow.Controls.Team
{
    public class SelectTeam
    {
        #region methods and functions
        public SelectTeam(TemplateControl templateControl)
        {
            _templateControl = templateControl;
        }

        public static SelectTeam FromJson(JToken selectTeamToken, TemplateControl templateControl)
        {
            // A missing token yields null rather than a team with empty fields.
            if(selectTeamToken == null)
            {
                return null;
            }

            return new SelectTeam(templateControl)
            {
                TeamName = selectTeamToken.ParseString("name"),
                AddMode = TeamGroup.StringToAddMode(selectTeamToken.ParseString("addMode")),
                IsSelectable = selectTeamToken.ParseBool("isSelectable"),
                CreateEvents = selectTeamToken.ParseArray<CreateEvent>("createEvents", CreateEvent.FromJsonArray, templateControl)
            };
        }
        #endregion

        #region members
        private TemplateControl _templateControl;
        #endregion

        #region properties
        public string TeamName { get; set; }
        public AddMode AddMode { get; set; }
        /// <summary>
        /// Teams with this set to true are offered in the selection dialog; the others are added
        /// directly by SelectTeams.Execute.
        /// </summary>
        public bool IsSelectable { get; set; }
        public List<CreateEvent> CreateEvents { get; set; }
        #endregion
    }
}
