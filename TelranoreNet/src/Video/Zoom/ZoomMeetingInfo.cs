/*
 * Tracks the current Zoom meeting's id, participants, direction, password, status, case client id
 * and host flags. Update records each status but replaces the other details only when the status
 * is InMeeting, and then also stores a numeric meeting id in the app settings. SetStartContext
 * fills in the same details ahead of that. AddRemoteParticipant and RemoveRemoteParticipant edit
 * the remote list by finding a match with GetRemoteParticipant, which looks up by device id, then
 * username, then Zoom user id.
 */
using System.Collections.Generic;
using System.Linq;
using Telranor.eNet.Video.Contacts;
// ReSharper disable InconsistentNaming

namespace Telranor.eNet.Video.Zoom
{
    public class Meeting
    {
        private static readonly NLog.Logger _logger = NLog.LogManager.GetCurrentClassLogger();


        public ZoomParticipant LocalParticipant { get; private set; } = new ZoomParticipant();
        public List<ZoomParticipant> RemoteParticipants { get; private set; } = new List<ZoomParticipant>();
        public string Id { get; private set; }
        public History.CallDirection Direction { get; private set; }
        public string Password { get; private set; }
        public ZoomMeetingStatus Status { get; private set; }
        public string CaseClientId { get; private set; }
        public bool IsHost { get; private set; }
        public bool IsOneTimeLinkZoom { get; private set; }

        public OutgoingCall Outgoing { get; private set; } = new OutgoingCall();
        public IncomingCall Incoming { get; private set; } = new IncomingCall();

        /// <summary>
        /// Status changes on every call, but for any other status the earlier id, participants and
        /// password stay as they were. Returns true in every case.
        /// </summary>
        public bool Update(string meetingId, ZoomParticipant localParticipant, List<ZoomParticipant> remoteParticipants, History.CallDirection callDirection, string password, ZoomMeetingStatus status, string caseClientId)
        {
            Status = status;

            if (status == ZoomMeetingStatus.InMeeting)
            {
                Id = meetingId;
                LocalParticipant = localParticipant;
                // The passed list object itself is kept, so later adds and removes change that
                // same list.
                RemoteParticipants = remoteParticipants;
                Direction = callDirection;
                Password = password;
                CaseClientId = caseClientId;
                // A meeting id such as "123456789" is parsed and saved. A non-numeric or null id
                // is not saved.
                if (ulong.TryParse(meetingId, out var id))
                {
                    Properties.Settings.Default.LastZoomMeetingId = id;
                    Properties.Settings.Default.Save();
                }
                // Entering a meeting replaces the outgoing and incoming call objects with new
                // ones.
                Outgoing = new OutgoingCall();
                Incoming = new IncomingCall();
            }

            return true;
        }

        /// <summary>
        /// Sets what a meeting that this side starts as host will be, before the SDK reports it.
        /// </summary>
        public void SetStartContext(string meetingId, ZoomParticipant localParticipant, History.CallDirection callDirection, string password, string caseClientId)
        {
            Id = meetingId;
            LocalParticipant = localParticipant;
            // Starts with no remote participants. Status and IsHost are left unchanged.
            RemoteParticipants = new List<ZoomParticipant>();
            Direction = callDirection;
            Password = password;
            CaseClientId = caseClientId;
        }

        public void SetIsHost(bool isHost, string reason)
        {
            // Logs the old and new value with the caller's reason before changing it.
            _logger.Info($"Meeting.IsHost {IsHost} -> {isHost}: {reason}");
            IsHost = isHost;
        }

        public void SetIsOneTimeLinkZoom(bool isOneTimeLinkZoom)
        {
            IsOneTimeLinkZoom = isOneTimeLinkZoom;
        }

        /// <summary>
        /// A contact with a device id above zero is matched by device id only. Otherwise it is
        /// matched by name, so a contact with device id 0 and name "Ann" matches a participant
        /// named "Ann". With neither, the result is false.
        /// </summary>
        public bool IsInMeeting(Contact contact)
        {
            if (contact == null || RemoteParticipants == null) return false;

            if (contact.DeviceId > 0)
                return RemoteParticipants.Any(p => p.DeviceId == contact.DeviceId);
            else if (!string.IsNullOrEmpty(contact.Name))
                return RemoteParticipants.Any(p => p.Name == contact.Name);
            else
                return false;
        }

        public bool AddRemoteParticipant(ZoomUser user)
        {
            // Refuses a null user or one with the local participant's device id.
            if (user == null || user.DeviceId == LocalParticipant.DeviceId) return false;

            var ru = GetRemoteParticipant(user);
            if (ru == null)
            {
                ru = new ZoomParticipant
                {
                    DeviceId = user.DeviceId,
                    Name     = user.Username,
                };
                RemoteParticipants.Add(ru);
            }
            else
            {
                // For a known participant only the Zoom user id is refreshed. The stored name and
                // device id stay.
                ru.ZoomUserId = user.UserId;
            }

            return true;
        }

        public bool RemoveRemoteParticipant(ZoomUser user)
        {
            // Returns false only for the local device. Otherwise returns true, whether or not a
            // participant was found and removed.
            if (user?.DeviceId == LocalParticipant.DeviceId) return false;

            var ru = GetRemoteParticipant(user);
            if (ru != null) RemoteParticipants.Remove(ru);

            return true;
        }

        /// <summary>
        /// Lookup order: device id when above zero, else username when not empty, else Zoom user
        /// id. For example, a user with device id 0 and an empty username is matched by UserId.
        /// </summary>
        private ZoomParticipant GetRemoteParticipant(ZoomUser user)
        {
            if (user?.DeviceId > 0)
                return RemoteParticipants?.FirstOrDefault(ru => ru.DeviceId == user.DeviceId);
            if (!string.IsNullOrEmpty(user?.Username))
                return RemoteParticipants?.FirstOrDefault(ru => ru.Name == user.Username);
            else
                return RemoteParticipants?.FirstOrDefault(ru => ru.ZoomUserId == user?.UserId);
        }
    }
}
