/*
 * Reads control names from the "startBlinkingControls" JSON property and starts blinking on each
 * named control when Apply runs.
 */
using Newtonsoft.Json.Linq;

namespace Telranor.eNet.Workflow.Controls.Arrays
{
	public class StartBlinkingControls : ControlArray
	{
		public static StartBlinkingControls FromJson(JToken parent, TemplateControl templateControl)
		{
			return FromJson<StartBlinkingControls>(parent, "startBlinkingControls", templateControl);
		}

		public override void Apply()
		{
			Apply(Action.StartBlinking);
		}
	}
}
