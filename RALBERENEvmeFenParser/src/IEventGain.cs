namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// Interface for ECG gain events
    /// </summary>
    public interface IEventGain : IEvent
    {
        /// <summary>
        /// The ECG gain setting
        /// </summary>
        GainSetting Gain
        {
            // The new gain, in force for the ECG samples that follow.
            get;
        }
    }
}
