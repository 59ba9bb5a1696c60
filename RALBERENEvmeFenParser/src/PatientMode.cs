namespace RALBEREN.EvmeFen.Parser
{
  using System;

  /// <summary>
  /// Represents the patient mode
  /// </summary>
  [Serializable]
  public enum PatientMode : short
  {
    /// <summary>
    /// Unknown mode
    /// </summary>
    New = 0,

    /// <summary>
    /// Adult mode
    /// </summary>
    Adult = 1,

    /// <summary>
    /// Neonate mode
    /// </summary>
    Neonate = 2,

    /// <summary>
    /// Pediatric
    /// </summary>
    Pediatric = 3,
  }
}
