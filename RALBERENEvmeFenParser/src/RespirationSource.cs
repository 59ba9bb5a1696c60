namespace RALBEREN.EvmeFen.Parser
{
  using System;

  /// <summary>
  /// Represents a respiration rate source
  /// </summary>
  [Serializable]
  public enum RespirationSource : short
  {
    /// <summary>
    /// Unknown source
    /// </summary>
    Unspecified = 0,

    /// <summary>
    /// The respiration source is CO2
    /// </summary>
    CO2 = 1,

    /// <summary>
    /// The respiration source is impedence
    /// </summary>
    ImpedenceRespiration = 2,
  }
}
