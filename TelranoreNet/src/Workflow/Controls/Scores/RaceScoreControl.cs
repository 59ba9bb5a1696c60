/*
 * A score control with six fixed rows whose top scores add up to 11. Both the aphasia row and the
 * agnosia row count toward the total if both are answered. It never sets Score, so no total text
 * box appears.
 */
using Telranor.eNet.Workflow.Enums;
using Telranor.eNet.Workflow.Service;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Windows.Controls;

namespace Telranor.eNet.Workflow.Controls.Scores
{
    public class RaceScoreControl : ScoreControlBase
    {
        private RaceScoreControl(JToken controlToken, TemplateControl templateControl) : base(controlToken, templateControl)
        {
        }

        public static RaceScoreControl FromJson(JToken controlToken, TemplateControl templateControl)
        {
            return new RaceScoreControl(controlToken, templateControl);
        }

        /// <summary>
        /// The second argument is the top score, so a 2 offers the choices 0, 1 and 2.
        /// </summary>
        protected override List<ScoreRowInfo> GetRowInfos()
        {
            return new List<ScoreRowInfo>
            {
                new ScoreRowInfo("Facial Palsy", 2),
                new ScoreRowInfo("Arm Motor Function", 2),
                new ScoreRowInfo("Leg Motor Function", 2),
                new ScoreRowInfo("Head and Gaze Deviation", 1),
                new ScoreRowInfo("Aphasia (If RIGHT Hemiparesis)", 2),
                new ScoreRowInfo("Agnosia (If LEFT Hemiparesis)", 2)
            };
        }
    }
}
