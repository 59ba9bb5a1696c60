using System;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;
using RALBEREN.EvmeFen.Utils;
using RALBEREN.EvmeFen.Parser;
using RALBEREN.EvmeFen.License;

namespace RALBEREN.EvmeFen.SDK
{
	/// <summary>
	/// Reads and rewrites a .zol file laid out as: 4-byte defib length, defib bytes, 4-byte info
	/// length, info bytes, then a trailing EvmeFen record that runs to end of file.
	/// </summary>
	[ComVisible(false)]
	public class ZolParser
	{
		#region Private member

		readonly string _filePath;
		readonly string _tempFolder;
		#endregion

		#region Constructor and destructor

		/// <summary>
		/// ZolParser constructor
		/// </summary>
		/// <param name="filePath">Input *.zol file path</param>
		public ZolParser( string filePath )
		{
			VerifyPath.ParentDirectory( filePath, "Zol file path" );

			_filePath = filePath;

			// Without an explicit temp folder, the system temp path holds the saved trailing
			// record while the front sections are rewritten.
			_tempFolder = VerifyPath.Directory( Path.GetTempPath(), null );

			// Both constructors refuse to build a parser until the license check has run.
			var license = new License.License();
			license.ValidateLicense();
		}

		/// <summary>
		/// ZolParser constructor
		/// </summary>
		/// <param name="filePath">Input *.zol file path</param>
		/// <param name="tempFolder">Temp folder path</param>
		public ZolParser( string filePath, string tempFolder )
		{
			VerifyPath.ParentDirectory( filePath, "Zol file path" );

			_filePath = filePath;

			_tempFolder = VerifyPath.Directory( tempFolder, "Temp folder" );

			var license = new License.License();
			license.ValidateLicense();
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Replaces the defib section. The info text and trailing record are read first because
		/// writing new defib bytes can overwrite them; both are then written back behind the new
		/// data.
		/// </summary>
		public void AddDefibData( string dataPath )
		{
			VerifyPath.File( dataPath, "Data path" );

			var tempPath = EvmeFenTempFolderFilePath();

			try
			{
				var info = Info;
				using ( var file = FileStreamZol() )
				{
					using ( var data = System.IO.File.Open( dataPath, FileMode.Open, FileAccess.Read ) )
					{
						// Files of 2 GB or more overflow this cast, since the length prefix is a
						// 32-bit int.
						var length = (int)data.Length;

						// The length prefix is little-endian on usual platforms, matching the
						// BitConverter reads elsewhere in this class.
						file.Write( BitConverter.GetBytes( length ), 0, 4 );

						var buffer = new byte[1024];

						while ( length > 0 )
						{
							var nRead = ( length > 1024 ) ? 1024 : length;

							data.Read( buffer, 0, nRead );
							file.Write( buffer, 0, nRead );

							length -= nRead;
						}
					}

					file.Write( BitConverter.GetBytes( 0 ), 0, 4 );
					file.SetLength( file.Position );

					file.Close();
				}

				// Setting Info writes the info section right after the new defib data and
				// truncates the file there, so the trailing record must be restored afterwards.
				Info = info;

				EvmeFenTempFolderFilePath( tempPath );
			}
			finally
			{
				if ( System.IO.File.Exists( tempPath ) )
					System.IO.File.Delete( tempPath );
			}
		}

		/// <summary>
		/// Only reports where the defib bytes sit: they always start at offset 4, after the length
		/// prefix. The file is not read any further.
		/// </summary>
		public void GetDefibData( ref int start, ref int length )
		{
			start = 4;

			using ( var file = FileStreamZol() )
			{
				var readFile = new BinaryReader( file );

				length = readFile.ReadInt32();
			}
		}

		public byte[] GetDefibData()
		{
			using ( var file = FileStreamZol() )
			{
				var readFile = new BinaryReader( file );

				var length = readFile.ReadInt32();

				// A negative or oversized prefix from a damaged file is rejected before any bytes
				// are read.
				if ( ( length < 0 ) || ( length > file.Length - file.Position ) )
					throw new InvalidDataException( "Invalid defib data length" );

				return readFile.ReadBytes( length );
			}
		}

		/// <summary>
		/// Writes a copy of this case file, its trailing record included, to destPath, which the
		/// caller then opens with a parser of its own.
		/// </summary>
		public void SwitchDatabase( string destPath )
		{
			VerifyPath.ParentDirectory( destPath, "destPath" );

			CopyOldEvmeFenFile( destPath );
		}

		public string Info
		{
			get
			{
				using ( var file = FileStreamZol() )
				{
					//
					// Get defib file
					//
					var lengthBytes = new byte[4];

					//
					// Read defib data length
					//
					if ( file.Read( lengthBytes, 0, 4 ) == 4 )
					{
						var defibFileLength = BitConverter.ToInt32( lengthBytes, 0 );
						// A zero or negative defib length skips nothing, so the info length is
						// read straight after the prefix.
						if ( defibFileLength > 0 )
							file.Seek( defibFileLength, SeekOrigin.Current );
					}

					//
					// Read info data length
					//
					if ( file.Read( lengthBytes, 0, 4 ) == 4 )
					{
						var infoFileLength = BitConverter.ToInt32( lengthBytes, 0 );

						// A damaged info length throws instead of allocating a huge buffer.
						if ( ( infoFileLength < 0 ) || ( infoFileLength > file.Length - file.Position ) )
							throw new InvalidDataException( "Invalid info data length" );

						//
						// Read info data into a byte array
						// this is done in order to close the file before converting the bytes to a string
						//
						var infoBytes = new byte[infoFileLength];
						file.Read( infoBytes, 0, infoBytes.Length );

						file.Close();

						// Text written by the setter starts with FF FE and is decoded as UTF-16.
						// Text without that marker is decoded as ASCII. For example, "AB" is
						// stored as FF FE 41 00 42 00 with a length of 6.
						if ( ( infoBytes.Length >= 2 ) && ( infoBytes[0] == 0xFF ) && ( infoBytes[1] == 0xFE ) )
							return Encoding.Unicode.GetString( infoBytes, 2, infoBytes.Length - 2 );
						else
							return Encoding.ASCII.GetString( infoBytes, 0, infoBytes.Length );
					}
				}

				// Returned when the file is too short to hold an info length.
				return String.Empty;
			}

			set
			{
				//
				// Validate input
				//
				if ( value == null )
					throw new ArgumentNullException();

				//
				// Write zol file to a new temp file
				//
				var tempPath = EvmeFenTempFolderFilePath();

				// The trailing record is copied out before the info section is rewritten, because
				// new text of a different length would shift or overwrite it.
				try
				{
					using ( var file = FileStreamZol() )
					{
						//
						// Get defib file length
						//
						var lengthBytes = new byte[4];

						//
						// Read defib file length
						// If there is no defib data, write a 0 defib length
						//
						if ( file.Read( lengthBytes, 0, 4 ) == 4 )
						{
							var defibFileLength = BitConverter.ToInt32( lengthBytes, 0 );
							if ( defibFileLength > 0 )
								file.Seek( defibFileLength, SeekOrigin.Current );
						}
						else
							file.Write( BitConverter.GetBytes( 0 ), 0, 4 );

						var bytes = Encoding.Unicode.GetBytes( value );
						// The +2 counts the FF FE marker written ahead of the text bytes.
						file.Write( BitConverter.GetBytes( bytes.Length + 2 ), 0, 4 );

						var identifier = new byte[] { 0xFF, 0xFE };
						file.Write( identifier, 0, 2 );
						file.Write( bytes, 0, bytes.Length );

						// Truncating here drops any old info bytes beyond the new end. The
						// trailing record is then appended back.
						file.SetLength( file.Position );

						file.Close();

						EvmeFenTempFolderFilePath( tempPath );

						return;
					}
				}
				finally
				{
					if ( System.IO.File.Exists( tempPath ) )
						System.IO.File.Delete( tempPath );
				}
			}
		}

		#endregion

		#region Private

		/// <summary>
		/// Copies everything after the info section into a new temp file and returns its path.
		/// Returns an empty string when there is no trailing record.
		/// </summary>
		string EvmeFenTempFolderFilePath()
		{
			var ret = String.Empty;

			using ( var file = FileStreamZol() )
			{
				//
				// Seek past defib data
				//
				var lengthBytes = new byte[4];
				file.Read( lengthBytes, 0, 4 );
				// Lengths are not validated here, unlike in Info and GetDefibData.
				file.Seek( BitConverter.ToInt32( lengthBytes, 0 ), SeekOrigin.Current );

				//
				// Seek past info data
				//
				file.Read( lengthBytes, 0, 4 );
				file.Seek( BitConverter.ToInt32( lengthBytes, 0 ), SeekOrigin.Current );

				var fileLength = file.Length;

				if ( file.Position < fileLength )
				{
					//
					// Copy olde EvmeFen record to file
					//
					ret = SafeFileOperations.GetTempFileName( _tempFolder );
					using ( var tempFile = new FileStream( ret, FileMode.Create, FileAccess.Write ) )
					{
						var position = file.Position;
						var buffer = new byte[1024];

						while ( position < fileLength )
						{
							var nRead = (int)( fileLength - position );
							nRead = ( nRead > 1024 ) ? 1024 : nRead;

							file.Read( buffer, 0, nRead );
							tempFile.Write( buffer, 0, nRead );

							position += nRead;
						}

						tempFile.Close();
					}
				}

				file.Close();
			}

			return ret;
		}

		/// <summary>
		/// Appends the saved trailing record after the info section, deletes the temp file, and
		/// truncates to the new end. An empty path means there was nothing to restore.
		/// </summary>
		void EvmeFenTempFolderFilePath( string tempPath )
		{
			//
			// See if there was an existing EvmeFen record
			//
			if ( string.IsNullOrEmpty( tempPath ) )
				return;

			VerifyPath.File( tempPath, "Temp path" );

			using ( var file = FileStreamZol() )
			{
				//
				// Seek past defib data
				//
				var lengthBytes = new byte[4];
				file.Read( lengthBytes, 0, 4 );
				file.Seek( BitConverter.ToInt32( lengthBytes, 0 ), SeekOrigin.Current );

				//
				// Seek past info data
				//
				file.Read( lengthBytes, 0, 4 );
				file.Seek( BitConverter.ToInt32( lengthBytes, 0 ), SeekOrigin.Current );

				//
				// Copy temp EvmeFen record into zol file
				//
				using ( var tempFile = new FileStream( tempPath, FileMode.Open, FileAccess.Read ) )
				{
					var length = tempFile.Length;
					var position = tempFile.Position;
					var buffer = new byte[1024];

					while ( position < length )
					{
						var nRead = (int)( length - position );
						nRead = ( nRead > 1024 ) ? 1024 : nRead;

						tempFile.Read( buffer, 0, nRead );
						file.Write( buffer, 0, nRead );

						position += nRead;
					}

					tempFile.Close();
				}

				System.IO.File.Delete( tempPath );

				// Cuts off any stale bytes left when the restored tail is shorter than the old
				// file remainder.
				file.SetLength( file.Position );

				file.Close();
			}
		}

		/// <summary>
		/// Opens the .zol file for reading and writing. A missing file is created with two zero
		/// length prefixes, so readers always find a valid empty layout.
		/// </summary>
		FileStream FileStreamZol()
		{
			if ( System.IO.File.Exists( _filePath ) )
				return System.IO.File.Open( _filePath, FileMode.Open, FileAccess.ReadWrite );
			else
			{
				var file = System.IO.File.Open( _filePath, FileMode.Create, FileAccess.ReadWrite );

				var lengthBytes = new byte[4];

				file.Write( lengthBytes, 0, lengthBytes.Length );	// defib length
				file.Write( lengthBytes, 0, lengthBytes.Length );	// info length

				file.Seek( 0, SeekOrigin.Begin );

				return file;
			}
		}

		/// <summary>
		/// Takes a byte-for-byte copy of the whole file, trailing record included.
		/// </summary>
		internal void CopyOldEvmeFenFile( string destPath )
		{
			//
			// Copy zol file to dest path
			//
			System.IO.File.WriteAllBytes( destPath, System.IO.File.ReadAllBytes( _filePath ) );
		}
		#endregion
	}
}
