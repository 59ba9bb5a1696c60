/*
 * Defines a score control with fifteen fixed rows on top of ScoreControlBase, which draws one
 * button row per entry, stores the choices and sums them. FromJson is the only way to build one,
 * since the constructor is private.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace Telranor.eNet.Workflow.Controls.Score
{
    public class NihsScoreControl : ScoreControlBase
    {
        private NihsScoreControl(JToken controlToken, TemplateControl templateControl)
            : base(controlToken, templateControl)
        {
        }

        public static NihsScoreControl FromJson(JToken controlToken, TemplateControl templateControl)
        {
            return new NihsScoreControl(controlToken, templateControl);
        }

        protected override List<ScoreRowInfo> GetRowInfos()
        {
            // Row order fixes the position of each entry in the '|'-separated value, so reordering
            // would shift saved scores into other rows. The maximum total is 42, with the four
            // motor rows adding 16.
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
                new ScoreRowInfo("11. Neglect", 2),
            };
        }
    }
}
