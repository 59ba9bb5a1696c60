namespace RALBEREN.EvmeFen.Parser
{
  using System;

  /// <summary>
  /// Represents the 12Lead print format
  /// </summary>
  [Serializable]
  public enum TwelveLeadPrintFormat : short
  {
    /// <summary>
    /// The standard printer format
    /// </summary>
    Standard = 0,

    /// <summary>
    /// The cabrera print format
    /// </summary>
    Cabrera = 1,
  }
}
