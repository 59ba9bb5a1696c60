/*
 * Splits video controls between a grid of at most MaxRowCount by MaxColumnCount cells and a
 * sidebar for the overflow, and mirrors every change onto an IVideoGridControl. Any change to grid
 * membership or maximum size recomputes the grid's dimensions and then reassigns Row and Column in
 * list order. Controls that no longer fit after a shrink are moved to the sidebar. Controls yields
 * grid entries first, then sidebar entries.
 */
using System;
using System.Collections.Generic;
using Telranor.eNet.Video.Controls;

namespace Telranor.eNet.Video.Services;

public class VideoGridService
{
    readonly IVideoGridControl _videoGridControl;

    // Maximum number of live tiles
    public const int LiveTileCap = 9;

    public int MaxRowCount { get; private set; }
    public int MaxColumnCount { get; private set; }

    /// <summary>
    /// With the default maximums of 0 this is 0, so AddToGrid sends every control to the sidebar
    /// until SetMaxGridSize raises the limits.
    /// </summary>
    int _maxGridItemCount => MaxRowCount * MaxColumnCount;

    public int RowCount { get; private set; }
    public int ColumnCount { get; private set; }
    public List<IVideoControl> GridControls { get; } = new();
    public List<IVideoControl> SidebarControls { get; } = new();


    public VideoGridService(IVideoGridControl videoGridControl, int maxRowCount = 0, int maxColumnCount = 0)
    {
        _videoGridControl = videoGridControl;

        SetMaxGridSize(maxRowCount, maxColumnCount);
    }

    public void SetMaxGridSize(int maxRowCount, int maxColumnCount)
    {
        // Handle negative input
        if (maxRowCount < 0)
            maxRowCount = 0;
        if (maxColumnCount < 0)
            maxColumnCount = 0;

        MaxRowCount = maxRowCount;
        MaxColumnCount = maxColumnCount;

        UpdateGridSizeAndVideoCoordinates();
    }

    public IEnumerable<IVideoControl> Controls
    {
        get
        {
            foreach (IVideoControl control in GridControls)
            {
                yield return control;
            }
            foreach (IVideoControl control in SidebarControls)
            {
                yield return control;
            }
        }
    }

    public void AddToGrid(IVideoControl videoControl)
    {
        if (GridControls.Count < _maxGridItemCount)
        {
            GridControls.Add(videoControl);

            // Coordinates are assigned before the view is told about the control, so it arrives
            // with its Row and Column already set.
            UpdateGridSizeAndVideoCoordinates();

            _videoGridControl?.AddGridVideo(videoControl);
        }
        else
        {
            AddToSidebar(videoControl);
        }
    }

    void UpdateGridSizeAndVideoCoordinates()
    {
        UpdateGridSize();
        UpdateVideoControlCoordinates();
    }

    /// <summary>
    /// Set grid size to fit the grid controls within the max grid size.
    /// </summary>
    void UpdateGridSize()
    {
        // Calculate row + column sizes
        int rowCount = 0, columnCount = 0;

        if (GridControls.Count > 0)
        {
            // Columns grow before rows on each pass and the loop stops at the first size that
            // holds every control. For 5 controls in a 3x3 maximum the sizes go 1x0, 1x1, 1x2,
            // 2x2, then 2x3, and 6 >= 5 ends the loop. If the controls outnumber the maximum, the
            // loop ends at the full maximum.
            while (rowCount < MaxRowCount || columnCount < MaxColumnCount)
            {
                if (columnCount < MaxColumnCount)
                {
                    columnCount++;

                    if (GridControls.Count <= rowCount * columnCount)
                        break;
                }

                if (rowCount < MaxRowCount)
                {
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

    void UpdateVideoControlCoordinates()
    {
        int row = 0, column = -1;
        List<IVideoControl> sidebarControls = new();

        // Fills cells row by row, left to right. A control that comes after the last cell is
        // collected rather than placed.
        foreach (IVideoControl control in GridControls)
        {
            if (column < ColumnCount - 1)
                column++;
            else if (row < RowCount - 1)
            {
                column = 0;
                row++;
            }
            else
            {
                sidebarControls.Add(control);
                continue;
            }

            control.Row = row;
            control.Column = column;
        }

        // Overflow is moved in a second loop because removing from GridControls while the first
        // loop enumerates it would throw.
        foreach (IVideoControl control in sidebarControls)
        {
            GridControls.Remove(control);
            _videoGridControl.RemoveGridVideo(control);
            AddToSidebar(control);
        }
    }

    public void RemoveAllVideos()
    {
        // Remove all grid videos
        foreach(IVideoControl videoControl in GridControls)
        {
            _videoGridControl.RemoveGridVideo(videoControl);
        }

        // Remove all sidebar videos
        foreach (IVideoControl videoControl in SidebarControls)
        {
            _videoGridControl.RemoveSidebarVideo(videoControl);
        }

        GridControls.Clear();
        SidebarControls.Clear();

        UpdateGridSizeAndVideoCoordinates();
    }

    public void Remove(IVideoControl videoControl)
    {
        // Grid membership is checked first, and a control found in neither list is ignored.
        if (GridControls.Contains(videoControl))
        {
            RemoveFromGrid(videoControl);
        }
        else if (SidebarControls.Contains(videoControl))
        {
            RemoveFromSidebar(videoControl);
        }
    }

    public void RemoveFromGrid(IVideoControl videoControl)
    {
        GridControls.Remove(videoControl);

        _videoGridControl.RemoveGridVideo(videoControl);

        // Recomputing closes the gap by shifting later controls back one cell, and it can shrink
        // the grid's dimensions.
        UpdateGridSizeAndVideoCoordinates();
    }

    public void AddToSidebar(IVideoControl videoControl)
    {
        SidebarControls.Add(videoControl);

        // A sidebar control gets no Row or Column from this class.
        _videoGridControl.AddSidebarVideo(videoControl);
    }

    public void RemoveFromSidebar(IVideoControl videoControl)
    {
        SidebarControls.Remove(videoControl);

        _videoGridControl.RemoveSidebarVideo(videoControl);
    }
}
