/*
 * Direction of a call; Undefined is value 0, so it is the default.
 */
namespace Telranor.eNet.midaTra.History
{
    public enum CallDirection
    {
        Undefined,
        Incoming,
        Outgoing
    }
}
