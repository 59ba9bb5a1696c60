/*
 * Lists channel scopes: device, facility, organization, broadcast and VoIP.
 */
namespace PubNubSdk
{
    public enum ChannelType
    {
        Device,
        Facility,
        Organization,
        Broadcast,
        Voip
    }
}
