/*
 * Declares a service that starts tracking for a message and supplies the current position and an
 * ETA. It reports trip start, sent updates and stop through Action callbacks, and reacts to a
 * deleted message or the stop button.
 */
using System;
using System.Threading.Tasks;
using Telranor.eNet.Messenger;

namespace Telranor.eNet.Tracking
{
    public interface ITrackingService
    {
        Task StartSendingTracking(MessageTrackingInfo messageTrackingInfo);
        GpsPoint GetCurrentPosition();
        Task<Telranor.eNet.Tracking.Mapbox.Eta> GetEta(GpsPoint destinationPosition);
        Action<Trip> StartedSendingTrackingUpdates { get; set; }
        Action<Trip, PubNubSdk.Messages.StoppedSendingTrackingUpdatesReason> StoppedSendingTrackingUpdates { get; set; }
        Action<Trip> SentTrackingUpdate { get; set; }
        void OnDeletedMessage(Message message);
        void OnClickedStopTrackingButton();
    }
}
