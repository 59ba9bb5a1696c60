/*
 * Shows a tracking banner panel while the tracking service is sending location updates and hides
 * it when sending stops, keeping its text on the current trip's ETA and hospital. Service events
 * drive the panel's visibility and text, and the stop button only forwards a click back to the
 * service, so the banner holds no tracking state of its own.
 */
using System.Windows;
using System.Windows.Controls;
using PubNubSdk.Messages;

namespace Telranor.eNet.Tracking
{
    public class TrackingBanner
    {
        private readonly ITrackingService _trackingService;
        private readonly DockPanel _trackingDockPanel;
        private readonly TextBlock _trackingTextBlock;

        /// <summary>
        /// A null service is allowed: no events are subscribed and the stop button does nothing.
        /// The stop button itself is dereferenced here and must not be null.
        /// </summary>
        public TrackingBanner(ITrackingService trackingService, DockPanel trackingDockPanel, TextBlock trackingTextBlock, Button stopTrackingButton)
        {
            _trackingService = trackingService;
            if (trackingService != null)
            {
                _trackingService.StartedSendingTrackingUpdates += OnStartedSendingTrackingUpdates;
                _trackingService.StoppedSendingTrackingUpdates += OnStoppedSendingTrackingUpdates;
                _trackingService.SentTrackingUpdate += OnSentTrackingUpdate;
            }

            _trackingDockPanel = trackingDockPanel;
            _trackingTextBlock = trackingTextBlock;

            stopTrackingButton.Click += OnStopTrackingButtonClick;
        }

        private void OnStartedSendingTrackingUpdates(Trip trip)
        {
            _trackingDockPanel.Visibility = Visibility.Visible;
        }

        private void OnStoppedSendingTrackingUpdates(Trip trip, StoppedSendingTrackingUpdatesReason reason)
        {
            _trackingDockPanel.Visibility = Visibility.Collapsed;
            // Reuses the update handler so the text still shows the trip's last values after the
            // panel collapses.
            OnSentTrackingUpdate(trip);
        }

        private void OnSentTrackingUpdate(Trip trip)
        {
            if (trip != null)
            {
                _trackingTextBlock.Text = "Sending location & ETA" + GetFriendlyEta(trip.EtaInSeconds) + " to '" +
                                          trip.HospitalDisplayName + "'";
            }
        }

        /// <summary>
        /// Returns "" when there is no ETA. Below 60 it shows seconds; from 60 up it shows whole
        /// minutes, truncated by integer division: 45 gives " (45 sec)" and 125 gives " (2 min)".
        /// </summary>
        private string GetFriendlyEta(int? etaInSeconds)
        {
            if (!etaInSeconds.HasValue)
            {
                return "";
            }

            string eta = etaInSeconds.Value.ToString();
            string unit = "sec";
            if (etaInSeconds.Value >= 60)
            {
                eta = (etaInSeconds.Value / 60).ToString();
                unit = "min";
            }

            return " (" + eta + " " + unit + ")";
        }

        private void OnStopTrackingButtonClick(object sender, RoutedEventArgs e)
        {
            _trackingService?.OnClickedStopTrackingButton();
        }
    }
}
