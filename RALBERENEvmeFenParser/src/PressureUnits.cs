namespace RALBEREN.EvmeFen.Parser
{
  using System;
  using System.Runtime.InteropServices;

  /// <summary>
  /// Pressure measurement units
  /// </summary>
  [Guid("9FD9C38C-4732-478f-92E5-8F0F02B16D32")]
  [Serializable]
  public enum PressureUnits : short
  {
    /// <summary>
    /// Units is millimeters of mercury
    /// </summary>
    Mmhg = 0,

    /// <summary>
    /// Units is kilo pascal
    /// </summary>
    Kpa = 1,

    Inch = 2,
  }
}
