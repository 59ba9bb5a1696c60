using System.Windows.Controls;

namespace Telranor.Wpf
{
    /// <summary>
    /// The picture of the call windows; it shows its Source like any image.
    /// </summary>
    public class GifImage : Image
    {
    }
}
