/*
 * Lists the recording modes None, Local, Remote and Cloud, where None is 0.
 */
namespace Telranor.eNet.Video.Settings
{
    public enum VideoRecordingType
    {
        None, Local, Remote, Cloud
    }
}
