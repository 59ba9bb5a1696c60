using System.ComponentModel;
using System.Runtime.CompilerServices;
using AutoMapper;
using Telranor.eNet.Messenger;

namespace Telranor.eNet.Workflow.Controls.Chat
{
    /// <summary>
    /// A member of a case team as the team list shows it: the device plus its chat badge, unread
    /// count, acknowledgement and off-call state, which the list follows through PropertyChanged.
    /// </summary>
    public class TeamDevice : Device, INotifyPropertyChanged
    {
        private PropertyChangedEventHandler _propertyChanged;
        private bool _hasChatBadge;
        private int _unreadMessageCount;
        private bool? _isAcknowledged;
        private bool _isOffCall;

        event PropertyChangedEventHandler INotifyPropertyChanged.PropertyChanged
        {
            add
            {
                _propertyChanged += value;
                PropertyChanged += value;
            }
            remove
            {
                _propertyChanged -= value;
                PropertyChanged -= value;
            }
        }

        /// <summary>
        /// Copies the device (AutoMapperProfile maps Device to TeamDevice).
        /// </summary>
        public static TeamDevice From(Device device)
        {
            return Mapper.Map<TeamDevice>(device);
        }

        public bool HasChatBadge
        {
            get => _hasChatBadge;
            set => SetField(ref _hasChatBadge, value);
        }

        public int UnreadMessageCount
        {
            get => _unreadMessageCount;
            set => SetField(ref _unreadMessageCount, value);
        }

        public bool? IsAcknowledged
        {
            get => _isAcknowledged;
            set => SetField(ref _isAcknowledged, value);
        }

        public bool IsOffCall
        {
            get => _isOffCall;
            set => SetField(ref _isOffCall, value);
        }

        private void SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            field = value;
            _propertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
