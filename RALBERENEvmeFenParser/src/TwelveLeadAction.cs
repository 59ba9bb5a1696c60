namespace RALBEREN.EvmeFen.Parser
{
  using System;

  /// <summary>
  /// Represents a twelve lead measurement action
  /// </summary>
  [Serializable]
  public enum TwelveLeadAction : short
  {
    /// <summary>
    /// Measurement was started
    /// </summary>
    Started = 0,

    /// <summary>
    /// Measurement was halted
    /// </summary>
    Halted = 1,

    /// <summary>
    /// Measurement was ended
    /// </summary>
    Ended = 2,
  }
}
