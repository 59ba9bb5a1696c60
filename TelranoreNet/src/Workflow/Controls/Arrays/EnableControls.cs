/*
 * Reads control names from the "enableControls" JSON property and enables each named control,
 * passing true, when Apply runs.
 */
using Newtonsoft.Json.Linq;

namespace Telranor.eNet.Workflow.Controls.Arrays
{
	public class EnableControls : ControlArray
	{
		public static EnableControls FromJson(JToken parent, TemplateControl templateControl)
		{
			return FromJson<EnableControls>(parent, "enableControls", templateControl);
		}

		public override void Apply()
		{
			Apply(Action.Enable);
		}
	}
}
