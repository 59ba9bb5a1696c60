/*
 * Sends PTZ commands to an Axis camera as HTTP GET requests against its /axis-cgi/com/ CGI path.
 * Init builds one HttpClient that carries the camera credentials and base address. Each move, zoom
 * and preset method formats a relative query and passes it to SendCommand, which logs a failure
 * and returns false instead of throwing. Move speeds come from GetSpeed, which reads the
 * configured min and max for the axis. Percentage targets are mapped to camera coordinates by
 * AppPointToCameraPoint and then sent as an area zoom.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using NLog;

namespace Telranor.eNet.Video.Ptz
{
    public class AxisM50CameraDriver : BaseCameraDriver, ICameraDriver
    {
        private static readonly Logger _logger = LogManager.GetLogger("PtzLog");

        /// <summary>
        /// True only after Init has built the HttpClient; a later Init uses it to dispose the
        /// previous client before building a new one.
        /// </summary>
        private bool _isInitialized;
        private HttpClient _httpClient;

        // ---- Init ----

        public void Init(string cameraIp, string username, string password)
        {
            try
            {
                if (_isInitialized)
                    Uninitialize();

                var httpClientHandler = new HttpClientHandler
                {
                    Credentials = new NetworkCredential(username, password)
                };

                // The base address ends in a slash, so relative commands such as "ptz.cgi?..."
                // resolve under /axis-cgi/com/. A malformed IP makes the Uri constructor throw;
                // the catch logs it and leaves _isInitialized false with no client assigned.
                _httpClient = new HttpClient(httpClientHandler)
                {
                    BaseAddress = new Uri("http://" + cameraIp + "/axis-cgi/com/")
                };

                _isInitialized = true;
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Error initializing Axis M50 camera with IP: " + cameraIp);
            }
        }

        private void Uninitialize()
        {
            if (_httpClient != null)
            {
                _httpClient.Dispose();
                _httpClient = null;
            }

            _isInitialized = false;
        }


        // ---- Send Command (raw) ----

        private async Task<bool> SendCommand(string commandUri)
        {
            try
            {
                // If Init has not succeeded, _httpClient is null, and the resulting exception is
                // caught below like any request failure, so the call returns false.
                var response = await _httpClient.GetAsync(commandUri);
                // A non-2xx reply throws here, so an HTTP error from the camera is logged and
                // reported as false in the same way as a network failure.
                response.EnsureSuccessStatusCode();
                return true;
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Error executing Axis M50 command: " + commandUri);
                return false;
            }
        }

        // ---- Pan/Tilt ----

        // Axis is generally Right = negative Pan, Left = positive Pan, Up = positive Tilt, Down = negative Tilt
        public async void Left()
        {
            await this.SendCommand($"ptz.cgi?continuouspantiltmove={this.GetSpeed(Shared.Axis.Pan)},0");
        }

        public async void Right()
        {
            await this.SendCommand($"ptz.cgi?continuouspantiltmove=-{this.GetSpeed(Shared.Axis.Pan)},0");
        }

        public async void Up()
        {
            await this.SendCommand($"ptz.cgi?continuouspantiltmove=0,{this.GetSpeed(Shared.Axis.Tilt)}");
        }

        public async void Down()
        {
            await this.SendCommand($"ptz.cgi?continuouspantiltmove=0,-{this.GetSpeed(Shared.Axis.Tilt)}");
        }

        /// <summary>
        /// PanStop and TiltStop both send 0,0, so stopping one axis also halts the other.
        /// </summary>
        public void PanStop()
        {
            this.PanTiltStop();
        }

        public void TiltStop()
        {
            this.PanTiltStop();
        }

        private async void PanTiltStop()
        {
            await this.SendCommand("ptz.cgi?continuouspantiltmove=0,0");
        }


        // ---- Zoom ----

        public async void ZoomIn()
        {
            await this.SendCommand($"ptz.cgi?continuouszoommove={this.GetSpeed(Shared.Axis.Zoom)}");
        }

        public async void ZoomOut()
        {
            await this.SendCommand($"ptz.cgi?continuouszoommove=-{this.GetSpeed(Shared.Axis.Zoom)}");
        }

        public async void ZoomStop()
        {
            await this.SendCommand("ptz.cgi?continuouszoommove=0");
        }


        // ---- Presets ----

        public async void StartUpdatingPreset(int presetIdx)
        {
            // The preset index is used as the preset name, which is the same name GotoPreset later
            // asks for.
            await this.SendCommand($"ptzconfig.cgi?setserverpresetname={presetIdx}");
        }

        public override async void StartGoingToPercentage(int x, int y, int z)
        {
            // For example, app point (0, 0, 100) is sent as areazoom=640,360,100.
            var cameraPoint = this.AppPointToCameraPoint((x, y, z));
            await this.SendCommand($"ptz.cgi?areazoom={cameraPoint.x},{cameraPoint.y},{cameraPoint.z}");
        }

        public async void GotoPreset(int presetIdx)
        {
            await this.SendCommand($"ptz.cgi?gotoserverpresetname={presetIdx}");
        }

        // ---- Speed Conversion ----
        // Convert from the configured axis speed range into Axis speed
        private int GetSpeed(Shared.Axis axis)
        {
            int min;
            int max;
            switch (axis)
            {
                case Shared.Axis.Pan:
                    min = Globals.Settings.Ptz.MinPanSpeed;
                    max = Globals.Settings.Ptz.MaxPanSpeed;
                    break;
                case Shared.Axis.Tilt:
                    min = Globals.Settings.Ptz.MinTiltSpeed;
                    max = Globals.Settings.Ptz.MaxTiltSpeed;
                    break;
                case Shared.Axis.Zoom:
                    min = Globals.Settings.Ptz.MinZoomSpeed;
                    max = Globals.Settings.Ptz.MaxZoomSpeed;
                    break;
                default:
                    throw new ArgumentException("Invalid axis");
            }

            // Takes the midpoint of the configured range using integer division; for example, min
            // 1 and max 100 give 50. That one speed is used for every move on the axis.
            var speed = (min + max) / 2;
            return speed;
        }

        private (int x, int y, int z) AppPointToCameraPoint((int x, int y, int z) appPoint)
        {
            // Shifts x by 100 and flips y, so app x values -100, 0 and 100 become 0, 100 and 200,
            // and app y 100 becomes 0.
            var xpos = appPoint.x + 100;
            var ypos = 100 - appPoint.y;

            // Convert percentages to valid range
            var x = (double)xpos * 6.4;
            var y = (double)ypos * 3.6;

            // The casts truncate toward zero: app x 1 gives 101 * 6.4 = 646.4, which is sent as
            // 646.
            var cameraX = (int)(x);
            var cameraY = (int)(y);

            // appPoint is a value-type copy, so clamping z here does not change the caller's
            // value; the clamp keeps the division below from dividing by zero.
            if (appPoint.z <= 0)
                appPoint.z = 1;
            // Integer division inverts the zoom: z 1 gives 10000, z 100 gives 100, and any z above
            // 10000 gives 0.
            var zoomInverse = 10000 / appPoint.z;

            return (cameraX, cameraY, zoomInverse);
        }

    }
}
