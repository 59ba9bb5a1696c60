namespace RALBEREN.EvmeFen.Parser
{
  using System;

  /// <summary>
  /// Represents a trend origin
  /// </summary>
  [Serializable]
  public enum TrendOrigin : short
  {
    /// <summary>
    /// Origin is a periodic trend composition
    /// </summary>
    Periodic = 0,

    /// <summary>
    /// Origin is a NBP trend composition
    /// </summary>
    Nibp = 1,

    /// <summary>
    /// Origin is a twelve lead trend composition
    /// </summary>
    TwelveLead = 2,

    /// <summary>
    /// Origin is a system generated event trend composition
    /// </summary>
    Snapshot = 3,
  }
}
