namespace RALBEREN.EvmeFen.Parser
{
  using System;

  /// <summary>
  /// Represents a synchronization mode
  /// </summary>
  [Serializable]
  public enum SyncState : short
  {
    /// <summary>
    /// State is disabled, sychronization is off
    /// </summary>
    Disabled = 0,

    /// <summary>
    /// State is enabled, awaiting synchronization
    /// </summary>
    Enabled = 1,

    /// <summary>
    /// State is enabled, synchronization is enabled
    /// </summary>
    Internal = 2,

    /// <summary>
    /// State is enabled, synchronized by an external device
    /// </summary>
    Remote = 3,

    /// <summary>
    /// State is disabled, a failure is occurring but synchronization is off (Intrepid and Beam Systems do not support this state)
    /// </summary>
    Failure = 4,
  }
}
