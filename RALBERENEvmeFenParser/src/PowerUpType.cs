namespace RALBEREN.EvmeFen.Parser
{
  using System;

  /// <summary>
  /// Represents the power up type
  /// </summary>
  [Serializable]
  public enum PowerUpType : short
  {
    /// <summary>
    /// Information not specified in file, default power up
    /// </summary>
    ColdStart = 0,

    /// <summary>
    /// Target board software initiated power up normally resulting from a change of Primary Mode
    /// </summary>
    WarmStart = 1,

    /// <summary>
    /// An event caused watchdog timer initiated power up normally resulting from software latchup or loss of communication
    /// </summary>
    WatchdogStart = 2,

    /// <summary>
    /// Board power was restarted as a result of a defib charge; designed to remove latchup in some circuit elements due to RF interactions from delivery of defib energy (exception G Series)
    /// </summary>
    DefibStart = 3,
  }
}
