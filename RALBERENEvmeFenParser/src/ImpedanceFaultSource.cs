namespace RALBEREN.EvmeFen.Parser
{
  using System;

  /// <summary>
  /// Represents an impedance fault source
  /// </summary>
  [Serializable]
  public enum ImpedanceFaultSource : short
  {
    /// <summary>
    /// No specific information is provided
    /// </summary>
    None = 0,

    /// <summary>
    /// The paddle pair impedance exceeds the hardware limit, indicating that the paddles have been removed from the patient
    /// </summary>
    Pads = 1,

    /// <summary>
    /// Three or more wires of a nine lead set are disconnected
    /// </summary>
    EcgMultiLead = 2,

    /// <summary>
    /// The respiration lead connection is not detected, although one of the ECG electrodes does have a valid connection
    /// </summary>
    RespirationImpedance = 3,

    /// <summary>
    /// The electrode pair impedance for both the respiration lead and the ECG exceeds the hardware limit, indicating that the electrodes have been removed from the patient
    /// </summary>
    RespirationImpedanceLead = 4,

    /// <summary>
    /// Electrode LA is offline or impedance is outside of the preset upper limit
    /// </summary>
    LA = 5,

    /// <summary>
    /// Electrode LL is offline or impedance is outside of the preset upper limit
    /// </summary>
    LL = 6,

    /// <summary>
    /// Electrode RA is offline or impedance is outside of the preset upper limit
    /// </summary>
    RA = 7,

    /// <summary>
    /// Electrode V1 is offline or impedance is outside of the preset upper limit
    /// </summary>
    V1 = 8,

    /// <summary>
    /// Electrode V2 is offline or impedance is outside of the preset upper limit
    /// </summary>
    V2 = 9,

    /// <summary>
    /// Electrode V3 is offline or impedance is outside of the preset upper limit
    /// </summary>
    V3 = 10,

    /// <summary>
    /// Electrode V4 is offline or impedance is outside of the preset upper limit
    /// </summary>
    V4 = 11,

    /// <summary>
    /// Electrode V5 is offline or impedance is outside of the preset upper limit
    /// </summary>
    V5 = 12,

    /// <summary>
    /// Electrode V6 is offline or impedance is outside of the preset upper limit
    /// </summary>
    V6 = 13,

    /// <summary>
    /// Electrode C1 is offline or impedance is outside of the preset upper limit
    /// </summary>
    C1 = 14,

    /// <summary>
    /// Electrode C2 is offline or impedance is outside of the preset upper limit
    /// </summary>
    C2 = 15,

    /// <summary>
    /// Electrode C3 is offline or impedance is outside of the preset upper limit
    /// </summary>
    C3 = 16,

    /// <summary>
    /// Electrode C4 is offline or impedance is outside of the preset upper limit
    /// </summary>
    C4 = 17,

    /// <summary>
    /// Electrode C5 is offline or impedance is outside of the preset upper limit
    /// </summary>
    C5 = 18,

    /// <summary>
    /// Electrode C6 is offline or impedance is outside of the preset upper limit
    /// </summary>
    C6 = 19,

    /// <summary>
    /// Electrode V is offline or impedance is outside of the preset upper limit
    /// </summary>
    V = 20,

    /// <summary>
    /// Electrode C is offline or impedance is outside of the preset upper limit
    /// </summary>
    C = 21,

    /// <summary>
    /// Electrode L is offline or impedance is outside of the preset upper limit
    /// </summary>
    L = 22,

    /// <summary>
    /// Electrode F is offline or impedance is outside of the preset upper limit
    /// </summary>
    F = 23,

    /// <summary>
    /// Electrode R is offline or impedance is outside of the preset upper limit
    /// </summary>
    R = 24,
  }
}
