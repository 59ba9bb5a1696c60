using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using RALBEREN.EvmeFen.Parser.AedG5Parser_implementation;
using RALBEREN.EvmeFen.Resource;
using RALBEREN.EvmeFen.Utils;

namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// Class that parses memory image.
    /// </summary>
    [System.Runtime.InteropServices.Guid("8A2C185F-FE83-478C-A157-4964D0E17C6F")]
    [System.Runtime.InteropServices.ComSourceInterfaces(typeof(IDefibParserEvents))]
    public partial class AedG5Parser : ParserExtended, IAnonymize, IDefibParser, IDefibParserExtended
    {
        /// <summary>
        /// Initializes a new instance of the AedG5Parser class.
        /// </summary>
        public AedG5Parser() : base()
        {
            Model = DefibType.AedG5;
        }

        /// <summary>
        /// Extracts information from Image that defibrillator need - whether TCD image should be present.
        /// </summary>
        /// <param name="crdPath">CRD file path</param>
        /// <param name="directory">Directory to extract TCD image data</param>
        /// <returns>file locations</returns>
        public string[] ImageToFiles(string crdPath, string directory)
        {
            // Splits an export into one zip per rescue and returns the zip paths copied into the
            // directory. A zip export is searched at most two levels below its root. A record file
            // is read from its own folder. Every temporary folder is deleted on the way out,
            // whether or not the call succeeds.
            DiagnosticsWriteLine("AedG5Parser.ImageToFiles,User={0},Folder={1}", crdPath, directory);
            Cancelled = false;
            VerifyPath.Directory(directory, "ImageToFiles-directory");
            VerifyPath.File(crdPath, "ImageToFiles-crdPath");
            // tempDirs holds working folders that are always deleted. tmpDirs holds the zips
            // already copied to the caller's directory, which are deleted only when a general
            // failure occurs.
            List<string> tempDirs = new List<string>();
            List<string> tmpDirs = new List<string>();

            // Keyed by rescue number, so a rescue found in more than one folder yields a single
            // zip, built from the last folder loaded.
            Dictionary<int, AEDRescue> rescues = new Dictionary<int, AEDRescue>();

            // determine if file is a valid image or unzip file.
            string ext = VerifyPath.Extension(crdPath, new string[] { EvmeFenResource.ExtUnzip, EvmeFenResource.ExtCrd }, "ImageToFiles-crdPath");

            try
            {
                RaiseImageToFilesProgressEvent(0);

                // if the directory contains more then one AED case, then loop through each folder
                if (ext == EvmeFenResource.ExtUnzip)
                {
                    // Check to see if that data files exist in the top folder.
                    // If so, then parse the that directory
                    List<string> errorStrings = new List<string>();
                    bool aedDataFound = false;
                    bool isAedDirectory = false;
                    // Set when loading any folder throws. If no data is found at all, this picks
                    // ParseImageError over the missing-files message.
                    bool isParent = false;

                    // Get file data
                    string unzipDir = Utility.UnzipFile(crdPath);
                    DirectoryInfo mainDir = new DirectoryInfo(unzipDir);
                    if (!mainDir.Exists)
                    {
                        throw new FileNotFoundException(CreateErrorString(errorStrings, mainDir.Name));
                    }
                    tempDirs.Add(unzipDir);

                    // If this is a valid zip that contains an AED file inside it
                    // handle that data if it exists; but continue to parse
                    // child directories if the data does not exist.
                    try
                    {
                        // The root folder is loaded only if it holds a file matching the AED
                        // extension pattern. A load failure here is logged and the search of its
                        // subfolders still goes ahead.
                        if (IsValidAEDDirectory(mainDir))
                        {
                            isAedDirectory = true;
                            aedDataFound = ProcessFiles(rescues, errorStrings, mainDir);
                        }
                    }
                    catch (Exception exc)
                    {
                        // This should throw an exception if an AED file was not found,
                        // but do not leave the function if these files were not found.
                        isParent = true;
                        string message = string.Format("Error in ProcessFiles: {0}", exc);
                        RaiseLogInfoEvent(message, LogLevel.Info);
                        DiagnosticsWriteLine(message);
                    }
                    foreach (DirectoryInfo dir in mainDir.GetDirectories())
                    {
                        // If the root itself is an AED folder, its grandchildren are not searched,
                        // so data stays limited to the root and its direct children.
                        bool isParent2 = isAedDirectory;   // Save off state in case we are already at an AED directory

                        try
                        {
                            if (IsValidAEDDirectory(dir))
                            {
                                aedDataFound |= ProcessFiles(rescues, errorStrings, dir);  // Handle any files found in this directory.
                            }
                        }
                        catch (Exception exc)
                        {
                            // This should throw an exception if an AED file was not found,
                            // but do not leave the function if these files were not found.
                            //  We must continue to search through the directories to
                            // clean out deleted aed directories.
                            isParent = true;
                            string message = string.Format("Error in ProcessFiles: {0}", exc);
                            RaiseLogInfoEvent(message, LogLevel.Info);
                            DiagnosticsWriteLine(message);
                        }

                        // Only when the root is not an AED folder does the search go one level
                        // deeper. Those grandchildren are loaded without the extension check.
                        if (!isParent2)          // If we are at the AED data directory level,
                        {                       // then don't process these directories
                            foreach (DirectoryInfo nextdir in dir.GetDirectories())
                            {
                                try
                                {
                                    aedDataFound |= ProcessFiles(rescues, errorStrings, nextdir);  // Handle any files found in this directory.
                                }
                                catch (Exception exc)
                                {
                                    // This should throw an exception if an AED file was not found,
                                    // but do not leave the function if these files were not found.
                                    isParent = true;
                                    string message = string.Format("Error in ProcessFiles: {0}", exc);
                                    RaiseLogInfoEvent(message, LogLevel.Info);
                                    DiagnosticsWriteLine(message);
                                }
                            }
                        }
                    }

                    // Succeeds if at least one folder had the complete file set, even when other
                    // folders failed or were incomplete.
                    if (!aedDataFound)
                    {
                        if (isParent)
                        {
                            throw new ParserException(Resources.ParseImageError);
                        }
                        else
                        {
                            throw new FileNotFoundException(CreateErrorString(errorStrings, mainDir.Name));
                        }
                    }
                }
                else
                {
                    // This is a CRD file, so just get the directories from here.
                    DirectoryInfo dir = new DirectoryInfo(Path.GetDirectoryName(crdPath));

                    // Make sure that we can continue
                    string errorString = IsValidFileSet(rescues, dir);
                    if (!string.IsNullOrEmpty(errorString))
                    {
                        throw new FileNotFoundException(errorString);
                    }
                }

                // Verify the at least one rescue was found.
                if (rescues.Values.Count == 0)
                {
                    throw new Exception(Resources.FileDoesNotContainIncidentData);
                }

                // Build a list of all of the files that are present in the XML output and zip file.
                string destinationDir = SafeFileOperations.CreateTempSubfolder();
                tempDirs.Add(destinationDir);
                // Cannot be zero here because of the check above, so the progress division below
                // is defined.
                int fileCount = rescues.Values.Count;
                string[] zipFileNames;

                int percentComplete = 0;
                foreach (AEDRescue rescue in rescues.Values)
                {
                    // Stored times are converted to device local time using the snapshot UTC
                    // offset. When the snapshot could not be read, the raw incident time is used
                    // as it stands.
                    DateTime incidentDt = (!rescue.Data.SnapShotDataError) ? rescue.Parent.ConvertToAEDLocalTime(rescue.Data.Incident.IncidentDateTime, rescue.Data.SnapShotUTCOffset) : rescue.Data.Incident.IncidentDateTime;
                    // The folder name is the local start time as year, month, day, then hour,
                    // minute and second run together, followed by the serial number. That name
                    // becomes the zip name too.
                    var dirName = string.Format("{0:D4}-{1:D2}-{2:D2}-{3:D2}{4:D2}{5:D2}-{6}",
                      incidentDt.Year, incidentDt.Month, incidentDt.Day, incidentDt.Hour, incidentDt.Minute, incidentDt.Second, rescue.Parent.Data.Serial);
                    DirectoryInfo rescueDir = Directory.CreateDirectory(Path.Combine(destinationDir, dirName));
                    DirectoryInfo outputDir = rescueDir;

                    if (ext == EvmeFenResource.ExtUnzip)
                    {
                        // If this is an image directory, constuct the proper directory structure to recreate
                        // that directory tree.
                        string[] subdirs = rescue.Parent.TimeDirectory.FullName.Substring(SafeFileOperations.DefaultTempFolder.Length).Split(Path.DirectorySeparatorChar);
                        if ((subdirs.Length > 1) && (!string.IsNullOrEmpty(subdirs.ElementAtOrDefault(1))))
                        {
                            outputDir = rescueDir.CreateSubdirectory(subdirs[1]);
                            if (!string.IsNullOrEmpty(subdirs.ElementAtOrDefault(2)))
                            {
                                outputDir = outputDir.CreateSubdirectory(subdirs[2]);
                            }
                        }
                    }
                    else
                    {
                        // Otherwise, just save the files directly into the subdirectory
                        if (rescue.Parent.TimeDirectory.Parent != null)                            
                        {
                            outputDir = rescueDir.CreateSubdirectory(rescue.Parent.TimeDirectory.Name);
                        }
                    }

                    // Copy data from old locations to new
                    OutputFilesForRescue(outputDir, rescue.Parent.TimeDirectory.GetFiles(), rescue.Data.RescueNode);

                    // Build the zip file name
                    string zipPath = Utility.ZipFolder(rescueDir.FullName);
                    string safePath = Path.Combine(directory, Path.GetFileName(zipPath));
                    // Overwrites any zip of the same name already in the target directory.
                    File.Copy(zipPath, safePath, true);
                    tmpDirs.Add(safePath);
                    // Progress runs per rescue. With 3 rescues the events are 33, 66 and 100.
                    RaiseImageToFilesProgressEvent(++percentComplete * 100 / fileCount);
                }

                zipFileNames = tmpDirs.ToArray();
                return zipFileNames;
            }
            catch (FileNotFoundException exc)
            {
                // Listed before the general catch, so a missing-file failure does not delete the
                // zips already copied.
                throw new ParserException(Resources.FileNotFound, exc);
            }
            catch (Exception exc)
            {
                // On any other failure, zips already delivered are removed, so the caller never
                // sees a partial set.
                tmpDirs.ForEach(i => SafeFileOperations.SilentDelete(i));
                throw new ParserException(Resources.ParseImageError, exc);
            }
            finally
            {
                // Runs after both catches, so the unzipped input and the staging folder are
                // removed on success and on failure.
                tempDirs.ForEach(i => Directory.Delete(i, true));
                RaiseImageToFilesProgressEvent(100);
            }
        }

        /// <summary>
        /// Parses common gsa subannotations for CPR coaching prompts.
        /// </summary>
        /// <param name="gsaData">rescue data</param>
        /// <param name="events">incident eventlist</param>
        private void ParseCommonAnnotations(RescueMetaData gsaData, ICollection<IEvent> events)
        {
            if (gsaData.GsaSubInfoList != null)
            {
                int gsaType = 0;
                // Only the first sub-info entry is read. A value that does not parse as a number
                // leaves 0, and any code that is not one of the four push prompts adds nothing.
                int.TryParse(gsaData.GsaSubInfoList[0].Value, out gsaType);

                switch ((CommonGsaAnnotation)gsaType)
                {
                    case CommonGsaAnnotation.PushHarder:
                        events.Add(new EventAudioPrompt((int)gsaData.ElapsedTime.TotalSeconds, gsaData.ElapsedTime.Milliseconds, AudioPrompt.PushHarder));
                        break;
                    case CommonGsaAnnotation.PushFaster:
                        events.Add(new EventAudioPrompt((int)gsaData.ElapsedTime.TotalSeconds, gsaData.ElapsedTime.Milliseconds, AudioPrompt.PushFaster));
                        break;
                    case CommonGsaAnnotation.PushSlower:
                        events.Add(new EventAudioPrompt((int)gsaData.ElapsedTime.TotalSeconds, gsaData.ElapsedTime.Milliseconds, AudioPrompt.PushSlower));
                        break;
                    case CommonGsaAnnotation.PushSofter:
                        events.Add(new EventAudioPrompt((int)gsaData.ElapsedTime.TotalSeconds, gsaData.ElapsedTime.Milliseconds, AudioPrompt.PushSofter));
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Parses gsa subannotations for electrode pad states.
        /// </summary>
        /// <param name="gsaData">rescue data</param>
        /// <param name="events">incident eventlist</param>
        private void ParseStationPadStates(RescueMetaData gsaData, ICollection<IEvent> events)
        {
            if (gsaData.GsaSubInfoList != null)
            {
                // Only entries named ElectrodeState with a non-empty value count. One annotation
                // may add several pad events.
                foreach (GenericSubAnn_SubInfo subInfo in gsaData.GsaSubInfoList.Cast<GenericSubAnn_SubInfo>().Where(s => !string.IsNullOrEmpty(s.Name) && !string.IsNullOrEmpty(s.Value) && s.Name == NonTranslatedResources.ElectrodeState))
                {
                    // Any value other than ElectrodeOn is taken as pads off.
                    if (subInfo.Value == EvmeFenResource.ElectrodeOn)
                    {
                        events.Add(new Event((int)gsaData.ElapsedTime.TotalSeconds, gsaData.ElapsedTime.Milliseconds, EventType.AnalysisAttachPads));
                    }
                    else
                    {
                        events.Add(new Event((int)gsaData.ElapsedTime.TotalSeconds, gsaData.ElapsedTime.Milliseconds, EventType.AnalysisPadsOff));
                    }
                }
            }
        }

        /// <summary>
        /// Parses the shock information of a rescue event.
        /// </summary>
        /// <param name="dataStream">File stream</param>
        /// <param name="rescueData">rescue data</param>
        /// <param name="downloadNumber">Current download number</param>
        /// <param name="events">incident eventlist</param>
        private void ParseRescueEvents(AEDRescueData dataStream, RescueMetaData rescueData, ref short downloadNumber, ICollection<IEvent> events)
        {
            int impedance = 0;
            int energy = 0;

            // Shock energy and impedance are looked up among all biphasic annotation records,
            // matched by the current record's data offset.
            List<RescueMetaData> list = dataStream.Events.Where(s => s.GetType() == typeof(RescueAnnotationRecord) && s.AnnotationName == NonTranslatedResources.Biphasic).ToList();
            if (list.Count > 0)
            {
                // No events are added unless the lookup succeeds, so a biphasic record with no
                // match leaves the shock count as it was.
                if (dataStream.GetShockEnergyAndImpedance(ref energy, ref impedance, list, rescueData.DataOffset))
                {
                    // Incremented before use, so shocks are numbered 1, 2, 3 in the order they are
                    // met. The order comes from the caller's offset sort.
                    downloadNumber = (short)(downloadNumber + 1);
                    // Shock, delivery and prompt events share one timestamp so they stay grouped
                    // in the incident timeline.
                    events.Add(new EventShock((int)rescueData.ElapsedTime.TotalSeconds, rescueData.ElapsedTime.Milliseconds, (short)energy, downloadNumber));
                    events.Add(new EventShockDelivered((int)rescueData.ElapsedTime.TotalSeconds, rescueData.ElapsedTime.Milliseconds, (short)impedance));
                    events.Add(new EventAudioPrompt((int)rescueData.ElapsedTime.TotalSeconds, rescueData.ElapsedTime.Milliseconds, AudioPrompt.ShockDelivered));
                }
            }
        }

        /// <summary>
        /// Parses out all Ecg data samples from the gsa AED data structure and
        /// creates Defib2 DataSampleEcg objects based on the Ecg data.
        /// </summary>
        /// <param name="dataStream">File stream</param>
        /// <param name="dataSamples">list of defib2 data samples</param>
        private void ParseDataEcg(AEDRescueData dataStream, List<IDataSample> dataSamples)
        {
            short[] waveFormData = dataStream.ECGData.WaveformData;
            int samplesPerSecond = dataStream.ECGData.SamplesPerSecond;
            DateTime dt = dataStream.Incident.IncidentDateTime;
            int zeroPointOffset = dataStream.ECGData.ZeroPointOffset;
            float mvPerValue = dataStream.ECGData.MVPerValue;
            // Integer division: 250 samples per second gives a 4 ms step and 300 gives 3 ms. A
            // rate of zero throws here, before any sample is read.
            int msIncrement = 1000 / samplesPerSecond;

            for (int i = 0; i < waveFormData.Length; i++)
            {
                // A -1 sample is skipped, but the clock below still moves forward, so later
                // samples keep their true time.
                if (waveFormData[i] != -1)
                {
                    // Raw counts become millivolts after the zero offset is applied. Results are
                    // clamped to plus or minus 2.5 mV, the same range as the 2 mV gain used below.
                    float sampleValue = (waveFormData[i] + zeroPointOffset) * mvPerValue;

                    double maxECGValue = 2.5;
                    if (sampleValue > maxECGValue)
                    {
                        sampleValue = (float)maxECGValue;
                    }
                    else if (sampleValue < (maxECGValue * -1))
                    {
                        sampleValue = (float)(maxECGValue * -1);
                    }

                    // Whole seconds from the index. At 250 samples per second, sample 600 falls at
                    // 2 s, and the part below a second comes from dt.
                    int elapsedTimeInSecs = i / samplesPerSecond;

                    dataSamples.Add(
                        new DataSampleEcg
                        (
                            elapsedTimeInSecs,
                            dt.Millisecond,
                            DataSampleEcg.MillivoltsToSample(sampleValue),
                            true,
                            false,
                            false,
                            false,
                            PacerDetectionTypes.None,
                            LeadType.Standard12Lead,
                            GainSetting.ECG_2mV_25mm_s
                        )
                    );
                }

                // Increment the time for the next data point.
                dt = dt.AddMilliseconds(msIncrement);
            }
        }

        /// <summary>
        /// Parses out all puck accelerometer data samples from the gsa AED data structure and
        /// creates Defib2 DataSampleCpr objects based on the accelerometer data.
        /// </summary>
        /// <param name="dataStream">File stream</param>
        /// <param name="dataSamples">list of defib2 data samples</param>
        private void ParseDataPuckCpr(AEDRescueData dataStream, List<IDataSample> dataSamples)
        {
            short[] waveFormData = dataStream.PuckData.WaveformData;
            int samplesPerSecond = dataStream.PuckData.SamplesPerSecond;
            DateTime dt = dataStream.Incident.IncidentDateTime;
            int zeroPointOffset = dataStream.PuckData.ZeroPointOffset;
            float MvPerValue = dataStream.ECGData.GPerValue;
            int msIncrement = 1000 / samplesPerSecond;

            for (int i = 0; i < waveFormData.Length; i++)
            {
                // Any negative raw value is treated as no data and skipped, while time still moves
                // forward.
                if (waveFormData[i] >= 0)
                {
                    int elapsedTimeInSecs = i / samplesPerSecond;

                    // The sign is inverted so that a downward compression reads as positive depth.
                    // The result is then clamped to plus or minus 2.
                    float cprDepth = (waveFormData[i] + zeroPointOffset) * MvPerValue * -1;
                    float MaxCPRValue = 2.0F;
                    if (cprDepth < (MaxCPRValue * -1))
                    {
                        cprDepth = (MaxCPRValue * -1);
                    }
                    else if (cprDepth > MaxCPRValue)
                    {
                        cprDepth = MaxCPRValue;
                    }

                    dataSamples.Add(
                        new DataSampleCpr
                        (
                            elapsedTimeInSecs,
                            dt.Millisecond,
                            cprDepth,
                            true
                        )
                    );
                }

                // Increment the time for the next data point.
                dt = dt.AddMilliseconds(msIncrement);
            }
        }

        /// <summary>
        /// Parses out all heartrate data based on heart rate annotations from the gsa AED data structure.
        /// </summary>
        /// <param name="dataStream">File stream</param>
        /// <param name="vitals">list of defib2 vital signs</param>
        private void ParseVitalsHR(AEDRescueData dataStream, List<IVital> vitals)
        {
            // The result of Where is never null, so this check always passes. An empty result adds
            // nothing.
            var annotationsList = dataStream.Events.Where(s => s.GetType() == typeof(RescueOthersRecord) && s.AnnotationName == NonTranslatedResources.HeartRate);

            if (annotationsList != null)
            {
                // Parse Heart Rate case, but convert data to the new Vints format.
                vitals.AddRange(annotationsList
                                .Cast<RescueMetaData>()
                                .SelectMany(hr => hr.GsaSubInfoList.Cast<GenericSubAnn_SubInfo>(), (hr, subInfo) => new { hr, subInfo })
                                .Where(fp => !string.IsNullOrEmpty(fp.subInfo.Name) && !string.IsNullOrEmpty(fp.subInfo.Value) && fp.subInfo.Name == NonTranslatedResources.HeartRate + EvmeFenResource.TemplateCardNumber)
                                .Select(fp => new { fp.hr, heartRate = Int16.Parse(fp.subInfo.Value) })
                                .Select(fp => new VitalHeartRate((int)fp.hr.ElapsedTime.TotalSeconds, fp.hr.ElapsedTime.Milliseconds, fp.heartRate, VitalAlarm.None, HeartRateSource.Unspecified))
                );
            }
        }

        /// <summary>
        /// Parses out all CPR compression data based on CPR annotations from the gsa AED data structure.
        /// </summary>
        /// <param name="dataStream">File stream</param>
        /// <param name="vitals">list of defib2 vital signs</param>
        private void ParseVitalsCPR(AEDRescueData dataStream, List<IVital> vitals)
        {
            // Equals is called on AnnotationName, so a null name on any record throws.
            var annotationsList = dataStream.Events.Where(s => s.GetType() == typeof(RescueOthersRecord) && s.AnnotationName.Equals(NonTranslatedResources.Cad));
            foreach (RescueMetaData cpr in annotationsList)
            {
                // Parse cpr fields from gsa data structures.
                List<GenericSubAnn_SubInfo> Vitals = cpr.GsaSubInfoList;
                // Rate and depth stay 0 when their sub-info is missing. If one appears twice, the
                // last value wins.
                short compressionsRate = 0;
                float compressionsDepth = 0F;
                // Never set from the data, so every compression vital carries a fraction of 0.
                int compressionsFraction = 0;

                foreach (GenericSubAnn_SubInfo subs in Vitals)
                {
                    if (subs.Name.Equals(NonTranslatedResources.Rate + EvmeFenResource.TemplateCardNumber))
                    {
                        // Parse throws on malformed text, which ends the whole parse.
                        compressionsRate = Int16.Parse(subs.Value);
                    }

                    if (subs.Name.Equals(NonTranslatedResources.Depth + EvmeFenResource.TemplateCardNumber))
                    {
                        compressionsDepth = float.Parse(subs.Value);
                    }
                }

                // Add Vints Vital Cpr Compression object that represents this Cpr data.
                vitals.Add(new VitalCprCompression
                                        ((int)cpr.ElapsedTime.TotalSeconds, cpr.ElapsedTime.Milliseconds,
                                        (float)compressionsDepth, //depth
                                        compressionsRate, //rate
                                        (float)compressionsFraction, // fraction
                                        CompressionType.AhaCpr )); // type
            }
        }

        /// <summary>
        /// Parses specific contents from the memory image and forms an incident based object.
        ///	The parsed results is placed in the ParseResults argument.
        /// </summary>
        /// <param name="filePath">File path of memory image</param>
        /// <param name="dataStart">Offset of where this parser should start processing the file</param>
        /// <param name="dataLength">Length of the content this parser should process</param>
        /// <param name="parseResults">Reference of incident parse results</param>
        public override void Parse(string filePath, long dataStart, long dataLength, ref ParseResults parseResults)
        {
            // Parses a single rescue into parseResults. An export with more than one complete
            // folder or rescue is refused, and the caller must use ImageToFiles instead.
            DiagnosticsWriteLine("AedG5Parser.Parse,User={0},Start={1},Length={2}", filePath, dataStart, dataLength);
            VerifyPath.File(filePath, "ImageToFiles-filePath");
            string ext = VerifyPath.Extension(filePath, new string[] { EvmeFenResource.ExtUnzip, EvmeFenResource.ExtCdz, EvmeFenResource.ExtCrd }, "ImageToFiles-filePath");
            string userMessage = filePath;
            string tempDir = string.Empty;
            int status = 0;
            // Three load steps, so progress reports 33, 66 and 100.
            int parts = 3;

            // Make sure we have a safe working file
            List<string> tempFiles = new List<string>();
            // A non-zero start means the data sits inside a larger file. That slice is copied to a
            // temp file, which becomes the working path in place of the original.
            if (!dataStart.Equals(0))
            {
                userMessage = SafeFileOperations.SafeCopyPartial(filePath, Path.GetFileName(filePath), SafeFileOperations.DefaultTempFolder, dataStart, dataLength);
                tempFiles.Add(userMessage);
            }

            try
            {
                Cancelled = false;
                // Patient fields are always blanked, since this format gives none.
                parseResults.RunNumber = string.Empty;
                parseResults.PatientIdentifier = string.Empty;
                parseResults.LastName = string.Empty;
                parseResults.FirstName = string.Empty;
                parseResults.MiddleName = string.Empty;
                parseResults.DefibConfig = new DefibConfig() { Model = Model };

                DiagnosticsInitialize(parseResults);
                DirectoryInfo dir = null;

                // Check to see if that data files exist in the top folder.
                // If so, then parse the that directory
                if (ext == EvmeFenResource.ExtCdz || ext == EvmeFenResource.ExtUnzip)
                {
                    List<string> errorStrings = new List<string>();
                    int count = 0;
                    bool isValidAEDFile = false;

                    // Get file data
                    string unzipDir = Utility.UnzipFile(userMessage);
                    DirectoryInfo mainDir = new DirectoryInfo(unzipDir);
                    if (!mainDir.Exists)
                    {
                        throw new FileNotFoundException(CreateErrorString(errorStrings, mainDir.Name));
                    }
                    tempDir = unzipDir;

                    // Unlike ImageToFiles, only folders with the complete file set count here, and
                    // no files are loaded while searching.
                    if (IsValidAEDDirectory(mainDir))
                    {
                        isValidAEDFile = true;
                        if (IsValidFileSetEverything(errorStrings, mainDir))
                        {
                            count++;
                            dir = mainDir;
                        }
                    }

                    foreach (DirectoryInfo dirs in mainDir.GetDirectories())
                    {
                        bool isParent2 = isValidAEDFile;    // Save off state in case we are already at an AED directory

                        if (IsValidAEDDirectory(dirs))
                        {
                            if (IsValidFileSetEverything(errorStrings, dirs))
                            {
                                count++;
                                // A second complete folder stops the search at once with the
                                // message that ImageToFiles must be run.
                                if (count > 1)
                                {
                                    throw new ParserException(Resources.ParseImageErrorMustRunImageToFiles);
                                }
                                dir = dirs;
                            }
                        }

                        // Mirrors the search depth of ImageToFiles, so both methods accept the
                        // same folder layouts.
                        if (!isParent2) // This is the same structure as in ImageToFiles, if fix there then fix here.
                        {              // This is so that we don't look in directories below the AED root dir
                            foreach (DirectoryInfo dirs2 in dirs.GetDirectories())
                            {
                                if (IsValidFileSetEverything(errorStrings, dirs2))
                                {
                                    count++;
                                    if (count > 1)
                                    {
                                        throw new ParserException(Resources.ParseImageErrorMustRunImageToFiles);
                                    }
                                    dir = dirs2;
                                }
                            }
                        }
                    }
                    // Counts only complete file sets. The error lists every incomplete folder, or
                    // falls back to the not-found message if none was seen.
                    if (count == 0)
                    {
                        throw new FileNotFoundException(CreateErrorString(errorStrings, mainDir.Name));
                    }
                }
                else
                {
                    // This is a CRD file, so do not bother to unzip, parse the directory
                    dir = new DirectoryInfo(Path.GetDirectoryName(userMessage));
                    string errorString = IsValidFileSetEverything(dir);
                    if (!string.IsNullOrEmpty(errorString))
                    {
                        throw new FileNotFoundException(errorString);
                    }
                }

                // Locate the required files.
                FileInfo timeFile = new FileInfo(Path.Combine(dir.FullName, EvmeFenResource.TIMEName)); // RuntimeSummary
                FileInfo configFile = new FileInfo(Path.Combine(dir.FullName, EvmeFenResource.CFGName)); // Configuration
                FileInfo rescue960File = new FileInfo(Path.Combine(dir.FullName, EvmeFenResource.RescueSub1File)); // Rescue960
                FileInfo rescue960FileSub = new FileInfo(Path.Combine(dir.FullName, EvmeFenResource.RescueSub2File)); // Rescue960Sub

                // Create the new memory image.
                AED mainFileStream = new AED();

                //-----------------------
                // Load the runtime info
                //-----------------------
                mainFileStream.LoadSummaryData(timeFile.FullName);
                RaiseParseProgressEvent((status += 1) * 100 / parts);

                //-------------------------------------------------------------------
                // Since this path exists in the current case, go ahead and parse the file.
                // Get the configuration data.
                //-------------------------------------------------------------------
                mainFileStream.LoadConfig(configFile.FullName);
                parseResults.DefibConfig.SerialNumber = mainFileStream.Data.Serial;
                parseResults.DefibConfig.Software = mainFileStream.Data.FirmwareVer;
                parseResults.DefibConfig.UnitId = mainFileStream.Configuration.Data.UserDefinedID;

                RaiseParseProgressEvent((status += 1) * 100 / parts);

                //-------------------------------------------------------------------
                // Load the Rescue events from file
                //-------------------------------------------------------------------
                mainFileStream.LoadRescues(rescue960File.FullName, rescue960FileSub.FullName);
                RaiseParseProgressEvent((status += 1) * 100 / parts);

                //-------------------------------------------------------------------
                // Verify that only one rescue was found.
                //-------------------------------------------------------------------
                if (mainFileStream.Rescues.Count() == 0)
                {
                    throw new ParserException(Resources.FileDoesNotContainIncidentData);
                }

                // A folder can hold several rescues, and this parser only takes one.
                if (mainFileStream.Rescues.Count() > 1)
                {
                    throw new ParserException(
                        Resources.ParseImageErrorMustRunImageToFiles,
                        ExceptionCode.TooManyParsedIncidents);                        
                }

                AEDRescue aedRescue = mainFileStream.Rescues.ElementAt(0);

                // Sort all of the different events.
                aedRescue.Data.Events.Sort(new RescueMetaDataComparer());

                // parse MANDATORY events
                ParseRescueEvents(aedRescue.Data, (ICollection<IEvent>)parseResults.Events);
                // Each result list is filled only when the caller supplied it, so unwanted data is
                // never built.
                if (parseResults.Vitals != null)
                {
                    ParseVitalsHR(aedRescue.Data, parseResults.Vitals);
                    ParseVitalsCPR(aedRescue.Data, parseResults.Vitals);
                }

                // parse OPTIONAL events
                if (parseResults.Ecg != null)
                {
                    ParseDataEcg(aedRescue.Data, parseResults.Ecg);
                }
                if (parseResults.Cpr != null)
                {
                    ParseDataPuckCpr(aedRescue.Data, parseResults.Cpr);
                }

                // set computed fields
                // Convert time to AED local, from UTC-0
                if (!aedRescue.Data.SnapShotDataError)
                {
                    parseResults.DefibConfig.Recorded = mainFileStream.ConvertToAEDLocalTime(
                            aedRescue.Data.Incident.IncidentDateTime,
                            aedRescue.Data.SnapShotUTCOffset);
                }
                else
                {
                    parseResults.DefibConfig.Recorded = aedRescue.Data.Incident.IncidentDateTime;
                }

                // Integer seconds, rounded down: 15000 samples at 250 per second gives 60. A rate
                // of zero throws.
                parseResults.DefibConfig.Length = (aedRescue.Data.ECGData.NumSamples / aedRescue.Data.ECGData.SamplesPerSecond);
                parseResults.ElapsedTime = TimeSpan.FromSeconds((double)parseResults.DefibConfig.Length);

                DiagnosticsWriteSummary(parseResults);
                return;
            }
            catch (FileNotFoundException exc)
            {
                throw new ParserException(Resources.FileNotFound, exc);
            }
            catch (Exception exc)
            {
                throw new ParserException(Resources.ParseCaseError, exc);
            }
            finally
            {
                // Clean up the temp dir
                if (!string.IsNullOrEmpty(tempDir))
                {
                    // Removes the unzipped folder even on failure. Temp copies of a partial input
                    // are deleted after it.
                    Directory.Delete(tempDir, true);
                }

                // always free associated memory
                tempFiles.ForEach(i => SafeFileOperations.SilentDelete(i));

                // A cancelled parse ends without the final 100 progress event.
                if (!Cancelled)
                {
                    RaiseParseProgressEvent(100);
                }
            }
        }

        /// <summary>
        /// Determines if a set of AED binary files are present.
        /// Adds the file missing errors into an exsisting error dictionary.
        /// Returns true if all files are found.
        /// </summary>
        /// <param name="rescues">Dictironary for loaded rescue data objects.</param>
        /// <param name="dir">Directory file information.</param>
        /// <returns>String containing all of the missing file errors.</returns>
        private string IsValidFileSet(Dictionary<int, AEDRescue> rescues, DirectoryInfo dir)
        {
            // Verify that all of the required files are present in this directory.
            FileInfo timeFile = new FileInfo(Path.Combine(dir.FullName, EvmeFenResource.TIMEName)); // RuntimeSummary
            // Checks all five files, including the offline file, even though only four are loaded.
            FileInfo configFile = new FileInfo(Path.Combine(dir.FullName, EvmeFenResource.CFGName)); // Configuration
            FileInfo rescue960File = new FileInfo(Path.Combine(dir.FullName, EvmeFenResource.RescueSub1File)); // Rescue960
            FileInfo rescue960FileSub = new FileInfo(Path.Combine(dir.FullName, EvmeFenResource.RescueSub2File)); // Rescue960Sub
            FileInfo rescue8032rFile = new FileInfo(Path.Combine(dir.FullName, EvmeFenResource.Offline8032FileSub)); // Rescue8032r

            // Double check to verify that this path actually has all of the data files
            string errorString = IsValidFileSet(timeFile, configFile, rescue960File, rescue960FileSub, rescue8032rFile);

            // If there are errors, then just return without looking for any data.
            if (!string.IsNullOrEmpty(errorString))
            {
                return errorString;
            }

            // Create a custom AED object to hold the data.
            AED res = new AED { TimeDirectory = dir };
            res.LoadSummaryData(timeFile.FullName);

            res.LoadConfig(configFile.FullName);

            res.LoadRescues(rescue960File.FullName, rescue960FileSub.FullName);
            // An empty rescue file is only logged, and the empty error string still makes the
            // caller treat the folder as found.
            if (res.Rescues.Count() == 0)
            {
                string message = "No incident data was found for " + dir.FullName + "\\" + EvmeFenResource.Rescue960File;
                RaiseLogInfoEvent(message, LogLevel.Info);
                DiagnosticsWriteLine(message);
            }
            else
            {
                // If we find valid rescue data, look in each rescue for data samples.
                foreach (var rescue in res.Rescues)
                {
                    // As of right now, there can be multiple rescues with the same number
                    // due to multiple, duplicated memory directories.
                    if (rescues.ContainsKey(rescue.Data.RescueNum))
                    {
                        rescues[rescue.Data.RescueNum] = rescue;
                    }
                    else
                    {
                        rescues.Add(rescue.Data.RescueNum, rescue);
                    }
                }
            }
            return errorString;
        }

        /// <summary>
        /// Writes the rescue event data to an XML file and copies the other rescue files.
        /// </summary>
        /// <param name="dir">Destination install directory</param>
        /// <param name="files">array of the source AED temporary files that were used to parse the data.</param>
        /// <param name="rescueNode">XML element that needs to be split out and placed in different files.</param>
        private void OutputFilesForRescue(DirectoryInfo dir, FileInfo[] files, XmlNode rescueNode)
        {
            // Writes a new rescue file holding only this rescue's node under the standard wrapper
            // elements.
            string destFile = Path.Combine(dir.FullName, EvmeFenResource.Rescue960File);

            // Create a new xml document
            XmlDocument xmldoc = new XmlDocument();

            // write out the xml declaration
            XmlNode declNode = xmldoc.CreateXmlDeclaration("1.0", "UTF-8", null);
            xmldoc.AppendChild(declNode);

            // write out root node
            XmlElement RescueNode = xmldoc.CreateElement("gasRecords", "RescueCoderMem", "http://schemas.rescue-records.example/gas/rescue-v1");
            RescueNode.SetAttribute("xmlns", "http://schemas.rescue-records.example/gas/rgk-common.xsd");
            RescueNode.SetAttribute("xmlns:xsi", "http://www.w3.org/2001/XMLSchema-instance");
            RescueNode.SetAttribute("xsi:schemaLocation", "http://schemas.rescue-records.example/gas/rescue-v1 rescue.xsd");
            RescueNode.SetAttribute("major", "1");
            RescueNode.SetAttribute("minor", "0");
            xmldoc.AppendChild(RescueNode);

            // create the main gas details
            XmlNode gasDetails = xmldoc.CreateElement("gasRecords", "gasDetails", "http://schemas.rescue-records.example/gas/rescue-v1");
            RescueNode.AppendChild(gasDetails);

            // create the supplemental Data section
            XmlNode supplementalData = xmldoc.CreateElement("gasRecords", "supplementalData", "http://schemas.rescue-records.example/gas/rescue-v1");

            // create a single event
            XmlNode eventDataNode = xmldoc.CreateElement("eventData", "eventData", "http://schemas.rescue-records.example/gas/rescue-v1 rescue.xsd");
            // Only the local name and text of each direct child are copied. Attributes and nested
            // structure are dropped.
            foreach (XmlNode node in rescueNode)
            {
                XmlNode appendedNode = xmldoc.CreateElement("eventData", node.LocalName, "http://schemas.rescue-records.example/gas/rescue-v1 rescue.xsd");
                appendedNode.InnerText = node.InnerText;
                eventDataNode.AppendChild(appendedNode);
            }
            supplementalData.AppendChild(eventDataNode);
            gasDetails.AppendChild(supplementalData);
            xmldoc.Save(destFile);

            //Copy the rescue graph files to the appropriate directory.
            foreach (FileInfo file in files)
            {
                // The original rescue file is skipped so the copy does not clash with the one
                // written above. Copy does not overwrite, so a file already in the target throws.
                if (file.Name != EvmeFenResource.Rescue960File)
                {
                    File.Copy(file.FullName, Path.Combine(dir.FullName, file.Name));
                }
            }
        }

        /// <summary>
        /// Parses out all data contained in the AED data structure and encapulates it into a somewhat similar
        /// data structure as defib2.
        /// </summary>
        /// <param name="dataStream">File stream</param>
        /// <param name="events">List of defib2 events</param>
        private void ParseRescueEvents(AEDRescueData dataStream, ICollection<IEvent> events)
        {
            // If the Rescue960.XML file doesn't exist, then the device powered
            // off before any compressions or rescue events were written im memory. 
            if (dataStream.RescueReadError)
            {
                return;
            }

            if (events != null)
            {
                // Every readable rescue starts with a cold-start power-on at time zero.
                events.Add(new EventPowerOn(0, 0, PowerUpType.ColdStart));
                short downloadNumber = 0;
                // Events are processed by offset in the file, which keeps shock numbering in
                // recording order.
                foreach (var rescueData in dataStream.Events.OrderBy(rmd => rmd.DataOffset))
                {
                    // Only sub-annotation and prompts-done records are mapped. Names not listed
                    // below add nothing.
                    if ((rescueData.GetType() == typeof(RescueSubAnnotation)) || (rescueData.GetType() == typeof(RescuePromptsDoneRecord)))
                    {
                        switch (rescueData.AnnotationName)
                        {
                            case EvmeFenResource.Analyzing:
                                events.Add(new Event((int)rescueData.ElapsedTime.TotalSeconds, rescueData.ElapsedTime.Milliseconds, EventType.AnalysisStarted));
                                break;

                            case EvmeFenResource.AnalyzingNotAdvised:
                                events.Add(new Event((int)rescueData.ElapsedTime.TotalSeconds, rescueData.ElapsedTime.Milliseconds, EventType.AnalysisHalt));
                                break;

                            case EvmeFenResource.Charging:
                                events.Add(new EventDefibState((int)rescueData.ElapsedTime.TotalSeconds, rescueData.ElapsedTime.Milliseconds, DefibState.Charge));
                                break;

                            case EvmeFenResource.Ready:
                                events.Add(new EventDefibState((int)rescueData.ElapsedTime.TotalSeconds, rescueData.ElapsedTime.Milliseconds, DefibState.Charged));
                                break;

                            case EvmeFenResource.Biphasic:
                                ParseRescueEvents(dataStream, rescueData, ref downloadNumber, events);
                                break;

                            case EvmeFenResource.StartCPR:
                                events.Add(new EventAudioPrompt((int)rescueData.ElapsedTime.TotalSeconds, rescueData.ElapsedTime.Milliseconds, AudioPrompt.StartCpr));
                                break;

                            case EvmeFenResource.StopCPR:
                                events.Add(new EventAudioPrompt((int)rescueData.ElapsedTime.TotalSeconds, rescueData.ElapsedTime.Milliseconds, AudioPrompt.StopCpr));
                                break;

                            case EvmeFenResource.Status:
                                ParseCommonAnnotations(rescueData, events);
                                break;

                            case EvmeFenResource.ShockAdvised :
                                events.Add(new EventAudioPrompt((int)rescueData.ElapsedTime.TotalSeconds, rescueData.ElapsedTime.Milliseconds, AudioPrompt.ShockAdvised));
                                break;

                            case EvmeFenResource.NoShockAdvised:
                                events.Add(new EventAudioPrompt((int)rescueData.ElapsedTime.TotalSeconds, rescueData.ElapsedTime.Milliseconds, AudioPrompt.NoShockAdvised));
                                break;

                            case EvmeFenResource.OperatorInfo:
                                ParseStationPadStates(rescueData, events);
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Verify that all of the required AED files exist in the current directory.
        /// </summary>
        /// <param name="timeFile">Runtime summary file to check</param>
        /// <param name="configFile">Configuration file to check</param>
        /// <param name="rescue960File">Rescue960 file to check</param>
        /// <param name="rescue960SubFile">Rescue960Sub file to check</param>
        /// <param name="rescue8032rFile">Rescue8032r file to check</param>
        /// <returns>accumulate error string</returns>
        private string IsValidFileSet(FileInfo timeFile, FileInfo configFile, FileInfo rescue960File, FileInfo rescue960SubFile, FileInfo rescue8032rFile)
        {
            // Appends the name of each missing file in a fixed order. An empty result means the
            // set is complete.
            StringBuilder errorString = new StringBuilder();
            string pathString = "\t{0}";
            if (!timeFile.Exists)
            {
                errorString.Append(EvmeFenResource.TIMEName + pathString);
            }

            if (!configFile.Exists)
            {
                errorString.Append(EvmeFenResource.CFGName + pathString);
            }

            if (!rescue960File.Exists)
            {
                errorString.Append(EvmeFenResource.RescueSub1File + pathString);
            }

            if (!rescue960SubFile.Exists)
            {
                errorString.Append(EvmeFenResource.RescueSub2File + pathString);
            }

            if (!rescue8032rFile.Exists)
            {
                errorString.Append(EvmeFenResource.Offline8032FileSub);
            }

            // Trailing whitespace is trimmed, so a set with all files present returns an empty
            // string.
            return errorString.ToString().TrimEnd();
        }

        /// <summary>
        /// Verify that all of the required AED files exist in the given directory.
        /// </summary>
        /// <param name="dir">Directory to check</param>
        /// <returns>accumulate error string</returns>
        private string IsValidFileSetEverything(DirectoryInfo dir)
        {
            FileInfo timeFile = new FileInfo(Path.Combine(dir.FullName, EvmeFenResource.TIMEName)); // RuntimeSummary
            FileInfo configFile = new FileInfo(Path.Combine(dir.FullName, EvmeFenResource.CFGName)); // Configuration
            FileInfo rescue960File = new FileInfo(Path.Combine(dir.FullName, EvmeFenResource.RescueSub1File)); // Rescue960
            FileInfo rescue960FileSub = new FileInfo(Path.Combine(dir.FullName, EvmeFenResource.RescueSub2File)); // Rescue960Sub
            FileInfo rescue8032rFile = new FileInfo(Path.Combine(dir.FullName, EvmeFenResource.Offline8032FileSub)); // Rescue8032r
            return IsValidFileSet(timeFile, configFile, rescue960File, rescue960FileSub, rescue8032rFile);
        }

        /// <summary>
        /// Determines if the directory holds any AED data file.
        /// </summary>
        /// <param name="dir">Directory to check</param>
        /// <returns>true if an AED data file was found</returns>
        private bool IsValidAEDDirectory(DirectoryInfo dir)
        {
            // The extension is lowercased before matching, so the pattern check ignores case.
            return dir.GetFiles().Where(file => Regex.IsMatch(Path.GetExtension(file.Name).ToLower(), EvmeFenResource.AedFileExtensionPattern)).Any();
        }

        /// <summary>
        /// Verifies the directory and adds any missing file errors to the error list.
        /// </summary>
        /// <param name="errorStrings">accumulated error list</param>
        /// <param name="dir">Directory to check</param>
        /// <returns>true if all files are found</returns>
        private bool IsValidFileSetEverything(List<string> errorStrings, DirectoryInfo dir)
        {
            bool isValid = true;
            // The error entry is prefixed with the folder name, so a combined message shows where
            // each file is missing.
            string errorString = IsValidFileSetEverything(dir);
            if (!string.IsNullOrEmpty(errorString))
            {
                errorStrings.Add(dir.Name + EvmeFenResource.DirectoryErrorSeparator + errorString);
                isValid = false;
            }
            return isValid;
        }

        /// <summary>
        /// Loads the rescues found in the directory, adding any missing file errors to the error list.
        /// </summary>
        /// <param name="rescues">Dictionary for loaded rescue data objects.</param>
        /// <param name="errorStrings">accumulated error list</param>
        /// <param name="dir">Directory to process</param>
        /// <returns>true if all files are found</returns>
        private bool ProcessFiles(Dictionary<int, AEDRescue> rescues, List<string> errorStrings, DirectoryInfo dir)
        {
            bool dataFound = false;
            // Loads rescues as a side effect when the set is complete. It returns true even if no
            // rescue was found in the files.
            string errorString = IsValidFileSet(rescues, dir);
            if (!string.IsNullOrEmpty(errorString))
            {
                errorStrings.Add(dir.Name + EvmeFenResource.DirectoryErrorSeparator + errorString);
            }
            else
            {
                dataFound = true;
            }
            return dataFound;
        }

        /// <summary>
        /// Builds the error message for missing files.
        /// </summary>
        /// <param name="errorStrings">accumulated error list</param>
        /// <param name="name">Name of the searched directory</param>
        /// <returns>error message</returns>
        private string CreateErrorString(List<string> errorStrings, string name)
        {
            // The missing-file list takes priority. The generic message is used only when no
            // folder reported any missing files.
            if (errorStrings.Count != 0)
            {
                return string.Join(EvmeFenResource.ErrorListSeparator, errorStrings);
            }
            return string.Format(name + EvmeFenResource.FilesNotFoundSuffix);
        }
    }
}
