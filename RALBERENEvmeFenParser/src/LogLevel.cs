namespace RALBEREN.EvmeFen.Parser
{
  using System;

  /// <summary>
  /// The log levels
  /// </summary>
  [Serializable]
  public enum LogLevel : short
  {
    /// <summary>
    /// Debug
    /// </summary>
    Debug,

    /// <summary>
    /// Info
    /// </summary>
    Info,

    /// <summary>
    /// Error
    /// </summary>
    Error,
  }
}
