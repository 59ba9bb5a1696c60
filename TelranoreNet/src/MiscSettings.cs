 /*
  * Holds miscellaneous options with their defaults: most message buttons enabled, the close button
  * disabled, auto-answer off, and a settings password plus custom session timer on.
  */
 namespace Telranor.eNet
{
    public class MiscSettings
    {
        public bool DisableCloseButton { get; set; } = true;
        public bool EnableNewMessageButton { get; set; } = true;
        public bool EnableReplyToMessageButton { get; set; } = true;
        public bool EnableForwardMessageButton { get; set; } = true;
        public bool EnableDeleteMessageButton { get; set; } = true;
        public bool EnableQuickMessageButton { get; set; } = true;
        public bool EnableAutoAnswer { get; set; }
        
        public bool EnableSettingsPassword { get; set; }
        public int SessionTimerDuration { get; set; }
        public bool EnableCustomSessionTimer { get; set; }   

        /// <summary>
        /// These four defaults are set here, not with initializers; SessionTimerDuration starts at
        /// 30, and no unit for it is set here.
        /// </summary>
        public MiscSettings()
        {
            EnableAutoAnswer = false;
            EnableSettingsPassword = true;
            SessionTimerDuration = 30;
            EnableCustomSessionTimer = true;
        }
    }
}
