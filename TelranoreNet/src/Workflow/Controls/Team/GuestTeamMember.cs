/*
 * A bindable copy of a OneTimeLinkGuest's session id, attested name and attested role. Changing
 * the name or the role raises PropertyChanged for that property and also for Display, so views
 * bound to the combined text refresh as well.
 */
using Telranor.eNet.Workflow.Service.Dtos;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Telranor.eNet.Workflow.Controls.Team
{
    public class GuestTeamMember : INotifyPropertyChanged
    {
        private string _attestedName;
        private string _attestedRole;

        public string SessionId { get; set; }

        /// <summary>
        /// Assigning the current value raises no event.
        /// </summary>
        public string AttestedName
        {
            get => _attestedName;
            set
            {
                if (_attestedName != value)
                {
                    _attestedName = value;
                    OnPropertyChanged();
                    OnPropertyChanged(nameof(Display));
                }
            }
        }

        public string AttestedRole
        {
            get => _attestedRole;
            set
            {
                if (_attestedRole != value)
                {
                    _attestedRole = value;
                    OnPropertyChanged();
                    OnPropertyChanged(nameof(Display));
                }
            }
        }

        /// <summary>
        /// Example: name "Sam" with role "Nurse" gives "Sam (Nurse)". A null, empty or whitespace
        /// role gives the name alone.
        /// </summary>
        public string Display => !string.IsNullOrWhiteSpace(AttestedRole)
            ? $"{AttestedName} ({AttestedRole})"
            : AttestedName;

        /// <summary>
        /// The initializer runs the notifying setters before anyone can subscribe. SessionId has a
        /// plain setter and never notifies.
        /// </summary>
        public static GuestTeamMember From(OneTimeLinkGuest guest) => new GuestTeamMember
        {
            SessionId     = guest.SessionId,
            AttestedName  = guest.AttestedName,
            AttestedRole  = guest.AttestedRole,
        };

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// When no name is passed, CallerMemberName supplies the name of the calling property.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string name = null)
            => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }
}
