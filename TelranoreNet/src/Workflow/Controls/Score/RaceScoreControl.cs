/*
 * Defines a six-row score control over ScoreControlBase, created only through FromJson because the
 * constructor is private.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace Telranor.eNet.Workflow.Controls.Score
{
    public class RaceScoreControl : ScoreControlBase
    {
        private RaceScoreControl(JToken controlToken, TemplateControl templateControl)
            : base(controlToken, templateControl)
        {
        }

        public static RaceScoreControl FromJson(JToken controlToken, TemplateControl templateControl)
        {
            return new RaceScoreControl(controlToken, templateControl);
        }

        protected override List<ScoreRowInfo> GetRowInfos()
        {
            // Every checked row is summed; the conditions in the last two labels are not checked
            // by the code. With every row at its end number the total is 2+2+2+1+2+2 = 11.
            return new List<ScoreRowInfo>
            {
                new ScoreRowInfo("Facial Palsy", 2),
                new ScoreRowInfo("Arm Motor Function", 2),
                new ScoreRowInfo("Leg Motor Function", 2),
                new ScoreRowInfo("Head and Gaze Deviation", 1),
                new ScoreRowInfo("Aphasia (If RIGHT Hemiparesis)", 2),
                new ScoreRowInfo("Agnosia (If LEFT Hemiparesis)", 2),
            };
        }
    }
}
