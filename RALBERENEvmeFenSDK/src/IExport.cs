/*
 * Defines a file-to-file export that reports progress as a percent through ExportProgress and
 * takes a settable temp folder.
 */
namespace RALBEREN.EvmeFen.SDK
{
	//--------------------------------------------------------------------------
	public delegate void ExportProgressDelegate( int percent );

	//--------------------------------------------------------------------------
	public interface IExport
	{
		void Export( string source_file_path, string target_file_path );
		event ExportProgressDelegate ExportProgress;

		string TempFolder { get; set; }
	}

	//--------------------------------------------------------------------------
}
