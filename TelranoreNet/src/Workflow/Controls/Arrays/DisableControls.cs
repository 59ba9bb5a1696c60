/*
 * Reads control names from the "disableControls" JSON property and disables each named control
 * when Apply runs.
 */
using Newtonsoft.Json.Linq;

namespace Telranor.eNet.Workflow.Controls.Arrays
{
	public class DisableControls : ControlArray
	{
		public static DisableControls FromJson(JToken parent, TemplateControl templateControl)
		{
			return FromJson<DisableControls>(parent, "disableControls", templateControl);
		}

		public override void Apply()
		{
			Apply(Action.Disable);
		}
	}
}
