/*
 * Defines plain setting holders for general options, audio and a set of changed-category flags.
 * AudioSettings builds its default sound file paths from the application data directory at
 * construction and converts its Mode enum to and from strings, with a different fallback in each
 * direction. ChangedSettings is a set of independent booleans, one per settings category.
 */
using System.Collections.Generic;
using Telranor.Utilities;
using Telranor.eNet.Video.Zoom;

namespace Telranor.eNet.Video.Settings
{
    public class Settings
    {
        public bool IsEnabled { get; set; }

        public bool IsCallHistoryEnabled { get; set; }

        /// <summary>
        /// Defaults to true through the initializer; the other flags in this class start false.
        /// </summary>
        public bool AutomaticallyLogInLastStandardOrParentUser { get; set; } = true;

        public bool EnableMrxDemoMode { get; set; }

        public string LastLoggedInStandardOrParentAccountUsername { get; set; }
    }

    public class AudioSettings
    {
        /// <summary>
        /// File names only; the constructor prefixes each with the sounds folder to form the full
        /// path.
        /// </summary>
        private const string DEFAULT_RING_TONE_WAV_FILE = "emergency_med_10.wav";
        private const string DEFAULT_RINGOUT_WAV_FILE = "ringout.wav";
        private const string DEFAULT_CONNECTED_WAV_FILE = "connected.wav";
        private const string DEFAULT_DISCONNECTED_WAV_FILE = "disconnected.wav";

        /// <summary>
        /// Public while the headset string is private; both are the only strings StringToMode
        /// recognises.
        /// </summary>
        public const string SPEAKERPHONE_MODE_STRING = "speakerphone";
        private const string HEADSET_MODE_STRING = "headset";

        public enum Mode
        {
            Speakerphone,
            Headset
        }

        /// <summary>
        /// Not applied by the constructor, which leaves SpeakerVolume and MicLevel at 0.
        /// </summary>
        public const int DEFAULT_SPEAKER_VOLUME = 50;

        public const int DEFAULT_MIC_LEVEL = 50;

        #region Properties

        public List<Device> MicDevices { get; set; }
        public List<Device> SpeakerDevices { get; set; }

        public string RingToneWavPath { get; set; }
        public string RingOutWavPath { get; set; }
        public string ConnectedWavPath { get; set; }
        public string DisconnectedWavPath { get; set; }

        public bool EnableXpCompatibilityAudioMode { get; set; }
        public Mode DefaultAudioMode { get; set; }
        public string HeadsetMicName { get; set; }
        public string HeadsetSpeakerName { get; set; }
        public string SpeakerPhoneMicName { get; set; }
        public string SpeakerphoneSpeakerName { get; set; }

        public int SpeakerVolume { get; set; }
        public int MicLevel { get; set; }
        public bool EnableZoomAlwaysMuteMicWhenJoinVoip { get; set; }
        public bool EnableZoomAutoAdjustMic { get; set; }
        public bool EnableZoomAutoJoinAudio { get; set; } = true;
        public bool EnableZoomHoldSpaceKeyToSpeak { get; set; }
        public bool EnableZoomMicOriginalInput { get; set; }
        public bool EnableZoomStereoAudio { get; set; } = true;
        #endregion

        public AudioSettings()
        {
            // Starts both device lists empty rather than null.
            MicDevices = new List<Device>();
            SpeakerDevices = new List<Device>();

            var gdAppDataPath = Paths.GetGdAppDataDirectory();
            // Joined with backslashes rather than Path.Combine, so a directory of <dir> gives
            // <dir>\e-Net\Sounds\ and a ring tone path of <dir>\e-Net\Sounds\emergency_med_10.wav.
            var soundsPath = $"{gdAppDataPath}\\e-Net\\Sounds\\";

            RingToneWavPath = soundsPath + DEFAULT_RING_TONE_WAV_FILE;
            RingOutWavPath = soundsPath + DEFAULT_RINGOUT_WAV_FILE;
            ConnectedWavPath = soundsPath + DEFAULT_CONNECTED_WAV_FILE;
            DisconnectedWavPath = soundsPath + DEFAULT_DISCONNECTED_WAV_FILE;

            EnableXpCompatibilityAudioMode = false;
            // Speakerphone is the starting mode; the two Zoom flags set true here match their
            // property initializers.
            DefaultAudioMode = Mode.Speakerphone;
            EnableZoomAlwaysMuteMicWhenJoinVoip = false;
            EnableZoomAutoAdjustMic = false;
            EnableZoomAutoJoinAudio = true;
            EnableZoomHoldSpaceKeyToSpeak = false;
            EnableZoomMicOriginalInput = false;
            EnableZoomStereoAudio = true;
        }

        /// <summary>
        /// An enum value outside the two members returns the headset string.
        /// </summary>
        public string ModeToString(Mode mode)
        {
            switch (mode)
            {
                case (Mode.Speakerphone):
                {
                    return SPEAKERPHONE_MODE_STRING;
                }
                case (Mode.Headset):
                {
                    return HEADSET_MODE_STRING;
                }
            }

            return HEADSET_MODE_STRING;
        }

        /// <summary>
        /// Exact, case-sensitive match; "Headset", null or any other string returns Speakerphone,
        /// the opposite fallback to ModeToString.
        /// </summary>
        public Mode StringToMode(string modeString)
        {
            switch (modeString)
            {
                case (SPEAKERPHONE_MODE_STRING):
                {
                    return Mode.Speakerphone;
                }
                case (HEADSET_MODE_STRING):
                {
                    return Mode.Headset;
                }
            }

            return Mode.Speakerphone;
        }
    }

    /// <summary>
    /// Each flag marks one settings category as changed and is independent of the others; all start
    /// false.
    /// </summary>
    public class ChangedSettings
    {
        public bool SipAccount { get; set; }
        public bool VideoDevice { get; set; }
        public bool DescrambleDazzleVideo { get; set; }
        public bool AudioDevice { get; set; }
        public bool MicLevel { get; set; }
        public bool AudioCodec { get; set; }
        public bool AudioEffect { get; set; }
        public bool SrtpPolicy { get; set; }
        public bool Ports { get; set; }
        public bool CommPortOrCameraId { get; set; }
        public bool Zoom { get; set; }

    }
}
