/*
 * Lists priority values in rising order: Undefined 0, Low 1, Medium 2 and High 3.
 */
namespace Telranor.eNet.Workflow.Database.Entities
{
    public enum Priority
    {
        Undefined, Low, Medium, High
    }
}
