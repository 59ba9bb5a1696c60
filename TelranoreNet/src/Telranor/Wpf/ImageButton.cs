namespace Telranor.Wpf
{
	using System.Windows;

	/// <summary>
	/// Holder for the attached texts of an image button (the alert status and the date it
	/// changes), like <see cref="Button"/>; every member is static.
	/// </summary>
	public class ImageButton : DependencyObject
	{
		public static string GetAlertStatusText(DependencyObject obj)
		{
			return (string)obj.GetValue(AlertStatusTextProperty);
		}

		public static void SetAlertStatusText(DependencyObject obj, string value)
		{
			obj.SetValue(AlertStatusTextProperty, value);
		}

		public static readonly DependencyProperty AlertStatusTextProperty =
			DependencyProperty.RegisterAttached("AlertStatusText", typeof(string), typeof(ImageButton),
				new UIPropertyMetadata(null));

		public static string GetAlertDateText(DependencyObject obj)
		{
			return (string)obj.GetValue(AlertDateTextProperty);
		}

		public static void SetAlertDateText(DependencyObject obj, string value)
		{
			obj.SetValue(AlertDateTextProperty, value);
		}

		public static readonly DependencyProperty AlertDateTextProperty =
			DependencyProperty.RegisterAttached("AlertDateText", typeof(string), typeof(ImageButton),
				new UIPropertyMetadata(null));
	}
}
