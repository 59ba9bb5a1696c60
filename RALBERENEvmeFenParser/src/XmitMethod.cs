namespace RALBEREN.EvmeFen.Parser
{
  using System;

  /// <summary>
  /// Represents the 12 lead transmit method type
  /// </summary>
  [Serializable]
  public enum XmitMethod : short
  {
    /// <summary>
    /// Transmit of 12 lead was via fax
    /// </summary>
    Fax = 0,

    /// <summary>
    /// Transmit of 12 lead was via muse
    /// </summary>
    Muse = 1,
  }
}
