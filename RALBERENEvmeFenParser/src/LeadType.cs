namespace RALBEREN.EvmeFen.Parser
{
  using System;

  /// <summary>
  /// 17 lead types
  /// </summary>
  [Serializable]
  public enum LeadType : short
  {
    /// <summary>
    /// Unknown lead
    /// </summary>
    MFE = 0,

    /// <summary>
    /// Lead I
    /// </summary>
    I = 1,

    /// <summary>
    /// Lead II
    /// </summary>
    II = 2,

    /// <summary>
    /// Lead III
    /// </summary>
    III = 3,

    /// <summary>
    /// Augmented lead aVR
    /// </summary>
    AVR = 4,

    /// <summary>
    /// Augmented lead aVL
    /// </summary>
    AVL = 5,

    /// <summary>
    /// Augmented lead aVF
    /// </summary>
    AVF = 6,

    /// <summary>
    /// Lead V1
    /// </summary>
    V1 = 7,

    /// <summary>
    /// Lead V2
    /// </summary>
    V2 = 8,

    /// <summary>
    /// Lead V3
    /// </summary>
    V3 = 9,

    /// <summary>
    /// Lead V4
    /// </summary>
    V4 = 10,

    /// <summary>
    /// Lead V5
    /// </summary>
    V5 = 11,

    /// <summary>
    /// Lead V6
    /// </summary>
    V6 = 12,

    /// <summary>
    /// Lead V7
    /// </summary>
    V7 = 13,

    /// <summary>
    /// Lead V8
    /// </summary>
    V8 = 14,

    /// <summary>
    /// Lead V9
    /// </summary>
    V9 = 15,

    /// <summary>
    /// Lead V4R
    /// </summary>
    V4R = 16,

    /// <summary>
    /// Lead V5R
    /// </summary>
    V5R = 17,

    /// <summary>
    /// Lead V6R
    /// </summary>
    V6R = 18,

    /// <summary>
    /// Pads electrode
    /// </summary>
    Pads = 19,

    /// <summary>
    /// Paddles
    /// </summary>
    Paddles = 20,

    /// <summary>
    /// Unknown lead
    /// </summary>
    Unknown = 21,

    /// <summary>
    /// Chest Lead "V"
    /// </summary>
    V = 22,

    /// <summary>
    /// Pacer Pad 1
    /// </summary>
    P1 = 23,

    /// <summary>
    /// Pacer Pad 2
    /// </summary>
    P2 = 24,

    /// <summary>
    /// Pacer Pad Antenna
    /// </summary>
    P3 = 25,

    Standard12Lead = 26,
  }
}
