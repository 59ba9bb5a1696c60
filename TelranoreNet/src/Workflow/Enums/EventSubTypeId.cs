/*
 * Every event subtype id has an explicit value, from Undefined at 1 to Leave at 24. Reordering or
 * inserting members therefore doesn't change existing values.
 */
namespace Telranor.eNet.Workflow.Enums
{
    public enum EventSubTypeId
    {
        Undefined = 1, Add = 2, Remove = 3, Set = 4, Clear = 5, Click = 6,
        Press = 7, Release = 8, Start = 9, Stop = 10, Pause = 11, Resume = 12,
        Upload = 13, Send = 14, Open = 15, Close = 16, AddLabel = 17, UpdateLabel = 18, RemoveLabel = 19,
        Request = 20, Acknowledge = 21, AcknowledgeTimeout = 22,
        Join = 23, Leave = 24
    }
}
