using System;
using System.Runtime.InteropServices;


namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// The interface for ECG status
    /// </summary>
    [Guid("747C38BC-4CD7-4e72-B776-AB0BA5B78278")]
    public interface IEcgStatus : IDataStatus, IEquatable<IEcgStatus>
    {
        /// <summary>
        /// If set to <see langword="true"/> then QRS detection info was recorded.
        /// </summary>
        bool QRS
        {
            // Compared through IEquatable, so two statuses with different flags count as
            // different.
            get;
        }

        /// <summary>
        /// If set to <see langword="true"/> then the cardiac hardware indicated a high slew.
        /// </summary>
        bool HighSlew
        {
            get;
        }

        /// <summary>
        /// If set to <see langword="true"/> then the cardiac hardware indicated a high slew and
        /// the ECG in that area is noisy.
        /// </summary>
        bool HighSlewNoisy
        {
            get;
        }

        /// <summary>
        /// The pacer detection type
        /// </summary>
        PacerDetectionTypes PacerDetectionType
        {
            // Tells how pacer spikes were found for this sample.
            get;
        }
    }
}
