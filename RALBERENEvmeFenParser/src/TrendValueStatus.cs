namespace RALBEREN.EvmeFen.Parser
{
  using System;

  /// <summary>
  /// Trend value status
  /// </summary>
  [Serializable]
  public enum TrendValueStatus : short
  {
    /// <summary>
    /// Signifies a trended sample that is either noisy or missing created when the source has failed to produce a valid value for this trend sample
    /// </summary>
    Invalid = 0,

    /// <summary>
    /// Signifies a trended sample that has broke the low alarm limit
    /// </summary>
    AlarmLow = 1,

    /// <summary>
    /// Signifies a trended sample has broke the high alarm limit
    /// </summary>
    AlarmHigh = 2,

    /// <summary>
    /// Signifies a trended sample that has been captured from a monitoring source without issue
    /// </summary>
    Valid = 3,
    Unknown = 4,
    Installed = 5,
  }
}
