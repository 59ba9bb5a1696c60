/*
 * Holds a blink setting read from the "blink" child of a JSON token: an interval in milliseconds
 * and an optional background colour. FromJson returns null when the parent or that child is
 * absent.
 */
using System.Windows.Media;
using Telranor.eNet.Workflow.Service;
using Newtonsoft.Json.Linq;

namespace Telranor.eNet.Workflow.Controls
{
    public class Blink
    {
        public int IntervalInMs { get; set; }
        public Color? BackgroundColor { get; set; }

        public static Blink FromJson(JToken parent)
        {
            var blinkToken = parent?["blink"];
            if (blinkToken == null) return null;

            return new Blink() 
            { 
                IntervalInMs = blinkToken.ParseInt("intervalInMs"), 
                BackgroundColor = blinkToken.ParseColor("backgroundColor")
            };
        }
    }
}
