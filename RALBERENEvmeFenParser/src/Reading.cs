namespace RALBEREN.EvmeFen.Parser
{
  using System;

  /// <summary>
  /// Waveform measurement reading type
  /// </summary>
  [Serializable]
  public enum Reading : int
  {
    /// <summary>
    /// P amplitude
    /// </summary>
    Pa,

    /// <summary>
    /// P interval
    /// </summary>
    Ppa,

    /// <summary>
    /// QRS amplitude
    /// </summary>
    Qa,

    /// <summary>
    /// QRS Duration
    /// </summary>
    Qd,

    /// <summary>
    /// R amplitude
    /// </summary>
    Ra,

    /// <summary>
    /// R Duration
    /// </summary>
    Rd,

    /// <summary>
    /// S Amplitude
    /// </summary>
    Sa,

    /// <summary>
    /// S Duration
    /// </summary>
    Sd,

    /// <summary>
    /// R' amplitude
    /// </summary>
    Rpa,

    /// <summary>
    /// R' duration
    /// </summary>
    Rpd,

    /// <summary>
    /// S' amplitude
    /// </summary>
    Spa,

    /// <summary>
    /// J point
    /// </summary>
    Stj,

    /// <summary>
    /// ST 60 or 80 milliseconds depending on heart rate
    /// </summary>
    Stm,

    /// <summary>
    /// ST end
    /// </summary>
    Ste,

    /// <summary>
    /// T wave amplitude
    /// </summary>
    Ta,

    /// <summary>
    /// T wave peak amplitude
    /// </summary>
    Tpa,

    /// <summary>
    /// Heart rate
    /// </summary>
    Hr,
  }
}
