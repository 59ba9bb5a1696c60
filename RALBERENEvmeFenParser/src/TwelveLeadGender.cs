namespace RALBEREN.EvmeFen.Parser
{
  using System;

  /// <summary>
  /// Represents the patient gender
  /// </summary>
  [Serializable]
  public enum TwelveLeadGender : int
  {
    /// <summary>
    /// Unknown patient gender
    /// </summary>
    Unknown = -1,

    /// <summary>
    /// The patient gender is male
    /// </summary>
    Male = 0,

    /// <summary>
    /// The patient gender is female
    /// </summary>
    Female = 1,
  }
}
