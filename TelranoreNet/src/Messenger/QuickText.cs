/*
 * Holds one quick text: an enabled flag, a title, subject and body, a grid row and column, and a
 * paste mode, with each setter raising PropertyChanged so bound views refresh. The paste mode
 * appears both as the PasteModes enum and as a display string. A static dictionary, built once in
 * the static constructor, converts between the two, and its values also fill the shared list
 * offered as choices. Setting PasteModeString parses the text and goes through the PasteMode
 * setter, which raises the change under the name "PasteModeString".
 */
using System.Collections.Generic;
using System.Linq;

namespace Telranor.eNet.Messenger
{
    public class QuickText : System.ComponentModel.INotifyPropertyChanged
    {
        private bool _enabled = true;
        private string _title = "";
        private string _subject = "";
        private string _body = "";
        private int _row;
        private int _column;
        private PasteModes _pasteMode = PasteModes.Overwrite;

        /// <summary>
        /// Filled once by the static constructor and only read afterwards; the two converters below
        /// rely on it holding every mode.
        /// </summary>
        private static Dictionary<PasteModes, string> _pasteModeToStringDictionary;
        /// <summary>
        /// One list shared by every instance; PasteModeStrings hands out this same object, not a
        /// copy.
        /// </summary>
        private static List<string> _pasteModeStrings = new List<string>();

        public enum PasteModes
        {
            Overwrite,
            Insert,
            Append,
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        public bool Enabled { get { return _enabled; } set { _enabled = value; NotifyPropertyChanged("Enabled"); } }
        public string Title { get { return _title; } set { _title = value; NotifyPropertyChanged("Title"); } }
        public string Subject { get { return _subject; } set { _subject = value; NotifyPropertyChanged("Subject"); } }
        public string Body { get { return _body; } set { _body = value; NotifyPropertyChanged("Body"); } }
        public int Row
        {
            get
            {
                return _row;
            }

            set
            {
                _row = value;
                NotifyPropertyChanged("Row");
            }
        }

        public int Column
        {
            get
            {
                return _column;
            }

            set
            {
                _column = value;
                NotifyPropertyChanged("Column");
            }
        }

        public PasteModes PasteMode
        {
            get
            {
                return _pasteMode;
            }

            set
            {
                _pasteMode = value;
                NotifyPropertyChanged("PasteModeString");
            }
        }

        public string PasteModeString
        {
            get { return PasteModeToString(PasteMode); }
            set
            {
                PasteMode = StringToPasteMode(value);
            }
        }

        public List<string> PasteModeStrings { get { return _pasteModeStrings; } }

        static QuickText()
        {
            _pasteModeToStringDictionary = new Dictionary<PasteModes, string>()
                {
                    { PasteModes.Overwrite, "Overwrite" },
                    { PasteModes.Insert, "Insert" },
                    { PasteModes.Append, "Append" },
                };

            foreach (KeyValuePair<PasteModes, string> pair in _pasteModeToStringDictionary)
            {
                _pasteModeStrings.Add(pair.Value);
            }
        }

        /// <summary>
        /// An enum value with no entry, such as one cast from an integer outside the three members,
        /// falls back to the "Overwrite" text instead of throwing on the dictionary lookup.
        /// </summary>
        private string PasteModeToString(PasteModes pasteMode)
        {
            if (!_pasteModeToStringDictionary.ContainsKey(pasteMode))
            {
                pasteMode = PasteModes.Overwrite;
            }

            return _pasteModeToStringDictionary[pasteMode];
        }

        private PasteModes StringToPasteMode(string stringValue)
        {
            // The comparison is exact and case-sensitive, so "insert" does not match "Insert".
            // When nothing matches, FirstOrDefault yields a default pair whose Value is null,
            // which the check below turns into Overwrite; a null input ends there too.
            KeyValuePair<PasteModes, string> pair = _pasteModeToStringDictionary.FirstOrDefault(x => x.Value == stringValue);
            if (pair.Value == null)
            {
                return PasteModes.Overwrite;
            }

            return pair.Key;
        }
    }
}
