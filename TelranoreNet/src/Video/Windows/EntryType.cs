/*
 * Holds two enums: entry kinds for phone, email and SIP addresses, and alert kinds for incoming
 * calls.
 */
namespace Telranor.eNet.Video.Windows
{
    public enum EntryType
    {
        PhoneNumber, EmailAddress, SipAddress
    }

    public enum IncomingCallAlertType
    {
        Incoming, Conference, Join
    }
}
