namespace RALBEREN.EvmeFen.Parser
{
  using System;

  /// <summary>
  /// Represents the types of paddles
  /// </summary>
  [Serializable]
  public enum PaddleType : short
  {
    /// <summary>
    /// No paddle
    /// </summary>
    NoCable = 0,

    /// <summary>
    /// Multi-function paddles
    /// </summary>
    CableMfPads = 1,

    /// <summary>
    /// Multi-function paddles
    /// </summary>
    SparePaddle1 = 2,

    /// <summary>
    /// Multi-function paddles
    /// </summary>
    [Obsolete]
    StatPads = 3,

    /// <summary>
    /// Internal active
    /// </summary>
    IntPadsNoDischarge = 4,

    /// <summary>
    /// Internal active no discharge
    /// </summary>
    IntPadsDischarge = 5,

    /// <summary>
    /// External pads
    /// </summary>
    ExtPads = 6,

    /// <summary>
    /// Spare paddles
    /// </summary>
    SparePaddle2 = 7,

    /// <summary>
    /// Autoclavable paddles
    /// </summary>
    AutoclavableExtPadsNoDischarge = 8,

    /// <summary>
    /// CPR Pads
    /// </summary>
    CprPads = 9,

    /// <summary>
    /// Auto Pulse
    /// </summary>
    AutoPulse = 10,

    /// <summary>
    /// Stat Padz
    /// </summary>
    StatPadz = 11,
  }
}
