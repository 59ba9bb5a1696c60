namespace RALBEREN.EvmeFen.Parser
{
  using System;
  using System.Runtime.InteropServices;

  /// <summary>
  /// Represents a channel for temperature taking
  /// </summary>
  [Serializable]
  public enum TemperatureChannel : short
  {
    /// <summary>
    /// Channel One
    /// </summary>
    One = 0,

    /// <summary>
    /// Channel Two
    /// </summary>
    Two = 1,

    /// <summary>
    /// Delta
    /// </summary>
    Delta = 2,
  }

  /// <summary>
  /// Represents the units of the temperature
  /// </summary>
  [Guid("D3AA9A4E-8705-4309-9488-B7F9B2E754B1")]
  [Serializable]
  public enum TemperatureUnit : short
  {
    /// <summary>
    /// Temperature units fahrenheit
    /// </summary>
    Fahrenheit = 0,

    /// <summary>
    /// Temperature units celcius (Deprecated) use Celsius
    /// </summary>
    [Obsolete]
    Celcius = 1,

    /// <summary>
    /// Temperature units celsius
    /// </summary>
    Celsius = 1,
  }
}
