/*
 * Where video is being recorded; None is value 0 and therefore the default.
 */
namespace Telranor.eNet.midaTra
{
    public enum VideoRecordingType
    {
        None,
        Local,
        Remote,
        Cloud
    }
}
