/*
 * Reads control names from the "showControls" JSON property and, when applied, enables and then
 * shows each named control.
 */
using Newtonsoft.Json.Linq;

namespace Telranor.eNet.Workflow.Controls.Arrays
{
	public class AcknowledgeShowControls : ControlArray
	{
		public static AcknowledgeShowControls FromJson(JToken parent, TemplateControl templateControl)
		{
			return FromJson<AcknowledgeShowControls>(parent, "showControls", templateControl);
		}

		public override void Apply()
		{
			Apply(Action.ShowAndEnable);
		}
	}
}
