/*
 * Plain data holder pairing a numeric id with a name.
 */
namespace Telranor.eNet.Messenger.Devices
{
    public class CaseRole
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
