/*
 * Records an audio message through MCI string commands that all name one device alias. Record
 * opens the device and starts recording. Stop, or Attach during a recording, saves a WAV file into
 * a new GUID folder under the audio directory and closes the device. Attach raises OnAttachFile
 * with the path, a null transcription and Callback, then closes the window. The window owns the
 * latest saved file until that handover: starting a new recording or closing the window deletes
 * the file together with its folder.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using Telranor.Utilities;

namespace Telranor.eNet.Messenger
{
    /// <summary>
    /// Records an audio message from the default microphone (Windows' MCI wave recorder) into its own
    /// GUID folder beside the video messages, and hands the file to the attachment manager on Attach,
    /// as VideoWindow does for video. No transcription engine is joined here, so the transcription
    /// text handed on is null.
    /// </summary>
    public partial class AudioWindow : Window
    {
        public delegate void OnAttachFileHandler(string path, string transcriptionText, IAttachmentCallback callback);
        public event OnAttachFileHandler OnAttachFile;

        public IAttachmentCallback Callback { get; set; }

        /// <summary>
        /// IsClosed starts true and turns false on Loaded, so a window that has not been shown
        /// reports itself as closed.
        /// </summary>
        public bool IsClosed { get; private set; } = true;

        /// <summary>
        /// Every MCI command refers to the recording device by this alias.
        /// </summary>
        private const string ALIAS = "eNetAudioMessage";
        private readonly string _audioDirectory = Path.Combine(Paths.GetGdAppDataDirectory(), "e-Net", "Messenger", "Audio");
        private string _latestAudioPath;
        private bool _isRecording;

        [DllImport("winmm.dll", CharSet = CharSet.Unicode)]
        private static extern int mciSendString(string command, StringBuilder returnValue, int returnLength, IntPtr callback);

        public AudioWindow(bool forMessaging)
        {
            InitializeComponent();
            Loaded += (s, e) => IsClosed = false;
            Closed += AudioWindow_Closed;
        }

        private void _recordButton_Click(object sender, RoutedEventArgs e)
        {
            // Any earlier recording that was never attached is deleted before a new one starts.
            DeleteLatestRecording();
            mciSendString("open new type waveaudio alias " + ALIAS, null, 0, IntPtr.Zero);
            // mciSendString returns 0 on success. If recording cannot start, the device that was
            // just opened is closed again.
            _isRecording = mciSendString("record " + ALIAS, null, 0, IntPtr.Zero) == 0;
            if (!_isRecording)
            {
                mciSendString("close " + ALIAS, null, 0, IntPtr.Zero);
                _statusTextBlock.Text = "No microphone available.";
                return;
            }
            _statusTextBlock.Text = "Recording...";
            _recordButton.Visibility = Visibility.Collapsed;
            _stopButton.Visibility = Visibility.Visible;
            _attachButton.IsEnabled = false;
        }

        private void _stopButton_Click(object sender, RoutedEventArgs e)
        {
            StopRecording();
        }

        private void StopRecording()
        {
            // This guard makes the call from Attach do nothing when Stop has already saved the
            // recording.
            if (!_isRecording)
                return;
            _isRecording = false;

            // Each recording gets its own GUID folder, as the attachment manager expects.
            var dir = Path.Combine(_audioDirectory, Guid.NewGuid().ToString("B").ToUpper());
            Directory.CreateDirectory(dir);
            var path = Path.Combine(dir, "AudioMessage_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ".wav");
            // Stop comes before save. Close follows either way, so the device is released even
            // when the save fails.
            mciSendString("stop " + ALIAS, null, 0, IntPtr.Zero);
            // The path is quoted because it may contain spaces.
            bool saved = mciSendString("save " + ALIAS + " \"" + path + "\"", null, 0, IntPtr.Zero) == 0;
            mciSendString("close " + ALIAS, null, 0, IntPtr.Zero);

            _latestAudioPath = saved ? path : null;
            _statusTextBlock.Text = saved ? "Recorded." : "The recording could not be saved.";
            _stopButton.Visibility = Visibility.Collapsed;
            _recordButton.Visibility = Visibility.Visible;
            _attachButton.IsEnabled = saved;
        }

        private void _attachButton_Click(object sender, RoutedEventArgs e)
        {
            StopRecording();
            if (string.IsNullOrEmpty(_latestAudioPath))
                return;

            // Handed over: the file is no longer this window's to delete.
            var path = _latestAudioPath;
            // Clearing the path before Close means the Closed handler will not delete the file
            // that was just handed over.
            _latestAudioPath = null;
            OnAttachFile?.Invoke(path, null, Callback);
            Close();
        }

        private void _closeButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void DeleteLatestRecording()
        {
            if (!string.IsNullOrEmpty(_latestAudioPath))
                AttachmentManager.DeleteFileAndParentGuidFolder(_latestAudioPath);
            _latestAudioPath = null;
        }

        private void AudioWindow_Closed(object sender, EventArgs e)
        {
            IsClosed = true;
            // A recording still running when the window closes is closed without being saved, so
            // no file is left from it.
            if (_isRecording)
            {
                _isRecording = false;
                mciSendString("close " + ALIAS, null, 0, IntPtr.Zero);
            }
            DeleteLatestRecording();

            // Focus goes back to the callback's window only if that window is set and still open.
            if (Callback?.Window != null && !Callback.IsClosed)
                Callback.Window.Activate();
        }
    }
}
