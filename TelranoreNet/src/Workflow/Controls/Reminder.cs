/*
 * Reads reminder settings from a JSON token: a text, an interval in minutes, an interval
 * multiplier, a maximum count, a sound name and an optional critical-alert flag. It returns null
 * for a null token. Only the critical-alert flag is nullable, and the other numbers come from
 * ParseInt.
 */
using Telranor.eNet.Workflow.Service;
using Newtonsoft.Json.Linq;

namespace Telranor.eNet.Workflow.Controls
{
    public class Reminder
    {
        public string Text { get; set; }
        public int IntervalInMinutes { get; set; }
        public int IntervalMultiplier { get; set; }
        public int MaxCount { get; set; }
        public string SoundName { get; set; }
        public bool? IsCriticalAlert { get; set; }

        public static Reminder FromJson(JToken reminderToken)
        {
            if (reminderToken == null) return null;

            return new Reminder
            {
                Text = reminderToken.ParseString("text"),
                IntervalInMinutes = reminderToken.ParseInt("intervalInMinutes"),
                IntervalMultiplier = reminderToken.ParseInt("intervalMultiplier"),
                MaxCount = reminderToken.ParseInt("maxCount"),
                SoundName = reminderToken.ParseString("soundName"),
                IsCriticalAlert = reminderToken.ParseNullableBool("isCriticalAlert")
            };
        }
    }
}
