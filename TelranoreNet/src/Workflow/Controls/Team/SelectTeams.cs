/*
 * Reads a list of team options from JSON, adds them to the case's team control, and later turns
 * the chosen teams into case events. Execute must run before ToCaseEvents, because it refills the
 * selected-team list that ToCaseEvents reads. Fixed teams are added one after another, and then
 * any selectable teams are offered together in one dialog, from which at most one is taken.
 */
using Telranor.eNet.Workflow.Database.Entities;
using Telranor.eNet.Workflow.Service;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace Telranor.eNet.Workflow.Controls.Team
{
    public class SelectTeams
    {
        #region methods and functions
        public SelectTeams(TemplateControl templateControl)
        {
            _templateControl = templateControl;
        }

        public static SelectTeams FromJson(JToken parent, TemplateControl templateControl)
        {
            if (parent == null)
            {
                return null;
            }

            return new SelectTeams(templateControl)
            {
                Teams = parent.ParseArray<SelectTeam>("selectTeams", SelectTeam.FromJson, templateControl)
            };
        }

        public bool Execute()
        {
            // Cleared on every run so that a repeat call does not keep teams from an earlier one.
            _selectedTeams = new List<SelectTeam>();
            if (Teams.Count == 0)
            {
                return true;
            }

            TeamControl teamControl = _templateControl.GetTeamControl();
            if (teamControl == null)
            {
                // With no team control nothing can be added, and this counts as success.
                return true;
            }

            List<SelectTeam> selectableTeams = new List<SelectTeam>();

            // For teams A (fixed) and B and C (selectable), A is added now, and the dialog then
            // lists B, C, None and Cancel.
            foreach (SelectTeam selectTeam in Teams)
            {
                if (selectTeam.IsSelectable)
                {
                    selectableTeams.Add(selectTeam);
                }
                else
                {
                    if (!teamControl.Add(selectTeam))
                    {
                        // Stops at the first failed add; teams added before it stay added and
                        // recorded.
                        return false;
                    }
                    _selectedTeams.Add(selectTeam);
                }
            }

            if (selectableTeams.Count > 0)
            {
                (bool result, SelectTeam selectedTeam) = ShowSelectTeamWindow(teamControl, selectableTeams);
                // A team picked in the dialog is recorded even if its add failed and result is
                // false.
                if (selectedTeam != null)
                {
                    _selectedTeams.Add(selectedTeam);
                }
                return result;
            }

            return true;
        }

        private (bool Result, SelectTeam Team) ShowSelectTeamWindow(TeamControl teamControl, List<SelectTeam> selectableTeams)
        {
            _selectTeamWindow = new SelectTeamWindow(teamControl, selectableTeams)
            {
                Owner = _templateControl.CaseWindow,
                Title = "Select Team",
                MinWidth = 400,
                Image = "/Resources/Buttons/HighResImages/case_gray_64x64_96dpi.png"
            };

            // ShowDialog blocks until the window closes; only an explicit true counts as success.
            return (_selectTeamWindow.ShowDialog() == true, _selectTeamWindow.SelectedTeam);
        }
        public List<Database.Entities.CaseEvent> ToCaseEvents()
        {
            List<CaseEvent> caseEvents = new List<CaseEvent>();
            // Before Execute the list is null, which gives an empty result.
            if(_selectedTeams != null)
            {
                foreach(SelectTeam selectedTeam in _selectedTeams)
                {
                    foreach(var createEvent in selectedTeam.CreateEvents)
                    {
                        var tmpEvents = createEvent.ToCaseEvents();
                        if(tmpEvents != null)
                        {
                            caseEvents.AddRange(tmpEvents);
                        }
                    }
                }
            }

            return caseEvents;
        }
        #endregion

        #region members
        private readonly TemplateControl _templateControl;
        private List<SelectTeam> _selectedTeams;
        private SelectTeamWindow _selectTeamWindow;
        #endregion
        #region properties

        public List<SelectTeam> Teams { get; set; }
        #endregion
    }
}
