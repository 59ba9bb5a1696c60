/*
 * Declares adding and removing status entries by Status.Ids, with optional text.
 */
namespace Telranor.eNet
{
    public interface IStatusManager
    {
        void AddStatus(Status.Ids statusId);
        void AddStatus(Status.Ids statusId, string statusText);
        void RemoveStatus(Status.Ids id);
    }
}
