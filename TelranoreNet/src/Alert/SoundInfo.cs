/*
 * Runs an alert's sound schedule as a state machine counted in whole timer ticks that the code
 * treats as seconds. Start resets the counter and starts the timer. Each tick may auto-dismiss or
 * end a snooze, then recomputes the stage; Dismiss and Snooze set flags and recompute at once.
 * UpdateStage raises the callbacks only when the stage changes, so listeners see transitions
 * rather than every tick. The static factories build instances from Globals.Settings.Alarm for
 * each alert kind and return null when that kind is switched off.
 */
using System;
using System.IO;
using NLog;
using Telranor.eNet.Common;
using Telranor.eNet.Messenger;
using Telranor.Utilities;

namespace Telranor.eNet.Alert
{
    public class SoundInfo
    {
        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// These callbacks are public fields, raised only from UpdateStage with ?. so unassigned
        /// ones are skipped.
        /// </summary>
        public Action StartedAudio;
        public Action StoppedAudio;
        public Action<DismissReason> DismissedAlarm;
        /// <summary>
        /// Arguments are (entering snooze, snooze was remote): true when the stage becomes
        /// SnoozeSilence, false when it leaves it.
        /// </summary>
        public Action<bool,bool> SnoozedAlarm;

        private readonly ITimer _timer;
        private bool _isStarted;
        /// <summary>
        /// Counts ticks since Start or since the last snooze ended, and is the clock CalculateStage
        /// schedules from.
        /// </summary>
        private int _secondsSinceStart;

        private bool _isDismissed;

        private bool _isSnoozed;
        private int _secondsSinceSnooze;

        /// <summary>
        /// Folder of custom sounds under the app data directory; GetAudioPath looks file names up
        /// here.
        /// </summary>
        private static readonly string _soundsDirectory = Path.Combine(Paths.GetGdAppDataDirectory(), "e-Net", "Sounds");

        #region Properties

        public string SoundFilePath { get; set; }
        /// <summary>
        /// The durations below are in ticks, matching the one-per-tick counters.
        /// </summary>
        public int InitialAudioDuration { get; set; }
        public int RepeatSilenceDuration { get; set; }
        public int RepeatAudioDuration { get; set; }
        public int SnoozeDuration { get; set; }
        /// <summary>
        /// A value of 0 or less turns auto-dismiss off.
        /// </summary>
        public int AutoDismissAlarmDelay { get; set; }
        public bool IsVisibleOnly { get; set; }

        public bool IsSnoozed => _isSnoozed;

        public SoundInfo(ITimer timer)
        {
            _timer = timer;
            // Ticks only arrive once Start calls StartTimer, so counters stay at zero until then.
            _timer.Tick += TimerOnTick;
        }

        #endregion

        private void TimerOnTick()
        {
            // This counter keeps running while snoozed, so snoozed time counts toward
            // AutoDismissAlarmDelay until the snooze ends and resets it.
            _secondsSinceStart += 1;

            // The auto-dismiss check comes before snooze handling, so it can end the alert even
            // while snoozed.
            if (AutoDismissAlarmDelay > 0 && _secondsSinceStart >= AutoDismissAlarmDelay)
            {
                Dismiss(DismissReason.ItemDismissed);
                return;
            }

            if (_isSnoozed)
            {
                _secondsSinceSnooze += 1;

                // The comparison is strict, so with SnoozeDuration 300 the snooze ends on the
                // 301st tick after Snooze.
                if (_secondsSinceSnooze > SnoozeDuration)
                {
                    _isSnoozed = false;
                    // Resetting the start counter makes the schedule begin again from InitialAudio
                    // after a snooze.
                    _secondsSinceStart = 0;
                }
            }

            UpdateStage();
        }

        public void Start()
        {
            // Before this the stage is InitialSilence; Start does not clear the dismissed or
            // snoozed flags.
            _isStarted = true;
            _secondsSinceStart = 0;

            // The stage is computed before the timer starts, so with a nonzero
            // InitialAudioDuration the audio begins at second 0 rather than after the first tick.
            UpdateStage();

            _timer.StartTimer(1);
        }

        public void Dismiss(DismissReason reason)
        {
            _isDismissed = true;
            // Stopping the timer freezes the counters; nothing clears _isDismissed, so
            // DismissedSilence is final.
            _timer.StopTimer();

            UpdateStage(reason);
        }

        public void Snooze(bool isRemoteSnooze)
        {
            // The timer keeps running during a snooze; a second Snooze restarts the snooze count
            // without raising SnoozedAlarm again, because the stage does not change.
            _isSnoozed = true;
            _secondsSinceSnooze = 0;

            UpdateStage(isRemoteSnooze: isRemoteSnooze);
        }

        public SoundStage Stage { get; private set; }

        #region GUI updates

        private void UpdateStage(DismissReason reason = DismissReason.Undefined, bool isRemoteSnooze=false)
        {
            var previousStage = Stage;

            var currentStage = CalculateStage();

            // Returning on an unchanged stage is what limits the callbacks to transitions.
            if (previousStage == currentStage)
            {
                return;
            }

            Stage = currentStage;

            // Moving between InitialAudio and RepeatAudio raises neither callback, since both
            // count as audible.
            if (IsAudible(previousStage) == false && IsAudible(currentStage) == true)
            {
                StartedAudio?.Invoke();
            }
            else if (IsAudible(previousStage) == true && IsAudible(currentStage) == false)
            {
                StoppedAudio?.Invoke();
            }

            if (currentStage == SoundStage.SnoozeSilence)
            {
                SnoozedAlarm?.Invoke(true, isRemoteSnooze);
            }

            // Dismissing while snoozed goes from SnoozeSilence to DismissedSilence, raising
            // SnoozedAlarm(false, false) and then DismissedAlarm.
            if (previousStage == SoundStage.SnoozeSilence)
            {
                SnoozedAlarm?.Invoke(false, isRemoteSnooze);
            }

            if (currentStage == SoundStage.DismissedSilence)
            {
                DismissedAlarm?.Invoke(reason);
            }
        }

        private bool IsAudible(SoundStage stage)
        {
            return stage == SoundStage.InitialAudio || stage == SoundStage.RepeatAudio;
        }

        /// <summary>
        /// The order of checks sets the precedence: dismissed beats not started, which beats
        /// snoozed, which beats the timed schedule.
        /// </summary>
        private SoundStage CalculateStage()
        {
            if (_isDismissed)
            {
                return SoundStage.DismissedSilence;
            }

            if (_isStarted == false)
            {
                return SoundStage.InitialSilence;
            }

            if (_isSnoozed)
            {
                return SoundStage.SnoozeSilence;
            }

            if (_secondsSinceStart < InitialAudioDuration)
            {
                return SoundStage.InitialAudio;
            }

            // With both repeat values zero the cycle length below would be zero, so the schedule
            // ends in FinalSilence after the initial burst.
            if (RepeatSilenceDuration == 0 && RepeatAudioDuration == 0)
            {
                return SoundStage.FinalSilence;
            }

            // Example: initial 10, repeat silence 20, repeat audio 5. Seconds 10–29 give relative
            // 0–19, which is silence; seconds 30–34 give relative 20–24, which is RepeatAudio.
            // Second 55 gives relative 45, and 45 % 25 is 20, which is audio again.
            var relativeSeconds = _secondsSinceStart - InitialAudioDuration;
            if (relativeSeconds % (RepeatSilenceDuration + RepeatAudioDuration) < RepeatSilenceDuration)
            {
                return SoundStage.RepeatSilence;
            }

            return SoundStage.RepeatAudio;
        }

        #endregion

        #region Static functions

        /// <summary>
        /// Returns null when that priority's alarm type is None, so callers must handle null.
        /// Silent alarms still get a SoundInfo, with IsVisibleOnly set.
        /// </summary>
        public static SoundInfo GetIncomingMessageAlertSoundInfo(Priorities priority)
        {
            // Timing comes from the shared message-alarm settings; the switch below sets only the
            // path and the visibility for the priority.
            var soundInfo = GetMessageAlertSoundInfo();

            switch (priority)
            {
                case Priorities.Low:
                    if (Globals.Settings.Alarm.LowPriorityAlarmType == AlarmTypes.None)
                    {
                        return null;
                    }

                    soundInfo.IsVisibleOnly = Globals.Settings.Alarm.LowPriorityAlarmType == AlarmTypes.Silent;

                    soundInfo.SoundFilePath = Globals.Settings.Alarm.LowPriorityAlarmAudioPath;
                    break;

                // The stacked default label sends every priority other than Low and High to the
                // medium settings.
                case Priorities.Medium:
                default:
                    if (Globals.Settings.Alarm.MediumPriorityAlarmType == AlarmTypes.None)
                    {
                        return null;
                    }

                    soundInfo.IsVisibleOnly = Globals.Settings.Alarm.MediumPriorityAlarmType == AlarmTypes.Silent;

                    soundInfo.SoundFilePath = Globals.Settings.Alarm.MediumPriorityAlarmAudioPath;
                    break;

                case Priorities.High:
                    if (Globals.Settings.Alarm.HighPriorityAlarmType == AlarmTypes.None)
                    {
                        return null;
                    }

                    soundInfo.IsVisibleOnly = Globals.Settings.Alarm.HighPriorityAlarmType == AlarmTypes.Silent;

                    soundInfo.SoundFilePath = Globals.Settings.Alarm.HighPriorityAlarmAudioPath;
                    break;
            }

            return soundInfo;
        }

        private static SoundInfo GetMessageAlertSoundInfo()
        {
            return new SoundInfo(new Timer())
            {
                InitialAudioDuration = Globals.Settings.Alarm.InitialAlarmDuration,
                RepeatSilenceDuration = Globals.Settings.Alarm.RepeatAlarmInterval,
                RepeatAudioDuration = Globals.Settings.Alarm.RepeatAlarmDuration,
                SnoozeDuration = Globals.Settings.Alarm.SnoozeDuration
            };
        }

        /// <summary>
        /// A zero unacknowledged duration turns this alert off. The same duration sets both the
        /// first burst and each repeat, and a null or empty audio path makes the alert visible
        /// only.
        /// </summary>
        public static SoundInfo GetUnacknowledgedMessageAlertSoundInfo()
        {
            if (Globals.Settings.Alarm.UnacknowledgedAlarmDuration == 0)
            {
                return null;
            }

            return new SoundInfo(new Timer())
            {
                SoundFilePath = Globals.Settings.Alarm.UnacknowledgedAlarmAudioPath,
                InitialAudioDuration = Globals.Settings.Alarm.UnacknowledgedAlarmDuration,
                RepeatSilenceDuration = Globals.Settings.Alarm.UnacknowledgedAlarmInterval,
                RepeatAudioDuration = Globals.Settings.Alarm.UnacknowledgedAlarmDuration,
                SnoozeDuration = Globals.Settings.Alarm.SnoozeDuration,
                IsVisibleOnly = string.IsNullOrEmpty(Globals.Settings.Alarm.UnacknowledgedAlarmAudioPath)
            };
        }

        /// <summary>
        /// The repeat durations are left at 0, so after the initial burst the stage goes to
        /// FinalSilence; AutoDismissAlarmDelay can end the alert on its own.
        /// </summary>
        public static SoundInfo GetAmbulanceSoundInfo()
        {
            if (Globals.Settings.Alarm.AmbulanceArrivedAlarmType == AlarmTypes.None)
            {
                return null;
            }

            return new SoundInfo(new Timer())
            {
                SoundFilePath = Globals.Settings.Alarm.AmbulanceArrivedAlarmAudioPath,
                InitialAudioDuration = Globals.Settings.Alarm.InitialAmbulanceAlarmDuration,
                SnoozeDuration = Globals.Settings.Alarm.SnoozeDuration,
                IsVisibleOnly = Globals.Settings.Alarm.AmbulanceArrivedAlarmType == AlarmTypes.Silent,
                AutoDismissAlarmDelay = Globals.Settings.Alarm.AutoDismissAmbulanceAlarmDelay
            };
        }

        /// <summary>
        /// The given file name is looked up in the custom sounds folder, with the configured
        /// incoming-case path as the fallback.
        /// </summary>
        public static SoundInfo GetIncomingCaseSoundInfo(string audioFileName)
        {
            if (Globals.Settings.Alarm.IncomingCaseAlarmType == AlarmTypes.None)
            {
                return null;
            }

            return new SoundInfo(new Timer())
            {
                SoundFilePath = GetAudioPath(audioFileName, Globals.Settings.Alarm.IncomingCaseAlarmAudioPath),
                InitialAudioDuration = Globals.Settings.Alarm.InitialIncomingCaseAlarmDuration,
                RepeatAudioDuration = Globals.Settings.Alarm.RepeatIncomingCaseAlarmDuration,
                RepeatSilenceDuration = Globals.Settings.Alarm.RepeatIncomingCaseAlarmInterval,
                SnoozeDuration = Globals.Settings.Alarm.SnoozeDuration,
                IsVisibleOnly = Globals.Settings.Alarm.IncomingCaseAlarmType == AlarmTypes.Silent
            };
        }

        public static SoundInfo GetCaseNotificationSoundInfo(string audioFileName)
        {
            if (Globals.Settings.Alarm.CaseNotificationAlarmType == AlarmTypes.None)
            {
                return null;
            }

            return new SoundInfo(new Timer())
            {
                SoundFilePath = GetAudioPath(audioFileName, Globals.Settings.Alarm.CaseNotificationAlarmAudioPath),
                InitialAudioDuration = Globals.Settings.Alarm.InitialCaseNotificationAlarmDuration,
                RepeatAudioDuration = Globals.Settings.Alarm.RepeatCaseNotificationAlarmDuration,
                RepeatSilenceDuration = Globals.Settings.Alarm.RepeatCaseNotificationAlarmInterval,
                SnoozeDuration = Globals.Settings.Alarm.SnoozeDuration,
                IsVisibleOnly = Globals.Settings.Alarm.CaseNotificationAlarmType == AlarmTypes.Silent
            };
        }

        private static string GetAudioPath(string audioFileName, string defaultAudioPath)
        {
            // If audioFileName is an absolute path, Path.Combine returns it unchanged, so that
            // path is checked as given.
            var customAudioPath = Path.Combine(_soundsDirectory, audioFileName);

            if (File.Exists(customAudioPath))
            {
                return customAudioPath;
            }
            else
            {
                // The fallback path is returned without its own existence check, and this error is
                // logged on every call that misses.
                _logger.Error($"Could not find the audio file ({audioFileName}), using default instead ({defaultAudioPath}).");
                return defaultAudioPath;
            }
        }

        #endregion
    }
}
