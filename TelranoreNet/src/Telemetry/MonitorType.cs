/*
 * Lists the supported monitor kinds, with None at zero as the default.
 */
namespace Telranor.eNet.Telemetry
{
    public enum MonitorType
    {
        None,
        Zentevik,
        Lifenet,
        Ralberen,
        LegacyRalberen
    }
}
