/*
 * Tracks acknowledgement requests that this device sends and reports the ones that are not
 * acknowledged in time. CacheRequestInfo stores each request's settings under its template id and
 * request name. OnUploadedNotificationEvents looks up those settings for each Send event this
 * device created, and adds a pending entry when a not-received handler exists.
 * OnDownloadedNotificationEvents removes acknowledging devices from the matching entry. A timer
 * started in the constructor removes expired entries and passes each one to
 * AcknowledgeRequestTimedOut. A request is tracked only if its settings were cached before its
 * Send event was uploaded.
 */
using Telranor.eNet.Authorization;
using Telranor.eNet.Common;
using Telranor.eNet.Workflow.Controls.Acknowledge;
using Telranor.eNet.Workflow.Database.Entities;
using Telranor.eNet.Workflow.Enums;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Telranor.eNet.Workflow.Acknowledge
{
    public class AcknowledgeService
    {
        #region "Constants and Statics"

        /// <summary>
        /// Passed to StartTimer in the constructor, so an expired request can be reported up to one
        /// check interval after its TimeToAcknowledge has passed.
        /// </summary>
        private static int ACKNOWLEDGEMENT_TIMEOUT_CHECK_INTERVAL_IN_SECONDS = 10;

        #endregion

        #region "Private properties"

        private readonly AuthService _authService;
        /// <summary>
        /// Holds at most one entry per ServerCaseId and Name pair, because
        /// AddPendingOutgoingRequest replaces any existing match before it adds a new entry.
        /// </summary>
        private readonly List<PendingOutgoingRequest> _pendingOutgoingRequests;
        /// <summary>
        /// Keys come from GetRequestInfoKey, so settings are stored per template id and request
        /// name.
        /// </summary>
        private readonly Dictionary<string, RequestInfo> _requestInfoCache;
        private readonly ITimer _requestCheckTimer;

        #endregion

        #region "Public Actions"

        /// <summary>
        /// Invoked once for each expired request, after that request has been taken out of the
        /// pending list.
        /// </summary>
        public Action<PendingOutgoingRequest> AcknowledgeRequestTimedOut;

        #endregion

        #region "Constructor"

        public AcknowledgeService(AuthService authService)
        {
            _authService = authService;
            _pendingOutgoingRequests = new List<PendingOutgoingRequest>();
            _requestInfoCache = new Dictionary<string, RequestInfo>();
            _requestCheckTimer = new Common.Timer();
            _requestCheckTimer.Tick += CheckForTimedOutRequests;
            // The timer starts here, so timeout checks run for the whole life of the service.
            _requestCheckTimer.StartTimer(ACKNOWLEDGEMENT_TIMEOUT_CHECK_INTERVAL_IN_SECONDS);
        }

        #endregion

        #region "Public methods"

        /// <summary>
        /// The first call for a given key wins. Later calls with the same template id and name are
        /// ignored, and a null request stores nothing.
        /// </summary>
        public void CacheRequestInfo(int templateId, AcknowledgeRequest acknowledgeRequest)
        {
            if (acknowledgeRequest == null)
            {
                return;
            }

            string key = GetRequestInfoKey(templateId, acknowledgeRequest.Name);

            if (_requestInfoCache.ContainsKey(key))
            {
                return;
            }

            _requestInfoCache.Add(key, new RequestInfo
            {
                Name = acknowledgeRequest.Name,
                TimeToAcknowledge = acknowledgeRequest.TimeToAcknowledge,
                AllNeedToAcknowledge = acknowledgeRequest.OnNotReceivedAcknowledge?.AllNeedToAcknowledge ?? true,
                HasOnNotReceivedAcknowledgeHandler = acknowledgeRequest.OnNotReceivedAcknowledge != null
            });
        }

        private string GetRequestInfoKey(int templateId, string acknowledgeRequestName)
        {
            // Example: template 7 with request "Arrival" gives the key "7-Arrival".
            return $"{templateId}-{acknowledgeRequestName}";
        }

        public RequestInfo GetRequestInfo(int templateId, string acknowledgeRequestName)
        {
            string key = GetRequestInfoKey(templateId, acknowledgeRequestName);

            if (_requestInfoCache.ContainsKey(key))
            {
                return _requestInfoCache[key];
            }

            return null;
        }

        public void OnUploadedNotificationEvents(List<NotificationEvent> notificationEvents)
        {
            if (notificationEvents == null)
            {
                return;
            }

            foreach (var notificationEvent in notificationEvents)
            {
                if (IsOutgoingRequest(notificationEvent))
                {
                    AddPendingOutgoingRequest(notificationEvent);
                }
            }
        }

        private bool IsOutgoingRequest(NotificationEvent notification)
        {
            if (notification.SubTypeId != EventSubTypeId.Send)
            {
                return false;
            }

            if (string.IsNullOrEmpty(notification.AcknowledgeRequest))
            {
                return false;
            }

            // Only requests sent by the logged-in account's own device are tracked. This check
            // reads Device.Id from the logged-in account, so that account must be set.
            if (notification.CreatedByDeviceId != _authService.LoggedInStandardOrParentAccount.Device.Id)
            {
                return false;
            }

            return true;
        }

        private void AddPendingOutgoingRequest(NotificationEvent notificationEvent)
        {
            var requestInfo = GetRequestInfo(notificationEvent.Case.TemplateId, notificationEvent.AcknowledgeRequest);

            // Nothing is tracked for a request whose settings were never cached or that has no
            // not-received handler.
            if (requestInfo == null || !requestInfo.HasOnNotReceivedAcknowledgeHandler)
            {
                return;
            }

            // The start time is the moment the upload is processed, not the time the event was
            // created. Timeouts are measured from this moment.
            var request = new PendingOutgoingRequest
            {
                UtcStartTime = DateTime.UtcNow,
                ServerCaseId = notificationEvent.ServerCaseId,
                Name = requestInfo.Name,
                TimeToAcknowledge = requestInfo.TimeToAcknowledge,
                AllNeedToAcknowledge = requestInfo.AllNeedToAcknowledge,
                Destinations = notificationEvent.Destinations.Select(d => d.DeviceId).ToList()
            };

            // A Send with no destinations is not tracked. Resending the same request replaces the
            // old entry, which restarts its clock and resets its destination list.
            if (request.Destinations.Any())
            {
                var existingRequest = _pendingOutgoingRequests.FirstOrDefault(r => r.ServerCaseId == request.ServerCaseId && r.Name == request.Name);

                if (existingRequest != null)
                {
                    _pendingOutgoingRequests.Remove(existingRequest);
                }

                _pendingOutgoingRequests.Add(request);
            }
        }

        public void OnDownloadedNotificationEvents(List<NotificationEvent> notificationEvents)
        {
            if (notificationEvents == null)
            {
                return;
            }

            foreach (var notificationEvent in notificationEvents)
            {
                if (IsAcknowledgement(notificationEvent))
                {
                    RemoveRequest(notificationEvent);
                }
            }
        }

        private bool IsAcknowledgement(NotificationEvent notification)
        {
            if (string.IsNullOrEmpty(notification.AcknowledgeRequest))
            {
                return false;
            }

            if (notification.SubTypeId != EventSubTypeId.Acknowledge)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Removes the acknowledging device from Destinations. With AllNeedToAcknowledge false, any
        /// acknowledgement for the request drops the whole entry, even one from a device not in the
        /// list. Example: with destinations [3, 5] and AllNeedToAcknowledge true, an
        /// acknowledgement from 3 leaves [5], and one from 5 empties the list and removes the
        /// entry.
        /// </summary>
        public void RemoveRequest(NotificationEvent notificationEvent)
        {
            var request = _pendingOutgoingRequests.FirstOrDefault(
                r => r.ServerCaseId == notificationEvent.ServerCaseId && r.Name == notificationEvent.AcknowledgeRequest);

            if (request == null)
            {
                return;
            }

            request.Destinations.Remove(notificationEvent.CreatedByDeviceId);

            if (!request.Destinations.Any() || !request.AllNeedToAcknowledge)
            {
                _pendingOutgoingRequests.Remove(request);
            }
        }

        private void CheckForTimedOutRequests()
        {
            // The comparison is strict. Example: with TimeToAcknowledge 30 and a start of
            // 12:00:00, the request is still pending at 12:00:30 and expires at the first tick
            // after that, such as 12:00:35.
            var timedOutRequests = _pendingOutgoingRequests.Where(r => (DateTime.UtcNow - r.UtcStartTime) > TimeSpan.FromSeconds(r.TimeToAcknowledge)).ToList();

            if (timedOutRequests.Count == 0)
            {
                return;
            }

            // Expired entries are removed before the callbacks run, so each one is reported only
            // once and handlers see a list without them.
            _pendingOutgoingRequests.RemoveAll(r => timedOutRequests.Contains(r));

            foreach (var request in timedOutRequests)
            {
                AcknowledgeRequestTimedOut?.Invoke(request);
            }
        }

        public List<int> GetUnAcknowledgedList()
        {
            // Flattens the destinations of all pending requests. A device still owed
            // acknowledgements on two requests appears twice.
            return _pendingOutgoingRequests.SelectMany(x => x.Destinations).ToList();
        }

        #endregion
    }

    public class PendingOutgoingRequest
    {
        public int ServerCaseId { get; set; }
        public string Name { get; set; }
        public int TimeToAcknowledge { get; set; }
        public bool AllNeedToAcknowledge { get; set; }
        /// <summary>
        /// Device ids that have not yet acknowledged. RemoveRequest removes ids from this list as
        /// acknowledgements arrive.
        /// </summary>
        public List<int> Destinations { get; set; }
        public DateTime UtcStartTime { get; set; }
    }
}
