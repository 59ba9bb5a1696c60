/*
 * Hosts a TrackingControl passed in by the caller, restores the window's size, position and
 * maximized or minimized state from user settings, and saves them again on close. The constructor
 * sets size and position, OnLoaded applies the window state and marks the window open, and
 * OnClosed detaches the control and persists everything.
 */
using System;
using System.Windows;
using Telranor.eNet.Properties;
using Telranor.Utilities;
using NLog;

namespace Telranor.eNet.Tracking;

/// <summary>
/// Interaction logic for TrackingWindow.xaml
/// </summary>
public partial class TrackingWindow : Window
{
    private readonly TrackingControl _trackingControl;

    /// <summary>
    /// Stays true until Loaded fires, and becomes true again once the window has closed.
    /// </summary>
    public bool IsClosed { get; private set; } = true;

    public TrackingWindow(TrackingControl trackingControl)
    {
        InitializeComponent();
        Icon = Globals.Settings.GetIcon();
        Loaded += OnLoaded;
        Closed += OnClosed;

        // Set values from last time we opened
        Width = Properties.Settings.Default.TrackingWindowWidth;
        Height = Properties.Settings.Default.TrackingWindowHeight;
        // A stored width under 100 or height under 50, such as zero, falls back to 1024 by 768.
        if (Width < 100)
        {
            Width = 1024;
        }

        if (Height < 50)
        {
            Height = 768;
        }

        Left = Properties.Settings.Default.TrackingWindowLeft;
        Top = Properties.Settings.Default.TrackingWindowTop;

        // Add tracking control to the window
        _trackingControl = trackingControl;
        _grid.Children.Add(_trackingControl);
    }

    private void OnLoaded(object sender, RoutedEventArgs routedEventArgs)
    {
        // Load values from last time we opened
        if (Properties.Settings.Default.TrackingWindowMaximized)
        {
            WindowState = WindowState.Maximized;
        }

        // Checked after maximized, so if both flags are saved as true the window opens minimized.
        if (Properties.Settings.Default.TrackingWindowMinimized)
        {
            WindowState = WindowState.Minimized;
        }

        IsClosed = false;
    }

    private void OnClosed(object sender, EventArgs eventArgs)
    {
        // A WPF element can have only one parent, so the control must leave this grid before
        // another window can add it.
        _grid.Children.Remove(_trackingControl);

        // Save values for next time
        Properties.Settings.Default.TrackingWindowWidth = Width;
        Properties.Settings.Default.TrackingWindowHeight = Height;
        Properties.Settings.Default.TrackingWindowMaximized = WindowState == WindowState.Maximized;
        Properties.Settings.Default.TrackingWindowMinimized = WindowState == WindowState.Minimized;
        Properties.Settings.Default.TrackingWindowLeft = Left;
        Properties.Settings.Default.TrackingWindowTop = Top;
        Properties.Settings.Default.Save();

        IsClosed = true;
    }
}
