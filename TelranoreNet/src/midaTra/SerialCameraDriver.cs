/*
 * Drives a serial pan-tilt-zoom camera for several models chosen by
 * Globals.Settings.Ptz.CameraModel, building each command as a space-separated hex string.
 * IsElmo_PTC_400C frames get an XOR checksum byte, while the other models use strings that start
 * with 81 and end with FF. Every command passes through one queue: SendCommand enqueues it,
 * SendNextCommandFromQueue writes the head only when no reply is awaited, and the head is removed
 * 20 ms after a completing reply or when the 0.2 s timeout gives up after one resend. Received
 * bytes go into a 32-byte ring buffer, are framed per model, and decoded into the latest pan, tilt
 * and zoom positions. Preset capture, percentage moves and relative moves work in two steps: they
 * set a flag and ask for the position, and the zoom reply then finishes the operation from the
 * fresh values.
 */
using Delimon.Win32.IO;
using System;
using System.IO.Ports;
using System.Collections.Generic;
using System.Windows.Threading;

namespace Telranor.eNet.midaTra
{
    /// <summary>
    /// Implements ICameraDriver and overrides the percentage, relative and absolute moves of
    /// BaseCameraDriver. Every model difference is decided at call time by the IsXxx checks, which
    /// read the settings on each call.
    /// </summary>
    public class SerialCameraDriver : BaseCameraDriver, ICameraDriver
    {
        private static readonly NLog.Logger _logger = NLog.LogManager.GetLogger("PtzLog");

        /// <summary>
        /// Configured in Init; bytes are written only in SendNextCommandFromQueue, and received
        /// bytes arrive through _commPort_ReceivedBytes.
        /// </summary>
        private CommPort _commPort;

        /// <summary>
        /// Preset slot that UpdatePreset fills once the position replies requested by
        /// StartUpdatingPreset have arrived.
        /// </summary>
        private int _presetIdx;

        /// <summary>
        /// Last positions reported by the camera. GotoAbsolute also overwrites _latestZoomPosition
        /// with the clamped target, and that value drives speed scaling and the percentage math.
        /// </summary>
        private int _latestPanPosition;
        private int _latestTiltPosition;
        private int _latestZoomPosition;

        /// <summary>
        /// Pending two-step operations. Each flag is set by its Start method and cleared by
        /// UpdatePreset, GotoPercentage or GotoOffset when the zoom reply arrives; several can be
        /// pending at once, and all set ones run on the same reply.
        /// </summary>
        private bool _updatingPreset;
        private bool _goingToPercentage;
        private bool _goingToOffset;
        /// <summary>
        /// Parameters kept until the zoom reply: percentages from StartGoingToPercentage, raw
        /// position offsets from StartGoingToRelative.
        /// </summary>
        private int _panPercentage;
        private int _tiltPercentage;
        private int _viewPercentage;
        private int _relativePan;
        private int _relativeTilt;
        private int _relativeZoom;

        /// <summary>
        /// The hold timer detects a zoom-out held for one second, the delay timer spaces commands
        /// 20 ms apart after a reply, and the timeout timer fires 0.2 s after a write that gets no
        /// reply.
        /// </summary>
        private DispatcherTimer _zoomOutHoldTimer;
        private DispatcherTimer _commandDelayTimer;
        private DispatcherTimer _commandTimeoutTimer;

        /// <summary>
        /// Selects which settings and device speed bounds CalculateSpeed uses.
        /// </summary>
        private enum Axis
        {
            Pan,
            Tilt,
            Zoom
        }

        /// <summary>
        /// Per-model position limits used by LimitValues, in the camera's own units. The
        /// IsSony_EVI_D100 pan and tilt ranges are signed around zero, while the others start at
        /// zero. The zoom limits also set the range used by CalculateScaleFactor.
        /// </summary>
        private const int MIN_PAN_POSITION__SONY_EVI_D100 = -1440;
        private const int MAX_PAN_POSITION__SONY_EVI_D100 = 1440;

        private const int MIN_TILT_POSITION__SONY_EVI_D100 = -360;
        private const int MAX_TILT_POSITION__SONY_EVI_D100 = 360;

        private const int MIN_ZOOM_POSITION__SONY_EVI_D100 = 0;//0x000
        private const int MAX_ZOOM_POSITION__SONY_EVI_D100 = 0x7000;

        private const int MIN_PAN_POSITION__RVISION = 0x0;
        private const int MAX_PAN_POSITION__RVISION = 0x1c80;

        private const int MIN_TILT_POSITION__RVISION = 0x0;
        private const int MAX_TILT_POSITION__RVISION = 0xcc0;

        private const int MIN_ZOOM_POSITION__RVISION = 0x0;
        private const int MAX_ZOOM_POSITION__RVISION = 0x7700;

        private const int MIN_PAN_POSITION__ELMO_400C = 0x0000;
        private const int MAX_PAN_POSITION__ELMO_400C = 0x4876;

        private const int MIN_TILT_POSITION__ELMO_400C = 0x0000;
        private const int MAX_TILT_POSITION__ELMO_400C = 0x2b10;

        private const int MIN_ZOOM_POSITION__ELMO_400C = 0x40;
        private const int MAX_ZOOM_POSITION__ELMO_400C = 0x536;

        private const int MIN_PAN_POSITION__ELMO_100S_110R = 0x0000;
        private const int MAX_PAN_POSITION__ELMO_100S_110R = 0x4410;

        private const int MIN_TILT_POSITION__ELMO_100S_110R = 0x0000;
        private const int MAX_TILT_POSITION__ELMO_100S_110R = 0x1b00;

        private const int MIN_ZOOM_POSITION__ELMO_100S_110R = 0xf1;
        private const int MAX_ZOOM_POSITION__ELMO_100S_110R = 0x9b9;

        /// <summary>
        /// FIFO of formatted command strings. The head stays queued while it is in flight, and it
        /// is dequeued only by the delay timer after a reply or by the timeout after its last
        /// retry.
        /// </summary>
        private Queue<String> _commandQueue = new Queue<string>();
        /// <summary>
        /// Flush threshold: EnqueueCommand clears the queue when it already holds 21 or more
        /// commands.
        /// </summary>
        private const int MAX_COMMAND_QUEUE_SIZE = 20;

        /// <summary>
        /// True from a write until the reply is handled or the timeout ends; while it is set,
        /// SendNextCommandFromQueue writes nothing.
        /// </summary>
        private bool _isWaitingForCommandResponse;

        /// <summary>
        /// With a limit of 1, each command is written at most twice: the first write and one
        /// resend.
        /// </summary>
        private int _commandRetryCount;
        private const int MAX_COMMAND_RETRY_COUNT = 1;

        /// <summary>
        /// Reply lengths for the non-400C framing, counting every byte through the FF terminator,
        /// because GetMessageType classifies these replies by length alone. For example, a zoom
        /// reply is two header bytes, four nibble bytes and FF, which is seven bytes.
        /// </summary>
        private const int PAN_TILT_REQUEST_RESPONSE_MSG_LENGTH = 11;
        private const int ZOOM_REQUEST_RESPONSE_MSG_LENGTH = 7;
        private const int ERROR_MSG_LENGTH = 4;
        private const int COMMAND_RESPONSE_MSG_LENGTH = 3;

        /// <summary>
        /// Fixed frame size for IsElmo_PTC_400C: five bytes plus an XOR checksum byte, the same
        /// shape that AppendXorCheckSum gives outgoing commands.
        /// </summary>
        private const int ELMO_400C_MESSAGE_LENGTH = 6;
        private enum MessageType
        {
            Undefined,
            ZoomRequestResponse,
            PanTiltRequestResponse,
            PanRequestResponse,
            TiltRequestResponse,
            CommandResponse,
            ErrorMessage
        }

        /// <summary>
        /// Matched against the third byte of an IsElmo_PTC_400C reply. These equal the third byte
        /// of the queries sent by AskForZoomPosition and AskForPanTiltPosition.
        /// </summary>
        private const byte ZOOM_REQUEST_OP_CODE = 0x20;
        private const byte PAN_REQUEST_OP_CODE = 0x09;
        private const byte TILT_REQUEST_OP_CODE = 0x0a;

        /// <summary>
        /// Ring buffer state: _receiveBufferIdx is the slot for the next byte, _messageStartIdx and
        /// _messageEndIdx bound the message being collected, and _currentIdx is the read cursor
        /// while decoding. A message longer than 32 bytes overwrites its own start.
        /// </summary>
        private const int RECEIVE_BUFFER_SIZE = 32;

        private byte[] _receiveBuffer = new byte[RECEIVE_BUFFER_SIZE];
        /// <summary>
        /// Copy of the last six received bytes. IsMessageComplete fills it, and the 400C decoders
        /// read it instead of the ring buffer.
        /// </summary>
        private byte[] _elmo400cMessage = new byte[ELMO_400C_MESSAGE_LENGTH];
        private int _receiveBufferIdx;
        private int _messageStartIdx;
        private int _messageEndIdx;
        private int _currentIdx;

        /// <summary>
        /// Must be assigned before GotoPreset or StartUpdatingPreset runs. The index passed to
        /// either method is not range-checked here.
        /// </summary>
        public PtzPreset[] Presets { get; set; }

        /// <summary>
        /// Creates only the port object and timers; nothing is opened or sent until Init.
        /// </summary>
        public SerialCameraDriver()
        {
            _commPort = new CommPort();

            _commandTimeoutTimer = new DispatcherTimer();
            _commandTimeoutTimer.Interval = TimeSpan.FromSeconds(0.2);
            _commandTimeoutTimer.Tick += _commandTimeoutTimer_Tick;

            _commandDelayTimer = new DispatcherTimer();
            _commandDelayTimer.Interval = TimeSpan.FromSeconds(0.02);
            _commandDelayTimer.Tick += _commandDelayTimer_Tick;

            _zoomOutHoldTimer = new DispatcherTimer();
            _zoomOutHoldTimer.Interval = TimeSpan.FromSeconds(1.0);
            _zoomOutHoldTimer.Tick += _zoomOutHoldTimer_Tick;
        }

        /// <summary>
        /// Uses 9600 baud, 8 data bits, no parity and one stop bit. Opening is asynchronous:
        /// BeginOpening returns at once and _commPort_Opened runs later.
        /// </summary>
        public void Init(string commPort)
        {
            _commPort.PortName = commPort;
            _commPort.BaudRate = 9600;
            _commPort.DataBits = 8;
            _commPort.StopBits = StopBits.One;
            _commPort.Parity = Parity.None;
            
            _commPort.Opened += _commPort_Opened;
            _commPort.ReceivedBytes += _commPort_ReceivedBytes;

            _commPort.BeginOpening();

            _commandQueue.Clear();
        }

        /// <summary>
        /// Seeds _latestZoomPosition once the port is open, so speed scaling and percentage moves
        /// start from the real zoom rather than from 0.
        /// </summary>
        private void _commPort_Opened(OpenedArgs e)
        {
            if(e.Opened)
            {
                AskForZoomPosition();
            }
        }

        /// <summary>
        /// Both branches go through SendCommand, so the 400C string gets its checksum appended
        /// there; the same holds for every 400C command below.
        /// </summary>
        public void TurnOff()
        {
            if (IsElmo_PTC_400C())
            {
                SendCommand("01 00 82 00 00");
            }
            else
            {
                SendCommand("81 01 04 00 03 FF");
            }
        }

        public void TurnOn()
        {
            if (IsElmo_PTC_400C())
            {
                SendCommand("01 00 82 01 00");
            }
            else
            {
                SendCommand("81 01 04 00 02 FF");
            }
        }

        /// <summary>
        /// For IsElmo_PTC_110R the pan directions are swapped, so Left sends the right command. Up
        /// and Down do the same for tilt.
        /// </summary>
        public void Left()
        {
            if (!IsElmo_PTC_110R())
            {
                SendLeftCommand();
            }
            else
            {
                SendRightCommand();
            }
        }

        public void Right()
        {
            if (!IsElmo_PTC_110R())
            {
                SendRightCommand();
            }
            else
            {
                SendLeftCommand();
            }
        }

        /// <summary>
        /// The speed is recomputed on every call from the settings and the current zoom, then
        /// written as one two-digit hex byte. Here the pan speed goes in the slot before 00, while
        /// SendUpCommand and SendDownCommand put the tilt speed in the slot after 00.
        /// </summary>
        private void SendLeftCommand()
        {
            if (IsElmo_PTC_400C())
            {
                SendCommand("01 00 18 01 " + IntToHexByteString(CalculateSpeed(Axis.Pan)));
            }
            else
            {
                SendCommand("81 01 06 01 " + IntToHexByteString(CalculateSpeed(Axis.Pan)) + " 00 01 03 FF");
            }
        }

        private void SendRightCommand()
        {
            if (IsElmo_PTC_400C())
            {
                SendCommand("01 00 18 00 " + IntToHexByteString(CalculateSpeed(Axis.Pan)));
            }
            else
            {
                SendCommand("81 01 06 01 " + IntToHexByteString(CalculateSpeed(Axis.Pan)) + " 00 02 03 FF");
            }
        }

        public void Up()
        {
            if (!IsElmo_PTC_110R())
            {
                SendUpCommand();
            }
            else
            {
                SendDownCommand();
            }
        }

        public void Down()
        {
            if (!IsElmo_PTC_110R())
            {
                SendDownCommand();
            } 
            else
            {
                SendUpCommand();
            }
        }

        private void SendUpCommand()
        {
            if (IsElmo_PTC_400C())
            {
                SendCommand("01 00 18 02 " + IntToHexByteString(CalculateSpeed(Axis.Tilt)));
            }
            else
            {
                SendCommand("81 01 06 01 00 " + IntToHexByteString(CalculateSpeed(Axis.Tilt)) + " 03 01 FF");
            }
        }

        private void SendDownCommand()
        {
            if (IsElmo_PTC_400C())
            {
                SendCommand("01 00 18 03 " + IntToHexByteString(CalculateSpeed(Axis.Tilt)));
            }
            else
            {
                SendCommand("81 01 06 01 00 " + IntToHexByteString(CalculateSpeed(Axis.Tilt)) + " 03 02 FF");
            }
        }

        /// <summary>
        /// For the non-400C models this sends the same bytes as TiltStop.
        /// </summary>
        public void PanStop()
        {
            if (IsElmo_PTC_400C())
            {
                SendCommand("01 00 13 00 00");
            }
            else
            {
                SendCommand("81 01 06 01 00 00 03 03 FF");
            }
        }

        public void TiltStop()
        {
            if (IsElmo_PTC_400C())
            {
                SendCommand("01 00 14 00 00");
            }
            else
            {
                SendCommand("81 01 06 01 00 00 03 03 FF");
            }
        }

        /// <summary>
        /// There is no 400C branch here, so on that model SendCommand appends an XOR checksum to
        /// these same bytes.
        /// </summary>
        public void Home()
        {
            PanStop();

            SendCommand("81 01 06 04 FF");
        }

        /// <summary>
        /// The zoom speed is appended with ToString() as a single digit. This relies on the zoom
        /// bounds from GetDeviceSpeedBounds (at most 7) and on speed settings between 0 and 100.
        /// The 400C model takes two commands: the speed first, then the direction.
        /// </summary>
        public void ZoomIn()
        {
            if (IsElmo_PTC_400C())
            {
                SendCommand("01 00 24 03 0" + CalculateSpeed(Axis.Zoom).ToString());
                SendCommand("01 00 24 01 00");
            }
            else
            {
                SendCommand("81 01 04 07 2" + CalculateSpeed(Axis.Zoom).ToString() + " FF");
            }
        }

        /// <summary>
        /// Starts the one-second hold timer before sending. If ZoomStop does not follow within that
        /// second, _zoomOutHoldTimer_Tick switches to the faster zoom-out.
        /// </summary>
        public void ZoomOut()
        {
            _zoomOutHoldTimer.Start();
            if (IsElmo_PTC_400C())
            {
                SendCommand("01 00 24 03 0" + CalculateSpeed(Axis.Zoom).ToString());
                SendCommand("01 00 24 00 00");
            }
            else
            {
                SendCommand("81 01 04 07 3" + CalculateSpeed(Axis.Zoom).ToString() + " FF");
            }
        }

        /// <summary>
        /// Stopping the hold timer keeps a short press from speeding up. The zoom query afterwards
        /// makes _latestZoomPosition, which sets the next speed, match where the zoom stopped.
        /// </summary>
        public void ZoomStop()
        {
            _zoomOutHoldTimer.Stop();
            if (IsElmo_PTC_400C())
            {
                SendCommand("01 00 24 04 00");
            }
            else
            {
                SendCommand("81 01 04 07 00 FF");
            }

            AskForZoomPosition();
        }

        /// <summary>
        /// Stops itself first, so the speed-up happens only once per press.
        /// </summary>
        private void _zoomOutHoldTimer_Tick(object sender, EventArgs e)
        {
            _zoomOutHoldTimer.Stop();

            SpeedUpZoomOut();
        }

        /// <summary>
        /// Uses fixed speeds instead of CalculateSpeed: 02 is the top of the 400C zoom bound and 7
        /// is the top of every other model's zoom bound. The speed therefore no longer depends on
        /// settings or zoom.
        /// </summary>
        private void SpeedUpZoomOut()
        {
            if (IsElmo_PTC_400C())
            {
                SendCommand("01 00 24 03 02");
                SendCommand("01 00 24 00 00");
            }
            else
            {
                SendCommand("81 01 04 07 37 FF");
            }
        }

        /// <summary>
        /// Only records the request. UpdatePreset writes the preset when the zoom reply that
        /// follows the position reply arrives.
        /// </summary>
        public void StartUpdatingPreset(int presetIdx)
        {
            _updatingPreset = true;
            _presetIdx = presetIdx;

            AskForPanTiltPosition();
        }

        /// <summary>
        /// x and y are percentages of the span that ZoomToPanRange and ZoomToTiltRange give for the
        /// current zoom, and z is the target view as a percentage of the current one.
        /// GotoPercentage runs when the zoom reply comes back.
        /// </summary>
        public override void StartGoingToPercentage(int x, int y, int z)
        {
            _goingToPercentage = true;
            _panPercentage = x;
            _tiltPercentage = y;
            _viewPercentage = z;

            AskForPanTiltPosition();
        }

        /// <summary>
        /// Offsets are in raw position units. They are added to the reported positions and then
        /// clamped by GotoAbsolute.
        /// </summary>
        public override void StartGoingToRelative(int x, int y, int z)
        {
            _goingToOffset = true;
            _relativePan = x;
            _relativeTilt = y;
            _relativeZoom = z;

            AskForPanTiltPosition();
        }

        /// <summary>
        /// Goes straight to GotoAbsolute without querying the camera; the preset values are clamped
        /// there.
        /// </summary>
        public void GotoPreset(int presetIdx)
        {
            int pan = Presets[presetIdx].PanPosition;
            int tilt = Presets[presetIdx].TiltPosition;
            int zoom = Presets[presetIdx].ZoomPosition;

            GotoAbsolute(pan, tilt, zoom);
        }

        /// <summary>
        /// Clears its flag first, so later zoom replies, such as the one ZoomStop requests, do not
        /// repeat the move.
        /// </summary>
        private void GotoPercentage()
        {
            _goingToPercentage = false;

            double viewPercent = ZoomToViewPercentage(_latestZoomPosition);
            int panRange = ZoomToPanRange(_latestZoomPosition);
            int tiltRange = ZoomToTiltRange(_latestZoomPosition);

            // Adding 0.5 before the cast rounds non-negative products. For example, a pan range of
            // 200 and _panPercentage 25 give 0.25 * 200 + 0.5 = 50.5, which becomes 50 units.
            int panPos = (int)(((double)_panPercentage / 100.0 * (double)panRange) + 0.5);
            int tiltPos = (int)(((double)_tiltPercentage / 100.0 * (double)tiltRange) + 0.5);

            // For IsElmo_PTC_400C the tilt offset is negated when the reported tilt is above
            // 0x1bf2.
            if (IsElmo_PTC_400C())
            {
                if(_latestTiltPosition > 0x1bf2) //above horizon
                {
                    tiltPos = -tiltPos;
                }
            }

            int desiredPanPos = _latestPanPosition + panPos;
            int desiredTiltPos = _latestTiltPosition + tiltPos;

            // The new view is the current view scaled by _viewPercentage and then mapped back to a
            // zoom position. For example, a current view of 80% with _viewPercentage 50 asks for a
            // 40% view.
            int desiredZoom = ViewPercentageToZoom(viewPercent * _viewPercentage / 100.0);

            // At exactly 100 the current zoom is kept as is, instead of passing through two
            // separately fitted curves that need not give back the same position.
            if(_viewPercentage == 100)
            {
                desiredZoom = _latestZoomPosition;
            }

            GotoAbsolute(desiredPanPos, desiredTiltPos, desiredZoom);
        }

        /// <summary>
        /// Clears the flag, adds the stored offsets to the latest positions, and lets GotoAbsolute
        /// clamp the result.
        /// </summary>
        private void GotoOffset()
        {
            _goingToOffset = false;

            int desiredPanPos = _latestPanPosition + _relativePan;
            int desiredTiltPos = _latestTiltPosition + _relativeTilt;
            int desiredZoom = _latestZoomPosition + _relativeZoom;

            GotoAbsolute(desiredPanPos, desiredTiltPos, desiredZoom);
        }

        /// <summary>
        /// Clamps first, so an out-of-range target becomes the model's nearest limit. The 400C
        /// model gets three commands with two-byte values. The others get one pan-tilt command with
        /// a model-specific byte pair plus a zoom command, and a model that matches none of the
        /// checks gets only the zoom command.
        /// </summary>
        public override void GotoAbsolute(int panPosition, int tiltPosition, int zoomPosition)
        {
            LimitValues(ref panPosition, ref tiltPosition, ref zoomPosition);

            if (IsElmo_PTC_400C())
            {
                // For example, 0x4876 becomes "48 76".
                string pan = IntToTwoByteHexString(panPosition);
                string tilt = IntToTwoByteHexString(tiltPosition);
                string zoom = IntToTwoByteHexString(zoomPosition);

                SendCommand("01 00 07 " + pan);
                SendCommand("01 00 08 " + tilt);
                SendCommand("01 00 27 " + zoom);
            }
            else
            {
                // Each hex digit becomes its own byte, so 0x1234 becomes 01020304.
                string pan = IntToFourByteZeroPaddedHexString(panPosition);
                string tilt = IntToFourByteZeroPaddedHexString(tiltPosition);
                string zoom = IntToFourByteZeroPaddedHexString(zoomPosition);

                if (IsElmo_PTC_100S() || IsElmo_PTC_110R())
                {
                    SendCommand("81 01 06 02 18 18 " + pan + tilt + " FF");
                }
                else if (IsRVision())
                {
                    SendCommand("81 01 06 02 18 13 " + pan + tilt + " FF");
                }
                else if (IsSony_EVI_D100())
                {
                    SendCommand("81 01 06 02 18 14 " + pan + tilt + " FF");
                }

                SendCommand("81 01 04 47 " + zoom + " FF");
            }

            // The clamped target is stored right away, before any reply, so speed scaling and
            // later percentage moves use the commanded zoom.
            _latestZoomPosition = zoomPosition;
        }

        /// <summary>
        /// A model that matches none of the checks is left unclamped.
        /// </summary>
        private void LimitValues(ref int pan, ref int tilt, ref int zoom)
        {
            if (IsElmo_PTC_400C())
            {
                pan = LimitValue(pan, MIN_PAN_POSITION__ELMO_400C, MAX_PAN_POSITION__ELMO_400C);
                tilt = LimitValue(tilt, MIN_TILT_POSITION__ELMO_400C, MAX_TILT_POSITION__ELMO_400C);
                zoom = LimitValue(zoom, MIN_ZOOM_POSITION__ELMO_400C, MAX_ZOOM_POSITION__ELMO_400C);
            }
            else if (IsElmo_PTC_100S() || IsElmo_PTC_110R())
            {
                pan = LimitValue(pan, MIN_PAN_POSITION__ELMO_100S_110R, MAX_PAN_POSITION__ELMO_100S_110R);
                tilt = LimitValue(tilt, MIN_TILT_POSITION__ELMO_100S_110R, MAX_TILT_POSITION__ELMO_100S_110R);
                zoom = LimitValue(zoom, MIN_ZOOM_POSITION__ELMO_100S_110R, MAX_ZOOM_POSITION__ELMO_100S_110R);
            }
            else if (IsSony_EVI_D100())
            {
                pan = LimitValue(pan, MIN_PAN_POSITION__SONY_EVI_D100, MAX_PAN_POSITION__SONY_EVI_D100);
                tilt = LimitValue(tilt, MIN_TILT_POSITION__SONY_EVI_D100, MAX_TILT_POSITION__SONY_EVI_D100);
                zoom = LimitValue(zoom, MIN_ZOOM_POSITION__SONY_EVI_D100, MAX_ZOOM_POSITION__SONY_EVI_D100);
            }
            else if (IsRVision())
            {
                pan = LimitValue(pan, MIN_PAN_POSITION__RVISION, MAX_PAN_POSITION__RVISION);
                tilt = LimitValue(tilt, MIN_TILT_POSITION__RVISION, MAX_TILT_POSITION__RVISION);
                zoom = LimitValue(zoom, MIN_ZOOM_POSITION__RVISION, MAX_ZOOM_POSITION__RVISION);
            }
        }

        /// <summary>
        /// Inclusive clamp. It assumes min &lt;= max, which holds for every constant pair above.
        /// </summary>
        private int LimitValue(int value, int min, int max)
        {
            if (value < min) return min;
            if (value > max) return max;
            return value;
        }

        /// <summary>
        /// Maps a zoom position to the view size as a percentage with a fitted curve per model;
        /// within each model's zoom limits a larger zoom gives a smaller value. A model that
        /// matches none of the checks returns 100. For example, zoom 0 on IsSony_EVI_D100 gives
        /// about 101.9.
        /// </summary>
        private double ZoomToViewPercentage(int zoom)
        {
            double viewPercentage = 100.0;

            if (IsElmo_PTC_400C())
            {
                viewPercentage = 3.25753193947975E-5 * zoom * zoom -
         0.116435718438625 * zoom +
         107.738999864679;
            }
            else if (IsElmo_PTC_100S() || IsElmo_PTC_110R())
            {
                viewPercentage = 1.3992329646606E-5 * zoom * zoom -
         0.0803482465674719 * zoom +
         118.429566829169;
            }
            else if(IsSony_EVI_D100())
            {
                viewPercentage = 101.864228570901 * Math.Exp(-0.000133729839703361 * zoom);
            }
            else if(IsRVision())
            {
                // Above 0x3e13 the IsRVision curve changes from a quadratic to a straight line.
                if (zoom > 0x3e13)
                {
                    viewPercentage = -0.000316750154395114 * zoom + 10.0334767034928;
                }
                else
                {
                    viewPercentage = 2.9170999188768E-7 * zoom * zoom -
           0.0104752746130929 * zoom +
           98.5171466200303;
                }
            }

            return viewPercentage;
        }

        /// <summary>
        /// Approximate inverse of ZoomToViewPercentage, built from separately fitted curves and
        /// rounded to the nearest position. zoom starts as _latestZoomPosition, so a model that
        /// matches none of the checks returns the current zoom. The result is not clamped here;
        /// GotoAbsolute clamps it.
        /// </summary>
        private int ViewPercentageToZoom(double viewPercentage)
        {
            double zoom = (double)_latestZoomPosition;

            if (IsElmo_PTC_400C())
            {
                zoom = 2.78277015387067E-5 * Math.Pow(viewPercentage, 4) -
            0.00749384660179616 * Math.Pow(viewPercentage, 3) +
            0.760742623853172 * Math.Pow(viewPercentage, 2) -
            45.7383351915915 * viewPercentage +
            1744.65655136535;
            }
            else if (IsElmo_PTC_100S() || IsElmo_PTC_110R())
            {
                zoom = -0.00208606210992657 * Math.Pow(viewPercentage, 3) +
               0.491355173456083 * Math.Pow(viewPercentage, 2) -
               52.8793356612403 * viewPercentage +
               2692.95718253722;
            }
            else if(IsSony_EVI_D100())
            {
                zoom = -7445.15511442385 * Math.Log(viewPercentage) + 34464.3494601342;
            }
            else if(IsRVision())
            {
                // zoom still holds _latestZoomPosition at this point, so the segment is chosen by
                // the current zoom, not by the result.
                if (zoom > 0x3e13)
                {
                    zoom = -3157.06239168111 * viewPercentage + 31676.3119584055;
                }
                else
                {
                    zoom = 0.000268048450066061 * Math.Pow(viewPercentage, 4) -
               0.0705850431431558 * Math.Pow(viewPercentage, 3) +
               7.32469403532713 * Math.Pow(viewPercentage, 2) -
               473.907227455694 * viewPercentage +
               17959.9427981668;
                }
            }

            return (int)(zoom + 0.5);
        }

        /// <summary>
        /// Gives the pan offset that GotoPercentage treats as 100 percent at this zoom, rounded to
        /// an int. A model that matches none of the checks gives 0, so a percentage move leaves pan
        /// where it is.
        /// </summary>
        private int ZoomToPanRange(int zoom)
        {
            double panRange = 0.0;

            if (IsElmo_PTC_400C())
            {
                panRange = 0.000497897814988119 * zoom * zoom -
          1.62680421538388 * zoom +
          1400.96065482762;
            }

            if (IsElmo_PTC_100S() || IsElmo_PTC_110R())
            {
                panRange = -0.000146545316826775 * zoom * zoom +
           0.982304155774595 * zoom -
           1607.53700355297;
                // The sign for IsElmo_PTC_110R is flipped relative to IsElmo_PTC_100S.
                if (IsElmo_PTC_110R())
                {
                    panRange = -panRange;
                }
            }

            if (IsSony_EVI_D100())
            {
                panRange = -1.28383E-15 * Math.Pow(zoom, 4) +
         5.928998354E-11 * Math.Pow(zoom, 3) +
         8.447931649456E-08 * Math.Pow(zoom, 2) -
         3.65108747679652E-02 * zoom +
         4.60980758389045E+02;
            }

            if(IsRVision())
            {
                if (zoom > 0x3e13)
                {
                    panRange = -0.00157826116791326 * zoom + 49.0801482193097;
                }
                else
                {
                    panRange = 8.7209445916071E-07 * zoom * zoom -
           3.36681529386194E-02 * zoom +
           3.37795140706611E+02;
                }
            }

            return (int)(panRange + 0.5);
        }

        /// <summary>
        /// Plays the same role for tilt as ZoomToPanRange does for pan, with the same sign flip for
        /// IsElmo_PTC_110R. A model that matches none of the checks gives 0.
        /// </summary>
        private int ZoomToTiltRange(int zoom)
        {
            double tiltRange = 0.0;

            if (IsElmo_PTC_400C())
            {
                tiltRange = -0.000523091908929205 * zoom * zoom +
            1.53559698393276 * zoom -
            1210.7280900381;
            }

            if (IsElmo_PTC_100S() || IsElmo_PTC_110R())
            {
                tiltRange = 0.000107382637161463 * zoom * zoom -
             0.718149851822504 * zoom +
             1174.62363401153;
                if (IsElmo_PTC_110R())
                {
                    tiltRange = -tiltRange;
                }
            }

            if (IsSony_EVI_D100())
            {
                tiltRange = -6.1832E-16 * Math.Pow(zoom, 4) +
         2.457956984E-11 * Math.Pow(zoom, 3) +
         3.616886772231E-07 * Math.Pow(zoom, 2) -
         2.64838348264418E-02 * zoom +
         3.09920041256004E+02;
            }
            else if(IsRVision())
            {
                if (zoom > 0x3e13)
                {
                    tiltRange = -0.00102930076168256 * zoom + 32.3566184038976;
                }
                else
                {
                    tiltRange = 5.7015076626823E-07 * zoom * zoom -
           2.22163116976843E-02 * zoom +
           2.24473157043469E+02;
                }
            }

            return (int)(tiltRange + 0.5);
        }

        /// <summary>
        /// The 400C model needs one query per axis, and its tilt reply triggers the zoom query. The
        /// other models get pan and tilt in a single reply.
        /// </summary>
        public void AskForPanTiltPosition()
        {
            if (IsElmo_PTC_400C())
            {
                SendCommand("01 00 09 00 00");
                SendCommand("01 00 0A 00 00");
            }
            else
            {
                SendCommand("81 09 06 12 FF");
            }
        }

        /// <summary>
        /// Its reply is the step that runs any pending preset, percentage or offset operation in
        /// DecodeZoomRequestResponse.
        /// </summary>
        private void AskForZoomPosition()
        {
            if (IsElmo_PTC_400C())
            {
                SendCommand("01 00 20 01 00");
            }
            else
            {
                SendCommand("81 09 04 47 FF");
            }
        }

        /// <summary>
        /// Single entry point for every outgoing command. The 400C checksum is appended before
        /// queuing, then a write is attempted, which does nothing while a reply is awaited.
        /// </summary>
        private void SendCommand(string command)
        {
            if (IsElmo_PTC_400C())
            {
                AppendXorCheckSum(ref command);
            }

            EnqueueCommand(command);
            SendNextCommandFromQueue();
        }

        /// <summary>
        /// When more than 20 commands are pending, the queue is flushed and stop commands are
        /// enqueued. These calls come back through SendCommand and EnqueueCommand on a queue that
        /// now holds at most the command in flight, so they cannot recurse again.
        /// </summary>
        private void EnqueueCommand(String command)
        {
            if (_commandQueue.Count > MAX_COMMAND_QUEUE_SIZE)
            {
                _logger.Log(NLog.LogLevel.Debug, "Command queue size exceeded - clearing queue.");
                // The head is kept while its reply is still awaited. The delay timer or timeout
                // that later dequeues the head then removes that same command, not one of the stop
                // commands queued next.
                string inFlight = (_isWaitingForCommandResponse && _commandQueue.Count > 0) ? _commandQueue.Peek() : null;
                _commandQueue.Clear();
                if (inFlight != null)
                {
                    _commandQueue.Enqueue(inFlight);
                }

                // Safety: Reinitialize the pan/tilt/zoom values to a known state.
                PanStop();
                TiltStop();
                ZoomStop();
            }

            _commandQueue.Enqueue(command);
        }

        /// <summary>
        /// Writes the head without removing it, so a timeout can resend the same command.
        /// _commandDelayTimer_Tick or _commandTimeoutTimer_Tick removes it later.
        /// </summary>
        private void SendNextCommandFromQueue()
        {
            if ((_commandQueue.Count <= 0) || _isWaitingForCommandResponse)
                return;

            _isWaitingForCommandResponse = true;

            string command = _commandQueue.Peek();

            _commPort.Write(command);
            _logger.Log(NLog.LogLevel.Debug, "Tx: " + command);

            _commandTimeoutTimer.Start();
        }

        private void _commandTimeoutTimer_Tick(object sender, EventArgs e)
        {
            // Runs when no complete reply arrived within 0.2 s of the write. With
            // MAX_COMMAND_RETRY_COUNT at 1, the first timeout leaves the head in place for one
            // resend and the second drops it. The counter is cleared only when a command is
            // dropped, not when a reply arrives.
            _commandTimeoutTimer.Stop();

            _logger.Log(NLog.LogLevel.Debug, "Command timed out!");

            // Resend the last comand a few times in case a
            // transient error occurred and the command needs to be sent again.
            if (_commandRetryCount < MAX_COMMAND_RETRY_COUNT)
            {
                _commandRetryCount++;

                _logger.Log(NLog.LogLevel.Debug, "Retrying sending last command (retry #" + _commandRetryCount.ToString() + ")");
            }
            else
            {
                _commandRetryCount = 0;

                _logger.Log(NLog.LogLevel.Debug, "Retries failed - aborting sending command, moving on to next one.");

                if (_commandQueue.Count > 0)
                {
                    _commandQueue.Dequeue();
                }
            }

            // Clearing the flag lets SendNextCommandFromQueue write again: the same command after
            // a retry, or the next one after a drop.
            _isWaitingForCommandResponse = false;
            SendNextCommandFromQueue();
        }

        /// <summary>
        /// Picks a speed between the configured bounds, scaled down as the camera zooms in.
        /// </summary>
        private int CalculateSpeed(Axis axis)
        {
            int minSpeed;
            int maxSpeed;
            CalculateSpeedBounds(axis, out minSpeed, out maxSpeed);

            int speedRange = maxSpeed - minSpeed;
            double scaleFactor = CalculateScaleFactor();
            // For example, bounds 3 to 12 with a scale of 0.5 give 3 + (int)(9 * 0.5) = 7.
            int speed = minSpeed + (int)((double)speedRange * scaleFactor);
            
            return speed;
        }

        /// <summary>
        /// Narrows the device speed range to the configured percentages. For example, device bounds
        /// 1 to 24 with settings 10 and 50 give min 1 + (int)(0.1 * 23) = 3 and max 1 + (int)(0.5 *
        /// 23) = 12; the casts truncate both.
        /// </summary>
        private void CalculateSpeedBounds(Axis axis, out int minSpeed, out int maxSpeed)
        {
            double minSpeedPercentage;
            double maxSpeedPercentage;
            GetSpeedPercentages(axis, out minSpeedPercentage, out maxSpeedPercentage);

            int minDeviceSpeed;
            int maxDeviceSpeed;
            GetDeviceSpeedBounds(axis, out minDeviceSpeed, out maxDeviceSpeed);

            int deviceSpeedRange = maxDeviceSpeed - minDeviceSpeed;

            maxSpeed = minDeviceSpeed + (int)((double)maxSpeedPercentage * deviceSpeedRange);
            minSpeed = minDeviceSpeed + (int)((double)minSpeedPercentage * deviceSpeedRange);
        }

        /// <summary>
        /// Settings are read on every call as percentages of the device range. For example, 50
        /// becomes 0.5. The 1.0 defaults apply only to an axis the switch does not list.
        /// </summary>
        private void GetSpeedPercentages(Axis axis, out double minSpeedPercentage, out double maxSpeedPercentage)
        {
            minSpeedPercentage = 1.0;
            maxSpeedPercentage = 1.0;

            switch (axis)
            {
                case Axis.Pan:
                    minSpeedPercentage = (Globals.Settings.Ptz.MinPanSpeed / 100.0);
                    maxSpeedPercentage = (Globals.Settings.Ptz.MaxPanSpeed / 100.0);
                    break;
                case Axis.Tilt:
                    minSpeedPercentage = (Globals.Settings.Ptz.MinTiltSpeed / 100.0);
                    maxSpeedPercentage = (Globals.Settings.Ptz.MaxTiltSpeed / 100.0);
                    break;
                case Axis.Zoom:
                    minSpeedPercentage = (Globals.Settings.Ptz.MinZoomSpeed / 100.0);
                    maxSpeedPercentage = (Globals.Settings.Ptz.MaxZoomSpeed / 100.0);
                    break;
            }
        }

        /// <summary>
        /// The 1-to-1 defaults apply only to an unlisted axis. The final else in each case covers
        /// IsSony_EVI_D100 and any model that matches none of the checks.
        /// </summary>
        private void GetDeviceSpeedBounds(Axis axis, out int minDeviceSpeed, out int maxDeviceSpeed)
        {
            minDeviceSpeed = 1;
            maxDeviceSpeed = 1;

            switch (axis)
            {
                case Axis.Pan:
                    if (IsElmo_PTC_100S() || IsElmo_PTC_110R())
                    {
                        minDeviceSpeed = 1;
                        maxDeviceSpeed = 24;
                    }
                    else if (IsElmo_PTC_400C())
                    {
                        minDeviceSpeed = 1;
                        maxDeviceSpeed = 7;
                    }
                    else if (IsRVision())
                    {
                        minDeviceSpeed = 0x01;
                        maxDeviceSpeed = 0xfe;
                    }
                    else//sony
                    {
                        minDeviceSpeed = 1;
                        maxDeviceSpeed = 24;
                    }
                    break;
                case Axis.Tilt:
                    if (IsElmo_PTC_100S() || IsElmo_PTC_110R())
                    {
                        minDeviceSpeed = 1;
                        maxDeviceSpeed = 24;
                    }
                    else if (IsElmo_PTC_400C())
                    {
                        minDeviceSpeed = 1;
                        maxDeviceSpeed = 7;
                    }
                    else if (IsRVision())
                    {
                        minDeviceSpeed = 0x01;
                        maxDeviceSpeed = 0xfe;
                    }
                    else//sony
                    {
                        minDeviceSpeed = 1;
                        maxDeviceSpeed = 20;
                    }
                    break;
                case Axis.Zoom:
                    if (IsElmo_PTC_100S() || IsElmo_PTC_110R())
                    {
                        minDeviceSpeed = 1;
                        maxDeviceSpeed = 7;
                    }
                    else if (IsElmo_PTC_400C())
                    {
                        minDeviceSpeed = 0;
                        maxDeviceSpeed = 2;
                    }
                    else if (IsRVision())
                    {
                        minDeviceSpeed = 0x02;
                        maxDeviceSpeed = 0x07;
                    }
                    else//sony
                    {
                        minDeviceSpeed = 0;
                        maxDeviceSpeed = 7;
                    }
                    break;
            }
        }

        /// <summary>
        /// Returns 1.0 at the model's minimum zoom and falls linearly to 0.0 at its maximum. For
        /// example, IsSony_EVI_D100 with zoom 0x3800 gives 1 - 14336/28672 = 0.5. A model that
        /// matches none of the checks always gets 1.0.
        /// </summary>
        private double CalculateScaleFactor()
        {
            int zoomRange;
            int zoomMin;

            if (IsElmo_PTC_100S() || IsElmo_PTC_110R())
            {
                zoomRange = MAX_ZOOM_POSITION__ELMO_100S_110R - MIN_ZOOM_POSITION__ELMO_100S_110R;
                zoomMin = MIN_ZOOM_POSITION__ELMO_100S_110R;
            }
            else if (IsElmo_PTC_400C())
            {
                zoomRange = MAX_ZOOM_POSITION__ELMO_400C - MIN_ZOOM_POSITION__ELMO_400C;
                zoomMin = MIN_ZOOM_POSITION__ELMO_400C;
            }
            else if (IsSony_EVI_D100())
            {
                zoomRange = MAX_ZOOM_POSITION__SONY_EVI_D100;
                zoomMin = 0;
            }
            else if (IsRVision())
            {
                zoomRange = MAX_ZOOM_POSITION__RVISION;
                zoomMin = 0;
            }
            else
            {
                return 1.0;
            }

            double scaleFactor = 1.0 - (double)(_latestZoomPosition - zoomMin) / zoomRange;
            // The clamp matters when _latestZoomPosition is outside the limits, for example its
            // initial 0 on models whose zoom minimum is above zero.
            if (scaleFactor > 1.0) scaleFactor = 1.0;
            if (scaleFactor < 0.0) scaleFactor = 0.0;

            return scaleFactor;
        }

        /// <summary>
        /// Each model check reads the settings again, so a change of model applies to the next
        /// command.
        /// </summary>
        private bool IsSony_EVI_D100()
        {
            return (Globals.Settings.Ptz.CameraModel == PtzSettings.CameraModels.Sony_EVI_D100);
        }

        private bool IsElmo_PTC_100S()
        {
            return (Globals.Settings.Ptz.CameraModel == PtzSettings.CameraModels.Elmo_PTC_100S);
        }

        private bool IsElmo_PTC_110R()
        {
            return (Globals.Settings.Ptz.CameraModel == PtzSettings.CameraModels.Elmo_PTC_110R);
        }

        private bool IsElmo_PTC_400C()
        {
            return (Globals.Settings.Ptz.CameraModel == PtzSettings.CameraModels.Elmo_PTC_400C);
        }

        private bool IsRVision()
        {
            return (Globals.Settings.Ptz.CameraModel == PtzSettings.CameraModels.RVision);
        }

        /// <summary>
        /// For example, "01 00 82 00 00" XORs to 0x83 and is sent as "01 00 82 00 00 83".
        /// </summary>
        private void AppendXorCheckSum(ref string command)
        {
            command = command + " " + IntToHexByteString(CalculateXorCheckSum(command));
        }

        /// <summary>
        /// Every space-separated token must be valid hex, or Convert.ToInt32 throws a
        /// FormatException; this includes the empty token produced by a double space.
        /// </summary>
        private int CalculateXorCheckSum(string command)
        {
            int xor = 0;
            string[] splitCommand = command.Split(' ');
            foreach (string hexString in splitCommand)
            {
                int intVal = HexStringToInt(hexString);
                xor ^= intVal;
            }

            return xor;
        }

        private int HexStringToInt(string hexString)
        {
            return Convert.ToInt32(hexString, 16);
        }

        /// <summary>
        /// The short cast keeps the low 16 bits, so a negative input comes out in two's complement;
        /// for example, -1 gives "FF FF".
        /// </summary>
        private string IntToTwoByteHexString(int value)
        {
            string hexString = "";
            hexString = ((short)value).ToString("X4");
            if ((hexString == null) || (hexString.Length != 4))
            {
                hexString = "0000";
            }

            hexString = hexString.Insert(2, " ");

            return hexString;
        }

        /// <summary>
        /// The short cast keeps 16 bits, so signed IsSony_EVI_D100 positions encode too: -1440
        /// becomes FA60 and then 0F0A0600. ParseNextFourByteValue reverses this.
        /// </summary>
        private string IntToFourByteZeroPaddedHexString(int value)
        {
            string fourByteHexNoZeroPadding = "";
            fourByteHexNoZeroPadding = ((short)value).ToString("X4");
            if ((fourByteHexNoZeroPadding == null) || (fourByteHexNoZeroPadding.Length != 4))
            {
                fourByteHexNoZeroPadding = "0000";
            }

            string fourByteHexWithZeroPadding = "";
            for (int i = 0; i < fourByteHexNoZeroPadding.Length; i++)
            {
                fourByteHexWithZeroPadding += "0";
                fourByteHexWithZeroPadding += fourByteHexNoZeroPadding[i].ToString();
            }

            return fourByteHexWithZeroPadding;
        }

        /// <summary>
        /// A value that needs more than two hex digits, including every negative int, fails the
        /// length check and is sent as 00.
        /// </summary>
        private string IntToHexByteString(int integer)
        {
            string hexString = integer.ToString("X2");
            if ((hexString == null) || (hexString.Length != 2))
            {
                hexString = "00";
            }

            return hexString;
        }

        /// <summary>
        /// A chunk may hold part of a message or several messages; the framer handles one byte at a
        /// time.
        /// </summary>
        private void _commPort_ReceivedBytes(ReceivedBytesArgs e)
        {
            _logger.Log(NLog.LogLevel.Debug, "Rx: " + HexUtilities.BytesToHexString(e.Bytes));
            
            AddBytesToReceiveBuffer(e.Bytes);
        }

        /// <summary>
        /// Each byte is stored, checked and possibly decoded before the write index moves on, so
        /// DecodeReceivedMessage sees _receiveBufferIdx on the message's last byte.
        /// </summary>
        private void AddBytesToReceiveBuffer(byte[] bytes)
        {
            for(int idx = 0; idx < bytes.Length; idx++)
            {
                _receiveBuffer[_receiveBufferIdx] = bytes[idx];
                _messageEndIdx = _receiveBufferIdx;

                if(IsMessageComplete())
                {
                    DecodeReceivedMessage();
                }

                IncrementRingIdx(ref _receiveBufferIdx);
            }
        }

        /// <summary>
        /// For IsElmo_PTC_400C, a frame is the last six bytes ending at the newest one. It is
        /// accepted only if it starts with 00 01 and its XOR matches, and the window slides one
        /// byte per arrival, so a frame is found after any amount of noise. The other models end a
        /// message at any FF byte.
        /// </summary>
        private bool IsMessageComplete()
        {
            if (IsElmo_PTC_400C())
            {
                int messageLength = GetReceivedMessageLength();
                if (messageLength < ELMO_400C_MESSAGE_LENGTH)
                {
                    return false;
                }

                //get message to check XOR
                for (int i = 0; i < ELMO_400C_MESSAGE_LENGTH; i++)
                {
                    // Offsets -5 through 0 from the newest byte, copied oldest first.
                    _elmo400cMessage[i] = GetReceivedByteAtOffset(-ELMO_400C_MESSAGE_LENGTH + i + 1);
                }

                if (_elmo400cMessage[0] != 0x00 || _elmo400cMessage[1] != 0x01)
                {
                    //For this particular moment, we don't want to filter
                    //garbage of those messages.
                    return false;
                }

                //integrity filter, a lot of garbage data comes in
                //probably because daisy chained cameras are not terminated properly
                if ((_elmo400cMessage[0] ^ _elmo400cMessage[1] ^ _elmo400cMessage[2] ^ _elmo400cMessage[3] ^ _elmo400cMessage[4]) != _elmo400cMessage[5])
                {
                    return false;
                }

                return true;
            }
            else
            {
                if (_receiveBuffer[_messageEndIdx] == 0xff)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Any complete message, even one of Undefined type, stops the timeout. Unless
        /// DecodeCommandResponse reports an acknowledgement that is not yet complete, the delay
        /// timer then releases the head of the queue 20 ms later. The next message starts at the
        /// slot after this byte.
        /// </summary>
        private void DecodeReceivedMessage()
        {
            _currentIdx = _messageStartIdx;
            bool isCommandComplete = true;

            _commandTimeoutTimer.Stop();

            switch(GetMessageType())
            {
                case MessageType.ZoomRequestResponse:
                    DecodeZoomRequestResponse();
                    break;
                case MessageType.PanTiltRequestResponse:
                    DecodePanTiltRequestResponse();
                    break;
                case MessageType.PanRequestResponse:
                    DecodePanRequestResponse();
                    break;
                case MessageType.TiltRequestResponse:
                    DecodeTiltRequestResponse();
                    break;
                case MessageType.CommandResponse:
                    DecodeCommandResponse(ref isCommandComplete);
                    break;
                case MessageType.ErrorMessage:
                    DecodeErrorMessage();
                    break;
            }

            if (isCommandComplete)
            {
                // Delay so the camera control doesn't receive commands
                // too fast.
                _commandDelayTimer.Start();
            }

            _messageStartIdx = IncrementRingIdx(_receiveBufferIdx);
            _messageEndIdx = _messageStartIdx;
        }

        /// <summary>
        /// Dequeues the command that was in flight, clears the waiting flag and writes the next
        /// one.
        /// </summary>
        private void _commandDelayTimer_Tick(object sender, EventArgs e)
        {
            _commandDelayTimer.Stop();

            if (_commandQueue.Count > 0)
            {
                _commandQueue.Dequeue();
            }

            _isWaitingForCommandResponse = false;

            SendNextCommandFromQueue();
        }

        /// <summary>
        /// IsElmo_PTC_400C replies are told apart by their third byte, and any other op code counts
        /// as a command response. Other models are classified only by length.
        /// </summary>
        private MessageType GetMessageType()
        {
            if (IsElmo_PTC_400C())
            {
                if (_elmo400cMessage[2] == ZOOM_REQUEST_OP_CODE)
                {
                    return MessageType.ZoomRequestResponse;
                }
                else if (_elmo400cMessage[2] == PAN_REQUEST_OP_CODE)
                {
                    return MessageType.PanRequestResponse;
                }
                else if (_elmo400cMessage[2] == TILT_REQUEST_OP_CODE)
                {
                    return MessageType.TiltRequestResponse;
                }
                else
                {
                    return MessageType.CommandResponse;
                }
            }
            else
            {
                int messageLength = GetReceivedMessageLength();

                if (messageLength == ZOOM_REQUEST_RESPONSE_MSG_LENGTH)
                {
                    return MessageType.ZoomRequestResponse;
                }
                else if (messageLength == PAN_TILT_REQUEST_RESPONSE_MSG_LENGTH)
                {
                    return MessageType.PanTiltRequestResponse;
                }
                else if (messageLength == COMMAND_RESPONSE_MSG_LENGTH)
                {
                    return MessageType.CommandResponse;
                }
                else if (messageLength == ERROR_MSG_LENGTH)
                {
                    return MessageType.ErrorMessage;
                }
                else
                {
                    return MessageType.Undefined;
                }
            }
        }

        /// <summary>
        /// The 400C value is big-endian in bytes 3 and 4; the other models send four nibble bytes
        /// after a checked header. Every pending flag is then acted on, in the order preset,
        /// percentage, offset; a bad header returns first and leaves the flags set.
        /// </summary>
        private void DecodeZoomRequestResponse()
        {
            if (IsElmo_PTC_400C())
            {
                _latestZoomPosition = _elmo400cMessage[3] * 256 + _elmo400cMessage[4];
            }
            else
            {
                if(!IsHeaderValid()) return;

                _latestZoomPosition = ParseNextFourByteValue();
            }
            
            if(_updatingPreset)
            {
                UpdatePreset();
            }

            if(_goingToPercentage)
            {
                GotoPercentage();
            }

            if(_goingToOffset)
            {
                GotoOffset();
            }
        }

        /// <summary>
        /// 400C pan and tilt arrive in separate replies handled elsewhere. For the other models,
        /// the zoom query that finishes an operation is sent only when one is pending.
        /// </summary>
        private void DecodePanTiltRequestResponse()
        {
            if (IsElmo_PTC_400C())
            {
                return;
            }
            else
            {
                if (!IsHeaderValid()) return;

                _latestPanPosition = ParseNextFourByteValue();
                _latestTiltPosition = ParseNextFourByteValue();
            }

            if (_updatingPreset || _goingToPercentage || _goingToOffset)
            {
                AskForZoomPosition();
            }
        }

        private void DecodePanRequestResponse()
        {
            if (IsElmo_PTC_400C())
            {
                _latestPanPosition = _elmo400cMessage[3] * 256 + _elmo400cMessage[4];
            }
        }

        /// <summary>
        /// Asks for zoom after every tilt reply, whether or not an operation is pending. Because
        /// the pan query was queued before the tilt query, pan, tilt and zoom are all fresh when
        /// the zoom reply runs any pending step.
        /// </summary>
        private void DecodeTiltRequestResponse()
        {
            if (IsElmo_PTC_400C())
            {
                _latestTiltPosition = _elmo400cMessage[3] * 256 + _elmo400cMessage[4];

                AskForZoomPosition();
            }
        }

        /// <summary>
        /// For the non-400C models, after a 90 byte, a high nibble of 4 in the next byte sets
        /// _isCommandComplete false, so the head stays in flight until a later message. A high
        /// nibble of 5, or a first byte other than 90, leaves it true.
        /// </summary>
        private void DecodeCommandResponse(ref bool _isCommandComplete)
        {
            if (IsElmo_PTC_400C())
            {
                _isCommandComplete = true;
            }
            else
            {
                if (_receiveBuffer[_currentIdx] != 0x90)
                {
                    return;
                }

                IncrementRingIdx(ref _currentIdx);

                if ((_receiveBuffer[_currentIdx] & 0xf0) == 0x40)
                {
                    _isCommandComplete = false;
                }
                else if ((_receiveBuffer[_currentIdx] & 0xf0) == 0x50)
                {
                    // Command response.
                }
            }
        }

        /// <summary>
        /// Reads the error code from the byte after a 90 header and a byte whose high nibble is 6,
        /// and only logs it. The command still counts as complete, so it is dequeued as after a
        /// success.
        /// </summary>
        private void DecodeErrorMessage()
        {
            if (IsElmo_PTC_400C())
            {
                //nothing
            }
            else
            {
                if (_receiveBuffer[_currentIdx] != 0x90)
                {
                    return;
                }

                IncrementRingIdx(ref _currentIdx);

                if ((_receiveBuffer[_currentIdx] & 0xf0) == 0x60)
                {
                    IncrementRingIdx(ref _currentIdx);

                    switch (_receiveBuffer[_currentIdx])
                    {
                        case 0x01:
                            _logger.Log(NLog.LogLevel.Error, "Camera Command Error: Message length error (>14 bytes).");
                            break;
                        case 0x02:
                            _logger.Log(NLog.LogLevel.Error, "Camera Command Error: Syntax Error.");
                            break;
                        case 0x03:
                            _logger.Log(NLog.LogLevel.Error, "Camera Command Error: Command buffer full.");
                            break;
                        case 0x04:
                            _logger.Log(NLog.LogLevel.Error, "Camera Command Error: Command cancelled.");
                            break;
                        case 0x05:
                            _logger.Log(NLog.LogLevel.Error, "Camera Command Error: No socket (to be cancelled).");
                            break;
                        case 0x06:
                            _logger.Log(NLog.LogLevel.Error, "Camera Command Error: Camera address is wrong.");
                            break;
                        case 0x41:
                            _logger.Log(NLog.LogLevel.Error, "Camera Command Error: Command not executable.");
                            break;
                        default:
                            _logger.Log(NLog.LogLevel.Error, "Camera Command Error: Unknown error.");
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Copies the positions that were last reported. On the non-400C path, pan and tilt come
        /// from the reply that triggered this zoom query.
        /// </summary>
        private void UpdatePreset()
        {
            Presets[_presetIdx].PanPosition = _latestPanPosition;
            Presets[_presetIdx].TiltPosition = _latestTiltPosition;
            Presets[_presetIdx].ZoomPosition = _latestZoomPosition;

            Presets[_presetIdx].HasChanged = true;
            _updatingPreset = false;
        }

        /// <summary>
        /// Reads four nibble bytes from _currentIdx and advances it. For example, 0F 0A 06 00 gives
        /// 15*4096 + 10*256 + 6*16 = 64096, and the short cast turns that into -1440, so signed
        /// positions come back negative.
        /// </summary>
        private int ParseNextFourByteValue()
        {
            byte[] bytes = new byte[4];

            for(int idx = 0; idx < bytes.Length; idx++)
            {
                bytes[idx] = _receiveBuffer[_currentIdx];
                IncrementRingIdx(ref _currentIdx);
            }

            return (short)ZeroPaddedBytesToInt(bytes);
        }

        /// <summary>
        /// Moves _currentIdx past both header bytes when they match. On a mismatch it may have
        /// moved one byte, but every caller then returns.
        /// </summary>
        private bool IsHeaderValid()
        {
            if (_receiveBuffer[_currentIdx] != 0x90)
            {
                return false;
            }

            IncrementRingIdx(ref _currentIdx);

            if ((_receiveBuffer[_currentIdx] & 0xf0) != 0x50)
            {
                return false;
            }

            IncrementRingIdx(ref _currentIdx);

            return true;
        }

        /// <summary>
        /// Returns the next index without changing the caller's variable.
        /// </summary>
        private int IncrementRingIdx(int bufferIdx)
        {
            IncrementRingIdx(ref bufferIdx);
            return bufferIdx;
        }

        private void IncrementRingIdx(ref int bufferIdx)
        {
            bufferIdx++;
            if (bufferIdx >= RECEIVE_BUFFER_SIZE)
            {
                bufferIdx = 0;
            }
        }

        /// <summary>
        /// Offset is relative to the newest byte's slot: 0 is that byte and negative values look
        /// back.
        /// </summary>
        private byte GetReceivedByteAtOffset(int offset)
        {
            int offsetIdx = GetReceivedBufferIdxAtOffset(_receiveBufferIdx, offset);

            return _receiveBuffer[offsetIdx];
        }

        /// <summary>
        /// One correction in either direction is enough for any offset from -32 to 32. For example,
        /// index 2 with offset -5 gives -3, which wraps to 29.
        /// </summary>
        private int GetReceivedBufferIdxAtOffset(int currentIdx, int offset)
        {
            currentIdx += offset;

            if (currentIdx >= RECEIVE_BUFFER_SIZE)
            {
                currentIdx -= RECEIVE_BUFFER_SIZE;
            }

            if (currentIdx < 0)
            {
                currentIdx += RECEIVE_BUFFER_SIZE;
            }

            return currentIdx;
        }

        /// <summary>
        /// Counts inclusively around the ring. For example, start 30 and end 2 give 2 - 30 + 1 =
        /// -27, plus 32 makes 5 bytes (30, 31, 0, 1, 2).
        /// </summary>
        private int GetReceivedMessageLength()
        {
            int length = 0;

            length = _messageEndIdx - _messageStartIdx + 1;
            if (length <= 0)
            {
                length += RECEIVE_BUFFER_SIZE;
            }
            
            return length;
        }

        /// <summary>
        /// Treats each byte as one hex digit, most significant first, so 01 02 03 04 gives 0x1234.
        /// Math.Pow works in double, which is exact for these small powers of 16.
        /// </summary>
        private int ZeroPaddedBytesToInt(byte[] bytes)
        {
            int val = 0;

            int exponent = bytes.Length;
            foreach(byte bytevar in bytes)
            {
                val += (int)((System.Convert.ToByte(bytevar) * Math.Pow(16, exponent - 1)));
                exponent--;
            }

            return val;
        }
    }
}
