/*
 * Plain name-and-address pair kept in the SIP settings file.
 */
namespace Telranor.eNet.Video.Settings
{
    public class SipContact
    {
        public string DisplayName { get; set; }
        public string SipAddress { get; set; }

        public SipContact()
        {
        }
    }
}
