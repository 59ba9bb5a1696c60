namespace RALBEREN.EvmeFen.Parser
{
  using System;
  using System.Runtime.InteropServices;

  /// <summary>
  /// Represents an IBP Display Format
  /// </summary>
  [Guid("9C252F2C-6922-4549-9189-BA6A62C694EC")]
  [Serializable]
  public enum IbpDisplayFormat : short
  {
    /// <summary>
    /// Unknown display format
    /// </summary>
    None = 0,

    /// <summary>
    /// Active display format Systolic (Diastolic) and Mean
    /// </summary>
    SystolicDiastolicMean = 1,

    /// <summary>
    /// Active display format Systolic (Diastolic)
    /// </summary>
    SystolicDiastolic = 2,

    /// <summary>
    /// Active display format Mean, Systolic (Diastolic)
    /// </summary>
    MeanSystolicDiastolic = 3,

    /// <summary>
    /// Active display format Mean
    /// </summary>
    Mean = 4,
  }
}
