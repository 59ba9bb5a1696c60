// The missing application log of RALBEREN.EvmeFen.Utils.Log, with the members its callers use.
// Entries go to System.Diagnostics.Trace, where the text box trace listeners show them.
using System.Diagnostics;
using System.Globalization;

namespace RALBEREN.EvmeFen.Utils.Log
{
	public sealed class AppLog
	{
		private static readonly AppLog instance = new AppLog();

		private AppLog()
		{
		}

		public static AppLog Instance { get { return instance; } }

		/// <summary>
		/// Writes one entry: the format filled with the data.
		/// </summary>
		public void LogEntry( string format, object[] data )
		{
			Trace.WriteLine( string.Format( CultureInfo.CurrentCulture, format, data ) );
		}
	}
}
