namespace RALBEREN.EvmeFen.Parser
{
  using System;

  /// <summary>
  /// The snapshot type
  /// </summary>
  [Serializable]
  public enum SnapshotType : short
  {
    /// <summary>
    /// A snapshot type does not exist
    /// </summary>
    Unknown,

    /// <summary>
    /// Treatment snapshot type
    /// </summary>
    Treatment,

    /// <summary>
    /// Twelve lead snapshot type
    /// </summary>
    TwelveLead,

    /// <summary>
    /// Monitor snapshot type
    /// </summary>
    Monitor,

    /// <summary>
    /// Pacer snapshot type
    /// </summary>
    Pacer,

    /// <summary>
    /// Defibrillator snapshot type
    /// </summary>
    Defib,

    /// <summary>
    /// Alarm snapshot type
    /// </summary>
    Alarm,

    /// <summary>
    /// AED presenting snapshot type
    /// </summary>
    AedPresenting,

    /// <summary>
    /// AED check patient snapshot type
    /// </summary>
    AedCheckPatient,

    /// <summary>
    /// AED analysis results snapshot type
    /// </summary>
    AedAnalysisResults,

    /// <summary>
    /// Life Threating Alarm snapshot type
    /// </summary>
    LifeThreatAlarm,
  }
}
