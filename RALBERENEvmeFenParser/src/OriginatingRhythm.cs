namespace RALBEREN.EvmeFen.Parser
{
  using System;

  /// <summary>
  /// Represents an originating rhythm
  /// </summary>
  [Serializable]
  public enum OriginatingRhythm : short
  {
    /// <summary>
    /// Originating rhythm is not stored in file
    /// </summary>
    None = 0,

    /// <summary>
    /// The originating rhythm was VFib/VTach
    /// </summary>
    VfVt = 1,

    /// <summary>
    /// The originating rhythm was asystole
    /// </summary>
    Asystole = 2,

    /// <summary>
    /// The originating rhythm was as extreme tachycardia, patient ventricular rate greater than 150 BPM
    /// </summary>
    ExtremeTachycardia = 3,

    /// <summary>
    /// The originating rhythm was as extreme bradycardia,  patient ventricular rate less than 30 BPM
    /// </summary>
    ExtremeBradycardia = 4,
  }
}
