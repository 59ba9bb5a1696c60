
namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// Interface for ECG Data
    /// </summary>
    public interface IEcgData : IData, IDataSample, IEcgStatus
    {
        /// <summary>
        /// The lead the ECG sample is from
        /// </summary>
        LeadType LeadType
        {
            // Tells which lead the sample is from; samples on different leads are separate signals
            // and must not be merged.
            get;
        }
        /// <summary>
        /// The ECG gain setting
        /// </summary>
        GainSetting Gain
        {
            // Sample values only mean something with this gain, so keep the gain with each sample.
            get;
        }
    }
}
