namespace Telranor.eNet.Video.Zoom.Custom.Control
{
    /// <summary>
    /// The WinForms control that a WindowsFormsHost in VideoControl holds; the meeting SDK draws
    /// a participant's video into its native window (its Handle).
    /// </summary>
    public class ZoomWindowHostControl : System.Windows.Forms.UserControl
    {
    }
}
