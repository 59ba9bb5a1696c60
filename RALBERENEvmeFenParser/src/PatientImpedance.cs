namespace RALBEREN.EvmeFen.Parser
{
  using System;
  using System.Runtime.InteropServices;

  /// <summary>
  /// Represent the patient ECG impedance
  /// </summary>
  [Guid("BE26125E-312A-4882-B1CB-F5C595BC02E4")]
  [Serializable]
  public enum PatientImpedance : short
  {
    /// <summary>
    /// Impedance is shorted
    /// </summary>
    Short = 0,

    /// <summary>
    /// Impedance is below 22 ohms
    /// </summary>
    Below22 = 1,

    /// <summary>
    /// Impedance is below the midpoint of 20 to 150
    /// </summary>
    BelowMid = 2,

    /// <summary>
    /// Impedance is above the midpoint of 20 to 150
    /// </summary>
    AboveMid = 3,

    /// <summary>
    /// Impedance is open
    /// </summary>
    Open = 4,

    /// <summary>
    /// Impedance is not valid
    /// </summary>
    NotValid = 5,

    /// <summary>
    /// Impedance is above 61
    /// </summary>
    Above61 = 6,

    /// <summary>
    /// Impedance ECG lead is off
    /// </summary>
    EcgLeadOff = 7,

    /// <summary>
    /// Impedance ECG lead is on
    /// </summary>
    EcgLeadOn = 8,

    /// <summary>
    /// Impedance is unknown
    /// </summary>
    Unknown = 9,

    /// <summary>
    /// Impedance not applicable
    /// </summary>
    NotApplicable = 10,

    /// <summary>
    /// Impedance not calibrated
    /// </summary>
    NotCalibrated = 11,

    /// <summary>
    /// Internal Failure
    /// </summary>
    InternalFailure = 12,

    TooClose = 13,

    TooDry = 14,

    NearSpecification = 15,
  }
}
