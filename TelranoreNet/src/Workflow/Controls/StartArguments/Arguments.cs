/*
 * Holds start arguments read from JSON: an optional case type and optional control values.
 * FromJson returns null when neither part is present. Apply sets the case type first and the
 * control values second, passing the control-value names so the case type step leaves those
 * controls alone.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Telranor.eNet.Workflow.Controls.StartArguments
{
	public class Arguments
	{
		public SetCaseType SetCaseType { get; private set; }
		public SetControlValues SetControlValues { get; private set; }

		private Arguments()
		{
		}

		public static Arguments FromJson(JToken parent)
		{
			if (parent == null)
				return null;

			var arguments = new Arguments
			{
				SetCaseType = SetCaseType.FromJson(parent["setCaseType"]),
				SetControlValues = SetControlValues.FromJson(parent["setControlValues"]),
			};

			if (arguments.SetCaseType == null && arguments.SetControlValues == null)
				return null;

			return arguments;
		}

		public void Apply(TemplateControl templateControl)
		{
			// Controls named in setControlValues are set after the case type, so SetCaseType skips
			// its own handling for those controls.
			var skipTypeEventControlNames = new HashSet<string>(SetControlValues?.Entries.Keys ?? Enumerable.Empty<string>());
			SetCaseType?.Apply(templateControl, skipTypeEventControlNames);
			SetControlValues?.Apply(templateControl);
		}
	}
}
