namespace RALBEREN.EvmeFen.Parser
{
  using System;

  /// <summary>
  /// Represents a ECG waveform sensitivity
  /// </summary>
  [Serializable]
  public enum Sensitivity : short
  {
    /// <summary>
    /// Normal amplitude display
    /// </summary>
    Normal = 0,

    /// <summary>
    /// High amplitude display
    /// </summary>
    High = 1,
  }
}
