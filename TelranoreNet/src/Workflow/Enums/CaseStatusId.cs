/*
 * Lists case status ids with explicit values from Undefined at 0 through Closed at 3.
 */
namespace Telranor.eNet.Workflow.Enums
{
    public enum CaseStatusId
    {
        Undefined = 0, Opened = 1, Started = 2, Closed = 3
    }
}
