/*
 * Enums that choose a contact menu action and classify a contact entry's address kind.
 */
namespace Telranor.eNet.midaTra
{
	public enum ContactMenuType
	{
		Call,
		Conference
	}
	
	public enum EntryType
	{
		PhoneNumber,
		EmailAddress,
		SipAddress
	}
}
