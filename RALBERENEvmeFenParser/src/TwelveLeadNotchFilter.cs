namespace RALBEREN.EvmeFen.Parser
{
  using System;

  /// <summary>
  /// Represents the 12Lead notch filter
  /// </summary>
  [Serializable]
  public enum TwelveLeadNotchFilter : int
  {
    /// <summary>
    /// Unknown filter
    /// </summary>
    Unknown = -1,

    /// <summary>
    /// Band stop 140 - 160 Hertz: 150Hz operation
    /// </summary>
    OneHundredFiftyHertz,

    /// <summary>
    /// Low pass at 40Hertz
    /// </summary>
    FourtyHertz,

    /// <summary>
    /// Band stop 45 - 55 Hertz: 50Hz operation for power line frequencies
    /// </summary>
    FiftyHertz,

    /// <summary>
    /// Band stop 54 - 66 Hertz: 60Hz operation for power line frequencies
    /// </summary>
    SixtyHertz,

    /// <summary>
    /// No filter
    /// </summary>
    Off,
  }
}
