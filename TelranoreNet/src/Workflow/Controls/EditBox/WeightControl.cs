/*
 * Edit box for a weight whose view adds a red warning that the value must be entered in kilograms.
 * The base TextBox is fixed at 100 wide and placed beside the warning in a horizontal panel, and
 * that panel goes into the label row.
 */
using Newtonsoft.Json.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Telranor.eNet.Workflow.Controls.EditBox
{
	public class WeightControl : EditBoxControlBase
	{
		protected WeightControl(JToken controlToken, TemplateControl templateControl) : base(controlToken, templateControl)
		{
		}

		public static WeightControl FromJson(JToken controlToken, TemplateControl templateControl)
		{
			return new WeightControl(controlToken, templateControl);
		}

		public override FrameworkElement CreateView(bool isWrapped = false)
		{
			var editControl = base.CreateView(isWrapped);
			editControl.Width = 100;

			var label = new TextBlock
			{
				Text = $"Weight MUST be entered in kilograms!",
				Style = Helper.Get<System.Windows.Style>("SmallCapsTextBlockStyle"),
				Foreground = Helper.Get<Brush>("RedBrush"),
				Margin = new Thickness(5, 0, 0, 0),
			};

			var panel = new StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal };
			panel.Children.Add(editControl);
			panel.Children.Add(label);

			// False is passed for wrapping here, whatever isWrapped value was given to the base
			// view.
			var grid = CreateLabelRow(CreateLabel(), panel, false);
			return FinalizeView(grid);

		}
	}
}
