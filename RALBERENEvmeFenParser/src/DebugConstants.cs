// Written for this build: the diagnostic format strings of the X-series parser are missing. Each
// entry holds its own name, so a trace line names the step without its values.
namespace RALBEREN.EvmeFen.Parser
{
    internal static class DebugConstants
    {
        internal const string AbsoluteElapsedTime = "AbsoluteElapsedTime";

        internal const string AnnotationEvtBaseline = "AnnotationEvtBaseline";

        internal const string CaseType = "CaseType";

        internal const string DeviceConfigurationElement = "DeviceConfigurationElement";

        internal const string DeviceConfigurationFirmwareVersions = "DeviceConfigurationFirmwareVersions";

        internal const string DeviceConfigurationSettings = "DeviceConfigurationSettings";

        internal const string RelativeElapsedTime = "RelativeElapsedTime";

        internal const string ReleaseElement = "ReleaseElement";

        internal const string Test = "Test";
    }
}
