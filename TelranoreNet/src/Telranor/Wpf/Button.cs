/*
 * Registers attached dependency properties under the Button owner type so that markup can put
 * extra per-element settings on any element. These settings are normal and hover images,
 * visibility of the image and text parts, a column, span and horizontal alignment for each part, a
 * panel alignment, a shared size group name and a blinking flag. Each property has a static
 * registration field and a static Get/Set pair that reads or writes the value on the target
 * object. No instance state exists, so values live only on the elements they are set on. Unset
 * properties read back their registered defaults.
 */
namespace Telranor.Wpf
{
	using System.Windows;
	using System.Windows.Media;


	/// <summary>
	/// The class only serves as the owner type and as the host of the static accessors; instances
	/// of it carry none of these values.
	/// </summary>
	public class Button : DependencyObject
	{
		#region Image Property

		/// <summary>
		/// GetValue returns the registered default, null, when nothing was set on obj, so callers
		/// must handle a null image; a null obj throws.
		/// </summary>
		public static ImageSource GetImage(DependencyObject obj)
		{
			return (ImageSource)obj.GetValue(ImageProperty);
		}

		/// <summary>
		/// The XAML processor finds this pair by the Get or Set prefix plus the registered name, so
		/// renaming a method without the registration breaks attribute syntax such as Button.Image
		/// in markup.
		/// </summary>
		public static void SetImage(DependencyObject obj, ImageSource value)
		{
			obj.SetValue(ImageProperty, value);
		}

		/// <summary>
		/// The metadata default must match the property type, or registration throws when the class
		/// is first initialized; null is accepted for a reference type like ImageSource.
		/// </summary>
		public static readonly DependencyProperty ImageProperty =
			DependencyProperty.RegisterAttached("Image", typeof(ImageSource), typeof(Button),
				new UIPropertyMetadata(null));

		#endregion

		#region ImageOver Property

		public static ImageSource GetImageOver(DependencyObject obj)
		{
			return (ImageSource)obj.GetValue(ImageOverProperty);
		}

		public static void SetImageOver(DependencyObject obj, ImageSource value)
		{
			obj.SetValue(ImageOverProperty, value);
		}

		/// <summary>
		/// Stored independently of Image, with no fallback to Image when unset, so reading it unset
		/// returns null.
		/// </summary>
		public static readonly DependencyProperty ImageOverProperty =
			DependencyProperty.RegisterAttached("ImageOver", typeof(ImageSource), typeof(Button),
				new UIPropertyMetadata(null));

		#endregion

		#region ImageVisibility Property

		public static Visibility GetImageVisibility(DependencyObject obj)
		{
			// The unboxing cast cannot fail on an unset element because the default is a boxed
			// Visibility value.
			return (Visibility)obj.GetValue(ImageVisibilityProperty);
		}

		public static void SetImageVisibility(DependencyObject obj, Visibility value)
		{
			obj.SetValue(ImageVisibilityProperty, value);
		}

		/// <summary>
		/// Reads back Visible until markup or code sets Hidden or Collapsed.
		/// </summary>
		public static readonly DependencyProperty ImageVisibilityProperty =
			DependencyProperty.RegisterAttached("ImageVisibility", typeof(Visibility), typeof(Button),
				new UIPropertyMetadata(Visibility.Visible));

		#endregion


		#region TextVisibility Property

		public static Visibility GetTextVisibility(DependencyObject obj)
		{
			return (Visibility)obj.GetValue(TextVisibilityProperty);
		}

		public static void SetTextVisibility(DependencyObject obj, Visibility value)
		{
			obj.SetValue(TextVisibilityProperty, value);
		}

		public static readonly DependencyProperty TextVisibilityProperty =
			DependencyProperty.RegisterAttached("TextVisibility", typeof(Visibility), typeof(Button),
				new UIPropertyMetadata(Visibility.Visible));

		#endregion


		#region TextColumn Property

		/// <summary>
		/// With nothing set this returns 0, and the span accessor returns 1, matching the defaults
		/// of Grid.Column and Grid.ColumnSpan.
		/// </summary>
		public static int GetTextColumn(DependencyObject obj)
		{
			return (int)obj.GetValue(TextColumnProperty);
		}

		public static void SetTextColumn(DependencyObject obj, int value)
		{
			obj.SetValue(TextColumnProperty, value);
		}

		/// <summary>
		/// The default must remain a boxed int; a default of 0.0 or 0L would not match typeof(int)
		/// and registration would throw.
		/// </summary>
		public static readonly DependencyProperty TextColumnProperty =
			DependencyProperty.RegisterAttached("TextColumn", typeof(int), typeof(Button),
				new UIPropertyMetadata(0));

		#endregion

		#region TextColumnSpan Property

		public static int GetTextColumnSpan(DependencyObject obj)
		{
			return (int)obj.GetValue(TextColumnSpanProperty);
		}

		public static void SetTextColumnSpan(DependencyObject obj, int value)
		{
			obj.SetValue(TextColumnSpanProperty, value);
		}

		/// <summary>
		/// No validation callback is registered, so a span of 0 or a negative value is stored as
		/// given.
		/// </summary>
		public static readonly DependencyProperty TextColumnSpanProperty =
			DependencyProperty.RegisterAttached("TextColumnSpan", typeof(int), typeof(Button),
				new UIPropertyMetadata(1));

		#endregion

		#region TextHorizontalAlignment Property

		public static HorizontalAlignment GetTextHorizontalAlignment(DependencyObject obj)
		{
			return (HorizontalAlignment)obj.GetValue(TextHorizontalAlignmentProperty);
		}

		public static void SetTextHorizontalAlignment(DependencyObject obj, HorizontalAlignment value)
		{
			obj.SetValue(TextHorizontalAlignmentProperty, value);
		}

		/// <summary>
		/// The text, image and panel alignments each default to Center and are stored independently
		/// of one another.
		/// </summary>
		public static readonly DependencyProperty TextHorizontalAlignmentProperty =
			DependencyProperty.RegisterAttached("TextHorizontalAlignment", typeof(HorizontalAlignment), typeof(Button),
				new UIPropertyMetadata(HorizontalAlignment.Center));

		#endregion


		#region ImageColumn Property

		public static int GetImageColumn(DependencyObject obj)
		{
			return (int)obj.GetValue(ImageColumnProperty);
		}

		public static void SetImageColumn(DependencyObject obj, int value)
		{
			obj.SetValue(ImageColumnProperty, value);
		}

		public static readonly DependencyProperty ImageColumnProperty =
			DependencyProperty.RegisterAttached("ImageColumn", typeof(int), typeof(Button),
				new UIPropertyMetadata(0));

		#endregion

		#region ImageColumnSpan Property

		public static int GetImageColumnSpan(DependencyObject obj)
		{
			return (int)obj.GetValue(ImageColumnSpanProperty);
		}

		public static void SetImageColumnSpan(DependencyObject obj, int value)
		{
			obj.SetValue(ImageColumnSpanProperty, value);
		}

		public static readonly DependencyProperty ImageColumnSpanProperty =
			DependencyProperty.RegisterAttached("ImageColumnSpan", typeof(int), typeof(Button),
				new UIPropertyMetadata(1));

		#endregion

		#region ImageHorizontalAlignment Property

		public static HorizontalAlignment GetImageHorizontalAlignment(DependencyObject obj)
		{
			return (HorizontalAlignment)obj.GetValue(ImageHorizontalAlignmentProperty);
		}

		public static void SetImageHorizontalAlignment(DependencyObject obj, HorizontalAlignment value)
		{
			obj.SetValue(ImageHorizontalAlignmentProperty, value);
		}

		public static readonly DependencyProperty ImageHorizontalAlignmentProperty =
			DependencyProperty.RegisterAttached("ImageHorizontalAlignment", typeof(HorizontalAlignment), typeof(Button),
				new UIPropertyMetadata(HorizontalAlignment.Center));

		#endregion


		#region PanelHorizontalAlignment Property

		public static HorizontalAlignment GetPanelHorizontalAlignment(DependencyObject obj)
		{
			return (HorizontalAlignment)obj.GetValue(PanelHorizontalAlignmentProperty);
		}

		public static void SetPanelHorizontalAlignment(DependencyObject obj, HorizontalAlignment value)
		{
			obj.SetValue(PanelHorizontalAlignmentProperty, value);
		}

		public static readonly DependencyProperty PanelHorizontalAlignmentProperty =
			DependencyProperty.RegisterAttached("PanelHorizontalAlignment", typeof(HorizontalAlignment), typeof(Button),
				new UIPropertyMetadata(HorizontalAlignment.Center));

		#endregion


		#region SharedSizeGroup Property

		public static string GetSharedSizeGroup(DependencyObject obj)
		{
			return (string)obj.GetValue(SharedSizeGroupProperty);
		}

		public static void SetSharedSizeGroup(DependencyObject obj, string value)
		{
			obj.SetValue(SharedSizeGroupProperty, value);
		}

		/// <summary>
		/// A null default means no group is named; any string, including an empty one, is stored as
		/// given.
		/// </summary>
		public static readonly DependencyProperty SharedSizeGroupProperty =
			DependencyProperty.RegisterAttached("SharedSizeGroup", typeof(string), typeof(Button),
				new UIPropertyMetadata(null));

		#endregion

		#region IsBlinking Property

		public static bool GetIsBlinking(DependencyObject obj)
		{
			return (bool)obj.GetValue(IsBlinkingProperty);
		}

		public static void SetIsBlinking(DependencyObject obj, bool value)
		{
			obj.SetValue(IsBlinkingProperty, value);
		}

		/// <summary>
		/// Only stores the flag: no property-changed callback is registered, so changing it runs no
		/// code in this class.
		/// </summary>
		public static readonly DependencyProperty IsBlinkingProperty =
			DependencyProperty.RegisterAttached("IsBlinking", typeof(bool), typeof(Button),
				new UIPropertyMetadata(false));

		#endregion
	}
}
