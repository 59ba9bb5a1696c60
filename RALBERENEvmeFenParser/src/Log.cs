namespace RALBEREN.EvmeFen.Parser
{
  /// <summary>
  /// A delegate event for logging
  /// </summary>
  /// <param name="text">The log event</param>
  /// <param name="logLevel">The log event level</param>
  public delegate void Log(string text, LogLevel logLevel);
}
