namespace Telranor.Wpf
{
    /// <summary>
    /// Converts an inverted (not) <see cref="bool"/> value to a <see cref="System.Windows.Visibility"/> value.
    /// </summary>
    /// <example>
    /// <code><![CDATA[<converters:InvertedBoolToVisibilityConverter x:Key="InvertedBoolToVisConverter" />]]></code>
    /// </example>
    public sealed class InvertedBoolToVisibilityConverter : BooleanConverter<System.Windows.Visibility>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InvertedBoolToVisibilityConverter"/> class.
        /// </summary>
        public InvertedBoolToVisibilityConverter()
            : base(System.Windows.Visibility.Collapsed, System.Windows.Visibility.Visible)
        {
        }
    }
}
