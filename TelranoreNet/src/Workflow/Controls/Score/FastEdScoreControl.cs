/*
 * Defines a score control with five fixed rows, using the shared button grid, value string and
 * summing from ScoreControlBase. Instances are made only through FromJson, since the constructor
 * is private.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace Telranor.eNet.Workflow.Controls.Score
{
    public class FastEdScoreControl : ScoreControlBase
    {
        private FastEdScoreControl(JToken controlToken, TemplateControl templateControl)
            : base(controlToken, templateControl)
        {
        }

        public static FastEdScoreControl FromJson(JToken controlToken, TemplateControl templateControl)
        {
            return new FastEdScoreControl(controlToken, templateControl);
        }

        protected override List<ScoreRowInfo> GetRowInfos()
        {
            // Each row offers buttons from 0 up to its end number, so a full score here is
            // 1+2+2+2+2 = 9.
            return new List<ScoreRowInfo>
            {
                new ScoreRowInfo("Facial Palsy", 1),
                new ScoreRowInfo("Arm Weakness", 2),
                new ScoreRowInfo("Speech Changes", 2),
                new ScoreRowInfo("Eye Deviation", 2),
                new ScoreRowInfo("Denial / Neglect", 2),
            };
        }
    }
}
