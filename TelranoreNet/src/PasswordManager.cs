// Written for this build: the settings password check that Globals, SettingsService, the login
// window and the message and case lists use was missing. It keeps the level that the last accepted
// password gave and times it out. The passwords themselves are not in this source and none is made
// here, so Authorize refuses every password (level None) until they are given.
using System;

namespace Telranor.eNet
{
    internal class PasswordManager
    {
        public enum AuthorizationLevels
        {
            None,
            NotAuthorized = None,
            Admin,
            FactoryAdmin
        }

        private static readonly TimeSpan PasswordTimeout = TimeSpan.FromMinutes(5);

        private DateTime _authorizedAt = DateTime.MinValue;

        public AuthorizationLevels AuthorizationLevel { get; private set; } = AuthorizationLevels.None;

        public bool IsPasswordTimedOut => AuthorizationLevel == AuthorizationLevels.None || DateTime.Now - _authorizedAt > PasswordTimeout;

        public AuthorizationLevels Authorize(string password)
        {
            AuthorizationLevel = AuthorizationLevels.None;
            return AuthorizationLevel;
        }
    }
}
