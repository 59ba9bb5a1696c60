/*
 * Holds miscellaneous option flags and a session timer value. Every message button flag and
 * DisableCloseButton default to true through initializers; the constructor sets auto-answer off,
 * settings password on, SessionTimerDuration to 30 and the custom session timer on.
 */
namespace Telranor.eNet.Video.Settings
{
    public class MiscSettings
    {
        #region Properties
        public bool EnableAutoAnswer { get; set; }

        public bool DisableCloseButton { get; set; } = true;
        public bool EnableNewMessageButton { get; set; } = true;
        public bool EnableReplyToMessageButton { get; set; } = true;
        public bool EnableForwardMessageButton { get; set; } = true;
        public bool EnableDeleteMessageButton { get; set; } = true;
        public bool EnableQuickMessageButton { get; set; } = true;

        public bool EnableSettingsPassword { get; set; }

        public int SessionTimerDuration { get; set; }

        public bool EnableCustomSessionTimer { get; set; }
        #endregion

        public MiscSettings()
        {
            EnableAutoAnswer = false;
            EnableSettingsPassword = true;
            SessionTimerDuration = 30;
            EnableCustomSessionTimer = true;
        }
    }
}
