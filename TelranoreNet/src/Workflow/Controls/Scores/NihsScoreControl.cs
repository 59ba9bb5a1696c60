/*
 * A score control with fifteen fixed rows, whose top scores add up to 42 (for example
 * 3+2+2+2+3+3+4+4+4+4+2+2+3+2+2). It never sets Score, so no total text box is shown, but the
 * parent group's title still receives the total.
 */
using Telranor.eNet.Workflow.Enums;
using Telranor.eNet.Workflow.Service;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Windows.Controls;

namespace Telranor.eNet.Workflow.Controls.Scores
{
    public class NihsScoreControl : ScoreControlBase
    {
        private NihsScoreControl(JToken controlToken, TemplateControl templateControl) : base(controlToken, templateControl)
        {
        }

        public static NihsScoreControl FromJson(JToken controlToken, TemplateControl templateControl)
        {
            return new NihsScoreControl(controlToken, templateControl);
        }

        /// <summary>
        /// Stored values are matched to rows by position in this list. Inserting or reordering rows
        /// would make saved entries load into the wrong rows.
        /// </summary>
        protected override List<ScoreRowInfo> GetRowInfos()
        {
            return new List<ScoreRowInfo>
            {
                new ScoreRowInfo("1a. Level of Consciousness", 3),
                new ScoreRowInfo("1b. LOC Questions", 2),
                new ScoreRowInfo("1c. LOC Commands", 2),
                new ScoreRowInfo("2. Eye Movements", 2),
                new ScoreRowInfo("3. Visual Fields", 3),
                new ScoreRowInfo("4. Facial Palsy", 3),
                new ScoreRowInfo("5a. Motor - Left Arm", 4),
                new ScoreRowInfo("5b. Motor - Right Arm", 4),
                new ScoreRowInfo("6a. Motor - Left Leg", 4),
                new ScoreRowInfo("6b. Motor - Right Leg", 4),
                new ScoreRowInfo("7. Limb Ataxia", 2),
                new ScoreRowInfo("8. Sensory", 2),
                new ScoreRowInfo("9. Language / Aphasia", 3),
                new ScoreRowInfo("10. Dysarthia", 2),
                new ScoreRowInfo("11. Neglect", 2)
            };
        }
    }
}
