using System.Runtime.InteropServices;
using RALBEREN.EvmeFen.Utils;

using RsManager = RALBEREN.EvmeFen.Resource.Resources;

namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>Indicates an alarm setting change occurred.</summary>
    [ComVisible(false)]
    internal class EventAlarmSettings : Event, IEventAlarmSettings
    {
        /// <summary>
        /// Channel defaults to 0, which ToString names as temperature channel one or IBP1. When
        /// shouldShowLimits is false, Low and High are never shown.
        /// </summary>
        public EventAlarmSettings(int second, int millisecond, AlarmType alarm, AlarmEnable enable, short low, short high, short channel = 0, bool shouldShowLimits = true)
            : base(second, millisecond, EventType.AlarmSettings)
        {
            Channel = channel;
            Alarm = alarm;
            Enable = enable;
            Low = low;
            High = high;
            ShouldShowLimits = shouldShowLimits;
        }


        /// <summary>
        /// Gets the associated channel for temperature events.
        /// </summary>
        public short Channel { get; private set; }
        
        /// <summary>
        /// Gets the vital sign (i.e. Ecg, NiBp, SpO2,..).
        /// </summary>
        public AlarmType Alarm { get; private set; }

        /// <summary>
        /// Gets the alarm enable/disable action.
        /// </summary>
        public AlarmEnable Enable { get; private set; }

        /// <summary>
        /// Gets the low limit threshold for controlling an alarm sounding.
        /// </summary>
        public short Low { get; private set; }

        /// <summary>
        /// Gets the high limit threshold for controlling an alarm sounding.
        /// </summary>
        public short High { get; private set; }

        /// <summary>
        /// Gets a value indicating whether or not the limits are shown in the description.
        /// </summary>
        internal bool ShouldShowLimits { get; private set; }
        
        /// <summary>
        /// Only temperature and IBP alarms use the channel. Channels 0, 1 and 2 map to named
        /// channels. Any other value, or any other alarm type, leaves channelName null, so the
        /// alarm type description is used instead.
        /// </summary>
        public override string ToString()
        {
            string channelName = null;
            switch(Alarm)
            {
                case AlarmType.Temperature:
                    switch(Channel)
                    {
                        case 0:
                            channelName = RsManager.TemperatureChannelOne;
                            break;
                        case 1:
                            channelName = RsManager.TemperatureChannelTwo;
                            break;
                        case 2:
                            channelName = RsManager.TemperatureChannelDelta;
                            break;
                    }
                    break;
                case AlarmType.Ibp:
                    switch(Channel)
                    {
                        case 0:
                            channelName = RsManager.ComponentIbp1;
                            break;
                        case 1:
                            channelName = RsManager.ComponentIbp2;
                            break;
                        case 2:
                            channelName = RsManager.ComponentIbp3;
                            break;
                    }
                    break;
            }
            // When limits are hidden, only the name and enable state are printed, whatever Low and
            // High hold.
            if (!ShouldShowLimits)
            {
                return string.Format(RsManager.EventAlarmSettingsNoRange,
                    channelName ?? EnumUtils.Description(Alarm),
                    EnumUtils.Description(Enable));
            }

            // An Off setting also omits the range. Otherwise the low and high limits are inserted
            // after the enable state.
            return Enable == AlarmEnable.Disabled
                ? string.Format(RsManager.EventAlarmSettingsNoRange, channelName ?? EnumUtils.Description(Alarm),
                    EnumUtils.Description(Enable))
                : string.Format(RsManager.EventAlarmSettingsWithRange, channelName ?? EnumUtils.Description(Alarm),
                    EnumUtils.Description(Enable), Low, High);
        }

    }
}
