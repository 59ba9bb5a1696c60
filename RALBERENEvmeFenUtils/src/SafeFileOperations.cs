using System;
using System.IO;
using System.Globalization;

namespace RALBEREN.EvmeFen.Utils
{
	/// <summary>
	/// Provides a thread-safe way of reading and writing files.
	/// </summary>
	public static class SafeFileOperations
	{
		/// <summary>
		/// Starts as the system temp path; the setter only accepts a directory that passes
		/// VerifyPath.Directory.
		/// </summary>
		private static string defaultTempFolder = Path.GetTempPath();
		/// <summary>
		/// Gets or sets the current default temporary folder.
		/// If an empty setting is made, current environment temporary location is used.
		/// This is specified in TMP.
		/// 
		/// ArgumentNullException is thrown if the folder doesn't exist.
		/// </summary>
		public static string DefaultTempFolder
		{
			get
			{
				return defaultTempFolder;
			}
			set
			{
				defaultTempFolder = VerifyPath.Directory( value );
			}
		}

		/// <summary>
		/// Moves a file to the specified name and/or directory, doesn't verify extension!
		/// 
		/// Throws ArgumentException exception if the request is to simply change the extension.
		/// Use ChangeExtension instead.
		/// </summary>
		public static string SafeChangeExtension( string filePath, string targetExtension )
		{
			string sourceExtension = Path.GetExtension( filePath );
			if (sourceExtension != null &&
				string.Equals( sourceExtension, targetExtension, StringComparison.InvariantCultureIgnoreCase ))
			{
				throw new ArgumentException( "Only allowed to change .wav -> .ogg." );
			}

			string targetName		= Path.ChangeExtension( filePath, targetExtension );
			string targetDirectory	= Path.GetDirectoryName( filePath );
			// The file moved is a new empty temp file, not filePath, so the result is an empty
			// file with the new extension next to filePath.
			return SafeFileOperations.SafeMove( SafeFileOperations.GetTempFileName(), targetName, targetDirectory );
		}

		/// <summary>
		/// Moves a file to the specified name and/or directory.
		/// Returns the name of the file -- it will be different from targetName if a 
		/// file already exists with that name, in which case a guaranteed-unique name is given.
		/// 
		/// If targetName is missing, filePath's name is used.
		/// 
		/// If targetDirectory is missing, the file is changed in-place.
		/// If targetDirectory is null, an ArgumentNullException is thrown.
		/// </summary>
		public static string SafeMove( string filePath, string targetName, string targetDirectory )
		{
			if (targetName == null)
				throw new System.ArgumentNullException( "targetName" );
			if (targetDirectory == null)
				throw new System.ArgumentNullException( "targetDirectory" );
			VerifyPath.File( filePath, "filePath" );

			string	fileName		= SafeFileOperations.SafeCopy( filePath, targetName, targetDirectory );
			string	result;
			// If the copy did not produce a file, filePath is returned and the source is not
			// deleted.
			if (fileName.Length > 0 && File.Exists( fileName ))
			{
				if (fileName != filePath)
				{
					// The source is deleted only after the copy exists, so a failure never loses
					// both files.
					File.Delete( filePath );
					result = fileName;
				}
				else
				{
					// We got back the same name...?!  Shouldn't happen.
					result = filePath;
				}
			}
			else
			{
				// Perhaps the temp directory was deleted out from underneath us.
				result = filePath;
			}
			return result;
		}

		/// <summary>
		/// Copies a file to the specified name and/or directory.
		/// Returns the name of the file -- it will be different from targetName if a 
		/// file already exists with that name, in which case a guaranteed-unique name is given.
		/// 
		/// If targetName is missing, filePath's name is used.
		/// If targetDirectory is missing, the file is changed in-place.
		/// </summary>
		public static string SafeCopy( string filePath, string targetName, string targetDirectory )
		{
			if (targetName == null)		throw new System.ArgumentNullException( "targetName" );
			if (targetDirectory == null) throw new System.ArgumentNullException( "targetDirectory" );
			VerifyPath.File( filePath, "filePath" );

			// An empty target directory means copying beside the source file.
			if (targetDirectory == string.Empty)
				targetDirectory	= Path.GetDirectoryName( filePath );

			if (targetDirectory != string.Empty)
			{
				if (!Directory.Exists( targetDirectory ))
					Directory.CreateDirectory( targetDirectory );
			}

			string fileName		= Path.GetFileName( filePath );
			string targetFile	= string.IsNullOrEmpty( targetName ) ? fileName : targetName;
			string testFilename	= Path.GetFileNameWithoutExtension( targetFile );
			string ext			= Path.GetExtension( targetFile );

			int i				= 0;
			int exceptionCount	= 0;
			bool done			= false;

			string	targetPath;
			do
			{
				// The first try uses the plain name, then name(1), name(2) and so on, e.g.
				// clip.wav, clip(1).wav.
				string addon	= (i > 0) ? string.Format( CultureInfo.InvariantCulture, "({0})", i ) : string.Empty;
				++i;

				string combinedName = string.Format( CultureInfo.InvariantCulture, "{0}{1}{2}", testFilename, addon, ext );

				targetPath		= Path.Combine( targetDirectory, combinedName );
				if (!File.Exists( targetPath ))
				{
					try
					{
						File.Copy( filePath, targetPath );
						done = true;
					}
					catch (System.IO.IOException)
					{
						// Try it again... 10 times.
						++exceptionCount;
						// Existing names are skipped without limit; only IOExceptions from Copy
						// are counted, and the tenth is rethrown.
						if (exceptionCount >= 10)
							throw;
					}
				}
			} while (!done);

			return targetPath;
		}

		/// <summary>
		/// Creates a file using the supplied data and move/renames it somewhere specific.
		/// </summary>
		/// <param name="data"></param>
		/// <param name="targetFileName"></param>
		/// <returns></returns>
		public static string SafeSave( byte[] data, string targetFilename )
		{
			// With no directory given, the file is saved into the default temp folder.
			return SafeSave( data, targetFilename, defaultTempFolder );
		}

		/// <summary>
		/// Creates a file using the supplied data and move/renames it somewhere specific.
		/// </summary>
		/// <param name="data"></param>
		/// <param name="targetFileName"></param>
		/// <param name="targetDirectory"></param>
		/// <returns></returns>
		public static string SafeSave( byte[] data, string targetFilename, string targetDirectory )
		{
			if (data == null)			throw new System.ArgumentNullException( "data" );
			if (targetFilename == null) throw new System.ArgumentNullException( "targetFileName" );
			if (targetDirectory == null) throw new System.ArgumentNullException( "targetDirectory" );

			string tempPath	= SafeFileOperations.GetTempFileName();
			File.WriteAllBytes( tempPath, data );
			return SafeFileOperations.SafeMove( tempPath, targetFilename, targetDirectory );
		}

		public static string SafeCopyPartial( string file,
			string targetFilename,
			string targetDirectory,
			long dataStart,
			long dataLen )
		{
			if (string.IsNullOrWhiteSpace( file ))
			{
				throw new ArgumentNullException( "file", "File must not be null!" );
			}
			if (!File.Exists( file ))
			{
				throw new ArgumentNullException( "file", "File '" + file + "' does not exist!" );
			}
			if (targetFilename == null)
			{
				throw new System.ArgumentNullException( "targetFileName" );
			}
			if (targetDirectory == null)
			{
				throw new System.ArgumentNullException( "targetDirectory" );
			}

			string tempPath	= SafeFileOperations.GetTempFileName();
			using (FileStream outStream = File.OpenRead( file ))
			using (FileStream intStream = File.OpenWrite( tempPath ))
			{
				long bytesRemaining;
				int readData;

				byte[] buffer = new byte[1000];

				// The output starts at dataStart. The loop stops after dataLen bytes or at end of
				// file, whichever comes first.
				outStream.Seek( dataStart, SeekOrigin.Begin );

				long bytesCopied = dataStart;

				while ((bytesRemaining = (dataStart + dataLen) - bytesCopied) > 0 &&
					(readData = outStream.Read( buffer, 0, bytesRemaining > buffer.Length ? buffer.Length : (int)bytesRemaining )) > 0)
				{
					intStream.Write( buffer, 0, readData );
					bytesCopied += readData;
				}
			}
			return SafeFileOperations.SafeMove( tempPath, targetFilename, targetDirectory );
		}

		private static Random tempFolderRand = new Random();
		public static string CreateTempSubfolder()
		{
			return CreateTempSubfolder( defaultTempFolder );
		}

		public static string CreateTempSubfolder( string folder )
		{
			string result = string.Empty;
			bool success = false;
			int attemptCount = 0;
			// Gives up after 256 attempts and returns an empty string, so callers must check for
			// it.
			while (!success && attemptCount < 256)
			{
				string testName = Path.Combine( folder,
					string.Format( CultureInfo.InvariantCulture, "{0}{1}{2}",
						tempFolderRand.Next(),
						DateTime.Now.Ticks,
						attemptCount++ ) );

				if (!Directory.Exists( testName ))
				{
					try
					{
						Directory.CreateDirectory( testName );
						success = true;
						result = testName;
					}
					catch (Exception)
					{
						success = false;
					}
				}
			}
			return result;
		}

		public static string GetTempFileNameWithExtension( string extension )
		{
			return GetTempFileNameWithExtension( extension, defaultTempFolder );
		}

		public static string GetTempFileNameWithExtension( string extension, string folder )
		{
			string tempPath = GetTempFileName();
			// Returns the moved file's path, which may have a (n) suffix if the name is taken.
			return SafeMove( tempPath, Path.ChangeExtension( tempPath, extension ), folder );
		}

		/// <summary>
		/// Generates a temporary, but unique, filename in the standard Windows temporary path location.
		/// Created temporary file is zero-size, currently.
		/// </summary>
		/// <returns>Full directory+filename path.</returns>
		public static string GetTempFileName()
		{
			return GetTempFileName( defaultTempFolder );
		}

		/// <summary>
		/// Generates a temporary, but unique, filename in a specified temporary path location.
		/// Created temporary file is zero-size, currently.
		/// </summary>
		/// <param name="tempFolder"></param>
		/// <returns></returns>
		public static string GetTempFileName( string tempFolder )
		{
			// A null or empty folder falls back to the system temp path.
			if (string.IsNullOrEmpty( tempFolder ))
				tempFolder = Path.GetTempPath();

			if (!Directory.Exists( tempFolder ))
				Directory.CreateDirectory( tempFolder );

			// This is a bit clunky, but easier than the MoveFile save-in-place approach.
			VerifyPath.Directory( tempFolder, "tempFolder" );

			string result	= string.Empty;
			int i			= 0;

			bool success	= false;
			for (i = 0; !success && i < 256; ++i)
			{
				result	= Path.Combine( tempFolder,
					string.Format( CultureInfo.InvariantCulture, "{0}{1}{2}",
					tempFolderRand.Next(),
					DateTime.Now.Ticks,
					i ) );

				if (!File.Exists( result ))
				{
					try
					{
						// Creating the empty file reserves the name, so two callers cannot both
						// get it.
						using( FileStream fs = File.Create( result ) )
						{
							fs.Close();
						}
						success = true;
					}
					catch (Exception)
					{
						success = false;
					}
				}
			}

			// After 256 failures the last tried path is returned even though no file was created
			// there.
			return result;
		}

		/// <summary>
		/// Attempt to delete a file.  If it fails, ignore it.
		/// </summary>
		/// <param name="path"></param>
		public static void SilentDelete( string path )
		{
			// Failure of any kind is swallowed, including a null or empty path.
			try
			{
				File.Delete( path );
			}
			catch {}
		}
	}
}
