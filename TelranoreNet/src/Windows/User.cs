/*
 * Holds one login account as an observable object. The fields marked as saved hold identity,
 * credentials and login choices, while the rest is runtime state such as tokens and the local
 * login flag. Every property backed by a private field raises PropertyChanged when set; the
 * auto-properties raise nothing. User.Null is one shared NullUser instance to compare against in
 * place of null.
 */
namespace Telranor.eNet.Windows
{
    public class User : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Created once when the type initializes, so a user can be tested by reference equality
        /// against this value.
        /// </summary>
        public static readonly User Null = new NullUser();

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        // These get saved in settings file
        private bool _enabled = true;
        private string _displayName = "";
        private string _username = "";
        private string _password;
        private bool _rememberPassword;
        private bool _isDefault;
        private bool _isParent;
        private bool _isSso;
        private string _ssoEmail;
        private int _loginType;

        public bool Enabled { get { return _enabled; } set { _enabled = value; NotifyPropertyChanged("Enabled"); } }
        public string DisplayName { get { return _displayName; } set { _displayName = value; NotifyPropertyChanged("DisplayName"); } }
        public string Username { get { return _username; } set { _username = value; NotifyPropertyChanged("Username"); } }
        /// <summary>
        /// Also raises StarPassword, since that value is derived from Password and bound views
        /// would otherwise keep the old mask.
        /// </summary>
        public string Password { get { return _password; } set { _password = value; NotifyPropertyChanged("Password"); NotifyPropertyChanged("StarPassword"); } }
        public bool RememberPassword { get { return _rememberPassword; } set { _rememberPassword = value; NotifyPropertyChanged("RememberPassword"); } }
        public bool IsDefault { get { return _isDefault; } set { _isDefault = value; NotifyPropertyChanged("IsDefault"); } }
        public bool IsParent { get { return _isParent; } set { _isParent = value; NotifyPropertyChanged("IsParent"); } }
        public bool IsSso { get { return _isSso; } set { _isSso = value; NotifyPropertyChanged("IsSso"); } }
        public string SsoEmail { get { return _ssoEmail; } set { _ssoEmail = value; NotifyPropertyChanged("SsoEmail"); } }
        public int LoginType { get { return _loginType; } set { _loginType = value; NotifyPropertyChanged("LoginType"); } }
        public string SsoLogoutUrl { get; set; }

        // These do not get saved in settings file
        public string StarPassword { get { return GetStarPassword(); } }
        public bool IsLoggedInLocally { get; set; }
        public string AccessToken { get; set; }
        public string RefreshToken { get; set; }
        public bool ClearTokenOnLogout { get; set; }
        public bool NoRolePromptSuppressed { get; set; }

        private string GetStarPassword()
        {
            // One asterisk per password character: "abc" gives "***", and a null password gives an
            // empty string.
            return new string('*', (Password ?? "").Length);
        }

        // NullUser class for null cases, because "User == null" causes some problem.
        private sealed class NullUser : User
        {
            /// <summary>
            /// NullUser adds nothing to User, so the Null sentinel carries User's defaults, for
            /// example Enabled true and an empty DisplayName and Username.
            /// </summary>
            public NullUser() : base()
            {
            }
        }
    }
}
