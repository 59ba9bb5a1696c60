namespace RALBEREN.EvmeFen.Parser
{
  using System;

  /// <summary>
  /// The module ready states
  /// </summary>
  [Serializable]
  public enum ReadyStates : int
  {
    /// <summary>
    /// The module is ready
    /// </summary>
    Ready,

    /// <summary>
    /// The module not ready
    /// </summary>
    NotReady,

    /// <summary>
    /// The module has failed
    /// </summary>
    Fail,
  }
}
