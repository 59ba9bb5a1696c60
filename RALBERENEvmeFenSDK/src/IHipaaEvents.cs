/*
 * Models the list of user-action records kept with a case, each with an optional type, a time, a
 * user name and free-text details, loaded from and saved to a .zol path.
 */
using System;

namespace RALBEREN.EvmeFen.SDK
{
	//--------------------------------------------------------------------------
	public enum EnumHipaaEventType
	{
		UserViewedCase,
		UserExportedCaseToLocation,
		UserEnteredNote,
		UserExportedToNRCPRForValidation,
		UserAdjustedPowerOnTime,
		UserPrintedReport
	}

	//--------------------------------------------------------------------------
	public interface IHipaaEvent
	{
		/// <summary>
		/// Nullable, so a record may carry no known type.
		/// </summary>
		EnumHipaaEventType? EventType { get; set; }
		DateTime DateTime { get; set; }
		string Username { get; set; }
		string Details { get; set; }
	}
	//--------------------------------------------------------------------------

	public interface IHipaaEvents
	{
		void Load( string zolFilePath );	// *.zol file path
		void Save( string zolFilePath );	// *.zol file path

		string TempFolder { get; set; }

		/// <summary>
		/// Items has no setter; new records go through the Add methods, one per event type, each
		/// taking the time and user name first, then any type-specific text.
		/// </summary>
		IHipaaEvent[] Items { get; }

		void AddUserViewedCaseHipaaEvent( DateTime dateTime, string userName );
		void AddUserExportedCaseToLocationHipaaEvent( DateTime dateTime, string userName, string locationOfExport );
		void AddUserEnteredNoteHipaaEvent( DateTime dateTime, string userName, string textOfUserNote );
		void AddUserExportedToNRCPRForValidationHipaaEvent( DateTime dateTime, string userName );
		void AddUserAdjustedPowerOnTimeHipaaEvent( DateTime dateTime, string userName, string oldPowerOnTimeValue, string newPowerOnTimeValue );
		void AddUserPrintedReportHipaaEvent( DateTime dateTime, string userName, string reportName );
	}
	//--------------------------------------------------------------------------
}
