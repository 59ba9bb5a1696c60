/*
 * Lists case direction values: Undefined is 0, Outgoing is 1 and Incoming is 2.
 */
namespace Telranor.eNet.Workflow.Database.Entities
{
    public enum CaseDirection
    {
        Undefined, Outgoing, Incoming
    }
}
