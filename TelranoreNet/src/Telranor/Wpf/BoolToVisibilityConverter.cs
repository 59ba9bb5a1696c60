namespace Telranor.Wpf
{
    /// <summary>
    /// Converts between <see cref="bool"/> and <see cref="System.Windows.Visibility"/>.
    /// </summary>
    /// <example>
    /// <code><![CDATA[<converters:BoolToVisibilityConverter x:Key="BoolToVisConverter" />]]></code>
    /// </example>
    public sealed class BoolToVisibilityConverter : BooleanConverter<System.Windows.Visibility>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BoolToVisibilityConverter"/> class.
        /// </summary>
        public BoolToVisibilityConverter()
            : base(System.Windows.Visibility.Visible, System.Windows.Visibility.Collapsed)
        {
        }
    }
}
