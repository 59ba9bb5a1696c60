namespace RALBEREN.EvmeFen.Parser
{
  using System;

  /// <summary>
  /// Represents a 12 lead file acquisition type
  /// </summary>
  [Serializable]
  public enum TwelveLeadAcquisitionType : int
  {
    /// <summary>
    /// File contains 12 acquired leads and has analysis data resulting from that acquisition
    /// </summary>
    AcquireAnalysis = 0,

    /// <summary>
    /// File contains 12 leads (10 acquired and 2 derived) with no analysis data
    /// </summary>
    FourByThree = 1,

    /// <summary>
    /// File contains 8 leads (8acquired and 4 derived) with no analysis data
    /// </summary>
    TwoByThree = 2,
    AcquireEcg = 3,
  }
}
