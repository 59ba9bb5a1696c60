/*
 * Names three choices for files already present: detect, delete or ignore them.
 */
namespace Telranor.eNet.Messenger.Forwarding
{
    public enum ExistingFilesAction
    {
        Detect,
        Delete,
        Ignore
    }
}
