using System.Collections.Generic;
using System.Linq;
using Telranor.eNet.Workflow.Database.Entities;
using Telranor.eNet.Workflow.Enums;
using Telranor.eNet.Workflow.Service;
using Newtonsoft.Json.Linq;

namespace Telranor.eNet.Workflow.Controls.StartArguments
{
	/// <summary>
	/// Start argument that presets the case type, read from "caseType" and "controlName".
	/// </summary>
	public class SetCaseType
	{
		public string CaseType { get; set; }
		public string ControlName { get; set; }

		protected SetCaseType(JToken controlToken)
		{
			CaseType = controlToken.ParseString("caseType");
			ControlName = controlToken.ParseString("controlName");
		}

		/// <summary>
		/// Returns null only when the token is absent; a token without "caseType" still gives an
		/// instance whose Apply does nothing.
		/// </summary>
		public static SetCaseType FromJson(JToken controlToken)
		{
			if (controlToken == null)
				return null;

			return new SetCaseType(controlToken);
		}

		/// <summary>
		/// Sets the case type on the template control. For a missing or simple control a case type event
		/// is added. For a radio-button group the radio button whose text matches the case type is checked
		/// and clicked; for a dropdown the matching item is selected.
		/// </summary>
		// skipControlNames: control names that setControlValues will set afterwards; no case type handling
		// is done for those controls.
		public void Apply(TemplateControl templateControl, HashSet<string> skipControlNames = null)
		{
			if (string.IsNullOrEmpty(CaseType))
				return;

			// The template and its case get the type before any control handling, even when the
			// control is skipped below.
			templateControl.CaseType = CaseType;
			templateControl.Case.Type = CaseType;

			// A later setControlValues entry targets the same control and supplies its value, so skip
			// the case type handling for that control here.
			if (!string.IsNullOrEmpty(ControlName) && skipControlNames != null && skipControlNames.Contains(ControlName))
				return;

			Control control = null;
			if (!string.IsNullOrEmpty(ControlName))
				control = templateControl.GetControl(ControlName, ControlType.Undefined);

			// With no control name, or a name that resolves to neither a radio group nor a
			// dropdown (including not found), a CaseTypeEvent is added instead.
			if (control is RadioButtonGroupControl || control is DropDownControl)
			{
				if (control is RadioButtonGroupControl rbControl)
				{
					// The setCaseType value is one of the radio button Text strings. Check the matching
					// radio button and run its click handling.
					var rb = rbControl.RadioButtons.FirstOrDefault(b => b.Text == CaseType);
					// If no radio button text equals the case type exactly, nothing is checked and
					// no event is added.
					if (rb != null)
					{
						rb.IsChecked = true;
						rbControl.RadioButton_OnClicked(rb, true);
					}
				}
				else if (control is DropDownControl ddControl)
				{
					// The setCaseType value is passed to the dropdown as its argument value.
					ddControl.SetArgumentValue(CaseType);
				}
			}
			else
			{
				templateControl.AddEventAsync(new CaseTypeEvent
				{
					CaseType = CaseType,
					SubTypeId = EventSubTypeId.Set,
				});
			}
		}
	}
}
