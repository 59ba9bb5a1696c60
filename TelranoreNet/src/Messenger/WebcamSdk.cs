/*
 * Builds a DirectShow graph that shows a webcam preview inside a WinForms panel and, when given a
 * file path, also records video and microphone audio to an ASF file. StartPreview and StartCapture
 * each release any current graph through DestroyGraph, then build a new one through
 * InitializeGraph. InitializeGraph finds devices by name, applies the best matching video format,
 * and for recording configures the ASF writer from a profile filled with the configured size,
 * bitrate and frame rate. The graph interfaces live in fields shared by these methods, and the
 * preview window tracks the panel's size.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Threading;
using DirectShowLib;
using WindowStyle = DirectShowLib.WindowStyle;

namespace Telranor.eNet.Messenger
{
  class WebcamSdk
  {
    /// <summary>
    /// Raised from SetVideoFormat during graph building, on the thread that called StartPreview or
    /// StartCapture, with the resolution of the format actually chosen.
    /// </summary>
    public delegate void OnResolutionChangedHandler(int newWidth, int newHeight);
    public event OnResolutionChangedHandler OnResolutionChanged;

    private Panel _previewPanel;
    /// <summary>
    /// The device names must be set before StartPreview or StartCapture, because GetDevice looks
    /// them up when the graph is built; a device matches when its name contains this text.
    /// </summary>
    public string _videoDeviceName;
    public string _audioDeviceName;

    /// <summary>
    /// _videoWindow and _mediaControl are both obtained from the object in _graphBuilder. They are
    /// set in InitializeGraph and released and nulled in DestroyGraph.
    /// </summary>
    private IVideoWindow _videoWindow = null;
    private IMediaControl _mediaControl = null;
    private IGraphBuilder _graphBuilder = null;
    private ICaptureGraphBuilder2 _captureGraphBuilder = null;
    private DsROTEntry _runningObjectTable = null;

    /// <summary>
    /// These values are read from settings once, in the constructor. GetProfileData can replace a
    /// frame rate of zero or less with 30 in this field.
    /// </summary>
    private int _frameWidth;
    private int _frameHeight;
    private int _bitCount;
    private int _frameRate;
    private int _videoBitrate;

    public WebcamSdk(Panel previewPanel)
    {
      _frameWidth = Globals.Settings.Messenger.FrameWidth;
      _frameHeight = Globals.Settings.Messenger.FrameHeight;
      _bitCount = Globals.Settings.Messenger.BitCount;
      _frameRate = Globals.Settings.Messenger.Framerate;
      _videoBitrate = Globals.Settings.Messenger.VideoBitrate;

      _previewPanel = previewPanel;
      // The handler lets the video window follow later panel resizes; ResizeVideoWindow does
      // nothing while no graph exists.
      _previewPanel.SizeChanged += _previewPanel_SizeChanged;
    }

    public void Uninitialize()
    {
      DestroyGraph();
    }

    public static List<string> GetVideoDevices()
    {
      return GetDevices(FilterCategory.VideoInputDevice);
    }

    public static List<string> GetAudioDevices()
    {
      return GetDevices(FilterCategory.AudioInputDevice);
    }

    /// <summary>
    /// Returns names in DirectShow enumeration order. These are the same names GetDevice matches
    /// against.
    /// </summary>
    private static List<string> GetDevices(Guid deviceType)
    {
      var deviceList = new List<string>();

      var devices = DsDevice.GetDevicesOfCat(deviceType);
      for (int i = 0; i < devices.Length; i++)
      {
        deviceList.Add(devices[i].Name);
      }

      return deviceList;
    }

    /// <summary>
    /// Rebuilds the graph without a recording path, so it has preview only and no audio or file
    /// output. Any exception is turned into false plus its message. A partly built graph stays in
    /// the fields until the next DestroyGraph.
    /// </summary>
    public bool StartPreview(out string error)
    {
      try
      {
        DestroyGraph();
        InitializeGraph();
      }
      catch (Exception e)
      {
        error = e.Message;
        return false;
      }

      error = "";
      return true;
    }

    /// <summary>
    /// Same as StartPreview, but the rebuilt graph also writes to recordVideoPath. Capture starts
    /// immediately, because InitializeGraph ends by running the graph.
    /// </summary>
    public bool StartCapture(string recordVideoPath, out string error)
    {
      try
      {
        DestroyGraph();
        InitializeGraph(recordVideoPath);
      }
      catch (Exception e)
      {
        error = e.Message;
        return false;
      }

      error = "";
      return true;
    }

    /// <summary>
    /// Stopping ends writing to the file. Rebuilding a preview-only graph then puts the live view
    /// back, and any preview error is discarded.
    /// </summary>
    public void StopCapture()
    {
      if (_mediaControl != null)
      {
        _mediaControl.Stop();
      }

      string error;
      StartPreview(out error);
    }

    /// <summary>
    /// Builds and runs a new graph. The order matters: the device filter must be in the graph
    /// before its format is set and its streams are rendered. The video window needs a rendered
    /// preview stream before it can be parented, and Run comes last.
    /// </summary>
    private void InitializeGraph(string recordVideoPath = null)
    {
      IBaseFilter videoInputDevice = null;
      IBaseFilter audioInputDevice = null;
      IBaseFilter asfWriter = null;
      IFileSinkFilter fileSinkFilter = null;

      try
      {
        _graphBuilder = new FilterGraph() as IGraphBuilder;
        _captureGraphBuilder = new CaptureGraphBuilder2() as ICaptureGraphBuilder2;
        _mediaControl = _graphBuilder as IMediaControl;
        _videoWindow = _graphBuilder as IVideoWindow;

        // Attach the filter graph to the capture graph
        DsError.ThrowExceptionForHR(_captureGraphBuilder.SetFiltergraph(_graphBuilder));

        // Use the system device enumerator and class enumerator to find a video capture/preview device, such as a desktop USB video camera
        videoInputDevice = GetDeviceFilter(FilterCategory.VideoInputDevice, _videoDeviceName);
        // The video filter is added and its format set before any RenderStream call, so the
        // preview and capture pins connect using the chosen media type.
        DsError.ThrowExceptionForHR(_graphBuilder.AddFilter(videoInputDevice, "Video Capture"));

        // Set the framerate, size, and bit count of the capture video
        SetVideoFormat(_captureGraphBuilder, videoInputDevice, _frameRate, _frameWidth, _frameHeight, _bitCount);

        // Add Preview filter
        _captureGraphBuilder.RenderStream(PinCategory.Preview, MediaType.Video, videoInputDevice, null, null);

        // Only a recording path adds audio and the file writer. For preview alone the graph
        // contains just the camera and its renderer.
        if (!string.IsNullOrEmpty(recordVideoPath))
        {
          // Use the system device enumerator and class enumerator to find a audio capture device, such as a desktop microphone
          audioInputDevice = GetDeviceFilter(FilterCategory.AudioInputDevice, _audioDeviceName);
          DsError.ThrowExceptionForHR(_graphBuilder.AddFilter(audioInputDevice, "Audio Capture"));

          // Creates the ASF writer filter and adds it to the graph. Both out references are
          // released in the finally block below.
          DsError.ThrowExceptionForHR(_captureGraphBuilder.SetOutputFileName(MediaSubType.Asf, recordVideoPath, out asfWriter, out fileSinkFilter));

          // Using the profile manager, Set the video profile for the ASF writer
          SetVideoProfile(asfWriter);

          // Video and audio capture pins both connect to the same writer, so they are multiplexed
          // into one file.
          DsError.ThrowExceptionForHR(_captureGraphBuilder.RenderStream(PinCategory.Capture, MediaType.Video, videoInputDevice, null, asfWriter));
          DsError.ThrowExceptionForHR(_captureGraphBuilder.RenderStream(PinCategory.Capture, MediaType.Audio, audioInputDevice, null, asfWriter));
        }

        InitVideoWindow();
        DsError.ThrowExceptionForHR(_mediaControl.Run());
      }
      finally
      {
        // Local filter references are released whether building succeeded or failed. The
        // graph-level fields stay set so DestroyGraph can release them later.
        if (videoInputDevice != null)
        {
          Marshal.ReleaseComObject(videoInputDevice); videoInputDevice = null;
        }

        if (audioInputDevice != null)
        {
          Marshal.ReleaseComObject(audioInputDevice); audioInputDevice = null;
        }

        if (fileSinkFilter != null)
        {
          Marshal.ReleaseComObject(fileSinkFilter); fileSinkFilter = null;
        }

        if (asfWriter != null)
        {
          Marshal.ReleaseComObject(asfWriter); asfWriter = null;
        }
      }
    }

    /// <summary>
    /// Either returns true or throws. Failures surface as exceptions through DsError, and the
    /// profile manager is released either way.
    /// </summary>
    private bool SetVideoProfile(IBaseFilter asfWriter)
    {
      DirectX.Capture.IWMProfileManager profileManager = null;

      try
      {
        // Use the profile manager to generate a profile based on the current video dimensions
        DsError.ThrowExceptionForHR(DirectX.Capture.WMLib.WMCreateProfileManager(out profileManager));

        DirectX.Capture.IWMProfile profile;
        DsError.ThrowExceptionForHR(profileManager.LoadProfileByData(GetProfileData(), out profile));

        // Apply the profile to the ASF writer
        DsError.ThrowExceptionForHR(((DirectX.Capture.IConfigAsfWriter)asfWriter).ConfigureFilterUsingProfile(profile));

        return true;
      }
      finally
      {
        if (profileManager != null)
        {
          Marshal.ReleaseComObject(profileManager); profileManager = null;
        }
      }
    }

    /// <summary>
    /// Fills the placeholders WIDTH, HEIGHT, VIDEO_BITRATE and FRAMERATE in an ASF profile XML; for
    /// example, a width of 640 becomes the video source rectangle right edge and the bitmap width.
    /// </summary>
    private string GetProfileData()
    {
      // substitute tokenized values
      var data =
          @"<PRX>
                  <profile version=""458752""
                               name=""Video for broadband NTSC (2 Mbps total)""
                               guid=""{AA980124-BF10-4E4F-9AFD-4329A7395CFF}""
                               description=""Use for high-quality video and audio content, or with content intended for local playback or download and play. Target audience has a LAN,  cable modem, or xDSL connection."">
                    <streamconfig majortype=""{73647561-0000-0010-8000-00AA00389B71}""
                                  streamnumber=""1""
                                  streamname=""Audio Stream""
                                  inputname=""Audio""
                                  bitrate=""128040""
                                  bufferwindow=""-1"">
                      <wmmediatype subtype=""{00000161-0000-0010-8000-00AA00389B71}""
                                  bfixedsizesamples=""1""
                                  btemporalcompression=""0""
                                  lsamplesize=""2973"">
                        <waveformatex wFormatTag=""353""
                                      nChannels=""2""
                                      nSamplesPerSec=""44100""
                                      nAvgBytesPerSec=""16005""
                                      nBlockAlign=""2973""
                                      wBitsPerSample=""16""
                                      codecdata=""008800000F00E95C0000""/>
                      </wmmediatype>
                    </streamconfig>
                    <streamconfig majortype=""{73646976-0000-0010-8000-00AA00389B71}""
                                  streamnumber=""2""
                                  streamname=""Video Stream""
                                  inputname=""Video""
                                  bitrate=""VIDEO_BITRATE""
                                  bufferwindow=""-1"">
                      <videomediaprops maxkeyframespacing=""30000000""
                                      quality=""0""/>
                      <wmmediatype subtype=""{31564D57-0000-0010-8000-00AA00389B71}""
                                  bfixedsizesamples=""0""
                                  btemporalcompression=""1""
                                  lsamplesize=""0"">
                        <videoinfoheader dwbitrate=""VIDEO_BITRATE""
                                         dwbiterrorrate=""0""
                                         avgtimeperframe=""FRAMERATE"">
                          <rcsource left=""0""
                                    top=""0""
                                    right=""WIDTH""
                                    bottom=""HEIGHT""/>
                          <rctarget left=""0""
                                    top=""0""
                                    right=""WIDTH""
                                    bottom=""HEIGHT""/>
                          <bitmapinfoheader biwidth=""WIDTH""
                                            biheight=""HEIGHT""
                                            biplanes=""1""
                                            bibitcount=""24""
                                            bicompression=""WMV1""
                                            bisizeimage=""0""
                                            bixpelspermeter=""0""
                                            biypelspermeter=""0""
                                            biclrused=""0""
                                            biclrimportant=""0""/>
                        </videoinfoheader>
                      </wmmediatype>
                    </streamconfig>
                  </profile>
                </PRX>"
              .Replace("WIDTH", _frameWidth.ToString())
              .Replace("HEIGHT", _frameHeight.ToString())
              .Replace("VIDEO_BITRATE", _videoBitrate.ToString());

      // A frame rate of zero or less is replaced with 30 before dividing, and the value is stored
      // back into the field.
      if (_frameRate <= 0)
        _frameRate = 30;
      // The frame duration is in 100-nanosecond units: at 30 fps, 10000000 / 30 gives 333333 by
      // integer division.
      return data.Replace("FRAMERATE", (10000000 / _frameRate).ToString());
    }

    /// <summary>
    /// Applies the device capability closest to the configured settings and, when frameRate is
    /// positive, overrides its frame duration before setting it on the capture pin. The media type
    /// is freed after use, and the stream config interface is released in finally.
    /// </summary>
    private void SetVideoFormat(ICaptureGraphBuilder2 captureGraphBuilder, IBaseFilter videoDeviceFilter, int frameRate, int frameWidth, int frameHeight, int bitCount)
    {
      IAMStreamConfig videoStreamConfig = null;

      try
      {
        var videoControl = videoDeviceFilter as IAMVideoControl;

        // Gets the IAMStreamConfig
        object streamConfigObj;
        DsError.ThrowExceptionForHR(captureGraphBuilder.FindInterface(PinCategory.Capture, MediaType.Video, videoDeviceFilter, typeof(IAMStreamConfig).GUID, out streamConfigObj));
        videoStreamConfig = streamConfigObj as IAMStreamConfig;

        if (videoStreamConfig == null)
          throw new Exception("Failed to get IAMStreamConfig");


        // Get a media type that best matches the passed in format settings (frame rate, resolution, and bit count)
        AMMediaType mediaType = GetBestMatchingMediaType(videoStreamConfig);

        // We are replacing the existing frame rate with a custom one
        VideoInfoHeader infoHeader = new DirectShowLib.VideoInfoHeader();
        // Copies the native format block into a managed header, edits it, and StructureToPtr
        // writes it back over the same block before SetFormat.
        Marshal.PtrToStructure(mediaType.formatPtr, infoHeader);
        if (frameRate > 0)
        {
          // Example: frameRate 15 gives 10000000 / 15 = 666666 units per frame; width and height
          // stay as the matched capability has them.
          infoHeader.AvgTimePerFrame = 10000000 / frameRate;
        }

        Marshal.StructureToPtr(infoHeader, mediaType.formatPtr, false);

        // Set the new format
        DsError.ThrowExceptionForHR(videoStreamConfig.SetFormat(mediaType));

        // Notify of the new resolution
        if (OnResolutionChanged != null)
          OnResolutionChanged(infoHeader.BmiHeader.Width, infoHeader.BmiHeader.Height);

        DsUtils.FreeAMMediaType(mediaType); mediaType = null;

        // Fix upside down video on selected video cameras
        if (videoControl != null)
        {
          VideoControlFlags pCapsFlags;
          // The first capture pin is the one queried for caps and mode.
          IPin pPin = DsFindPin.ByCategory(videoDeviceFilter, PinCategory.Capture, 0);
          DsError.ThrowExceptionForHR(videoControl.GetCaps(pPin, out pCapsFlags));

          // Only cameras whose caps include FlipVertical are touched. SetMode with 0 then clears
          // every mode flag on that pin, not just the flip.
          if ((pCapsFlags & VideoControlFlags.FlipVertical) > 0)
          {
            // The control supports FlipVertical, retrieve the current settings
            VideoControlFlags lCurrentMode;
            DsError.ThrowExceptionForHR(videoControl.GetMode(pPin, out lCurrentMode));

            // Clears the flip mode of the resulting capture
            DsError.ThrowExceptionForHR(videoControl.SetMode(pPin, (VideoControlFlags)0));
          }
        }
      }
      finally
      {
        if (videoStreamConfig != null)
        {
          Marshal.ReleaseComObject(videoStreamConfig); videoStreamConfig = null;
        }
      }
    }

    /// <summary>
    /// Builds a target capability from the configured fields and asks VideoCapability.GetBestMatch
    /// for the closest entry. The stored Index is then used to fetch that entry's media type again.
    /// The caller owns the returned media type and must free it.
    /// </summary>
    private AMMediaType GetBestMatchingMediaType(IAMStreamConfig videoStreamConfig)
    {
      int capabilitySize = 0;

      var capabilities = GetVideoDeviceCapabilities(videoStreamConfig, out capabilitySize);

      // Get a capability that best matches the passed in format settings (bit count, resolution, frame rate)
      var formatCapability = new VideoCapability()
      {
        Width = _frameWidth,
        Height = _frameHeight,
        BitCount = _bitCount,
        FrameRate = _frameRate
      };

      var bestMatchingCapability = VideoCapability.GetBestMatch(capabilities, formatCapability);
      if (bestMatchingCapability == null)
      {
        throw new Exception("Failed to find matching video capability");
      }

      // Get the corresponding mediatype using the stream config index
      IntPtr data = Marshal.AllocHGlobal(capabilitySize);

      try
      {
        AMMediaType mediaType;
        DsError.ThrowExceptionForHR(videoStreamConfig.GetStreamCaps(bestMatchingCapability.Index, out mediaType, data));
        return mediaType;
      }
      finally
      {
        Marshal.FreeHGlobal(data); data = IntPtr.Zero;
      }
    }

    /// <summary>
    /// Reads every stream capability of the pin. Index records each entry's original position, so a
    /// filtered list can still be mapped back with GetStreamCaps.
    /// </summary>
    private static List<VideoCapability> GetVideoDeviceCapabilities(IAMStreamConfig videoStreamConfig, out int capabilitySize)
    {
      var capabilities = new List<VideoCapability>();

      int capCount = 0; capabilitySize = 0;
      DsError.ThrowExceptionForHR(videoStreamConfig.GetNumberOfCapabilities(out capCount, out capabilitySize));

      IntPtr data = Marshal.AllocHGlobal(capabilitySize);
      for (int i = 0; i < capCount; i++)
      {
        AMMediaType mediaType;

        DsError.ThrowExceptionForHR(videoStreamConfig.GetStreamCaps(i, out mediaType, data));
        var capability = MediaTypeToVideoCapability(mediaType);
        capability.Index = i;

        // Entries with zero or negative width are skipped, but their media type is still freed
        // below.
        if (capability.Width > 0) // Filter out any invalid resolutions
        {
          capabilities.Add(capability);
        }

        DsUtils.FreeAMMediaType(mediaType); mediaType = null;
      }

      Marshal.FreeHGlobal(data); data = IntPtr.Zero;

      return capabilities;
    }

    /// <summary>
    /// Derives the frame rate from the frame duration: AvgTimePerFrame 333333 gives 10000000 /
    /// 333333 ≈ 30.00003, which rounds to 30. Index is -1 until the caller sets it.
    /// </summary>
    private static VideoCapability MediaTypeToVideoCapability(AMMediaType mediaType)
    {
      VideoInfoHeader v = new DirectShowLib.VideoInfoHeader();
      Marshal.PtrToStructure(mediaType.formatPtr, v);

      var capability = new VideoCapability()
      {
        Index = -1,
        Width = v.BmiHeader.Width,
        Height = v.BmiHeader.Height,
        BitCount = v.BmiHeader.BitCount,
        FrameRate = (int)Math.Round(10000000 / (double)v.AvgTimePerFrame),
      };

      return capability;
    }

    /// <summary>
    /// Queries a named device's capabilities on a temporary graph of its own that is never run. It
    /// does not touch the instance fields, so it works without an active preview, and every
    /// interface it creates is released in finally.
    /// </summary>
    public static List<VideoCapability> GetVideoDeviceCapabilities(string deviceName)
    {
      var capabilities = new List<VideoCapability>();

      IGraphBuilder graphBuilder = null;
      ICaptureGraphBuilder2 captureGraphBuilder = null;
      IBaseFilter videoInputDevice = null;
      IAMStreamConfig videoStreamConfig = null;

      try
      {
        graphBuilder = new FilterGraph() as IGraphBuilder;
        captureGraphBuilder = new CaptureGraphBuilder2() as ICaptureGraphBuilder2;

        DsError.ThrowExceptionForHR(captureGraphBuilder.SetFiltergraph(graphBuilder));

        videoInputDevice = GetDeviceFilter(FilterCategory.VideoInputDevice, deviceName);
        DsError.ThrowExceptionForHR(graphBuilder.AddFilter(videoInputDevice, "Video Capture"));

        // Gets the IAMStreamConfig
        object streamConfigObj;
        DsError.ThrowExceptionForHR(captureGraphBuilder.FindInterface(PinCategory.Capture, MediaType.Video, videoInputDevice, typeof(IAMStreamConfig).GUID, out streamConfigObj));
        videoStreamConfig = streamConfigObj as IAMStreamConfig;

        if (videoStreamConfig == null)
          throw new Exception("Failed to get IAMStreamConfig");

        int capabilitySize = 0;
        capabilities = GetVideoDeviceCapabilities(videoStreamConfig, out capabilitySize);
      }
      finally
      {
        if (graphBuilder != null)
        {
          Marshal.ReleaseComObject(graphBuilder); graphBuilder = null;
        }

        if (captureGraphBuilder != null)
        {
          Marshal.ReleaseComObject(captureGraphBuilder); captureGraphBuilder = null;
        }

        if (videoInputDevice != null)
        {
          Marshal.ReleaseComObject(videoInputDevice); videoInputDevice = null;
        }

        if (videoStreamConfig != null)
        {
          Marshal.ReleaseComObject(videoStreamConfig); videoStreamConfig = null;
        }
      }

      return capabilities;
    }

    /// <summary>
    /// Tears down in a set order. The graph is stopped and the video window hidden and detached
    /// from the panel before any interface is released, so the native window no longer renders into
    /// the panel. Each field is nulled, so calling this again or before any graph exists does
    /// nothing.
    /// </summary>
    private void DestroyGraph()
    {
      if (_mediaControl != null)
      {
        _mediaControl.Stop();
      }

      if (_videoWindow != null)
      {
        _videoWindow.put_Visible(OABool.False);
        _videoWindow.put_Owner(IntPtr.Zero);
      }

      if (_runningObjectTable != null)
      {
        _runningObjectTable.Dispose();
        _runningObjectTable = null;
      }

      if (_mediaControl != null)
      {
        Marshal.ReleaseComObject(_mediaControl);
        _mediaControl = null;
      }

      if (_videoWindow != null)
      {
        Marshal.ReleaseComObject(_videoWindow);
        _videoWindow = null;
      }

      if (_graphBuilder != null)
      {
        Marshal.ReleaseComObject(_graphBuilder);
        _graphBuilder = null;
      }

      if (_captureGraphBuilder != null)
      {
        Marshal.ReleaseComObject(_captureGraphBuilder);
        _captureGraphBuilder = null;
      }
    }

    /// <summary>
    /// Throws when no device name matches. Otherwise it binds the device moniker to a filter object
    /// that the caller must release.
    /// </summary>
    private static IBaseFilter GetDeviceFilter(Guid deviceType, string deviceName)
    {
      var device = GetDevice(deviceType, deviceName);
      if (device == null)
        throw new Exception("Device: " + deviceName + " does not exist");

      var filterID = typeof(IBaseFilter).GUID;

      object source;
      device.Mon.BindToObject(null, null, ref filterID, out source);
      return (IBaseFilter)source;
    }

    private static DsDevice GetDevice(Guid deviceType, string deviceName)
    {
      var devices = DsDevice.GetDevicesOfCat(deviceType);
      for (int i = 0; i < devices.Length; i++)
      {
        // A substring match, so the first enumerated device whose name contains deviceName is
        // taken.
        if (devices[i].Name.Contains(deviceName))
        {
          return devices[i];
        }
      }

      return null;
    }

    /// <summary>
    /// The DirectShow video window becomes a clipped child of the panel, is sized to fill it, and
    /// only then is made visible, so it does not first appear at its default position.
    /// </summary>
    private void InitVideoWindow()
    {
      DsError.ThrowExceptionForHR(_videoWindow.put_Owner(_previewPanel.Handle));
      DsError.ThrowExceptionForHR(_videoWindow.put_WindowStyle(WindowStyle.Child | WindowStyle.ClipChildren));

      ResizeVideoWindow();

      DsError.ThrowExceptionForHR(_videoWindow.put_Visible(DirectShowLib.OABool.True));
    }

    private void _previewPanel_SizeChanged(object sender, EventArgs e)
    {
      ResizeVideoWindow();
    }

    public void ResizeVideoWindow()
    {
      if (_videoWindow != null && _previewPanel != null)
      {
        // Uses the panel's client size in pixels, so the video always fills the panel starting
        // from its top-left corner.
        _videoWindow.SetWindowPosition(0, 0, _previewPanel.Width, _previewPanel.Height);
      }
    }

    public void TakeSnapshot(string targetImagePath)
    {


    }

    /// <summary>
    /// Copies whatever is on screen over the panel's area, including any window overlapping it, and
    /// saves it as JPEG. Any failure returns false instead of throwing.
    /// </summary>
    public bool TakeScreenshot(string targetImagePath)
    {
      if (_previewPanel == null)
      {
        return false;
      }

      try
      {
        using (Bitmap bitmap = new Bitmap(_previewPanel.Width, _previewPanel.Height))
        {
          // Drawing the window into an image
          using (Graphics g = Graphics.FromImage(bitmap))
          {
            // Get the location of the window on the screen

            Point upperLeftSource = _previewPanel.PointToScreen(new Point(_previewPanel.ClientRectangle.X, _previewPanel.ClientRectangle.Y));
            g.CopyFromScreen(upperLeftSource, Point.Empty, new Size(_previewPanel.Width, _previewPanel.Height));
          }

          // Save using jpg.
          bitmap.Save(targetImagePath, System.Drawing.Imaging.ImageFormat.Jpeg);
        }
      }
      catch (Exception)
      {
        return false;
      }

      return true;
    }

  }
}
