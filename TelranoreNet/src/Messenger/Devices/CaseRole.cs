/*
 * Holds a case role as a numeric Id paired with its Name.
 */
namespace Telranor.eNet.Messenger.Devices
{
    public class CaseRole
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
