/*
 * Moves Ogg Vorbis audio into and out of text reports. For injection, the report is copied to a
 * temp file, and XParserUtilities finds where the audio belongs. The audio is then flattened with
 * silence prepended and written in as a quoted base64 string between the leading and trailing
 * report text. The zol variant extracts the embedded report with ZolParser, injects into it and
 * writes it back. SplitAudio does the reverse through VersatileXParser, and temp files are deleted
 * in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using RALBEREN.EvmeFen.Parser;
using RALBEREN.EvmeFen.Utils;

namespace RALBEREN.EvmeFen.SDK
{
	public static partial class XSeriesAudioInjector
	{
		/// <summary>
		/// The report may be a Stream or a string holding JSON or a path. The audio may be a
		/// Stream, a path or base64, and the output a path or a Stream.
		/// </summary>
		public static void InjectAudioIntoJsonFullDisclosureReport (this object inputJson, object inputOggVorbis, object output)
		{
			// Every temp path is recorded here so that the finally block can delete it.
			List<string> tempFiles = new List<string>();
			// Stays UTF-8 unless the report is read from a file, and is then passed to
			// AnalyzeAudioDetails.
			Encoding decodedWithEncoding = Encoding.UTF8;
			try
			{
				string tempPlainText = SafeFileOperations.GetTempFileNameWithExtension(TempFileExtensionSuffix);
				tempFiles.Add(tempPlainText);

				if (inputJson is Stream)
				{
					// The caller's stream is disposed once it has been copied.
					using (Stream jsonStream = (Stream)inputJson)
					using (FileStream plainTextWriter = File.OpenWrite(tempPlainText))
					{
						jsonStream.CopyTo(plainTextWriter);
					}
				}
				else if (inputJson is string)
				{
					// Could be json data, could be filename
					string data = (string)inputJson;

					// Text beginning with "{" is treated as JSON content, and anything else as a
					// file path.
					if (data.StartsWith("{")) // would guess that the first character will be { for a JSON data
					{
						File.WriteAllText(tempPlainText, data);
					}
					else
					{
						// Otherwise a filename; copy to temp
						using (var reader = new StreamReader(data, detectEncodingFromByteOrderMarks: true))
						{
							// One character is read because StreamReader only updates
							// CurrentEncoding after detecting a byte order mark during a read.
							reader.Read();
							decodedWithEncoding = reader.CurrentEncoding;
						}
						File.Copy(data, tempPlainText, overwrite: true);
					}
				}
				else
				{
					throw new ArgumentException(string.Format("A filename or Stream is required."), "inputJson");
				}
				long lengthLeader = -1;
				long[] lengthVoices = null;
				// Analyze the report to find where the audio belongs
				using (var ms = File.OpenRead(tempPlainText))
				{
					// Item1 is used below as the count of characters copied before the audio, and
					// Item2 is the list of voice lengths passed to FlattenAndPrependSilence.
					var audioDetails = XParserUtilities.AnalyzeAudioDetails(ms, decodedWithEncoding);
					lengthLeader = audioDetails.Item1;
					lengthVoices = audioDetails.Item2;

					if (lengthLeader < 0
						|| lengthVoices == null
						|| !lengthVoices.HasAnyElements())
					{
						throw new ArgumentException(
							"Could not determine length details of wav data", "inputOggVorbis");
					}
				}

				Stream audioInput;
				if (inputOggVorbis is Stream)
				{
					audioInput = (Stream)inputOggVorbis;
				}
				else if (inputOggVorbis is string)
				{
					// Could be a filename, could be base64 audio data
					string audioData = (string)inputOggVorbis;
					// An existing file path takes precedence over decoding the string as base64.
					if (File.Exists(audioData))
					{
						audioInput = File.OpenRead(audioData);
					}
					else
					{
						audioInput = new MemoryStream(Convert.FromBase64String(audioData));
					}
				}
				else
				{
					throw new ArgumentException(string.Format("A filename or Stream is required."), "inputOggVorbis");
				}

				string tempFlattenedAudio = SafeFileOperations.GetTempFileNameWithExtension(".ogg");
				tempFiles.Add(tempFlattenedAudio);
				using (FileStream flattenedWriter = File.OpenWrite(tempFlattenedAudio))
				{
					// The input audio is closed here, including a stream supplied by the caller.
					OggUtils.FlattenAndPrependSilence(audioInput, flattenedWriter, lengthVoices);
					audioInput.Close();
					flattenedWriter.Close();
				}

				// A string output is created or truncated, and a stream output is disposed at the
				// end. Any other value yields null and throws.
				using (Stream outputStream = output is string ? File.Open((string)output, FileMode.Create) : output as Stream)
				{
					if (outputStream == null)
					{
						throw new ArgumentException("An output filename or Stream is required.", "output");
					}

					using (var reader = new StreamReader(tempPlainText, detectEncodingFromByteOrderMarks: true))
					using (var writer = new StreamWriter(outputStream))
					{
						// Copy the report up to where the audio goes
						for (long index = 0; index < lengthLeader; index++)
						{
							// Copies lengthLeader characters one at a time, leaving the reader
							// positioned where the audio goes.
							int character = reader.Read();
							writer.Write((char)character);
						}

						var flattenedInfo = new FileInfo(tempFlattenedAudio);
						// The audio must have produced at least one byte, or the injection is
						// rejected.
						if (!flattenedInfo.Exists || flattenedInfo.Length < 1)
						{
							throw new ArgumentException("The converted audio is empty.", "inputOggVorbis");
						}

						using (FileStream audioReader = File.OpenRead(tempFlattenedAudio))
						{
							writer.Write("\"");
							// 3072 is a multiple of 3, so each full chunk encodes to exactly 4096
							// characters with no padding. Only the final chunk can pad, which lets
							// the pieces join into one valid base64 string.
							byte[] buffer = new byte[3072];
							int read;
							while ((read = audioReader.Read(buffer, 0, 3072)) > 0)
							{
								writer.Write(Convert.ToBase64String(buffer, 0, read));
							}
							writer.Write("\"");

							// Copy the rest of the report
							writer.Write(reader.ReadToEnd());
						}
					}
				}
			}
			finally
			{
				// Delete temporary files no matter what happens.
				tempFiles.ForEach(File.Delete);
			}
		}
		/// <summary>
		/// Modifies a .zol file by injecting the Ogg Vorbis audio from the given stream as the first multimedia
		/// data, before Ralberen r Series audio data (if any).
		/// </summary>
		/// <param name="filePath">
		/// The file path is the path to the .zol file.
		/// </param>
		/// <param name="inputOggVorbis">
		/// An input ogg vorbis stream to be inserted
		/// </param>
		public static void InjectAudioIntoZolFile (this string filePath, object inputOggVorbis)
		{
			List<string> tempFiles = new List<string>();
			try
			{
				// Try extracting the full disclosure ... 
				ZolParser zolParser = new ZolParser (filePath);
				int start = 0;
				int reportLength = 0;
				// Fills start and reportLength with the byte offset and length of the report
				// embedded in the zol file.
				zolParser.GetDefibData (ref start, ref reportLength);
				string temporaryJsonData = SafeFileOperations.GetTempFileNameWithExtension(TempFileExtensionSuffix);
				tempFiles.Add(temporaryJsonData);
				using (BinaryReader rpw = new BinaryReader (File.OpenRead (filePath)))
				using (FileStream jsonFileWriter = File.OpenWrite (temporaryJsonData))
				{
					// Copies exactly reportLength bytes starting at that offset into the temp
					// report.
					rpw.BaseStream.Seek (start, SeekOrigin.Begin);
					jsonFileWriter.Write (rpw.ReadBytes (reportLength), offset: 0, count: reportLength);
					rpw.Close ();
					jsonFileWriter.Close ();
				}
				string tempOutputZol = SafeFileOperations.GetTempFileNameWithExtension(TempFileExtensionSuffix);
				tempFiles.Add(tempOutputZol);
				// The result goes to a temp file, which AddDefibData then writes back into the zol
				// file.
				InjectAudioIntoJsonFullDisclosureReport (temporaryJsonData, inputOggVorbis, tempOutputZol);
				// Add the audio to the existing full disclosure
				zolParser.AddDefibData (tempOutputZol);
			}
			finally
			{
				// Delete temporary files no matter what happens.
				tempFiles.ForEach(File.Delete);
			}
		}

		public static void SplitAudio (string originalFile, string fullDisclosureFile, string audioFile)
		{
			// Only the two listed extensions are accepted, and the switch handles each of them.
			var extension = VerifyPath.Extension(originalFile, new[] { ZolExtension, TempFileExtensionSuffix }, null);

			var fullDisclosureInfo = new FileInfo(fullDisclosureFile);
			// The report output must share the input's extension, and the audio output must use
			// the Ogg Vorbis extension.
			if (fullDisclosureInfo.Extension != extension)
			{
				throw new ArgumentException("Output should match the type of the input. Original: " + fullDisclosureInfo.Extension + "; Output: " + extension + ".", fullDisclosureFile);
			}
			var audioInfo = new FileInfo(audioFile);
			if (audioInfo.Extension != OggVorbisExtension)
			{
				throw new ArgumentException("Output should be OGG Vorbis. Output was " + audioInfo.Extension + ".", audioFile);
			}

			// This starts as the original so that the plain-report case reads it directly and the
			// cleanup leaves it alone.
			string tempFileToConvert = originalFile;
			try
			{
				switch (extension)
				{
					case ZolExtension:
						// The report is extracted from the zol file and split into a temp report
						// plus the audio file. A new zol file is then written at
						// fullDisclosureFile, carrying the original Info and the report without
						// its audio.
						string temporaryZrsFile = SafeFileOperations.GetTempFileNameWithExtension(TempFileExtensionSuffix);
						try
						{
							ZolParser zol = new ZolParser(originalFile);
							byte[] zrs = zol.GetDefibData();
							tempFileToConvert = SafeFileOperations.GetTempFileNameWithExtension(TempFileExtensionSuffix);
							File.WriteAllBytes(tempFileToConvert, zrs);
							SplitAudioToFiles(tempFileToConvert, temporaryZrsFile, audioFile);
							new ZolParser(fullDisclosureFile) { Info = zol.Info }.AddDefibData(temporaryZrsFile);
						}
						finally
						{
							// The file is deleted only when it has been replaced by a temp copy.
							if (tempFileToConvert != originalFile)
							{
								SafeFileOperations.SilentDelete(tempFileToConvert);
							}
							SafeFileOperations.SilentDelete(temporaryZrsFile);
						}
						break;
					case TempFileExtensionSuffix:
						SplitAudioToFiles(tempFileToConvert, fullDisclosureFile, audioFile);
						break;
				}
			}
			finally
			{
				// Outputs left at zero length are removed.
				if (audioInfo.Length == 0)
				{
					SafeFileOperations.SilentDelete(audioFile);
				}
				if (fullDisclosureInfo.Length == 0)
				{
					SafeFileOperations.SilentDelete(fullDisclosureFile);
				}
			}
		}

		private static void SplitAudioToFiles(string originalFile, string fullDisclosureFile, string audioFile)
		{
			// The input is opened for reading and both outputs are created or overwritten. All
			// three streams are disposed after VersatileXParser.SplitAudio returns.
			using (var inStream = File.OpenRead(originalFile))
			using (var fullDisclosureStream = File.Create(fullDisclosureFile))
			using (var audioStream = File.Create(audioFile))
			{
				new VersatileXParser().SplitAudio(inStream, fullDisclosureStream, audioStream);
			}
		}
	}
}
