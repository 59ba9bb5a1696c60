/*
 * Holds the alarm timing, alarm type and sound file settings for messages, ambulance arrivals,
 * incoming cases and case notifications, and the constructor fills in defaults. The durations,
 * intervals and offsets are plain integers with no unit stated here, and callers read and replace
 * them through the public properties. Alarm types are converted to their stored names and back
 * through one shared dictionary, and both directions fall back to Audible when the input is not
 * found.
 */
using Telranor.Utilities;
using System.Collections.Generic;
using System.Linq;

namespace Telranor.eNet.Messenger
{
	public class AlarmSettings
	{
		const string DEFAULT_ALARM_WAV_FILE = "message_alarm.wav";
		const string DEFAULT_AMBULANCE_ALARM_WAV_FILE = "ambulance.wav";
		const string DEFAULT_CASE_NOTIFICATION_ALARM_WAV_FILE = "caseNotification.wav";

		public int InitialAlarmDuration { get; set; }
		public int RepeatAlarmDuration { get; set; }
		public int RepeatAlarmInterval { get; set; }
		public int InitialAmbulanceAlarmDuration { get; set; }

		public int InitialIncomingCaseAlarmDuration { get; set; }
		public int RepeatIncomingCaseAlarmDuration { get; set; }
		public int RepeatIncomingCaseAlarmInterval { get; set; }

		public int InitialCaseNotificationAlarmDuration { get; set; }
		public int RepeatCaseNotificationAlarmDuration { get; set; }
		public int RepeatCaseNotificationAlarmInterval { get; set; }

		public int UnacknowledgedAlarmDuration { get; set; }
		public int UnacknowledgedAlarmInterval { get; set; }
		public int UnacknowledgedAlarmOffset { get; set; }
		public int SnoozeDuration { get; set; }
		/// <summary>
		/// The constructor never assigns this property, so it starts at the int default of 0.
		/// </summary>
		public int AutoDismissAmbulanceAlarmDelay { get; set; }

		public AlarmTypes LowPriorityAlarmType { get; set; }
		public AlarmTypes MediumPriorityAlarmType { get; set; }
		public AlarmTypes HighPriorityAlarmType { get; set; }
		public AlarmTypes AmbulanceArrivedAlarmType { get; set; }
		public AlarmTypes IncomingCaseAlarmType { get; set; }
		public AlarmTypes CaseNotificationAlarmType { get; set; }

		public string LowPriorityAlarmAudioPath { get; set; }
		public string MediumPriorityAlarmAudioPath { get; set; }
		public string HighPriorityAlarmAudioPath { get; set; }
		public string UnacknowledgedAlarmAudioPath { get; set; }
		public string AmbulanceArrivedAlarmAudioPath { get; set; }
		public string IncomingCaseAlarmAudioPath { get; set; }
		public string CaseNotificationAlarmAudioPath { get; set; }


		//=================================================================================
		public AlarmSettings()
		{
			InitialAlarmDuration = 30;
			RepeatAlarmDuration = 5;
			RepeatAlarmInterval = 60;
			InitialAmbulanceAlarmDuration = 5;

			InitialIncomingCaseAlarmDuration = 30;
			RepeatIncomingCaseAlarmDuration = 5;
			RepeatIncomingCaseAlarmInterval = 60;

			InitialCaseNotificationAlarmDuration = 30;
			RepeatCaseNotificationAlarmDuration = 5;
			RepeatCaseNotificationAlarmInterval = 60;

			UnacknowledgedAlarmDuration = 30;
			UnacknowledgedAlarmInterval = 600;
			UnacknowledgedAlarmOffset = 900;
			SnoozeDuration = 180;

			// Every default sound path hangs off one folder under the application data directory,
			// and the pieces are joined with backslashes, so these defaults assume Windows style
			// paths.
			var folder = Paths.GetGdAppDataDirectory() + @"\e-Net\Sounds\";
			var defaultAlarmPath = folder + DEFAULT_ALARM_WAV_FILE;
			LowPriorityAlarmAudioPath = defaultAlarmPath;
			MediumPriorityAlarmAudioPath = defaultAlarmPath;
			HighPriorityAlarmAudioPath = defaultAlarmPath;
			UnacknowledgedAlarmAudioPath = defaultAlarmPath;
			AmbulanceArrivedAlarmAudioPath = folder + DEFAULT_AMBULANCE_ALARM_WAV_FILE;
			// Incoming case alarms use the same sound file as the priority alarms rather than a
			// file of their own.
			IncomingCaseAlarmAudioPath = folder + DEFAULT_ALARM_WAV_FILE;
			CaseNotificationAlarmAudioPath = folder + DEFAULT_CASE_NOTIFICATION_ALARM_WAV_FILE;

			LowPriorityAlarmType = AlarmTypes.Audible;
			MediumPriorityAlarmType = AlarmTypes.Audible;
			HighPriorityAlarmType = AlarmTypes.Audible;
			AmbulanceArrivedAlarmType = AlarmTypes.Audible;
			IncomingCaseAlarmType = AlarmTypes.Audible;
			CaseNotificationAlarmType = AlarmTypes.Audible;
		}
		//=================================================================================
		public Dictionary<AlarmTypes, string> _alarmTypeToNameDictionary = new Dictionary<AlarmTypes, string>()
		{
			{ AlarmTypes.None, "None" },
			{ AlarmTypes.Silent, "Silent" },
			{ AlarmTypes.Audible, "Audible" }
		};

		//=================================================================================
		public string AlarmTypeToName(AlarmTypes type)
		{
			// Any value without a dictionary entry is reported as "Audible", so the indexer below
			// always receives a key that is present and cannot throw.
			if (!_alarmTypeToNameDictionary.ContainsKey(type))
				type = AlarmTypes.Audible;

			return _alarmTypeToNameDictionary[type];
		}
		//=================================================================================
		public AlarmTypes NameToAlarmType(string name)
		{
			// When nothing matches, FirstOrDefault over KeyValuePair gives a default pair whose
			// Value is null, and the next check catches that. The match is exact and case
			// sensitive, so "audible" or a null name both return Audible.
			var keyValue = _alarmTypeToNameDictionary.FirstOrDefault(x => x.Value == name);

			if (keyValue.Value == null)
				return AlarmTypes.Audible;

			return keyValue.Key;
		}
	}
}
