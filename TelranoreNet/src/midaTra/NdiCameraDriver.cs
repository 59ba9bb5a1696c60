/*
 * Controls a PTZ camera over NDI. Init starts the NDI library and a source finder; when sources
 * appear on the network, the first new one whose host matches the camera id gets a receiver, and a
 * matching source that disappears drops it. Each move, zoom and preset command goes through that
 * one receiver handle, which is zero while nothing is connected. Init may be called again: it
 * first tears down the previous receiver, finder and library.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using NewTek.NDI;
using NLog;

namespace Telranor.eNet.midaTra
{
    public class NdiCameraDriver : BaseCameraDriver, ICameraDriver
    {
        private static readonly Logger _logger = LogManager.GetLogger("PtzLog");
        
        /// <summary>
        /// True between a successful library initialize and Uninitialize; lets a repeated Init tear
        /// down the earlier setup.
        /// </summary>
        private bool _isInitialized;

        public override bool IsNdi { get; set; } = true;

        private Finder _finder;

        /// <summary>
        /// Receiver handle used by every PTZ call; zero when not connected, and Disconnect sets it
        /// back to zero.
        /// </summary>
        private IntPtr _recvInstancePtr = IntPtr.Zero;
        private string _cameraId;

        public void Init(string cameraId)
        {
            _cameraId = cameraId;

            try
            {
                if (_isInitialized)
                {
                    Uninitialize();
                }

                if (NewTek.NDIlib.initialize())
                {
                    _logger.Info("Success initializing NDI library (will now search network for camera id: " + _cameraId + ")");
                    _isInitialized = true;
                    _finder = new Finder(false, null, null);
                    _finder.Sources.CollectionChanged += SourcesOnCollectionChanged;
                }
                else
                {
                    // On failure the log tells an unsupported CPU apart from other causes;
                    // _isInitialized stays false and no finder is created, so no source events
                    // arrive.
                    _logger.Error(NewTek.NDIlib.is_supported_CPU() ? "Error initializing NDI library" : "Error initializing NDI library due to unsupported CPU.");
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Exception initializing NDI library");
            }
        }

        private void Uninitialize()
        {
            // The receiver is destroyed before the library is shut down.
            Disconnect();
            _finder?.Dispose();
            _finder = null;
            NewTek.NDIlib.destroy();
            _isInitialized = false;
        }

        private void SourcesOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                // Connects to the first matching source in this batch and ignores the rest; a
                // match in a later Add event replaces the connection, since Connect disconnects
                // first.
                foreach (Source source in e.NewItems)
                {
                    _logger.Info(string.Format("New NDI camera detected: {0}", source.Uri));

                    if (DoesSourceMatchCameraId(source))
                    {
                        Connect(source);
                        return;
                    }
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove && e.OldItems != null)
            {
                // Only removal of a matching source disconnects; other actions such as Reset are
                // ignored.
                foreach (Source source in e.OldItems)
                {
                    _logger.Info(string.Format("NDI camera removed from network: {0}", source.Uri));

                    if (DoesSourceMatchCameraId(source))
                    {
                        Disconnect();
                        return;
                    }
                }
            }
        }

        private bool DoesSourceMatchCameraId(Source source)
        {
            // A missing source, URI or camera id never matches.
            if (source == null || source.Uri == null || String.IsNullOrEmpty(_cameraId))
            {
                return false;
            }

            // Case-insensitive substring match on the host. A host that is the id itself wins: while
            // one is listed, id "cam1" does not match host "cam10".
            string host = source.Uri.Host;
            if (host.Equals(_cameraId, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            // When _finder is null the Any check yields null, which is not true, so the substring
            // test alone decides.
            return host.IndexOf(_cameraId, StringComparison.OrdinalIgnoreCase) >= 0
                && _finder?.Sources.Any(s => s.Uri != null && s.Uri.Host.Equals(_cameraId, StringComparison.OrdinalIgnoreCase)) != true;
        }

        private bool Connect(Source source)
        {
            // Only one receiver is held: any earlier one is destroyed even when the new source
            // proves unusable.
            Disconnect();

            if (source == null || String.IsNullOrEmpty(source.Name))
            {
                return false;
            }

            NewTek.NDIlib.source_t srcInfo = new NewTek.NDIlib.source_t()
            {
                p_ndi_name = UTF.StringToUtf8(source.Name)
            };

            // The receiver asks only for metadata, not video, as it is used for camera control.
            NewTek.NDIlib.recv_create_v3_t receiverOptions = new NewTek.NDIlib.recv_create_v3_t()
            {
                source_to_connect_to = srcInfo,
                color_format = NewTek.NDIlib.recv_color_format_e.recv_color_format_fastest,
                bandwidth = NewTek.NDIlib.recv_bandwidth_e.recv_bandwidth_metadata_only,
                allow_video_fields = false,
                p_ndi_recv_name = UTF.StringToUtf8("midaTraNDI")
            };

            // create the NDI receiver
            _recvInstancePtr = NewTek.NDIlib.recv_create_v3(ref receiverOptions);

            // The two UTF-8 strings from StringToUtf8 are unmanaged memory and are released with
            // FreeHGlobal once the create call returns, whether it succeeded or not.
            System.Runtime.InteropServices.Marshal.FreeHGlobal(srcInfo.p_ndi_name);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(receiverOptions.p_ndi_recv_name);

            if (_recvInstancePtr != IntPtr.Zero)
            {
                _logger.Info(string.Format("Success connecting to NDI camera: {0}", source.Uri));
                return true;
            }

            _logger.Error(string.Format("Error connecting to NDI camera with: {0}", source.Uri));
            return false;
        }

        private void Disconnect()
        {
            if (_recvInstancePtr != IntPtr.Zero)
            {
                NewTek.NDIlib.recv_destroy(_recvInstancePtr);
                _recvInstancePtr = IntPtr.Zero;
            }
        }

        public void Left()
        {
            // Left sends pan speed +1 and Right -1; Up sends tilt +1 and Down -1.
            NewTek.NDIlib.recv_ptz_pan_tilt_speed(_recvInstancePtr, 1, 0);
        }

        public void Right()
        {
            NewTek.NDIlib.recv_ptz_pan_tilt_speed(_recvInstancePtr, -1, 0);
        }

        public void Up()
        {
            NewTek.NDIlib.recv_ptz_pan_tilt_speed(_recvInstancePtr, 0, 1);
        }

        public void Down()
        {
            NewTek.NDIlib.recv_ptz_pan_tilt_speed(_recvInstancePtr, 0, -1);
        }

        /// <summary>
        /// The NDI call sets pan and tilt speed together, so stopping either axis stops both.
        /// </summary>
        public void PanStop()
        {
            PanTiltStop();
        }

        public void TiltStop()
        {
            PanTiltStop();
        }

        private void PanTiltStop()
        {
            NewTek.NDIlib.recv_ptz_pan_tilt_speed(_recvInstancePtr, 0, 0);
        }

        public void ZoomIn()
        {
            NewTek.NDIlib.recv_ptz_zoom_speed(_recvInstancePtr, 1);
        }

        public void ZoomOut()
        {
            NewTek.NDIlib.recv_ptz_zoom_speed(_recvInstancePtr, -1);
        }

        public void ZoomStop()
        {
            NewTek.NDIlib.recv_ptz_zoom_speed(_recvInstancePtr, 0);
        }

        public void StartUpdatingPreset(int presetIdx)
        {
            // Stores the camera's current position under the preset index.
            NewTek.NDIlib.recv_ptz_store_preset(_recvInstancePtr, presetIdx);
        }

        public void GotoPreset(int presetIdx)
        {
            // Recalls the preset at speed 1.0.
            NewTek.NDIlib.recv_ptz_recall_preset(_recvInstancePtr, presetIdx, 1.0f);
        }

        public override void PanTilt(float? panSpeed, float? tiltSpeed)
        {
            // A null speed stops that axis.
            if (panSpeed == null) panSpeed = 0;
            if (tiltSpeed == null) tiltSpeed = 0;
            // Pan is negated, so a positive pan speed moves like Right: PanTilt(1, 0) sends -1,
            // the value Right sends.
            NewTek.NDIlib.recv_ptz_pan_tilt_speed(_recvInstancePtr, -(float)panSpeed, (float)tiltSpeed);
        }

        public override void Zoom(float? speed)
        {
            // Unlike PanTilt, a null speed sends nothing and leaves the zoom speed as it was.
            if (speed != null)
            {
                NewTek.NDIlib.recv_ptz_zoom_speed(_recvInstancePtr, (float)speed);
            }
        }
    }
}
