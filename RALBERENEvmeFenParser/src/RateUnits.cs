namespace RALBEREN.EvmeFen.Parser
{
  /// <summary>
  /// Rate Units
  /// </summary>
  public enum RateUnits : short
  {
    /// <summary>
    /// Represents the unit Compressions per min; the logic will look at the company and model in the patient record
    /// </summary>
    CompressionsPerMinute = 0,
  }
}
