/*
 * Contract for the messaging service: connecting and disconnecting, sending a Message to chosen
 * devices, facilities, organizations or everyone, and passing each received message to a typed
 * callback. Each incoming message kind has its own settable callback property, so a consumer
 * assigns only the ones it handles, and Connected reports the connection state as a bool.
 */
using System;
using System.Collections.Generic;
using PubNubSdk.Messages;

namespace PubNubSdk
{
    public interface IPubNubService
    {
        void ConnectWithRetries(Config config);
        /// <summary>
        /// The optional flag defaults to false, so a plain Disconnect() call does not ask to cancel
        /// a connection attempt still in progress.
        /// </summary>
        void Disconnect(bool cancelExistingConnectionAttempt = false);
        Action<bool> Connected { get; set; }

        /// <summary>
        /// Targets are given as Device objects here but as integer ids for facilities and
        /// organizations, and each send returns a bool.
        /// </summary>
        bool SendMessageToDevices(Message message, List<Device> devices);
        bool SendMessageToFacilities(Message message, List<int> facilityIds);
        bool SendMessageToOrganizations(Message message, List<int> organizationIds);
        bool SendMessageToAll(Message message);

        Action<GetDashboardMessage> ReceivedGetDashboardMessage { get; set; }
        Action<SetDashboardMessage> ReceivedSetDashboardMessage { get; set; }
        Action<CaseChangedMessage> ReceivedCaseChangedMessage { get; set; }
        /// <summary>
        /// The Start, Reject and Busy call messages derive from ZoomMessage, so this one callback
        /// type can accept any of them.
        /// </summary>
        Action<ZoomMessage> ReceivedZoomMessage { get; set; }
        Action<UploadLogsMessage> ReceivedUploadLogsMessage { get; set; }
        Action<HandleAlertMessage> ReceivedHandleAlertMessage { get; set; }
        Action<MovePtzCameraMessage> ReceivedMovePtzCameraMessage { get; set; }
        Action<MovePtzCameraToMessage> ReceivedMovePtzCameraToMessage { get; set; }
        Action<SetPtzPresetMessage> ReceivedSetPtzPresetMessage { get; set; }
        Action<GoToPtzPresetMessage> ReceivedGoToPtzPresetMessage { get; set; }
        Action<UpdateCachedDataMessage> ReceivedUpdateCachedDataMessage { get; set; }
        Action<StartSendingTrackingUpdatesMessage> ReceivedStartSendingTrackingUpdatesMessage { get; set; }
        Action<StopSendingTrackingUpdatesMessage> ReceivedStopSendingTrackingUpdatesMessage { get; set; }
        Action<TrackingUpdateMessage> ReceivedTrackingUpdateMessage { get; set; }
        Action<StoppedSendingTrackingUpdatesMessage> ReceivedStoppedSendingTrackingUpdatesMessage { get; set; }
        Action<CheckForUpdateMessage> ReceivedCheckForUpdateMessage { get; set; }
        Action<RestartAppMessage> ReceivedRestartAppMessage { get; set; }
        Action<ReloginUserMessage> ReceivedReloginUserMessage { get; set; }
        Action<GoToPercentageMessage> ReceivedGoToPercentageMessage { get; set; }
        Action<LogoutUserMessage> ReceivedLogoutUserMessage { get; set; }
        Action<DeviceStatusChangedMessage> ReceivedDeviceStatusChangedMessage { get; set; }
    }
}
