/*
 * Runs a webcam window that previews the camera, records a video or takes snapshots into per-file
 * GUID folders, and hands the chosen files to an attach handler. Loading starts a half-second
 * timer that builds the WebcamSdk and raises OnRequestingCamera; AcquireCamera then starts the
 * preview and enables recording and snapshots. A one-second timer counts recording seconds and can
 * stop at a configured maximum. Every file that was captured but not attached is deleted when the
 * window closes, and the window that supplied the callback is then brought back to the front.
 */
using Telranor.eNet.Workflow.Controls;
using Telranor.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace Telranor.eNet.Messenger
{
	/// <summary>
	/// Interaction logic for VideoWindow.xaml
	/// </summary>
	public partial class VideoWindow : Window, INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Raised through the StatusText and StatusBrush setters so the bindings refresh, since the
		/// constructor makes the window its own DataContext.
		/// </summary>
		private void NotifyPropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		public bool IsClosed
		{
			get { return _isClosed; }
		}

		/// <summary>
		/// Raised after the delayed webcam setup, so a handler can call AcquireCamera once
		/// _webcamSdk exists.
		/// </summary>
		public delegate void OnRequestingCameraHandler();
		public event OnRequestingCameraHandler OnRequestingCamera;

		public delegate void OnReleasedCameraHandler();
		public event OnReleasedCameraHandler OnReleasedCamera;

		public delegate void OnAttachFileHandler(string path, IAttachmentCallback callback);
		public event OnAttachFileHandler OnAttachFile;

		public IAttachmentCallback Callback { get; set; }

		private enum Statuses
		{
			Initializing,
			Recording,
		}

		private enum StatusColors
		{
			White,
			Orange,
			Red,
			Green,
		}

		private string _videoDirectory;
		private string _latestVideoPath;
		private string _latestSnapshotPath;
		/// <summary>
		/// Paths of captured files still owned by this window; attaching removes a path, and Closed
		/// deletes whatever is left.
		/// </summary>
		private List<string> _unencryptedFilePaths;
		/// <summary>
		/// Seconds counter: the recording status shows the current value and then increments it.
		/// </summary>
		private int _videoDuration;

		/// <summary>
		/// Starts true and only turns false in Loaded, so the delayed webcam setup is skipped if
		/// the window closes within the half second.
		/// </summary>
		private bool _isClosed = true;

		/// <summary>
		/// Set only by AcquireCamera; record and snapshot refuse to run while it is false.
		/// </summary>
		private bool _isVideoDeviceInitialized;

		private bool _isRecordingVideo;
		private bool _isVideoRecorded;

		private DispatcherTimer _recordingTimer;

		private DispatcherTimer _initializeWebcamDelayTimer;

		private WebcamSdk _webcamSdk;

		public string StatusText
		{
			get { return _statusText; }
			set { _statusText = value; NotifyPropertyChanged("StatusText"); }
		}
		private string _statusText;

		public SolidColorBrush StatusBrush
		{
			get { return _statusBrush; }
			set { _statusBrush = value; NotifyPropertyChanged("StatusBrush"); }
		}
		private SolidColorBrush _statusBrush;

		private Dictionary<StatusColors, SolidColorBrush> _colorDictionary;

		public VideoWindow()
		{
			InitializeComponent();

			this.DataContext = this;

			this.Icon = Globals.Settings.GetIcon();

			_unencryptedFilePaths = new List<string>();
			// Every capture gets its own GUID subfolder under this directory.
			_videoDirectory = Path.Combine(Paths.GetGdAppDataDirectory(), "e-Net", "Messenger", "Video");

			Files.CreateDirectoryRecursively(_videoDirectory);

			_colorDictionary = new Dictionary<StatusColors, SolidColorBrush>();

			// All four StatusColors values are added here, so the lookup in SetStatus always finds
			// a brush.
			_colorDictionary.Add(StatusColors.White, Helper.Get<SolidColorBrush>("TextBrush"));
			_colorDictionary.Add(StatusColors.Orange, Helper.Get<SolidColorBrush>("OrangeBrush"));
			_colorDictionary.Add(StatusColors.Red, Helper.Get<SolidColorBrush>("RedBrush"));
			_colorDictionary.Add(StatusColors.Green, Helper.Get<SolidColorBrush>("GreenBrush"));

			SetStatus("Initializing...", StatusColors.Orange);

			_recordingTimer = new DispatcherTimer();
			_recordingTimer.Interval = TimeSpan.FromSeconds(1.0);
			_recordingTimer.Tick += _recordingTimer_Tick;

			Loaded += VideoWindow_Loaded;
			Closing += VideoWindow_Closing;
			Closed += VideoWindow_Closed;
		}

		private void InitializeWebcam()
		{
			_webcamSdk = new WebcamSdk(_videoPanel);
			_webcamSdk._videoDeviceName = Globals.Settings.Messenger.VideoDeviceName;
			_webcamSdk._audioDeviceName = Globals.Settings.Messenger.AudioDeviceName;
			_webcamSdk.OnResolutionChanged += _webcamSdk_OnResolutionChanged;
			
		}

		/// <summary>
		/// Uninitializes the webcam while the window still exists, before Closed raises
		/// OnReleasedCamera and deletes files.
		/// </summary>
		private void VideoWindow_Closing(object sender, CancelEventArgs e)
		{
			if (_webcamSdk != null)
			{
				_webcamSdk.Uninitialize();
			}
		}

		private void VideoWindow_Loaded(object sender, RoutedEventArgs e)
		{
			_isClosed = false;

			_initializeWebcamDelayTimer = new DispatcherTimer();
			_initializeWebcamDelayTimer.Interval = TimeSpan.FromSeconds(0.5);
			_initializeWebcamDelayTimer.Tick += _initializeWebcamDelayTimer_Tick;
			_initializeWebcamDelayTimer.Start();

			AdjustAspectRatio();
		}

		/// <summary>
		/// Stops first so the timer fires only once.
		/// </summary>
		private void _initializeWebcamDelayTimer_Tick(object sender, EventArgs e)
		{
			_initializeWebcamDelayTimer.Stop();

			if (_isClosed)
			{
				return;
			}

			InitializeWebcam();

			if (OnRequestingCamera != null)
			{
				OnRequestingCamera();
			}
		}

		/// <summary>
		/// Needs InitializeWebcam to have run, since it uses the _webcamSdk created there.
		/// </summary>
		public void AcquireCamera()
		{
			string msg;

			if (_webcamSdk.StartPreview(out msg))
			{
				SetStatus("Ready", StatusColors.Green);
				_isVideoDeviceInitialized = true;
			}
			else
			{
				SetStatus("Error: " + msg, StatusColors.Red);
				_isVideoDeviceInitialized = false;
			}
		}

		private void _closeButton_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}

		private void VideoWindow_Closed(object sender, EventArgs e)
		{
			_isClosed = true;

			_recordingTimer.Stop();

			if (this.OnReleasedCamera != null)
			{
				this.OnReleasedCamera();
			}

			// Deletes each unattached video and snapshot together with its GUID folder.
			foreach (var path in this._unencryptedFilePaths)
			{
				AttachmentManager.DeleteFileAndParentGuidFolder(path);
			}

			// Restores the callback's window from minimized and activates it, unless that window
			// is gone or already closed.
			if (this.Callback?.Window != null && !this.Callback.IsClosed)
			{
				if (this.Callback.Window.WindowState == WindowState.Minimized)
				{
					this.Callback.Window.WindowState = WindowState.Normal;
				}

				this.Callback.Window.Activate();
			}
		}

		private void SetStatus(string text, StatusColors color)
		{
			this.StatusText		= text;
			this.StatusBrush	= this._colorDictionary[color];
		}

		private void _recordButton_Click(object sender, RoutedEventArgs e)
		{
			if (!_isVideoDeviceInitialized)
			{
				SetStatus("Video device not initialized", StatusColors.Red);

				return;
			}

			// The new path is set before capture starts; if the capture fails it is not added to
			// the cleanup list, and play reports that no video exists.
			_isVideoRecorded	= false;
			_latestVideoPath	= GetVideoPath();

			string msg = "";

			if (_webcamSdk.StartCapture(_latestVideoPath, out msg))
			{
				_isRecordingVideo = true;

				ShowRecordButton(false);

				_videoDuration = 0;

				_unencryptedFilePaths.Add(_latestVideoPath);
				
				// Shows [00:00] at once and leaves the counter at 1 for the first tick.
				UpdateRecordingStatus(_videoDuration++);

				_recordingTimer.Start();
			}
			else
			{
				_isRecordingVideo = false;

				SetStatus("Error: " + msg, StatusColors.Red);
			}
		}

		private void _recordingTimer_Tick(object sender, EventArgs e)
		{
			// A maximum of zero or less disables the limit. With a maximum of 60, the status shows
			// [00:59] at the 59th tick, and the 60th tick stops the recording.
			if (Globals.Settings.Messenger.MaxVideoDuration > 0 && _videoDuration >= Globals.Settings.Messenger.MaxVideoDuration)
			{
				this.StopRecordingVideo();
			}
			else
			{
				UpdateRecordingStatus(_videoDuration++);
			}
		}

		private void UpdateRecordingStatus(int videoDuration)
		{
			this.SetStatus("Recording " + this.VideoDurationToString(videoDuration), StatusColors.Green);
		}

		/// <summary>
		/// Shows minutes and seconds only; for example, 75 seconds gives [01:15].
		/// </summary>
		private string VideoDurationToString(int videoDuration)
		{
			var timespan = TimeSpan.FromSeconds(videoDuration);

			return string.Format("[{0}:{1}]", timespan.ToString("mm"), timespan.ToString("ss"));
		}

		private string GetVideoPath()
		{
			// A braced, upper-cased GUID folder keeps each file apart from the others, which lets
			// DeleteFileAndParentGuidFolder remove the folder along with the file.
			var dir	= Path.Combine(_videoDirectory, Guid.NewGuid().ToString("B").ToUpper());

			Files.CreateDirectoryRecursively(dir);

			return Path.Combine(dir, string.Format("VideoMessage_{0:yyyyMMdd_hhmmss}.wmv", DateTime.Now));
		}

		private void _stopButton_Click(object sender, RoutedEventArgs e)
		{
			this.StopRecordingVideo();
		}

		/// <summary>
		/// Stops the capture before the flags and the timer change, so the file on disk is finished
		/// before play or attach uses it.
		/// </summary>
		private void StopRecordingVideo()
		{
			_webcamSdk.StopCapture();

			_isRecordingVideo = false;
			_isVideoRecorded = true;

			_recordingTimer.Stop();

			ShowRecordButton(true);

			this.SetStatus("Video recorded " + this.VideoDurationToString(this._videoDuration), StatusColors.Green);
		}

		private void _playButton_Click(object sender, RoutedEventArgs e)
		{
			// An active recording is stopped first so the file can be opened.
			if (_isRecordingVideo)
			{
				this.StopRecordingVideo();
			}

			if (_isVideoRecorded)
			{
				OpenFile(_latestVideoPath);
			}
			else
			{
				SetStatus("No video recorded", StatusColors.Red);
			}
		}

		/// <summary>
		/// Starts the file with its default associated program; empty paths and any start error are
		/// ignored.
		/// </summary>
		private void OpenFile(string path)
		{
			if (string.IsNullOrEmpty(path))
			{
				return;
			}

			try
			{
				Process process	= new Process();
				var startInfo	= new ProcessStartInfo(path);

				process.StartInfo	= startInfo;
				process.Start();
			}
			catch (Exception)
			{

			}
		}

		private void _attachButton_Click(object sender, RoutedEventArgs e)
		{
			bool OKtoClose = false;

			// Stopping first ensures the handler receives a finished video file.
			if (_isRecordingVideo)
			{
				this.StopRecordingVideo();
			}

			if (_isVideoRecorded && !string.IsNullOrEmpty(this._latestVideoPath))
			{
				// Taken off the cleanup list so Closed does not delete a file the handler now
				// owns.
				this._unencryptedFilePaths.Remove(this._latestVideoPath);

				if (this.OnAttachFile != null)
				{
					this.OnAttachFile(this._latestVideoPath, this.Callback);
				}

				// Cleared so the same video cannot be attached twice.
				this._latestVideoPath = "";

				OKtoClose = true;
			}

			// Independent of the video branch, so one click can attach both the latest video and
			// the latest snapshot.
			if (!string.IsNullOrEmpty(this._latestSnapshotPath))
			{
				this._unencryptedFilePaths.Remove(this._latestSnapshotPath);

				if (this.OnAttachFile != null)
				{
					this.OnAttachFile(this._latestSnapshotPath, this.Callback);
				}

				this._latestSnapshotPath = "";

				OKtoClose = true;
			}

			// The window closes only when something was attached; otherwise the click does
			// nothing.
			if (OKtoClose)
			{
				Close();

				return;
			}
			
		}

		/// <summary>
		/// Record and stop share one slot, and exactly one of them is visible at a time.
		/// </summary>
		private void ShowRecordButton(bool show)
		{
			this._recordButton.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
			this._stopButton.Visibility = !show ? Visibility.Visible : Visibility.Collapsed;
		}

		private void _snapshotButton_Click(object sender, RoutedEventArgs e)
		{
			if (!_isVideoDeviceInitialized)
			{
				SetStatus("Video device not initialized", StatusColors.Red);
				return;
			}

			var dir = Path.Combine(_videoDirectory, Guid.NewGuid().ToString("B").ToUpper());

			Files.CreateDirectoryRecursively(dir);

			// Replacing the path leaves earlier snapshots on the cleanup list, so only the latest
			// one can be attached or previewed.
			_latestSnapshotPath = Path.Combine(dir, string.Format("Snapshot_{0:yyyyMMdd_hhmmss}.jpg", DateTime.Now));

			if (_webcamSdk.TakeScreenshot(_latestSnapshotPath))
			{
				SetStatus("Snapshot taken", StatusColors.Green);

				_unencryptedFilePaths.Add(_latestSnapshotPath);
			}
			else
			{
				SetStatus("Error taking snapshot", StatusColors.Red);
			}
		}

		private void _previewButton_Click(object sender, RoutedEventArgs e)
		{
			if (string.IsNullOrEmpty(this._latestSnapshotPath))
			{
				this.SetStatus("No snapshot taken", StatusColors.Red);
			}
			else
			{
				this.OpenFile(this._latestSnapshotPath);
			}
		}

		/// <summary>
		/// Example: 1280x720 gives about 1.778, which differs from the starting 4/3, so the host is
		/// resized; an unchanged ratio skips the layout work.
		/// </summary>
		private void _webcamSdk_OnResolutionChanged(int newWidth, int newHeight)
		{
			double newAspectRatio = (double)newWidth / newHeight;

			if (this._aspectRatio != newAspectRatio)
			{
				this._aspectRatio = newAspectRatio;

				this.AdjustAspectRatio();
			}
		}

		private void _videoBorder_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			this.AdjustAspectRatio();
		}

		/// <summary>
		/// Width divided by height of the video; it starts at 4:3 until the SDK reports a
		/// resolution.
		/// </summary>
		double _aspectRatio = 4.0 / 3.0;

		/// <summary>
		/// Fits _videoHost inside the border's inner area at _aspectRatio. It runs on load, when
		/// the border is resized and when the resolution changes.
		/// </summary>
		private void AdjustAspectRatio()
		{
			// Get the container's available width and height
			double availableWidth = this._videoBorder.ActualWidth - (this._videoBorder.BorderThickness.Left + this._videoBorder.BorderThickness.Right);
			double availableHeight = this._videoBorder.ActualHeight - (this._videoBorder.BorderThickness.Top + this._videoBorder.BorderThickness.Bottom);

			double newHeight, newWidth;

			// Example at 4:3: an 800x450 area is wider (ratio about 1.78), giving 600x450; a
			// 400x600 area is taller (about 0.67), giving 400x300.
			if (availableWidth / availableHeight >= _aspectRatio)
			{
				// Container is wider than the content maintaining the aspect ratio,
				// so set the height based on the available height.
				newHeight = availableHeight;
				newWidth = newHeight * _aspectRatio;
			}
			else
			{
				// Container is taller than the content maintaining the aspect ratio,
				// so set the width based on the available width.
				newWidth = availableWidth;
				newHeight = newWidth / _aspectRatio;
			}

			// Borders thicker than the laid-out size would give negative sizes, so both sizes are
			// clamped to zero.
			if (newHeight < 0.0)
			{
				newHeight	= 0.0;
			}

			if (newWidth < 0.0)
			{
				newWidth	= 0.0;
			}

			// Set the new height and width
			this._videoHost.Height	= newHeight;
			this._videoHost.Width	= newWidth;
		}
	}
}
