/*
 * Declares one member, GetLogInfo, which returns log information as a string.
 */
namespace Telranor.eNet.AppEventLogging
{
    public interface IControlEventLogInfo
    {
        string GetLogInfo();
    }
}
