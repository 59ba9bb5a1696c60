namespace RALBEREN.EvmeFen.Parser
{
  using System;

  /// <summary>
  /// Represents the Simoon's result
  /// </summary>
  [Serializable]
  public enum SimoonsResult : int
  {
    /// <summary>
    /// All criteria meets zero
    /// </summary>
    NoResult = 0,

    /// <summary>
    /// All criteria A gives back value of 1
    /// </summary>
    ConsiderPcta = 1,

    /// <summary>
    /// All criteria A and B gives back value of 2
    /// </summary>
    ConsiderThrombolysisUnder70 = 2,

    /// <summary>
    /// All criteria A and C gives back value of 3
    /// </summary>
    ConsiderThrombolysisUnder80 = 3,
  }
}
