/*
 * Drives a pan-tilt-zoom camera over a serial port by building hex command strings for the camera
 * model chosen in global settings and sending them one at a time through a queue. SendCommand adds
 * a XOR checksum for the IsElmo_PTC_400C model, queues the text, and writes the head of the queue
 * only when no reply is pending. A 0.2 s timeout allows one retry, and a completing reply starts a
 * 20 ms delay after which the head is dropped and the next command goes out. Incoming bytes go
 * into a 32-byte ring buffer, are cut into messages by a model-specific completion test, and are
 * decoded by length or opcode. Position queries chain: a pan/tilt reply asks for zoom, and the
 * zoom reply finishes any pending preset capture, percentage move or relative move using the
 * latest positions.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using NLog;
using System.Windows.Threading;
using static Telranor.eNet.Video.Settings.PtzSettings;
using CameraModels = Telranor.eNet.Video.Settings.PtzSettings.CameraModels;
using Axis = Telranor.eNet.Video.Ptz.Shared.Axis;

namespace Telranor.eNet.Video.Ptz
{
    /// <summary>
    /// Every public operation becomes one or more queued commands. The branch is chosen on each
    /// call from Globals.Settings.Ptz.CameraModel, so a model change in settings applies to the
    /// next call without creating a new driver.
    /// </summary>
    public class SerialCameraDriver : BaseCameraDriver, ICameraDriver
    {
        /// <summary>
        /// Serial link wrapper; Init configures and opens it and attaches the open and receive
        /// handlers.
        /// </summary>
        private readonly CommPort _commPort;
        /// <summary>
        /// Index into Presets that UpdatePreset writes once a capture started by
        /// StartUpdatingPreset has collected pan, tilt and zoom.
        /// </summary>
        private int _presetIdx;
        /// <summary>
        /// Positions last decoded from camera replies. GotoAbsolute also overwrites the zoom value
        /// with the clamped target, so speed scaling and later relative moves use the commanded
        /// zoom before any reply confirms it.
        /// </summary>
        private int _latestPanPosition, _latestTiltPosition, _latestZoomPosition;
        /// <summary>
        /// Pending-operation flags: a Start method sets each one, and the routine that consumes it
        /// clears it when DecodeZoomRequestResponse handles the zoom reply.
        /// </summary>
        private bool _updatingPreset, _goingToPercentage, _goingToOffset;
        /// <summary>
        /// Arguments saved by StartGoingToPercentage and StartGoingToRelative until the position
        /// replies needed to apply them have arrived.
        /// </summary>
        private int _panPercentage, _tiltPercentage, _viewPercentage, _relativePan, _relativeTilt, _relativeZoom;
        /// <summary>
        /// ZoomOut starts it and ZoomStop stops it; if its one-second tick comes first, zoom-out is
        /// sent again at a fixed higher speed.
        /// </summary>
        private readonly DispatcherTimer _zoomOutHoldTimer;      
        
        /// <summary>
        /// Runs for 20 ms after a reply that completes the head command; its tick dequeues that
        /// command and sends the next, which spaces commands on the wire.
        /// </summary>
        private readonly DispatcherTimer _commandDelayTimer;

        /// <summary>
        /// Runs for 0.2 s after each write. Any decoded message stops it; otherwise its tick
        /// retries or drops the head command.
        /// </summary>
        private readonly DispatcherTimer _commandTimeoutTimer;

        /// <summary>
        /// Position limits per model, in raw camera counts. LimitValues uses them to clamp targets,
        /// and CalculateScaleFactor uses the zoom limits to normalise the current zoom.
        /// </summary>
        private const int MIN_PAN_POSITION__SONY_EVI_D100 = -1440;
        private const int MAX_PAN_POSITION__SONY_EVI_D100 = 1440;
        private const int MIN_TILT_POSITION__SONY_EVI_D100 = -360;
        private const int MAX_TILT_POSITION__SONY_EVI_D100 = 360;
        private const int MIN_ZOOM_POSITION__SONY_EVI_D100 = 0;
        private const int MAX_ZOOM_POSITION__SONY_EVI_D100 = 28672;
        private const int MIN_PAN_POSITION__RVISION = 0;
        private const int MAX_PAN_POSITION__RVISION = 7296;
        private const int MIN_TILT_POSITION__RVISION = 0;
        private const int MAX_TILT_POSITION__RVISION = 3264;
        private const int MIN_ZOOM_POSITION__RVISION = 0;
        private const int MAX_ZOOM_POSITION__RVISION = 30464;
        private const int MIN_PAN_POSITION__ELMO_400C = 0;
        private const int MAX_PAN_POSITION__ELMO_400C = 18550;
        private const int MIN_TILT_POSITION__ELMO_400C = 0;
        private const int MAX_TILT_POSITION__ELMO_400C = 11024;
        private const int MIN_ZOOM_POSITION__ELMO_400C = 64;
        private const int MAX_ZOOM_POSITION__ELMO_400C = 1334;
        private const int MIN_PAN_POSITION__ELMO_100S_110R = 0;
        private const int MAX_PAN_POSITION__ELMO_100S_110R = 17424;
        private const int MIN_TILT_POSITION__ELMO_100S_110R = 0;
        private const int MAX_TILT_POSITION__ELMO_100S_110R = 6912;
        private const int MIN_ZOOM_POSITION__ELMO_100S_110R = 241;
        private const int MAX_ZOOM_POSITION__ELMO_100S_110R = 2489;

        /// <summary>
        /// EnqueueCommand clears the queue only when it already holds more than this many entries,
        /// so up to 21 commands can wait before the reset.
        /// </summary>
        private const int MAX_COMMAND_QUEUE_SIZE = 20;
        /// <summary>
        /// True from the moment a command is written until the delay timer or the timeout releases
        /// it. SendNextCommandFromQueue writes nothing while it is set, so at most one command is
        /// outstanding.
        /// </summary>
        private bool _isWaitingForCommandResponse;
        /// <summary>
        /// Timeouts already used on the head command. With MAX_COMMAND_RETRY_COUNT at 1, a command
        /// is written at most twice before it is dropped.
        /// </summary>
        private int _commandRetryCount;
        private const int MAX_COMMAND_RETRY_COUNT = 1;

        /// <summary>
        /// Byte counts of whole replies, terminator included, for the models that end messages with
        /// 0xFF. GetMessageType tells reply kinds apart by these lengths alone.
        /// </summary>
        private const int PAN_TILT_REQUEST_RESPONSE_MSG_LENGTH = 11;
        private const int ZOOM_REQUEST_RESPONSE_MSG_LENGTH     =  7;
        private const int ERROR_MSG_LENGTH                     =  4;
        private const int COMMAND_RESPONSE_MSG_LENGTH          =  3;
        /// <summary>
        /// Fixed frame size for IsElmo_PTC_400C replies, as checked in IsMessageComplete: two
        /// header bytes, an opcode, two data bytes and a XOR checksum.
        /// </summary>
        private const int ELMO_400C_MESSAGE_LENGTH             =  6;
        
        /// <summary>
        /// Opcodes compared with the third byte of an IsElmo_PTC_400C reply; they match the query
        /// frames sent by AskForZoomPosition and AskForPanTiltPosition.
        /// </summary>
        private const byte ZOOM_REQUEST_OP_CODE = 0x20;
        private const byte PAN_REQUEST_OP_CODE  = 0x09;
        private const byte TILT_REQUEST_OP_CODE = 0x0A;

        /// <summary>
        /// Ring buffer state: _receiveBufferIdx is the slot for the next incoming byte,
        /// _messageStartIdx and _messageEndIdx bound the message being built, and _currentIdx is
        /// the read cursor while decoding.
        /// </summary>
        private const int RECEIVE_BUFFER_SIZE = 32;
        private int _receiveBufferIdx;
        private int _messageStartIdx;
        private int _messageEndIdx;
        private int _currentIdx;

        /// <summary>
        /// Pending command strings. The head stays in the queue while in flight and is removed only
        /// on completion or after its retries run out.
        /// </summary>
        private readonly Queue<string> _commandQueue = new Queue<string>();
        private readonly byte[] _receiveBuffer = new byte[RECEIVE_BUFFER_SIZE];
        /// <summary>
        /// Last six received bytes, copied out by IsMessageComplete for the IsElmo_PTC_400C model;
        /// GetMessageType and the decoders read this copy rather than the ring.
        /// </summary>
        private readonly byte[] _elmo400cMessage = new byte[ELMO_400C_MESSAGE_LENGTH];

        private static readonly Logger _logger = LogManager.GetLogger("PtzLog");
        
        /// <summary>
        /// Preset slots indexed by presetIdx. GotoPreset reads them and UpdatePreset writes them,
        /// so this must be assigned before either is used.
        /// </summary>
        public PtzPreset[] Presets { get; set; }

        /// <summary>
        /// The timers are created here, but nothing is sent until Init opens the port.
        /// </summary>
        public SerialCameraDriver()
        {
            _commPort = new CommPort();

            _commandTimeoutTimer = new DispatcherTimer();
            // These are DispatcherTimers, so their ticks run on the dispatcher of the thread that
            // created the driver.
            _commandTimeoutTimer.Interval = TimeSpan.FromSeconds(0.2);
            _commandTimeoutTimer.Tick += _commandTimeoutTimer_Tick;
            
            _commandDelayTimer = new DispatcherTimer();
            _commandDelayTimer.Interval = TimeSpan.FromSeconds(0.02);
            _commandDelayTimer.Tick += _commandDelayTimer_Tick;

            _zoomOutHoldTimer = new DispatcherTimer();
            _zoomOutHoldTimer.Interval = TimeSpan.FromSeconds(1);
            _zoomOutHoldTimer.Tick += _zoomOutHoldTimer_Tick;
        }
        
        /// <summary>
        /// Sets 9600 baud, 8 data bits, one stop bit and no parity, hooks the handlers and begins
        /// opening. The queue is cleared so that no earlier commands are sent on the new link.
        /// </summary>
        public void Init(string commPort, string username, string password)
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
        /// A successful open triggers a zoom query, so _latestZoomPosition, which scales speeds,
        /// matches the camera before the first move.
        /// </summary>
        private void _commPort_Opened(OpenedArgs e)
        {
            if (e.Opened)
            {
                AskForZoomPosition();
            }
        }
        
        /// <summary>
        /// Each model family has its own power frame; SendCommand appends the checksum to the
        /// IsElmo_PTC_400C frame.
        /// </summary>
        public void TurnOff()
        {
            if (IsElmo_PTC_400C())
            {
                SendCommand("01 00 82 00 00");
            }
            else
            {
                SendCommand("81 01 04 00 03 FF"); //TURN ON / OFF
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
        /// For the IsElmo_PTC_110R model the directions are swapped, so Left sends the right
        /// command. ZoomToPanRange and ZoomToTiltRange also negate their ranges for that model.
        /// </summary>
        public void Left()
        {
            if (IsElmo_PTC_110R())
            {
                SendRightCommand();
            }
            else
            {
                SendLeftCommand();
            }
        }

        public void Right()
        {
            if (IsElmo_PTC_110R())
            {
                SendLeftCommand();
            }
            else
            {
                SendRightCommand();
            }
        }

        /// <summary>
        /// The pan speed from CalculateSpeed is written as two hex digits, e.g. speed 24 becomes
        /// "18". IntToHexByteString turns values outside 0 to 255 into "00".
        /// </summary>
        private void SendLeftCommand()
        {
            if (IsElmo_PTC_400C())
            {
                SendCommand("01 00 18 01 " + IntToHexByteString(CalculateSpeed(Axis.Pan)));
            }
            else
            {
                SendCommand("81 01 06 01 " + IntToHexByteString(CalculateSpeed(Axis.Pan)) + " 00 01 03 FF"); // PAN LEFT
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
                SendCommand("81 01 06 01 " + IntToHexByteString(CalculateSpeed(Axis.Pan)) + " 00 02 03 FF");  // PAN RIGHT
            }
        }
        
        /// <summary>
        /// Mirrored for IsElmo_PTC_110R, as with Left and Right.
        /// </summary>
        public void Up()
        {
            if (IsElmo_PTC_110R())
            {
                SendDownCommand();
            }
            else
            {
                SendUpCommand();
            }
        }

        public void Down()
        {
            if (IsElmo_PTC_110R())
            {
                SendUpCommand();
            }
            else
            {
                SendDownCommand();
            }
        }

        /// <summary>
        /// The tilt speed comes from the tilt bounds, which differ from the pan bounds for the
        /// fallback model (up to 0x14 instead of 0x18).
        /// </summary>
        private void SendUpCommand()
        {
            if (IsElmo_PTC_400C())
            {
                SendCommand("01 00 18 02 " + IntToHexByteString(CalculateSpeed(Axis.Tilt)));
            }
            else
            {
                SendCommand("81 01 06 01 00 " + IntToHexByteString(CalculateSpeed(Axis.Tilt)) + " 03 01 FF"); // TILT UP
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
                SendCommand("81 01 06 01 00 " + IntToHexByteString(CalculateSpeed(Axis.Tilt)) + " 03 02 FF"); // TILT DOWN
            }
        }

        /// <summary>
        /// For models other than IsElmo_PTC_400C this is the same frame as TiltStop, so stopping
        /// either axis halts both.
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
        /// Sends the same home frame for every model, after stopping pan.
        /// </summary>
        public void Home()
        {
            PanStop();
            SendCommand("81 01 06 04 FF"); // MOVE HOME
        }

        /// <summary>
        /// The zoom speed is appended as one decimal digit after a hex nibble, e.g. speed 5 gives
        /// "25", so speeds must stay below 10; the device bounds keep them at 7 or less. The
        /// IsElmo_PTC_400C model takes a speed frame followed by a separate direction frame.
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
                SendCommand("81 01 04 07 2" + CalculateSpeed(Axis.Zoom).ToString() + " FF"); // ZOOM IN 
            }
        }

        /// <summary>
        /// The hold timer starts before sending, so a zoom-out held longer than one second is moved
        /// to the faster speed by _zoomOutHoldTimer_Tick.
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
                SendCommand("81 01 04 07 3" + CalculateSpeed(Axis.Zoom).ToString() + " FF"); // ZOOM OUT
            }
        }

        /// <summary>
        /// Stopping the hold timer first keeps a pending speed-up from restarting zoom after the
        /// stop. The zoom query afterwards refreshes _latestZoomPosition, which drives speed
        /// scaling.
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
                SendCommand("81 01 04 07 00 FF"); // ZOOM STOP
            }
            AskForZoomPosition();
        }
        
        /// <summary>
        /// One-shot: the timer is stopped, so each ZoomOut gets at most one speed-up.
        /// </summary>
        private void _zoomOutHoldTimer_Tick(object sender, EventArgs e)
        {
            _zoomOutHoldTimer.Stop();
            SpeedUpZoomOut();
        }

        /// <summary>
        /// Uses fixed top speeds instead of CalculateSpeed, so this zoom-out speed does not depend
        /// on the current zoom or on the settings percentages.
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
                SendCommand("81 01 04 07 37 FF"); // ZOOM OUT with speed 7
            }
        }
        
        /// <summary>
        /// Only records the request. The capture finishes later: the pan/tilt reply leads to a zoom
        /// query, and the zoom reply calls UpdatePreset.
        /// </summary>
        public void StartUpdatingPreset(int presetIdx)
        {
            _updatingPreset = true;
            _presetIdx = presetIdx;
            AskForPanTiltPosition();
        }

        /// <summary>
        /// x and y are percentages of the current field of view to shift by, and z is the
        /// percentage of the current view to end with. GotoPercentage computes the move once fresh
        /// pan, tilt and zoom have been read.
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
        /// Offsets are in raw camera units and are added to positions read back from the camera,
        /// not to earlier targets.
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
        /// presetIdx is not range-checked. The stored raw positions still go through the clamping
        /// in GotoAbsolute.
        /// </summary>
        public void GotoPreset(int presetIdx)
        {
            int panPosition = Presets[presetIdx].PanPosition;
            int tiltPosition = Presets[presetIdx].TiltPosition;
            int zoomPosition = Presets[presetIdx].ZoomPosition;
            GotoAbsolute(panPosition, tiltPosition, zoomPosition);
        }

        /// <summary>
        /// The flag is cleared first so a later zoom reply does not repeat the move. Example for
        /// IsSony_EVI_D100 at zoom 0: the pan range is 461 and the tilt range 310, so 50% pan gives
        /// an offset of 231. A 50% view asks for the zoom that shows about 50.9% of the widest
        /// view, which is roughly 5200.
        /// </summary>
        private void GotoPercentage()
        {
            _goingToPercentage = false;

            /* Compute maximum view of current zoom. */
            double currentView = ZoomToViewPercentage(_latestZoomPosition);
            // Raw-unit span that matches a full view at this zoom. Several fits return negative
            // values for some models (for example the IsElmo_PTC_100S pan fit), and a negative
            // value reverses the direction of the offset.
            int maxPanRange = ZoomToPanRange(_latestZoomPosition);
            int maxTiltRange = ZoomToTiltRange(_latestZoomPosition);

            // Adding 0.5 and then truncating rounds positive values to the nearest integer but
            // moves negative ones toward zero, e.g. -61.5 becomes -61.
            int panOffset = (int)(((double)_panPercentage / 100) * maxPanRange + 0.5);
            int tiltOffset = (int)(((double)_tiltPercentage / 100) * maxTiltRange + 0.5);

            // 400c tilt needs to be negated if tilt is past straight up
            if (IsElmo_PTC_400C() && _latestTiltPosition > 7154) //mid pt for 400C
            {
                tiltOffset = -tiltOffset;
            }

            int gotoPanPosition = _latestPanPosition + panOffset;
            int gotoTiltPosition = _latestTiltPosition + tiltOffset;
            // The target view is a share of the current view, e.g. 50% of 101.9 is 50.9; the
            // inverse fit maps it back to a zoom position.
            int gotoZoomPosition = ViewPercentageToZoom(currentView * _viewPercentage / 100);

            /* Ensure that 100% view results in the same zoom level. */
            if (_viewPercentage == 100)
            {
                // Applies only to exactly 100; 99 or 101 still go through the fit.
                gotoZoomPosition = _latestZoomPosition;
            }

            GotoAbsolute(gotoPanPosition, gotoTiltPosition, gotoZoomPosition);
        }

        /// <summary>
        /// Example: a latest pan of 100 with _relativePan of -30 targets 70 before clamping.
        /// </summary>
        private void GotoOffset()
        {
            _goingToOffset = false;
            int gotoPanPosition = _latestPanPosition + _relativePan;
            int gotoTiltPosition = _latestTiltPosition + _relativeTilt;
            int gotoZoomPosition = _latestZoomPosition + _relativeZoom;
            GotoAbsolute(gotoPanPosition, gotoTiltPosition, gotoZoomPosition);
        }

        /// <summary>
        /// Targets are clamped to the model's limits first. A model not listed is not clamped and
        /// gets only the zoom frame, because none of the pan/tilt branches matches it.
        /// </summary>
        public override void GotoAbsolute(int panPosition, int tiltPosition, int zoomPosition)
        {
            LimitValues(ref panPosition, ref tiltPosition, ref zoomPosition);

            // IsElmo_PTC_400C takes three separate frames with two-byte positions, e.g. zoom 1334
            // becomes "05 36".
            if (IsElmo_PTC_400C())
            {
                string panHex = IntToTwoByteHexString(panPosition);
                string tiltHex = IntToTwoByteHexString(tiltPosition);
                string zoomHex = IntToTwoByteHexString(zoomPosition);
                SendCommand("01 00 07 " + panHex); // PAN POSITION                       
                SendCommand("01 00 08 " + tiltHex); // TILT POSITION
                SendCommand("01 00 27 " + zoomHex); // ZOOM POSITION

            }
            else
            {
                // Each 16-bit position is spread over four bytes with the value in the low nibble,
                // e.g. 300 becomes "0001020C" and -96 becomes "0F0F0A00".
                string panHex = IntToFourByteZeroPaddedHexString(panPosition);
                string tiltHex = IntToFourByteZeroPaddedHexString(tiltPosition);
                string zoomHex = IntToFourByteZeroPaddedHexString(zoomPosition);
                // The byte just before the positions differs by model. Pan and tilt go in one
                // frame and zoom in a second frame.
                if (IsElmo_PTC_100S() || IsElmo_PTC_110R())
                {
                    SendCommand("81 01 06 02 18 18 " + panHex + tiltHex + " FF");
                }
                else if (IsRVision())
                {
                    SendCommand("81 01 06 02 18 13 " + panHex + tiltHex + " FF");
                }
                else if (IsSony_EVI_D100())
                {
                    SendCommand("81 01 06 02 18 14 " + panHex + tiltHex + " FF"); // Table 3-57 (pg.62) http://www.pro.sony.com/bbsccms/assetsusp/Latest/for_home/manual/bbs_evi-d70_P1-E_M2.pdf
                }
                SendCommand("81 01 04 47 " + zoomHex + " FF"); // MOVE TO ZOOM POSITION
            }
            // Stored without waiting for the camera, so CalculateScaleFactor adjusts pan and tilt
            // speeds for the new zoom at once.
            _latestZoomPosition = zoomPosition;
        }

        /// <summary>
        /// Leaves the values unchanged for a model not listed.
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
        /// Inclusive clamp: e.g. a pan of 20000 with limits 0 to 18550 gives 18550.
        /// </summary>
        private int LimitValue(int value, int min, int max)
        {
            if (value < min)
                return min;
            else if (value > max)
                return max;
            else
                return value;
        }

        /// <summary>
        /// Returns the visible field as a percentage of the widest view, using curve fits per
        /// model; a model not listed gets 100. IsRVision uses a straight line above zoom 15891 and
        /// a quadratic below it. Examples: IsSony_EVI_D100 at zoom 0 gives about 101.9, and
        /// IsElmo_PTC_400C at its minimum zoom 64 gives about 100.4.
        /// </summary>
        private double ZoomToViewPercentage(int zoom)
        {
            // Elmo PTC-400c formula (for zoom from 0 to ~1300)
            double result = 100.0;
            if (IsElmo_PTC_400C())
            {
                result = (3.25753193947976e-05 * zoom * zoom) - (0.116435718438625 * zoom) + 107.738999864679;
            }
            else if (IsElmo_PTC_100S() || IsElmo_PTC_110R())
            {
                result = (1.3992329646606e-05 * zoom * zoom) - (0.0803482465674719 * zoom) + 118.429566829169;
            }
            else if (IsSony_EVI_D100())
            {
                result = 101.864228570901 * Math.Exp(-0.0001337298397034 * zoom);
            }
            else if (IsRVision())
            {
                if (zoom > 15891)
                {
                    result = -0.000316750154395114 * zoom + 10.0334767034928;
                }
                else
                {
                    result = 2.9170999188768e-07 * zoom * zoom - 0.0104752746130929 * zoom + 98.5171466200303;
                }
            }
            return result;
        }

        /// <summary>
        /// Inverse of ZoomToViewPercentage, using its own fitted polynomials, rounded to the
        /// nearest integer; a model not listed keeps the latest zoom. For IsRVision the branch
        /// depends on the latest zoom, because result still holds that value when it is tested.
        /// Example for IsSony_EVI_D100: 50.9% gives roughly 5200.
        /// </summary>
        private int ViewPercentageToZoom(double viewPercentage)
        {
            // Elmo PTC-400c solution to formula above
            double result = _latestZoomPosition;
            if (IsElmo_PTC_400C())
            {
                result = 0.0000278277015387067 * Math.Pow(viewPercentage, 4) - 0.00749384660179616 * Math.Pow(viewPercentage, 3)
                    + 0.760742623853172 * Math.Pow(viewPercentage, 2) - 45.7383351915915 * viewPercentage + 1744.65655136535;
            }
            else if (IsElmo_PTC_100S() || IsElmo_PTC_110R())
            {
                result = -0.00208606210992657 * Math.Pow(viewPercentage, 3) + 0.491355173456083 * Math.Pow(viewPercentage, 2)
                    - 52.8793356612403 * viewPercentage + 2692.95718253722;
            }
            else if (IsSony_EVI_D100())
            {
                result = -7445.15511442385 * Math.Log(viewPercentage) + 34464.3494601342;
            }
            else if (IsRVision())
            {
                if (result > 15891)
                {
                    result = -3157.06239168111 * viewPercentage + 31676.3119584055;
                }
                else
                {
                    result = 0.000268048450066061 * Math.Pow(viewPercentage, 4) - 0.0705850431431558 * Math.Pow(viewPercentage, 3)
                        + 7.32469403532713 * Math.Pow(viewPercentage, 2) - 473.907227455694 * viewPercentage + 17959.9427981668;
                }
            }
            return (int)(result + 0.5);
        }

        /// <summary>
        /// Returns raw pan units, rounded by adding 0.5. A model not listed gets 0, so percentage
        /// moves do not pan it. Example for IsSony_EVI_D100: zoom 0 gives 461.
        /// </summary>
        private int ZoomToPanRange(int zoom)
        {
            double range = 0;
            if (IsElmo_PTC_400C())
            {
                range = 0.000497897814988119 * zoom * zoom - 1.62680421538388 * zoom + 1400.96065482762;
            }
            else if (IsElmo_PTC_100S() || IsElmo_PTC_110R())
            {
                range = -0.000146545316826775 * zoom * zoom + 0.982304155774595 * zoom - 1607.53700355297;
                if (IsElmo_PTC_110R())
                {
                    // Negated for IsElmo_PTC_110R, whose direction commands are also swapped in
                    // Left and Right.
                    range = -range;
                }
            }
            else if (IsSony_EVI_D100())
            {
                range = -0.000000000000001283830 * Math.Pow(zoom, 4) + 0.000000000059289983540 * Math.Pow(zoom, 3) + 0.000000084479316494560 * Math.Pow(zoom, 2) - 0.0365108747679652 * zoom + 460.980758389045;
            }
            else if (IsRVision())
            {
                if (zoom > 15891)
                {
                    range = -0.00157826116791326 * zoom + 49.0801482193097;
                }
                else
                {
                    /* second degree polynomial fit, R2 = 0.99950 */
                    range = 0.000000872094459160710 * zoom * zoom - 0.0336681529386194 * zoom + 337.795140706611; 
                }
            }
            return (int)(range + 0.5);
        }

        /// <summary>
        /// Same as ZoomToPanRange, for tilt. The IsElmo_PTC_400C value survives the if chain that
        /// follows, because that model matches none of its branches. Example for IsSony_EVI_D100:
        /// zoom 0 gives 310.
        /// </summary>
        private int ZoomToTiltRange(int zoom)
        {
            double range = 0;
            if (IsElmo_PTC_400C())
            {
                range = -0.000523091908929205 * zoom * zoom + 1.53559698393276 * zoom - 1210.7280900381;
            }
            if (IsElmo_PTC_100S() || IsElmo_PTC_110R())
            {
                range = 0.000107382637161463 * zoom * zoom - 0.718149851822504 * zoom + 1174.62363401153;
                if (IsElmo_PTC_110R())
                {
                    range = -range;
                }
            }
            else if (IsSony_EVI_D100())
            {
                range = -0.000000000000000618320 * Math.Pow(zoom, 4) + 0.000000000024579569840 * Math.Pow(zoom, 3) + 0.000000361688677223100 * Math.Pow(zoom, 2) - 0.02648383482644180 * zoom + 309.9200412560040;
            }
            else if (IsRVision())
            {
                if (zoom > 15891)
                {
                    range = -0.00102930076168256 * zoom + 32.3566184038976;
                }
                else
                {
                    /* second degree polynomial fit, R2 = 0.99909 */
                    range = 5.7015076626823e-07 * zoom * zoom - 0.0222163116976843 * zoom + 224.473157043469;
                }
            }
            return (int)(range + 0.5);
        }

        /// <summary>
        /// The IsElmo_PTC_400C model needs separate pan and tilt queries, and its tilt reply
        /// triggers the zoom query. Other models answer both in one reply.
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
        /// DecodeZoomRequestResponse handles the reply and also completes any pending preset,
        /// percentage or relative operation.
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
        /// The checksum is added before queuing, so a retry resends identical text. A write is
        /// attempted at once but happens only if no earlier command is still waiting for a reply.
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
        /// On overflow the queue and both timers are reset, and stop frames for pan, tilt and zoom
        /// plus a zoom query are sent. Each of these calls comes back into this method with an
        /// almost empty queue, so they are queued ahead of the new command.
        /// </summary>
        private void EnqueueCommand(string command)
        {
            if (_commandQueue.Count > MAX_COMMAND_QUEUE_SIZE)
            {
                _logger.Log(LogLevel.Debug, "Command queue size exceeded - clearing queue.");
                _commandQueue.Clear();
                _commandTimeoutTimer.Stop();
                _commandDelayTimer.Stop();
                _commandRetryCount = 0;
                _isWaitingForCommandResponse = false;
                PanStop();
                TiltStop();
                ZoomStop();
            }
            _commandQueue.Enqueue(command);
        }

        /// <summary>
        /// Writes the head without removing it, so a retry can send the same entry again; each
        /// write arms the timeout timer.
        /// </summary>
        private void SendNextCommandFromQueue()
        {
            if (_commandQueue.Count <= 0)
            {
                return;
            }
            
            if (_isWaitingForCommandResponse)
            {
                return;
            }

            _isWaitingForCommandResponse = true;
            
            string command = _commandQueue.Peek();
            _commPort.Write(command);
            _logger.Log(LogLevel.Debug, "Tx: " + command);
            _commandTimeoutTimer.Start();
        }

        /// <summary>
        /// The first timeout keeps the head for a second write; the next one drops it and resets
        /// the count. In both cases the waiting flag is cleared so the next write can go out.
        /// </summary>
        private void _commandTimeoutTimer_Tick(object sender, EventArgs e)
        {
            _commandTimeoutTimer.Stop();
            
            _logger.Log(LogLevel.Debug, "Command timed out!");
            if (_commandRetryCount < MAX_COMMAND_RETRY_COUNT)
            {
                _commandRetryCount++;
                _logger.Log(LogLevel.Debug, "Retrying sending last command (retry #" + _commandRetryCount + ")");
            }
            else
            {
                _commandRetryCount = 0;
                _logger.Log(LogLevel.Debug, "Retries failed - aborting sending command, moving on to next one.");
                if (_commandQueue.Count > 0)
                {
                    _commandQueue.Dequeue();
                }
            }
            _isWaitingForCommandResponse = false;
            SendNextCommandFromQueue();
        }

        /// <summary>
        /// Adds to the settings-limited minimum a share of the settings range that shrinks as zoom
        /// rises. Example for IsSony_EVI_D100 pan with bounds 3 and 24: the scale factor is 1 at
        /// zoom 0, giving 24, and 0.5 at zoom 14336, giving 3 + (int)10.5 = 13.
        /// </summary>
        private int CalculateSpeed(Axis axis)
        {
            // Get minimum and maximum speeds.
            int minSpeed, maxSpeed;
            CalculateSpeedBounds(axis, out minSpeed, out maxSpeed);

            // Calculate range of device speeds
            int deviceSpeedRange = maxSpeed - minSpeed;

            // Get scale speed factor.
            double scaleFactor = CalculateScaleFactor();
            
            return minSpeed + (int)(deviceSpeedRange * scaleFactor);
        }

        /// <summary>
        /// Maps the settings fractions into the device range with truncation: for device bounds 1
        /// to 24 with a 10% minimum and 100% maximum, 1 + (int)(0.1 × 23) gives 3 and 1 + 23 gives
        /// 24.
        /// </summary>
        private void CalculateSpeedBounds(Axis axis, out int minSpeed, out int maxSpeed)
        {
            // Get minimum and maximum speed percentages from settings
            double minSpeedPercentage, maxSpeedPercentage;
            GetSpeedPercentages(axis, out minSpeedPercentage, out maxSpeedPercentage);
            
            int minDeviceSpeed, maxDeviceSpeed;
            GetDeviceSpeedBounds(axis, out minDeviceSpeed, out maxDeviceSpeed);

            // Calculate range of device speeds
            int deviceSpeedRange = maxDeviceSpeed - minDeviceSpeed;

            maxSpeed = minDeviceSpeed + (int)(maxSpeedPercentage * deviceSpeedRange);
            minSpeed = minDeviceSpeed + (int)(minSpeedPercentage * deviceSpeedRange);
        }

        /// <summary>
        /// Divides the settings values by 100 to get fractions; an axis value not listed keeps 1.0
        /// for both.
        /// </summary>
        private void GetSpeedPercentages(Axis axis, out double minSpeedPercentage, out double maxSpeedPercentage)
        {
            minSpeedPercentage = 1.0; maxSpeedPercentage = 1.0;
            switch (axis)
            {
                case Axis.Pan:
                    {
                        minSpeedPercentage = Globals.Settings.Ptz.MinPanSpeed / 100.0;
                        maxSpeedPercentage = Globals.Settings.Ptz.MaxPanSpeed / 100.0;
                    }
                    break;
                case Axis.Tilt:
                    {
                        minSpeedPercentage = Globals.Settings.Ptz.MinTiltSpeed / 100.0;
                        maxSpeedPercentage = Globals.Settings.Ptz.MaxTiltSpeed / 100.0;
                    }
                    break;
                case Axis.Zoom:
                    {
                        minSpeedPercentage = Globals.Settings.Ptz.MinZoomSpeed / 100.0;
                        maxSpeedPercentage = Globals.Settings.Ptz.MaxZoomSpeed / 100.0;
                    }
                    break;
            }
        }

        /// <summary>
        /// Raw speed limits each model accepts per axis; the final else covers IsSony_EVI_D100 and
        /// any model not listed.
        /// </summary>
        private void GetDeviceSpeedBounds(Axis axis, out int minDeviceSpeed, out int maxDeviceSpeed)
        {
            minDeviceSpeed = 1; maxDeviceSpeed = 1;
            switch (axis)
            {
                case Axis.Pan:
                    {
                        if (IsElmo_PTC_100S() || IsElmo_PTC_110R())
                        {
                            minDeviceSpeed = 0x01;
                            maxDeviceSpeed = 0x18;
                        }
                        else if (IsElmo_PTC_400C())
                        {
                            minDeviceSpeed = 0x01;
                            maxDeviceSpeed = 0x07;
                        }
                        else if (IsRVision())
                        {
                            minDeviceSpeed = 0x01;
                            maxDeviceSpeed = 0xFE;
                        }
                        else
                        {
                            minDeviceSpeed = 0x01;
                            maxDeviceSpeed = 0x18;
                        }
                    }
                    break;
                case Axis.Tilt:
                    {
                        if (IsElmo_PTC_100S() || IsElmo_PTC_110R())
                        {
                            minDeviceSpeed = 0x01;
                            maxDeviceSpeed = 0x18;
                        }
                        else if (IsElmo_PTC_400C())
                        {
                            minDeviceSpeed = 0x01;
                            maxDeviceSpeed = 0x07;
                        }
                        else if (IsRVision())
                        {
                            minDeviceSpeed = 0x01;
                            maxDeviceSpeed = 0xFE;
                        }
                        else
                        {
                            minDeviceSpeed = 0x01;
                            maxDeviceSpeed = 0x14;
                        }
                    }
                    break;
                case Axis.Zoom:
                    {
                        if (IsElmo_PTC_100S() || IsElmo_PTC_110R())
                        {
                            minDeviceSpeed = 0x01;
                            maxDeviceSpeed = 0x7;
                        }
                        else if (IsElmo_PTC_400C())
                        {
                            minDeviceSpeed = 0x00;
                            maxDeviceSpeed = 0x02;
                        }
                        else if (IsRVision())
                        {
                            minDeviceSpeed = 0x02;
                            maxDeviceSpeed = 0x07;
                        }
                        else
                        {
                            minDeviceSpeed = 0x00;
                            maxDeviceSpeed = 0x07;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Gives 1 at the minimum zoom and 0 at the maximum, linear in between and clamped to 0..1;
        /// models not listed get 1. Because it reads _latestZoomPosition, speeds follow the last
        /// reported or commanded zoom.
        /// </summary>
        private double CalculateScaleFactor()
        {
            int zoomRange, minZoom;

            if (IsElmo_PTC_100S() || IsElmo_PTC_110R())
            {
                zoomRange = MAX_ZOOM_POSITION__ELMO_100S_110R - MIN_ZOOM_POSITION__ELMO_100S_110R;
                minZoom = MIN_ZOOM_POSITION__ELMO_100S_110R;
            }
            else if (IsElmo_PTC_400C())
            {
                zoomRange = MAX_ZOOM_POSITION__ELMO_400C - MIN_ZOOM_POSITION__ELMO_400C;
                minZoom = MIN_ZOOM_POSITION__ELMO_400C;
            }
            else if (IsSony_EVI_D100())
            {
                zoomRange = MAX_ZOOM_POSITION__SONY_EVI_D100 - MIN_ZOOM_POSITION__SONY_EVI_D100;
                minZoom = MIN_ZOOM_POSITION__SONY_EVI_D100;
            }
            else if (IsRVision())
            {
                zoomRange = MAX_ZOOM_POSITION__RVISION - MIN_ZOOM_POSITION__RVISION;
                minZoom = MIN_ZOOM_POSITION__RVISION;
            }
            else
            {
                return 1.0;
            }

            double scaleFactor = 1.0 - (_latestZoomPosition - minZoom) / (double)zoomRange;
            if (scaleFactor > 1.0)
                scaleFactor = 1.0;
            if (scaleFactor < 0.0)
                scaleFactor = 0.0;
            return scaleFactor;
        }
        
        /// <summary>
        /// Each model test reads the settings again on every call.
        /// </summary>
        private bool IsSony_EVI_D100()
        {
            return Globals.Settings.Ptz.CameraModel == CameraModels.Sony_EVI_D100;
        }
        
        private bool IsElmo_PTC_100S()
        {
            return Globals.Settings.Ptz.CameraModel == CameraModels.Elmo_PTC_100S;
        }
        
        private bool IsElmo_PTC_110R()
        {
            return Globals.Settings.Ptz.CameraModel == CameraModels.Elmo_PTC_110R;
        }
        
        private bool IsElmo_PTC_400C()
        {
            return Globals.Settings.Ptz.CameraModel == CameraModels.Elmo_PTC_400C;
        }
        
        private bool IsRVision()
        {
            return Globals.Settings.Ptz.CameraModel == CameraModels.RVision;
        }

        /// <summary>
        /// Example: "01 00 24 04 00" XORs to 0x21, so " 21" is appended.
        /// </summary>
        private void AppendXorCheckSum(ref string command)
        {
            command = command + " " + IntToHexByteString(CalculateXorCheckSum(command));
        }

        /// <summary>
        /// Each space-separated token is parsed as base 16 and XORed into the running value.
        /// </summary>
        private int CalculateXorCheckSum(string command)
        {
            int checkSum = 0;
            string[] commandBytes = command.Split(' ');
            foreach (string strByte in commandBytes)
            {
                int b = HexStringToInt(strByte);
                checkSum = checkSum ^ b;
            }
            return checkSum;
        }

        private int HexStringToInt(string hexString)
        {
            return Convert.ToInt32(hexString, 16);
        }

        /// <summary>
        /// The value is cast to 16 bits first, so negatives come out in two's complement, e.g. -1
        /// becomes "FF FF". The space splits the result into two byte tokens for the checksum.
        /// </summary>
        private string IntToTwoByteHexString(int value)
        {
            string s = "";
            // int to hex    
            s = ((Int16)value).ToString("X4");
            if (s.Length != 4)               // just to make sure
                s = "0000";
            // add space
            s = s.Insert(2, " ");
            return s;
        }

        /// <summary>
        /// Builds the result by putting a '0' before each of the four hex digits of the 16-bit
        /// value.
        /// </summary>
        private string IntToFourByteZeroPaddedHexString(int value)
        {
            string s = "";
            s = ((Int16)value).ToString("X4");
            if (s.Length != 4)
                s = "0000";

            string zeroPadded = "";
            for (int i = 0; i < s.Length; i++)
            {
                zeroPadded += "0";
                zeroPadded += s[i];
            }
            return zeroPadded;
        }

        /// <summary>
        /// Values above 0xFF or below zero format to more than two digits and are replaced with
        /// "00", e.g. 256 formats as "100".
        /// </summary>
        private string IntToHexByteString(int integer)
        {
            string s = integer.ToString("X2");
            if (s.Length != 2)
                s = "00";

            return s;
        }

        /// <summary>
        /// Each chunk from the port is logged and fed byte by byte into the ring buffer. A chunk
        /// can complete several messages or only part of one.
        /// </summary>
        private void _commPort_ReceivedBytes(ReceivedBytesArgs e)
        {
            _logger.Log(LogLevel.Debug, "Rx: " + HexUtilities.BytesToHexString(e.Bytes));
            AddBytesToReceiveBuffer(e.Bytes);
        }

        /// <summary>
        /// After each byte is stored, the message end moves to it and completion is tested before
        /// the write index advances, so decoding finds the final byte at _receiveBufferIdx.
        /// </summary>
        private void AddBytesToReceiveBuffer(byte[] bytes)
        {
            for (int i = 0; i < bytes.Length; i++)
            {
                _receiveBuffer[_receiveBufferIdx] = bytes[i];
                _messageEndIdx = _receiveBufferIdx;
                if (IsMessageComplete())
                {
                    DecodeReceivedMessage();
                }
                IncrementRingIdx(ref _receiveBufferIdx);
            }
        }
        
        /// <summary>
        /// For IsElmo_PTC_400C a frame is complete when the last six bytes start with 00 01 and the
        /// XOR of the first five equals the sixth; bytes that never form such a frame stay in the
        /// message span. For other models any 0xFF byte ends the message.
        /// </summary>
        private bool IsMessageComplete()
        {
            if (IsElmo_PTC_400C())
            {
                if (GetReceivedMessageLength() < ELMO_400C_MESSAGE_LENGTH)
                {
                    return false;
                }

                for (int i = 0; i < ELMO_400C_MESSAGE_LENGTH; i++)
                {
                    // Offsets -5 through 0 from the newest byte, e.g. with the newest byte at
                    // index 2 the frame starts at index 29.
                    _elmo400cMessage[i] = GetReceivedByteAtOffset(((-1 * ELMO_400C_MESSAGE_LENGTH) + i + 1));
                }

                if (_elmo400cMessage[0] != 0x00 || _elmo400cMessage[1] != 0x01)
                {
                    return false;
                }

                if ((_elmo400cMessage[0] ^ _elmo400cMessage[1] ^ _elmo400cMessage[2] ^ _elmo400cMessage[3] ^ _elmo400cMessage[4]) != _elmo400cMessage[5])
                {
                    return false;
                }

                return true;
            }
            
            // For Elmo PTC 100-S, ELMO PTC-110R, Sony EVI-D100, R-Vision and other cameras:
            if (_receiveBuffer[_messageEndIdx] == 0xFF)
            {
                return true;
            }
            
            return false;
        }
        
        /// <summary>
        /// Reply kinds: for IsElmo_PTC_400C they come from the opcode, for other models from the
        /// message length.
        /// </summary>
        private enum MessageType
        {
            Undefined,
            ZoomRequestResponse,
            PanTiltRequestResponse,
            PanRequestResponse,
            TiltRequestResponse,
            CommandResponse,
            ErrorMessage
        };

        /// <summary>
        /// Any complete message stops the timeout. The delay timer that releases the head command
        /// then starts, unless a command reply marks the command as only acknowledged; this
        /// includes Undefined messages.
        /// </summary>
        private void DecodeReceivedMessage()
        {
            _currentIdx = _messageStartIdx;
            bool isCommandComplete = true;

            _commandTimeoutTimer.Stop();
            switch (GetMessageType())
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
                _commandDelayTimer.Start();
            }

            // _receiveBufferIdx still points at the last byte here, since AddBytesToReceiveBuffer
            // advances it only after decoding, so the next message starts in the following slot.
            _messageStartIdx = IncrementRingIdx(_receiveBufferIdx);
            _messageEndIdx = _messageStartIdx;
        }

        /// <summary>
        /// Completion path: removes the finished head command and sends the next one.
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
        /// For other models a 3-byte message is a command reply, 4 an error, 7 a zoom reply and 11
        /// a pan/tilt reply; any other length is Undefined. An IsElmo_PTC_400C frame with an
        /// unknown opcode counts as a command reply.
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
                return MessageType.CommandResponse;
            }
            
            // For Elmo 100-S, Elmo 110-R, Sony EVI-D100, R-Vision, and other cameras:
            var messageByteCount = GetReceivedMessageLength();
            if (messageByteCount == ZOOM_REQUEST_RESPONSE_MSG_LENGTH)
            {
                return MessageType.ZoomRequestResponse;
            }
            else if (messageByteCount == PAN_TILT_REQUEST_RESPONSE_MSG_LENGTH)
            {
                return MessageType.PanTiltRequestResponse;
            }
            else if (messageByteCount == COMMAND_RESPONSE_MSG_LENGTH)
            {
                return MessageType.CommandResponse;
            }
            else if (messageByteCount == ERROR_MSG_LENGTH)
            {
                return MessageType.ErrorMessage;
            }

            return MessageType.Undefined;
        }

        /// <summary>
        /// The zoom is stored before the flags are checked, so the consumers use it. Every flag
        /// that is set is acted on, in the order preset, percentage, offset. A zoom reply caused by
        /// Init or ZoomStop also completes a pending operation if a flag is set.
        /// </summary>
        private void DecodeZoomRequestResponse()
        {
            if (IsElmo_PTC_400C())
            {
                // Big-endian from data bytes 3 and 4, e.g. 05 36 gives 1334.
                _latestZoomPosition = (_elmo400cMessage[3] << 8) + _elmo400cMessage[4];
            }
            else
            {
                if (!IsHeaderValid())
                {
                    return;
                }
                // Reads the four nibble bytes after the two-byte header, e.g. 00 01 02 0C gives
                // 300.
                _latestZoomPosition = ParseNextFourByteValue();
            }

            if (_updatingPreset)
            {
                UpdatePreset();
            }

            if (_goingToPercentage)
            {
                GotoPercentage();
            }

            if (_goingToOffset)
            {
                GotoOffset();
            }
        }
        
        /// <summary>
        /// Reads pan and then tilt as two consecutive four-nibble values, and asks for zoom only
        /// when an operation is pending.
        /// </summary>
        private void DecodePanTiltRequestResponse()
        {
            if (IsElmo_PTC_400C())
            {
                return;
            }

            if (!IsHeaderValid())
            {
                return;
            }

            _latestPanPosition = ParseNextFourByteValue();
            _latestTiltPosition = ParseNextFourByteValue();

            if (_updatingPreset || _goingToPercentage || _goingToOffset)
            {
                AskForZoomPosition();
            }
        }

        /// <summary>
        /// Stores pan only; the tilt reply to the second query continues the chain.
        /// </summary>
        private void DecodePanRequestResponse()
        {
            if (IsElmo_PTC_400C())
            {
                _latestPanPosition = (_elmo400cMessage[3] << 8) + _elmo400cMessage[4];
                
                // Don't ask for zoom here (so that preset capture doesn't request this and tilt request.
            }
        }

        /// <summary>
        /// Asks for zoom on every tilt reply, whether or not an operation is pending.
        /// </summary>
        private void DecodeTiltRequestResponse()
        {
            if (IsElmo_PTC_400C())
            {
                _latestTiltPosition = (_elmo400cMessage[3] << 8) + _elmo400cMessage[4];

                AskForZoomPosition();
            }
        }

        /// <summary>
        /// Leaves the flag true unless a reply starting with 0x90 has 0x4 in the high nibble of its
        /// second byte. In that case the head command stays pending, with no timeout running, until
        /// a later message starts the delay timer.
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
                if ((_receiveBuffer[_currentIdx] & 0xF0) == 0x40) // acknowledge, command not yet completed
                {
                    _isCommandComplete = false;
                }
            }
        }

        /// <summary>
        /// Logs a message whose first byte is 0x90 and whose second byte has 0x6 in the high
        /// nibble, by the code in its third byte. The delay timer still releases the command, so a
        /// rejected command is not retried.
        /// </summary>
        private void DecodeErrorMessage()
        {
            if (!IsElmo_PTC_400C())
            {
                if (_receiveBuffer[_currentIdx] != 0x90)
                {
                    return;
                }
                IncrementRingIdx(ref _currentIdx);
                if ((_receiveBuffer[_currentIdx] & 0xF0) != 0x60)
                {
                    return;
                }
                
                IncrementRingIdx(ref _currentIdx);
                switch (_receiveBuffer[_currentIdx])
                {
                    case 0x01:
                        _logger.Log(LogLevel.Error, "Camera Command Error: Message length error (>14 bytes).");
                        break;
                    case 0x02:
                        _logger.Log(LogLevel.Error, "Camera Command Error: Syntax Error.");
                        break;
                    case 0x03:
                        _logger.Log(LogLevel.Error, "Camera Command Error: Command buffer full.");
                        break;
                    case 0x04:
                        _logger.Log(LogLevel.Error, "Camera Command Error: Command cancelled.");
                        break;
                    case 0x05:
                        _logger.Log(LogLevel.Error, "Camera Command Error: No socket (to be cancelled).");
                        break;
                    case 0x06:
                        _logger.Log(LogLevel.Error, "Camera Command Error: Camera address is wrong.");
                        break;
                    case 41:
                        _logger.Log(LogLevel.Error, "Camera Command Error: Command not executable.");
                        break;
                    default:
                        _logger.Log(LogLevel.Error, "Camera Command Error: Unknown error.");
                        break;
                }
            }
        }

        /// <summary>
        /// Copies the latest three positions into the slot, marks it changed and clears the capture
        /// flag.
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
        /// Advances _currentIdx by four with ring wrap. The sum is cast to short, so sums of 0x8000
        /// or more become negative, e.g. 0F 0F 0A 00 gives 0xFFA0, read as -96.
        /// </summary>
        private int ParseNextFourByteValue()
        {
            byte[] nextFourBytes = new byte[4];
            for (int i = 0; i < nextFourBytes.Length; i++)
            {
                nextFourBytes[i] = _receiveBuffer[_currentIdx];
                IncrementRingIdx(ref _currentIdx);
            }

            return (short)ZeroPaddedBytesToInt(nextFourBytes);
        }
        
        /// <summary>
        /// On success _currentIdx sits on the first data byte; on failure it stays where the check
        /// stopped, and the caller discards the message.
        /// </summary>
        private bool IsHeaderValid()
        {
            if (_receiveBuffer[_currentIdx] != 0x90)
            {
                return false;
            }

            IncrementRingIdx(ref _currentIdx);
            if ((_receiveBuffer[_currentIdx] & 0xF0) != 0x50)
            {
                return false;
            }

            IncrementRingIdx(ref _currentIdx);
            return true;
        }
        
        /// <summary>
        /// Value-returning form, used where the source index must not change.
        /// </summary>
        private int IncrementRingIdx(int bufferIdx)
        {
            IncrementRingIdx(ref bufferIdx);
            return bufferIdx;
        }
        
        /// <summary>
        /// Wraps from 31 back to 0.
        /// </summary>
        private void IncrementRingIdx(ref int bufferIdx)
        {
            bufferIdx++;
            if (bufferIdx >= RECEIVE_BUFFER_SIZE)
            {
                bufferIdx = 0;
            }
        }

        private byte GetReceivedByteAtOffset(int offset)
        {
            int calculatedIdx = GetReceivedBufferIdxAtOffset(_receiveBufferIdx, offset);
            return _receiveBuffer[calculatedIdx];
        }
        
        /// <summary>
        /// Handles offsets of at most one buffer length in either direction, e.g. index 30 with
        /// offset 5 gives 3.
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
        /// Counts bytes from start to end inclusive across the wrap, e.g. start 30 and end 2 give
        /// 5. When end is one slot behind start, the result is 32.
        /// </summary>
        private int GetReceivedMessageLength()
        {
            int messageByteCount = 0;
            messageByteCount = _messageEndIdx - _messageStartIdx + 1;
            if (messageByteCount <= 0)
            {
                messageByteCount += RECEIVE_BUFFER_SIZE;
            }
            return messageByteCount;
        }

        /// <summary>
        /// Weights each byte by 16 to the power of its distance from the end, e.g. {1,2,3,4} gives
        /// 4096 + 512 + 48 + 4 = 4660 (0x1234).
        /// </summary>
        private int ZeroPaddedBytesToInt(byte[] bytes)
        {
            int sum = 0;
            int exp = bytes.Length;
            
            foreach (byte b in bytes)
            {
                sum += (int)(b * Math.Pow(16, exp - 1));
                exp--;
            }

            return sum;
        }
    }
}
