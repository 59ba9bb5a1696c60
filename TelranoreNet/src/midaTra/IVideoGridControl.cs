/*
 * Places video tiles either in a grid sized by SetGridSize or in a sidebar, with add and remove
 * calls for each area.
 */
namespace Telranor.eNet.midaTra
{
    public interface IVideoGridControl
    {
        void SetGridSize(int rowCount, int columnCount);

        void AddGridVideo(IVideoControl videoControl);
        void RemoveGridVideo(IVideoControl videoControl);
    
        void AddSidebarVideo(IVideoControl videoControl);
        void RemoveSidebarVideo(IVideoControl videoControl);
    }
}
