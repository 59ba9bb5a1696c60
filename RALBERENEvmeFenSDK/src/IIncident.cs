/*
 * Holds a case's incident details: run number, comment and case links can be edited, while the
 * defib date, time and identifier are read-only; all load from and save to a .zol path.
 */
namespace RALBEREN.EvmeFen.SDK
{
	//--------------------------------------------------------------------------
	public interface IIncident
	{
		void Load( string zolFilePath );	// *.zol file path
		void Save( string zolFilePath );	// *.zol file path

		string RunNumber { get; set; }
		string Date { get; }	// defib date
		string Time { get; }	// defib time
		string Comment { get; set; }
		string Identifier { get; }

		string[] CaseLinks { get; set; }

		string TempFolder { get; set; }
	}

	//--------------------------------------------------------------------------
}
