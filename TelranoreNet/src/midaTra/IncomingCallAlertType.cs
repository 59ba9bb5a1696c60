/*
 * Kinds of incoming call alert: a plain call, a conference, or a join request.
 */
namespace Telranor.eNet.midaTra
{
	public enum IncomingCallAlertType
	{
		Incoming,
		Conference,
		Join
	};
}
