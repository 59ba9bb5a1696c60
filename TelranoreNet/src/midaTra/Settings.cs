/*
 * Holds the video bridge's start-up flags as plain settable booleans, with no validation and no
 * change notification.
 */
using System.Runtime.CompilerServices;
using Telranor.Annotations;
using Telranor.Progress;

namespace Telranor.eNet.midaTra
{
	/// <summary>
	/// Video bridge settings
	/// </summary>
	public class Settings
	{
		#region Start-Up Arguments

		public bool IsEnabled {get; set;}

		public bool IsCallHistoryEnabled {get; set;}

		public bool EnableMrxDemoMode {get; set;}

		#endregion
	}
}
