namespace RALBEREN.EvmeFen.Parser
{
  using System;

  /// <summary>
  /// 12 lead types
  /// </summary>
  [Serializable]
  public enum TwelveLeadType : int
  {
    /// <summary>
    /// Precordial lead v1
    /// </summary>
    V1,

    /// <summary>
    /// Precordial lead v2
    /// </summary>
    V2,

    /// <summary>
    /// Precordial lead v3
    /// </summary>
    V3,

    /// <summary>
    /// Precordial lead v4
    /// </summary>
    V4,

    /// <summary>
    /// Precordial lead v5
    /// </summary>
    V5,

    /// <summary>
    /// Precordial lead v6
    /// </summary>
    V6,

    /// <summary>
    /// Bipolar lead I
    /// </summary>
    I,

    /// <summary>
    /// Augmented lead aVL
    /// </summary>
    AVL,

    /// <summary>
    /// Bipolar lead II
    /// </summary>
    II,

    /// <summary>
    /// Augmented lead aVF
    /// </summary>
    AVF,

    /// <summary>
    /// Bipolar lead III
    /// </summary>
    III,

    /// <summary>
    /// Augmented lead aVR
    /// </summary>
    AVR,
  }
}
