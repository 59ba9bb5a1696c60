/*
 * Turns a recorded device file, or 12-leads already in memory, into PDF reports or sets of image
 * files. The parser and report builder are chosen from the file extension, the report type and
 * whether the file holds realtime data. Most entry points check the license, validate the input
 * file and destination folder, install Culture into the static Resources.Culture, and restore the
 * old value in a finally block. Parsed config, events, vitals, 12-leads and trends go to a
 * ReportBuilderBase subclass, which is loaded with header properties, written to a temporary PDF
 * and moved under a name built from model code, cleaned serial number, date, time and an optional
 * tail. Strip, snapshot, incident-log and HIPAA builders are fields reused by every call, while
 * 12-lead and trend builders are created per call. Progress from parsers and builders is folded
 * into one 0–100 LoadProgress scale split into _progressIndex equal stages.
 */
using System;
using System.Collections.Generic;
using Tuple = System.Tuple;
using System.Globalization;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using System.Text.RegularExpressions;
using RALBEREN.EvmeFen.License;
using ProgressReporting = RALBEREN.EvmeFen.Utils.Progress;
using RALBEREN.EvmeFen.Parser;
using RALBEREN.EvmeFen.Resource;
using RALBEREN.EvmeFen.Utils;
using RALBEREN.EvmeFen.SDK;

namespace RALBEREN.EvmeFen.Rendering
{
	/// <summary>
	/// Each generation call reads the public properties at the moment it runs, so changing a
	/// property affects only later calls. Some calls also write properties back
	/// (ReportFileNameFormat, PatientId), and those values carry over to later output from the same
	/// instance.
	/// </summary>
	public class ReportGenerator : IReportGenerator
	{
		#region Private Fields

		/// <summary>
		/// Interval given to ReportTrends.SetInterval. Only GenerateReportVitalTrend sets it, so a
		/// trend report made through the generic GenerateReport overloads uses whatever value the
		/// last vital-trend call left, or 0 on a new instance.
		/// </summary>
		private int _reportId;
		/// <summary>
		/// These builders are created once per generator and reused by every call of their kind.
		/// Values set on them in one call, such as event types, time points or CPR depth units,
		/// remain until a later call overwrites them.
		/// </summary>
		private readonly ReportStripsEventSummary _stripsEventSummary = new ReportStripsEventSummary();
		private readonly FullDisclosureReport _stripsFullDisclosure = new FullDisclosureReport();
		private readonly TimePointReport _stripsSelectedSeconds = new TimePointReport();
		private readonly SnapshotReport2 _reportSnapshot = new SnapshotReport2();
		private readonly ReportIncidentLog _reportIncidentLog = new ReportIncidentLog();
		private readonly HipaaDisclosureReport _reportHipaaDisclosure = new HipaaDisclosureReport();
		/// <summary>
		/// Number of equal stages the current call's progress is split into. Every entry point that
		/// reports progress sets it (to 2 or 3) first, and ReportProgress divides 100 by it.
		/// </summary>
		private int _progressIndex = 1;

		#endregion

		public ReportGenerator()
		{
			// The auto-property is still null at this point, so the four ECG channels are always
			// installed as the default, and callers replace the list afterwards.
			if (VisibleWaveforms == null)
			{
				VisibleWaveforms = new List<Waveform> { Waveform.Ecg, Waveform.Ecg2, Waveform.Ecg3, Waveform.Ecg4 };
			}
			// Default column widths in millimetres. Strip, time-point and generic reports copy
			// them over a builder's own widths only when the builder has the same number of
			// columns, which is five with these defaults.
			TwelveLeadReportColumnSizeMillimetersSet(new[] { 30, 45, 30, 30, 135 });
		}

		#region Public Properties (standard settable)

		/// <summary>
		/// List handed to every strip and time-point builder through SetWaveforms before its source
		/// is loaded.
		/// </summary>
		public List<Waveform> VisibleWaveforms { get; set; }
		public bool Monochrome { get; set; }
		/// <summary>
		/// Backed by the static SafeFileOperations.DefaultTempFolder, so setting it on one
		/// generator changes the folder used for temporary PDFs by every generator. The setter
		/// stores the directory string returned by VerifyPath.Directory.
		/// </summary>
		public string TempFolder
		{
			get { return SafeFileOperations.DefaultTempFolder; }
			set { SafeFileOperations.DefaultTempFolder = VerifyPath.Directory(value); }
		}
		/// <summary>
		/// Copied onto each parser that GenerateReport and GenerateImages create, before any
		/// parsing starts.
		/// </summary>
		public byte[] EncryptionKey { get; set; }
		public string Author { get; set; }
		public string RunNumber { get; set; }
		public string PatientName { get; set; }
		public string PatientId { get; set; }
		public string PatientAge { get; set; }
		public string PatientGender { get; set; }
		public string ReportDate { get; set; }
		public string HeaderFreeFormText { get; set; }
		/// <summary>
		/// Decides which filename layout is used. Incident-log and HIPAA generation overwrite this
		/// property with SerialNumber_Date_Time_ReportName, and that value stays in place for later
		/// calls until the caller sets it again.
		/// </summary>
		public ReportFileNameFormat ReportFileNameFormat { get; set; }
		public string ReportId { get; set; }
		/// <summary>
		/// Installed into Resources.Culture for the length of each call that swaps cultures, then
		/// swapped back. A null value is passed through unchanged.
		/// </summary>
		public CultureInfo Culture { get; set; }
		public HeaderData HeaderData { get; set; }
		public string Footer { get; set; }
		/// <summary>
		/// Read only by the image-producing strip and time-point methods, which pass it to
		/// SetInline.
		/// </summary>
		public bool StackImages { get; set; }

		#endregion

		#region Public interface

		/// <summary>
		/// Shortest overload. It forwards the Author, RunNumber and PatientName properties, and the
		/// next overload adds PatientId and the SerialNumber_Date_Time layout.
		/// </summary>
		public string GenerateReport(ReportType reportType, string fileName, string destinationFolder)
		{
			return GenerateReport(
				reportType, fileName, destinationFolder,
				Author, RunNumber, PatientName);
		}

		public string GenerateReport(ReportType reportType, string fileName, string destinationFolder,
			string author, string runNumber, string patientName)
		{
			return GenerateReport(
				reportType, fileName, destinationFolder,
				author, runNumber, patientName, PatientId, ReportFileNameFormat.SerialNumber_Date_Time);
		}

		/// <summary>
		/// Passes a null 12-lead index filter, so every 12-lead in the file is kept and status
		/// pages are enabled.
		/// </summary>
		public string GenerateReport(ReportType reportType, string fileName, string destinationFolder,
			string author, string runNumber, string patientName, string patientId, ReportFileNameFormat reportFileNameFormat)
		{
			return GenerateReport(reportType, fileName, destinationFolder,
				author, runNumber, patientName, patientId, reportFileNameFormat, null);
		}

		/// <summary>
		/// Core of the single-PDF reports. After the license, path and culture steps, it probes
		/// .zcf files for partitions and creates a parser unless the .zcf holds a single realtime
		/// partition. It then either parses realtime content through GetParsedContentToBeReported
		/// or runs the parse that the report type needs and picks a builder. Finally the builder
		/// goes to the long BeginReport overload, which writes and moves the PDF, and BeginReport's
		/// result is returned.
		/// </summary>
		private string GenerateReport(ReportType reportType, string incomingFileNameWithPath, string destinationFolderWithoutFileName,
			string author, string runNumber, string patientName, string patientId, ReportFileNameFormat reportFileNameFormat,
			int[] twelveLeadIndexFilter)
		{
			IDefibConfig defibConfig;
			ReportBuilderBase report;

			// Runs before any path validation or file access, so an insufficient license stops the
			// call before anything is read.
			License.License.RequireMinimumLicense(LicenseType.StandardPro);
			// Both arguments are replaced by what VerifyPath returns, and only these returned
			// values are used from here on.
			incomingFileNameWithPath = VerifyPath.File(incomingFileNameWithPath, "incomingFileName");
			destinationFolderWithoutFileName = VerifyPath.Directory(destinationFolderWithoutFileName, "destinationFolderWithoutFileName");

			// Resources.Culture is static, so the caller's culture is saved here and restored in
			// finally. This keeps an exception during parsing from leaving another culture
			// installed.
			CultureInfo previousCulture = Resources.Culture;
			Resources.Culture = Culture;
			try
			{
				// Both values stay 0 unless the .zcf probe fills them. They select what the parser
				// factory and the partition-aware Parse and ParseCase overloads read.
				int partitionNumber = 0, partitionStart = 0;
				bool isVoltageThresholdProtected = false;
				// Only these extensions are accepted. The returned extension alone decides whether
				// the .zcf partition logic runs.
				string fileExtension = VerifyPath.Extension(incomingFileNameWithPath, new[] {".zcf", ".CPRDMP", ".CLSDMP", ".CDD", ".CDD5", ".TCD", ".BDLDMP", ".VAD", ".X16Dump", ".HRDDUMP", ".CDX"}, "extension");
				bool isSingleRalberenV1Case = fileExtension == ".zcf";
				bool isSingleRalberenV1Realtime = false;
				// A .zcf file is probed first. A partition number of 0 or 1 sets
				// isSingleRalberenV1Realtime, which skips parser creation, so later parser-based
				// branches see null and produce empty content.
				if (isSingleRalberenV1Case)
				{
					new ZolParser(incomingFileNameWithPath, TempFolder).GetDefibData(ref partitionStart, ref partitionNumber);
					// Forces the partition-aware Parse and ParseCase overloads, which receive
					// partitionStart and partitionNumber, in the branches below.
					isVoltageThresholdProtected = true;
					isSingleRalberenV1Realtime = partitionNumber <= 1;
				}

				IDefibParser parser = null;
				if (!isSingleRalberenV1Realtime)
				{
					parser = new ParserFactory().CreateParser(incomingFileNameWithPath, partitionStart);
					parser.EncryptionKey = EncryptionKey;
				}
				// Realtime handling is never chosen for .zcf input. It also needs a parser that
				// recognises the file as realtime.
				bool isRealtime = parser != null && !isSingleRalberenV1Case && parser.IsRealtimeFile(incomingFileNameWithPath);

				string runNumberFromFile = null;
				string infoText1 = null;
				string infoText2 = null;
				string fileDateTimeFromParsing;
				DateTime incidentDatetimeFromParsing;

				// Two stages here. Parse and load events count as stage one through
				// ReportProgress, and ParseRealTime plus PDF writing count as stage two through
				// Incremental.
				_progressIndex = 2;

				defibConfig = null;
				fileDateTimeFromParsing = string.Empty;
				// Fallback when no config is found. DateTime.TryParse writes DateTime.MinValue
				// when it fails, so once a config exists, an unparsable date string yields
				// MinValue rather than this Now value.
				incidentDatetimeFromParsing = DateTime.Now;

				if (isRealtime)
				{
					// Realtime files support only the two 12-lead types and vital trends. Any
					// other type throws NotSupportedException before anything is written.
					if (reportType == ReportType.ReportTwelveLead || reportType == ReportType.ReportVitalTrend || reportType == ReportType.ReportFullTwelveLead)
					{
						// The handler is attached only around ParseInfo, so events this parser
						// raises later do not feed stage one.
						parser.ParseInfoProgress += ReportProgress;
						// The cast below requires the factory to have returned a ParserExtended
						// for realtime files. ParseInfo fills defibConfig, the run number and the
						// two info texts for the chosen partition.
						var parseResults = new ParseResults { Vitals = new List<IVital>() };
						((ParserExtended)parser).ParseInfo(incomingFileNameWithPath, partitionStart, partitionNumber, out defibConfig,
							out runNumberFromFile, out infoText1, out infoText2, ref parseResults);
						parser.ParseInfoProgress -= ReportProgress;
						// Date and time are joined with a space so that TryParse, which uses the
						// current thread culture, reads them as one value.
						fileDateTimeFromParsing = defibConfig.Date + " " + defibConfig.Time;
						DateTime.TryParse(fileDateTimeFromParsing, out incidentDatetimeFromParsing);
						
						// Realtime content supplies the builder plus an optional 12-lead record
						// date and its raw string. Each one replaces the config-derived value only
						// when present.
						Tuple<ReportBuilderBase, DateTime?, string> delegateOutput = GetParsedContentToBeReported(parser, reportType, incomingFileNameWithPath);
						report = delegateOutput.Item1;
						DateTime? dt = delegateOutput.Item2;
						if (dt != null)
							incidentDatetimeFromParsing = dt.Value;
						if (!string.IsNullOrEmpty(delegateOutput.Item3))
							fileDateTimeFromParsing = delegateOutput.Item3;
					}
					else
					{
						throw new NotSupportedException();
					}
				}
				else
				{
					switch (reportType)
					{
						case ReportType.ReportTwelveLead:
						case ReportType.ReportFullTwelveLead:
							// Lists are created up front so the builders still receive empty
							// sequences when no parser exists.
							var parseResults = new ParseResults { Events = new List<IEvent>(), Vitals = new List<IVital>(), Trends = new List<ITrend>() };
							if (parser != null)
							{
								// The cast requires the factory's parser to derive from
								// ParserExtended. The same ParseResults object is filled by
								// whichever Parse overload runs.
								var parserExtended = (ParserExtended)parser;
								parser.ParseCaseProgress += ReportProgress;
								if (isVoltageThresholdProtected)
								{
									parserExtended.Parse(incomingFileNameWithPath, partitionStart, partitionNumber, ref parseResults);
								}
								else
								{
									parserExtended.Parse(incomingFileNameWithPath, ref parseResults);
								}
								// Config and run number come from the filled ParseResults, not
								// from out parameters as in the ParseCase path.
								defibConfig = parseResults.DefibConfig;
								runNumberFromFile = parseResults.RunNumber;
								parser.ParseCaseProgress -= ReportProgress;
							}
							// Without a config, the Now fallback stays as the incident date and
							// the date string stays empty.
							if (defibConfig != null)
							{
								fileDateTimeFromParsing = defibConfig.Date + " " + defibConfig.Time;
								DateTime.TryParse(fileDateTimeFromParsing, out incidentDatetimeFromParsing);
							}
							if (reportType == ReportType.ReportFullTwelveLead)
							{
								var reportFullTwelveLeads = new ReportFullTwelveLeads();
								// The index is the position among 12-lead vitals only, counted
								// after OfType drops other vitals. For example, with vitals
								// [other, A, other, B, C] and filter {0, 2}, A and C are kept. The
								// query is lazy and runs when TwelveLeads is enumerated.
								reportFullTwelveLeads.TwelveLeads =
									parseResults.Vitals.OfType<IVitalTwl>()
										.Select((twl, i) => new { Index = i, TwelveLead = twl })
										.Where(item => twelveLeadIndexFilter == null || twelveLeadIndexFilter.Contains(item.Index))
										.Select(item => item.TwelveLead);
								// Status pages are produced only for an unfiltered report.
								reportFullTwelveLeads.ShowStatusPages = twelveLeadIndexFilter == null;
								reportFullTwelveLeads.SetDefibConfig(defibConfig);
								report = reportFullTwelveLeads;
							}
							else
							{
								var reportTwelveLeads = new TwelveLeadReport();
								reportTwelveLeads.TwelveLeads =
									parseResults.Vitals.OfType<IVitalTwl>()
										.Select((twl, i) => new { Index = i, TwelveLead = twl })
										.Where(item => twelveLeadIndexFilter == null || twelveLeadIndexFilter.Contains(item.Index))
										.Select(item => item.TwelveLead);
								// Extended-ECG options are applied to the standard 12-lead
								// builder; the full 12-lead builder in the branch above does not
								// receive them.
								reportTwelveLeads.ShowExtendedEcg(ShowExtendedEcg);
								reportTwelveLeads.ExtendedEcgLead(ExtendedEcgLead);
								reportTwelveLeads.ShowStatusPages = twelveLeadIndexFilter == null;
								// Only the trends taken with a 12-lead go into the 12-lead report, which pairs
								// them with the 12-leads by position.
								reportTwelveLeads.Trends = parseResults.Trends == null ? null : parseResults.Trends.Where(trend => trend.TrendOrigin == TrendOrigin.TwelveLead);
								report = reportTwelveLeads;
							}
							break;

						case ReportType.ReportVitalTrend:
							// Parsers exposing IDefibParserExtended are asked for trends directly.
							// Other parsers go through ParseCase, and their trend report is always
							// built from measurements.
							if (parser is IDefibParserExtended)
							{
								var parserExtended = parser as IDefibParserExtended;
								var results = new ParseResults { Events = new List<IEvent>(), Vitals = new List<IVital>(), Trends = new List<ITrend>() };
								parserExtended.ParseProgress += ReportProgress;
								if (isVoltageThresholdProtected)
								{
									parserExtended.Parse(incomingFileNameWithPath, partitionStart, partitionNumber, ref results);
								}
								else
								{
									parserExtended.Parse(incomingFileNameWithPath, ref results);
								}
								parserExtended.ParseProgress -= ReportProgress;
								defibConfig = results.DefibConfig;
								// Device trends take precedence when any exist. Only otherwise are
								// measurements derived from the config, events and vitals, and
								// with no config the builder receives null measurements.
								if (results.Trends != null && results.Trends.Any())
								{
									var trendsReport = new ReportTrends();
									// _reportId carries the interval stored by
									// GenerateReportVitalTrend.
									trendsReport.SetInterval(_reportId);
									trendsReport.SetTrends(results.Trends);
									report = trendsReport;
								}
								else
								{
									Measurements measurements = null;
									if (defibConfig != null)
									{
										measurements = new Measurements(defibConfig, results.Events, results.Vitals);
									}
									var trendsReport = new ReportTrends();
									trendsReport.SetInterval(_reportId);
									trendsReport.SetMeasurements(measurements);
									report = trendsReport;
								}
								if (isSingleRalberenV1Case)
								{
									Case @case = new Case();
									@case.UpdateStartTimeWithAdjustedPowerOnTime(incomingFileNameWithPath, results);
								}
							}
							else
							{
								// Empty arrays keep Measurements and the builder supplied when no
								// parser exists, such as for a single realtime .zcf partition.
								var events = new IEvent[] {};
								var vitals = new IVital[] {};
								if (parser != null)
								{
									parser.ParseCaseProgress += ReportProgress;
									if (isVoltageThresholdProtected)
									{
										parser.ParseCase(incomingFileNameWithPath, partitionStart, partitionNumber, out defibConfig, out runNumberFromFile, out infoText1, out infoText2, out events, out vitals);
									}
									else
									{
										parser.ParseCase(incomingFileNameWithPath, out defibConfig, out runNumberFromFile, out infoText1, out infoText2, out events, out vitals);
									}
									parser.ParseCaseProgress -= ReportProgress;
								}
								Measurements measurements = null;
								if (defibConfig != null)
								{
									fileDateTimeFromParsing = defibConfig.Date + " " + defibConfig.Time;
									DateTime.TryParse(fileDateTimeFromParsing, out incidentDatetimeFromParsing);
									measurements = new Measurements(defibConfig, events, vitals);
								}
								var trendsReport = new ReportTrends();
								trendsReport.SetInterval(_reportId);
								trendsReport.SetMeasurements(measurements);
								report = trendsReport;
							}
							// The IDefibParserExtended branch does not derive the incident date
							// itself, so both trend branches get it here from the final config.
							if (defibConfig != null)
							{
								fileDateTimeFromParsing = defibConfig.Date + " " + defibConfig.Time;
								DateTime.TryParse(fileDateTimeFromParsing, out incidentDatetimeFromParsing);
							}
							break;

						case ReportType.ReportIncidentLog:
							report = _reportIncidentLog;
							// Copies the header properties onto the shared builder before it loads
							// its source. The long BeginReport later sets several of the same
							// fields again from its arguments.
							BeginReport(report);
							// This assignment changes the public property, so later calls on this
							// generator also use the report-name layout until a caller resets it.
							ReportFileNameFormat = ReportFileNameFormat.SerialNumber_Date_Time_ReportName;		// Override back to ReportName format
							// Progress from loading the source path counts as stage one and is
							// detached afterwards, so the shared builder does not keep this
							// generator's handler.
							report.AddProgress(ReportProgress);
							((ReportIncidentLog)report).SetReportPath(incomingFileNameWithPath);
							report.RemoveProgress(ReportProgress);
							// For this type, the config comes from the case the builder loaded
							// itself, not from a parser created here.
							defibConfig = ((ReportIncidentLog)report).GetCase().DefibConfig;
							if (defibConfig != null)
							{
								fileDateTimeFromParsing = defibConfig.Date + " " + defibConfig.Time;
								DateTime.TryParse(fileDateTimeFromParsing, out incidentDatetimeFromParsing);
							}
							break;

						case ReportType.ReportHipaaDisclosure:
							// Same flow as the incident log: header properties first, forced
							// report-name layout, load the source, then take the config from the
							// builder.
							report = _reportHipaaDisclosure;
							BeginReport(report);
							ReportFileNameFormat = ReportFileNameFormat.SerialNumber_Date_Time_ReportName;
							report.AddProgress(ReportProgress);
							((HipaaDisclosureReport)report).SetSourcePath(incomingFileNameWithPath);
							report.RemoveProgress(ReportProgress);
							defibConfig = ((HipaaDisclosureReport)report).GetDefibConfig();
							if (defibConfig != null)
							{
								fileDateTimeFromParsing = defibConfig.Date + " " + defibConfig.Time;
								DateTime.TryParse(fileDateTimeFromParsing, out incidentDatetimeFromParsing);
							}
							break;

						// Strip types have dedicated methods, and routing them here throws with a
						// message naming those methods.
						case ReportType.ReportEcgStripsFullDisclosure:
						case ReportType.ReportEcgStripsEventSummary:
						case ReportType.ReportEcgStripsSelectedSeconds:
							throw new NotSupportedException(@"Use GenerateReportEcgStrips or GenerateImagesEcgStrips");

						default:
							throw new NotSupportedException();
					}
				}

				// Every 12-lead must carry extended ECG data for the full report. A single missing
				// item throws after parsing and before any file is written.
				if (reportType == ReportType.ReportFullTwelveLead)
				{
					if (((ReportFullTwelveLeads)report).TwelveLeads.Any(x => x.ExtendedEcg == null))
						throw new NotSupportedException("This report does not support Extended ECG");
				}

				var outgoingFileWithPath = string.Empty;
				if (report != null)
				{
					// The date parsed from the file names the output, while the config date string
					// becomes the recorded date printed in the report.
					outgoingFileWithPath = BeginReport(report, defibConfig, incomingFileNameWithPath,
						incidentDatetimeFromParsing, destinationFolderWithoutFileName, author, runNumber, fileDateTimeFromParsing,
						patientName, patientId, string.Empty);
				}

				// Closes stage two. With _progressIndex 2, floor(50 * 1 + 50 * 100 / 100) = 100.
				Incremental(100);

				return outgoingFileWithPath;
			}
			finally
			{
				Resources.Culture = previousCulture;
			}
		}

		/// <summary>
		/// Copies the generator's header properties onto a reused builder, one setter per property
		/// as written, for example PatientAge to SetReportCategory and RunNumber to
		/// SetReportPrefix.
		/// </summary>
		private void BeginReport(ReportBuilderBase report)
		{
			report.SetAuthor(Author);
			report.SetCompact(Monochrome);
			report.SetReportCategory(PatientAge);
			report.SetReportCode(PatientGender);
			report.SetReportSuffix(PatientName);
			report.SetHeaderNote(PatientId);
			report.SetReportOwner(ReportId);
			report.SetReportPrefix(RunNumber);
			report.SetFooterOverride(Footer);
			report.SetPreparedDate(ReportDate);
		}

		/// <summary>
		/// Builds a 12-lead PDF from 12-leads already in memory, with no license check, parsing or
		/// culture swap. BeginReport gets no config, so the name uses model code UNK, the
		/// serialNumber argument and filenameDatetime. fileName only supplies characters beyond the
		/// 26th of its base name, and author, run number and patient fields are passed as empty
		/// strings.
		/// </summary>
		public string GenerateReportTwelveLead(IEnumerable<IVitalTwl> twelveLeads,
			string fileName, DateTime filenameDatetime, string destinationFolder,
			TwelveLeadReportSource reportSource,
			string incidentDatetimeAsString = "",
			DefibType defibModel = DefibType.Unknown, string serialNumber = "")
		{
			var report = new TwelveLeadReport();
			report.TwelveLeads = twelveLeads;
			report.ReportSource = reportSource;
			report.RenderDeviceModel = EnumUtils.Description(reportSource);
			report.SetReportName(EnumUtils.Description(defibModel));
			report.ShowExtendedEcg(ShowExtendedEcg);
			report.ExtendedEcgLead(ExtendedEcgLead);
			return BeginReport(report, null, fileName, filenameDatetime,
				destinationFolder, string.Empty, string.Empty, incidentDatetimeAsString, string.Empty, string.Empty, serialNumber);
		}

		/// <summary>
		/// A null filter keeps every 12-lead and enables status pages.
		/// </summary>
		public string GenerateReportTwelveLead(string fileName, string destinationFolder)
		{
			return GenerateReportTwelveLead(fileName, destinationFolder, null);
		}

		/// <summary>
		/// twelveLeadIndexFilter selects 12-leads by their position among the file's 12-lead
		/// vitals, counting from 0.
		/// </summary>
		public string GenerateReportTwelveLead(string fileName, string destinationFolder, int[] twelveLeadIndexFilter)
		{
			return GenerateReport(ReportType.ReportTwelveLead, fileName, destinationFolder,
				Author, RunNumber, PatientName, PatientId, ReportFileNameFormat.SerialNumber_Date_Time_PatientId, twelveLeadIndexFilter);
		}

		public string GenerateReportFullTwelveLead(string fileName, string destinationFolder)
		{
			return GenerateReportFullTwelveLead(fileName, destinationFolder, null);
		}

		public string GenerateReportFullTwelveLead(string fileName, string destinationFolder, int[] twelveLeadIndexFilter)
		{
			return GenerateReport(ReportType.ReportFullTwelveLead, fileName, destinationFolder,
				Author, RunNumber, PatientName, PatientId, ReportFileNameFormat.SerialNumber_Date_Time_PatientId, twelveLeadIndexFilter);
		}

		/// <summary>
		/// Returns the image file names that the builder's FormatSummary produces, rather than one
		/// PDF path.
		/// </summary>
		public string[] GenerateImagesTwelveLead(string fileName, string destinationFolder)
		{
			return GenerateImages(ReportType.ReportTwelveLead, fileName, destinationFolder);
		}

		public string[] GenerateImagesFullTwelveLead(string fileName, string destinationFolder)
		{
			return GenerateImages(ReportType.ReportFullTwelveLead, fileName, destinationFolder);
		}

		/// <summary>
		/// Image counterpart of GenerateReport for the two 12-lead types. It uses the same .zcf and
		/// realtime detection, but non-realtime files are parsed with ParseCase. Instead of writing
		/// a PDF, the builder's FormatSummary writes images into the destination folder. Progress
		/// has three stages: parse, FormatSummary and a final stage.
		/// </summary>
		private string[] GenerateImages(ReportType reportType, string incomingFileNameWithPath, string destinationFolderWithoutFileName)
		{
			License.License.RequireMinimumLicense(LicenseType.StandardPro);
			incomingFileNameWithPath = VerifyPath.File(incomingFileNameWithPath, "incomingFileName");
			destinationFolderWithoutFileName = VerifyPath.Directory(destinationFolderWithoutFileName, "destinationFolderWithoutFileName");

			CultureInfo previousCulture = Resources.Culture;
			Resources.Culture = Culture;
			try
			{
				int partitionNumber = 0, partitionStart = 0;
				bool isVoltageThresholdProtected = false;
				// This list is shorter than GenerateReport's: .HRDDUMP and .CDX are rejected here.
				string fileExtension = VerifyPath.Extension(incomingFileNameWithPath, new[] {".zcf", ".CPRDMP", ".CLSDMP", ".CDD", ".CDD5", ".TCD", ".BDLDMP", ".VAD", ".X16Dump"}, "extension");
				bool isSingleRalberenV1Case = fileExtension == ".zcf";
				bool isSingleRalberenV1Realtime = false;
				if (isSingleRalberenV1Case)
				{
					new ZolParser(incomingFileNameWithPath, TempFolder).GetDefibData(ref partitionStart, ref partitionNumber);
					isVoltageThresholdProtected = true;
					isSingleRalberenV1Realtime = partitionNumber <= 1;
				}

				IDefibParser parser = null;
				if (!isSingleRalberenV1Realtime)
				{
					parser = new ParserFactory().CreateParser(incomingFileNameWithPath, partitionStart);
					parser.EncryptionKey = EncryptionKey;
				}
				// Same rule as in GenerateReport: no realtime handling for .zcf input, and it
				// needs a parser that recognises the file as realtime.
				bool isRealtime = parser != null && fileExtension!=".zcf" && parser.IsRealtimeFile(incomingFileNameWithPath);

				_progressIndex = 3;

				IDefibConfig defibConfig = null;
				var fileDateTimeFromParsing = string.Empty;
				DateTime incidentDatetimeFromParsing = DateTime.Now;

				ReportBuilderBase report;
				if (isRealtime)
				{
					parser.ParseInfoProgress += ReportProgress;
					// Only the config is kept, for model, serial and date; the run number and info
					// texts are discarded.
					parser.ParseInfo(incomingFileNameWithPath, out defibConfig, out _, out _, out _);
					parser.ParseInfoProgress -= ReportProgress;
					fileDateTimeFromParsing = defibConfig.Date + " " + defibConfig.Time;
					DateTime.TryParse(fileDateTimeFromParsing, out incidentDatetimeFromParsing);
					Tuple<ReportBuilderBase, DateTime?, string> delegateOutput = GetParsedContentToBeReported(parser, reportType, incomingFileNameWithPath);
					report = delegateOutput.Item1;
					DateTime? dt = delegateOutput.Item2;
					if (dt != null)
						incidentDatetimeFromParsing = dt.Value;
					if (!string.IsNullOrEmpty(delegateOutput.Item3))
						fileDateTimeFromParsing = delegateOutput.Item3;
				}
				else
				{
					// The empty default keeps the builders supplied when no parser was created.
					IVital[] vitals = new IVital[] {};
					if (parser != null)
					{
						parser.ParseCaseProgress += ReportProgress;
						if (isVoltageThresholdProtected)
						{
							parser.ParseCase(incomingFileNameWithPath, partitionStart, partitionNumber, out defibConfig, out _, out _, out _, out _, out vitals);
						}
						else
						{
							parser.ParseCase(incomingFileNameWithPath, out defibConfig, out _, out _, out _, out _, out vitals);
						}
						parser.ParseCaseProgress -= ReportProgress;
					}
					if (defibConfig != null)
					{
						fileDateTimeFromParsing = defibConfig.Date + " " + defibConfig.Time;
						DateTime.TryParse(fileDateTimeFromParsing, out incidentDatetimeFromParsing);
					}
					if (reportType == ReportType.ReportFullTwelveLead)
					{
						var reportFullTwelveLeads = new ReportFullTwelveLeads();
						// Unlike GenerateReport, no index filter, status-page flag or trend list
						// is applied to the builders on this path.
						reportFullTwelveLeads.TwelveLeads = vitals.Where(x => x is IVitalTwl).Select(x => x as IVitalTwl);
						report = reportFullTwelveLeads;
					}
					else
					{
						var reportTwelveLeads = new TwelveLeadReport();
						reportTwelveLeads.TwelveLeads = vitals.Where(x => x is IVitalTwl).Select(x => x as IVitalTwl);
						reportTwelveLeads.ShowExtendedEcg(ShowExtendedEcg);
						reportTwelveLeads.ExtendedEcgLead(ExtendedEcgLead);
						report = reportTwelveLeads;
					}
				}

				// Without a config, the name uses model code UNK and an empty serial slot.
				DefibType defibModel = DefibType.Unknown;
				var defibSerialNumber = string.Empty;
				if (defibConfig != null)
				{
					defibModel = defibConfig.Model;
					defibSerialNumber = defibConfig.SerialNumber;
				}

				if (report != null)
				{
					report.SetReportOwner(ReportId);
					report.SetRecordedDate(fileDateTimeFromParsing);
					report.SetCompact(Monochrome);
					report.SetScale(TwelveLeadPaperSpeedMultiplier);

					var fileNameWithoutExtension = System.IO.Path.GetFileNameWithoutExtension(incomingFileNameWithPath); // 23-char identifier, .[bdldmp or dump hrddump], .[X16], NA if trigger comes from contact
					var extraMarkers = string.Empty;
					// Characters after position 26 of the input base name become the marker slot.
					// A 30-character name contributes its last 4 characters, and a name of 26 or
					// fewer contributes nothing.
					if (fileNameWithoutExtension != null && fileNameWithoutExtension.Length > 26)
					{
						extraMarkers = fileNameWithoutExtension.Substring(26);
					}
					string outgoingFileWithPath;
					if (ReportFileNameFormat == ReportFileNameFormat.SerialNumber_Date_Time_PatientId)
					{
						// For example, model code MSR, serial "A-12 b" and patient id "P 7" give
						// "MSR - A12b-<ddMMMyyyy>-<HHmmss> - <markers> - P7". Only the serial and
						// patient id are cleaned.
						outgoingFileWithPath = string.Format(@"{0} - {1}-{2}-{3} - {4} - {5}", DefibTypeShort(defibModel),
							CleanupForFilename(defibSerialNumber),
							incidentDatetimeFromParsing.ToString("ddMMMyyyy"), // unified format because dates are family history
							incidentDatetimeFromParsing.ToString("HHmmss"), // unified format so duplicates are more easily identified
							extraMarkers, CleanupForFilename(PatientId));
					}
					else
					{
						outgoingFileWithPath = string.Format(@"{0} - {1}-{2}-{3} - {4}", DefibTypeShort(defibModel),
							CleanupForFilename(defibSerialNumber),
							incidentDatetimeFromParsing.ToString("ddMMMyyyy"), // unified format because dates are family history
							incidentDatetimeFromParsing.ToString("HHmmss"), // unified format so duplicates are more easily identified
							extraMarkers);
					}
					// FormatSummary's progress counts as stage two of three.
					report.AddProgress(Incremental);
					var outputImages = new List<string>(report.FormatSummary(destinationFolderWithoutFileName, outgoingFileWithPath));
					report.RemoveProgress(Incremental);
					// Stage three at 100 puts the overall value at 100 before the file list is
					// returned.
					FinalProgress(100);
					return outputImages.ToArray();
				}

				return null;
			}
			finally
			{
				Resources.Culture = previousCulture;
			}
		}

		/// <summary>
		/// interval is stored in _reportId, which the trend builder reads through SetInterval. The
		/// value stays set for later trend reports made by the generic overloads.
		/// </summary>
		public string GenerateReportVitalTrend(string fileName, string destinationFolder, int interval = 0)
		{
			_reportId = interval;
			return GenerateReport(ReportType.ReportVitalTrend, fileName, destinationFolder);
		}

		/// <summary>
		/// The algorithm's enum value is passed on as the interval number.
		/// </summary>
		public string GenerateReportVitalTrend(string fileName, string destinationFolder, PdfAlgorithmType algorithm)
		{
			return GenerateReportVitalTrend(fileName, destinationFolder, (int)algorithm);
		}

		public string GenerateReportIncidentLog(string fileName, string destinationFolder)
		{
			return GenerateReport(ReportType.ReportIncidentLog, fileName, destinationFolder);
		}

		public string GenerateReportHipaaDisclosure(string fileName, string destinationFolder)
		{
			return GenerateReport(ReportType.ReportHipaaDisclosure, fileName, destinationFolder);
		}

		/// <summary>
		/// Defaults suppressEventText to false and forwards to the full overload.
		/// </summary>
		public string GenerateReportEcgStrips(ReportType reportType, string fileName, string destinationFolder,
			int? startSecond = null, int? endSecond = null, List<EventType> selectedEventTypes = null)
		{
			return GenerateReportEcgStrips(reportType, fileName, destinationFolder,
				startSecond, endSecond, selectedEventTypes, false);
		}

		/// <summary>
		/// Accepts only the full-disclosure and event-summary types. It configures the shared
		/// builder, loads the source (stage 1 of 3), saves a temporary PDF (stage 2), builds the
		/// name from the loaded case, reports 50% of stage 3 and moves the PDF. The finally block
		/// reports 100% and restores the culture.
		/// </summary>
		public string GenerateReportEcgStrips(ReportType reportType, string fileName, string destinationFolder,
			int? startSecond, int? endSecond, List<EventType> selectedEventTypes, bool suppressEventText)
		{
			License.License.RequireMinimumLicense(LicenseType.StandardPro);
			fileName = VerifyPath.File(fileName, "fileName");
			destinationFolder = VerifyPath.Directory(destinationFolder, "destinationFolder");

			WaveformReport report;

			CultureInfo previousCulture = Resources.Culture;
			Resources.Culture = Culture;
			try
			{
				switch (reportType)
				{
					case ReportType.ReportEcgStripsFullDisclosure:
						report = _stripsFullDisclosure;
						break;
					case ReportType.ReportEcgStripsEventSummary:
						report = _stripsEventSummary;
						// The selection is stored on the shared builder and stays in effect for
						// later event-summary calls that pass their own value, including null.
						_stripsEventSummary.SetEventTypes(selectedEventTypes);
						break;
					default:
						throw new NotSupportedException(
							@"Use GenerateReportTwelveLead, GenerateReportVitalTrend, GenerateReportSnapshot, GenerateReportIncidentLog, GenerateReportHipaaDisclosure, or speciality GenerateReportEcgStrips... methods");
				}

				// set optional values 
				report.SetRangeStart(startSecond);
				// startSecond and endSecond are handed to the builder unchanged, including null.
				report.SetRangeEnd(endSecond);
				report.SetWaveforms(VisibleWaveforms);

				// Firstly, determine if an array of column widths are specified as a property, and if yes, do these two align?
				if (report.GetColumnWidths().Count() == TwelveLeadReportColumnSizeMillimeters.Count())
				{
					// if yes properties... overwrite mode-specific settings in ReportStripsAppearance.cs with any user settings
					for (int i = 0; i < TwelveLeadReportColumnSizeMillimeters.Count(); i++)
					{
						// Copied element by element only when the counts match; when they differ,
						// the builder's widths are left as they are.
						report.GetColumnWidths()[i] = TwelveLeadReportColumnSizeMillimeters[i];
					}
				}

				report.SetAuthor(Author);
				report.SetCompact(Monochrome);
				report.SetReportCategory(PatientAge);
				report.SetReportCode(PatientGender);
				report.SetReportSuffix(PatientName);
				report.SetHeaderNote(PatientId);
				report.SetReportOwner(ReportId);
				report.SetReportPrefix(RunNumber);
				report.SetIncludeVitals(suppressEventText);
				report.SetFooterOverride(Footer);
				// Only the full-disclosure builder receives the free-form header text.
				if (report is FullDisclosureReport)
					report.SetSubjectOverride(HeaderFreeFormText);

				// Three stages: loading the source, writing the PDF, and naming plus moving the
				// file.
				_progressIndex = 3;
				report.AddProgress(ReportProgress);
				report.SetSourcePath(fileName);
				report.RemoveProgress(ReportProgress);
				// The PDF goes to a temporary path first and is moved only after its final name is
				// known.
				var imageFile = SafeFileOperations.GetTempFileNameWithExtension(".pdf");
				report.AddProgress(Incremental);
				report.SaveAsPdf(imageFile);
				report.RemoveProgress(Incremental);

				DefibType defibModel = DefibType.Unknown;
				// Naming fallbacks apply when the loaded case has no config: model code UNK,
				// serial "NA" and the current time. A config whose Recorded value is not after
				// DateTime.MinValue supplies model and serial but keeps the current time.
				string defibSerialNumber = "NA";
				DateTime defibDate = DateTime.Now;
				string defibDateTimeString = defibDate.ToString("ddMMMyyyy"); // unified format because dates are family history
				string defibTimeString = defibDate.ToString("HHmmss"); // unified format so duplicates are more easily identified
				if (report.GetCase().DefibConfig != null)
				{
					defibModel = report.GetCase().DefibConfig.Model;
					defibSerialNumber = report.GetCase().DefibConfig.SerialNumber;
					if (report.GetCase().DefibConfig.Recorded > DateTime.MinValue)
					{
						defibDate = report.GetCase().DefibConfig.Recorded;
						defibDateTimeString = defibDate.ToString("ddMMMyyyy"); // unified format because dates are family history
						defibTimeString = defibDate.ToString("HHmmss"); // unified format so duplicates are more easily identified
					}
				}
				string outgoingFileWithPath;
				// The name always ends with the builder's display name, reduced to letters and
				// digits, and the PatientId layout inserts the cleaned patient id before it.
				if (ReportFileNameFormat == ReportFileNameFormat.SerialNumber_Date_Time_PatientId)
				{
					outgoingFileWithPath = string.Format(@"{0} - {1}-{2}-{3} - {4} - {5}", DefibTypeShort(defibModel),
						CleanupForFilename(defibSerialNumber),
						defibDateTimeString, // unified format because dates are family history
						defibTimeString, // unified format so duplicates are more easily identified
						CleanupForFilename(PatientId), CleanupForFilename(((ReportBuilderBase)report).GetReportDisplayName()));
				}
				else
				{
					outgoingFileWithPath = string.Format(@"{0} - {1}-{2}-{3} - {4}", DefibTypeShort(defibModel),
						CleanupForFilename(defibSerialNumber),
						defibDateTimeString, // unified format because dates are family history
						defibTimeString, // unified format so duplicates are more easily identified
						CleanupForFilename(((ReportBuilderBase)report).GetReportDisplayName()));
				}
				// With three stages, floor(33.3… * 2 + 16.6…) is 83.
				FinalProgress(50);
				// only move file to real output location, same as other reports
				return SafeFileOperations.SafeMove(imageFile, outgoingFileWithPath, destinationFolder);
			}
			finally
			{
				Resources.Culture = previousCulture;
				// Runs even when an exception escapes, so listeners see 100 for this call either
				// way.
				FinalProgress(100);
			}
		}

		/// <summary>
		/// Defaults suppressEventText to false and forwards to the full image overload.
		/// </summary>
		public string[] GenerateImagesEcgStrips(ReportType reportType, string fileName, string destinationFolder,
			int? startSecond = null, int? endSecond = null, List<EventType> selectedEventTypes = null)
		{
			return GenerateImagesEcgStrips(reportType, fileName, destinationFolder,
				startSecond, endSecond, selectedEventTypes, false);
		}

		/// <summary>
		/// Image counterpart of the range strip PDF, with two stages: loading is the first half and
		/// FormatSummary the second. The name is read directly from the loaded case's config,
		/// including Recorded, with no fallback values, so the case must have a config.
		/// </summary>
		public string[] GenerateImagesEcgStrips(ReportType reportType, string fileName, string destinationFolder,
			int? startSecond, int? endSecond, List<EventType> selectedEventTypes, bool suppressEventText)
		{
			License.License.RequireMinimumLicense(LicenseType.StandardPro);
			fileName = VerifyPath.File(fileName, "fileName");
			destinationFolder = VerifyPath.Directory(destinationFolder, "destinationFolder");

			WaveformReport report;

			CultureInfo previousCulture = Resources.Culture;
			Resources.Culture = Culture;
			try
			{
				switch (reportType)
				{
					case ReportType.ReportEcgStripsFullDisclosure:
						report = _stripsFullDisclosure;
						break;
					case ReportType.ReportEcgStripsEventSummary:
						report = _stripsEventSummary;
						_stripsEventSummary.SetEventTypes(selectedEventTypes);
						break;
					default:
						throw new NotSupportedException(
							@"Use GenerateReportTwelveLead, GenerateReportVitalTrend, GenerateReportSnapshot, GenerateReportIncidentLog, GenerateReportHipaaDisclosure, or specialty GenerateReportEcgStrips... methods");
				}

				// set optional 
				report.SetRangeStart(startSecond);
				report.SetRangeEnd(endSecond);
				report.SetWaveforms(VisibleWaveforms);
				// StackImages is applied only on the image-producing paths.
				report.SetInline(StackImages);

				report.SetAuthor(Author);
				report.SetCompact(Monochrome);
				report.SetReportCategory(PatientAge);
				report.SetReportCode(PatientGender);
				report.SetReportSuffix(PatientName);
				report.SetHeaderNote(PatientId);
				report.SetReportOwner(ReportId);
				report.SetReportPrefix(RunNumber);
				report.SetIncludeVitals(suppressEventText);
				report.SetFooterOverride(Footer);

				// Two stages: loading the source counts as the first half and image writing as the
				// second.
				_progressIndex = 2;
				report.AddProgress(ReportProgress);
				report.SetSourcePath(fileName);
				report.RemoveProgress(ReportProgress);
				string outgoingFileWithPath;
				if (ReportFileNameFormat == ReportFileNameFormat.SerialNumber_Date_Time_PatientId)
				{
					outgoingFileWithPath =
						string.Format(@"{0} - {1}-{2}-{3} - {4} - {5}", DefibTypeShort(report.GetCase().DefibConfig.Model),
							CleanupForFilename(report.GetCase().DefibConfig.SerialNumber),
							report.GetCase().DefibConfig.Recorded.ToString("ddMMMyyyy"),
							// unified format because dates are family history
							report.GetCase().DefibConfig.Recorded.ToString("HHmmss"),
							// unified format so duplicates are more easily identified
							CleanupForFilename(PatientId), CleanupForFilename(((ReportBuilderBase)report).GetReportDisplayName()));
				}
				else
				{
					outgoingFileWithPath =
						string.Format(@"{0} - {1}-{2}-{3} - {4}", DefibTypeShort(report.GetCase().DefibConfig.Model),
							CleanupForFilename(report.GetCase().DefibConfig.SerialNumber),
							report.GetCase().DefibConfig.Recorded.ToString("ddMMMyyyy"),
							// unified format because dates are family history
							report.GetCase().DefibConfig.Recorded.ToString("HHmmss"),
							// unified format so duplicates are more easily identified
							CleanupForFilename(((ReportBuilderBase)report).GetReportDisplayName()));
				}
				// The image extension is added to the base name given to FormatSummary, whose
				// returned names are passed straight back to the caller.
				var outgoingFileName = outgoingFileWithPath + WaveformReport.ImageFileExtension;
				report.AddProgress(Incremental);
				var outgoingFiles = report.FormatSummary(destinationFolder, outgoingFileName);
				report.RemoveProgress(Incremental);
				return outgoingFiles;
			}
			finally
			{
				Resources.Culture = previousCulture;
			}
		}

		/// <summary>
		/// Stage indexes for ReportProgress: 1 for parsing or loading, 2 for output writing.
		/// FinalProgress uses stage 3.
		/// </summary>
		private const int ONE_REPORT = 1;
		private const int ONE_IMAGE = 2;

		/// <summary>
		/// Receives the combined percentage. ReportProgress copies the delegate into a local before
		/// its null check, so the same delegate that was checked is the one invoked.
		/// </summary>
		public event ProgressReporting LoadProgress;

		/// <summary>
		/// Same flow as the range strip PDF, but the shared TimePointReport gets the list of
		/// selected seconds, which stays on it until the next time-point call sets new ones. This
		/// method gets no ranges, event types or subject override.
		/// </summary>
		public string GenerateReportEcgStrips(string fileName, string destinationFolder,
			List<int> selectedSeconds, bool suppressEventText = false)
		{
			License.License.RequireMinimumLicense(LicenseType.StandardPro);
			fileName = VerifyPath.File(fileName, "fileName");
			destinationFolder = VerifyPath.Directory(destinationFolder, "destinationFolder");

			TimePointReport report;

			CultureInfo previousCulture = Resources.Culture;
			Resources.Culture = Culture;
			try
			{
				report = _stripsSelectedSeconds;
				// Sets the seconds before any other setting or loading, so the later load works
				// with this call's selection.
				_stripsSelectedSeconds.TimePoints(selectedSeconds);

				// set optional 
				report.SetWaveforms(VisibleWaveforms);

				report.SetAuthor(Author);
				report.SetCompact(Monochrome);
				report.SetReportCategory(PatientAge);
				report.SetReportCode(PatientGender);
				report.SetReportSuffix(PatientName);
				report.SetHeaderNote(PatientId);
				report.SetReportOwner(ReportId);
				report.SetReportPrefix(RunNumber);
				report.SetIncludeVitals(suppressEventText);
				report.SetFooterOverride(Footer);

				// Firstly, determine if an array of column widths are specified as a property, and if yes, do these two align?
				if (report.GetColumnWidths().Count() == TwelveLeadReportColumnSizeMillimeters.Count())
				{
					// if yes properties... overwrite mode-specific settings in ReportStripsAppearance.cs with any user settings
					for (int i = 0; i < TwelveLeadReportColumnSizeMillimeters.Count(); i++)
					{
						// Same rule as in the range strips: the generator's widths replace the
						// builder's only when the column counts match.
						report.GetColumnWidths()[i] = TwelveLeadReportColumnSizeMillimeters[i];
					}
				}

				// Three stages, as in the range strip PDF.
				_progressIndex = 3;
				report.AddProgress(ReportProgress);
				report.SetSourcePath(fileName);
				report.RemoveProgress(ReportProgress);
				var imageFile = SafeFileOperations.GetTempFileNameWithExtension(".pdf");
				report.AddProgress(Incremental);
				report.SaveAsPdf(imageFile);
				report.RemoveProgress(Incremental);

				DefibType defibModel = DefibType.Unknown;
				string defibSerialNumber = "NA";
				DateTime defibDate = DateTime.Now;
				string defibDateTimeString = defibDate.ToString("ddMMMyyyy"); // unified format because dates are family history
				string defibTimeString = defibDate.ToString("HHmmss"); // unified format so duplicates are more easily identified
				if (report.GetCase().DefibConfig != null)
				{
					defibModel = report.GetCase().DefibConfig.Model;
					defibSerialNumber = report.GetCase().DefibConfig.SerialNumber;
					if (report.GetCase().DefibConfig.Recorded > DateTime.MinValue)
					{
						defibDate = report.GetCase().DefibConfig.Recorded;
						defibDateTimeString = defibDate.ToString("ddMMMyyyy"); // unified format because dates are family history
						defibTimeString = defibDate.ToString("HHmmss"); // unified format so duplicates are more easily identified
					}
				}
				string outgoingFileWithPath;
				if (ReportFileNameFormat == ReportFileNameFormat.SerialNumber_Date_Time_PatientId)
				{
					outgoingFileWithPath = string.Format(@"{0} - {1}-{2}-{3} - {4} - {5}", DefibTypeShort(defibModel),
						CleanupForFilename(defibSerialNumber),
						defibDateTimeString, // unified format because dates are family history
						defibTimeString, // unified format so duplicates are more easily identified
						CleanupForFilename(PatientId), CleanupForFilename(((ReportBuilderBase)report).GetReportDisplayName()));
				}
				else
				{
					outgoingFileWithPath = string.Format(@"{0} - {1}-{2}-{3} - {4}", DefibTypeShort(defibModel),
						CleanupForFilename(defibSerialNumber),
						defibDateTimeString, // unified format because dates are family history
						defibTimeString, // unified format so duplicates are more easily identified
						CleanupForFilename(((ReportBuilderBase)report).GetReportDisplayName()));
				}
				// Stage three at 50%; the finally block then raises it to 100.
				FinalProgress(50);
				return SafeFileOperations.SafeMove(imageFile, outgoingFileWithPath, destinationFolder);
			}
			finally
			{
				Resources.Culture = previousCulture;
				FinalProgress(100);
			}
		}

		/// <summary>
		/// Image counterpart of the time-point PDF, with two progress stages and no column-width
		/// copy. As in the other image path, the name is read directly from the case's config with
		/// no fallback values.
		/// </summary>
		public string[] GenerateImagesEcgStrips(string fileName, string destinationFolder,
			List<int> selectedSeconds, bool suppressEventText = false)
		{
			License.License.RequireMinimumLicense(LicenseType.StandardPro);
			fileName = VerifyPath.File(fileName, "fileName");
			destinationFolder = VerifyPath.Directory(destinationFolder, "destinationFolder");
			TimePointReport report;

			CultureInfo previousCulture = Resources.Culture;
			Resources.Culture = Culture;
			try
			{
				report = _stripsSelectedSeconds;
				_stripsSelectedSeconds.TimePoints(selectedSeconds);

				// set optional 
				report.SetWaveforms(VisibleWaveforms);
				report.SetInline(StackImages);
				report.SetAuthor(Author);
				report.SetCompact(Monochrome);
				report.SetReportCategory(PatientAge);
				report.SetReportCode(PatientGender);
				report.SetReportSuffix(PatientName);
				report.SetHeaderNote(PatientId);
				report.SetReportOwner(ReportId);
				report.SetReportPrefix(RunNumber);
				report.SetIncludeVitals(suppressEventText);
				report.SetFooterOverride(Footer);

				_progressIndex = 2;
				report.AddProgress(ReportProgress);
				report.SetSourcePath(fileName);
				report.RemoveProgress(ReportProgress);
				string outgoingFileWithPath;
				if (ReportFileNameFormat == ReportFileNameFormat.SerialNumber_Date_Time_PatientId)
				{
					outgoingFileWithPath =
						string.Format(@"{0} - {1}-{2}-{3} - {4} - {5}", DefibTypeShort(report.GetCase().DefibConfig.Model),
							CleanupForFilename(report.GetCase().DefibConfig.SerialNumber),
							report.GetCase().DefibConfig.Recorded.ToString("ddMMMyyyy"),
							// unified format because dates are family history
							report.GetCase().DefibConfig.Recorded.ToString("HHmmss"),
							// unified format so duplicates are more easily identified
							CleanupForFilename(PatientId), CleanupForFilename(((ReportBuilderBase)report).GetReportDisplayName()));
				}
				else
				{
					outgoingFileWithPath =
						string.Format(@"{0} - {1}-{2}-{3} - {4}", DefibTypeShort(report.GetCase().DefibConfig.Model),
							CleanupForFilename(report.GetCase().DefibConfig.SerialNumber),
							report.GetCase().DefibConfig.Recorded.ToString("ddMMMyyyy"),
							// unified format because dates are family history
							report.GetCase().DefibConfig.Recorded.ToString("HHmmss"),
							// unified format so duplicates are more easily identified
							CleanupForFilename(((ReportBuilderBase)report).GetReportDisplayName()));
				}
				var outgoingFileName = outgoingFileWithPath + WaveformReport.ImageFileExtension;
				report.AddProgress(Incremental);
				var outgoingFiles = report.FormatSummary(destinationFolder, outgoingFileName);
				report.RemoveProgress(Incremental);
				return outgoingFiles;
			}
			finally
			{
				Resources.Culture = previousCulture;
			}
		}

		/// <summary>
		/// Snapshot PDF from the shared SnapshotReport2. It follows the same load, save, name and
		/// move flow as the strip PDFs, without waveforms, column widths or ranges.
		/// </summary>
		public string GenerateReportSnapshot(string fileName,
			string destinationFolder)
		{
			License.License.RequireMinimumLicense(LicenseType.StandardPro);
			fileName = VerifyPath.File(fileName, "fileName");
			destinationFolder = VerifyPath.Directory(destinationFolder, "destinationFolder");

			CultureInfo previousCulture = Resources.Culture;
			Resources.Culture = Culture;
			try
			{
				var report = _reportSnapshot;
				report.SetAuthor(Author);
				report.SetCompact(Monochrome);
				report.SetReportCategory(PatientAge);
				report.SetReportCode(PatientGender);
				report.SetReportSuffix(PatientName);
				report.SetHeaderNote(PatientId);
				report.SetReportOwner(ReportId);
				report.SetReportPrefix(RunNumber);
				report.SetFooterOverride(Footer);

				// Three stages: loading, writing the PDF, and naming plus moving, as in the strip
				// PDFs.
				_progressIndex = 3;
				report.AddProgress(ReportProgress);
				report.SetSourcePath(fileName);
				report.RemoveProgress(ReportProgress);
				var imageFile = SafeFileOperations.GetTempFileNameWithExtension(".pdf");
				report.AddProgress(Incremental);
				report.SaveAsPdf(imageFile);
				report.RemoveProgress(Incremental);

				DefibType defibModel = DefibType.Unknown;
				// The same UNK, "NA" and current-time fallbacks as the strip PDFs apply when the
				// snapshot's case has no config.
				string defibSerialNumber = "NA";
				DateTime defibDate = DateTime.Now;
				string defibDateTimeString = defibDate.ToString("ddMMMyyyy"); // unified format because dates are family history
				string defibTimeString = defibDate.ToString("HHmmss"); // unified format so duplicates are more easily identified
				if (report.GetCase().DefibConfig != null)
				{
					defibModel = report.GetCase().DefibConfig.Model;
					defibSerialNumber = report.GetCase().DefibConfig.SerialNumber;
					if (report.GetCase().DefibConfig.Recorded > DateTime.MinValue)
					{
						defibDate = report.GetCase().DefibConfig.Recorded;
						defibDateTimeString = defibDate.ToString("ddMMMyyyy"); // unified format because dates are family history
						defibTimeString = defibDate.ToString("HHmmss"); // unified format so duplicates are more easily identified
					}
				}
				string outgoingFileWithPath;
				if (ReportFileNameFormat == ReportFileNameFormat.SerialNumber_Date_Time_PatientId)
				{
					outgoingFileWithPath = string.Format(@"{0} - {1}-{2}-{3} - {4} - {5}", DefibTypeShort(defibModel),
						CleanupForFilename(defibSerialNumber),
						defibDateTimeString, // unified format because dates are family history
						defibTimeString, // unified format so duplicates are more easily identified
						CleanupForFilename(PatientId), CleanupForFilename(((ReportBuilderBase)report).GetReportDisplayName()));
				}
				else
				{
					outgoingFileWithPath = string.Format(@"{0} - {1}-{2}-{3} - {4}", DefibTypeShort(defibModel),
						CleanupForFilename(defibSerialNumber),
						defibDateTimeString, // unified format because dates are family history
						defibTimeString, // unified format so duplicates are more easily identified
						CleanupForFilename(((ReportBuilderBase)report).GetReportDisplayName()));
				}
				FinalProgress(50);
				// only move file to real output location, same as other reports
				return SafeFileOperations.SafeMove(imageFile, outgoingFileWithPath, destinationFolder);
			}
			finally
			{
				Resources.Culture = previousCulture;
				FinalProgress(100);
			}
		}

		/// <summary>
		/// Generates generic reports using metadata from the available reporting objects.
		/// </summary>
		private string BeginReport(ReportBuilderBase report, IDefibConfig parseResultDefibConfig, string incomingFileNameWithPath, 
			DateTime fileModificationDatetime, string destinationFolderWithoutFileName, string author, 
			string runNumber, string reportDatetimeAsString, string patientName, string patientId,
			string defibSerialNumber)
		{
			// The serial number argument is used only when no config is passed; a config supplies
			// both the model and the serial.
			var defibModel = DefibType.Unknown;

			if (parseResultDefibConfig != null)
			{
				defibModel = parseResultDefibConfig.Model;
				defibSerialNumber = parseResultDefibConfig.SerialNumber;
			}

			var fileNameWithoutExtension = System.IO.Path.GetFileNameWithoutExtension(incomingFileNameWithPath); // 23-char identifier, .[bdldmp or dump hrddump], .[X16], NA if trigger comes from contact
			var extraMarkers = string.Empty;
			// Same 26-character rule as GenerateImages: only the characters after position 26 of
			// the base name are kept.
			if (fileNameWithoutExtension != null && fileNameWithoutExtension.Length > 26)
			{
				extraMarkers = fileNameWithoutExtension.Substring(26);
			}

			string outgoingFileWithPath;
			// Three layouts: patient id at the end, report display name at the end, or the marker
			// tail. The default case covers SerialNumber_Date_Time and any other value.
			switch (ReportFileNameFormat)
			{
				case ReportFileNameFormat.SerialNumber_Date_Time_PatientId:
					outgoingFileWithPath = string.Format(@"{0} - {1}-{2}-{3} - {4} - {5}", DefibTypeShort(defibModel),
						CleanupForFilename(defibSerialNumber),
						fileModificationDatetime.ToString("ddMMMyyyy"), // unified format because dates are family history
						fileModificationDatetime.ToString("HHmmss"), // unified format so duplicates are more easily identified
						extraMarkers, CleanupForFilename(PatientId));
					break;
				// Incident-log and HIPAA reports force this format, so their names end with the
				// report's display name instead of extra markers.
				case ReportFileNameFormat.SerialNumber_Date_Time_ReportName:
					outgoingFileWithPath = string.Format(@"{0} - {1}-{2}-{3} - {4}", DefibTypeShort(defibModel),
						CleanupForFilename(defibSerialNumber),
						fileModificationDatetime.ToString("ddMMMyyyy"), // unified format because dates are family history
						fileModificationDatetime.ToString("HHmmss"), // unified format so duplicates are more easily identified
						CleanupForFilename(report.GetReportDisplayName()));
					break;
				default:
					outgoingFileWithPath = string.Format(@"{0} - {1}-{2}-{3} - {4}", DefibTypeShort(defibModel),
						CleanupForFilename(defibSerialNumber),
						fileModificationDatetime.ToString("ddMMMyyyy"), // unified format because dates are family history
						fileModificationDatetime.ToString("HHmmss"), // unified format so duplicates are more easily identified
						extraMarkers);
					break;
			}

			// Arguments, not properties, supply author, run number, recorded date, patient name
			// and patient id. The remaining fields come from properties and override anything set
			// earlier on the builder.
			report.SetAuthor(author);
			report.SetReportPrefix(runNumber);
			report.SetRecordedDate(reportDatetimeAsString);
			report.SetReportSuffix(patientName);
			report.SetHeaderNote(patientId);
			report.SetReportCategory(PatientAge);
			report.SetReportCode(PatientGender);
			report.SetReportOwner(ReportId);
			report.SetReportName(EnumUtils.Description(defibModel));
			(report as ReportTwelveLeadsBase)?.SetDeviceSerialNumber(defibSerialNumber);
			report.SetCompact(Monochrome);
			report.SetScale(TwelveLeadPaperSpeedMultiplier);
			// HeaderData is set on this path only; the strip, time-point and snapshot methods
			// never pass it.
			report.SetHeaderData(HeaderData);
			report.SetFooterOverride(Footer);

			// Firstly, determine if an array of column widths are specified as a property, and if yes, do these two align?
			if (report.GetColumnWidths().Count() == TwelveLeadReportColumnSizeMillimeters.Count())
			{
				// if yes properties... overwrite mode-specific settings in ReportStripsAppearance.cs with any user settings
				for (int i = 0; i < TwelveLeadReportColumnSizeMillimeters.Count(); i++)
				{
					// Copied only when the column counts match, so builders with another column
					// count keep their own widths.
					report.GetColumnWidths()[i] = TwelveLeadReportColumnSizeMillimeters[i];
				}
			}

			// Writes to a temporary PDF and moves it afterwards, so the destination folder only
			// ever receives a finished file.
			var imageFile = SafeFileOperations.GetTempFileNameWithExtension(".pdf");
			report.AddProgress(Incremental);
			report.SaveAsPdf(imageFile);
			report.RemoveProgress(Incremental);

			// Returns what SafeMove returns for this base name and destination folder.
			return SafeFileOperations.SafeMove(imageFile, outgoingFileWithPath, destinationFolderWithoutFileName);
		}

		/// <summary>
		/// Three-letter codes that start every output name. Any model not listed, including
		/// Unknown, becomes "UNK".
		/// </summary>
		private static string DefibTypeShort(DefibType x)
		{
			switch (x)
			{
				case DefibType.LifeCoach2: return "LC2";
				case DefibType.MSeries: return "MSR";
				case DefibType.R_Series_ALS: return "RSA";
				case DefibType.R_Series_AED: return "RSE";
				case DefibType.X_Series_DVT: return "XSD";
				case DefibType.X_Series_EMV: return "XSE";
				case DefibType.TCH2: return "TC2";
				case DefibType.Propaq: return "PRO";
				case DefibType.Evo: return "EV0";
				case DefibType.Evo360: return "EV3";
				case DefibType.PowerPro: return "PPR";
				case DefibType.LifeCoach: return "LC1";
				default: return "UNK";
			}
		}

		/// <summary>
		/// Keeps only ASCII letters and digits, and turns null or empty into empty. For example,
		/// "A-12 b" becomes "A12b". A value with none of these characters also becomes empty,
		/// leaving an empty slot in the name.
		/// </summary>
		private static string CleanupForFilename(string x)
		{
			if (string.IsNullOrEmpty(x)) return string.Empty;

			var regex = new Regex(@"[^a-zA-Z0-9]");
			return regex.Replace(x, string.Empty);
		}

		/// <summary>
		/// Runs ParseRealTime once and builds the builder for the requested type. It returns
		/// (builder, record date or null, raw record-date text or null); callers use the last two
		/// only to override the config-derived date values.
		/// </summary>
		private Tuple<ReportBuilderBase, DateTime?, string> GetParsedContentToBeReported(IDefibParser parser,
			ReportType reportType, string incomingFileNameWithPath)
		{
			ReportBuilderBase report;

			DateTime? date = null;
			string backupDateTime = null;
			IVitalTwl[] twelveLeadRealtimes;
			ITrend[] trendsRealtimes;
			// ParseRealTime progress counts as stage two (Incremental) of the caller's split.
			parser.ParseRealTimeProgress += Incremental;
			parser.ParseRealTime(incomingFileNameWithPath, out trendsRealtimes, out twelveLeadRealtimes);
			parser.ParseRealTimeProgress -= Incremental;
			switch (reportType)
			{
				case ReportType.ReportTwelveLead:
				case ReportType.ReportFullTwelveLead:
					// Get datetime from twelve lead if available
					if (twelveLeadRealtimes != null && twelveLeadRealtimes.Any() && twelveLeadRealtimes.First().PatientInfo != null)
					{
						var recordDateString = twelveLeadRealtimes.First().PatientInfo.RecordDate;
						DateTime recordDate;
						// Once the record date parses, its raw string becomes the backup text,
						// even if the override flag later stops date from being set.
						if (DateTime.TryParse(recordDateString, out recordDate))
						{
							backupDateTime = recordDateString;
							var overrideTwelveLeadDatetimeFromRegistry = false;
							// Reads a text flag under the current user's registry key. A missing
							// key makes Registry.GetValue return null, and bool.TryParse then
							// leaves the flag false, so the record date is used. Only text that
							// parses as true suppresses it. The finally block sets date before any
							// exception from the read propagates.
							try
							{
								bool.TryParse((string) Registry.GetValue(@"HKEY_CURRENT_USER\Software\RALBEREN\Evmefen",
									@"OverrideUseTwelveLeadRecordDate", @"False"), out overrideTwelveLeadDatetimeFromRegistry);
							}
							finally
							{
								if (!overrideTwelveLeadDatetimeFromRegistry)
									date = recordDate;
							}
						}
					}
					// When the PatientId property is empty, it is filled from the first 12-lead.
					// The property keeps this value for the filename and for later calls.
					if (string.IsNullOrEmpty(PatientId) && twelveLeadRealtimes != null &&
					    twelveLeadRealtimes.Any() && twelveLeadRealtimes.First().PatientInfo != null)
					{
						PatientId = twelveLeadRealtimes.First().PatientInfo.PatientId;
					}
					if (reportType == ReportType.ReportFullTwelveLead)
					{
						var reportFullTwelveLeads = new ReportFullTwelveLeads();
						reportFullTwelveLeads.TwelveLeads = twelveLeadRealtimes;
						report = reportFullTwelveLeads;
					}
					else
					{
						var reportTwelveLeads = new TwelveLeadReport();
						reportTwelveLeads.TwelveLeads = twelveLeadRealtimes;
						reportTwelveLeads.ShowExtendedEcg(ShowExtendedEcg);
						reportTwelveLeads.ExtendedEcgLead(ExtendedEcgLead);
						// Same filter as the non-realtime 12-lead path: only trends taken with a
						// 12-lead are kept.
						reportTwelveLeads.Trends = trendsRealtimes.Where(trend => trend.TrendOrigin == TrendOrigin.TwelveLead);
						report = reportTwelveLeads;
					}
					break;

				case ReportType.ReportVitalTrend:
					var trendsReport = new ReportTrends();
					// Realtime vital trends keep every trend origin, while the 12-lead report
					// keeps only the trends taken with a 12-lead.
					trendsReport.SetTrends(trendsRealtimes);
					trendsReport.SetInterval(_reportId);
					report = trendsReport;
					break;

				default:
					throw new NotSupportedException();
			}
			// Item2 is null when no record date parses or the override flag is set, and Item3 is
			// null when no record date parses.
			return Tuple.Create(report, date, backupDateTime);
		}
		
		// Report 1 = First major portion of report requiring parsing, 0% to 100%
		// Report 2 = Create output from intermediate data, 0% to 100%
		// Report 3 = Write personalization, write image(s),... 0% to 100   %
		private void ReportProgress(int x)
		{
			ReportProgress(x, ONE_REPORT);
		}

		/// <summary>
		/// Stage two: writing the PDF or images, and realtime parsing.
		/// </summary>
		private void Incremental(int x)
		{
			ReportProgress(x, ONE_IMAGE);
		}

		/// <summary>
		/// Stage three, used only where _progressIndex is 3 or in finally blocks.
		/// </summary>
		private void FinalProgress(int x)
		{
			ReportProgress(x, 3);
		}

		/// <summary>
		/// Maps a percentage within one stage onto the overall scale, with each of the
		/// _progressIndex stages covering 100/_progressIndex points. With _progressIndex 2, stage 2
		/// at 50% gives floor(50 * 1 + 50 * 50 / 100) = 75. Without a listener nothing is computed.
		/// </summary>
		private void ReportProgress(int xPercent, int reportIndex)
		{
			ProgressReporting progress = LoadProgress;
			if (progress != null)
			{
				double subtotal = 100.0 / _progressIndex;
				double result = Math.Floor(subtotal * (reportIndex - 1) + subtotal * xPercent / 100.0);
				progress((int) result);
			}
		}

		/// <summary>
		/// Passed unchanged, including null, to SetScale on the 12-lead image path and in the long
		/// BeginReport.
		/// </summary>
		public double? TwelveLeadPaperSpeedMultiplier { get; set; }

		/// <summary>
		/// The private setter is used only through TwelveLeadReportColumnSizeMillimetersSet, which
		/// the constructor calls.
		/// </summary>
		public int[] TwelveLeadReportColumnSizeMillimeters { get; private set; }

		private void TwelveLeadReportColumnSizeMillimetersSet(int[] x)
		{
			TwelveLeadReportColumnSizeMillimeters = x;
		}

		/// <summary>
		/// The getter reads only the full-disclosure builder, while the setter writes to all three
		/// waveform builders through AllReportsSetting, so all three hold the value last set here.
		/// </summary>
		public DepthUnits CprDepthUnits
		{
			get { return _stripsFullDisclosure.GetCprDepthUnits(); }
			set { AllReportsSetting(report => report.SetCprDepthUnits(value)); }
		}

		public bool ShowWaveformFilteredEcg
		{
			get { return _stripsFullDisclosure.GetShowFilteredEcg(); }
			set { AllReportsSetting(report => report.SetShowFilteredEcg(value)); }
		}

		public bool ShowModeForFilteredEcg
		{
			get { return _stripsFullDisclosure.GetShowModeForFilteredEcg(); }
			set { AllReportsSetting(report => report.SetShowModeForFilteredEcg(value)); }
		}

		public bool ShowVitalsForFilteredEcg
		{
			get { return _stripsFullDisclosure.GetShowVitalsForFilteredEcg(); }
			set { AllReportsSetting(report => report.SetShowVitalsForFilteredEcg(value)); }
		}

		public bool SuppressFilteredEcgEvents
		{
			get { return _stripsFullDisclosure.GetSuppressFilteredEcgEvents(); }
			set { AllReportsSetting(report => report.SetSuppressFilteredEcgEvents(value)); }
		}

		/// <summary>
		/// Applies one setting to the full-disclosure, selected-seconds and event-summary builders
		/// in that order; the snapshot, incident-log and HIPAA builders are not touched.
		/// </summary>
		private void AllReportsSetting(Action<WaveformReport> reportAction)
		{
			reportAction(_stripsFullDisclosure);
			reportAction(_stripsSelectedSeconds);
			reportAction(_stripsEventSummary);
		}

		/// <summary>
		/// Passed to each standard 12-lead builder through ShowExtendedEcg and ExtendedEcgLead, on
		/// both the parsed and in-memory paths.
		/// </summary>
		public bool ShowExtendedEcg { get; set; }
		public TwelveLeadType ExtendedEcgLead { get; set; }

		#endregion
	}
}
