namespace RALBEREN.EvmeFen.Parser
{
  using System;

  /// <summary>
  /// Represents the pacer detection type
  /// </summary>
  [Serializable]
  public enum PacerDetectionTypes : short
  {
    /// <summary>
    /// Pacer detection unknown
    /// </summary>
    Unknown = 0,

    /// <summary>
    /// Pacer is internal detection
    /// </summary>
    Internal = 1,

    /// <summary>
    /// Pacer is external detection
    /// </summary>
    External = 2,

    /// <summary>
    /// Pacer is no detection
    /// </summary>
    None = 3,
  }
}
