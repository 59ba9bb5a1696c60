using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using RALBEREN.EvmeFen.Utils;
using RALBEREN.EvmeFen.Resource;
using RALBEREN.EvmeFen.License;
using RALBEREN.EvmeFen.SDK;

namespace RALBEREN.EvmeFen.Transfer
{
	/// <summary>
	/// COM exposed UsbTransfer class.
	/// To support ProgressHandler callback design in script, define UsbTransfer events editor.
	/// ITransferEvents defines an event handler used in UsbTransfer class.
	/// </summary>
	[Guid("80721BAA-156E-47c0-8A2A-20516B1AAA18")]
	[ProgId("RALBEREN.EvmeFen.Transfer.UsbTransfer")]
	[ComSourceInterfaces(typeof(ITransferEvents))]
	public class UsbTransfer : IUsbTransfer
	{
		/// <summary>
		/// Every instance validates the license first, so construction fails before any transfer or
		/// erase method can be reached.
		/// </summary>
		public UsbTransfer()
		{
			var license = new RALBEREN.EvmeFen.License.License();
			license.ValidateLicense();
		}

		public void Erase(string drive)
		{
			if (drive == null)
			{
				throw new ArgumentNullException(StringLookup.gc(-2137525531));
			}

			try
			{
				// Deletion stops at the first file that fails; files already deleted stay deleted.
				ListFilesInUSBRoot(drive).ForEach(File.Delete);
				return;
			}
			catch (Exception e)
			{
				throw new Exception(string.Format(Resources.ErrorDuringEraseX, e.Message));
			}
		}

		public event ProgressHandler Progress;
		/// <summary>
		/// Copies qualifying files from the drive root into folder and returns the destination
		/// paths, or null when cancelled. Progress runs 25 after listing, then up to 100 across the
		/// files.
		/// </summary>
		public string[] Read(string drive, string folder)
		{
			VerifyPath.Directory(drive, StringLookup.gc(-2137525543));
			VerifyPath.Directory(folder, StringLookup.gc(-2137525587));
			var tempList = new List<string>();
			try
			{
				// reset cancel flag
				_cancelRead = false;
				// tally files to determine progress increments
				var packedReportProgressFolders = ListFilesInUSBRoot(drive, ref tempList);
				var filesToRead = new List<string>();
				Progress?.Invoke(25);
				// Number of files to process
				int packedReportCount = packedReportProgressFolders.Count;
				int index;
				for (index = 0; index < packedReportCount && !_cancelRead; index++)
				{
					var foundFilename = packedReportProgressFolders[index];
					// Some sanity checks
					if (!string.IsNullOrEmpty(foundFilename) && File.Exists(foundFilename))
					{
						// Is this audio file?
						if (Path.GetExtension(foundFilename).ToLower() == StringLookup.gc(-2137525584))
						{
							// Should have a corresponding json report
							var correspondingJsonReport = Path.ChangeExtension(foundFilename, StringLookup.gc(-2137525628));
							// A recording with a matching report is merged into a temp file and
							// moved into place; without a report it is copied unchanged.
							if (File.Exists(correspondingJsonReport))
							{
								string tempFile = SafeFileOperations.GetTempFileNameWithExtension(StringLookup.gc(-2137525584));
								tempList.Add(tempFile);

								using (var tempFileStream = File.OpenWrite(tempFile))
								{
									// Write to temporary file and then move for atomic operation
									XSeriesAudioInjector.InjectAudioIntoJsonFullDisclosureReport(correspondingJsonReport, foundFilename, tempFileStream);
									// Closing here flushes the merged output before the move below
									// reads the file.
									tempFileStream.Close();  // don't want to wait until garbage collector collects the object
								}
								string original = Path.GetFileName(foundFilename);
								filesToRead.Add(SafeFileOperations.SafeMove(tempFile, original, folder));
							}
							else
							{
								string destinationFile = SafeFileOperations.SafeCopy(foundFilename, string.Empty, folder);
								filesToRead.Add(destinationFile);
							}
						}
						else
						{
							string destinationFile = SafeFileOperations.SafeCopy(foundFilename, string.Empty, folder);
							filesToRead.Add(destinationFile);
						}
					}
					// Progress scales the remaining 75 points over the file count; with 4 files it
					// reports 43, 62, 81 and 100. The loop only runs when the count is above zero,
					// so there is no division by zero.
					Progress?.Invoke((int)(25 + 75 * (double)(index + 1) / packedReportCount));
				}
				// did we cancel?
				if (_cancelRead)
				{
					// cleanup after ourselves - remove any files that may have been created
					filesToRead.ForEach(File.Delete);
					// reset progress
					Progress?.Invoke(0);
					return null;
				}
				Progress?.Invoke(100); // this will terminate the progress bar at 100%
				return filesToRead.ToArray();
			}
			catch (Exception e)
			{
				// Any failure, including a failed cancel cleanup, is rethrown with only the inner
				// message, so the original exception type is not kept.
				throw new Exception(string.Format(Resources.ErrorDuringTransferX, e.Message));
			}
			finally
			{
				// Temp files are always removed, whether the read succeeds, is cancelled or
				// throws.
				tempList.ForEach(File.Delete);
			}
		}

		/// <summary>
		/// Only sets a flag that Read polls, so it is meant to be called while Read is running,
		/// such as from a Progress handler.
		/// </summary>
		public void CancelRead()
		{
			_cancelRead = true;
		}

		bool _cancelRead;
		/// <summary>
		/// Lists non-empty files in the drive root only, with no subfolders, across four patterns.
		/// Union drops paths matched by more than one pattern.
		/// </summary>
		private static List<string> ListFilesInUSBRoot(string root)
		{
			var dir = new DirectoryInfo(root);
			var res1 = dir.GetFiles(StringLookup.gc(-2137525526)).Where(file => file.Length > 0).Select(file => file.FullName);
			var res2 = dir.GetFiles(StringLookup.gc(-2137525506)).Where(file => file.Length > 0).Select(file => file.FullName);
			var res3 = dir.GetFiles(StringLookup.gc(-2137525566)).Where(file => file.Length > 0).Select(file => file.FullName).ToList();
			var res4 = dir.GetFiles(StringLookup.gc(-2137525547)).Where(file => file.Length > 0).Select(file => file.FullName).ToList();
			return res1.Union(res2).Union(res3).Union(res4).ToList();
		}

		/// <summary>
		/// Read's listing uses only three of the four patterns, so it can find fewer files than
		/// Erase removes.
		/// </summary>
		private static List<string> ListFilesInUSBRoot(string root, ref List<string> temp)
		{
			var dir = new DirectoryInfo(root);
			var res1 = dir.GetFiles(StringLookup.gc(-2137525526)).Where(file => file.Length > 0).Select(file => file.FullName);
			var res2 = dir.GetFiles(StringLookup.gc(-2137525506)).Where(file => file.Length > 0).Select(file => file.FullName);
			var res3 = dir.GetFiles(StringLookup.gc(-2137525566)).Where(file => file.Length > 0).Select(file => file.FullName);
			return res1.Union(res2).Union(res3).ToList();
		}
	}
}
