namespace RALBEREN.EvmeFen.Parser
{
  using System;

  /// <summary>
  /// The RecorderMode enum
  /// </summary>
  [Serializable]
  public enum RecorderMode : short
  {
    /// <summary>
    /// Recorder is off
    /// </summary>
    Off = 0,

    /// <summary>
    /// Recorder is on
    /// </summary>
    On = 1,

    /// <summary>
    /// Recorder in failure mode
    /// </summary>
    Failure = 2,

    /// <summary>
    /// Recorder in defibrillator lead fault mode
    /// </summary>
    [Obsolete]
    DefibLeadFault = 3,

    /// <summary>
    /// Recorder in defibrillator out of lead fault mode
    /// </summary>
    [Obsolete]
    DefibOutOfLeadFault = 4,

    /// <summary>
    /// Recorder in ECG lead fault mode
    /// </summary>
    [Obsolete]
    EcgLeadFault = 5,

    /// <summary>
    /// Recorder in ECG out of lead fault mode
    /// </summary>
    [Obsolete]
    EcgOutOfLeadFault = 6,
  }
}
