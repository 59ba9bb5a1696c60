using System.Windows.Controls;

namespace Telranor.Wpf
{
    /// <summary>
    /// A busy indicator: a small progress bar that runs without end while it is visible.
    /// </summary>
    public class Spinner : ProgressBar
    {
        public Spinner()
        {
            IsIndeterminate = true;
            Width = 60;
            Height = 12;
        }
    }
}
