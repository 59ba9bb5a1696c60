/*
 * Reads control names from the "stopBlinkingControls" JSON property and stops blinking on each
 * named control when Apply runs.
 */
using Newtonsoft.Json.Linq;

namespace Telranor.eNet.Workflow.Controls.Arrays
{
	public class StopBlinkingControls : ControlArray
	{
		public static StopBlinkingControls FromJson(JToken parent, TemplateControl templateControl)
		{
			return FromJson<StopBlinkingControls>(parent, "stopBlinkingControls", templateControl);
		}

		public override void Apply()
		{
			Apply(Action.StopBlinking);
		}
	}
}
