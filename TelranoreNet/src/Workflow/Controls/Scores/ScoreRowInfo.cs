/*
 * Describes one score row: its label, the score values it offers and optional help text. The
 * public constructor builds the fixed built-in rows, and FromJson builds rows from the template.
 */
using Telranor.eNet.Workflow.Service;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;

namespace Telranor.eNet.Workflow.Controls.Scores
{
    public class ScoreRowInfo
    {
        public string Label { get; set; }
        public List<int> Scores { get; set; }
        public string Help { get; set; }

        /// <summary>
        /// The range runs from 0 up to endNumber inclusive: 4 gives 0–4, and the default of 2 gives
        /// 0, 1 and 2.
        /// </summary>
        public ScoreRowInfo(string label, int endNumber = 2)
        {
            Label = label;
            Scores = Enumerable.Range(0, endNumber + 1).ToList();
        }

        private ScoreRowInfo()
        {
        }

        public static ScoreRowInfo FromJson(JToken rowToken, TemplateControl templateControl)
        {
            // Scores from the JSON are used as given, in any order and possibly repeated. A
            // missing "scores" key gives an empty list, so that row has no buttons.
            return new ScoreRowInfo
            {
                Label = rowToken.ParseString("label"),
                Scores = rowToken.ParseArray<int>("scores") ?? new List<int>(),
                Help = rowToken.ParseString("help")
            };
        }
    }
}
