namespace RALBEREN.EvmeFen.Parser
{
  /// <summary>
  /// Waveform data types
  /// </summary>
  public enum WaveformType : short
  {
#pragma warning disable SA1650 // Element documentation must be spelled correctly
    /// <summary>
    /// <para>
    /// Unknown waveform.
    /// </para>
    /// </summary>
    Unknown = 0,

    /// <summary>
    /// <para>
    /// The Lead I twelve lead Waveform.
    /// </para>
    /// </summary>
    TwelveLead_Lead_I = 1,

    /// <summary>
    /// <para>
    /// The second lead EKG waveform.
    /// </para>
    /// </summary>
    TwelveLead_Lead_II = 2,

    /// <summary>
    /// <para>
    /// The Lead_III twelve lead Waveform.
    /// </para>
    /// </summary>
    TwelveLead_Lead_III = 3,

    /// <summary>
    /// <para>
    /// The Lead aVR twelve lead Waveform.
    /// </para>
    /// </summary>
    TwelveLead_Lead_aVR = 4,

    /// <summary>
    /// <para>
    /// The Lead aVL twelve lead Waveform.
    /// </para>
    /// </summary>
    TwelveLead_Lead_aVL = 5,

    /// <summary>
    /// <para>
    /// The Lead aVF twelve lead Waveform.
    /// </para>
    /// </summary>
    TwelveLead_Lead_aVF = 6,

    /// <summary>
    /// <para>
    /// The V1 twelve lead Waveform.
    /// </para>
    /// </summary>
    TwelveLead_Lead_V1 = 7,

    /// <summary>
    /// <para>
    /// The V2 twelve lead Waveform.
    /// </para>
    /// </summary>
    TwelveLead_Lead_V2 = 8,

    /// <summary>
    /// <para>
    /// The V3 twelve lead Waveform.
    /// </para>
    /// </summary>
    TwelveLead_Lead_V3 = 9,

    /// <summary>
    /// <para>
    /// The V4 twelve lead Waveform.
    /// </para>
    /// </summary>
    TwelveLead_Lead_V4 = 10,

    /// <summary>
    /// <para>
    /// The V5 twelve lead Waveform.
    /// </para>
    /// </summary>
    TwelveLead_Lead_V5 = 11,

    /// <summary>
    /// <para>
    /// The V6 twelve lead Waveform.
    /// </para>
    /// </summary>
    TwelveLead_Lead_V6 = 12,

    /// <summary>
    /// <para>
    /// The Pads '3 lead' virtual lead twelve lead Waveform.
    /// </para>
    /// <para>
    /// RA-LL.
    /// </para>
    /// </summary>
    TwelveLead_Lead_Pads = 13,

    /// <summary>
    /// <para>
    /// The SpO2 Waveform.
    /// </para>
    /// </summary>
    SpO2 = 14,

    /// <summary>
    /// <para>
    /// The CO2 Waveform.
    /// </para>
    /// </summary>
    CO2 = 15,

    /// <summary>
    /// <para>
    /// The 12 lead V lead
    /// </para>
    /// </summary>
    TwelveLead_Lead_V = 16,

    /// <summary>
    /// <para>
    /// The IBP Waveform.
    /// </para>
    /// </summary>
    IBP = 17,

    /// <summary>
    /// <para>
    /// The IBP1 Waveform.
    /// </para>
    /// </summary>
    IBP1 = 18,

    /// <summary>
    /// <para>
    /// The IBP2 Waveform.
    /// </para>
    /// </summary>
    IBP2 = 19,

    /// <summary>
    /// <para>
    /// The IBP3 Waveform.
    /// </para>
    /// </summary>
    IBP3 = 20,

    /// <summary>
    /// <para>
    /// The Impedance Waveform.
    /// </para>
    /// </summary>
    ImpedanceRespiration = 21,

    /// <summary>
    /// <para>
    /// The Filtered ECG Waveform.
    /// </para>
    /// </summary>
    FilteredECG = 22,

    /// <summary>
    /// <para>
    /// The Pads Impedance Waveform.
    /// </para>
    /// </summary>
    PadsImpedance = 23,

    /// <summary>
    /// <para>
    /// The CPR Acceleration Waveform.
    /// </para>
    /// </summary>
    CPRAcceleration = 24,

    /// <summary>
    /// <para>
    /// The CPR Load Waveform.
    /// </para>
    /// </summary>
    AutopulseLoadSignal = 25,

    /// <summary>
    /// <para>
    /// The NIBP Waveform.
    /// </para>
    /// </summary>
    NIBP = 26,

    /// <summary>
    /// <para>
    /// SpMet waveform.
    /// </para>
    /// </summary>
    SpMET = 27,

    /// <summary>
    /// <para>
    /// SpCO waveform.
    /// </para>
    /// </summary>
    SpCO = 28,

    /// <summary>
    /// <para>
    /// SpHb waveform.
    /// </para>
    /// </summary>
    SpHB = 29,

    /// <summary>
    /// <para>
    /// The Battery Capacity waveform.
    /// </para>
    /// </summary>
    BatteryCapacity = 30,

    /// <summary>
    /// <para>
    /// The Temperature waveform.
    /// </para>
    /// </summary>
    Temperature = 31,
#pragma warning restore SA1650 // Element documentation must be spelled correctly
  }
}
