namespace RALBEREN.EvmeFen.Parser
{
  using System;
  using System.Runtime.InteropServices;

  /// <summary>
  /// Generic alarm indications
  /// </summary>
  [Guid("FCC3E909-3FCF-48f1-862A-5189FF75D966")]
  [Serializable]
  public enum VitalAlarm : short
  {
    /// <summary>
    /// No alarm present
    /// </summary>
    None = 0,

    /// <summary>
    /// The alarm is below the low threshold
    /// </summary>
    Low = 1,

    /// <summary>
    /// The alarm is above the high threshold
    /// </summary>
    High = 2,

    /// <summary>
    /// Alarms are disabled
    /// </summary>
    Disabled = 3,
  }
}
