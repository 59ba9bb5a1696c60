/*
 * Registers one attached property, DotImage, under the RadioButton owner so markup can attach an
 * image to any element; its static Get/Set pair reads or writes it, and it defaults to null.
 */
namespace Telranor.Wpf
{
	using System.Windows;
	using System.Windows.Media;


	public class RadioButton
	{
		#region DotImage Property

		public static ImageSource GetDotImage(DependencyObject obj)
		{
			return (ImageSource)obj.GetValue(DotImageProperty);
		}

		public static void SetDotImage(DependencyObject obj, ImageSource value)
		{
			obj.SetValue(DotImageProperty, value);
		}

		public static readonly DependencyProperty DotImageProperty =
			DependencyProperty.RegisterAttached("DotImage", typeof(ImageSource), typeof(RadioButton),
				new UIPropertyMetadata(null));

		#endregion
	}
}
