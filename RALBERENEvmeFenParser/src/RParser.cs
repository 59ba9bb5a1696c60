/*
 * Decodes a binary recording made of blocks that each begin with an id byte from DataBlock, mostly
 * followed by a size byte and a 4-byte millisecond tick, into events, vitals, waveform samples and
 * unit configuration. Parse drives the work: when ECG is requested it first runs PreparseEcgStatus
 * to collect ECG status timelines, then walks every block through a switch that hands it to a
 * Parse* handler, which consumes its payload, updates the shared FileParseInfo and returns the
 * bytes it used. FileParseInfo carries the running elapsed time, alarm, lead and sync state and
 * the output lists between handlers, so the order of blocks in the file decides what each handler
 * sees. ImageToFiles reuses the same block walking to cut a card image into separate case files at
 * power-on blocks that restart the time base. After the main pass, CPR samples and ECG go through
 * a filter and the results are copied into ParseResults.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using RALBEREN.EvmeFen.Utilities.PostProcessing;
using RALBEREN.EvmeFen.Utils;
using RALBEREN.EvmeFen.Resource;
using Resources = RALBEREN.EvmeFen.Resource.Resources;

namespace RALBEREN.EvmeFen.Parser
{
	/// <summary>
	/// The fixed GUID identifies the class to COM clients, and ComSourceInterfaces exposes
	/// IDefibParserEvents as its COM event interface.
	/// </summary>
	[Guid("B0B1BC73-1C51-43e5-930B-1BC43588CD4B"), ComSourceInterfaces(typeof (IDefibParserEvents))]
	public class RParser : ParserExtended, IAnonymize, IDefibParser, IDefibParserExtended
	{
		#region Data Block IDs

		/// <summary>
		/// Id byte that opens each block in the recording. Parse's switch and SkipDataBlock compare
		/// the raw byte against these values, so changing a number changes which handler a block
		/// reaches. Ids without a member, such as 3 or 19, fall through to SkipDataBlock, and
		/// casting such an id to DataBlock for diagnostics just yields an unnamed value.
		/// </summary>
		private enum DataBlock
		{
			Header = 1,
			Waveform = 2,
			Shock = 4,
			AnalysisStart = 5,
			AnalysisResult = 6,
			RecorderState = 7,
			CodeMarker = 8,
			AlarmHeartRate = 9,
			AlarmPulseRate = 10,
			AlarmSpo2 = 11,
			PacerOn = 12,
			PowerOn = 13,
			HeartRate = 14,
			EcgCableId = 15,
			EcgLeadSelection = 16,
			EcgSizeSelection = 17,
			EcgStatus = 18,
			AlarmSettingsHeartRate = 20,
			SystemMode = 21,
			Electrode = 22,
			AsyncPace = 23,
			PaceCurrent = 24,
			PaceRate = 25,
			DefibState = 26,
			DefibSync = 27,
			Impedance = 30,
			Timestamp = 31,
			AlarmButtonStatus = 32,
			AlarmSettingsSpo2 = 33,
			SettingsSpo2 = 34,
			Spo2 = 35,
			CprPuckData = 36,
			CprCompression = 37,
			CprPeriod = 39,
			UnitConfiguration = 40,
			UnitInformationData = 41,
			PulseRate = 42,
			PowerStatus = 43,
			DebugData = 44,
			CprAssistanceVoicePromptState = 45,
			RescueState = 46,
			AlarmSettingsRespirationRate = 47,
			AlarmRespirationRate = 48,
			RespirationRate = 49,
			AlarmSettingsEtco2 = 50,
			AlarmEtco2 = 51,
			Etco2 = 52,
			Etco2Compensation = 53,
			AlarmSettingsNibp = 54,
			NibpMode = 55,
			Nibp = 56,
			NibpStatStart = 57,
			NibpStatEnd = 58,
			AlarmNibp = 59,
			Etco2Configuration = 60,
			NibpConfiguration = 61,
			Etco2Averaging = 62,
			ReportId = 63,
			ExtendedCprCompressions = 64,
			DefibDisarm = 65,
			/// <summary>
			/// Also listed among the sync bytes in SkipDataBlock, so this id triggers
			/// resynchronisation instead of a size-based skip.
			/// </summary>
			Sync = 85, //0x55
			/// <summary>
			/// SkipDataBlock treats 0x56 as a block with only a size byte and no timestamp, and
			/// seeks past that many bytes.
			/// </summary>
			TimeSync = 86 //0x56
		}
		
		#endregion

		#region Constructors
		
		/// <summary>
		/// Model feeds SetDefaultConfig, which copies it into the config built at the start of
		/// every Parse call.
		/// </summary>
		public RParser()
		{
			Model = DefibType.RSeries;
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Splits a card image into case files, one per recording session, and returns their final
		/// paths. A new session starts at any power-on block after the first whose ParsePowerOn
		/// call reports a time sync; because PowerOnFound is already set by then, only cold starts
		/// (type 0) qualify. Each output file is the first 28 bytes of the image followed by the
		/// bytes of one session, so every file begins with the same header block.
		/// </summary>
		public string[] ImageToFiles(string crdPath, string directory)
		{
			VerifyPath.Directory(directory, "directory");
			VerifyPath.File(crdPath, "crdPath");

			// Cleared first so a cancel left over from an earlier call does not stop this one at
			// once; the loop and WriteCaseFile check it between steps.
			Cancelled = false;
			const int headerLength = 28;

			List<string> fileNames = new List<string>();

			try
			{
				using (FileStream fileStream = File.Open(crdPath, FileMode.Open, FileAccess.Read))
				using (BinaryReader binaryReader = new BinaryReader(fileStream))
				{
					IDefibConfig defibConfig = new DefibConfig();
					FileParseInfo fileInfo = new FileParseInfo();
					string patientId = GetPatientIdFromFileName(crdPath);
					// The raw header bytes are kept to be written again at the top of every case
					// file; the seek back lets FindDataBlock parse those same bytes.
					byte[] headerBytes = binaryReader.ReadBytes(headerLength);
					binaryReader.BaseStream.Seek(-headerLength, SeekOrigin.Current);
					// FindDataBlock leaves the reader just past the header's id byte, where
					// ParseHeader expects to start; the serial number it reads names the first
					// case file.
					if (FindDataBlock(binaryReader, (byte) DataBlock.Header, headerLength, ref fileInfo))
					{
						ParseHeader(binaryReader, ref defibConfig);
					}
					else
					{
						throw new ParserException("Header block was not found.", ExceptionCode.HeaderNotFound);
					}

					// offset marks where the current session's bytes begin. It starts just past
					// the header block because every output file gets its own copy of the header
					// from headerBytes.
					var offset = binaryReader.BaseStream.Position;
					while (binaryReader.BaseStream.Position < binaryReader.BaseStream.Length && !Cancelled)
					{
						byte id = binaryReader.ReadByte();
						// Counts the id byte; ParsePowerOn adds the rest, so dataBlockLength
						// becomes the full size of the power-on block, which is needed to find
						// where that block started.
						long dataBlockLength = 1;

						if (id == (byte) DataBlock.PowerOn)
						{
							// The first power-on goes straight into defibConfig and sets the
							// recording time used to name the first file.
							if (!fileInfo.PowerOnFound)
							{
								bool timeSyncFound;
								dataBlockLength += ParsePowerOn(binaryReader, ref defibConfig, ref fileInfo, out timeSyncFound);
							}
							else
							{
								// Later power-on blocks are parsed into a temporary config that
								// carries the serial number, so the finished session keeps its own
								// recorded time until it is written. Without a time sync the
								// temporary config is simply dropped.
								IDefibConfig tempDefibConfig = new DefibConfig {SerialNumber = defibConfig.SerialNumber};
								bool timeSyncFound;
								dataBlockLength += ParsePowerOn(binaryReader, ref tempDefibConfig, ref fileInfo, out timeSyncFound);
								if (timeSyncFound)
								{
									// The new session starts at this power-on block, so the
									// finished one ends just before it. Example: offset 47, the
									// power-on block starts at 5000 and is 40 bytes long, the
									// reader is now at 5040, so length = 5040 - 40 - 47 = 4953
									// bytes.
									var length = binaryReader.BaseStream.Position - dataBlockLength - offset;
									// WriteCaseFile copies from the reader's current position, so
									// rewinding to offset is required; after copying length bytes
									// the reader sits at the start of the power-on block.
									binaryReader.BaseStream.Seek(offset, SeekOrigin.Begin);
									string fileName = WriteCaseFile(headerBytes, binaryReader, defibConfig, length, directory, patientId);
									fileNames.Add(fileName);
									defibConfig = tempDefibConfig;
									// The power-on block becomes the first block of the next file;
									// the seek that follows moves past it again so the loop does
									// not read it twice.
									offset = binaryReader.BaseStream.Position;
									binaryReader.BaseStream.Seek(dataBlockLength, SeekOrigin.Current);
								}
							}
						}
						else
						{
							// Other blocks are only stepped over; their byte count is not needed
							// because splitting depends only on stream positions.
							SkipDataBlock(binaryReader, id, ref fileInfo);
						}

						// Position scaled to 0–95 so the final write can report the last 5
						// percent; halfway through the image reports 47.
						RaiseImageToFilesProgressEvent((int)((binaryReader.BaseStream.Position*95d)/(binaryReader.BaseStream.Length)));
						// Pumps pending Windows Forms messages so the UI stays responsive while
						// the loop runs.
						Application.DoEvents();
					}

					// Rewind to the start of the last session, which runs to the end of the file.
					binaryReader.BaseStream.Seek(offset, SeekOrigin.Begin);

					long length2 = binaryReader.BaseStream.Length - offset;
					// Zero bytes remain when the image ended exactly at a session boundary, and
					// then no extra file is written.
					if (length2 > 0)
					{
						fileNames.Add( WriteCaseFile(headerBytes, binaryReader, defibConfig, length2, directory, patientId) );
					}

					RaiseImageToFilesProgressEvent(100);
					Application.DoEvents();

					// A cancelled run deletes every file written so far and returns an empty
					// array.
					if (Cancelled)
					{
						fileNames.ForEach(File.Delete);
						fileNames.Clear();
					}

					binaryReader.Close();

					return fileNames.ToArray();
				}
			}
			catch (Exception ex)
			{
				// Files already produced are deleted before the error is wrapped in a
				// ParserException.
				fileNames.ForEach(File.Delete);
				throw new ParserException(Resources.ParseImageError, ex);
			}
		}

		#endregion

		#region IDefibParser Members
		
		/// <summary>
		/// Parses a file and hands back the config, run number and name fields through out
		/// parameters. Fresh Events and Vitals lists are created here because Parse's block
		/// handlers record events and vitals only when those lists are non-null. ParseProgress is
		/// forwarded as ParseInfo progress for the duration of the call, and the finally block
		/// unsubscribes so repeated calls do not stack the handler.
		/// </summary>
		public override void ParseInfo(string filePath, long dataStart, long dataLength, out IDefibConfig config,
			out string runNumber, out string lastName, out string firstName, ref ParseResults parseResults)
		{
			try
			{
				ParseResultsInitialize(parseResults);
				parseResults.Events = new List<IEvent>();
				parseResults.Vitals = new List<IVital>();

				ParseProgress += RaiseParseInfoProgressEvent;
				Parse(filePath, dataStart, dataLength, ref parseResults);

				// Parse has replaced parseResults.DefibConfig with the parsed config, and it sets
				// the run number and names to empty strings.
				config = parseResults.DefibConfig;
				runNumber = parseResults.RunNumber;
				lastName = parseResults.LastName;
				firstName = parseResults.FirstName;
			}
			finally
			{
				ParseProgress -= RaiseParseInfoProgressEvent;
			}
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Builds a ParseResults whose DefibConfig carries the defaults from
		/// ParseResultsInitialize.
		/// </summary>
		private static ParseResults ParseResultsCreate()
		{
			var parseResults = new ParseResults(); ParseResultsInitialize(parseResults);

			return parseResults;
		}

		/// <summary>
		/// Replaces DefibConfig with a new default config: biphasic, continuous SpO2 and EtCO2,
		/// mmHg units, Fahrenheit and standard 12-lead printing. Other ParseResults members are
		/// left as they are, and Parse overwrites this config with the parsed one once its pass
		/// ends.
		/// </summary>
		private static void ParseResultsInitialize(ParseResults parseResults)
		{
			parseResults.DefibConfig = new DefibConfig
			{
				Biphasic = true,
				ContinuousEtco2 = true,
				ContinuousSpo2 = true,
				Encrypted = false,
				Etco2 = Co2Units.Mmhg,
				Length = 0,
				Model = DefibType.RSeries,
				Pressure = PressureUnits.Mmhg,
				Temperature = TemperatureUnit.Fahrenheit,
				TwelveLeadPrint = TwelveLeadPrintFormat.Standard,
				TwelveLeadPrintAnalysis = true,
				TwelveLeadPrintMeasurements = true
			};
		}

		/// <summary>
		/// First pass, run only when ECG is requested: walks the blocks of the range and records
		/// each EcgStatus block into fileInfo.EcgStatuses, grouped by the SyncTick of the power-on
		/// that came before it. Power-on blocks must still be parsed so SyncTick changes at session
		/// boundaries; every other block is skipped. fileInfo.Events and Vitals are still null at
		/// this point, so the handlers add no events.
		/// </summary>
		private void PreparseEcgStatus(BinaryReader binaryReader, ref IDefibConfig defibConfig, ref FileParseInfo fileInfo, long start, long length)
		{
			DiagnosticsWriteLine(Strings.ParseStart, "Parse data blocks.", binaryReader.BaseStream.Position,
				fileInfo.ElapsedTime.TotalSeconds, start, length);

			// While false, ParseEcgStatus stores each status it reads; the finally block sets it
			// true so the main pass reads statuses without storing them again, even when this pass
			// ends with an exception.
			fileInfo.EcgStatusPassComplete = false;

			try
			{
				// With a start of 0 no seek happens and reading begins at the reader's current
				// position.
				if (start > 0)
					binaryReader.BaseStream.Seek(start, SeekOrigin.Begin);

				// Without a header block there is nothing to preparse; the finally block still
				// marks the pass as complete.
				if (!FindDataBlock(binaryReader, (byte) DataBlock.Header, 28, ref fileInfo))
					return;

				long dataBlockLength = ParseHeader(binaryReader, ref defibConfig);

				// Read all the data blocks.
				while (binaryReader.BaseStream.Position - start < length && !Cancelled)
				{
					byte id = binaryReader.ReadByte();
					// Reset per block to count the id byte; the handler adds the bytes it
					// consumed.
					dataBlockLength = 1;

					switch (id)
					{
						case (byte) DataBlock.PowerOn:
							bool timeSyncFound;
							dataBlockLength += ParsePowerOn(binaryReader, ref defibConfig, ref fileInfo, out timeSyncFound);
							break;
						
						case (byte) DataBlock.EcgStatus:
							dataBlockLength += ParseEcgStatus(binaryReader, ref fileInfo);
							break;
						
						default:
							dataBlockLength += SkipDataBlock(binaryReader, id, ref fileInfo);
							break;
					}

					// Progress within the range: 3000 bytes read of a 12000-byte range reports 25.
					RaiseEcgStatusProgressEvent((int)(((binaryReader.BaseStream.Position-start)*100d)/(length)));
				}
			}
			finally
			{
				fileInfo.EcgStatusPassComplete = true;
			}
		}

		/// <summary>
		/// Walks the range dataStart..dataStart + dataLength of filePath and fills parseResults.
		/// The caller chooses the outputs: only lists that are non-null on parseResults (Ecg, Cpr,
		/// Spo2, Etco2, Events, Vitals, FilteredEcg) are filled, because they are shared into
		/// fileInfo and the handlers check for null. When Ecg is requested the work runs in two
		/// parts, a status preparse and the main pass, each taking half of the progress range.
		/// Exceptions inside the parse, such as an impossible date in a power-on block, are
		/// rethrown as a ParserException.
		/// </summary>
		public override void Parse(string filePath, long dataStart, long dataLength, ref ParseResults parseResults)
		{
			VerifyPath.File(filePath, "filePath");
			
			DiagnosticsWriteLine(Strings.ParseStart, "Parse general information.", dataStart, 0, dataStart, dataLength);

			try
			{
				ParseResultsInitialize(parseResults);
				DiagnosticsInitialize(parseResults, EnumUtils.Values<DataBlock>(DataBlock.Header).Cast<object>(), false);

				Cancelled = false;
				RaiseParseProgressEvent(0);

				var fileInfo = new FileParseInfo();

				IDefibConfig defibConfig = new DefibConfig();
				// defibConfig collects what the header, power-on and configuration blocks report;
				// the defaults set here survive only where no block overrides them.
				SetDefaultConfig(ref defibConfig);

				// partCount grows to 2 when the ECG preparse runs, so each part covers 50 percent;
				// with only the main pass it covers 100.
				var partCount = 1;
				var completedParts = 0;
				double percentagePerPart = 100d / partCount;

				long dataBlockLength;

				if (parseResults.Ecg != null)
				{
					percentagePerPart = 100d / (partCount += 1);

					try
					{
						// A separate reader limited to the data range; the main pass opens its own
						// reader, so the preparse leaves no position behind for it.
						using (var strippedBinaryReader = new BoundedBinaryReader(File.Open(filePath, FileMode.Open, FileAccess.Read),
							dataStart, dataLength))
						{
							// Copied to a local so the lambda keeps the part index at this point
							// (0); preparse progress 40 then maps to 0 * 50 + 40 * 50 / 100 = 20
							// overall.
							var ecgStatusPart = completedParts;
							EcgStatusProgress += progress => RaiseParseProgressEvent((int)(ecgStatusPart * percentagePerPart + progress * percentagePerPart / 100d));
							PreparseEcgStatus(strippedBinaryReader, ref defibConfig, ref fileInfo, dataStart, dataLength);

							if (Diagnostics)
								DiagnosticsWriteLine("E-Series ECG Parity Issue count.", fileInfo.EcgStatuses);
						}
					}
					catch (EndOfStreamException)
					{
					}

					// Main-pass progress starts after the finished part, at 50 when the preparse
					// ran.
					completedParts += 1;
				}

				// Sharing the caller's lists means the handlers write straight into parseResults;
				// a null list turns that kind of output off.
				fileInfo.Events = parseResults.Events;
				fileInfo.Vitals = parseResults.Vitals;

				fileInfo.Ecg = parseResults.Ecg;
				fileInfo.Cpr = parseResults.Cpr;
				fileInfo.Spo2 = parseResults.Spo2;
				fileInfo.Etco2 = parseResults.Etco2;

				// The preparse shares fileInfo and may have changed these, so they are reset:
				// PowerOnFound false lets the first power-on set the recording time again, and
				// MfeFault true restores its starting value so MFE fault events are reported from
				// the same state.
				fileInfo.PowerOnFound = false;
				fileInfo.MfeFault = true;

				try
				{
					using (var strippedBinaryReader = new BoundedBinaryReader(File.Open(filePath, FileMode.Open, FileAccess.Read), dataStart, dataLength))
					{
						// Re-seek to the range start; FindDataBlock then scans forward to the
						// first header block.
						strippedBinaryReader.BaseStream.Seek(dataStart, SeekOrigin.Begin);

						// Returning here skips the result filling below, leaving parseResults with
						// only the defaults set above.
						if (!FindDataBlock(strippedBinaryReader, (byte)DataBlock.Header, 28, ref fileInfo))
							return;

						dataBlockLength = ParseHeader(strippedBinaryReader, ref defibConfig);

						byte id;
						// Stops at the end of the range or on cancel. A block that runs past the
						// end of the stream throws EndOfStreamException, caught below, which ends
						// the pass but keeps everything parsed so far.
						while (strippedBinaryReader.BaseStream.Position - dataStart < dataLength && !Cancelled)
						{
							id = strippedBinaryReader.ReadByte();
							dataBlockLength = 1;

							// Copied before each block so the diagnostics call sees the time from
							// the last timestamp read.
							parseResults.ElapsedTime = fileInfo.ElapsedTime;
							DiagnosticsDataBlockEncountered((DataBlock)id, strippedBinaryReader.BaseStream.Position, parseResults);

							// Each case hands the reader, positioned right after the id byte, to
							// one handler; handlers shared by several ids receive the id to tell
							// them apart. Ids without a case go to SkipDataBlock.
							switch (id)
							{
								case (byte)DataBlock.Impedance:
									dataBlockLength += ParseImpedance(strippedBinaryReader, ref fileInfo);
									break;

								case (byte)DataBlock.PowerOn:
									bool timeSyncFound;
									dataBlockLength += ParsePowerOn(strippedBinaryReader, ref defibConfig, ref fileInfo, out timeSyncFound);
									break;

								case (byte)DataBlock.Shock:
									dataBlockLength += ParseShock(strippedBinaryReader, ref fileInfo);
									break;

								case (byte)DataBlock.AnalysisStart:
									dataBlockLength += ParseAnalysisStart(strippedBinaryReader, ref fileInfo);
									break;

								case (byte)DataBlock.AnalysisResult:
									dataBlockLength += ParseAnalysisResult(strippedBinaryReader, ref fileInfo);
									break;

								case (byte)DataBlock.RecorderState:
									dataBlockLength += ParseRecorderState(strippedBinaryReader, ref fileInfo);
									break;

								case (byte)DataBlock.CodeMarker:
									dataBlockLength += ParseCodeMarker(strippedBinaryReader, ref fileInfo);
									break;

								case (byte)DataBlock.AlarmSettingsHeartRate:
								case (byte)DataBlock.AlarmSettingsSpo2:
								case (byte)DataBlock.AlarmSettingsRespirationRate:
								case (byte)DataBlock.AlarmSettingsEtco2:
									dataBlockLength += ParseAlarmSettings(strippedBinaryReader, ref fileInfo, id);
									break;

								case (byte)DataBlock.AlarmSettingsNibp:
									dataBlockLength += ParseNibpAlarmSettings(strippedBinaryReader, ref fileInfo);
									break;

								case (byte)DataBlock.PowerStatus:
									dataBlockLength += ParsePowerStatus(strippedBinaryReader, ref fileInfo);
									break;

								case (byte)DataBlock.SettingsSpo2:
									dataBlockLength += ParseSpo2Settings(strippedBinaryReader, ref fileInfo);
									break;

								case (byte)DataBlock.AlarmButtonStatus:
									dataBlockLength += ParseAlarmButtonStatus(strippedBinaryReader, ref fileInfo);
									break;

								case (byte)DataBlock.PacerOn:
									dataBlockLength += ParsePacerOn(strippedBinaryReader, ref fileInfo);
									break;

								case (byte)DataBlock.EcgCableId:
									dataBlockLength += ParseEcgCableId(strippedBinaryReader, ref fileInfo);
									break;

								case (byte)DataBlock.SystemMode:
									dataBlockLength += ParseSystemMode(strippedBinaryReader, ref fileInfo);
									break;

								case (byte)DataBlock.Electrode:
									dataBlockLength += ParseElectrode(strippedBinaryReader, ref fileInfo);
									break;

								case (byte)DataBlock.AsyncPace:
									dataBlockLength += ParseAsyncPace(strippedBinaryReader, ref fileInfo);
									break;

								case (byte)DataBlock.DefibState:
									dataBlockLength += ParseDefibState(strippedBinaryReader, ref fileInfo);
									break;

								case (byte)DataBlock.DefibSync:
									dataBlockLength += ParseDefibSync(strippedBinaryReader, ref fileInfo);
									break;

								case (byte)DataBlock.EcgStatus:
									dataBlockLength += ParseEcgStatus(strippedBinaryReader, ref fileInfo);
									break;

								case (byte)DataBlock.EcgLeadSelection:
									dataBlockLength += ParseEcgLeadSelection(strippedBinaryReader, ref fileInfo);
									break;

								case (byte)DataBlock.PaceCurrent:
									dataBlockLength += ParsePaceCurrent(strippedBinaryReader, ref fileInfo);
									break;

								case (byte)DataBlock.PaceRate:
									dataBlockLength += ParsePaceRate(strippedBinaryReader, ref fileInfo);
									break;

								case (byte)DataBlock.AlarmHeartRate:
								case (byte)DataBlock.AlarmPulseRate:
								case (byte)DataBlock.AlarmSpo2:
								case (byte)DataBlock.AlarmRespirationRate:
								case (byte)DataBlock.AlarmEtco2:
									dataBlockLength += ParseVitalAlarm(strippedBinaryReader, ref fileInfo, id);
									break;

								// Both ids share one layout, so NIBP readings and NIBP alarm
								// blocks go through the same handler.
								case (byte)DataBlock.Nibp:
								case (byte)DataBlock.AlarmNibp:
									dataBlockLength += ParseNibp(strippedBinaryReader, ref fileInfo);
									break;

								case (byte)DataBlock.HeartRate:
								case (byte)DataBlock.Spo2:
								case (byte)DataBlock.PulseRate:
								case (byte)DataBlock.RespirationRate:
								case (byte)DataBlock.Etco2:
									dataBlockLength += ParseVital(strippedBinaryReader, ref fileInfo, id);
									break;

								case (byte)DataBlock.UnitConfiguration:
									dataBlockLength += ParseUnitConfiguration(strippedBinaryReader, ref fileInfo, ref defibConfig);
									break;

								case (byte)DataBlock.Waveform:
									dataBlockLength += ParseWaveform(strippedBinaryReader, ref fileInfo);
									break;

								case (byte)DataBlock.EcgSizeSelection:
									dataBlockLength += ParseEcgSizeSelection(strippedBinaryReader, ref fileInfo);
									break;

								case (byte)DataBlock.Etco2Configuration:
									dataBlockLength += ParseEtco2Configuration(strippedBinaryReader, ref fileInfo, ref defibConfig);
									break;

								case (byte)DataBlock.CprPuckData:
									dataBlockLength += ParseCprPuckData(strippedBinaryReader, ref fileInfo);
									break;

								case (byte)DataBlock.CprPeriod:
									dataBlockLength += ParseCprPeriod(strippedBinaryReader, ref fileInfo);
									break;

								case (byte)DataBlock.ReportId:
									dataBlockLength += ParseReportId(strippedBinaryReader, ref fileInfo);
									break;

								case (byte)DataBlock.DefibDisarm:
									dataBlockLength += ParseDefibDisarm(strippedBinaryReader, ref fileInfo);
									break;

								case (byte)DataBlock.ExtendedCprCompressions:
									dataBlockLength += ParseExtendedCprCompressions(strippedBinaryReader, ref fileInfo);
									break;
								
								case (byte)DataBlock.UnitInformationData:
									dataBlockLength += ParseUnitInformation(strippedBinaryReader, ref fileInfo, ref defibConfig);
									break;

								default:
									dataBlockLength += SkipDataBlock(strippedBinaryReader, id, ref fileInfo);
									break;
							}

							// Fraction of the range consumed: 6000 of 24000 bytes is 0.25, which
							// with two parts reports 50 + 0.25 * 50 = 62.
							double fileProgress = (strippedBinaryReader.BaseStream.Position - dataStart) / (double)dataLength;
							RaiseParseProgressEvent((int)(completedParts * percentagePerPart + fileProgress * percentagePerPart));
						}
					}
				}
				catch (EndOfStreamException)
				{
				}

				// A patient id from a report id block wins; the file name is used only when no
				// such block set one.
				if (string.IsNullOrWhiteSpace(fileInfo.PatientId))
					fileInfo.PatientId = GetPatientIdFromFileName(filePath);

				// Length in whole seconds, rounded up from the last elapsed time: 125.2 s gives
				// 126.
				defibConfig.Length = (int) Math.Ceiling(fileInfo.ElapsedTime.TotalSeconds);
				parseResults.DefibConfig = defibConfig;
				parseResults.ElapsedTime = fileInfo.ElapsedTime;
				parseResults.RunNumber = string.Empty;
				parseResults.LastName = string.Empty;
				parseResults.FirstName = string.Empty;
				parseResults.MiddleName = string.Empty;
				parseResults.PatientIdentifier = fileInfo.PatientId;

				// CPR post-processing needs both puck values from ParseCprPuckData; without them
				// the raw samples gathered from waveform channel 2 are not added to
				// parseResults.Cpr at all.
				if (parseResults.Cpr != null && fileInfo.CprSamples != null && fileInfo.CprPuckFirstValue.HasValue && fileInfo.CprPuckSecondValue.HasValue)
				{
					var rawCpr = fileInfo.CprSamples.ToArray();
					// ECG samples converted to the filter's input form: leads other than MFE are
					// flagged DoNotFilter and values are converted back to raw sample units.
					var ecg = (fileInfo.Ecg ?? new List<IDataSample>()).Cast<DataSampleEcg>().Select(ecg2 => new EcgSample
					{
						Valid = ecg2.Valid,
						DoNotFilter = ecg2.LeadType != LeadType.MFE,
						ElapsedMilliseconds = ecg2.AsTimeSpan.TotalMilliseconds,
						Value = (int) DataSampleEcg.MillivoltsToSample(ecg2.Value)
					}).ToArray();

					var compressions = new List<Compression>();

					// RSeries.Filter takes the arrays and the list by reference; its results are
					// read back below as FilteredValue on the samples and as the entries of
					// compressions.
					RSeries.Filter(fileInfo.CprPuckFirstValue.Value, fileInfo.CprPuckSecondValue.Value, ref rawCpr, ref ecg, ref compressions);

					if (Diagnostics)
						rawCpr.ToList().ForEach(WriteCprDiagnostics);

					// Elapsed milliseconds are split into seconds and remainder: 12345.6 ms gives
					// 12 s and 345 ms.
					parseResults.Cpr.AddRange(Array.ConvertAll(rawCpr, cpr => new DataSampleCpr((int)(cpr.ElapsedMilliseconds / 1000), (int)(cpr.ElapsedMilliseconds % 1000), cpr.FilteredValue, cpr.Valid)));

					// Filter compressions are added only when no compression vitals exist yet,
					// such as those from extended CPR compression blocks, so the two sources are
					// not mixed; the list is then re-sorted stably because the new entries were
					// appended at the end.
					if (parseResults.Vitals != null && !parseResults.Vitals.OfType<IVitalCprCompression>().Any())
					{
						parseResults.Vitals.AddRange(compressions.ConvertAll(comp => new VitalCprCompression((int)(comp.ElapsedMilliseconds / 1000), (int)(comp.ElapsedMilliseconds % 1000), (float)comp.DepthInches, (short)comp.Rate, (float) comp.ReleaseVelocityInchesPerSecond, CompressionType.Automatic)));
						parseResults.Vitals = parseResults.Vitals.ToStableSortedList();
					}

					// Replaced only when the caller supplied a list; samples without a valid
					// filtered value get -1.
					if (parseResults.FilteredEcg != null)
					{
						parseResults.FilteredEcg = Array.ConvertAll(ecg, ecg2 => new DataSampleEcg((int)(ecg2.ElapsedMilliseconds / 1000), (int)(ecg2.ElapsedMilliseconds % 1000), ecg2.FilteredValueValid ? (short)ecg2.FilteredValue : (short)-1, ecg2.FilteredValueValid, false, false, false, PacerDetectionTypes.None, LeadType.Unknown, GainSetting.One)).Cast<IDataSample>().ToList();
					}
				}

				// The event list is rebuilt from AddNibpVitalAsEvent's result for the current
				// events and vitals; a null result leaves Events null.
				parseResults.Events = AddNibpVitalAsEvent(parseResults.Events, parseResults.Vitals)?.ToList();

				DiagnosticsWriteSummary(parseResults);
				
				RaiseParseProgressEvent(100);
			}
			catch (Exception ex)
			{
				throw new ParserException(Resources.ParseInfoError, ex);
			}
		}

		/// <summary>
		/// Takes the text after the first '-' in the file name, drops the last dot-separated part,
		/// joins the rest with '-' and cuts at the first '('. Example: "A-P77(2).crd" gives
		/// "P77(2)" and then "P77"; "A-12.3.crd" gives "12-3". A name without '-' gives an empty
		/// string.
		/// </summary>
		private string GetPatientIdFromFileName(string filePath)
		{
			string fileName = new FileInfo(filePath).Name;

			if (!fileName.Contains('-'))
				return string.Empty;

			var parts = fileName.Split(new[] { '-' }, 2)[1].Split('.');
			var tryPatientId = parts.Length == 1 ? parts[0] : string.Join("-", parts, 0, parts.Length - 1);

			var bracketIndex = tryPatientId.IndexOf('(');
			return bracketIndex != -1 ? tryPatientId.Substring(0, bracketIndex) : tryPatientId;
		}

		/// <summary>
		/// Resets the fields Parse relies on before any block is read; Recorded, the serial numbers
		/// and the versions are filled later by header and power-on blocks.
		/// </summary>
		private void SetDefaultConfig(ref IDefibConfig defibConfig)
		{
			//defaults
			defibConfig.Model = Model;
			defibConfig.Biphasic = true;
			defibConfig.ContinuousSpo2 = true;
			defibConfig.Encrypted = false;
			defibConfig.Software = string.Empty;
			defibConfig.UnitId = string.Empty;
			defibConfig.ContinuousEtco2 = true;
			defibConfig.Etco2 = Co2Units.Mmhg;
			defibConfig.NonInterpretiveTwelveLead = false;
			defibConfig.Pressure = PressureUnits.Mmhg;
			defibConfig.Temperature = TemperatureUnit.Fahrenheit;
			defibConfig.TwelveLeadPrint = TwelveLeadPrintFormat.Standard;
			defibConfig.TwelveLeadPrintAnalysis = true;
			defibConfig.TwelveLeadPrintMeasurements = true;
		}

		/// <summary>
		/// Reads the size byte and, only if that byte was actually read, the 4-byte tick after it.
		/// ReadPayloadSize returns 0 bytes at end of stream, and skipping the timestamp then avoids
		/// a second read past the end. The usual return value is 5, which handlers take as their
		/// starting count.
		/// </summary>
		private long ReadPayloadSizeAndTimestamp(BinaryReader binaryReader, ref FileParseInfo fileInfo, out int payloadSize)
		{
			long byteCount = ReadPayloadSize(binaryReader, out payloadSize);

			if (byteCount == 1)
				byteCount += ReadTimestamp(binaryReader, ref fileInfo);

			return byteCount;
		}

		/// <summary>
		/// Reads the one-byte size. The size comes back as 0 both at end of stream and when
		/// IsCorrupt rejects it, and every handler treats 0 as nothing to parse; the returned count
		/// still says whether a byte was consumed.
		/// </summary>
		private long ReadPayloadSize(BinaryReader binaryReader, out int datasize)
		{
			long byteCount = 0;

			try
			{
				datasize = binaryReader.ReadByte();
				byteCount++;

				if (IsCorrupt(binaryReader, datasize))
				{
					datasize = 0;
				}
			}
			catch (EndOfStreamException)
			{
				datasize = 0;
			}

			return byteCount;
		}

		/// <summary>
		/// Reads the block's 4-byte millisecond tick and turns it into elapsed time in the current
		/// session: ElapsedTime = (tick - SyncTick) + SyncElapsedTime. Example: SyncTick 10000,
		/// SyncElapsedTime 30 s and tick 12500 give 32.5 s. Each timestamped block moves
		/// fileInfo.ElapsedTime this way, and the handlers stamp their events with it. At end of
		/// stream nothing changes and 0 is returned.
		/// </summary>
		private long ReadTimestamp(BinaryReader binaryReader, ref FileParseInfo fileInfo)
		{
			long byteCount = 0;

			try
			{
				//Timestamp (ms)
				int timestamp = binaryReader.ReadInt32();
				byteCount += 4;

				fileInfo.ElapsedTime = TimeSpan.FromMilliseconds(timestamp - fileInfo.SyncTick) + fileInfo.SyncElapsedTime;

				DiagnosticsWriteLine(
					Strings.ParseStart, "Timestamp", binaryReader.BaseStream.Position, fileInfo.ElapsedTime.TotalSeconds,
					string.Format("{0} ms, last {1} ms, diff {2}, offset {3} ms", timestamp, fileInfo.SyncTick, timestamp - fileInfo.SyncTick, fileInfo.SyncElapsedTime));
			}
			catch (EndOfStreamException)
			{
			}

			return byteCount;
		}

		/// <summary>
		/// Scans forward block by block until a block with datablockId is found and IsCorrupt
		/// accepts dataBytes, leaving the reader right after that id byte. Every other block is
		/// stepped over with SkipDataBlock, so timestamps read on the way still move the elapsed
		/// time. Returns false at end of stream or on cancel.
		/// </summary>
		private bool FindDataBlock(BinaryReader binaryReader, byte datablockId, long dataBytes, ref FileParseInfo fileInfo)
		{
			try
			{
				while (binaryReader.BaseStream.Position < binaryReader.BaseStream.Length && !Cancelled)
				{
					byte id = binaryReader.ReadByte();

					if (id == datablockId && !IsCorrupt(binaryReader, dataBytes)) return true;

					SkipDataBlock(binaryReader, id, ref fileInfo);
				}
			}
			catch (EndOfStreamException)
			{
				//ignore end of stream exception here.
			}

			return false;
		}

		/// <summary>
		/// Moves past a block whose id was already read and returns the bytes consumed after the
		/// id. Sync and filler bytes hand over to SyncUp, waveform blocks are skipped by their
		/// sample count, and other blocks by their size byte. Timestamps are still read, so elapsed
		/// time keeps advancing through blocks that are not parsed.
		/// </summary>
		private long SkipDataBlock(BinaryReader binaryReader, byte id, ref FileParseInfo fileInfo)
		{
			long byteCount = 0;

			int payloadSize;
			long result;

			switch (id)
			{
				//Sync.
				case 0x00:
				// These values, the Sync id among them, go to SyncUp instead of a size-based skip,
				// and its count is returned as it is.
				case (byte)DataBlock.Sync:
				case 0x5A:
				case 0xAA:
				case 0xF3:
				case 0xF5:
				case 0xFF:
					DiagnosticsWriteLine(Strings.ParseStart, id, binaryReader.BaseStream.Position, fileInfo.ElapsedTime.TotalSeconds,
						"Sync byte.");
					return byteCount + SyncUp(binaryReader);

				//Dummy data block.
				case 0x56:
					// Size with no timestamp: the whole size is sought past.
					payloadSize = binaryReader.ReadByte();
					byteCount++;
					break;

				//Waveform data with flag.
				case (byte)DataBlock.Waveform:

					// The waveform size byte only filters out 0xFF and 0x00 as filler; the sample
					// count further on sets how much is skipped.
					payloadSize = binaryReader.ReadByte();
					byteCount++;

					if (payloadSize == 0xff || payloadSize == 0x00)
					{
						DiagnosticsWriteLine(Strings.ParseStart, (DataBlock)id, binaryReader.BaseStream.Position,
							fileInfo.ElapsedTime.TotalSeconds, "Sync byte.");
						return byteCount + SyncUp(binaryReader);
					}

					// Channel byte; only channel 1 updates WaveformTick, as ParseWaveform does for
					// ECG blocks.
					byte someByte = binaryReader.ReadByte();
					byteCount++;
					binaryReader.ReadByte();
					byteCount++;

					result = ReadTimestamp(binaryReader, ref fileInfo);
					byteCount += result;

					// The 4-byte value ParseWaveform reads as the start tick of the samples.
					var flag = binaryReader.ReadInt32();
					byteCount += 4;

					if (someByte == 0x01)
					{
						fileInfo.WaveformTick = flag;
					}

					// Sample count; the flags, interval and two 16-bit fields that follow complete
					// the 18-byte waveform header.
					var sampleCount = binaryReader.ReadInt16();
					byteCount += 2;

					binaryReader.ReadByte();
					byteCount++;
					binaryReader.ReadByte();
					byteCount++;

					binaryReader.ReadInt16();
					byteCount += 2;
					binaryReader.ReadInt16();
					byteCount += 2;

					// Two bytes per sample: 250 samples mean a 500-byte payload.
					payloadSize = sampleCount * 2;

					if (IsCorrupt(binaryReader, payloadSize))
					{
						DiagnosticsWriteLine(Strings.ParseStart, (DataBlock)id, binaryReader.BaseStream.Position,
							fileInfo.ElapsedTime.TotalSeconds, "Waveform corrupt. Sync.");
						return byteCount + SyncUp(binaryReader);
					}
					break;

				default:
					// For these blocks the size byte counts the timestamp as well.
					payloadSize = binaryReader.ReadByte();
					byteCount++;

					//This is required because some data blocks are only filled with zeroes with the length of 255.
					//Another possibility are corrupt blocks.
					if (payloadSize == 0xFF || payloadSize == 0x00)
					{
						return byteCount + SyncUp(binaryReader);
					}

					// The 4 timestamp bytes are subtracted from the size: size 10 leaves 6 bytes
					// to seek. At end of stream result is 0 and the whole size is used.
					result = ReadTimestamp(binaryReader, ref fileInfo);
					byteCount += result;

					payloadSize = (int)(payloadSize - result);
					break;
			}

			DiagnosticsWriteLine(Strings.ParseStart, (DataBlock)id, binaryReader.BaseStream.Position, fileInfo.ElapsedTime.TotalSeconds, "Skipping block.");

			binaryReader.BaseStream.Seek(payloadSize, SeekOrigin.Current);

			byteCount += payloadSize;

			return byteCount;
		}

		/// <summary>
		/// Writes headerContents and then length bytes copied from the reader's current position
		/// into a temp file, and moves it into directory under a name made from the session's
		/// recorded time and serial number, with the patient id in parentheses when one was found.
		/// The reader is left just past the copied bytes, which ImageToFiles relies on. Copying
		/// goes in 1024-byte chunks: 2500 bytes are read as 1024, 1024 and 452.
		/// </summary>
		private string WriteCaseFile(byte[] headerContents, BinaryReader binaryReader, IDefibConfig defibConfig, long length, string directory, string patientId)
		{
			VerifyPath.Directory(directory, "directory");
			const int bufferSize = 1024;

			DiagnosticsWriteLine(Strings.FileCreate, binaryReader.BaseStream.Position, length);

			string tempFileName = SafeFileOperations.GetTempFileNameWithExtension("temp");
			
			using (FileStream fileStream = File.Open(tempFileName, FileMode.Create, FileAccess.Write))
			{
				fileStream.Write(headerContents,0,headerContents.Length);

				long writtenBytes = 0;
				while (writtenBytes < length && !Cancelled)
				{
					long remainingBytes = length - writtenBytes;
					int readSize = (int)( (remainingBytes > bufferSize) ? bufferSize : remainingBytes);

					var buffer = binaryReader.ReadBytes( readSize );

					writtenBytes += buffer.Length;

					fileStream.Write(buffer, 0, buffer.Length);
				}

				fileStream.Close();
			}

			// The time is formatted with '-' instead of ':' because ':' is not allowed in Windows
			// file names; the serial number keeps the prefix ParseHeader gave it.
			var fullString = 
				string.IsNullOrWhiteSpace(patientId) ? 
				string.Format("{0} R Case-{1}.xsx", defibConfig.Recorded.ToString("yyyy-MM-ddTHH-mm-ss"), defibConfig.SerialNumber)
				:
				string.Format("{0} R Case-{1}({2}).xsx", defibConfig.Recorded.ToString("yyyy-MM-ddTHH-mm-ss"), defibConfig.SerialNumber, patientId);

			// The path SafeMove returns is the one ImageToFiles collects and may later delete.
			return SafeFileOperations.SafeMove(tempFileName, fullString, directory);
		}

		#region Header Block

		/// <summary>
		/// Reads the header block's fields right after its id byte. Only the unit's serial number
		/// is kept: it is formatted as U+00AD, "SB" and five zero-padded digits, so 123 becomes
		/// "SB00123" after that prefix, and stored as both SerialNumber and FullSerialNumber. The
		/// version byte is passed to SeekPastLeftover as the block size, and the other fields are
		/// read only to advance the reader.
		/// </summary>
		private long ParseHeader(BinaryReader binaryReader, ref IDefibConfig defibConfig)
		{
			long byteCount = 0;

			//Version (Big Endian).
			byte version = binaryReader.ReadByte();
			byteCount++;

			// When IsCorrupt rejects the version byte only that byte is counted, and the rest is
			// left to the caller's block loop.
			if (IsCorrupt(binaryReader, version))
				return byteCount;

			//Checksum
			binaryReader.ReadByte(); byteCount++;

			//Reserved
			binaryReader.ReadByte(); byteCount++;

			//Boot type high bytes
			binaryReader.ReadByte(); byteCount++;

			//Boot type low byte
			binaryReader.ReadByte(); byteCount++;

			//Software major byte
			binaryReader.ReadByte(); byteCount++;

			//Software minor byte
			binaryReader.ReadByte(); byteCount++;

			//Software Branch byte
			binaryReader.ReadByte(); byteCount++;

			//Logical data revision
			binaryReader.ReadByte(); byteCount++;

			//Interpretive software version
			binaryReader.ReadByte(); byteCount++;

			//Spect version number
			binaryReader.ReadByte(); byteCount++;

			//UID of unit sending data.
			int serialNumber = binaryReader.ReadInt32();
			byteCount += 4;

			string strSerial = String.Format("\u00ADSB{0:00000}", serialNumber);

			defibConfig.SerialNumber = strSerial;
			defibConfig.FullSerialNumber = strSerial;

			//Recording ID
			binaryReader.ReadInt32(); byteCount += 4;

			byteCount += SeekPastLeftover(binaryReader, version, byteCount);

			return byteCount;
		}

		/// <summary>
		/// Reads a power-on block (software versions, start type and wall-clock start time) and
		/// makes it the new time base: SyncTick takes this block's tick and SyncElapsedTime the
		/// elapsed time computed here, so ReadTimestamp measures later blocks from this point. A
		/// block that counts as a time sync resets elapsed time to zero and sets Recorded, Date and
		/// Time; any other keeps the timeline running from its distance to Recorded. timeSyncFound
		/// tells ImageToFiles where a new case file starts.
		/// </summary>
		private long ParsePowerOn(BinaryReader binaryReader, ref IDefibConfig defibConfig, ref FileParseInfo fileInfo, out bool timeSyncFound)
		{
			timeSyncFound = false;
			long byteCount = 0;

			PowerUpType powerUpType;

			//Payload size (Big Endian).
			int payloadSize;
			byteCount += ReadPayloadSize(binaryReader, out payloadSize);

			// A power-on block has no separate timestamp; the tick is the first payload field.
			if (payloadSize == 0 || IsCorrupt(binaryReader, payloadSize)) return byteCount;
			//Timestamp.
			int tickTimeMs = binaryReader.ReadInt32();
			byteCount += 4;

			byte softwareMajor = binaryReader.ReadByte();
			byteCount++;

			byte softwareMinor = binaryReader.ReadByte();
			byteCount++;

			string softwareVersion = string.Format("{0}.{1}", softwareMajor, softwareMinor);

			byte applicationMajor = binaryReader.ReadByte();
			byteCount++;

			byte applicationMinor = binaryReader.ReadByte();
			byteCount++;

			string applicationVersion = string.Format("{0}.{1}", applicationMajor, applicationMinor);

			byte analysisMajor = binaryReader.ReadByte();
			byteCount++;

			byte analysisMinor = binaryReader.ReadByte();
			byteCount++;

			string analysisVersion = string.Format("{0}.{1}", analysisMajor, analysisMinor);

			byte monitorMajor = binaryReader.ReadByte();
			byteCount++;

			byte monitorMinor = binaryReader.ReadByte();
			byteCount++;

			string monitorVersion = string.Format("{0}.{1}", monitorMajor, monitorMinor);

			//ADC Mode
			binaryReader.ReadInt16();
			byteCount += 2;

			byte popMajor = binaryReader.ReadByte();
			byteCount++;

			byte popMinor = binaryReader.ReadByte();
			byteCount++;

			string strPOP = string.Format("{0}.{1}", popMajor, popMinor);

			byte startType = binaryReader.ReadByte();
			byteCount++;

			byte sec = binaryReader.ReadByte();
			byteCount++;

			byte min = binaryReader.ReadByte();
			byteCount++;

			byte hh = binaryReader.ReadByte();
			byteCount++;

			byte dd = binaryReader.ReadByte();
			byteCount++;

			byte mm = binaryReader.ReadByte();
			byteCount++;

			byte yy = binaryReader.ReadByte();
			byteCount++;

			byte century = binaryReader.ReadByte();
			byteCount++;

			// Year = century * 100 + yy; an impossible combination makes the DateTime constructor
			// throw, which Parse turns into a ParserException.
			var startDate = new DateTime(yy + century * 100, mm, dd, hh, min, sec);
			powerUpType = PowerUpType.ColdStart;
			// Type 0 always restarts the time base; types 2, 4 and 5 do so only when no power-on
			// was seen yet in this pass. Any other value keeps ColdStart for the event but is not
			// a sync.
			switch (startType)
			{
				case 0:
					powerUpType = PowerUpType.ColdStart;
					timeSyncFound = true;
					break;

				case 2:
					powerUpType = PowerUpType.WatchdogStart;
					timeSyncFound = !fileInfo.PowerOnFound;
					break;

				case 4:
					powerUpType = PowerUpType.DefibStart;
					timeSyncFound = !fileInfo.PowerOnFound;
					break;

				case 5:
					powerUpType = PowerUpType.WarmStart;
					timeSyncFound = !fileInfo.PowerOnFound;
					break;
			}
			fileInfo.SyncTick = tickTimeMs;

			if (timeSyncFound)
			{
				fileInfo.ElapsedTime = TimeSpan.Zero;
				defibConfig.Recorded = startDate;
				defibConfig.Date = defibConfig.Recorded.ToString("yyyy-MM-dd");
				defibConfig.Time = defibConfig.Recorded.ToString("HH:mm:ss");
			}
			else
			{
				// Example: Recorded at 10:00:00 and this block's start at 10:05:30 give 330 s, so
				// the session continues on the same timeline.
				fileInfo.ElapsedTime = startDate - defibConfig.Recorded;
			}

			// Later timestamps are measured from this point, as ReadTimestamp shows.
			fileInfo.SyncElapsedTime = fileInfo.ElapsedTime;

			// Cleared so the next ECG waveform takes a status from the timeline of the new
			// SyncTick instead of carrying the old one over.
			fileInfo.CurrentEcgStatus = null;

			DiagnosticsWriteLine(
				Strings.ParseStart,
				"Time Sync", binaryReader.BaseStream.Position, fileInfo.ElapsedTime.TotalSeconds,
				string.Format("{0}, {1}, {2}, {3} ms", powerUpType.Description(), timeSyncFound ? "Power on" : "Periodic",
					defibConfig.Recorded.ToString(CultureInfo.InvariantCulture),
					tickTimeMs));

			// Set after the sync decision, so later watchdog, defib and warm starts in this pass
			// do not restart the time base.
			fileInfo.PowerOnFound = true;
			if (fileInfo.Events != null)
				fileInfo.Events.Add(new EventPowerOn((int)fileInfo.ElapsedTime.TotalSeconds, fileInfo.ElapsedTime.Milliseconds, powerUpType));

			defibConfig.Software = strPOP;
			// Replaced at each power-on; RSeriesUiVersion from a unit information block goes into
			// whichever dictionary is current at that time.
			defibConfig.Versions = new Dictionary<string, string>
			{
				{ "RSeriesMonitorVersion", monitorVersion },
				{ "RSeriesAnalysisVersion", analysisVersion },
				{ "RSeriesApplicationVersion", applicationVersion },
				{ "RSeriesSoftwareVersion", softwareVersion },
			};

			// Read by ParseUnitInformation to decide whether extended compressions are forced to
			// Manual.
			fileInfo.SoftwareMajorVersion = popMajor;

			byteCount += SeekPastLeftover(binaryReader, payloadSize, byteCount);

			return byteCount;
		}

		/// <summary>
		/// Reads a shock block and adds four events at the current elapsed time: the energy chosen
		/// from irStage, and the delivered energy, patient current and impedance, each read in
		/// tenths and divided by ten with the fraction dropped (1505 becomes 150). ShockCount grows
		/// for every shock block, even when events are not collected, so numbering follows the
		/// order in the file.
		/// </summary>
		private long ParseShock(BinaryReader binaryReader, ref FileParseInfo fileInfo)
		{
			long byteCount = 0;

			int payloadSize;
			byteCount += ReadPayloadSizeAndTimestamp(binaryReader, ref fileInfo, out payloadSize);
			if (payloadSize == 0 || IsCorrupt(binaryReader, payloadSize)) return byteCount;

			//Stage
			byte irStage = binaryReader.ReadByte();
			byteCount++;

			//Reserved
			binaryReader.ReadByte();
			byteCount++;

			binaryReader.ReadInt16();
			byteCount += 2;

			++fileInfo.ShockCount;

			short deliveredEnergy = binaryReader.ReadInt16();
			byteCount += 2;

			short impedance = binaryReader.ReadInt16();
			byteCount += 2;

			short current = binaryReader.ReadInt16();
			byteCount += 2;

			binaryReader.ReadInt16();
			byteCount += 2;

			short energyDelivered = 0;

			// irStage selects an energy from the cases below, e.g. stage 13 gives 50; stages
			// outside 0–20 leave 0.
			switch (irStage)
			{
				case 0: energyDelivered = 1; break;
				case 1: energyDelivered = 2; break;
				case 2: energyDelivered = 3; break;
				case 3: energyDelivered = 4; break;
				case 4: energyDelivered = 5; break;
				case 5: energyDelivered = 6; break;
				case 6: energyDelivered = 7; break;
				case 7: energyDelivered = 8; break;
				case 8: energyDelivered = 9; break;
				case 9: energyDelivered = 10; break;
				case 10: energyDelivered = 15; break;
				case 11: energyDelivered = 20; break;
				case 12: energyDelivered = 30; break;
				case 13: energyDelivered = 50; break;
				case 14: energyDelivered = 70; break;
				case 15: energyDelivered = 75; break;
				case 16: energyDelivered = 85; break;
				case 17: energyDelivered = 100; break;
				case 18: energyDelivered = 120; break;
				case 19: energyDelivered = 150; break;
				case 20: energyDelivered = 200; break;
			}

			if (fileInfo.Events != null)
			{
				fileInfo.Events.Add(new EventShock((int)fileInfo.ElapsedTime.TotalSeconds, fileInfo.ElapsedTime.Milliseconds, energyDelivered, fileInfo.ShockCount));
				fileInfo.Events.Add(new EventShockDelivered((int)fileInfo.ElapsedTime.TotalSeconds, fileInfo.ElapsedTime.Milliseconds, (short)(deliveredEnergy / 10.0d)));
				fileInfo.Events.Add(new EventPatientCurrent((int)fileInfo.ElapsedTime.TotalSeconds, fileInfo.ElapsedTime.Milliseconds, (short)(current / 10.0d)));
				fileInfo.Events.Add(new EventPatientImpedance((int)fileInfo.ElapsedTime.TotalSeconds, fileInfo.ElapsedTime.Milliseconds, (short)(impedance / 10.0d)));
			}

			byteCount += SeekPastLeftover(binaryReader, payloadSize, byteCount);

			return byteCount;
		}

		/// <summary>
		/// Two flag bytes; only 0x01 counts as connected or inserted, any other value as not.
		/// </summary>
		private long ParsePowerStatus(BinaryReader binaryReader, ref FileParseInfo fileInfo)
		{
			long byteCount = 0;

			//Payload size (Big Endian).
			int payloadSize;
			byteCount += ReadPayloadSizeAndTimestamp(binaryReader, ref fileInfo, out payloadSize);
			if (payloadSize == 0 || IsCorrupt(binaryReader, payloadSize)) return byteCount;

			AcStatus acConnected;
			BatteryStatus batteryStatus;

			//ACS
			byte isAcConnected = binaryReader.ReadByte();
			byteCount++;
			//BAT
			byte isBatteryConnected = binaryReader.ReadByte();
			byteCount++;

			acConnected = AcStatus.NotConnected;
			if (isAcConnected == 0x01)
			{
				acConnected = AcStatus.Connected;
			}

			batteryStatus = BatteryStatus.NotIn;
			if (isBatteryConnected == 0x01)
			{
				batteryStatus = BatteryStatus.In;
			}

			if (fileInfo.Events != null)
			{
				fileInfo.Events.Add(new EventPowerStatus(
					(int)fileInfo.ElapsedTime.TotalSeconds,
					fileInfo.ElapsedTime.Milliseconds,
					acConnected,
					batteryStatus));
			}

			byteCount += SeekPastLeftover(binaryReader, payloadSize, byteCount);

			return byteCount;
		}

		/// <summary>
		/// Reads the 16-bit impedance status and reports a pad short once: bit 0x4000 is the short
		/// and bit 0x2000 the fault flag passed to a new event. After a report, PadShortReported
		/// blocks further ones until ParseEcgStatus clears it on an MFE fault change. If an
		/// impedance fault event already exists at exactly the same time, that event is marked as a
		/// short instead of adding another.
		/// </summary>
		private long ParseImpedance(BinaryReader binaryReader, ref FileParseInfo fileInfo)
		{
			long byteCount = 0;

			int payloadSize;
			byteCount += ReadPayloadSizeAndTimestamp(binaryReader, ref fileInfo, out payloadSize);
			if (payloadSize == 0 || IsCorrupt(binaryReader, payloadSize)) return byteCount;

			short impedanceStatus = binaryReader.ReadInt16();
			byteCount += 2;

			bool padShort = (impedanceStatus & 0x4000) != 0;
			bool padFault = (impedanceStatus & 0x2000) != 0;

			if (padShort && !fileInfo.PadShortReported)
			{
				fileInfo.PadShortReported = true;
				var faultTime = fileInfo.ElapsedTime;

				if (fileInfo.Events != null)
				{
					var existingFault = fileInfo.Events.OfType<EventImpedanceFault>().FirstOrDefault(fault => fault.AsTimeSpan == faultTime);
					if (existingFault != null)
					{
						existingFault.PadShort = true;
					}
					else
					{
						var impedanceFault = new EventImpedanceFault((int)fileInfo.ElapsedTime.TotalSeconds, fileInfo.ElapsedTime.Milliseconds, padFault, ImpedanceFaultSource.Pads);
						impedanceFault.PadShort = true;
						fileInfo.Events.Add(impedanceFault);
					}
				}
			}

			byteCount += SeekPastLeftover(binaryReader, payloadSize, byteCount);

			return byteCount;
		}

		/// <summary>
		/// 0x81 and 0x80 turn continuous analysis on and off; any other type byte records an
		/// analysis start.
		/// </summary>
		private long ParseAnalysisStart(BinaryReader binaryReader, ref FileParseInfo fileInfo)
		{
			long byteCount = 0;

			int payloadSize;
			byteCount += ReadPayloadSizeAndTimestamp(binaryReader, ref fileInfo, out payloadSize);
			if (payloadSize == 0 || IsCorrupt(binaryReader, payloadSize)) return byteCount;

			byte analysisType = binaryReader.ReadByte();
			byteCount++;

			if (analysisType == 0x81 && fileInfo.Events != null)
			{
				fileInfo.Events.Add(new Event((int)fileInfo.ElapsedTime.TotalSeconds, fileInfo.ElapsedTime.Milliseconds, EventType.AnalysisContinuousEnabled, null));
				byteCount += SeekPastLeftover(binaryReader, payloadSize, byteCount);
				return byteCount;
			}

			if (analysisType == 0x80 && fileInfo.Events != null)
			{
				fileInfo.Events.Add(new Event((int)fileInfo.ElapsedTime.TotalSeconds, fileInfo.ElapsedTime.Milliseconds, EventType.AnalysisContinuousDisabled, null));
				byteCount += SeekPastLeftover(binaryReader, payloadSize, byteCount);
				return byteCount;
			}

			if (fileInfo.Events != null)
			{
				fileInfo.Events.Add(new Event((int)fileInfo.ElapsedTime.TotalSeconds, fileInfo.ElapsedTime.Milliseconds, EventType.AnalysisStarted, null));
			}

			byteCount += SeekPastLeftover(binaryReader, payloadSize, byteCount);

			return byteCount;
		}

		/// <summary>
		/// Maps the result byte to an event type only in analysis states 0 and 10 (results 0–8) and
		/// state 4 (result 7 only). CaseEnd stands for no event here, so every other combination
		/// adds nothing.
		/// </summary>
		private long ParseAnalysisResult(BinaryReader binaryReader, ref FileParseInfo fileInfo)
		{
			long byteCount = 0;

			int payloadSize;
			byteCount += ReadPayloadSizeAndTimestamp(binaryReader, ref fileInfo, out payloadSize);
			if (payloadSize == 0 || IsCorrupt(binaryReader, payloadSize)) return byteCount;

			binaryReader.ReadByte();
			byteCount++;

			byte analysisResult = binaryReader.ReadByte();
			byteCount++;

			binaryReader.ReadByte();
			byteCount++;

			binaryReader.ReadByte();
			byteCount++;

			byte analysisState = binaryReader.ReadByte();
			byteCount++;

			EventType eventType = EventType.CaseEnd;

			switch (analysisState)
			{
				case 0:
				case 10:
					switch (analysisResult)
					{
						case 0:
							eventType = EventType.AnalysisNoResult;
							break;
						case 1:
							eventType = EventType.AnalysisStarted;
							break;
						case 2:
							eventType = EventType.AnalysisPadsOff;
							break;
						case 3:
							eventType = EventType.AnalysisHalt;
							break;
						case 4:
							eventType = EventType.AnalysisNoisyEcg;
							break;
						case 5:
							eventType = EventType.AnalysisShockAdvised;
							break;
						case 6:
							eventType = EventType.AnalysisNoShockAdvised;
							break;
						case 7:
							eventType = EventType.AnalysisCheckPatient;
							break;
						case 8:
							eventType = EventType.AnalysisPadsShort;
							break;
					}
					break;

				case 4:
					if (analysisResult == 7)
					{
						eventType = EventType.AnalysisCheckPatient;
					}
					break;
			}

			if (fileInfo.Events != null && eventType != EventType.CaseEnd)
			{
				fileInfo.Events.Add(new Event((int)fileInfo.ElapsedTime.TotalSeconds, fileInfo.ElapsedTime.Milliseconds, eventType, null));
			}

			byteCount += SeekPastLeftover(binaryReader, payloadSize, byteCount);

			return byteCount;
		}

		/// <summary>
		/// Only 0x01 means on; any other value records the recorder as off.
		/// </summary>
		private long ParseRecorderState(BinaryReader binaryReader, ref FileParseInfo fileInfo)
		{
			long byteCount = 0;

			int payloadSize;
			byteCount += ReadPayloadSizeAndTimestamp(binaryReader, ref fileInfo, out payloadSize);
			if (payloadSize == 0 || IsCorrupt(binaryReader, payloadSize)) return byteCount;

			byte recorderState = binaryReader.ReadByte();
			byteCount++;

			RecorderMode recorderMode;
			if (recorderState == 0x01)
			{
				recorderMode = RecorderMode.On;
			}
			else
			{
				recorderMode = RecorderMode.Off;
			}

			if (fileInfo.Events != null)
			{
				fileInfo.Events.Add(new EventRecorderMode((int)fileInfo.ElapsedTime.TotalSeconds, fileInfo.ElapsedTime.Milliseconds, recorderMode));
			}

			byteCount += SeekPastLeftover(binaryReader, payloadSize, byteCount);

			return byteCount;
		}

		/// <summary>
		/// The size counts the 4 timestamp bytes, so the text is payloadSize - 4 bytes of ASCII,
		/// cut at the first zero byte: size 12 with bytes "CPR" and a zero gives "CPR".
		/// </summary>
		private long ParseCodeMarker(BinaryReader binaryReader, ref FileParseInfo fileInfo)
		{
			long byteCount = 0;

			int payloadSize;
			byteCount += ReadPayloadSizeAndTimestamp(binaryReader, ref fileInfo, out payloadSize);
			if (payloadSize == 0 || IsCorrupt(binaryReader, payloadSize)) return byteCount;

			int textLength = payloadSize - 4;
			byte[] textBytes = binaryReader.ReadBytes(textLength);

			int terminatorIndex = Array.IndexOf(textBytes, (byte)0);
			terminatorIndex = terminatorIndex == -1 ? textBytes.Length : terminatorIndex;

			string codeMarker = Encoding.ASCII.GetString(textBytes.Take(terminatorIndex).ToArray());
			byteCount += textLength;

			if (fileInfo.Events != null)
			{
				fileInfo.Events.Add(new EventCodemarker((int)fileInfo.ElapsedTime.TotalSeconds, fileInfo.ElapsedTime.Milliseconds, codeMarker));
			}

			byteCount += SeekPastLeftover(binaryReader, payloadSize, byteCount);

			return byteCount;
		}
		#endregion  //Header Block

		#region Vital Alarm Settings Block

		/// <summary>
		/// Reads high and low limits and an enable byte (1 enabled, 2 automatic, else disabled) and
		/// records them as alarm settings for the vital chosen by datablockId. An id outside the
		/// four settings ids still consumes the block but adds no event.
		/// </summary>
		private long ParseAlarmSettings(BinaryReader binaryReader, ref FileParseInfo fileInfo, byte datablockId)
		{
			long byteCount = 0;

			int payloadSize;
			byteCount += ReadPayloadSizeAndTimestamp(binaryReader, ref fileInfo, out payloadSize);
			if (payloadSize == 0 || IsCorrupt(binaryReader, payloadSize)) return byteCount;

			short highAlarmBoundary = binaryReader.ReadInt16();
			byteCount += 2;

			short lowAlarmBoundary = binaryReader.ReadInt16();
			byteCount += 2;

			byte rawAlarmType = binaryReader.ReadByte();
			byteCount++;

			binaryReader.ReadByte();
			byteCount++;

			AlarmType alarmType = AlarmType.Unknown;
			switch ((DataBlock)datablockId)
			{
				case DataBlock.AlarmSettingsHeartRate:
					alarmType = AlarmType.HeartRate;
					break;
				case DataBlock.AlarmSettingsSpo2:
					alarmType = AlarmType.Spo2;
					break;
				case DataBlock.AlarmSettingsRespirationRate:
					alarmType = AlarmType.Respiration;
					break;
				case DataBlock.AlarmSettingsEtco2:
					alarmType = AlarmType.Etco2;
					break;
			}

			AlarmEnable alarmEnable;
			switch (rawAlarmType)
			{
				case 1:
					alarmEnable = AlarmEnable.Enabled;
					break;
				case 2:
					alarmEnable = AlarmEnable.Automatic;
					break;
				default:
					alarmEnable = AlarmEnable.Disabled;
					break;
			}

			if (fileInfo.Events != null && alarmType != AlarmType.Unknown)
			{
				fileInfo.Events.Add(new EventAlarmSettings((int)fileInfo.ElapsedTime.TotalSeconds, fileInfo.ElapsedTime.Milliseconds, alarmType, alarmEnable, highAlarmBoundary, lowAlarmBoundary, 0, true));
			}

			byteCount += SeekPastLeftover(binaryReader, payloadSize, byteCount);
			return byteCount;
		}

		/// <summary>
		/// Three 6-byte groups (high, low, type, subtype) for systolic, diastolic and mean, each
		/// giving its own settings event with the same enable mapping as ParseAlarmSettings.
		/// </summary>
		private long ParseNibpAlarmSettings(BinaryReader binaryReader, ref FileParseInfo fileInfo)
		{
			long byteCount = 0;
			AlarmEnable nibpSys, nibpDia, nibpMean;

			int packetSize;
			byteCount += ReadPayloadSizeAndTimestamp(binaryReader, ref fileInfo, out packetSize);
			if (packetSize == 0 || IsCorrupt(binaryReader, packetSize)) return byteCount;

			//Nibp Systollic High
			short systolicHigh = binaryReader.ReadInt16();
			byteCount += 2;

			//Nibp Systollic Low
			short systolicLow = binaryReader.ReadInt16();
			byteCount += 2;

			//Nibp Systollic Alarm Type
			byte systolicAlarmType = binaryReader.ReadByte();
			byteCount++;

			//Nibp Systollic Alarm Sub Type
			binaryReader.ReadByte();
			byteCount++;

			//Nibp Diastollic High
			short diastolicHigh = binaryReader.ReadInt16();
			byteCount += 2;

			//Nibp Diastollic Low
			short diastolicLow = binaryReader.ReadInt16();
			byteCount += 2;

			//Nibp Diastollic Alarm Type
			byte diastolicAlarmType = binaryReader.ReadByte();
			byteCount++;

			//Nibp Diastollic Alarm Sub Type
			binaryReader.ReadByte();
			byteCount++;

			//Nibp MEAN High
			short nibpMeanHigh = binaryReader.ReadInt16();
			byteCount += 2;

			//Nibp Mean Low
			short nibpMeanLow = binaryReader.ReadInt16();
			byteCount += 2;

			//Nibp Mean Alarm Type
			byte nibpMeanAlarmType = binaryReader.ReadByte();
			byteCount++;

			//Nibp Mean Alarm Sub Type
			binaryReader.ReadByte();
			byteCount++;

			if (systolicAlarmType == 0x01)
			{
				nibpSys = AlarmEnable.Enabled;
			}
			else if (systolicAlarmType == 0x02)
			{
				nibpSys = AlarmEnable.Automatic;
			}
			else
			{
				nibpSys = AlarmEnable.Disabled;
			}

			if (diastolicAlarmType == 0x01)
			{
				nibpDia = AlarmEnable.Enabled;
			}
			else if (diastolicAlarmType == 0x02)
			{
				nibpDia = AlarmEnable.Automatic;
			}
			else
			{
				nibpDia = AlarmEnable.Disabled;
			}

			if (nibpMeanAlarmType == 0x01)
			{
				nibpMean = AlarmEnable.Enabled;
			}
			else if (nibpMeanAlarmType == 0x02)
			{
				nibpMean = AlarmEnable.Automatic;
			}
			else
			{
				nibpMean = AlarmEnable.Disabled;
			}

			if (fileInfo.Events != null)
			{
				fileInfo.Events.Add(new EventAlarmSettings((int)fileInfo.ElapsedTime.TotalSeconds, fileInfo.ElapsedTime.Milliseconds, AlarmType.NibpSystolic, nibpSys, systolicHigh, systolicLow, 0, true));
				fileInfo.Events.Add(new EventAlarmSettings((int)fileInfo.ElapsedTime.TotalSeconds, fileInfo.ElapsedTime.Milliseconds, AlarmType.NibpDiastolic, nibpDia, diastolicHigh, diastolicLow, 0, true));
				fileInfo.Events.Add(new EventAlarmSettings((int)fileInfo.ElapsedTime.TotalSeconds, fileInfo.ElapsedTime.Milliseconds, AlarmType.NibpMean, nibpMean, nibpMeanHigh, nibpMeanLow, 0, true));
			}

			byteCount += SeekPastLeftover(binaryReader, packetSize, byteCount);

			return byteCount;
		}

		/// <summary>
		/// Reads one settings byte and derives a threshold from its low two bits and a sensitivity
		/// from a higher bit, then records both in one SpO2 settings event.
		/// </summary>
		private long ParseSpo2Settings(BinaryReader binaryReader, ref FileParseInfo fileInfo)
		{
			long byteCount = 0;

			//Payload size (Big Endian).
			int payloadSize;
			byteCount += ReadPayloadSizeAndTimestamp(binaryReader, ref fileInfo, out payloadSize);
			if (payloadSize == 0 || IsCorrupt(binaryReader, payloadSize)) return byteCount;

			byte rawSensitivity = binaryReader.ReadByte();
			byteCount++;

            short threshold = 0x04;
            // The value is masked with 0x03, so the threshold is 0x08 only when the low bits read
            // 0x01 and 0x10 only when they read 0x02; anything else keeps 0x04.
            switch (rawSensitivity & 0x03)
            {
                case 0x01:
                    threshold = 0x08;
                    break;
                case 0x02:
                    threshold = 0x10;
                    break;
            }

            Sensitivity sensitivity = Sensitivity.Normal;

            // (byte & 0x16) >> 4 can only be 0 or 1, so High depends on bit 0x10 alone.
            switch ((rawSensitivity & 0x16) >> 4)
            {
                case 0x01:
                    sensitivity = Sensitivity.High;
                    break;
            }

            if (fileInfo.Events != null)
            {
                fileInfo.Events.Add(new EventSettingsSpo2(
                    (int)fileInfo.ElapsedTime.TotalSeconds,
                    fileInfo.ElapsedTime.Milliseconds,
                    threshold,
                    sensitivity));
            }

            byteCount += SeekPastLeftover(binaryReader, payloadSize, byteCount);

			return byteCount;
		}

		/// <summary>
		/// Raw 0–3 map to off, on, suspended and silenced; anything else stays Unknown.
		/// </summary>
		private long ParseAlarmButtonStatus(BinaryReader binaryReader, ref FileParseInfo fileInfo)
		{
			long byteCount = 0;

			int payloadSize;
			byteCount += ReadPayloadSizeAndTimestamp(binaryReader, ref fileInfo, out payloadSize);
			if (payloadSize == 0 || IsCorrupt(binaryReader, payloadSize)) return byteCount;

			byte rawAlarmSilenceStatus = binaryReader.ReadByte();
			byteCount++;

			AlarmButtonStatus status = AlarmButtonStatus.Unknown;

			switch (rawAlarmSilenceStatus)
			{
				case 3:
					status = AlarmButtonStatus.Silenced;
					break;

				case 2:
					status = AlarmButtonStatus.Suspended;
					break;

				case 1:
					status = AlarmButtonStatus.On;
					break;

				case 0:
					status = AlarmButtonStatus.Off;
					break;
			}

			if (fileInfo.Events != null)
			{
				fileInfo.Events.Add(new EventAlarmButtonStatus((int)fileInfo.ElapsedTime.TotalSeconds, fileInfo.ElapsedTime.Milliseconds, status));
			}

			byteCount += SeekPastLeftover(binaryReader, payloadSize, byteCount);

			return byteCount;
		}
		#endregion  //Vital Alarm Settings Block
		#region Pacer Blocks

		/// <summary>
		/// Only 0x01 enables the pacer; any other value records it as disabled.
		/// </summary>
		private long ParsePacerOn(BinaryReader binaryReader, ref FileParseInfo fileInfo)
		{
			long byteCount = 0;

			int payloadSize;
			byteCount += ReadPayloadSizeAndTimestamp(binaryReader, ref fileInfo, out payloadSize);
			if (payloadSize == 0 || IsCorrupt(binaryReader, payloadSize)) return byteCount;

			bool val = (binaryReader.ReadByte() == 0x01);
			byteCount++;

			if (fileInfo.Events != null)
			{
				fileInfo.Events.Add(new EventPace((int)fileInfo.ElapsedTime.TotalSeconds, fileInfo.ElapsedTime.Milliseconds, val ? PacerState.Enabled : PacerState.Disabled));
			}

			byteCount += SeekPastLeftover(binaryReader, payloadSize, byteCount);

			return byteCount;
		}

		/// <summary>
		/// Same single-byte on/off rule as ParsePacerOn.
		/// </summary>
		private long ParseAsyncPace(BinaryReader binaryReader, ref FileParseInfo fileInfo)
		{
			long byteCount = 0;

			int payloadSize;
			byteCount += ReadPayloadSizeAndTimestamp(binaryReader, ref fileInfo, out payloadSize);
			if (payloadSize == 0 || IsCorrupt(binaryReader, payloadSize)) return byteCount;

			byte val = binaryReader.ReadByte();
			byteCount++;

			if (fileInfo.Events != null)
			{
				fileInfo.Events.Add(new EventAsyncPace((int)fileInfo.ElapsedTime.TotalSeconds, fileInfo.ElapsedTime.Milliseconds, val == 0x01));
			}

			byteCount += SeekPastLeftover(binaryReader, payloadSize, byteCount);

			return byteCount;
		}

		/// <summary>
		/// The current byte goes into the event as read, without scaling.
		/// </summary>
		private long ParsePaceCurrent(BinaryReader binaryReader, ref FileParseInfo fileInfo)
		{
			long byteCount = 0;

			int payloadSize;
			byteCount += ReadPayloadSizeAndTimestamp(binaryReader, ref fileInfo, out payloadSize);
			if (payloadSize == 0 || IsCorrupt(binaryReader, payloadSize)) return byteCount;

			byte val = binaryReader.ReadByte();
			byteCount++;

			if (fileInfo.Events != null)
			{
				fileInfo.Events.Add(new EventPaceCurrent((int)fileInfo.ElapsedTime.TotalSeconds, fileInfo.ElapsedTime.Milliseconds, val));
			}

			byteCount += SeekPastLeftover(binaryReader, payloadSize, byteCount);

			return byteCount;
		}

		/// <summary>
		/// The rate byte goes into the event as read, without scaling.
		/// </summary>
		private long ParsePaceRate(BinaryReader binaryReader, ref FileParseInfo fileInfo)
		{
			long byteCount = 0;

			int payloadSize;
			byteCount += ReadPayloadSizeAndTimestamp(binaryReader, ref fileInfo, out payloadSize);
			if (payloadSize == 0 || IsCorrupt(binaryReader, payloadSize)) return byteCount;

			byte val = binaryReader.ReadByte();
			byteCount++;

			if (fileInfo.Events != null)
			{
				fileInfo.Events.Add(new EventPaceRate((int)fileInfo.ElapsedTime.TotalSeconds, fileInfo.ElapsedTime.Milliseconds, val));
			}

			byteCount += SeekPastLeftover(binaryReader, payloadSize, byteCount);

			return byteCount;
		}
		#endregion //Pacer Blocks
		#region Configuration Blocks

		/// <summary>
		/// Stores the cable in fileInfo.CableId, which ParseWaveform checks to relabel limb leads;
		/// unknown codes leave Unspecified.
		/// </summary>
		private long ParseEcgCableId(BinaryReader binaryReader, ref FileParseInfo fileInfo)
		{
			long byteCount = 0;

			int payloadSize;
			byteCount += ReadPayloadSizeAndTimestamp(binaryReader, ref fileInfo, out payloadSize);
			if (payloadSize == 0 || IsCorrupt(binaryReader, payloadSize)) return byteCount;

			byte cableId = binaryReader.ReadByte();
			byteCount++;

			fileInfo.CableId = EcgCableId.Unspecified;

			switch (cableId)
			{
				case 0: fileInfo.CableId = EcgCableId.ThreeWire; break;
				case 1: fileInfo.CableId = EcgCableId.FourWire; break;
				case 2: fileInfo.CableId = EcgCableId.FiveWire; break;
				case 3: fileInfo.CableId = EcgCableId.TenWire; break;
				case 4: fileInfo.CableId = EcgCableId.ThirteenWire; break;
				case 5: fileInfo.CableId = EcgCableId.FifteenWire; break;
				case 6: fileInfo.CableId = EcgCableId.Mwp; break;
			}

			if (fileInfo.Events != null)
			{
				fileInfo.Events.Add(new EventEcgCableId((int)fileInfo.ElapsedTime.TotalSeconds, fileInfo.ElapsedTime.Milliseconds, fileInfo.CableId, CableType.Ecg));
			}

			byteCount += SeekPastLeftover(binaryReader, payloadSize, byteCount);

			return byteCount;
		}

		/// <summary>
		/// Records the system mode and whether it is a defib mode (3 or 4). Leaving defib mode
		/// turns sync off and notes when, which stops IsQrs from marking later ECG samples until a
		/// DefibSync block turns sync on again. Unknown codes keep ManualPace.
		/// </summary>
		private long ParseSystemMode(BinaryReader binaryReader, ref FileParseInfo fileInfo)
		{
			long byteCount = 0;

			int payloadSize;
			byteCount += ReadPayloadSizeAndTimestamp(binaryReader, ref fileInfo, out payloadSize);
			if (payloadSize == 0 || IsCorrupt(binaryReader, payloadSize)) return byteCount;

			byte rawMode = binaryReader.ReadByte();
			byteCount++;

			bool defibMode = false;
			SystemMode systemMode = SystemMode.ManualPace;

			switch (rawMode)
			{
				case 0: systemMode = SystemMode.Off; break;
				case 1: systemMode = SystemMode.ManualPace; break;
				case 2: systemMode = SystemMode.ManualMonitor; break;
				case 3:
					systemMode = SystemMode.ManualDefib;
					defibMode = true;
					break;
				case 4:
					systemMode = SystemMode.AutoDefib;
					defibMode = true;
					break;
				case 5: systemMode = SystemMode.AutoMonitor; break;
				case 6: systemMode = SystemMode.StandBy; break;
				case 7: systemMode = SystemMode.SystemConfiguration; break;
				case 8: systemMode = SystemMode.ManufacturingConfiguration; break;
				case 9: systemMode = SystemMode.SystemCalibration; break;
				case 10: systemMode = SystemMode.Mentor; break;
				case 11: systemMode = SystemMode.Biomedical; break;
				case 12: systemMode = SystemMode.PaceOrAuto; break;
				case 13: systemMode = SystemMode.NibpService; break;
				case 14: systemMode = SystemMode.Utility; break;
				case 15: systemMode = SystemMode.AcCharger; break;
				case 16: systemMode = SystemMode.DataTransfer; break;
				case 17: systemMode = SystemMode.DeviceCheck; break;
				case 20: systemMode = SystemMode.PowerDownCaseUploadMode; break;
				case 21: systemMode = SystemMode.DeviceCheckCaseUploadMode; break;
			}

			if (fileInfo.Events != null)
			{
				fileInfo.Events.Add(new EventSystemMode((int)fileInfo.ElapsedTime.TotalSeconds, fileInfo.ElapsedTime.Milliseconds, systemMode));
			}

			if (!defibMode && fileInfo.SyncMode != SyncState.Disabled)
			{
				fileInfo.SyncMode = SyncState.Disabled;
				fileInfo.SyncModeChanged = fileInfo.ElapsedTime;

				DiagnosticsWriteLine(Strings.ParseStart, DataBlock.SystemMode, binaryReader.BaseStream.Position,
					fileInfo.ElapsedTime.TotalSeconds, "Sync disabled.");
			}

			byteCount += SeekPastLeftover(binaryReader, payloadSize, byteCount);

			return byteCount;
		}

		/// <summary>
		/// Maps platform and electrode codes to an electrode type; the pediatric byte matters only
		/// for platform 0, code 0. Unlisted codes leave Open and Unspecified.
		/// </summary>
		private long ParseElectrode(BinaryReader binaryReader, ref FileParseInfo fileInfo)
		{
			long byteCount = 0;

			int payloadSize;
			byteCount += ReadPayloadSizeAndTimestamp(binaryReader, ref fileInfo, out payloadSize);
			if (payloadSize == 0 || IsCorrupt(binaryReader, payloadSize)) return byteCount;

			byte platform = binaryReader.ReadByte();
			byteCount++;

			byte electrode = binaryReader.ReadByte();
			byteCount++;

			bool pediatric = Convert.ToBoolean(binaryReader.ReadByte());
			byteCount++;

			ElectrodeType electrodeType = ElectrodeType.Open;
			ElectrodePlatform electrodePlatform = ElectrodePlatform.Unspecified;

			switch (platform)
			{
				case 0:
					electrodePlatform = ElectrodePlatform.RSeries;
					switch (electrode)
					{
						case 0: electrodeType = pediatric ? ElectrodeType.RseriesBasicPeds : ElectrodeType.RSeriesBasic; break;
						case 1: electrodeType = ElectrodeType.RSeriesBasicMwp; break;
						case 2: electrodeType = ElectrodeType.RSeriesBasicCpr; break;
						case 3: electrodeType = ElectrodeType.RSeriesBasicMwpCpr; break;
						case 4: electrodeType = ElectrodeType.RSeriesThreeLead; break;
						case 6: electrodeType = ElectrodeType.PediatricCpr; break;
					}
					break;

				case 1:
					electrodePlatform = ElectrodePlatform.Paddle;
					switch (electrode)
					{
						case 0: electrodeType = ElectrodeType.NoCableFault; break;
						case 1: electrodeType = ElectrodeType.PadsOrNoAccessoryConnected; break;
						case 2: electrodeType = ElectrodeType.AutoclavableExternalPadsWithoutDischargeButtons; break;
						case 3: electrodeType = ElectrodeType.StatPadzAdult; break;
						case 4: electrodeType = ElectrodeType.InternalPaddlesWithoutDischargeButtons; break;
						case 5: electrodeType = ElectrodeType.InternalPaddlesWithDischargeButtons; break;
						case 6: electrodeType = ElectrodeType.ExternalPaddles; break;
						case 7: electrodeType = ElectrodeType.SpareFault; break;
					}
					break;

				case 2:
					electrodePlatform = ElectrodePlatform.AedPlus;
					switch (electrode)
					{
						case 0: electrodeType = ElectrodeType.SparePaddle0; break;
						case 1: electrodeType = ElectrodeType.SparePaddle1; break;
						case 2: electrodeType = ElectrodeType.SparePaddle2; break;
						case 3: electrodeType = ElectrodeType.SparePaddle3; break;
						case 4: electrodeType = ElectrodeType.SparePaddle4; break;
						case 5: electrodeType = ElectrodeType.Simulator; break;
						case 6: electrodeType = ElectrodeType.Trainer; break;
						case 7: electrodeType = ElectrodeType.CycleTester; break;
						case 8: electrodeType = ElectrodeType.MegaCprPulsePed; break;
						case 9: electrodeType = ElectrodeType.MegaCprPulseAdult; break;
						case 10: electrodeType = ElectrodeType.MegaCprPed; break;
						case 11: electrodeType = ElectrodeType.MegaCprAdult; break;
						case 12: electrodeType = ElectrodeType.MegaPed; break;
						case 13: electrodeType = ElectrodeType.MegaAdult; break;
						case 14: electrodeType = ElectrodeType.StatPadzPed; break;
						case 15: electrodeType = ElectrodeType.StatPadz; break;
					}
					break;
			}

			if (fileInfo.Events != null)
			{
				fileInfo.Events.Add(new EventElectrode((int)fileInfo.ElapsedTime.TotalSeconds, fileInfo.ElapsedTime.Milliseconds, ComponentStatus.Normal, electrodeType, PatientImpedance.NotApplicable, electrodePlatform));
			}

			byteCount += SeekPastLeftover(binaryReader, payloadSize, byteCount);

			return byteCount;
		}

		/// <summary>
		/// 4 ready, 3 hold, 2 charge, 1 idle, anything else off.
		/// </summary>
		private long ParseDefibState(BinaryReader binaryReader, ref FileParseInfo fileInfo)
		{
			long byteCount = 0;

			int payloadSize;
			byteCount += ReadPayloadSizeAndTimestamp(binaryReader, ref fileInfo, out payloadSize);
			if (payloadSize == 0 || IsCorrupt(binaryReader, payloadSize)) return byteCount;

			byte rawState = binaryReader.ReadByte();
			byteCount++;

			DefibState defibState;
			switch (rawState)
			{
				case 4:
					defibState = DefibState.Ready;
					break;
				case 3:
					defibState = DefibState.Hold;
					break;
				case 2:
					defibState = DefibState.Charge;
					break;
				case 1:
					defibState = DefibState.Idle;
					break;
				default:
					defibState = DefibState.Off;
					break;
			}

			if (fileInfo.Events != null)
			{
				fileInfo.Events.Add(new EventDefibState((int)fileInfo.ElapsedTime.TotalSeconds, fileInfo.ElapsedTime.Milliseconds, defibState));
			}

			byteCount += SeekPastLeftover(binaryReader, payloadSize, byteCount);

			return byteCount;
		}

		/// <summary>
		/// Sets the sync mode (1 internal, 2 remote, else disabled) and its change time, which
		/// IsQrs compares with sample times so only samples from this moment on can carry a QRS
		/// mark.
		/// </summary>
		private long ParseDefibSync(BinaryReader binaryReader, ref FileParseInfo fileInfo)
		{
			long byteCount = 0;

			int payloadSize;
			byteCount += ReadPayloadSizeAndTimestamp(binaryReader, ref fileInfo, out payloadSize);
			if (payloadSize == 0 || IsCorrupt(binaryReader, payloadSize)) return byteCount;

			byte rawSync = binaryReader.ReadByte();
			byteCount++;

			switch (rawSync)
			{
				case 1:
					fileInfo.SyncMode = SyncState.Internal;
					break;
				case 2:
					fileInfo.SyncMode = SyncState.Remote;
					break;
				default:
					fileInfo.SyncMode = SyncState.Disabled;
					break;
			}

			fileInfo.SyncModeChanged = fileInfo.ElapsedTime;

			if (fileInfo.Events != null)
			{
				fileInfo.Events.Add(new EventSyncMode((int)fileInfo.ElapsedTime.TotalSeconds, fileInfo.ElapsedTime.Milliseconds, fileInfo.SyncMode));
			}

			DiagnosticsWriteLine(Strings.ParseStart, DataBlock.DefibSync, binaryReader.BaseStream.Position,
				fileInfo.ElapsedTime.TotalSeconds, fileInfo.SyncMode.Description());

			byteCount += SeekPastLeftover(binaryReader, payloadSize, byteCount);

			return byteCount;
		}

		/// <summary>
		/// Sets fileInfo.Lead, which labels and validates the ECG samples that follow; codes above
		/// 0x12 leave Unknown.
		/// </summary>
		private long ParseEcgLeadSelection(BinaryReader binaryReader, ref FileParseInfo fileInfo)
		{
			long byteCount = 0;

			int payloadSize;
			byteCount += ReadPayloadSizeAndTimestamp(binaryReader, ref fileInfo, out payloadSize); if (payloadSize == 0 || IsCorrupt(binaryReader, payloadSize)) return byteCount;

			byte lead = binaryReader.ReadByte();
			byteCount++;

			fileInfo.Lead = LeadType.Unknown;

			switch (lead)
			{
				case 0x00: fileInfo.Lead = LeadType.MFE; break;
				case 0x01: fileInfo.Lead = LeadType.I; break;
				case 0x02: fileInfo.Lead = LeadType.II; break;
				case 0x03: fileInfo.Lead = LeadType.III; break;
				case 0x04: fileInfo.Lead = LeadType.AVR; break;
				case 0x05: fileInfo.Lead = LeadType.AVL; break;
				case 0x06: fileInfo.Lead = LeadType.AVF; break;
				case 0x07: fileInfo.Lead = LeadType.V1; break;
				case 0x08: fileInfo.Lead = LeadType.V2; break;
				case 0x09: fileInfo.Lead = LeadType.V3; break;
				case 0x0A: fileInfo.Lead = LeadType.V4; break;
				case 0x0B: fileInfo.Lead = LeadType.V5; break;
				case 0x0C: fileInfo.Lead = LeadType.V6; break;
				case 0x0D: fileInfo.Lead = LeadType.V4R; break;
				case 0x0E: fileInfo.Lead = LeadType.V8; break;
				case 0x0F: fileInfo.Lead = LeadType.V9; break;
				case 0x10: fileInfo.Lead = LeadType.V5R; break;
				case 0x11: fileInfo.Lead = LeadType.V6R; break;
				case 0x12: fileInfo.Lead = LeadType.V7; break;
			}

			if (fileInfo.Events != null)
			{
				fileInfo.Events.Add(new EventLead((int)fileInfo.ElapsedTime.TotalSeconds, fileInfo.ElapsedTime.Milliseconds, fileInfo.Lead));
			}

			byteCount += SeekPastLeftover(binaryReader, payloadSize, byteCount);

			DiagnosticsWriteLine(Strings.ParseStart, DataBlock.EcgLeadSelection, binaryReader.BaseStream.Position,
				fileInfo.ElapsedTime.TotalSeconds, fileInfo.Lead.Description());

			return byteCount;
		}

		/// <summary>
		/// Unknown codes keep the previous gain, which starts at One; the event still records it.
		/// </summary>
		private long ParseEcgSizeSelection(BinaryReader binaryReader, ref FileParseInfo fileInfo)
		{
			long byteCount = 0;

			int payloadSize;
			byteCount += ReadPayloadSizeAndTimestamp(binaryReader, ref fileInfo, out payloadSize);
			if (payloadSize == 0 || IsCorrupt(binaryReader, payloadSize)) return byteCount;

			byte rawGain = binaryReader.ReadByte();
			byteCount++;

			switch (rawGain)
			{
				case 0: fileInfo.Gain = GainSetting.Half; break;
				case 1: fileInfo.Gain = GainSetting.One; break;
				case 2: fileInfo.Gain = GainSetting.OneAndAHalf; break;
				case 3: fileInfo.Gain = GainSetting.Two; break;
				case 4: fileInfo.Gain = GainSetting.Three; break;
			}

			if (fileInfo.Events != null)
			{
				fileInfo.Events.Add(new EventGain((int)fileInfo.ElapsedTime.TotalSeconds, fileInfo.ElapsedTime.Milliseconds, fileInfo.Gain));
			}

			byteCount += SeekPastLeftover(binaryReader, payloadSize, byteCount);

			return byteCount;
		}

		/// <summary>
		/// Reads the payload after the timestamp as one blob and takes fields at fixed offsets,
		/// each only when the blob is long enough: byte 15 gives the unit type (0x01 maps to 1,
		/// else 0), bytes 20–30 the unit id and bytes 32–43 a serial number. Example: size 50
		/// leaves 46 bytes, enough for all three.
		/// </summary>
		private long ParseUnitConfiguration(BinaryReader binaryReader, ref FileParseInfo fileInfo, ref IDefibConfig defibConfig)
		{
			long byteCount = 0;

			// Set before the size check so a rejected block still leaves None.
			defibConfig.UnitType = UnitType.None;

			int payloadSize;
			byteCount += ReadPayloadSizeAndTimestamp(binaryReader, ref fileInfo, out payloadSize);
			if (payloadSize == 0 || IsCorrupt(binaryReader, payloadSize)) return byteCount;

			// The size counts the timestamp; byteCount - 1 is the timestamp length, so the size
			// byte itself is not subtracted.
			long bytesRead = payloadSize - (byteCount - 1);

			//Block of bytes we read.
			byte[] blob = binaryReader.ReadBytes((int)bytesRead);

			byteCount += bytesRead;

			if (bytesRead >= 16)
			{
				defibConfig.UnitType = (UnitType)((blob[15] == 0x01) ? 1 : 0);
			}

			if (bytesRead >= 31)
			{
				defibConfig.UnitId = Encoding.ASCII.GetString(blob.Skip(20).Take(11).ToArray());
			}

			if (bytesRead >= 44)
			{
				string shortSerialNumber = Encoding.ASCII.GetString(blob.Skip(32).Take(12).ToArray()).TrimEnd('\0');

				// Two characters and five digits anywhere in the text end the method and keep the
				// serial number from the header; only other text matching UIDPattern replaces
				// FullSerialNumber. The whole blob was already read, so no seek is needed.
				if (Regex.IsMatch(shortSerialNumber, @"..\d{5}"))
					return byteCount;

				if (Regex.IsMatch(shortSerialNumber, Resources.UIDPattern, RegexOptions.IgnoreCase))
				{
					defibConfig.FullSerialNumber = shortSerialNumber;
				}
			}

			return byteCount;
		}

		/// <summary>
		/// Turns an alarm state byte (1 low, 2 high, else none) into an alarm event and a new vital
		/// that repeats the last known value with the new state. The state is also stored so
		/// ParseVital attaches it to later readings. Heart rate and pulse rate alarms both build a
		/// heart rate vital from HeartRateVital, and with no earlier reading the value is 0.
		/// </summary>
		private long ParseVitalAlarm(BinaryReader binaryReader, ref FileParseInfo fileInfo, byte datablockId)
		{
			long byteCount = 0;

			int payloadSize;
			byteCount += ReadPayloadSizeAndTimestamp(binaryReader, ref fileInfo, out payloadSize);
			if (payloadSize == 0 || IsCorrupt(binaryReader, payloadSize)) return byteCount;

			//Alarm status
			int alarmStatus = binaryReader.ReadByte();
			byteCount++;

			VitalAlarm vitalAlarm;
			switch (alarmStatus)
			{
				case 0x01:
					vitalAlarm = VitalAlarm.Low;
					break;

				case 0x02:
					vitalAlarm = VitalAlarm.High;
					break;

				default:
					vitalAlarm = VitalAlarm.None;
					break;
			}

			//Check to see if we need to generate events.
			var totalSeconds = (int)fileInfo.ElapsedTime.TotalSeconds;
			var milliseconds = fileInfo.ElapsedTime.Milliseconds;
			var type = EventType.None;

			IVital vital = null;
			switch (datablockId)
			{
				case (byte)DataBlock.AlarmHeartRate:
					type = EventType.AlarmHeartRate;
					fileInfo.HeartRateAlarm = vitalAlarm;
					vital = new VitalHeartRate(totalSeconds, milliseconds, (fileInfo.HeartRateVital == null ? (short)0 : fileInfo.HeartRateVital.Rate), vitalAlarm, HeartRateSource.Unspecified) as IVitalHeartRate;
					fileInfo.HeartRateVital = vital as IVitalHeartRate;
					break;

				case (byte)DataBlock.AlarmPulseRate:
					type = EventType.AlarmPulseRate;
					fileInfo.PulseRateAlarm = vitalAlarm;
					vital = new VitalHeartRate(totalSeconds, milliseconds, (fileInfo.HeartRateVital == null ? (short)0 : fileInfo.HeartRateVital.Rate), vitalAlarm, HeartRateSource.Unspecified) as IVitalHeartRate;
					fileInfo.HeartRateVital = vital as IVitalHeartRate;
					break;

				case (byte)DataBlock.AlarmSpo2:
					type = EventType.AlarmSpo2;
					fileInfo.Spo2Alarm = vitalAlarm;
					vital = new VitalSpo2(totalSeconds,
						milliseconds,
						vitalAlarm,
						(fileInfo.Spo2Vital == null ? (short)0 : fileInfo.Spo2Vital.Percentage)) as IVitalSpo2;
					fileInfo.Spo2Vital = vital as IVitalSpo2;
					break;

				case (byte)DataBlock.AlarmEtco2:
					type = EventType.AlarmEtco2;
					fileInfo.Etco2Alarm = vitalAlarm;
					vital = new VitalEtco2(
						totalSeconds,
						milliseconds,
						(fileInfo.Etco2Vital == null ? 0 : fileInfo.Etco2Vital.Value),
						fileInfo.Etco2Units,
						vitalAlarm) as IVitalEtco2;
					fileInfo.Etco2Vital = vital as IVitalEtco2;
					break;

				case (byte)DataBlock.AlarmRespirationRate:
					type = EventType.AlarmRespiration;
					fileInfo.RespirationAlarm = vitalAlarm;
					vital = new VitalRespirationRate(
						totalSeconds,
						milliseconds,
						(fileInfo.RespirationVital == null ? (short)0 : fileInfo.RespirationVital.Rate),
						vitalAlarm,
						RespirationSource.Unspecified) as IVitalRespirationRate;
					fileInfo.RespirationVital = vital as IVitalRespirationRate;
					break;
			}

			if (fileInfo.Events != null && type != EventType.None)
			{
				fileInfo.Events.Add(new EventAlarm(totalSeconds, milliseconds, type, vitalAlarm));
			}
			if (fileInfo.Vitals != null && vital != null)
			{
				fileInfo.Vitals.Add(vital);
			}

			byteCount += SeekPastLeftover(binaryReader, payloadSize, byteCount);

			return byteCount;
		}

		/// <summary>
		/// Reads one 16-bit value, builds the matching vital with the alarm state last set by
		/// ParseVitalAlarm, and keeps it as the latest vital of its kind. Out-of-range values
		/// become -1: SpO2 outside 0–100, respiration outside 0–150, EtCO2 outside 0–100 in mmHg or
		/// 0–133 in kPa and percent. Heart and pulse rate are not range-checked and both replace
		/// HeartRateVital.
		/// </summary>
		private long ParseVital(BinaryReader binaryReader, ref FileParseInfo fileInfo, byte datablockId)
		{
			long byteCount = 0;

			int payloadSize;
			byteCount += ReadPayloadSizeAndTimestamp(binaryReader, ref fileInfo, out payloadSize);
			if (payloadSize == 0 || IsCorrupt(binaryReader, payloadSize)) return byteCount;

			//Value
			short value = binaryReader.ReadInt16();
			byteCount += 2;

			IVital vital = null;
			var totalSeconds = (int)fileInfo.ElapsedTime.TotalSeconds;
			var milliseconds = fileInfo.ElapsedTime.Milliseconds;

			switch (datablockId)
			{
				case (byte)DataBlock.HeartRate:
					vital = new VitalHeartRate(totalSeconds, milliseconds, value, (fileInfo.HeartRateAlarm), HeartRateSource.Unspecified);
					fileInfo.HeartRateVital = (VitalHeartRate)vital;
					break;

				case (byte)DataBlock.PulseRate:
					vital = new VitalHeartRate(totalSeconds, milliseconds, value, (fileInfo.PulseRateAlarm), HeartRateSource.Unspecified);
					fileInfo.HeartRateVital = (VitalHeartRate)vital;
					break;

				case (byte)DataBlock.Spo2:
					if (value < 0 || value > 100) value = -1;
					vital = new VitalSpo2(totalSeconds, milliseconds, fileInfo.Spo2Alarm, value);
					fileInfo.Spo2Vital = (VitalSpo2)vital;
					break;

				case (byte)DataBlock.Etco2:
					//Min, Max.
					short[] minMaxEtco2 = { 0, 133 };

					// Units come from the last EtCO2 configuration block, so its position before
					// the readings decides the range: 120 is kept in kPa but becomes -1 in mmHg.
					switch (fileInfo.Etco2Units)
					{
						case Co2Units.Mmhg:
							if (value < 0 || value > 100) value = -1;
							break;
						case Co2Units.Percent:
						case Co2Units.Kpa:
							if (value < minMaxEtco2[0] || value > minMaxEtco2[1]) value = -1;
							break;
					}

					vital = new VitalEtco2(totalSeconds, milliseconds, value, fileInfo.Etco2Units, fileInfo.Etco2Alarm);
					fileInfo.Etco2Vital = (VitalEtco2)vital;
					break;

				case (byte)DataBlock.RespirationRate:
					if (value < 0 || value > 150) value = -1;
					vital = new VitalRespirationRate(totalSeconds, milliseconds, value, (fileInfo.RespirationAlarm), RespirationSource.Unspecified);
					fileInfo.RespirationVital = (VitalRespirationRate)vital;
					break;
			}

			if (fileInfo.Vitals != null && vital != null)
			{
				fileInfo.Vitals.Add(vital);
			}

			byteCount += SeekPastLeftover(binaryReader, payloadSize, byteCount);

			return byteCount;
		}

		#endregion  //Configuration Blocks

		#region Waveform Block

		/// <summary>
		/// Reads one waveform block: channel, tick, the start tick of the samples, sample count and
		/// interval, then the 16-bit samples. Channel 1 is ECG, 2 CPR, 4 SpO2 and 5 EtCO2, each
		/// decoded only when its output list was requested; otherwise the samples are sought past.
		/// Sample i is timed at the block's elapsed time plus i * interval: 10.000 s with a 4 ms
		/// interval puts sample 3 at 10.012 s.
		/// </summary>
		private long ParseWaveform(BinaryReader binaryReader, ref FileParseInfo fileInfo)
		{
			long byteCount = 0;

			int blockSize;

			//Payload size.
			byteCount += ReadPayloadSize(binaryReader, out blockSize);
			if (blockSize == 0 || IsCorrupt(binaryReader, blockSize)) return byteCount;

			//Waveform channel
			byte channel = binaryReader.ReadByte();
			byteCount++;

			//Reserved
			binaryReader.ReadByte();
			byteCount++;

			// Here the timestamp follows the channel and reserved bytes, which is why
			// ReadPayloadSizeAndTimestamp is not used.
			byteCount += ReadTimestamp(binaryReader, ref fileInfo);

			// UTC time
			var utcTime = binaryReader.ReadInt32(); byteCount += 4;

			//Number of samples in this block.
			short waveformSampleCount = binaryReader.ReadInt16();
			byteCount += 2;
			// A rejected sample count means the block cannot be trusted, so SyncUp takes over to
			// find the next block.
			if (IsCorrupt(binaryReader, waveformSampleCount))
				return byteCount + SyncUp(binaryReader);

			byte waveformFlags = binaryReader.ReadByte();
			byteCount++;

			//Sample interval (ms)
			byte sampleInterval = binaryReader.ReadByte();
			byteCount++;

			binaryReader.ReadInt16();
			byteCount += 2;

			binaryReader.ReadInt16();
			byteCount += 2;

			// Earliest waveform time seen in the pass.
			if (fileInfo.FirstWaveformTime == TimeSpan.Zero || fileInfo.ElapsedTime < fileInfo.FirstWaveformTime)
				fileInfo.FirstWaveformTime = fileInfo.ElapsedTime;

			//Waveform values
			var span = fileInfo.ElapsedTime;
			var currentTimeMilliseconds = span.TotalMilliseconds;
			// Bytes still to skip; each decoding case sets it to 0 after reading the samples
			// itself.
			long payloadSize = waveformSampleCount * 2;

			DiagnosticsWriteLine(Strings.ParseStart, DataBlock.Waveform, binaryReader.BaseStream.Position,
				fileInfo.ElapsedTime.TotalSeconds, String.Format("{0},{1},{2},{3}", waveformFlags, waveformSampleCount, channel, utcTime));

			switch (channel)
			{
				case 0x01:
					// WaveformTick starts at the block's start tick and advances by the interval
					// per sample, keeping it on the same clock as the ticks inside EcgStatus
					// blocks.
					fileInfo.WaveformTick = utcTime;
					if (fileInfo.Ecg != null)
					{
						payloadSize = 0;
						var syncTick = fileInfo.SyncTick;
						// Statuses collected by the preparse for the current power-on session;
						// with none, an empty timeline makes every sample use the fallback status.
						var leadStatuses = fileInfo.EcgStatuses?.FirstOrDefault(entry => entry.Key == syncTick).Value ?? new EcgStatusTimeline();
						var effectiveLeadId = fileInfo.Lead;

						// With an MWP cable, leads I, II and III are stored as P1, P2 and P3,
						// while validity below is still checked against fileInfo.Lead.
						if (fileInfo.CableId == EcgCableId.Mwp)
						{
							switch (fileInfo.Lead)
							{
								case LeadType.I:
									effectiveLeadId = LeadType.P1;
									break;
								case LeadType.II:
									effectiveLeadId = LeadType.P2;
									break;
								case LeadType.III:
									effectiveLeadId = LeadType.P3;
									break;
							}
						}

						for (int i = 0; i < waveformSampleCount; ++i)
						{
							// The status is refreshed on the first sample and whenever a status
							// was logged exactly at this tick; between such ticks the last one
							// stays in force, and GetStatus returns the newest status at or before
							// the tick.
							if (fileInfo.CurrentEcgStatus == null || leadStatuses.ContainsKey(fileInfo.WaveformTick))
							{
								fileInfo.CurrentEcgStatus = leadStatuses.GetStatus(fileInfo.WaveformTick);
							}

							var ms = TimeSpan.FromMilliseconds(currentTimeMilliseconds + i * sampleInterval);
							var value = binaryReader.ReadInt16();
							byteCount += 2;

							// A high fault replaces the sample with a fixed 100 before scaling.
							var rawValue = fileInfo.CurrentEcgStatus.GetHighFault() ? 100 : value;

							// Scaled by a fixed factor and truncated: raw 100 gives (short)3224.37
							// = 3224.
							var sample = (short)(rawValue * 32.243712);

							var valid = fileInfo.CurrentEcgStatus.IsLeadValid(fileInfo.Lead);

							const PacerDetectionTypes pacerDetectionType = PacerDetectionTypes.None;
							var qrs = IsQrs(fileInfo, ms);
							var dataSampleEcg = new DataSampleEcg((int)ms.TotalSeconds, ms.Milliseconds, sample, valid, qrs, false, false, pacerDetectionType, effectiveLeadId, fileInfo.Gain);

							fileInfo.Ecg.Add(dataSampleEcg);

							fileInfo.WaveformTick += sampleInterval;
						}
					}
					break;

				case 0x02:
					if (fileInfo.Cpr != null)
					{
						payloadSize = 0;

						for (int i = 0; i < waveformSampleCount; ++i)
						{
							var ms = TimeSpan.FromMilliseconds(currentTimeMilliseconds + i * sampleInterval);
							var value = binaryReader.ReadInt16();
							byteCount += 2;

							// 32766 marks a missing CPR sample; it is kept with value -1 and Valid
							// false so timing stays continuous.
							var validFlag = value != 32766;
							var valueToUse = validFlag ? value : -1;

							var compressionWaveform = new CprSample()
							{
								ElapsedMilliseconds = ms.TotalMilliseconds,
								Valid = validFlag,
								Value = valueToUse,
								InCprPeriod = fileInfo.InCprPeriod
							};
							// Collected in CprSamples, not fileInfo.Cpr; Parse adds them to the
							// output only after filtering.
							fileInfo.CprSamples.Add(compressionWaveform);
						}
					}
					break;

				case 0x04:
					if (fileInfo.Spo2 != null)
					{
						payloadSize = 0;
						// Validity for the whole block comes from the latest SpO2 vital; with no
						// vital or an invalid one, every sample is -1.
						var valid = (fileInfo.Spo2Vital != null) && (fileInfo.Spo2Vital.Valid);

						for (int i = 0; i < waveformSampleCount; ++i)
						{
							var ms = TimeSpan.FromMilliseconds(currentTimeMilliseconds + i * sampleInterval);
							var value = binaryReader.ReadInt16();
							byteCount += 2;

							//Calculate representation of X%, where 0xffff = 100%
							var sample = valid ? ((value + 32768) / 655.35) : -1;
							var dataSampleSpo2 = new DataSampleSpo2((int)ms.TotalSeconds, ms.Milliseconds, sample, valid);

							fileInfo.Spo2.Add(dataSampleSpo2);
						}
					}
					break;

				case 0x05:
					if (fileInfo.Etco2 != null)
					{
						payloadSize = 0;
						// Validity comes from the latest EtCO2 vital; raw 70 gives 35.0, and
						// invalid blocks give -1 for every sample.
						var valid = (fileInfo.Etco2Vital != null) && (fileInfo.Etco2Vital.Valid);

						for (int i = 0; i < waveformSampleCount; ++i)
						{
							var ms = TimeSpan.FromMilliseconds(currentTimeMilliseconds + i * sampleInterval);
							var value = binaryReader.ReadInt16();
							byteCount += 2;

							//Value is in .5 percent
							var sample = valid ? (value * 0.5) : -1;

							var dataSampleEtco2 = new DataSampleEtco2((int)ms.TotalSeconds, ms.Milliseconds, sample, valid, fileInfo.Etco2Units, false);
							fileInfo.Etco2.Add(dataSampleEtco2);
						}
					}
					break;

				default:
					// Unknown channels: all samples are skipped.
					payloadSize = waveformSampleCount * 2;
					break;
			}

			//Skip past the rest of the waveform data
			if (payloadSize > 0)
			{
				var long0 = binaryReader.BaseStream.Seek(payloadSize, SeekOrigin.Current);
				byteCount += long0;
			}

			return byteCount;
		}

		/// <summary>
		/// A sample is marked QRS only while sync is on, at or after the time sync last changed,
		/// and only when WaveformTick equals the tick of the current status and that status has its
		/// QRS flag set. ParseWaveform sets CurrentEcgStatus before calling this.
		/// </summary>
		internal bool IsQrs(FileParseInfo fileInfo, TimeSpan ms)
		{
			return (fileInfo.SyncMode != SyncState.Disabled) && (ms >= fileInfo.SyncModeChanged) && (fileInfo.WaveformTick == fileInfo.CurrentEcgStatus.GetTick() && fileInfo.CurrentEcgStatus.GetQrsFlag());
		}

		/// <summary>
		/// Reads the units code (1 kPa, 2 percent, anything else mmHg) and steps over the next 10
		/// bytes; the units go to fileInfo, where later EtCO2 vitals and samples use them, and to
		/// the config.
		/// </summary>
		private long ParseEtco2Configuration(BinaryReader binaryReader, ref FileParseInfo fileInfo, ref IDefibConfig defibConfig)
		{
			long byteCount = 0;

			//Payload size (Big Endian).
			int payloadSize;
			byteCount += ReadPayloadSizeAndTimestamp(binaryReader, ref fileInfo, out payloadSize);
			if (payloadSize == 0 || IsCorrupt(binaryReader, payloadSize)) return byteCount;

			//CO2 units (0 -> mmHg, 1 -> kPa, 2 -> percentage).
			int val = binaryReader.ReadInt32();
			byteCount += 4;

			binaryReader.ReadInt32();
			byteCount += 4;

			binaryReader.ReadInt32();
			byteCount += 4;

			binaryReader.ReadByte();
			byteCount++;

			binaryReader.ReadByte();
			byteCount++;

			if (val == 1)
			{
				fileInfo.Etco2Units = Co2Units.Kpa;
			}
			else if (val == 2)
			{
				fileInfo.Etco2Units = Co2Units.Percent;
			}
			else
			{
				fileInfo.Etco2Units = Co2Units.Mmhg;
			}
			defibConfig.Etco2 = fileInfo.Etco2Units;

			byteCount += SeekPastLeftover(binaryReader, payloadSize, byteCount);

			return byteCount;
		}

		#endregion //Waveform Block

		#region EcgStatus Block

		/// <summary>
		/// Decodes a 32-bit status mask and its tick into an EcgStatus: bits 0–18 are per-lead
		/// flags from MFE to V7, bit 28 an aggregate fault, bit 30 a high fault and bit 31 the QRS
		/// flag, so mask 0x80000004 flags lead II and sets QRS. A change of the MFE flag adds an
		/// impedance fault event, and during the preparse the status is stored under the current
		/// SyncTick and its own tick for ParseWaveform to look up.
		/// </summary>
		private long ParseEcgStatus(BinaryReader binaryReader, ref FileParseInfo fileInfo)
		{
			long byteCount = 0;

			//Payload size (Big Endian).
			int payloadSize;
			byteCount += ReadPayloadSizeAndTimestamp(binaryReader, ref fileInfo, out payloadSize);
			if (payloadSize == 0 || IsCorrupt(binaryReader, payloadSize)) return byteCount;

			EcgStatus ecgStatus = new EcgStatus();

			int leadMask = binaryReader.ReadInt32();
			byteCount += 4;

			ecgStatus.SetTick(binaryReader.ReadInt32());
			byteCount += 4;

			ecgStatus.SetLeadFlag(LeadType.MFE, (leadMask & 0x00000001) != 0);
			ecgStatus.SetLeadFlag(LeadType.I, ((leadMask >> 1) & 0x00000001) != 0);
			ecgStatus.SetLeadFlag(LeadType.II, ((leadMask >> 2) & 0x00000001) != 0);
			ecgStatus.SetLeadFlag(LeadType.III, ((leadMask >> 3) & 0x00000001) != 0);
			ecgStatus.SetLeadFlag(LeadType.AVR, ((leadMask >> 4) & 0x00000001) != 0);
			ecgStatus.SetLeadFlag(LeadType.AVL, ((leadMask >> 5) & 0x00000001) != 0);
			ecgStatus.SetLeadFlag(LeadType.AVF, ((leadMask >> 6) & 0x00000001) != 0);
			ecgStatus.SetLeadFlag(LeadType.V1, ((leadMask >> 7) & 0x00000001) != 0);
			ecgStatus.SetLeadFlag(LeadType.V2, ((leadMask >> 8) & 0x00000001) != 0);
			ecgStatus.SetLeadFlag(LeadType.V3, ((leadMask >> 9) & 0x00000001) != 0);
			ecgStatus.SetLeadFlag(LeadType.V4, ((leadMask >> 10) & 0x00000001) != 0);
			ecgStatus.SetLeadFlag(LeadType.V5, ((leadMask >> 11) & 0x00000001) != 0);
			ecgStatus.SetLeadFlag(LeadType.V6, ((leadMask >> 12) & 0x00000001) != 0);
			ecgStatus.SetLeadFlag(LeadType.V4R, ((leadMask >> 13) & 0x00000001) != 0);
			ecgStatus.SetLeadFlag(LeadType.V8, ((leadMask >> 14) & 0x00000001) != 0);
			ecgStatus.SetLeadFlag(LeadType.V9, ((leadMask >> 15) & 0x00000001) != 0);
			ecgStatus.SetLeadFlag(LeadType.V5R, ((leadMask >> 16) & 0x00000001) != 0);
			ecgStatus.SetLeadFlag(LeadType.V6R, ((leadMask >> 17) & 0x00000001) != 0);
			ecgStatus.SetLeadFlag(LeadType.V7, ((leadMask >> 18) & 0x00000001) != 0);

			ecgStatus.SetAggregateFault(((leadMask >> 28) & 0x00000001) != 0);
			ecgStatus.SetHighFault(((leadMask >> 30) & 0x00000001) != 0);

			ecgStatus.SetQrsFlag(((leadMask >> 31) & 0x00000001) != 0);

			var introducingMfeFault = ecgStatus.GetLeadFlag(LeadType.MFE);
			// MfeFault starts true, so the first status with a clear MFE bit reports a release and
			// later ones report only changes.
			if (fileInfo.MfeFault != introducingMfeFault)
			{
				fileInfo.MfeFault = introducingMfeFault;

				var eventTimeInCurrentSession = fileInfo.ElapsedTime;
				if (fileInfo.Events != null)
				{
					//Report an event here
					fileInfo.Events.Add(new EventImpedanceFault(
						(int)eventTimeInCurrentSession.TotalSeconds,
						eventTimeInCurrentSession.Milliseconds,
						introducingMfeFault, ImpedanceFaultSource.Pads));
					// Lets ParseImpedance report a new pad short after this change.
					fileInfo.PadShortReported = false;

					DiagnosticsWriteLine(Strings.ParseStart, DataBlock.EcgStatus, binaryReader.BaseStream.Position,
						fileInfo.ElapsedTime.TotalSeconds,
						String.Format("\u00ADMFE Fault {0}. At {1} seconds {2} milliseconds @ {3} from current session in this file.",
							introducingMfeFault ? "introduced" : "released", eventTimeInCurrentSession.Seconds,
							eventTimeInCurrentSession.Milliseconds,
							eventTimeInCurrentSession.ToString(Strings.CurrentDateTimePrecision)));
				}
			}

			// Only the preparse stores statuses; the main pass reads the same blocks again and
			// must not change the history it looks statuses up in. A later status at the same tick
			// replaces the earlier one.
			if (!fileInfo.EcgStatusPassComplete)
			{
				if (fileInfo.EcgStatuses == null)
					fileInfo.EcgStatuses = new EcgStatusHistory();

				if (!fileInfo.EcgStatuses.ContainsKey(fileInfo.SyncTick))
					fileInfo.EcgStatuses[fileInfo.SyncTick] = new EcgStatusTimeline();

				fileInfo.EcgStatuses[fileInfo.SyncTick][ecgStatus.GetTick()] = ecgStatus;
			}

			DiagnosticsWriteLine(Strings.ParseStart, DataBlock.EcgStatus, binaryReader.BaseStream.Position,
				fileInfo.ElapsedTime.TotalSeconds,
				string.Format(
					"\u00ADECG parity issue logged. Logical data value {0} ({1}). Mask: {2}",
					leadMask, TimeSpan.FromMilliseconds(ecgStatus.GetTick()).ToString(Strings.CurrentDateTimePrecision),
					ecgStatus));

			byteCount += SeekPastLeftover(binaryReader, payloadSize, byteCount);

			return byteCount;
		}

		#endregion //EcgStatus Block

		#region Nibp and CPR Blocks

		/// <summary>
		/// Reads a blood pressure result; payloads under 16 bytes are skipped whole. The alarm byte
		/// packs three 2-bit fields (bits 0–1 systolic, 2–3 diastolic, 4–5 mean; 1 low, 2 high), a
		/// valid bit 0x40 and a flag bit 0x80, so 0x49 gives systolic low, diastolic high, mean
		/// none and valid. An invalid reading is still added as a vital with -1 values and no
		/// alarms.
		/// </summary>
		private long ParseNibp(BinaryReader binaryReader, ref FileParseInfo fileInfo)
		{
			int payloadSize;
			long byteCount = ReadPayloadSizeAndTimestamp(binaryReader, ref fileInfo, out payloadSize);
			if (payloadSize == 0 || IsCorrupt(binaryReader, payloadSize)) return byteCount;

			if (payloadSize < 16)
			{
				byteCount += SeekPastLeftover(binaryReader, payloadSize, byteCount);
				return byteCount;
			}

			short systolic = binaryReader.ReadInt16();
			byteCount += 2;

			short diastolic = binaryReader.ReadInt16();
			byteCount += 2;

			short mean = binaryReader.ReadInt16();
			byteCount += 2;

			byte pulseRate = binaryReader.ReadByte();
			byteCount++;

			byte alarmStatus = binaryReader.ReadByte();
			byteCount++;

			binaryReader.ReadByte();
			byteCount++;

			byte cuffMode = binaryReader.ReadByte();
			byteCount++;

			byte cuffStatus = binaryReader.ReadByte();
			byteCount++;

			VitalAlarm systolicAlarm = VitalAlarm.None;
			switch (alarmStatus & 0x03)
			{
				case 1:
					systolicAlarm = VitalAlarm.Low;
					break;
				case 2:
					systolicAlarm = VitalAlarm.High;
					break;
			}

			VitalAlarm diastolicAlarm = VitalAlarm.None;
			switch ((alarmStatus & 0x0C) >> 2)
			{
				case 1:
					diastolicAlarm = VitalAlarm.Low;
					break;
				case 2:
					diastolicAlarm = VitalAlarm.High;
					break;
			}

			VitalAlarm meanAlarm = VitalAlarm.None;
			switch ((alarmStatus & 0x30) >> 4)
			{
				case 1:
					meanAlarm = VitalAlarm.Low;
					break;
				case 2:
					meanAlarm = VitalAlarm.High;
					break;
			}

			bool valid = (alarmStatus & 0x40) != 0;
			bool highBit = (alarmStatus & 0x80) != 0;

			if (fileInfo.Vitals != null)
			{
				fileInfo.Vitals.Add(new VitalNibp(
					(int)fileInfo.ElapsedTime.TotalSeconds,
					fileInfo.ElapsedTime.Milliseconds,
					valid ? systolic : (short)-1,
					valid ? diastolic : (short)-1,
					valid ? mean : (short)-1,
					(short)(valid ? pulseRate : -1),
					valid ? systolicAlarm : VitalAlarm.None,
					valid ? diastolicAlarm : VitalAlarm.None,
					valid ? meanAlarm : VitalAlarm.None,
					valid && highBit,
					(short)(valid ? cuffMode : -1),
					(short)(valid ? cuffStatus : -1),
					PressureUnits.Mmhg));
			}

			// Alarm events come only from valid readings and only on a change, so an invalid
			// reading neither raises nor clears an alarm.
			if (valid)
			{
				if (fileInfo.NibpSystolicAlarm != systolicAlarm)
				{
					fileInfo.NibpSystolicAlarm = systolicAlarm;
					if (fileInfo.Events != null)
						fileInfo.Events.Add(new EventAlarmNonInvasiveBloodPressure((int)fileInfo.ElapsedTime.TotalSeconds, fileInfo.ElapsedTime.Milliseconds, systolicAlarm, PressureComponent.Systolic));
				}

				if (fileInfo.NibpDiastolicAlarm != diastolicAlarm)
				{
					fileInfo.NibpDiastolicAlarm = diastolicAlarm;
					if (fileInfo.Events != null)
						fileInfo.Events.Add(new EventAlarmNonInvasiveBloodPressure((int)fileInfo.ElapsedTime.TotalSeconds, fileInfo.ElapsedTime.Milliseconds, diastolicAlarm, PressureComponent.Diastolic));
				}

				if (fileInfo.NibpMeanAlarm != meanAlarm)
				{
					fileInfo.NibpMeanAlarm = meanAlarm;
					if (fileInfo.Events != null)
						fileInfo.Events.Add(new EventAlarmNonInvasiveBloodPressure((int)fileInfo.ElapsedTime.TotalSeconds, fileInfo.ElapsedTime.Milliseconds, meanAlarm, PressureComponent.Mean));
				}
			}

			byteCount += SeekPastLeftover(binaryReader, payloadSize, byteCount);

			return byteCount;
		}

		/// <summary>
		/// Keeps the two puck values Parse needs before it filters CPR samples. They are stored
		/// only when the mode byte is nonzero and the first value is not short.MinValue, and each
		/// later qualifying block overwrites them.
		/// </summary>
		private long ParseCprPuckData(BinaryReader binaryReader, ref FileParseInfo fileInfo)
		{
			int payloadSize;
			long byteCount = ReadPayloadSizeAndTimestamp(binaryReader, ref fileInfo, out payloadSize);
			if (payloadSize == 0 || IsCorrupt(binaryReader, payloadSize)) return byteCount;

			short firstValue = binaryReader.ReadInt16();
			byteCount += 2;

			short secondValue = binaryReader.ReadInt16();
			byteCount += 2;

			binaryReader.ReadByte();
			byteCount++;

			byte mode = binaryReader.ReadByte();
			byteCount++;

			if (mode != 0 && firstValue != short.MinValue)
			{
				fileInfo.CprPuckFirstValue = firstValue;
				fileInfo.CprPuckSecondValue = secondValue;
			}

			byteCount += SeekPastLeftover(binaryReader, payloadSize, byteCount);

			return byteCount;
		}

		/// <summary>
		/// InCprPeriod is copied onto each CPR sample ParseWaveform reads afterwards.
		/// </summary>
		private long ParseCprPeriod(BinaryReader binaryReader, ref FileParseInfo fileInfo)
		{
			int payloadSize;
			long byteCount = ReadPayloadSizeAndTimestamp(binaryReader, ref fileInfo, out payloadSize);
			if (payloadSize == 0 || IsCorrupt(binaryReader, payloadSize)) return byteCount;

			byte resultStatus = binaryReader.ReadByte();
			byteCount++;

			fileInfo.InCprPeriod = resultStatus == 1;

			byteCount += SeekPastLeftover(binaryReader, payloadSize, byteCount);

			return byteCount;
		}

		/// <summary>
		/// Reads 13 bytes as ASCII up to the first zero and makes them the patient id, which Parse
		/// prefers over the id from the file name.
		/// </summary>
		private long ParseReportId(BinaryReader binaryReader, ref FileParseInfo fileInfo)
		{
			int payloadSize;
			long byteCount = ReadPayloadSizeAndTimestamp(binaryReader, ref fileInfo, out payloadSize);
			if (payloadSize == 0 || IsCorrupt(binaryReader, payloadSize)) return byteCount;

			byte[] bytes = binaryReader.ReadBytes(13);
			byteCount += payloadSize;

			string reportId = Encoding.ASCII.GetString(bytes.TakeWhile(b => b != 0).ToArray());
			fileInfo.PatientId = reportId;

			return byteCount;
		}

		/// <summary>
		/// The payload after the timestamp is read and dropped: size 6 with 5 bytes counted so far
		/// reads 6 - 4 = 2 bytes. Only the time matters, recorded as a user disarm.
		/// </summary>
		private long ParseDefibDisarm(BinaryReader binaryReader, ref FileParseInfo fileInfo)
		{
			int payloadSize;
			long byteCount = ReadPayloadSizeAndTimestamp(binaryReader, ref fileInfo, out payloadSize);
			if (payloadSize == 0 || IsCorrupt(binaryReader, payloadSize)) return byteCount;

			//User requested uncharged state.
			payloadSize -= (int)byteCount - 1;
			binaryReader.ReadBytes(payloadSize);
			byteCount += payloadSize;

			if (fileInfo.Events != null)
				fileInfo.Events.Add(new EventDefibState((int)fileInfo.ElapsedTime.TotalSeconds, fileInfo.ElapsedTime.Milliseconds, DefibState.UserDisarm));

			return byteCount;
		}

		/// <summary>
		/// Reads one compression record and adds a compression vital from momentary depth divided
		/// by 1000 (2150 gives 2.15), the average rate and the average depth. The type is AutoPulse
		/// only when the record says 2 and ManualCompressionsOnly is not set. AutoPulse start and
		/// stop events are added only when the type differs from the last one recorded.
		/// </summary>
		private long ParseExtendedCprCompressions(BinaryReader binaryReader, ref FileParseInfo fileInfo)
		{
			int payloadSize;
			long byteCount = ReadPayloadSizeAndTimestamp(binaryReader, ref fileInfo, out payloadSize);
			if (payloadSize == 0 || IsCorrupt(binaryReader, payloadSize)) return byteCount;

			//Start
			binaryReader.ReadUInt64();
			byteCount += 8;

			//Momentary rate
			binaryReader.ReadUInt16();
			byteCount += 2;

			//Average rate
			var averageRate = Convert.ToInt16(binaryReader.ReadUInt16());
			// Values above 32767 make Convert.ToInt16 throw, which ends the parse with a
			// ParserException.
			byteCount += 2;

			//Momentary depth
			var momentaryDepth = binaryReader.ReadUInt16();
			byteCount += 2;

			//Average depth
			var averageDepth = binaryReader.ReadUInt16();
			byteCount += 2;

			//Compression count
			binaryReader.ReadUInt16();
			byteCount += 2;

			//Valid rates
			binaryReader.ReadBoolean();
			byteCount++;

			//Valid depth
			binaryReader.ReadBoolean();
			byteCount++;

			//Too slow
			binaryReader.ReadBoolean();
			byteCount++;

			//Illegal recoil
			binaryReader.ReadBoolean();
			byteCount++;

			//Max momentary depth
			binaryReader.ReadUInt16();
			byteCount += 2;

			//Momentary release
			binaryReader.ReadUInt16();
			byteCount += 2;

			//Compression type
			int type = binaryReader.ReadUInt16();
			byteCount += 2;

			//End
			binaryReader.ReadUInt32();
			byteCount += 4;

			CompressionType compressionType;
			if (fileInfo.ManualCompressionsOnly)
			{
				compressionType = CompressionType.Manual;
			}
			else if (type == 0x02)
			{
				compressionType = CompressionType.AutoPulse;
			}
			else
			{
				compressionType = CompressionType.Manual;
			}

			fileInfo.Vitals?.Add(new VitalCprCompression((int)fileInfo.ElapsedTime.TotalSeconds, fileInfo.ElapsedTime.Milliseconds, momentaryDepth / 1000.0f, averageRate, (float)averageDepth, compressionType));

			//Event AutoPulse Start and Stop is only generated when state changes
			if (compressionType != fileInfo.LastCompressionType)
			{
				if (fileInfo.LastCompressionType != CompressionType.AutoPulse && compressionType == CompressionType.AutoPulse)
				{
					fileInfo.Events?.Add(new Event((int)fileInfo.ElapsedTime.TotalSeconds, fileInfo.ElapsedTime.Milliseconds, EventType.AutoPulseStart, null));
					fileInfo.LastCompressionType = CompressionType.AutoPulse;
				}
				if (fileInfo.LastCompressionType == CompressionType.AutoPulse && compressionType != CompressionType.AutoPulse)
				{
					fileInfo.Events?.Add(new Event((int)fileInfo.ElapsedTime.TotalSeconds, fileInfo.ElapsedTime.Milliseconds, EventType.AutoPulseStop, null));
					fileInfo.LastCompressionType = CompressionType.Manual;
				}
			}

			byteCount += SeekPastLeftover(binaryReader, payloadSize, byteCount);

			return byteCount;
		}

		/// <summary>
		/// Decodes only command 2: an 8-byte serial number, then two 2-byte version fields.
		/// RSeriesUiVersion is the lower of the two read as 16-bit numbers, printed as its two
		/// bytes, so bytes 3 and 1 print as "3.1". ManualCompressionsOnly is set when the power-on
		/// software major version is below 20 or the lower version is at most 28673, so this block
		/// must follow its power-on to use the right major version.
		/// </summary>
		private long ParseUnitInformation(BinaryReader binaryReader, ref FileParseInfo fileInfo, ref IDefibConfig defibConfig)
		{
			int payloadSize;
			long byteCount = ReadPayloadSizeAndTimestamp(binaryReader, ref fileInfo, out payloadSize);
			if (payloadSize == 0 || IsCorrupt(binaryReader, payloadSize)) return byteCount;

			var commandId = Convert.ToInt32(binaryReader.ReadByte());
			byteCount++;

			if (commandId == 2)
			{
				//Serial number
				binaryReader.ReadBytes(8);
				byteCount += 8;

				//main app
				var bytes1 = binaryReader.ReadBytes(2);
				var ver1 = BitConverter.ToUInt16(bytes1, 0);
				byteCount += 2;

				//Updater app
				var bytes2 = binaryReader.ReadBytes(2);
				var ver2 = BitConverter.ToUInt16(bytes2, 0);
				byteCount += 2;

				defibConfig.Versions["RSeriesUiVersion"] = (ver1 < ver2) ? string.Format("{0}.{1}", bytes1[0], bytes1[1]) : string.Format("{0}.{1}", bytes2[0], bytes2[1]);

				fileInfo.ManualCompressionsOnly = fileInfo.SoftwareMajorVersion < 20 || Math.Min(ver1, ver2) <= 28673;
			}

			byteCount += SeekPastLeftover(binaryReader, payloadSize, byteCount);

			return byteCount;
		}

		#endregion  //Nibp and CPR Blocks
		#region Diagnostics
		/// <summary>
		/// Writes one comma-separated diagnostics line per filtered CPR sample: seconds, raw value,
		/// filtered value, valid as 1 or 0 and release velocity.
		/// </summary>
		private void WriteCprDiagnostics(CprSample c)
		{
			DiagnosticsWriteLine(
				"{0},{1},{2},{3},{4}",
				c.ElapsedMilliseconds/1000.0,
				c.Value,
				c.FilteredValue,
				c.Valid ? 1 : 0,
				c.ReleaseVelocityInchesPerSecond);
		}

		#endregion //Diagnostics

		#region Structures

		/// <summary>
		/// Mutable state shared by every block handler during a pass. It holds the session clock
		/// (ElapsedTime, SyncTick, SyncElapsedTime), the latest alarm states and vitals that later
		/// blocks build on, lead, cable, gain and sync settings for waveform decoding, and
		/// references to the output lists, where a null list switches that output off.
		/// </summary>
		internal sealed class FileParseInfo
		{
			public VitalAlarm Etco2Alarm;
			public VitalAlarm HeartRateAlarm;
			public VitalAlarm NibpDiastolicAlarm;
			public VitalAlarm NibpMeanAlarm;
			public VitalAlarm NibpSystolicAlarm;
			public VitalAlarm PulseRateAlarm;
			public VitalAlarm RespirationAlarm;
			public VitalAlarm Spo2Alarm;
			public Co2Units Etco2Units;
			public List<IDataSample> Cpr;
			public EcgCableId CableId;
			public List<IDataSample> Ecg;
			/// <summary>
			/// Filled only during the ECG preparse, keyed by the SyncTick of each session.
			/// </summary>
			public EcgStatusHistory EcgStatuses;
			public bool EcgStatusPassComplete;
			/// <summary>
			/// Elapsed time of the latest timestamp, used for every event and sample created after
			/// it.
			/// </summary>
			public TimeSpan ElapsedTime = TimeSpan.Zero;
			public IVitalEtco2 Etco2Vital;
			public List<IDataSample> Etco2;
			public List<IEvent> Events;
			public TimeSpan FirstWaveformTime = TimeSpan.Zero;
			public bool PowerOnFound;
			public GainSetting Gain = GainSetting.One;
			public IVitalHeartRate HeartRateVital;
			/// <summary>
			/// Elapsed time at the last power-on; ReadTimestamp adds tick differences to it.
			/// </summary>
			public TimeSpan SyncElapsedTime = TimeSpan.Zero;
			public int SyncTick;
			public LeadType Lead = LeadType.Unknown;
			/// <summary>
			/// Starts true so each MFE fault change is reported against this state.
			/// </summary>
			public bool MfeFault = true;
			public bool PadShortReported;
			public bool Reserved;
			public IVitalRespirationRate RespirationVital;
			public short ShockCount;
			public IVitalSpo2 Spo2Vital;
			public List<IDataSample> Spo2;
			public SyncState SyncMode;
			public TimeSpan SyncModeChanged;
			/// <summary>
			/// Running tick of the next ECG sample, compared with EcgStatus ticks.
			/// </summary>
			public int WaveformTick;
			public EcgStatus CurrentEcgStatus;
			/// <summary>
			/// Raw CPR samples waiting for the filter in Parse.
			/// </summary>
			public readonly List<CprSample> CprSamples = new List<CprSample>();
			public List<IVital> Vitals;
			public int? CprPuckFirstValue;
			public int? CprPuckSecondValue;
			public bool InCprPeriod;
			public string PatientId;
			public CompressionType LastCompressionType;
			public bool ManualCompressionsOnly;
			public int SoftwareMajorVersion;
		}

		/// <summary>
		/// Status timelines per power-on session, keyed by that session's SyncTick. ToString lists
		/// every status as [tick, status] for diagnostics.
		/// </summary>
		internal sealed class EcgStatusHistory : Dictionary<int, EcgStatusTimeline>
		{
			public override string ToString()
			{
				StringBuilder sb = new StringBuilder();

				foreach (KeyValuePair<int, EcgStatusTimeline> a in this)
				{
					foreach (KeyValuePair<int, EcgStatus> b in a.Value)
					{
						sb.AppendFormat("[{0}, {1}]\r\n", b.Key, b.Value);
					}
				}
				return sb.ToString();
			}
		}

		/// <summary>
		/// Statuses of one session sorted by tick. GetStatus returns the status with the largest
		/// tick not above the requested one: with ticks 100, 200 and 300, tick 250 returns the
		/// status at 200 and tick 50 the fallback status.
		/// </summary>
		internal sealed class EcgStatusTimeline : SortedDictionary<int, EcgStatus>
		{
			/// <summary>
			///     Returned when no status at or before the requested tick is found.
			/// </summary>
			private readonly EcgStatus fallbackStatus = new EcgStatus();

			public EcgStatus GetStatus(int tick)
			{
				// With no match LastOrDefault yields a default pair whose Value is null, which ??
				// replaces with the fallback.
				return this.LastOrDefault(kvp => kvp.Key <= tick).Value ?? fallbackStatus;
			}
		}

		/// <summary>
		///     Private class to aggregate ECG status information.
		/// </summary>
		internal sealed class EcgStatus
		{
			private int tick;

			private bool qrsFlag;

			private bool aggregateFault;

			private bool highFault;

			/// <summary>
			/// Leads missing from this dictionary read as flagged through GetLeadFlag.
			/// </summary>
			private readonly Dictionary<LeadType, bool> leadFlags = new Dictionary<LeadType, bool>();

			public int GetTick()
			{
				return tick;
			}

			public void SetTick(int value)
			{
				tick = value;
			}

			public bool GetQrsFlag()
			{
				return qrsFlag;
			}

			public void SetQrsFlag(bool value)
			{
				qrsFlag = value;
			}

			private bool GetAggregateFault()
			{
				return aggregateFault;
			}

			public void SetAggregateFault(bool value)
			{
				aggregateFault = value;
			}

			public bool GetHighFault()
			{
				return highFault;
			}

			public void SetHighFault(bool value)
			{
				highFault = value;
			}

			/// <summary>
			///     Gets the flag of the specified lead; true when the lead was never reported.
			/// </summary>
			public bool GetLeadFlag(LeadType leadType)
			{
				return !leadFlags.ContainsKey(leadType) || leadFlags[leadType];
			}

			public void SetLeadFlag(LeadType leadType, bool value)
			{
				leadFlags[leadType] = value;
			}

			/// <summary>
			/// Because GetLeadFlag is true for unreported leads, the fallback status, with no
			/// faults and no lead flags, returns false for every lead.
			/// </summary>
			public bool IsLeadValid(LeadType lead)
			{
				return GetAggregateFault() || GetHighFault() || !GetLeadFlag(lead);
			}

			/// <summary>
			/// Diagnostics text: the tick, markers for the set fault and QRS flags, and the flagged
			/// leads.
			/// </summary>
			public override string ToString()
			{
				return string.Format(
					"Value:{0}, Misc: {1}{2}{3}, Leads bad: {4}", GetTick(),
					GetAggregateFault() ? "Aggregate-else " : string.Empty, GetHighFault() ? "High-else " : string.Empty,
					GetQrsFlag() ? "Doom-else " : string.Empty,
					leadFlags.ContainsValue(true)
						? leadFlags.Where(lead => lead.Value).Aggregate(string.Empty, (a, b) => a + ", " + b.Key.Description() + "'")
						: string.Empty
					);
			}
		}

		#endregion

		#endregion
	}
}
