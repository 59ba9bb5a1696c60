namespace RALBEREN.EvmeFen.Parser
{
  using System;

  /// <summary>
  /// Represents the pacer state
  /// </summary>
  [Serializable]
  public enum PacerState : short
  {
    /// <summary>
    /// The pacer is in the enabled state
    /// </summary>
    Enabled = 0,

    /// <summary>
    /// The pacer is in the disabled state
    /// </summary>
    Disabled = 1,

    /// <summary>
    /// The pacer is in the failure state
    /// </summary>
    Failure = 2,

    /// <summary>
    /// The pacer is in the Off state
    /// </summary>
    Off = 3,

    /// <summary>
    /// The pacer is in the adjustment state
    /// </summary>
    Adjustment = 4,

    /// <summary>
    /// The pacer is in the Paused state
    /// </summary>
    Paused = 5,

    /// <summary>
    /// The pacer is in the pads cable fault state
    /// </summary>
    PadsCableFault = 6,

    /// <summary>
    /// The pacer is in the pads lead fault state
    /// </summary>
    PadsLeadFault = 7,

    /// <summary>
    /// The pacer is in the pads lead short state
    /// </summary>
    PadsLeadShort = 8,

    /// <summary>
    /// The pacer is in the ECG lead fault state
    /// </summary>
    EcgLeadFault = 9,

    /// <summary>
    /// The pacer is in the unfaulted state
    /// </summary>
    Unfaulted = 10,

    /// <summary>
    /// The pacer is in the fault cleared state
    /// </summary>
    FaultCleared = 11,

    /// <summary>
    /// The pacer is in the fault cleared ECG state
    /// </summary>
    FaultClearedEcg = 12,

    /// <summary>
    /// The pacer is in the enter pacing state
    /// </summary>
    EnterPacing = 13,

    /// <summary>
    /// The pacer is in the enter pacing lead fault state
    /// </summary>
    EnterPacingLeadFault = 14,

    /// <summary>
    /// The pacer is in the enter pacing lead short state
    /// </summary>
    EnterPacingLeadShort = 15,

    /// <summary>
    /// The pacer is in the enter pacing ECG fault state
    /// </summary>
    EnterPacingEcgFault = 16,

    /// <summary>
    /// The pacer is in the pacing unfaulted state
    /// </summary>
    PacingUnfaulted = 17,

    /// <summary>
    /// The pacer is in the unknown pacing ECG fault state
    /// </summary>
    PacingEcgFault = 18,

    /// <summary>
    /// The pacer is in the current fault state
    /// </summary>
    CurrentFault = 19,

    /// <summary>
    /// The pacer is in the lead short state
    /// </summary>
    LeadShort = 20,

    /// <summary>
    /// The pacer is in the pacing lead short state
    /// </summary>
    PacingLeadShort = 21,

    /// <summary>
    /// The pacer is in the self test failed state
    /// </summary>
    SelfTestFailed = 22,

    /// <summary>
    /// The pacer is in the pacing lead fault state
    /// </summary>
    PacingLeadFault = 23,

    /// <summary>
    /// The pacer is in the start pacing lead fault state
    /// </summary>
    StartPacingLeadFault = 24,

    /// <summary>
    /// The pacer is in the start pacing lead short state
    /// </summary>
    StartPacingLeadShort = 25,

    /// <summary>
    /// The pacer is in the start pacing ECG fault state
    /// </summary>
    StartPacingEcgFault = 26,

    /// <summary>
    /// The pacer is in the pacing ECG unfaulted state
    /// </summary>
    PacingEcgUnfaulted = 27,

    /// <summary>
    /// The pacer is in the cable fault when pacing state
    /// </summary>
    CableFaultWhenPacing = 28,

    /// <summary>
    /// The pacer is in the paused lead fault state
    /// </summary>
    PausedLeadFault = 29,

    /// <summary>
    /// The pacer is in the paused lead short state
    /// </summary>
    PausedLeadShort = 30,

    /// <summary>
    /// The pacer is in the paused ECG fault state
    /// </summary>
    PausedEcgFault = 31,

    /// <summary>
    /// The pacer is in the paused unfaulted state
    /// </summary>
    PausedUnfaulted = 32,

    /// <summary>
    /// The pacer is in the output out of range state
    /// </summary>
    OutputOutOfRange = 33,

    /// <summary>
    /// The pacer is in the pulse duration out of range state
    /// </summary>
    PacePulseDurationError = 34,
  }
}
