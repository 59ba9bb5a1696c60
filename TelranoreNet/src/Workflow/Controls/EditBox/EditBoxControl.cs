/*
 * Plain labelled edit box. Its FromJson returns a CaseSummaryControl whenever the control's JSON
 * has an "expression" property, so callers receive either type through IEditBoxControl.
 */
using System.Windows;
using System.Windows.Controls;
using Newtonsoft.Json.Linq;
using Telranor.eNet.Workflow.Controls.CaseSummary;

namespace Telranor.eNet.Workflow.Controls.EditBox
{
	public class EditBoxControl : EditBoxControlBase, IEditBoxControl
	{
		protected EditBoxControl(JToken controlToken, TemplateControl templateControl) : base(controlToken, templateControl)
		{
		}

		public static IEditBoxControl FromJson(JToken controlToken, TemplateControl templateControl)
		{
			// A null token skips this check and yields a plain EditBoxControl.
			if (controlToken?.SelectToken("expression") != null)
				return new CaseSummaryControl(controlToken, templateControl);

			return new EditBoxControl(controlToken, templateControl);
		}

		public override FrameworkElement CreateView(bool isWrapped = false)
		{
			var label = CreateLabel();
			var editControl = base.CreateView(isWrapped);
			// The label and the TextBox from the base view are placed in one row, which is then
			// finalized.
			var grid = CreateLabelRow(label, editControl, isWrapped);
			return FinalizeView(grid);
		}
	}
}
