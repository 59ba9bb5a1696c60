/*
 * Shows a dark tile with a participant's name in place of live video, and fills the IVideoControl
 * role so grid code can place it like a real video tile. The tile's Border is both its content and
 * its VideoHost, and its grid position is stored on the control itself.
 */
using Telranor.eNet.Video.Services;
using Telranor.eNet.Video.Zoom;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Telranor.eNet.Video.Controls;

/// <summary>
/// Name-only tile shown in place of a participant's live video.
/// It carries the attendee's identity so its Row/Column keep its position in the grid.
/// </summary>
public class VideoPlaceholderControl : UserControl, IVideoControl
{
    readonly Border _videoHost;

    public ZoomUser ZoomUser { get; }

    /// <summary>
    /// True when the attendee originally arrived as an audio-only participant.
    /// </summary>
    public bool IsAudioOnly { get; }

    public VideoPlaceholderControl(ZoomUser zoomUser, bool isAudioOnly)
    {
        ZoomUser = zoomUser;
        IsAudioOnly = isAudioOnly;

        // A null ZoomUser or a blank name falls back to "Participant"; the null-conditional check
        // keeps a null user from throwing here.
        var name = string.IsNullOrWhiteSpace(zoomUser?.Username) ? "Participant" : zoomUser.Username;

        _videoHost = new Border
        {
            Background = new SolidColorBrush(System.Windows.Media.Color.FromRgb(0x2B, 0x2B, 0x2B)),
            Child = new TextBlock
            {
                Text = name,
                Foreground = System.Windows.Media.Brushes.White,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
                VerticalAlignment = System.Windows.VerticalAlignment.Center,
                TextWrapping = System.Windows.TextWrapping.NoWrap,
                TextTrimming = System.Windows.TextTrimming.CharacterEllipsis
            },
            Padding = new Thickness(8, 4, 8, 4),
            // Small gap at the bottom of the tile, so consecutive tiles in a grid column don't touch.
            Margin = new Thickness(0, 0, 0, 2),
            HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch
        };

        // VideoHost below returns this same Border, so callers that reach the host are handling
        // the visible tile.
        Content = _videoHost;
    }

    public FrameworkElement VideoHost => _videoHost;
    public UIElement Control => this;

    // A placeholder never represents the local user.
    public bool IsLocal => false;
    /// <summary>
    /// Yields 0 when no ZoomUser was given.
    /// </summary>
    public uint Id => ZoomUser?.UserId ?? 0;

    public int Row
    {
        // Row and Column are Grid attached properties set on this control, so they only affect
        // layout while its parent panel is a Grid.
        get => Grid.GetRow(this);
        set => Grid.SetRow(this, value);
    }

    public int Column
    {
        get => Grid.GetColumn(this);
        set => Grid.SetColumn(this, value);
    }
}
