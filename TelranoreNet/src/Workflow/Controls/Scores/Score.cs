/*
 * Holds the label and help text for the total row under a score control's rows. FromJson returns
 * null when the token is absent, and no total row is drawn in that case.
 */
using Telranor.eNet.Workflow.Service;
using Newtonsoft.Json.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Telranor.eNet.Workflow.Controls.Scores
{
    public class Score
    {
        public string Label { get; set; }

        public string Help { get; set; }

        public static Score FromJson(JToken scoreToken)
        {
            if (scoreToken == null)
                return null;

            return new Score
            {
                Label = scoreToken.ParseString("label"),
                Help = scoreToken.ParseString("help"),
            };
        }
    }
}
