/*
 * Reads control names from the "showControls" JSON property and shows each named control when
 * Apply runs.
 */
using Newtonsoft.Json.Linq;

namespace Telranor.eNet.Workflow.Controls.Arrays
{
	public class ShowControls : ControlArray
	{
		public static ShowControls FromJson(JToken parent, TemplateControl templateControl)
		{
			return FromJson<ShowControls>(parent, "showControls", templateControl);
		}

		public override void Apply()
		{
			Apply(Action.Show);
		}
	}
}
