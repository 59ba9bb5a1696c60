/*
 * Declares a video tile with a host element, a UI control, a local flag, an id and a settable grid
 * position. It also declares a grid that sets its size and adds or removes tiles in the grid or a
 * sidebar.
 */
using System.Windows;

namespace Telranor.eNet.Video.Controls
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

    public interface IVideoGridControl
    {
        void SetGridSize(int rowCount, int columnCount);
        void AddGridVideo(IVideoControl videoControl);
        void RemoveGridVideo(IVideoControl videoControl);
        void AddSidebarVideo(IVideoControl videoControl);
        void RemoveSidebarVideo(IVideoControl videoControl);
    }
}
