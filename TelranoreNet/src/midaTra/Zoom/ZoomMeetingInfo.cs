/*
 * Tracks the current Zoom meeting's id, password, direction, status and participants. Remote users
 * are added to, updated in and removed from a list, matched by device id, name or Zoom user id.
 * Update replaces the meeting fields only when the status is InMeeting, and it then also records a
 * numeric meeting id in application settings.
 */
using Telranor.eNet.midaTra.History;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Telranor.eNet.midaTra.Zoom
{
    public class ZoomMeetingInfo
    {
        public ZoomParticipant LocalUser { get; private set; } = new ZoomParticipant();
        public List<ZoomParticipant> RemoteUsers { get; private set; } = new List<ZoomParticipant>();
        public OutgoingCall Outgoing { get; private set; } = new OutgoingCall();
        public IncomingCall Incoming { get; private set; } = new IncomingCall();
        public ZoomMeetingStatus Status { get; private set; }
        public string Id { get; private set; }
        public CallDirection Direction { get; private set; }
        public string Password { get; private set; }

        public bool Update(string meetingId, ZoomParticipant localUser, List<ZoomParticipant> remoteUsers, CallDirection callDirection, string password, ZoomMeetingStatus status)
        {
            Status = status;
            // Any other status changes only Status, so the last meeting's id, users and password
            // stay readable; entering a meeting also replaces Outgoing and Incoming with fresh
            // objects.
            if(status == ZoomMeetingStatus.InMeeting)
            {
                Id = meetingId;
                LocalUser = localUser;
                RemoteUsers = remoteUsers;
                Direction = callDirection;
                Password = password;
                ulong value;
                // Only an id that parses as an unsigned 64-bit number, such as "123456789", is
                // saved to settings; a non-numeric id is kept in Id but not saved.
                if (UInt64.TryParse(meetingId, out value))
                {
                    Properties.Settings.Default.LastZoomMeetingId = value;
                    Properties.Settings.Default.Save();
                }

                Outgoing = new OutgoingCall();
                Incoming = new IncomingCall();
            }
            return true;
        }

        /// <summary>
        /// A contact matches by DeviceId when that is positive, or by Name when it is non-empty;
        /// either match is enough, and a null contact gives false.
        /// </summary>
        public bool IsInMeeting(Contact contact)
        {
            if(RemoteUsers == null)
                return false;

            var isInMeeting = false;
            if (contact?.DeviceId > 0)
            {
                if (RemoteUsers?.FirstOrDefault(p => p.DeviceId == contact?.DeviceId) != null)
                    isInMeeting = true;
            }
            if (!String.IsNullOrEmpty(contact?.Name))
            {

                if (RemoteUsers?.FirstOrDefault(p => p.Name == contact?.Name) != null)
                    isInMeeting = true;
            }

            return isInMeeting;
        }

        /// <summary>
        /// Rejects a null user and the local user; an unknown user is added with only DeviceId and
        /// Name, while a known one has its ZoomUserId refreshed.
        /// </summary>
        public bool AddRemoteUser(ZoomUser user)
        {
            if (LocalUser.DeviceId == user?.DeviceId || user == null)
                return false;

            var remoteUser = IsRemoteUserExist(user);
            if (remoteUser == null)
            {
                var participant = new ZoomParticipant { DeviceId = user?.DeviceId, Name = user?.Username };
                RemoteUsers.Add(participant);
            }
            else
            {
                remoteUser.ZoomUserId = user.UserId;
            }

            return true;
        }

        /// <summary>
        /// Returns false only for the local user, and true otherwise, whether or not a participant
        /// was found and removed.
        /// </summary>
        public bool RemoveRemoteUser(ZoomUser user)
        {
            if (LocalUser.DeviceId == user?.DeviceId)
                return false;

            var remoteUser = IsRemoteUserExist(user);
            if (remoteUser != null)
                RemoteUsers.Remove(remoteUser);

            return true;
        }
        /// <summary>
        /// Tries DeviceId when positive, then Username when non-empty, then ZoomUserId; for
        /// example, a user with DeviceId 0 and no name is matched on UserId alone.
        /// </summary>
        private ZoomParticipant IsRemoteUserExist(ZoomUser user)
        {
            if (user?.DeviceId > 0)
            {
                return RemoteUsers?.FirstOrDefault(p => p.DeviceId == user?.DeviceId);
            }
            else if (!String.IsNullOrEmpty(user?.Username))
            {
                return RemoteUsers?.FirstOrDefault(p => p.Name == user?.Username);
            }

            return RemoteUsers?.FirstOrDefault(p => p.ZoomUserId == user?.UserId);
        }
    }
}
