namespace RALBEREN.EvmeFen.Parser
{
  using System.Collections.Generic;
  using System.Linq;

  /// <summary>
  /// Provides constants and extension methods for converting sample data units
  /// </summary>
  public static class ConversionConstants
  {
    /// <summary>
    /// Converts from KiloPascals to Millimeters Mercury by multiplying by 7.50062
    /// </summary>
    /// <param name="sll">The IEnumerable{Channel} collection</param>
    /// <returns>Returns the converted IEnumerable{Channel} collection with sample value in Millimeters Mercury</returns>
    public static IEnumerable<IDataSample> ConvertEtco2KiloPascalToMillimetersMercury(this IEnumerable<IDataSample> sll)
    {
      // This check runs at the first MoveNext, not at the call, and a null source yields an empty
      // sequence instead of throwing.
      if (sll == null)
      {
        yield break;
      }

      // OfType drops null entries and any sample that is not a DataSampleEtco2, so the output can
      // be shorter than the input.
      foreach (var sample in sll.OfType<DataSampleEtco2>())
      {
        // Samples already in MMHg are returned as the same instance. Every other sample gets a new
        // copy with its time, validity and breath flag kept. For example, 5 kPa becomes 37.5031
        // mmHg.
        yield return sample.Units != Co2Units.MMHg
          ? new DataSampleEtco2(sample.Second, sample.Millisecond, sample.Value * 7.50062, sample.Valid, Co2Units.MMHg, sample.BreathDetected)
          : sample;
      }
    }

    /// <summary>
    /// Converts from Millimeters Mercury to KiloPascals by multiplying by 0.13322
    /// </summary>
    /// <param name="sll">The sample values in Millimeters mercury</param>
    /// <returns>Returns the converted IEnumerable{Channel} collection with sample value in KiloPascals</returns>
    public static IEnumerable<IDataSample> ConvertEtco2MmHgToKiloPascal(this IEnumerable<IDataSample> sll)
    {
      if (sll == null)
      {
        yield break;
      }

      foreach (var sample in sll.OfType<DataSampleEtco2>())
      {
        // For example, 40 mmHg becomes 5.3288 kPa. Samples already in Kpa pass through unchanged.
        yield return sample.Units != Co2Units.Kpa
          ? new DataSampleEtco2(sample.Second, sample.Millisecond, sample.Value * 0.13322, sample.Valid, Co2Units.Kpa, sample.BreathDetected)
          : sample;
      }
    }

    /// <summary>
    /// Converts from Millimeters Mercury to Percentage by multiplying by 0.13322
    /// </summary>
    /// <param name="sll">The sample values in Millimeters mercury</param>
    /// <returns>Returns the converted IEnumerable{Channel} collection with sample value in Percent</returns>
    public static IEnumerable<IDataSample> ConvertEtco2MmHgToPercentage(this IEnumerable<IDataSample> sll)
    {
      if (sll == null)
      {
        yield break;
      }

      foreach (var sample in sll.OfType<DataSampleEtco2>())
      {
        // Only samples in MMHg are converted; samples in Kpa or Percent come back unchanged. For
        // example, 40 mmHg becomes 5.3288.
        yield return sample.Units != Co2Units.Percent && sample.Units == Co2Units.MMHg
          ? new DataSampleEtco2(sample.Second, sample.Millisecond, sample.Value * 0.13322, sample.Valid, Co2Units.Percent, sample.BreathDetected)
          : sample;
      }
    }
  }
}
