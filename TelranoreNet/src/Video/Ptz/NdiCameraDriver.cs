/*
 * Controls a PTZ camera over NDI. Init starts the NDI library and a Finder that watches the
 * network for sources. When the Finder reports a source whose host matches the configured camera
 * id, Connect creates a metadata-only receiver; every pan, tilt, zoom and preset call then goes
 * through its handle in _recvInstancePtr. When that source leaves the network the receiver is
 * destroyed, and a repeat Init tears down the receiver, the Finder and the library before starting
 * again. Move commands use fixed unit speeds, while the PanTilt and Zoom overrides pass the
 * caller's speeds through.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Runtime.InteropServices;
using NewTek;
using NewTek.NDI;
using NLog;

namespace Telranor.eNet.Video.Ptz
{
    public class NdiCameraDriver : BaseCameraDriver, ICameraDriver
    {
        private static readonly Logger _logger = LogManager.GetLogger("PtzLog");

        public override bool IsNdi { get; set; } = true;

        private bool _isInitialized;
        private Finder _finder;
        private string _cameraId;
        /// <summary>
        /// Stays zero until a matching source has connected, and Disconnect resets it to zero; the
        /// PTZ methods pass it to NDI whatever its value.
        /// </summary>
        private IntPtr _recvInstancePtr = IntPtr.Zero;

        // ---- Init ----

        public void Init(string cameraId, string username, string password)
        {
            // Stored before the try, so the id is kept even if library start-up fails.
            _cameraId = cameraId;
            try
            {
                if (_isInitialized)
                    Uninitialize();

                if (NDIlib.initialize())
                {
                    _logger.Info("Success initializing NDI library (will now search network for camera id: " + _cameraId + ")");
                    _isInitialized = true;

                    // Only network sources are watched: local sources are excluded, and no groups
                    // or extra IPs are given.
                    _finder = new Finder(showLocalSources: false, groups: null, extraIps: null);
                    _finder.Sources.CollectionChanged += SourcesOnCollectionChanged;
                }
                else
                {
                    // The CPU check lets the log tell an unsupported processor apart from other
                    // start-up failures.
                    _logger.Error(NDIlib.is_supported_CPU() ? "Error initializing NDI library" : "Error initializing NDI library due to unsupported CPU.");
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Exception initializing NDI library");
            }
        }

        private void Uninitialize( )
        {
            // The receiver is destroyed first, while the library that created it is still
            // initialised.
            Disconnect();

            if (_finder != null)
            {
                _finder.Dispose();
                _finder = null;
            }

            NDIlib.destroy();
            _isInitialized = false;
        }


        // ---- Camera Changes ----

        private void SourcesOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                // New sources are logged one by one until the first match. After connecting to it
                // the loop stops, so any later sources in the same batch are neither logged nor
                // checked. Replace and Reset events are ignored.
                foreach (Source item in e.NewItems)
                {
                    _logger.Info($"New NDI camera detected: {item.Uri}");

                    if (DoesSourceMatchCameraId(item))
                    {
                        Connect(item);
                        break;
                    }
                }
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                if (e.OldItems == null)
                    return;

                foreach (Source item in e.OldItems)
                {
                    _logger.Info($"NDI camera removed from network: {item.Uri}");

                    if (DoesSourceMatchCameraId(item))
                    {
                        Disconnect();
                        break;
                    }
                }
            }
        }

        private bool DoesSourceMatchCameraId(Source source)
        {
            if (source == null || source.Uri == null || string.IsNullOrEmpty(_cameraId))
                return false;

            // This is a case-insensitive substring match on the host. A host that is the id itself
            // wins: while one is listed, id "cam1" does not match host "cam10".
            if (source.Uri.Host.Equals(_cameraId, StringComparison.OrdinalIgnoreCase))
                return true;

            // When _finder is null, the lifted comparison null != true is true, so the substring
            // match alone decides the result.
            return source.Uri.Host.IndexOf(_cameraId, StringComparison.OrdinalIgnoreCase) >= 0
                && _finder?.Sources.Any(s => s.Uri != null && s.Uri.Host.Equals(_cameraId, StringComparison.OrdinalIgnoreCase)) != true;
        }


        // ---- Connection ----

        private bool Connect(Source source)
        { 
            // Any earlier receiver is released first, so at most one exists at a time, and a
            // failed attempt leaves the handle at zero.
            Disconnect();

            if (source == null || string.IsNullOrEmpty(source.Name))
                return false;

            NDIlib.source_t sourceT = new NDIlib.source_t  // This creates a copy of the value in source.
            {
                p_ndi_name = UTF.StringToUtf8(source.Name)
            };
            
            // The receiver asks for metadata-only bandwidth, so no video frames are requested;
            // here it is used only to send PTZ control calls.
            NDIlib.recv_create_v3_t recvCreate3T = new NDIlib.recv_create_v3_t()
            {
                source_to_connect_to = sourceT,
                color_format = NDIlib.recv_color_format_e.recv_color_format_fastest,
                bandwidth = NDIlib.recv_bandwidth_e.recv_bandwidth_metadata_only,
                allow_video_fields = false,
                p_ndi_recv_name = NewTek.NDI.UTF.StringToUtf8("midaTraNDI")
            };
            
            _recvInstancePtr = NDIlib.recv_create_v3(ref recvCreate3T);
            // Both UTF-8 names are unmanaged allocations from StringToUtf8, and they are freed as
            // soon as recv_create_v3 returns, whether or not it succeeded.
            System.Runtime.InteropServices.Marshal.FreeHGlobal(sourceT.p_ndi_name);
            System.Runtime.InteropServices.Marshal.FreeHGlobal(recvCreate3T.p_ndi_recv_name);
            if (_recvInstancePtr != IntPtr.Zero)
            {
                _logger.Info($"Success connecting to NDI camera: {source.Uri}");
                return true;
            }

            _logger.Error($"Error connecting to NDI camera with: {source.Uri}");
            return false;
        }


        private void Disconnect()
        {
            if (_recvInstancePtr != IntPtr.Zero)
            {
                NDIlib.recv_destroy(_recvInstancePtr);
                _recvInstancePtr = IntPtr.Zero;
            }
        }


        // ---- Pan/Tilt ----

        public void Left()
        {
            // Left sends pan +1 at unit speed; Right, Up and Down send -1 or +1 on their own axis
            // in the same way.
            NDIlib.recv_ptz_pan_tilt_speed(_recvInstancePtr, 1, 0);
        }

        public void Right()
        {
            NDIlib.recv_ptz_pan_tilt_speed(_recvInstancePtr, -1, 0);
        }

        public void Up()
        {
            NDIlib.recv_ptz_pan_tilt_speed(_recvInstancePtr, 0, 1);
        }

        public void Down()
        {
            NDIlib.recv_ptz_pan_tilt_speed(_recvInstancePtr, 0, -1);
        }

        /// <summary>
        /// Both stops call PanTiltStop, which sends 0,0, so ending a pan also ends any tilt.
        /// </summary>
        public void PanStop()
        {
            this.PanTiltStop();
        }

        public void TiltStop()
        {
            this.PanTiltStop();
        }

        private void PanTiltStop()
        {
            NDIlib.recv_ptz_pan_tilt_speed(_recvInstancePtr, 0, 0);
        }


        // ---- Zoom ----

        public void ZoomIn()
        {
            NDIlib.recv_ptz_zoom_speed(_recvInstancePtr, 1);
        }

        public void ZoomOut()
        {
            NDIlib.recv_ptz_zoom_speed(_recvInstancePtr, -1);
        }

        public void ZoomStop()
        {
            NDIlib.recv_ptz_zoom_speed(_recvInstancePtr, 0);
        }


        // ---- Presets ----

        public void StartUpdatingPreset(int presetIdx)
        {
            // Presets are stored and recalled by the same index; GotoPreset recalls at speed 1f.
            NDIlib.recv_ptz_store_preset(_recvInstancePtr, presetIdx);
        }

        public void GotoPreset(int presetIdx)
        {
            NDIlib.recv_ptz_recall_preset(_recvInstancePtr, presetIdx, 1f);
        }

        public override void PanTilt(float? panSpeed, float? tiltSpeed)
        {
            // A missing speed counts as 0, so PanTilt(null, 0.5f) stops panning while it tilts.
            if (!panSpeed.HasValue)
                panSpeed = 0;
            if (!tiltSpeed.HasValue)
                tiltSpeed = 0;

            // Pan is negated, so a panSpeed of 0.5 is sent as -0.5, the same sign Right() uses;
            // tilt keeps its sign.
            NDIlib.recv_ptz_pan_tilt_speed(_recvInstancePtr, -(float)panSpeed, (float)tiltSpeed);
        }

        public override void Zoom(float? speed)
        {
            // Unlike PanTilt, a null speed sends nothing here, so any zoom motion already under
            // way continues.
            if (speed.HasValue)
                NDIlib.recv_ptz_zoom_speed(_recvInstancePtr, (float)speed);
        }
    }
}
