/*
 * Holds the user, device and live-streaming settings for one session, each starting at its own
 * Null object; comparing against the shared Null account gives IsLoggedIn.
 */
namespace Telranor.eNet.Authorization
{
	public class Account
	{
		public static readonly Account Null = new NullAccount();

		public Windows.User User { get; set; }
		public Messenger.Device Device { get; set; }
		public Messenger.Devices.LiveStreamingSettings LiveStreamingSettings { get; set; }

		public bool IsLoggedIn => this != Null;

		public Account()
		{
			User = Windows.User.Null;
			Device = Messenger.Device.Null;
			LiveStreamingSettings = Messenger.Devices.LiveStreamingSettings.Null;
		}

		private sealed class NullAccount : Account
		{
			public NullAccount()
			{
			}
		}
	}
}
