using Telranor.Utilities;
using System.Collections.Generic;

namespace Telranor.eNet.midaTra
{

    /// <summary>
    /// This class holds the audio properties of Zoom and Zoom related settings
    /// </summary>
    public class AudioSettings
    {
        private const string DEFAULT_RING_TONE_WAV_FILE = "emergency_med_10.wav";
        private const string DEFAULT_RINGOUT_WAV_FILE = "ringout.wav";
        private const string DEFAULT_CONNECTED_WAV_FILE = "connected.wav";
        private const string DEFAULT_DISCONNECTED_WAV_FILE = "disconnected.wav";

        /// <summary>
        /// Mode enum
        /// </summary>
        public enum Mode
        {
            Speakerphone = 0,
            Headset = 1
        }

        /// <summary>
        /// String value for Speakerphone mode
        /// </summary>
        public const string SPEAKERPHONE_MODE_STRING = "speakerphone";

        /// <summary>
        /// String value for Headset mode
        /// </summary>
        private const string HEADSET_MODE_STRING = "headset";

        /// <summary>
        /// Default value of Speaker volume
        /// </summary>
        public const int DEFAULT_SPEAKER_VOLUME = 50;

        /// <summary>
        /// Default value of mic level
        /// </summary>
        public const int DEFAULT_MIC_LEVEL = 50;

        /// <summary>
        /// List of available microphones
        /// </summary>
        public List<Device> MicDevices { get; set; }

        /// <summary>
        /// List of available speakers
        /// </summary>

        public List<Device> SpeakerDevices { get; set; }

        /// <summary>
        /// Wav file for high priority ring tone
        /// </summary>
        public string RingToneWavPath { get; set; }

        /// <summary>
        /// Wav file for low priority ring tone
        /// </summary>
        public string RingOutWavPath { get; set; }

        /// <summary>
        /// Wav file for connected tone
        /// </summary>
        public string ConnectedWavPath { get; set; }

        /// <summary>
        /// Wav file for disconnected tone
        /// </summary>
        public string DisconnectedWavPath { get; set; }

        /// <summary>
        /// Use an uninitialized Zoom audio device mode for legacy PC compatibility
        /// </summary>
        public bool EnableXpCompatibilityAudioMode { get; set; }

        /// <summary>
        /// Defirst mode of audio (speaker phone or headset)
        /// </summary>
        public Mode DefaultAudioMode { get; set; }

        /// <summary>
        /// Name of head set mine (Zoom can be tricky to read back)
        /// </summary>
        public string HeadsetMicName { get; set; }

        /// <summary>
        /// Name of head set speaker (Zoom can be tricky to read back)
        /// </summary>
        public string HeadsetSpeakerName { get; set; }

        /// <summary>
        /// Name of speaker-phone mic (Zoom can be tricky to read back)
        /// </summary>
        public string SpeakerPhoneMicName { get; set; }

        /// <summary>
        /// Name of speaker-phone speaker (Zoom can be tricky to read back)
        /// </summary>
        public string SpeakerphoneSpeakerName { get; set; }

        /// <summary>
        /// Speaker volume (0-100)
        /// </summary>
        public int SpeakerVolume { get; set; }

        /// <summary>
        /// Mic input volume (0-100)
        /// </summary>
        public int MicLevel { get; set; }

        /// <summary>
        /// Always mute mic when joining Voip call
        /// </summary>
        public bool EnableZoomAlwaysMuteMicWhenJoinVoip { get; set; }

        /// <summary>
        /// Automatically adjust microphone volume
        /// </summary>
        public bool EnableZoomAutoAdjustMic { get; set; }

        /// <summary>
        /// Automatically join audio
        /// </summary>
        public bool EnableZoomAutoJoinAudio { get; set; } = true;

        /// <summary>
        /// Hold space key to speak
        /// </summary>
        public bool EnableZoomHoldSpaceKeyToSpeak { get; set; }

        /// <summary>
        /// Enable original sound input of the microphone
        /// </summary>
        public bool EnableZoomMicOriginalInput { get; set; }

        /// <summary>
        /// Stereo Audio optio
        /// </summary>
        public bool EnableZoomStereoAudio { get; set; } = true;



        /// <summary>
        /// Constructor
        /// </summary>
        public AudioSettings()
        {
            MicDevices = new List<Device>();
            SpeakerDevices = new List<Device>();

            // All default tone files are expected under the app data folder at e-Net\Sounds.
            string localSoundDirectory = Paths.GetGdAppDataDirectory() + @"\e-Net\Sounds\";
            RingToneWavPath = localSoundDirectory + DEFAULT_RING_TONE_WAV_FILE;
            RingOutWavPath = localSoundDirectory + DEFAULT_RINGOUT_WAV_FILE;
            ConnectedWavPath = localSoundDirectory + DEFAULT_CONNECTED_WAV_FILE;
            DisconnectedWavPath = localSoundDirectory + DEFAULT_DISCONNECTED_WAV_FILE;
            EnableXpCompatibilityAudioMode = false;
            DefaultAudioMode = Mode.Speakerphone;
            SpeakerVolume = DEFAULT_SPEAKER_VOLUME;
            MicLevel = DEFAULT_MIC_LEVEL;
            EnableZoomAlwaysMuteMicWhenJoinVoip = false;
            EnableZoomAutoAdjustMic = false;
            EnableZoomAutoJoinAudio = true;
            EnableZoomHoldSpaceKeyToSpeak = false;
            EnableZoomMicOriginalInput = false;
            EnableZoomStereoAudio = true;
        }


        /// <summary>
        /// Convert audio mode enum into string format
        /// </summary>
        /// <param name="mode">mode in enum format</param>
        /// <returns>mode in string format</returns>
        public string ModeToString(Mode mode)
        {
            // Any mode value that is not defined maps to "headset", while StringToMode maps
            // unknown text to Speakerphone, so the two defaults do not match.
            switch(mode)
            {
                case Mode.Speakerphone:
                    return SPEAKERPHONE_MODE_STRING;

                case Mode.Headset:
                    return HEADSET_MODE_STRING;

                default:
                    return HEADSET_MODE_STRING;
            }
        }


        /// <summary>
        /// Convert audio mode in string format into enum format
        /// </summary>
        /// <param name="modeString">mode in string format</param>
        /// <returns>mode in enum format</returns>
        public Mode StringToMode(string modeString)
        {
            // The match is exact and case-sensitive, so "Headset" or a null string gives
            // Speakerphone.
            switch (modeString)
            {
                case SPEAKERPHONE_MODE_STRING:
                    return Mode.Speakerphone;

                case HEADSET_MODE_STRING:
                    return Mode.Headset;

                default:
                    return Mode.Speakerphone;
            }
        }


    }
}
