/*
 * A score control with five fixed rows: one row offers 0–1 and four offer 0–2, so the highest
 * total is 9. It never sets Score, so no total text box is shown, but the total still updates the
 * parent group's title.
 */
using Telranor.eNet.Workflow.Enums;
using Telranor.eNet.Workflow.Service;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Windows.Controls;

namespace Telranor.eNet.Workflow.Controls.Scores
{
    public class FastEdScoreControl : ScoreControlBase
    {
        private FastEdScoreControl(JToken controlToken, TemplateControl templateControl) : base(controlToken, templateControl)
        {
        }

        public static FastEdScoreControl FromJson(JToken controlToken, TemplateControl templateControl)
        {
            return new FastEdScoreControl(controlToken, templateControl);
        }

        /// <summary>
        /// The second argument is the top score, so ("Facial Palsy", 1) offers the choices 0 and 1.
        /// </summary>
        protected override List<ScoreRowInfo> GetRowInfos()
        {
            return new List<ScoreRowInfo>
            {
                new ScoreRowInfo("Facial Palsy", 1),
                new ScoreRowInfo("Arm Weakness", 2),
                new ScoreRowInfo("Speech Changes", 2),
                new ScoreRowInfo("Eye Deviation", 2),
                new ScoreRowInfo("Denial / Neglect", 2)
            };
        }
    }
}
