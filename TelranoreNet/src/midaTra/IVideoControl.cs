/*
 * Describes one video tile: WPF host elements, a local flag, an id, and a settable grid cell.
 */
using System.Windows;

namespace Telranor.eNet.midaTra
{
    public interface IVideoControl
    {
        FrameworkElement VideoHost { get; }
        UIElement Control { get; }
        bool IsLocal { get; }
        uint Id { get; }

        int Row { get; set; }
        int Column { get; set; }
    }
}
