/*
 * Pairs a Username with the DisplayName shown for it.
 */
namespace Telranor.eNet.Messenger.Devices
{
    public class Child
    {
        public string Username { get; set; }
        public string DisplayName { get; set; }
    }
}
