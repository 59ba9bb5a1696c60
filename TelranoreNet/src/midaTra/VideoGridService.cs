/*
 * Keeps video controls split between a bounded grid and an overflow sidebar, and reports each
 * change to an optional view through IVideoGridControl. Adding to the grid falls back to the
 * sidebar once the grid holds MaxRowCount times MaxColumnCount items. Each grid change recomputes
 * the smallest row and column counts that fit the items, then gives each item a row-major Row and
 * Column. Items that no longer fit are moved to the sidebar.
 */
using System.Collections.Generic;
using System.Linq;

namespace Telranor.eNet.midaTra {
    public class VideoGridService {

        private readonly IVideoGridControl _videoGridControl;
        public int MaxRowCount { get; private set; }
        public int MaxColumnCount { get; private set; }
        /// <summary>
        /// Grid capacity is zero when either maximum is zero, so AddToGrid then sends every control
        /// to the sidebar.
        /// </summary>
        private int _maxGridItemCount {
            get {
                return MaxRowCount * MaxColumnCount;
            }
        }

        public int RowCount { get; private set; }
        public int ColumnCount { get; private set; }

        public List<IVideoControl> GridControls { get; } = new List<IVideoControl>();
        public List<IVideoControl> SidebarControls { get; } = new List<IVideoControl>();

        /// <summary>
        /// With the default zero maximums, the grid holds nothing until SetMaxGridSize raises them.
        /// </summary>
        public VideoGridService(IVideoGridControl videoGridControl, int maxRowCount = 0, int maxColumnCount = 0) {
            _videoGridControl = videoGridControl;
            SetMaxGridSize(maxRowCount, maxColumnCount);
        }

        /// <summary>
        /// Sets the maximum possible grid size.
        /// </summary>
        public void SetMaxGridSize(int maxRowCount, int maxColumnCount) {
            if (maxRowCount < 0) maxRowCount = 0;
            if (maxColumnCount < 0) maxColumnCount = 0;
            MaxRowCount = maxRowCount;
            MaxColumnCount = maxColumnCount;
            // Shrinking the maximums relays out at once, pushing grid items beyond the new
            // capacity into the sidebar.
            UpdateGridSizeAndVideoCoordinates();
        }

        /// <summary>
        /// Lazily yields grid items first, then sidebar items; changing either list while
        /// enumerating throws.
        /// </summary>
        public IEnumerable<IVideoControl> Controls {
            get {
                foreach (var item in GridControls)
                    yield return item;
                foreach (var item in SidebarControls)
                    yield return item;
            }
        }
        public void AddToGrid(IVideoControl videoControl) {
            if (GridControls.Count < _maxGridItemCount) {
                GridControls.Add(videoControl);
                // Layout is updated before the view is told of the new video, so its Row and
                // Column are already set.
                UpdateGridSizeAndVideoCoordinates();
                _videoGridControl?.AddGridVideo(videoControl);
            } else {
                AddToSidebar(videoControl);
            }
        }

        private void UpdateGridSizeAndVideoCoordinates() {
            UpdateGridSize();
            UpdateVideoControlCoordinates();
        }
        private void UpdateGridSize() {
            int rowCount = 0;
            int columnCount = 0;
            if (GridControls.Count > 0) {
                // Grows columns and rows alternately, column first, until the items fit or both
                // maximums are reached. Example: max 3x3 with 5 items goes to column 1, row 1,
                // column 2, row 2, column 3, stopping at 2 rows by 3 columns since 6 >= 5.
                while (rowCount < MaxRowCount || columnCount < MaxColumnCount) {
                    if (columnCount < MaxColumnCount) {
                        columnCount++;
                        if (GridControls.Count <= rowCount * columnCount)
                            break;
                    }

                    if (rowCount < MaxRowCount) {
                        rowCount++;
                        if (GridControls.Count <= rowCount * columnCount)
                            break;
                    }
                }
            }
            RowCount = rowCount;
            ColumnCount = columnCount;
            _videoGridControl?.SetGridSize(rowCount, columnCount);
        }
        private void UpdateVideoControlCoordinates() {
            int row = 0;
            int column = -1;
            List<IVideoControl> removeTickets = new List<IVideoControl>();
            // Fills row-major: column advances up to ColumnCount - 1, then wraps to the next row;
            // items past the last cell are queued for the sidebar.
            foreach (IVideoControl item in GridControls) {
                
                if (column < ColumnCount - 1) {
                    column++;
                } else if (row < RowCount - 1) {
                    column = 0;
                    row++;
                } else {
                    removeTickets.Add(item);
                    continue;
                }
                item.Row = row;
                item.Column = column;
            }
            // Removal happens in this second loop because changing GridControls inside its own
            // foreach would throw.
            foreach (var item in removeTickets) {
                GridControls.Remove(item);
                _videoGridControl.RemoveGridVideo(item);
                AddToSidebar(item);
            }
        }

        public void RemoveAllVideos() {
            // The view is notified before the lists are cleared, so it still receives each item.
            foreach (var item in GridControls)
                _videoGridControl.RemoveGridVideo(item);
            foreach (var item in SidebarControls)
                _videoGridControl.RemoveSidebarVideo(item);
            GridControls.Clear();
            SidebarControls.Clear();
            // With no grid items this reports a 0 by 0 grid.
            UpdateGridSizeAndVideoCoordinates();
        }

        public void Remove(IVideoControl videoControl) {
            // Grid membership is checked first; a control in neither list is ignored.
            if (GridControls.Contains(videoControl)) {
                RemoveFromGrid(videoControl);
            } else if (SidebarControls.Contains(videoControl)) {
                RemoveFromSidebar(videoControl);
            }
        }
        public void RemoveFromGrid(IVideoControl videoControl) {
            GridControls.Remove(videoControl);
            _videoGridControl.RemoveGridVideo(videoControl);
            UpdateGridSizeAndVideoCoordinates();
        }
        public void AddToSidebar(IVideoControl videoControl) {
            SidebarControls.Add(videoControl);
            _videoGridControl.AddSidebarVideo(videoControl);
        }
        /// <summary>
        /// No relayout here, since sidebar items have no grid coordinates.
        /// </summary>
        public void RemoveFromSidebar(IVideoControl videoControl) {
            SidebarControls.Remove(videoControl);
            _videoGridControl.RemoveSidebarVideo(videoControl);
        }
    }
}
