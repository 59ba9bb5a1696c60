/*
 * Records SpO2 settings made up of an averaging time in seconds and a sensitivity level, both
 * fixed at construction.
 */
using System.Runtime.InteropServices;
using RALBEREN.EvmeFen.Resource;
using RALBEREN.EvmeFen.Utils;

namespace RALBEREN.EvmeFen.Parser
{
    [ComVisible(false)]
    internal class EventSettingsSpo2 : Event, IEventSettingsSpo2
    {
        public EventSettingsSpo2(int index, int time, short averageTimeInSeconds, Sensitivity sensitivity) : base(index, time,
            EventType.SettingsSpo2)
        {
            AverageTimeInSeconds = averageTimeInSeconds;
            Sensitivity = sensitivity;
        }

        public short AverageTimeInSeconds { get; private set; }
        public Sensitivity Sensitivity { get; private set; }

        public override string ToString()
        {
            // The seconds value goes in unchanged as the first argument, so 8 prints as 8, and the
            // Sensitivity description goes in as the second.
            return string.Format(Resources.EventSettingsSpo2, AverageTimeInSeconds, Sensitivity.Description());
        }
    }
}
