// Written for this build: the enum was missing; its members are the report file names that
// ReportGenerator builds.
namespace RALBEREN.EvmeFen.Rendering
{
    /// <summary>
    /// The parts a report's file name is made of.
    /// </summary>
    public enum ReportFileNameFormat
    {
        SerialNumber_Date_Time,
        SerialNumber_Date_Time_PatientId,
        SerialNumber_Date_Time_ReportName
    }
}
