namespace Telranor.eNet.Messenger
{
    /// <summary>
    /// What a folder monitor does with a new file: forward it to its destinations, or ask the
    /// user first.
    /// </summary>
    public enum FolderMonitorRoutingMode
    {
        AutoForward,
        Prompt
    }
}
