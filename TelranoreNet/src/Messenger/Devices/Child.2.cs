/*
 * Plain data holder with a username and a display name.
 */
namespace Telranor.eNet.Messenger.Devices
{
    public class Child
    {
        public string Username { get; set; }
        public string DisplayName { get; set; }
    }
}
