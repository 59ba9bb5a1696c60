using System;

namespace eNetCommLib
{
	/// <summary>
	/// Exception class use to throw exceptions during the settings load and manipulation process.
	/// </summary>
	public class eNetSettingsException : Exception
	{
		/// <summary>
		/// Standard exception constructor.
		/// </summary>
		public eNetSettingsException() :
			base("An eNetSettingsException was thrown")
		{ }

		/// <summary>
		/// Standard exception constructor.
		/// </summary>
		/// <param name="msg">A message</param>
		public eNetSettingsException(string msg) :
			base(msg)
		{ }

		/// <summary>
		/// Standard exception constructor.
		/// </summary>
		/// <param name="msg">A message</param>
		/// <param name="exc">An exception</param>
		public eNetSettingsException(string msg, Exception exc) :
			base(msg, exc)
		{ }
	}
}
