/*
 * Reads control names from the "hideControls" JSON property and hides each one, passing true, when
 * Apply runs.
 */
using Newtonsoft.Json.Linq;

namespace Telranor.eNet.Workflow.Controls.Arrays
{
	public class HideControls : ControlArray
	{
		public static HideControls FromJson(JToken parent, TemplateControl templateControl)
		{
			return FromJson<HideControls>(parent, "hideControls", templateControl);
		}

		public override void Apply()
		{
			Apply(Action.Hide);
		}
	}
}
