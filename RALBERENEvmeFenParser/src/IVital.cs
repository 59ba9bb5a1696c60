using System;


namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// Vital parse interfact
    /// </summary>
    public interface IVital : IData, IEquatable<IVital>, ITimeInsensitiveEquatable<IVital>
    {
        /// <summary>
        /// Gets the vital value
        /// </summary>
        VitalType Type
        {
            // Type tells a reader which vital interface to cast to.
            get;
        }

        /// <summary>
        /// Gets a value indicating whether the vital value is valid or known.
        /// </summary>
        bool Valid
        {
            // When false, ignore the value fields.
            get;
        }
    }
}
