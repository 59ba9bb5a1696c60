/*
 * Connects a main menu view to a model and to the shared static Domain.TdrProperties settings. The
 * constructor registers one handler for each view menu event and two model print events, then
 * reads saved settings as strings through model.GetProperty, parses them into TdrProperties and
 * mirrors them onto the view. Most option handlers follow one pattern: take the new value from the
 * event argument or the view, store it in TdrProperties, persist its string form with
 * model.SetProperty under the key the constructor reads, and sometimes refresh the model or ask
 * for a reload. File handlers get a path from the view, record it on the model, call the model's
 * open or save method, and keep the processing mode in TdrProperties and the view in step through
 * SetRecordMode.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace Presenter
{
	public partial class MainMenuPresenter
	{
		/// <summary>
		/// The Model class instance.
		/// </summary>
		private IMainMenuModel model;
		
		/// <summary>
		/// The View class instance.
		/// </summary>
		private IMainMenuView view;

		/// <summary>
		/// Saved settings are read only after every subscription is in place. Each GetProperty call
		/// passes a default string as its second argument. A saved value that fails to parse makes
		/// the bool, uint, int or Enum parse throw, and the exception escapes the constructor.
		/// </summary>
		public MainMenuPresenter(IMainMenuModel model, IMainMenuView view)
		{
			this.model = model;
			this.view = view;
			// Subscribe to events comming from the View.
			// The SubscribeX methods on the view allows us to register event handlers
			// and forward to the relevant method.
			view.SubscribeOpenFile(ViewOpenFileHandler);
			view.SubscribeOpenXml(ViewOpenXmlHandler);
			view.SubscribeOpenJson(ViewOpenJsonHandler);
			view.SubscribeOpenTdr(ViewOpenTdrHandler);
			view.SubscribeSaveAsBinary(ViewSaveAsBinaryHandler);
			view.SubscribeSaveXml(ViewSaveXmlHandler);
			view.SubscribeSaveXmlSegment(ViewSaveXmlSegmentHandler);
			view.SubscribeSaveTdr(ViewSaveTdrHandler);
			view.SubscribePrint(ViewPrintHandler);
			view.SubscribePrintPreview(ViewPrintPreviewHandler);
			view.SubscribePlaybackView(ViewPlaybackViewHandler);
			view.SubscribeDisplayRawData(ViewDisplayRawDataHandler);
			view.SubscribeDisplayTreatmentSummary(ViewDisplayTreatmentSummaryHandler);
			view.SubscribeUseAnnotationEventPrefix(ViewUseAnnotationEventPrefixHandler);
			view.SubscribeKeepOriginalXml(ViewKeepOriginalXmlHandler);
			view.SubscribeValidateXml(ViewValidateXmlHandler);
			view.SubscribeFormatXmlOutput(ViewFormatXmlOutputHandler);
			view.SubscribeOptionalXml(ViewOptionalXmlHandler);
			view.SubscribeShowXmlStats(ViewShowXmlStatsHandler);
			view.SubscribeCompactDataFormat(ViewCompactDataFormatHandler);
			view.SubscribeWaveFormatBase64Binary(ViewWaveFormatBase64BinaryHandler);
			view.SubscribeWaveFormatIntegerList(ViewWaveFormatIntegerListHandler);
			view.SubscribeSelectUtcTimeDisplay(ViewSelectUtcTimeDisplayHandler);
			view.SubscribeBigEndianFilesEvent(ViewBigEndianFilesHandler);
			view.SubscribeAllDataDisplayEvent(ViewAllDataDisplayHandler);
			view.SubscribeQuickSearchEvent(ViewQuickSearchHandler);
			view.SubscribeLoadDefibTraceEvent(ViewLoadDefibTraceHandler);
			view.SubscribeSetMaxRecordsEvent(ViewSetMaxRecordsHandler);
			view.SubscribeCsvExportTraceEvent(ViewCsvExportHandler);
			view.SubscribeMenuClickEvent(ViewMenuClickHandler);
			view.SubscribeXslTransformExportEvent(ViewXslTransformExportHandler);
			view.SubscribeInstallAltovaXmlEvent(ViewInstallAltovaXmlHandler);
			view.SubscribeInstallRalberenCertificateEvent(ViewInstallRalberenCertificateHandler);
			view.SubscribeXmlSchemaEvent(ViewXmlSchemaHandler);
			view.SubscribeIncludeXmlDiagnosticEvent(ViewIncludeXmlDiagnosticHandler);
			view.SubscribeIncludeXmlMaintenanceEvent(ViewIncludeXmlMaintenanceHandler);
			view.SubscribeIncludeXmlSystemEvent(ViewIncludeXmlSystemHandler);
			view.SubscribeIncludeXmlTraceEvent(ViewIncludeXmlTraceHandler);
			view.SubscribeAudioConvOptionsEvent(ViewAudioConvOptionsHandler);
			view.SubscribeSetDefaultTraceEvent(ViewSetDefaultTraceHandler);
			view.SubscribeApplicationClose(ViewApplicationCloseHandler);

			// Subscribe to events comming from the Model.
			model.SubscribePrintSelection(ModelPrintSelectionHandler);
			// Both model events carry a list of report sections, which the two Model handlers pass
			// on to the view.
			model.SubscribePrintPreviewSelection(ModelPrintPriviewSelectionHandler);

			// Set the initial value of the text displayed in the form.
			view.MaxRecords = model.GetProperty("MaxRecords", view.MaxRecords);
			Domain.TdrProperties.MaxDataRecords = uint.Parse(view.MaxRecords);
			// The four audio fields are filled one by one on the shared AudioOptions object, each
			// falling back to AudioOptionsDefault. Only then is the finished object handed to the
			// view.
			Domain.TdrProperties.AudioOptions.ConversionOptions = model.GetProperty("AudioConversionOptions", Domain.TdrProperties.AudioOptionsDefault.ConversionOptions);
			Domain.TdrProperties.AudioOptions.StartTimeAdjustmentString = model.GetProperty("AudioStartAdjust", Domain.TdrProperties.AudioOptionsDefault.StartTimeAdjustmentString);
			Domain.TdrProperties.AudioOptions.StartTimeAdjustmentTypeString = model.GetProperty("AudioStartAdjustType", Domain.TdrProperties.AudioOptionsDefault.StartTimeAdjustmentTypeString);
			Domain.TdrProperties.AudioOptions.WarnIfNotIgnore = bool.Parse(model.GetProperty("AudioWarnIfNotIgnore", Domain.TdrProperties.AudioOptionsDefault.WarnIfNotIgnore.ToString()));
			view.AudioOptions = Domain.TdrProperties.AudioOptions;
			Domain.TdrProperties.LoadDefibTraceData = bool.Parse(model.GetProperty("LoadDefibTrace", Domain.TdrProperties.LoadDefibTraceData.ToString()));
			view.LoadDefibTrace = Domain.TdrProperties.LoadDefibTraceData;
			// The literal defaults must be strings that bool.Parse accepts. Because bool.Parse
			// ignores case, the "True" or "False" that the handlers write with ToString reads back
			// correctly.
			Domain.TdrProperties.KeepOriginalXml = Boolean.Parse(model.GetProperty("KeepOriginalXml", "false"));
			view.KeepOriginalXml = Domain.TdrProperties.KeepOriginalXml;
			Domain.TdrProperties.ValidateXml = Boolean.Parse(model.GetProperty("ValidateXml", "false"));
			view.ValidateXml = Domain.TdrProperties.ValidateXml;
			Domain.TdrProperties.FormatXmlOutput = Boolean.Parse(model.GetProperty("FormatXmlOutput", "true"));
			view.FormatXmlOutput = Domain.TdrProperties.FormatXmlOutput;
			Domain.TdrProperties.OptionalXml = Boolean.Parse(model.GetProperty("GenerateOptionalXml", "false"));
			view.OptionalXml = Domain.TdrProperties.OptionalXml;
			Domain.TdrProperties.IncludeXmlMaintenance = Boolean.Parse(model.GetProperty("IncludeXmlMaintenance", "false"));
			view.IncludeXmlMaintenance = Domain.TdrProperties.IncludeXmlMaintenance;
			Domain.TdrProperties.IncludeXmlSystem = Boolean.Parse(model.GetProperty("IncludeXmlSystem", "false"));
			view.IncludeXmlSystem = Domain.TdrProperties.IncludeXmlSystem;
			Domain.TdrProperties.IncludeXmlTrace = Boolean.Parse(model.GetProperty("IncludeXmlTrace", "false"));
			view.IncludeXmlTrace = Domain.TdrProperties.IncludeXmlTrace;
			// This runs only after the three child flags are on the view, because it derives the
			// parent check mark from the view's values.
			SetIncludeXmlDiagnostic();
			Domain.TdrProperties.CompactDataFormat = Boolean.Parse(model.GetProperty("CompactDataFormat", "false"));
			view.CompactDataFormat = Domain.TdrProperties.CompactDataFormat;
			Domain.TdrProperties.ShowXmlStats = Boolean.Parse(model.GetProperty("XmlDisplayStats", "false"));
			view.ShowXmlStats = Domain.TdrProperties.ShowXmlStats;
			// The enum is read back by member name, which is the name the two waveform handlers
			// persist. The next two lines set a view flag only for Base64Pairs or
			// IntegerListPairs; any other member leaves both flags false.
			Domain.TdrProperties.XmlWaveFormat = (Domain.TdrProperties.XmlWaveFormatEnum)Enum.Parse(typeof(Domain.TdrProperties.XmlWaveFormatEnum), model.GetProperty("XmlWaveFormat", Domain.TdrProperties.XmlWaveFormatEnum.IntegerListPairs.ToString()));
			view.WaveformBase64Format = (Domain.TdrProperties.XmlWaveFormat == Domain.TdrProperties.XmlWaveFormatEnum.Base64Pairs);
			view.WaveformIntegerListFormat = (Domain.TdrProperties.XmlWaveFormat == Domain.TdrProperties.XmlWaveFormatEnum.IntegerListPairs);
			// The raw data choice is pushed to the model right away. The treatment summary flag is
			// copied into TdrProperties before RefreshDisplay so that the refresh sees it.
			view.DisplayRawData = Boolean.Parse(model.GetProperty("DisplayRawData", view.DisplayRawData.ToString()));
			model.DisplayRawData(view.DisplayRawData);
			view.DisplayTreatmentSummary = Boolean.Parse(model.GetProperty("DisplayTreatmentSummary", view.DisplayTreatmentSummary.ToString()));
			Domain.TdrProperties.DisplayTreatmentSummary = view.DisplayTreatmentSummary;
			model.RefreshDisplay();
			view.UseAnnotationEventPrefix = Boolean.Parse(model.GetProperty("UseAnnotationEventPrefix", view.UseAnnotationEventPrefix.ToString()));
			Domain.TdrProperties.UseAnnotationEventPrefix = view.UseAnnotationEventPrefix;
			// Only ViewSetDefaultTraceHandler writes this key. When it is absent, one trace is the
			// default.
			view.DefaultPlaybackTraceCount = Int32.Parse(model.GetProperty("PlaybackDefaultTraceCount", "1"));

			// The path may be null. The option string decides the view's schema check marks below.
			Domain.TdrProperties.XmlSchemaFilePath = model.GetProperty("XmlSchemaFilePath", null);
			Domain.TdrProperties.XmlSchemaOption = model.GetProperty("XmlSchemaOption", "None");
			// The three cases match the strings ViewXmlSchemaHandler stores. Any other string
			// leaves both view flags as they were, and "None" leaves AbsoluteXmlSchema untouched.
			switch(Domain.TdrProperties.XmlSchemaOption)
			{
				case "None":
					view.SpecifyXmlSchema = false;
					break;
				case "Absolute":
					view.SpecifyXmlSchema = true;
					view.AbsoluteXmlSchema = true;
					break;
				case "Relative":
					view.SpecifyXmlSchema = true;
					view.AbsoluteXmlSchema = false;
					break;
			}
			
			// The message appears while this key has never been stored. Declining in
			// ViewInstallAltovaXmlHandler stores "False", which stops the message on later starts.
			if (model.GetProperty("UseAltovaXml", null) == null)
			{
				view.DisplayAltovaInstallationMessage();
			}
		}

		// Event handler for the form's opening event.
		private void ViewOpenFileHandler(object obj)
		{
			// With a connection open, a No answer returns before any file dialog is shown.
			if (Domain.TdrProperties.ServerConnected)
			{
				if (!serverConnectionWarning()) return;
			}

			// open any supported file
			string fileName = obj == null ? view.GetOpenFileSelection("Open Log File", model.LastTdrFolder, view.OpenFileFilter) : obj as string;

			// A null obj means the path comes from the open dialog; otherwise obj is taken as the
			// path. A non-string obj becomes null through "as", and a cancelled dialog also gives
			// null; in both cases nothing happens.
			if (fileName != null)
			{
				// The search text is reset and the model's quick search is cleared with null
				// before the new file loads.
				view.SearchResult = "...";
				model.QuickSearch(null);
				// The full file path is stored, not just its folder. Every Last*Folder assignment
				// in this class does the same.
				model.LastTdrFolder = fileName;
				int errors = 0;
				// The extension is compared in lower case. Single records (.tdr, .bin) go to the TDR
				// reader; anything other than these, .xml or .json, including no extension, goes to
				// the TDP reader.
				switch (Path.GetExtension(fileName).ToLower())
				{
					case ".xml": errors = model.OpenXmlFile(fileName);
						break;
					case ".json": errors = model.OpenJsonFile(fileName);
						break;
					// OpenTdrFile returns no error count, so errors stays 0 for these extensions
					// and no error dialog appears.
					case ".tdr":
					case ".bin": model.OpenTdrFile(fileName);
						break;
					case ".tdp": errors = model.OpenTdpFile(fileName);
						break;
					default: errors = model.OpenTdpFile(fileName);
						break;
				}
				view.CurrentFile = Path.GetFileName(fileName);
				// This re-applies whatever mode TdrProperties holds after loading, which pushes
				// that mode to the view as well.
				SetRecordMode(Domain.TdrProperties.ProcessingMode);
				// For example, 3 errors gives "3 errors were detected. Check the Errors tab...".
				if (errors > 0) view.DisplayErrorDialog(String.Format("{0} errors were detected. Check the Errors tab for more details on each flagged record.", errors), "Errors Reading File");
			}
		}

		// Event handler for the form's opening event.
		private void ViewOpenXmlHandler()
		{
			if (Domain.TdrProperties.ServerConnected)
			{
				if (!serverConnectionWarning()) return;
			}

			// XML and JSON opening share LastXmlFolder, so each dialog starts wherever the other
			// last pointed.
			string fileName = view.GetOpenFileSelection("Open XML Data File", model.LastXmlFolder, view.XmlFileFilter);

			if (fileName != null)
			{
				view.SearchResult = "...";
				model.QuickSearch(null);
				model.LastXmlFolder = fileName;
				int errors = model.OpenXmlFile(fileName);
				view.CurrentFile = Path.GetFileName(fileName);
				SetRecordMode(Domain.TdrProperties.ProcessingMode);
				if (errors > 0) view.DisplayErrorDialog(String.Format("{0} errors were detected. Check the Errors tab for more details on each flagged record.", errors), "Errors Reading File");
			}
		}

		// Event handler for the form's opening event.
		private void ViewOpenJsonHandler()
		{
			if (Domain.TdrProperties.ServerConnected)
			{
				if (!serverConnectionWarning()) return;
			}

			string fileName = view.GetOpenFileSelection("Open JSON Data File", model.LastXmlFolder, view.JsonFileFilter);

			if (fileName != null)
			{
				view.SearchResult = "...";
				model.QuickSearch(null);
				model.LastXmlFolder = fileName;
				int errors = model.OpenJsonFile(fileName);
				view.CurrentFile = Path.GetFileName(fileName);
				SetRecordMode(Domain.TdrProperties.ProcessingMode);
				if (errors > 0) view.DisplayErrorDialog(String.Format("{0} errors were detected. Check the Errors tab for more details on each flagged record.", errors), "Errors Reading File");
			}
		}

		/// <summary>
		/// Returns true only when the user answers Yes. This method only asks; it does not close
		/// the connection itself.
		/// </summary>
		private bool serverConnectionWarning()
		{
			return (view.DisplayYesNoDialog("A server connection is currently open. If you open a file, the connection will be closed and received messages will be cleared. Do you wish to proceed?", "Server Connection Open"));
		}

		// Event handler for the form's opening event.
		private void ViewOpenTdrHandler(object obj)
		{
			if (Domain.TdrProperties.ServerConnected)
			{
				if (!serverConnectionWarning()) return;
			}

			// Same path rule as ViewOpenFileHandler: a dialog when obj is null, otherwise obj as a
			// string.
			string fileName = obj == null ? view.GetOpenFileSelection("Open TDP Data File", model.LastTdrFolder, view.TdrFileFilter) : obj as string;

			// The search is cleared before OpenTdrFile checks the path for null, so this happens
			// even when the dialog is cancelled.
			view.SearchResult = "...";
			model.QuickSearch(null);
			OpenTdrFile(fileName);
		}

		/// <summary>
		/// Chooses a branch by the lower-cased extension; "Case.TDR" becomes ".tdr". The displayed
		/// name and remembered path are updated for any extension, even one that matches no branch.
		/// </summary>
		private void OpenTdrFile(string fileName)
		{
			if (fileName != null)
			{
				view.CurrentFile = Path.GetFileName(fileName);
				model.LastTdrFolder = fileName;
				if (Path.GetExtension(fileName).ToLower() == ".tdr" || Path.GetExtension(fileName).ToLower() == ".bin") //singe TDR or Binary
				{
					// The mode is set to BinaryRecord before the model loads the record.
					SetRecordMode(Domain.TdrProperties.ProcessingModeEnum.BinaryRecord);
					model.OpenTdrFile(fileName);
				}
				else if (Path.GetExtension(fileName).ToLower() == ".tdf") //defrillator data
				{
					// For .tdf, this method changes only the mode and calls no model loader.
					SetRecordMode(Domain.TdrProperties.ProcessingModeEnum.DefibrillatorLog);
				}
				else if (Path.GetExtension(fileName).ToLower() == ".tdp") //concatention of .tdr files
				{
					// For .tdp, the file loads first. Then the mode the load left in TdrProperties
					// is re-applied, as in ViewOpenFileHandler.
					int errors = model.OpenTdpFile(fileName);
					SetRecordMode(Domain.TdrProperties.ProcessingMode);
					if (errors > 0) view.DisplayErrorDialog(String.Format("{0} errors were detected. Check the Errors tab for more details on each flagged record.", errors), "Errors Reading File");
				}
			}

		}

		private void ViewSaveXmlHandler()
		{
			try
			{
				// if the original XML is kept and the data came from an XML file, ask if we should save the original
				string fileName = null;
				// Stays false unless both the keep-original option is on and the loaded data came
				// from XML.
				bool saveOriginal = false;

				if (Domain.TdrProperties.KeepOriginalXml && (Domain.TdrProperties.CurrentSourceType == Domain.TdrProperties.TdrSourceType.Xml))
				{
					saveOriginal = view.DisplayYesNoDialog("Do you want to save the original XML? Clicking 'No' will save XML generated according to the current XML options.", "Save Original XML?");
				}

				// Demo mode is checked first, so it wins even when the source is Fed3. Demo and
				// Fed3 get a fixed prefix plus a timestamp from the local clock; any other case
				// reuses the loaded file's name with ".xml".
				string proposedFileName = Domain.TdrProperties.ProcessingMode == Domain.TdrProperties.ProcessingModeEnum.Demo ? String.Format("TwelveLeadReports-{0}.xml", DateTime.Now.ToString("yyyyMMdd-hhmmss")) :
									(Domain.TdrProperties.CurrentSourceType == Domain.TdrProperties.TdrSourceType.Fed3 ? String.Format("Transmission-{0}.xml", DateTime.Now.ToString("yyyyMMdd-hhmmss")) : model.FileNameNoExt + ".xml");
				fileName = view.GetSaveFileSelection("Save XML Data File", model.LastXmlFolder, view.XmlFileFilter, proposedFileName);
				if (fileName != null)
				{
					model.LastXmlFolder = fileName;
					model.SaveXmlFile(fileName, saveOriginal);
				}
			}
			catch (Exception ex)
			{
				// On failure the cursor and status bar are put back to their idle state before the
				// message is shown.
				view.CursorDefault();
				view.MainStatus = "Ready";
				view.DisplayErrorDialog(String.Format("The XML Export Failed with the following error: {0}", ex.Message), "XML Export Failed");
			}
		}

		private void ViewSaveXmlSegmentHandler()
		{
			try
			{
				// The default name joins the file name and the selected record's display name,
				// with colons turned into hyphens. For example, "case1" and "10:32:05" give
				// "case1-10-32-05.xml". An exception thrown while building the name or saving is
				// handled by the catch.
				string fileName = view.GetSaveFileSelection("Save XML Segment", model.LastXmlFolder, view.XmlFileFilter, String.Format("{0}-{1}.xml", model.FileNameNoExt, model.SelectedDataRecord.DisplayName.Replace(":", "-")));
				if (fileName != null)
				{
					model.LastXmlFolder = fileName;
					model.SaveXmlSegment(fileName);
				}
			}
			catch (Exception ex)
			{
				view.CursorDefault();
				view.MainStatus = "Ready";
				view.DisplayErrorDialog(String.Format("The XML Segment Export Failed with the following error: {0}", ex.Message), "XML Segment Export Failed");
			}
		}

		private void ViewSaveAsBinaryHandler()
		{
			try
			{
				// Same naming rule as the XML segment, with a ".bin" suffix; the path is stored in
				// LastTdrFolder.
				string fileName = view.GetSaveFileSelection("Save As Binary", model.LastTdrFolder, view.BinaryFileFilter, String.Format("{0}-{1}.bin", model.FileNameNoExt, model.SelectedDataRecord.DisplayName.Replace(":", "-")));
				if (fileName != null)
				{
					model.LastTdrFolder = fileName;
					model.SaveBinaryRecord(fileName);
				}
			}
			catch (Exception ex)
			{
				view.CursorDefault();
				view.MainStatus = "Ready";
				view.DisplayErrorDialog(String.Format("The binary save Failed with the following error: {0}", ex.Message), "Binary Save Failed");
			}
		}

		private void ViewCsvExportHandler(object obj)
		{
			string saveFileName = null;
			byte csvTraceType = 0;
			string csvTraceName = null;

			// A byte argument selects a trace type and a string argument selects a log by name. An
			// unmatched value, or an argument of any other type, leaves saveFileName null, so
			// nothing is exported.
			if (obj is byte)
			{
				csvTraceType = (byte)obj;
				switch (csvTraceType)
				{
					case (byte)Domain.TdrTraceByteTypes.EventTrace: saveFileName = String.Format("{0}-DefibEventTrace.csv", model.FileNameNoExt);
						break;
					case (byte)Domain.TdrTraceByteTypes.PrinterTrace: saveFileName = String.Format("{0}-PrinterTrace.csv", model.FileNameNoExt);
						break;
				}

			}
			else if (obj is string)
			{
				csvTraceName = (string)obj;
				switch (csvTraceName)
				{
					case "MaintenanceLog": saveFileName = String.Format("{0}-Maintenance.csv", model.FileNameNoExt);
						break;
					case "SystemLog": saveFileName = String.Format("{0}-SystemLog.csv", model.FileNameNoExt);
						break;
				}
			}

			if (saveFileName != null)
			{
				try
				{
					string fileName = view.GetSaveFileSelection("Export Data to CSV", model.LastCsvFolder, view.CsvFileFilter, saveFileName);
					if (fileName != null)
					{
						model.LastCsvFolder = fileName;
						// csvTraceName is non-null only in the string case, so it decides which
						// SaveCsvFile overload runs. The byte overload receives the type matched
						// above.
						if (csvTraceName != null)
						{
							model.SaveCsvFile(fileName, csvTraceName);
						}
						else
						{
							model.SaveCsvFile(fileName, csvTraceType);
						}
					}
				}
				catch (Exception ex)
				{
					view.CursorDefault();
					view.MainStatus = "Ready";
					view.DisplayErrorDialog(String.Format("The CSV Export Failed with the following error: {0}", ex.Message), "CSV Export Failed");
				}
			}
		}

		private void ViewXslTransformExportHandler()
		{
			// Two dialogs run in turn: one to pick the XSL file, then one to pick the output file.
			// The XSL dialog is outside the try.
			string xslFileName = view.GetOpenFileSelection("Select XSL Transform File", model.LastXslFolder, view.XslFileFilter);

			if (xslFileName != null)
			{
				try
				{
					model.LastXslFolder = xslFileName;
					// The default output name joins the data file and the XSL file names and
					// always ends in "xml". For example, "case1" and "report.xsl" give
					// "case1-report.xml".
					string saveFileName = String.Format("{0}-{1}.{2}", model.FileNameNoExt, Path.GetFileNameWithoutExtension(xslFileName),
										"xml");
					saveFileName = view.GetSaveFileSelection("Save XSL Transform Output File", model.LastTransformFolder,
										view.TransformFileFilter, saveFileName);
					if (saveFileName != null)
					{
						model.LastTransformFolder = saveFileName;
						// The wait cursor and status text are set, and the screen refreshed,
						// before the transform call, so the status shows while the call runs.
						view.CursorWait();
						view.MainStatus = string.Format("Writing transform file {0}...", saveFileName);
						view.RefreshScreen();
						model.SaveTransformFile(saveFileName, xslFileName, true, true, true);
						view.CursorDefault();
						view.MainStatus = "Ready";
						view.DisplayInfoDialog("XSL Transform written to " + saveFileName, "XSL Transform Complete");
					}
				}
				catch (Exception ex)
				{
					view.CursorDefault();
					view.MainStatus = "Ready";
					string errorMessage = string.Format("The XSL Transform Failed with the following error: {0}", ex.Message);
					// The installation hint is added only when TdrProperties reports the extra
					// XSLT processor as not installed.
					if (!Domain.TdrProperties.AltovaXmlInstalled)
					{
						errorMessage += Environment.NewLine + Environment.NewLine + "If you are using XSLT 2.0, you need to install AltovaXML®. Use the menu option Help/Install AltovaXML®...";
					}
					view.DisplayErrorDialog(errorMessage, "XSL Transform Failed");
				}
			}
		}

		private void ViewInstallAltovaXmlHandler(object obj)
		{
			// obj must be a boxed bool, or the cast throws. True asks the model to install. False
			// stores "False" so the startup prompt in the constructor stops appearing.
			if ((bool)obj)
			{
				model.InstallAltovaXml();
			}
			else
			{
				model.SetProperty("UseAltovaXml", "False");
			}
		}

		private void ViewInstallRalberenCertificateHandler()
		{
			model.InstallRalberenRootCertificate();
		}

		private void ViewXmlSchemaHandler(object obj)
		{
			// Expects at least two entries. Index 0 says whether a schema is specified, and index
			// 1 says whether its path is absolute (true) or relative (false).
			bool[] testTypes = (bool[])obj;
			if (testTypes[0])
			{
				view.SpecifyXmlSchema = true;
				string filePath = "";
				string filename = model.GetProperty("XmlSchemaFilePath", null);
				// Without a saved path, the dialog opens at the default folder and file. Otherwise
				// the saved full path is the starting location and its file-name part is the
				// proposed selection.
				if (filename == null)
				{
					filePath = Domain.TdrProperties.XmlSchemaDefaultPath;
					filename = Domain.TdrProperties.XmlSchemaDefaultFilename;
				}
				else
				{
					filePath = filename;
					filename = Path.GetFileName(filename);
				}
				string selectedFile = view.GetOpenFileSelection("Select XML Schema File", filePath, view.XsdFileFilter, filename);
				// A cancelled dialog stores nothing, so the saved option and path keep their old
				// values.
				if (selectedFile != null)
				{
					Domain.TdrProperties.XmlSchemaFilePath = selectedFile;
					model.SetProperty("XmlSchemaFilePath", selectedFile);
					if (testTypes[1])
					{
						view.AbsoluteXmlSchema = true;
						model.SetProperty("XmlSchemaOption", "Absolute");
					}
					else
					{
						view.AbsoluteXmlSchema = false;
						model.SetProperty("XmlSchemaOption", "Relative");
					}
				}
			}
			else
			{
				// Turning the schema off clears only the in-memory path. The saved
				// XmlSchemaFilePath stays, so the next selection dialog starts at it.
				view.SpecifyXmlSchema = false;
				Domain.TdrProperties.XmlSchemaFilePath = null;
				model.SetProperty("XmlSchemaOption", "None");
			}
		}

		private void ViewSaveTdrHandler()
		{
			// The proposed name is the loaded file's name with ".tdr". Unlike the other save
			// handlers, this one has no try/catch.
			string fileName = view.GetSaveFileSelection("Save TDR Data File", model.LastTdrFolder, view.TdrFileFilter, model.FileNameNoExt + ".tdr");
			if (fileName != null)
			{
				model.LastTdrFolder = fileName;
				model.SaveTdrFile(fileName);
			}
		}

		private void ViewPrintHandler()
		{
			// The view prints only when the model raises its print selection event, which
			// ModelPrintSelectionHandler handles. The preview handler works the same way with its
			// own event.
			model.GetPrintOptions();
		}

		private void ViewPrintPreviewHandler()
		{
			model.GetPrintPreviewOptions();
		}

		private void ModelPrintSelectionHandler(object obj)
		{
			// If obj is not a List of ReportSection, the "as" cast passes null to the view.
			view.PrintReport(obj as List<Domain.ReportSection>);
		}

		private void ModelPrintPriviewSelectionHandler(object obj)
		{
			view.PrintReportPreview(obj as List<Domain.ReportSection>);
		}

		private void ViewPlaybackViewHandler()
		{
			model.ShowPlayback();
		}

		private void ViewDisplayRawDataHandler()
		{
			// The model gets the new value first, then it is persisted under the key the
			// constructor reads.
			model.DisplayRawData(view.DisplayRawData);
			model.SetProperty("DisplayRawData", view.DisplayRawData.ToString());
		}

		private void ViewDisplayTreatmentSummaryHandler()
		{
			// TdrProperties is updated before RefreshDisplay so the refresh uses the new value.
			// The annotation prefix handler below follows the same order.
			Domain.TdrProperties.DisplayTreatmentSummary = view.DisplayTreatmentSummary;
			model.SetProperty("DisplayTreatmentSummary", view.DisplayTreatmentSummary.ToString());
			model.RefreshDisplay();
		}

		private void ViewUseAnnotationEventPrefixHandler()
		{
			Domain.TdrProperties.UseAnnotationEventPrefix = view.UseAnnotationEventPrefix;
			model.SetProperty("UseAnnotationEventPrefix", view.UseAnnotationEventPrefix.ToString());
			model.RefreshDisplay();
		}

		private void ViewKeepOriginalXmlHandler(object obj)
		{
			// The new setting takes effect only on the next load. The reload notice appears only
			// when the current data came from an XML file.
			Domain.TdrProperties.KeepOriginalXml = (bool)obj;
			model.SetProperty("KeepOriginalXml", Domain.TdrProperties.KeepOriginalXml.ToString());
			string message = Domain.TdrProperties.KeepOriginalXml ? "load and display the original XML" : "clear the original XML from memory";
			if (Domain.TdrProperties.CurrentSourceType == Domain.TdrProperties.TdrSourceType.Xml)
			{
				view.DisplayInfoDialog("The current XML file will need to be reloaded to " + message, "Reload XML"); 
			}
		}

		private void ViewValidateXmlHandler(object obj)
		{
			Domain.TdrProperties.ValidateXml = (bool)obj;
			model.SetProperty("ValidateXml", Domain.TdrProperties.ValidateXml.ToString());
		}

		private void ViewFormatXmlOutputHandler(object obj)
		{
			Domain.TdrProperties.FormatXmlOutput = (bool)obj;
			model.SetProperty("FormatXmlOutput", Domain.TdrProperties.FormatXmlOutput.ToString());
		}

		private void ViewOptionalXmlHandler(object obj)
		{
			Domain.TdrProperties.OptionalXml = (bool)obj;
			// The persisted key is "GenerateOptionalXml", not the property name, and must match
			// the constructor's read. The same applies to "XmlDisplayStats" for ShowXmlStats
			// below.
			model.SetProperty("GenerateOptionalXml", Domain.TdrProperties.OptionalXml.ToString());
		}

		private void ViewShowXmlStatsHandler(object obj)
		{
			Domain.TdrProperties.ShowXmlStats = (bool)obj;
			model.SetProperty("XmlDisplayStats", Domain.TdrProperties.ShowXmlStats.ToString());
		}

		private void ViewCompactDataFormatHandler(object obj)
		{
			Domain.TdrProperties.CompactDataFormat = (bool)obj;
			model.SetProperty("CompactDataFormat", Domain.TdrProperties.CompactDataFormat.ToString());
		}

		private void ViewIncludeXmlDiagnosticHandler(object obj)
		{
			// Sets all three child flags to the same value, persists each one, and updates each
			// view check mark. The parent check mark is not recomputed here.
			bool setting = (bool)obj;
			Domain.TdrProperties.IncludeXmlMaintenance = setting;
			model.SetProperty("IncludeXmlMaintenance", Domain.TdrProperties.IncludeXmlMaintenance.ToString());
			view.IncludeXmlMaintenance = Domain.TdrProperties.IncludeXmlMaintenance;
			Domain.TdrProperties.IncludeXmlSystem = setting;
			model.SetProperty("IncludeXmlSystem", Domain.TdrProperties.IncludeXmlSystem.ToString());
			view.IncludeXmlSystem = Domain.TdrProperties.IncludeXmlSystem;
			Domain.TdrProperties.IncludeXmlTrace = setting;
			model.SetProperty("IncludeXmlTrace", Domain.TdrProperties.IncludeXmlTrace.ToString());
			view.IncludeXmlTrace = Domain.TdrProperties.IncludeXmlTrace;
		}

		private void SetIncludeXmlDiagnostic()
		{
			// any one set true means set Link Diagnostic menu item checked
			view.IncludeXmlDiagnostic = (view.IncludeXmlMaintenance || view.IncludeXmlSystem || view.IncludeXmlTrace);
		}

		/// <summary>
		/// SetIncludeXmlDiagnostic reads the view's flags, not TdrProperties. This handler and the
		/// two after it do not set the view flags, so the view must already show the clicked state
		/// when it raises the event.
		/// </summary>
		private void ViewIncludeXmlMaintenanceHandler(object obj)
		{
			Domain.TdrProperties.IncludeXmlMaintenance = (bool)obj;
			model.SetProperty("IncludeXmlMaintenance", Domain.TdrProperties.IncludeXmlMaintenance.ToString());
			SetIncludeXmlDiagnostic();
		}

		private void ViewIncludeXmlSystemHandler(object obj)
		{
			Domain.TdrProperties.IncludeXmlSystem = (bool)obj;
			model.SetProperty("IncludeXmlSystem", Domain.TdrProperties.IncludeXmlSystem.ToString());
			SetIncludeXmlDiagnostic();
		}

		private void ViewIncludeXmlTraceHandler(object obj)
		{
			Domain.TdrProperties.IncludeXmlTrace = (bool)obj;
			model.SetProperty("IncludeXmlTrace", Domain.TdrProperties.IncludeXmlTrace.ToString());
			SetIncludeXmlDiagnostic();
		}

		private void ViewAudioConvOptionsHandler(object obj)
		{
			// obj must be an AudioOptions, and it replaces the shared instance. Its four fields
			// are persisted under the same keys the constructor reads at startup.
			Domain.TdrProperties.AudioOptions = (Domain.AudioOptions)obj;
			model.SetProperty("AudioConversionOptions", Domain.TdrProperties.AudioOptions.ConversionOptions);
			model.SetProperty("AudioStartAdjust", Domain.TdrProperties.AudioOptions.StartTimeAdjustmentString);
			model.SetProperty("AudioStartAdjustType", Domain.TdrProperties.AudioOptions.StartTimeAdjustmentTypeString);
			model.SetProperty("AudioWarnIfNotIgnore", Domain.TdrProperties.AudioOptions.WarnIfNotIgnore.ToString());
		}

		private void ViewSetDefaultTraceHandler(object obj)
		{
			int defaultTraceCount = (int)obj;
			// Only the saved setting changes here; view.DefaultPlaybackTraceCount is set only in
			// the constructor.
			model.SetProperty("PlaybackDefaultTraceCount", defaultTraceCount.ToString());			
		}

		private void ViewWaveFormatBase64BinaryHandler(object obj)
		{
			// The two waveform handlers always leave exactly one of the two view flags set. The
			// enum name they persist is what Enum.Parse reads back at startup.
			view.WaveformBase64Format = true;
			view.WaveformIntegerListFormat = false;
			Domain.TdrProperties.XmlWaveFormat = Domain.TdrProperties.XmlWaveFormatEnum.Base64Pairs;
			model.SetProperty("XmlWaveFormat", Domain.TdrProperties.XmlWaveFormat.ToString());
		}

		private void ViewWaveFormatIntegerListHandler(object obj)
		{
			view.WaveformBase64Format = false;
			view.WaveformIntegerListFormat = true;
			Domain.TdrProperties.XmlWaveFormat = Domain.TdrProperties.XmlWaveFormatEnum.IntegerListPairs;
			model.SetProperty("XmlWaveFormat", Domain.TdrProperties.XmlWaveFormat.ToString());
		}

		private void SetRecordMode(Domain.TdrProperties.ProcessingModeEnum recordMode)
		{
			// Keeps TdrProperties and the view's record mode in step; every mode change in this
			// class goes through here.
			Domain.TdrProperties.ProcessingMode = recordMode;
			view.DataRecordMode = recordMode;
		}

		private void ViewSelectUtcTimeDisplayHandler(object obj)
		{
			// A true obj means UTC display, so UseLocalTime is its negation. It is set before the
			// model refreshes its dates. This choice is not persisted.
			Domain.TdrProperties.UseLocalTime = !(bool)obj;
			model.RefreshDateTimeDisplays();
			view.UtcDisplayMode = (bool)obj;
		}

		private void ViewBigEndianFilesHandler(object obj)
		{
			// The byte-order flag goes to TdrProperties, the model and the view, and is not
			// persisted.
			Domain.TdrProperties.BigEndian = (bool)obj;
			model.BigEndianFiles((bool)obj);
			view.BigEndianMode = (bool)obj;
		}

		private void ViewAllDataDisplayHandler(object obj)
		{
			Domain.TdrProperties.DisplayAllData = (bool)obj;
			// The reload notice appears only when turning the option on while a file is loaded,
			// meaning FileNameNoExt is non-empty.
			if (Domain.TdrProperties.DisplayAllData && !string.IsNullOrEmpty(model.FileNameNoExt))
			{
				view.DisplayInfoDialog("You must reload your data file to see TDR data not currenly displayed", "Reload Required"); 
			}
		}

		private void ViewQuickSearchHandler(object obj)
		{
			model.QuickSearch(obj as string);
		}

		private void ViewLoadDefibTraceHandler()
		{
			// The value is read from the view rather than the event argument. The reload hint
			// appears only when the option is turned on.
			Domain.TdrProperties.LoadDefibTraceData = view.LoadDefibTrace;
			model.SetProperty("LoadDefibTrace", Domain.TdrProperties.LoadDefibTraceData.ToString());
			if (Domain.TdrProperties.LoadDefibTraceData) view.DisplayInfoDialog("Reload your current file to see trace data", "Trace Data Option");
		}

		private void ViewSetMaxRecordsHandler()
		{
			try
			{
				// A value such as "abc" throws FormatException and "-5" throws OverflowException.
				// Either way, the catch shows the error and puts the last accepted value back into
				// the view, and nothing is persisted.
				Domain.TdrProperties.MaxDataRecords = UInt32.Parse(view.MaxRecords);
				model.SetProperty("MaxRecords", Domain.TdrProperties.MaxDataRecords.ToString());
			}
			catch (Exception ex)
			{
				view.DisplayErrorDialog("Must enter a number. " + ex.Message, "Entry Error");
				view.MaxRecords = Domain.TdrProperties.MaxDataRecords.ToString();
			}
		}

		private void ViewApplicationCloseHandler()
		{
			// Closing is left to the model; the presenter keeps no state of its own to release.
			model.CloseApplication();
		}
	}
}
