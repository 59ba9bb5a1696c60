namespace RALBEREN.EvmeFen.Parser
{
  using System;
  using System.Runtime.InteropServices;

  /// <summary>
  /// Represents a vital type
  /// </summary>
  [Guid("15CE1011-ECD1-43d2-A210-1D65EEBFF9E0")]
  [Serializable]
  [Flags]
  public enum VitalType : int
  {
    /// <summary>
    /// The heart rate vital
    /// </summary>
    HeartRate = 1,

    /// <summary>
    /// The Spo2 vital
    /// </summary>
    Spo2 = 2,

    /// <summary>
    /// The respiration vital
    /// </summary>
    RespirationRate = 4,

    /// <summary>
    /// End-tidal CO2 vital
    /// </summary>
    Etco2 = 8,

    /// <summary>
    /// The NIBP vital
    /// </summary>
    Nibp = 16,

    /// <summary>
    /// IBP vital
    /// </summary>
    Ibp = 32,

    /// <summary>
    /// Temperature vital
    /// </summary>
    Temperature = 64,

    /// <summary>
    /// CPR compression vital
    /// </summary>
    CprCompression = 128,

    /// <summary>
    /// TWL vital
    /// </summary>
    Twl = 256,

    /// <summary>
    /// Spcow vital
    /// </summary>
    SpCo = 512,

    /// <summary>
    /// Spmet vital
    /// </summary>
    SpMet = 1024,

    /// <summary>
    /// Sphb vital
    /// </summary>
    SpHb = 2048,

    /// <summary>
    /// Fico2 vital
    /// </summary>
    Fico2 = 4096,

    /// <summary>
    /// SpOC vital
    /// </summary>
    SpOc = 8192,

    /// <summary>
    /// PI vital
    /// </summary>
    PerfusionIndex = 16384,

    /// <summary>
    /// PVI vital
    /// </summary>
    PlethVariabilityIndex = 32768,

    /// <summary>
    /// Accuvent vital
    /// </summary>
    AccuVent = 65536,
  }
}
