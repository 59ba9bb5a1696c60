/*
 * Holds a status message with its type and color, and turns the color into a brush found by
 * resource key.
 */
using System.Windows.Media;

namespace Telranor.eNet.Authorization;

public class StatusText
{
	public StatusType Type { get; set; }

	public string Text { get; set; }

	public StatusColor Color { get; set; }

	public Brush Brush
	{
		get
		{
			switch (Color)
			{
				// Gray and any unlisted color fall through to the default "TextBrush" below.
				case StatusColor.Gray:
					break;
				case StatusColor.Green:
					return Workflow.Controls.Helper.Get<Brush>("GreenBrush");
				case StatusColor.Orange:
					return Workflow.Controls.Helper.Get<Brush>("OrangeBrush");
				case StatusColor.Red:
					return Workflow.Controls.Helper.Get<Brush>("RedBrush");
			}

			return Workflow.Controls.Helper.Get<Brush>("TextBrush");
		}
	}
}
