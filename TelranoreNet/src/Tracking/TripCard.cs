/*
 * View model for one trip's card: holds display strings and the priority copied from a Trip. It
 * raises PropertyChanged for a property only when its value actually changes, so bound views
 * update just what differs. Update re-reads every field from the Trip; the constructor runs it
 * once, and later calls refresh the card.
 */
using Telranor.eNet.Messenger;
using System;
using System.ComponentModel;
using System.Device.Location;
using System.Runtime.CompilerServices;

namespace Telranor.eNet.Tracking
{
    public class TripCard : INotifyPropertyChanged
    {
        public Trip Trip { get; }
        /// <summary>
        /// These pass straight through to the Trip and raise no change notifications.
        /// </summary>
        public string TripGuid => Trip.Guid;
        public TripType TripType => Trip.TripType;
        public GpsPoint AmbulancePosition => Trip.AmbulancePosition;

        public string TileHeader
        {
            get => _titleHeader;
            set
            {
                // The != comparison means that setting the same string again raises nothing.
                if (_titleHeader != value)
                {
                    _titleHeader = value;
                    OnPropertyChanged("TileHeader");
                }
            }
        }
        public Priorities Priority
        {
            get => _priority;
            set
            {
                if (_priority != value)
                {
                    _priority = value;
                    OnPropertyChanged("Priority");
                }
            }
        }
        public string EtaHeader
        {
            get => _etaHeader;
            set
            {
                if (_etaHeader != value)
                {
                    _etaHeader = value;
                    OnPropertyChanged("EtaHeader");
                }
            }
        }
        public string EtaBody
        {
            get => _etaBody;
            set
            {
                if (_etaBody != value)
                {
                    _etaBody = value;
                    OnPropertyChanged("EtaBody");
                }
            }
        }
        public string EtaFooter
        {
            get => _etaFooter;
            set
            {
                if (_etaFooter != value)
                {
                    _etaFooter = value;
                    OnPropertyChanged("EtaFooter");
                }
            }
        }

        public string InfoBody
        {
            get
            {
                // The hiding rule is applied on each read, so it follows the current
                // ShowMessageSubject setting. A change to that setting raises no PropertyChanged
                // by itself.
                if (!Globals.Settings.Tracking.ShowMessageSubject && !Trip.IsAmbulanceOnlyTrip)
                {
                    return "<hidden>";
                }
                return _infoBody;
            }
            set
            {
                if (_infoBody != value)
                {
                    _infoBody = value;
                    OnPropertyChanged("InfoBody");
                }
            }
        }

        private string _titleHeader;
        private Priorities _priority;
        private string _etaHeader;
        private string _etaBody;
        private string _etaFooter;
        private string _infoBody;

        public TripCard(Trip trip)
        {
            Trip = trip;
            // Fills the card at once; no handler can be subscribed yet, so these first
            // notifications go nowhere.
            Update();
        }

        public void Update()
        {
            // Each assignment goes through its setter, so only fields whose values differ from the
            // card's raise PropertyChanged.
            TileHeader = Trip.AmbulanceDisplayName;
            Priority = Trip.Priority;
            InfoBody = Trip.MessageSubject;
            EtaHeader = Trip.GetEtaHeader();
            EtaBody = Trip.GetEtaBody();
            EtaFooter = Trip.GetEtaFooter();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The null check covers the case where no view has subscribed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
