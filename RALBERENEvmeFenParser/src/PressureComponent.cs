namespace RALBEREN.EvmeFen.Parser
{
  using System;

  /// <summary>
  /// Represents a pressure component based on the pressure knee state of the waveform
  /// </summary>
  [Serializable]
  public enum PressureComponent : short
  {
    /// <summary>
    /// Unknown pressure knee marker
    /// </summary>
    None = 0,

    /// <summary>
    /// Systolic pressure knee marker
    /// </summary>
    Systolic = 1,

    /// <summary>
    /// Diastolic pressure knee marker
    /// </summary>
    Diastolic = 2,

    /// <summary>
    /// Mean pressure knee marker
    /// </summary>
    Mean = 3,

    /// <summary>
    /// Pulse pressure knee marker
    /// </summary>
    Pulse = 4,

    /// <summary>
    /// All pressure knee component indicators are enabled
    /// </summary>
    All = 5,
  }
}
