/*
 * Defines the status flag (a type, a state and a time) that messages and message parts carry for
 * Sent, Received, Opened and Acknowledged, plus two WPF value converters. Flag raises
 * PropertyChanged when State or Time is assigned through their setters and orders by Time. A
 * static map converts between flag types and their names, which Message also uses as property
 * names. FlagToStringConverter shows a set flag's time, and IntToVisibilityConverter turns an int
 * into a Visibility.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace Telranor.eNet.Messenger
{
    public class Flag : INotifyPropertyChanged, IComparable
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Orders by Time only; the argument must be a Flag, since the cast throws for any other
        /// type.
        /// </summary>
        public int CompareTo(object obj)
        {
            Flag f = (Flag)obj;
            return this._time.CompareTo(f.Time);
        }


        /// <summary>
        /// Message ranks these states when it combines part flags into one message flag.
        /// </summary>
        public enum States
        {
            Undefined = -1,
            Cleared = 0,
            Set = 1,
            ClearPending = 2,
            SetPending = 3,
            NotApplicable = 4
        };

        public enum Types
        {
            Undefined = 0,
            Sent = 1,
            Received = 2,
            Opened = 3,
            Acknowledged = 4
        };
        /// <summary>
        /// The names match Message's flag property names, so a flag type can also serve as the name
        /// of the property to notify.
        /// </summary>
        private static Dictionary<Flag.Types, string> _typeToNameDictionary = new Dictionary<Flag.Types, string>()
        {
            { Types.Undefined, "Undefined" },
            { Types.Sent, "Sent" },
            { Types.Received, "Received" },
            { Types.Opened, "Opened" },
            { Types.Acknowledged, "Acknowledged" }
        };


        public Types Type { get; set; }

        private States _state;
        public States State 
        {
            get { return _state; }  
            set
            {
                _state = value;
                // Raised on every assignment, even when the value is unchanged.
                NotifyPropertyChanged("State");
            } 
        }

        private DateTime _time;
        public DateTime Time 
        {
            get { return _time; }
            set
            {
                _time = value;
                NotifyPropertyChanged("Time");
            }
        }


        public Flag(Types type, States state, DateTime time)
        {
            Type = type;
            // Fields are set directly, so construction raises no PropertyChanged.
            _state = state;
            _time = time;
        }
        /// <summary>
        /// A flag built from a type alone starts Cleared with time DateTime.MinValue, which Message
        /// treats as no time yet.
        /// </summary>
        public Flag(Types type) : this(type, States.Cleared, DateTime.MinValue) {}
        public Flag() : this(Types.Undefined) {}

        


        /// <summary>
        /// Only Set counts as true; the pending states read as false.
        /// </summary>
        public bool ToBool()
        {
            if (State == States.Set)
                return true;

            return false;
        }

        /// <summary>
        /// Goes through the State setter, so listeners are notified.
        /// </summary>
        public void Set(bool set)
        {
            if (set)
                State = States.Set;
            else
                State = States.Cleared;
        }

        /// <summary>
        /// Compares type, state and time; DisplayedMessages uses it to detect whether an incoming
        /// flag differs.
        /// </summary>
        public bool IsTheSameAs(Flag anotherFlag)
        {
            if (Type == anotherFlag.Type
                && State == anotherFlag.State
                && Time == anotherFlag.Time)
            {
                return true;
            }

            return false;
        }

        public static string TypeToName(Types type)
        {
            // Values outside the map, such as an arbitrary int cast to Types, fall back to
            // "Undefined".
            if (!_typeToNameDictionary.ContainsKey(type))
                type = Types.Undefined;

            return _typeToNameDictionary[type];
        }

        public static Types NameToType(string name)
        {
            // The match is case-sensitive; an unknown name yields the default pair, whose key is
            // Types.Undefined.
            return _typeToNameDictionary.FirstOrDefault(x => x.Value == name).Key;
        }


    }

    [ValueConversion(typeof(int), typeof(Visibility))]
    public class FlagToStringConverter: IValueConverter
    {
        /// <summary>
        /// Returns an empty string for a null flag or one that is not Set. Otherwise it returns the
        /// time in the current culture on a 24-hour clock, adding seconds when the parameter is
        /// "ShowSeconds".
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Flag flag = (Flag)value;

            if (flag == null)
                return "";
            if (flag.State != Flag.States.Set)
                return "";

            string rv = flag.Time.ToString("ddd M/d/yyyy H:mm");
            if (parameter != null && (string)parameter == "ShowSeconds")
                rv = flag.Time.ToString("ddd M/d/yyyy H:mm:ss");

            return rv;
        }

        /// <summary>
        /// Conversion is one-way; binding a value back throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

    }

    [ValueConversion(typeof(int), typeof(Visibility))]
    public class IntToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool invert = false;
            // The "Invert" parameter is matched case-insensitively.
            if (parameter != null && string.Compare((string)parameter, "Invert", true) == 0)
                invert = true;

            // The bound value must be a boxed int, or the cast throws.
            int intValue = (int)value;

            // Nonzero values show the element and zero collapses it; Invert swaps the two.
            if (invert)
                return (intValue == 0) ? Visibility.Visible : Visibility.Collapsed;
            else
                return (intValue == 0) ? Visibility.Collapsed : Visibility.Visible;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

}
