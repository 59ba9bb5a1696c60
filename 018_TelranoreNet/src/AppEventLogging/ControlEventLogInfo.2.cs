namespace Telranor.eNet.AppEventLogging
{
    /// <summary>
    /// NotRecognized is 0, so default(ControlEventType) reads as unrecognized.
    /// </summary>
    public enum ControlEventType
    {
        NotRecognized,
        Clicked,
        Checked,
        Unchecked,
        DoubleClicked
    }

    public interface IControlEventLogInfo
    {
        string GetLogInfo();
    }
}
