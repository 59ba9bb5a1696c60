/*
 * A score control whose rows come from the template JSON instead of a built-in list. An optional
 * "score" object describes the total row. Selection, totalling and value storage are all handled
 * by ScoreControlBase.
 */
using Telranor.eNet.Workflow.Enums;
using Telranor.eNet.Workflow.Service;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace Telranor.eNet.Workflow.Controls.Scores
{
    public class CustomScoreControl : ScoreControlBase
    {
        // Json properties
        public List<ScoreRowInfo> Rows { get; set; }

        protected override Score Score { get; set; }

        private CustomScoreControl(JToken controlToken, TemplateControl templateControl) : base(controlToken, templateControl)
        {
        }

        /// <summary>
        /// When "score" is absent, Score.FromJson returns null and the view shows no total row.
        /// </summary>
        public static CustomScoreControl FromJson(JToken controlToken, TemplateControl templateControl)
        {
            var scoreToken = controlToken?["score"];

            return new CustomScoreControl(controlToken, templateControl)
            {
                Rows = controlToken.ParseArray("rows", ScoreRowInfo.FromJson, templateControl),
                Score = Score.FromJson(scoreToken),
            };
        }

        /// <summary>
        /// Missing rows give an empty list, so the view has no button rows and the total stays
        /// null.
        /// </summary>
        protected override List<ScoreRowInfo> GetRowInfos()
        {
            return Rows ?? new List<ScoreRowInfo>();
        }
    }
}
