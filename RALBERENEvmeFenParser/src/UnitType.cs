namespace RALBEREN.EvmeFen.Parser
{
  /// <summary>
  /// Specifies the unit type
  /// </summary>
  public enum UnitType
  {
#pragma warning disable SA1650 // Element documentation must be spelled correctly
    /// <summary>
    /// ALS unit type
    /// </summary>
    ALS,

    /// <summary>
    /// BLS unit type
    /// </summary>
    BLS,

    /// <summary>
    /// None unit type
    /// </summary>
    None,
#pragma warning restore SA1650 // Element documentation must be spelled correctly
  }
}
