namespace RALBEREN.EvmeFen.Parser
{
  using System;

  /// <summary>
  /// Represents the zero status
  /// </summary>
  [Serializable]
  public enum ZeroStatus : short
  {
    /// <summary>
    /// The IBP has not been zeroed
    /// </summary>
    NotZeroed = 0,

    /// <summary>
    /// The IBP has been zeroed and is ready for use
    /// </summary>
    Zeroed = 1,

    /// <summary>
    /// The IBP has been rejected
    /// </summary>
    Rejected = 2,
  }
}
