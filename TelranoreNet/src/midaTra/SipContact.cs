/*
 * Display name and SIP address pair for one configured SIP contact.
 */
namespace Telranor.eNet.midaTra {
    public class SipContact {
        public string DisplayName { get; set; }
        public string SipAddress { get; set; }
    }
}
