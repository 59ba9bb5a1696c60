/*
 * Loads recorded device data into the model's shared record and case lists and tells presenter
 * listeners about each step. The Subscribe methods gather listeners into events. The open and
 * start-upload methods reset state, fill mDataRecordList, mCaseList and mEcgRecordList from a TDR
 * stream, a TDP file or an upload, and then raise events with list copies. The properties derive
 * views over those lists: the current source name, the time zone, the case audio file and offset,
 * system counters and FRAM. Record lists are keyed by an incrementing mRecordNumber, so each load
 * resets that counter and the lists before reading. Much behavior depends on static TdrProperties
 * state, such as the source type, processing mode and record limit.
 */
namespace Model
{
  using System.Linq;
  using System;
  using System.Collections.Generic;
  using System.Xml.Linq;
  using System.IO;
  using Newtonsoft.Json.Linq;
  using Presenter;
  using Domain;
  using Platform;
  using DataTransfer;
  using DataSource;
  using TdrDomain;

  public partial class FormattedDataModel :
      IFormattedDataModel
  {
      #region Member Variables

      Dictionary<string, CaseDto> mComparedCaseList = new Dictionary<string, CaseDto>();

      /// <summary>
      /// Keyed by tab name and read through CurrentTabComparison; clearRecordLists swaps in an
      /// empty dictionary on every load, so comparisons never survive a new file or upload.
      /// </summary>
      private Dictionary<String, ObjectComparison> mTabComparisonList = new Dictionary<string, ObjectComparison>();

      /// <summary>
      /// A fixed folder under the machine-wide common application data directory.
      /// CreateAudioFilePath creates it on demand, and GetAudioFileForCase searches it when no
      /// audio sits beside the data file.
      /// </summary>
      private static readonly String AudioFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "RALBEREN", "TDRViewer");

      #endregion

      /// <summary>
      /// With sharedModel true this instance becomes ModelHelper.FormattedDataModel, which other
      /// models use to reach it; a non-shared instance stays private to its creator.
      /// </summary>
      public FormattedDataModel(bool sharedModel)
      {
          if (sharedModel)
          {
              ModelHelper.FormattedDataModel = this;
          }

          // Runs on every construction and reloads the static TdrProperties.EventTable, so a
          // second instance replaces the table the first one loaded.
          TdrProperties.EventTable = EventTable.LoadXml(TdrProperties.EventTableSubPath);
      }

      #region Functions invoked by Event Subscriptions

      /// <summary>
      /// Each Subscribe method adds its listener to a multicast event with +=, so subscribing the
      /// same delegate twice makes it run twice on every raise.
      /// </summary>
      public void SubscribeOpenXmlFile( ObjectDelegate listener )
      {
          openXmlFileEvent += listener;
      }

      public void SubscribeAddXmlCases( ObjectDelegate listener )
      {
          addXmlCasesEvent += listener;
      }

      public void SubscribeOpenXmlDataRecord( ObjectDelegate listener )
      {
          openXmlDataRecordEvent += listener;
      }

      public void SubscribeAddXmlDataRecords( ObjectDelegate listener )
      {
          addXmlDataRecordsEvent += listener;
      }

      public void SubscribeOpenXml12LeadReport( ObjectDelegate listener )
      {
          openXml12LeadReportEvent += listener;
      }

      /// <summary>
      /// This event carries no argument (EventDelegate) and only Start12LeadClientConnection raises
      /// it.
      /// </summary>
      public void SubscribeOpen12LeadConnection( EventDelegate listener )
      {
          open12LeadConnectionEvent += listener;
      }

      public void SubscribeAddXml12LeadReport(ObjectDelegate listener)
      {
          addXml12LeadReportEvent += listener;
      }

      public void SubscribeOpenTdrFile( ObjectDelegate listener )
      {
          openTdrFileEvent += listener;
      }

      public void SubscribeOpenTdrDataRecord( ObjectDelegate listener )
      {
          openTdrDataRecordEvent += listener;
      }
      
      public void SubscribeTdpComparison( ObjectDelegate listener )
      {
          tdpComparisonEvent += listener;
      }
      
      public void SubscribeStartFileOpen( ObjectDelegate listener )
      {
          startFileOpenEvent += listener;
      }
      
      public void SubscribeStartDataXmit( ObjectDelegate listener )
      {
          startDataXmitEvent += listener;
      }
      
      public void SubscribeSaveAsBinary( ObjectDelegate listener )
      {
          saveAsBinaryEvent += listener;
      }

      public void SubscribeSaveXmlFile(ObjectDelegate listener)
      {
          saveXmlFileEvent += listener;
      }

      public void SubscribeSaveTdrFile(ObjectDelegate listener)
      {
          saveTdrFileEvent += listener;
      }

      public void SubscribeSaveCsvFile(ObjectDelegate listener)
      {
          saveCsvFileEvent += listener;
      }

      public void SubscribeSaveAedAdvisoryFile(ObjectDelegate listener)
      {
          saveAedAdvisoryEvent += listener;
      }

      public void SubscribeStartFileSave( ObjectDelegate listener )
      {
          startFileSaveEvent += listener;
      }

      public void SubscribeDisplayRawData( ObjectDelegate listener )
      {
          displayRawDataEvent += listener;
      }

      public void SubscribeDisplayTreatmentSummary(ObjectDelegate listener)
      {
          displayTreatmentSummaryEvent += listener;
      }

      public void SubscribeRefreshDisplay( ObjectDelegate listener )
      {
          refreshDisplayEvent += listener;
      }

      /// <summary>
      /// Raised once for each record that ReadAllMediaRecords decodes, and also through
      /// readRecordDelegate when TdpFile reads a file, so a listener can track load progress.
      /// </summary>
      public void SubscribeReadRecord( ObjectDelegate listener )
      {
          readRecordEvent += listener;
      }

      /// <summary>
      /// Listeners receive a two-element string array: the message first, then a dialog title.
      /// </summary>
      public void SubscribeDisplayErrorEvent( ObjectDelegate listener )
      {
          displayErrorEvent += listener;
      }

      public void SubscribeQuickSearchEvent( ObjectDelegate listener )
      {
          quickSearchEvent += listener;
      }

      public void SubscribeXslTransformEvent( ObjectDelegate listener )
      {
          xslTransformEvent += listener;
      }

      public void SubscribeCaseSelectonChange( ObjectDelegate listener )
      {
          caseSelectionChangeEvent += listener;
      }

      #endregion

      #region Properties

      public Int32 FileMajorVersion
      {
          get { return mFileMajorVersion; }
      }

      public Int32 FileMinorVersion
      {
          get { return mFileMinorVersion; }
      }

      public TdpFileDescriptor FileDescriptor
      {
          get { return mFileDescriptor; }
      }

      /// <summary>
      /// TDR and TDP sources share mTdrFileName. A Template source and any unlisted type return an
      /// empty string, never null, which the audio lookup treats as having no directory.
      /// </summary>
      public String CurrentDataSource
      {
          get
          {
              String currentDataSource = "";
              switch (TdrProperties.CurrentSourceType)
              {
                  case TdrProperties.TdrSourceType.Tdr:
                  case TdrProperties.TdrSourceType.Tdp:
                      currentDataSource = mTdrFileName;
                      break;

                  case TdrProperties.TdrSourceType.Xml:
                      currentDataSource = mXmlFileName;
                      break;

                  case TdrProperties.TdrSourceType.Json:
                      currentDataSource = mJsonFileName;
                      break;

                  case TdrProperties.TdrSourceType.Template:
                      break;

                  default:
                      break;
              }

              return currentDataSource;
          }
      }

      public Domain.TimeZoneEnum FileTimeZone
      {
          get
          {
              // Before any device configuration is loaded, the NON_INITIALIZED sentinel is
              // returned cast to the enum rather than null.
              if (mDeviceConfigurationDto == null)
              {
                  return (Domain.TimeZoneEnum)Domain.TdrProperties.NON_INITIALIZED;
              }
              
              return (TimeZoneEnum)mDeviceConfigurationDto.DeviceConfiguration.TimeZone;
          }
      }

            /// <summary>
            /// For an empty source, GetFileNameWithoutExtension returns an empty string, so this is
            /// empty for Template sources.
            /// </summary>
            public string FileNameNoExt
            {
                get { return Path.GetFileNameWithoutExtension(CurrentDataSource); }
            }
      
      /// <summary>
      /// Looks up the case currently selected through CurrentCaseListId; the result is null when
      /// that case is not in mCaseList or no audio file is found.
      /// </summary>
      public String CurrentCaseAudioFile
      {
          get
          {
              return GetAudioFileForCase(CurrentCaseListId);
          }
      }

      /// <summary>
      /// Only builds the path and makes sure the folder exists; the .ogg file itself is not
      /// created. For example, case id ABC gives AudioFolder\ABC.ogg.
      /// </summary>
      public String CreateAudioFilePath(string UniqueCaseId)
      {
          if ( !Directory.Exists(AudioFolder) )
              Directory.CreateDirectory(AudioFolder);
          return Path.Combine(AudioFolder, UniqueCaseId + ".ogg");
      }

      /// <summary>
      /// Searches the data file's folder first and then AudioFolder, returning the first match's
      /// full path. The result is null when mCaseList lacks the id or neither folder has a match.
      /// </summary>
      public String GetAudioFileForCase(UInt16 caseListId)
      {
          String audioBaseName = null;

          if (mCaseList != null && mCaseList.ContainsKey(caseListId))
          {
              // The trailing ? wildcard lets one extension character vary, so both <id>.ogg and
              // <id>.oga would match.
              audioBaseName = String.Format("{0}.og?", mCaseList[caseListId].UniqueCaseId);
              // An empty data source gives a null folder, which skips the first search and falls
              // through to AudioFolder.
              String tdrFilePath = (CurrentDataSource == null || CurrentDataSource.Length <= 0) ? null : Path.GetDirectoryName( CurrentDataSource );
              // A bare file name such as data.tdr has an empty directory name, so the search falls
              // back to the process's current directory.
              if (tdrFilePath == "")
              {
                  tdrFilePath = ".";
              }

              String[] files = tdrFilePath == null ? new String[] { } : Directory.GetFiles(tdrFilePath, audioBaseName );

              if (files.Length > 0)
              {
                  audioBaseName = files[0];
              }
              else if ( Directory.Exists(AudioFolder) )
              {
                  // Rebuilt from the case id because audioBaseName was only a pattern here and the
                  // first search found nothing.
                  audioBaseName = String.Format("{0}.og?", mCaseList[caseListId].UniqueCaseId);
                  files = Directory.GetFiles(AudioFolder, audioBaseName);
                  if (files.Length > 0)
                  {
                          audioBaseName = files[0];
                  }
                  else
                  {
                      audioBaseName = null;                          
                  }
              }
              else
              {
                  audioBaseName = null;
              }
              
              
          }

          return audioBaseName;
      }

      /// <summary>
      /// Returns the elapsed milliseconds of the earliest AED audio annotation in the current case.
      /// It is 0 when there is no record list or no such annotation, which means playback starts at
      /// the case start.
      /// </summary>
      public UInt64 CurrentCaseAudioStart
      {
          get
          {
              UInt64 audioStartMs = 0;
              UInt16 currentCase = CurrentCaseListId;

              if (mDataRecordList != null)
              {
                  // The cast to AnnotationEventDto runs only after the RecordId test passes,
                  // because && short-circuits, so records of other types are never cast.
                  var audioEvents = mDataRecordList.Values.Where(ddr => ddr.Header.RecordId == RecordId.AnnotationEvent &&
                                                                        ddr.Header.CaseListId == currentCase &&
                                                                        ((AnnotationEventDto)ddr).AnnotationEvent.XidCode == (UInt32)Xids.Xid.AED_AUDIO)
                      .OrderBy(ddr => ddr.Header.ElapsedTime);


                  // Ordered by header ElapsedTime, so index 0 is the first audio event. Only that
                  // record's annotation value is used.
                  if (audioEvents.Count() > 0)
                  {
                      audioStartMs = ((AnnotationEventDto)audioEvents.ElementAt(0)).AnnotationEvent.ElapsedMilliseconds;
                  }
              }

              return audioStartMs;
          }
      }

      /// <summary>
      /// These folder properties only pass through to ModelHelper.MainMenuModel, which must already
      /// be set or any get or set fails.
      /// </summary>
      public string LastAedAdvisoryFolder
      {
          get
          {
              return ModelHelper.MainMenuModel.LastAedAdvisoryFolder;
          }
          set
          {
              ModelHelper.MainMenuModel.LastAedAdvisoryFolder = value;
          }
      }

      public string LastCsvFolder
      {
          get
          {
              return ModelHelper.MainMenuModel.LastCsvFolder;
          }
          set
          {
              ModelHelper.MainMenuModel.LastCsvFolder = value;
          }
      }

      public string LastTdrFolder
      {
          get
          {
              return ModelHelper.MainMenuModel.LastTdrFolder;
          }
          set
          {
              ModelHelper.MainMenuModel.LastTdrFolder = value;
          }
      }

      public DeviceConfigurationDto DeviceConfiguration
      {
          get { return mDeviceConfigurationDto; }
      }

      /// <summary>
      /// Reads TreeSelection.CurrentTabName, so a tree selection must exist. The start methods set
      /// TreeSelection to null, so this must not run before a new selection is made.
      /// </summary>
      public ObjectComparison CurrentTabComparison
      {
          get
          {
              if (!mTabComparisonList.ContainsKey(TreeSelection.CurrentTabName))
              {
                  return null;
              }

              return mTabComparisonList[TreeSelection.CurrentTabName];
          }
      }

      #endregion

      #region Methods

      /// <summary>
      /// Assigns new collections instead of clearing the old ones, so objects already handed out
      /// keep their old contents. mCaseList and mRecordNumber are not touched here; callers reset
      /// them.
      /// </summary>
      private void clearRecordLists()
      {
          mDataRecordList = new SortedDictionary<uint, DtoDataRecord>();
          mEcgRecordList = new SortedDictionary<string, DtoDataRecord>();
          mTabComparisonList = new Dictionary<string, ObjectComparison>();
          mCurrentContinuous = null;
          mCurrentTrends = null;
      }

      #region Xml File Support

      /// <summary>
      /// Prepares for streamed 12-lead data: it drops cases and records, restarts numbering at 1
      /// and sets XML source with the original XML kept. Of the three start methods, only this one
      /// raises the connection event.
      /// </summary>
      public void Start12LeadClientConnection()
      {
          mCaseList = null;
          mRecordNumber = 1;
          TreeSelection = null;

          clearRecordLists();

          m12LeadReportList = new SortedDictionary<string, Report12LeadDto>();

          TdrProperties.ProcessingMode = TdrProperties.ProcessingModeEnum.Streaming;
          TdrProperties.CurrentSourceType = TdrProperties.TdrSourceType.Xml;
          TdrProperties.KeepOriginalXml = true;

          if (open12LeadConnectionEvent != null)
          {
              open12LeadConnectionEvent();
          }
      }

      /// <summary>
      /// Same reset as Start12LeadClientConnection, but no event is raised; the caller drives the
      /// upload afterwards.
      /// </summary>
      public void Start12LeadUpload()
      {
          mCaseList = null;
          mRecordNumber = 1;
          TreeSelection = null;

          clearRecordLists();

          m12LeadReportList = new SortedDictionary<string, Report12LeadDto>();

          TdrProperties.ProcessingMode = TdrProperties.ProcessingModeEnum.Streaming;
          TdrProperties.CurrentSourceType = TdrProperties.TdrSourceType.Xml;
          TdrProperties.KeepOriginalXml = true;
      }

      /// <summary>
      /// Differs from Start12LeadUpload only in selecting CaseList processing, so uploaded data is
      /// grouped as cases rather than streamed.
      /// </summary>
      public void StartCaseUpload()
      {
          mCaseList = null;
          mRecordNumber = 1;
          TreeSelection = null;

          clearRecordLists();

          m12LeadReportList = new SortedDictionary<string, Report12LeadDto>();

          TdrProperties.ProcessingMode = TdrProperties.ProcessingModeEnum.CaseList;
          TdrProperties.CurrentSourceType = TdrProperties.TdrSourceType.Xml;
          TdrProperties.KeepOriginalXml = true;
      }

      /// <summary>
      /// Maps an XML case event to the partition name its records would have in a device file. Any
      /// element other than the three listed falls into DisclosureLog.
      /// </summary>
      private static String GetPartitionForCaseEvent(XElement xe)
      {
          String partitionName = 
              (xe.Name == XmlDomain.Ecg12LeadXmlMapper.XNameEcg12Lead) ? "TwelveLeadSnapshot" :
              (xe.Name == XmlDomain.TrendEventXmlMapper.XNameTrendEvent) ? "TrendLog" :
              (xe.Name == XmlDomain.ContinuousWaveformXmlMapper.XNameContinuousWaveform) ? "ContinuousWaveform" :
              "DisclosureLog"
              ;
          return partitionName;
      }
      /// <summary>
      /// The JSON form uses the name of the object's first property. An object whose first token is
      /// not a property, such as an empty object, gives null instead of DisclosureLog.
      /// </summary>
      private static String GetPartitionForCaseEvent( JObject jobj )
      {
          JProperty jp = jobj.First as JProperty;
          String partitionName = jp == null ? null :
              (jp.Name == XmlDomain.Ecg12LeadXmlMapper.XNameEcg12Lead) ? "TwelveLeadSnapshot" :
              (jp.Name == XmlDomain.TrendEventXmlMapper.XNameTrendEvent) ? "TrendLog" :
              (jp.Name == XmlDomain.ContinuousWaveformXmlMapper.XNameContinuousWaveform) ? "ContinuousWaveform" :
              "DisclosureLog"
              ;
          return partitionName;
      }

      /// <summary>
      /// Compares the new case against cases already in mCaseList, which must not be null. Every
      /// match and the new case get a DuplicateIdCounter and cross-referencing exceptions. Example:
      /// two earlier copies with counters 0 and 0 become 1 and 2, and the new case gets 3.
      /// </summary>
      private void CheckDuplicateCaseId( CaseDto caseDto )
      {
          IEnumerable<CaseDto> dupCases = mCaseList.Values.Where<CaseDto>(ddr => ddr.UniqueCaseId == caseDto.UniqueCaseId);

          if (dupCases.Count() > 0)
          {
              int counter = 0;
              foreach (CaseDto dupCase in dupCases)
              {
                  if (dupCase.NewCaseDto.NewCase.DuplicateIdCounter == 0)
                  {
                      dupCase.NewCaseDto.NewCase.DuplicateIdCounter = ++counter;
                  }
                  else
                  {
                      // An earlier copy that was already numbered sets the running counter, so
                      // existing numbers are kept. With copies already numbered 1 and 2, the new
                      // case still gets 3.
                      counter = dupCase.NewCaseDto.NewCase.DuplicateIdCounter;
                  }

                  // Each pair is flagged from both sides, so the new case collects one exception
                  // per earlier duplicate and each earlier duplicate gets one pointing at the new
                  // case's partition and offset.
                  caseDto.NewCaseDto.MediaRecord.AddException(
                          new ApplicationException( String.Format("Duplicate Unique Case ID ({0}) detected matching NewCase at location {1}:{2:X8}", dupCase.UniqueCaseId, dupCase.NewCaseDto.MediaRecord.Partition, dupCase.NewCaseDto.MediaRecord.MediaLinkOffset) ) );

                  dupCase.NewCaseDto.MediaRecord.AddException(
                          new ApplicationException( String.Format("Duplicate Unique Case ID ({0}) detected matching NewCase at location {1}:{2:X8}", caseDto.UniqueCaseId, caseDto.NewCaseDto.MediaRecord.Partition, caseDto.NewCaseDto.MediaRecord.MediaLinkOffset) ) );
                 
              }

              caseDto.NewCaseDto.NewCase.DuplicateIdCounter = ++counter;
          }
      }

      /// <summary>
      /// Turns every child of each logName element into a DTO, passing logName to the factory.
      /// Records are numbered in document order and added to mDataRecordList; ECG payloads also go
      /// into mEcgRecordList.
      /// </summary>
      private void getLogElements( XElement xmlFile, String logName )
      {
          IEnumerable<XElement> logElements = xmlFile.Elements(logName);

          foreach (XElement logElement in logElements)
          {
              foreach (XElement recordElement in logElement.Elements())
              {
                  DtoDataRecord ddr = DtoObjectFactory.GetDtoObject(null,recordElement, logName);
                  // Post-increment: the record takes the current number and the counter moves on,
                  // so keys stay unique only while mRecordNumber is not set back mid-load.
                  ddr.RecordNumber = mRecordNumber++;
                  
                  ddr.GetPayloadDetails(mEcgRecordList);

                  ddr.GetConfigurations();


                  // Dictionary Add throws on an existing key, which is why the start methods reset
                  // both the list and the counter together.
                  mDataRecordList.Add(ddr.RecordNumber, ddr);
              }
          }
      }
      #endregion

      #region Tdr File Support

      /// <summary>
      /// Passed to TdpFile as its message callback; it packs message and title into the array shape
      /// displayErrorEvent listeners expect and does nothing without a listener.
      /// </summary>
      private void messageDelegate(String message, String title)
      {
          if( displayErrorEvent != null )
          {
              displayErrorEvent(new String[] { message, title });
          }
      }

      private void readRecordDelegate(DtoDataRecord ddr)
      {
          if (readRecordEvent != null)
          {
              readRecordEvent(ddr);
          }
      }

      /// <summary>
      /// Keeps the DeviceConfiguration record with the highest record number, that is, the last one
      /// read. With none present the previous mDeviceConfigurationDto is left as it was; a record
      /// of another type yields null through the as cast.
      /// </summary>
      private void getDeviceConfiguration()
      {
          IEnumerable<DtoDataRecord> recordList = mDataRecordList.Values.Where<DtoDataRecord>(ddr => ddr.Header.RecordId == RecordId.DeviceConfiguration);

          if (recordList.Count() > 0)
          {
              int lastCfgIdx = recordList.Count() - 1;
              mDeviceConfigurationDto = recordList.ElementAt(lastCfgIdx) as DeviceConfigurationDto;
          }
      }

      #endregion

      /// <summary>
      /// Orders records by header DateTime: a later first record gives 1 and an earlier one gives
      /// -1.
      /// </summary>
      private Int32 DtoDataRecordCompareDate( DtoDataRecord ddr1, DtoDataRecord ddr2 )
      {
          Int32 result;
          if (ddr1.Header.DateTime >= ddr2.Header.DateTime)
          {
              if (ddr1.Header.DateTime <= ddr2.Header.DateTime)
              {
                  result = ddr1 == ddr2 ? 0 : -1 ;
              }
              else
              {
                  result = 1;
              }
          }
          else
          {
              result = -1;
          }

          return result;
      }


      /// <summary>
      /// Filters records whose media record carries a partition with the given name. Records built
      /// without media information are left out, and the filter runs each time the result is
      /// enumerated.
      /// </summary>
      IEnumerable<DtoDataRecord> recordsForPartion(String partitionName)
      {
          IEnumerable<DtoDataRecord> partitionRecords = 
              mDataRecordList.Values.Where<DtoDataRecord>(ddr => ddr.MediaRecord != null && ddr.MediaRecord.Partition != null &&
                                                                 ddr.MediaRecord.Partition.PartitionName == partitionName );
          return partitionRecords;
      }

      /// <summary>
      /// The first SystemCounters record in record-number order, or null when the loaded data has
      /// none.
      /// </summary>
      public DtoDataRecord SystemCounters
      {
          get
          {
              IEnumerable<DtoDataRecord> counterList = mDataRecordList.Values.Where<DtoDataRecord>(ddr => ddr.Header.RecordId == RecordId.SystemCounters);

              if (counterList.Count() <= 0)
              {
                  return null;
              }
              return counterList.ElementAt(0);
          }
      }

      /// <summary>
      /// Same lookup as SystemCounters, for the FRAM record.
      /// </summary>
      public DtoDataRecord FRAM
      {
          get
          {
              IEnumerable<DtoDataRecord> framList = mDataRecordList.Values.Where<DtoDataRecord>(ddr => ddr.Header.RecordId == RecordId.FRAM);

              if (framList.Count() <= 0)
              {
                  return null;
              }
              return framList.ElementAt(0);
          }
      }

      /// <summary>
      /// Reads a raw TDR stream from start to end into a fresh record list and hands a copy to
      /// openTdrDataRecordEvent listeners. Any server connection is dropped first so the file
      /// becomes the only source.
      /// </summary>
      public void OpenTdrFile( String fileName )
      {
          if (TdrProperties.ServerConnected)
          {
              ModelHelper.ClientConnectionModel.DisconnectFromServer();
          }

          if (startFileOpenEvent != null)
          {
              startFileOpenEvent(fileName);
          }

          TdrProperties.ProcessingMode = TdrProperties.ProcessingModeEnum.NormalDataProcessing;
          mTdrFileName = fileName;
          TdrProperties.CurrentFile = Path.GetFileName(fileName);
          TdrProperties.CurrentSourceType = TdrProperties.TdrSourceType.Tdr;
          // Cleared because a raw TDR stream has no descriptor, so records built by
          // ReadAllMediaRecords get a null FileDescriptor.
          mFileDescriptor = null;

          Int32 exceptionCount = 0;

          if( TdrProperties.ProcessingMode == TdrProperties.ProcessingModeEnum.CaseList)
          {
              return;
          }
          
          // Must run before reading: records are keyed from mRecordNumber, and reading into the
          // old list would collide with existing keys.
          mCaseList = null;
          mRecordNumber = 1;
          clearRecordLists();

          using (FileStream fs = new FileStream(mTdrFileName, FileMode.Open, FileAccess.Read))
          {
              // The stream is closed by the using block once reading ends, so the records must not
              // read from it later.
              MediaInterface media = new FileMedia(new FileIo(fs));
              exceptionCount += ReadAllMediaRecords(media);
          }

          mFileIsDataRecords = true;
          mTreeSelectionDto = new TreeSelectionDto(TreeSelectionDto.NodeTypeEnum.Record);

          // Listeners get a separate list in record-number order, so later changes to
          // mDataRecordList do not alter what they hold.
          List<DtoDataRecord> initList = mDataRecordList.Values.ToList<DtoDataRecord>();

          if( openTdrDataRecordEvent != null )
          {
              openTdrDataRecordEvent( initList );
          }

          return;
      }

      //---------------------Open Tdp--------------------------------
      public Int32 OpenTdpFile(String fileName)
      {
          // Returns the number of records with errors, or -1 when TdpFile cannot open the file. A
          // readable file is loaded either as a case list or as plain records, its state is copied
          // into this model, and listeners are told.
          if (TdrProperties.ServerConnected)
          {
              ModelHelper.ClientConnectionModel.DisconnectFromServer();
          }

          Int32 exceptionCount = 0;
          if (startFileOpenEvent != null)
          {
              startFileOpenEvent(fileName);
          }

          mTdrFileName = fileName;
          TdrProperties.CurrentFile = Path.GetFileName(fileName);
          TdrProperties.CurrentSourceType = TdrProperties.TdrSourceType.Tdp;

          // The two callbacks send TdpFile's messages and per-record progress to this model's
          // displayErrorEvent and readRecordEvent listeners.
          TdpFile tdpFile = new TdpFile(messageDelegate, readRecordDelegate);

          bool ok = tdpFile.Open(fileName);
          
          if( ok)
          {
              mFileDescriptor = tdpFile.FileDescriptor;

              // Case-list mode needs a CaseIndex partition that is both present and active; an
              // inactive index leaves the file read as plain records.
              TdrProperties.ProcessingMode = (mFileDescriptor.Partitions.ContainsKey("CaseIndex") && mFileDescriptor.Partitions["CaseIndex"].IsActive) ? TdrProperties.ProcessingModeEnum.CaseList : TdrProperties.ProcessingModeEnum.NormalDataProcessing;

              if( TdrProperties.ProcessingMode == TdrProperties.ProcessingModeEnum.CaseList )
              {
                  try
                  {
                      exceptionCount = tdpFile.ReadCases();
                  }
                  catch(Exception ex)
                  {
                      // With a listener the read error becomes a dialog message and loading goes
                      // on with what was read. With no listener the exception is rethrown, after
                      // the finally block closes the file.
                      if( displayErrorEvent != null )
                      {
                          displayErrorEvent(new String[] { ex.Message, "File Read Error" });
                      }
                      else
                      {
                          throw ex;
                      }
                  }
                  finally
                  {
                      // Closing in finally frees the file whether reading succeeds or fails;
                      // setLocalMembers only reads lists TdpFile already holds.
                      tdpFile.Close();
                  }

                  setLocalMembers(tdpFile);
                  mFileIsDataRecords = false;

                  // invoke events
                  if( openTdrFileEvent != null )
                  {
                      openTdrFileEvent(mCaseList.Values.ToList<CaseDto>() );
                  }
              }
              else
              {
                  try
                  {
                      exceptionCount = tdpFile.ReadRecords();
                  }
                  catch(Exception ex)
                  {
                      if( displayErrorEvent != null)
                      {
                          displayErrorEvent(new String[] { ex.Message, "File Read Error" });
                      }
                  }
                  finally
                  {
                      tdpFile.Close();
                  }

                  setLocalMembers(tdpFile);
                  mFileIsDataRecords = true;
                  mTreeSelectionDto = new TreeSelectionDto(TreeSelectionDto.NodeTypeEnum.Record);

                  // invoke events
                  List<DtoDataRecord> initList = mDataRecordList.Values.ToList<DtoDataRecord>();

                  if( openTdrDataRecordEvent != null )
                  {
                      openTdrDataRecordEvent( initList );
                  }
              }

              // Checked after the open events so the corruption warning appears over data already
              // displayed; it names every corrupt partition from the descriptor.
              if (mFileDescriptor.HasPartitionCorruption)
              {
                  String corruptMsg = String.Format("Corruption has been found in the following partitions: {0}. This could be caused by a hardware failure. Check your device diagnostics. Displayed data may be incomplete.", mFileDescriptor.CorruptPartitionString);
                  if (displayErrorEvent != null)
                  {
                      displayErrorEvent(new String[] { corruptMsg, "File Corruption Detected" });
                  }
              }
          }
          else
          {
              // -1 tells the caller the file could not be opened, which no real error count can
              // be.
              exceptionCount = -1;  // invalid file
          }

          return exceptionCount;
      }

      /// <summary>
      /// Replaces this model's lists with TdpFile's own collections. mRecordNumber continues from
      /// TdpFile's count, so records added later get keys after the loaded ones.
      /// </summary>
      private void setLocalMembers(TdpFile tdpFile)
      {
          mFileMajorVersion = tdpFile.FileMajorVersion;
          mRecordNumber = tdpFile.RecordNumber;
          mCaseList = tdpFile.CaseList;
          mDataRecordList = tdpFile.DataRecordList;
          mEcgRecordList = tdpFile.EcgRecordList;
          mFileDescriptor = tdpFile.FileDescriptor;
          mSystemCounters = tdpFile.SystemCounters;
          mDeviceConfigurationDto = tdpFile.DeviceConfiguration;
          mFRAM = tdpFile.FRAM;
      }

      /// <summary>
      /// Decodes the case summary stored at the descriptor's CurrentCaseSummary offset. The result
      /// is listed under the next record number with a media record built from the raw buffer. It
      /// returns null when the offset is 0 or the bytes do not decode to a CaseSummaryDto,
      /// reporting only the second case.
      /// </summary>
      private CaseSummaryDto ReadCurrentCaseSummary( FileStream reader )
      {
          CaseSummaryDto rtn = null;

          if( mFileDescriptor.CurrentCaseSummary > 0 )
          {
              // Reads a full CaseSummaryTdrMapper.MaxBytes block from the offset.
              byte[] csBuffer = new byte[ CaseSummaryTdrMapper.MaxBytes ];
              reader.Seek( mFileDescriptor.CurrentCaseSummary, SeekOrigin.Begin );

              reader.Read( csBuffer, 0, csBuffer.Length );
              DtoDataRecord ddr = DtoObjectFactory.GetDtoObject(null,csBuffer, mFileDescriptor.CurrentCaseSummary);
              if( ddr != null && ddr is CaseSummaryDto )
              {
                  rtn = ddr as CaseSummaryDto;
                  rtn.RecordNumber = mRecordNumber++;
                  // The offset is given as both position arguments so the record shows where in
                  // the file the summary came from.
                  MediaRecord mediaRcrd = new MediaRecord(null, csBuffer, MediaStatus.Good, mFileDescriptor.CurrentCaseSummary, null, mFileDescriptor.CurrentCaseSummary);
                  rtn.MediaRecord = new MediaRecordDto( mediaRcrd );

                  mDataRecordList.Add( rtn.RecordNumber, rtn );
              }
              else
              {
                  if( displayErrorEvent != null )
                  {
                      displayErrorEvent(new String[] { "Invalid current case summary", "File Open Error" });
                  }
              }
          }

          return rtn;
      }

      /// <summary>
      /// From current position in media, read through all remaining media records
      /// </summary>
      /// <param name="media">Media interface to be read</param>
      /// <returns>Number of records in error</returns>
      private Int32 ReadAllMediaRecords(MediaInterface media)
      {
          // Counts records whose media record carries exceptions, plus each record listed through
          // the error branch.
          Int32 exceptionCount = 0;

          // A first record with status EndOfData ends the read at once and returns zero, leaving the
          // record list as it was.
          MediaRecord mediaRcrd = media.ReadRecord();
          bool mediaEmpty = (mediaRcrd.Status == MediaStatus.EndOfData);
          // Starts at 1 and rises once per listed record, so after N records it holds N+1. With
          // MaxDataRecords of 3, the third record makes it 4 and triggers the limit.
          uint recordCounter = 1;

          while (!mediaEmpty)
          {
              DtoDataRecord dispRcrd;
              bool recordAdded = false;
              bool readAttempted = false;

              // A record with no exceptions is decoded normally. When decoding throws before the
              // record is listed, the exception is attached and the loop runs again on the same
              // record, which now has exceptions and goes through the else branch instead.
              if (!mediaRcrd.HasExceptions)
              {
                  try
                  {
                      if (mediaRcrd.Status != MediaStatus.Corrupt)
                      {
                          dispRcrd = DtoObjectFactory.GetDtoObject(null,mediaRcrd);

                          // A null from the factory lists nothing, but the loop still moves on to
                          // the next media record.
                          if (dispRcrd != null)
                          {
                              dispRcrd.FileDescriptor = FileDescriptor;

                              // Empty records take the date of the last listed record, the one
                              // with the highest number, so date-based views keep them in place.
                              if(dispRcrd is EmptyRecordDto && mDataRecordList.Count() > 0)
                              {
                                  dispRcrd.Header.DateTime = mDataRecordList.Last().Value.Header.DateTime;
                              }

                              dispRcrd.RecordNumber = mRecordNumber++;
                              recordCounter++;
                              mDataRecordList.Add(dispRcrd.RecordNumber, dispRcrd);
                              recordAdded = true;

                              dispRcrd.GetPayloadDetails(mEcgRecordList);

                              dispRcrd.GetConfigurations();

                              if (readRecordEvent != null)
                              {
                                          readRecordEvent(dispRcrd);
                              }

                              // Throwing here is caught below, which attaches the exception to
                              // this already listed record, counts it once and stops reading
                              // because the counter is past the limit.
                              if (recordCounter > TdrProperties.MaxDataRecords)
                              {
                                  // The message reports recordCounter - 1, the number actually
                                  // listed; with a limit of 3 it says 3 records.
                                  String ex = String.Format("Maximum of {0} records were read in partion {1}. This may be caused by a Preamble pointer error. Modify the Max Record setting to read more records.", recordCounter - 1, dispRcrd.MediaRecord.Partition);
                                  if (displayErrorEvent != null)
                                  {
                                      displayErrorEvent(new String[] { ex, "Max Records Reached" });
                                  }

                                  throw new ApplicationException(ex);
                              }

                              // Checked after decoding, so problems found while building the DTO
                              // count even though the record was listed normally.
                              if (dispRcrd.MediaRecord.HasExceptions)
                              {
                                  exceptionCount++;
                              }
                          }
                      }
                      else
                      {
                          // A corrupt record is not decoded here. The throw attaches the error,
                          // and the next pass lists it through the exception branch as a counted
                          // error.
                          throw new ApplicationException("Data corruption detected. Check the Preamble");
                      }

                      // Set before the next read, so a failure inside ReadRecord is not counted
                      // against this record again and ends the loop.
                      readAttempted = true;
                      // A MaxRecords status from the media means the media itself stopped, so this
                      // record is the last one processed.
                      if (mediaRcrd.Status != MediaStatus.MaxRecords)
                      {
                          mediaRcrd = media.ReadRecord();
                          mediaEmpty = (mediaRcrd.Status == MediaStatus.EndOfData);
                      }
                      else
                      {
                          mediaEmpty = true;
                      }
                  }
                  catch(Exception ex)
                  {
                      // Attaches to the current media record, so an error after listing shows on
                      // that record's MediaRecord.
                      mediaRcrd.AddException(ex);

                      // A record that is already listed is not listed again.
                      if (recordAdded)
                      {
                          // Only errors raised before the next read count here; the max-record
                          // exception lands here and counts once.
                          if (!readAttempted)
                          {
                              exceptionCount++;
                          }

                          mediaEmpty = true;
                          // After an error on a listed record, reading resumes only while under
                          // the record limit and the media has not hit its own limit; a failed
                          // read ends the loop.
                          if (!readAttempted && recordCounter <= TdrProperties.MaxDataRecords && mediaRcrd.Status != MediaStatus.MaxRecords)
                          {
                              try
                              {
                                  mediaRcrd = media.ReadRecord();
                                  mediaEmpty = (mediaRcrd.Status == MediaStatus.EndOfData);
                              }
                              catch
                              {
                                  mediaEmpty = true;
                              }
                          }
                      }
                  }
              }                      
              else
              { 
                  // Records already carrying exceptions are still listed so they can be inspected.
                  // When decoding throws, the raw buffer is wrapped as an UnknownRecordDto.
                  DtoDataRecord ddr = null;

                  try
                  {
                      ddr = DtoObjectFactory.GetDtoObject(null,mediaRcrd);
                  }
                  catch (Exception )
                  {
                      ddr = new UnknownRecordDto(mediaRcrd.DataBuffer);
                      ddr.MediaRecord = new MediaRecordDto(mediaRcrd);
                  }

                  if (ddr != null)
                  {
                      if(ddr is EmptyRecordDto && mDataRecordList.Count() > 0)
                      {
                          ddr.Header.DateTime = mDataRecordList.Last().Value.Header.DateTime;
                      }

                      ddr.RecordNumber = mRecordNumber++;
                      recordCounter++;
                      mDataRecordList.Add(ddr.RecordNumber, ddr);

                      ddr.GetPayloadDetails(mEcgRecordList);

                      ddr.GetConfigurations();

                      // Every record listed through this branch counts as one error, whether or
                      // not it decoded.
                      exceptionCount++;
                  }

                  // The same limit is applied without a message: once recordCounter passes
                  // MaxDataRecords, reading stops quietly after this record.
                  if (recordCounter <= TdrProperties.MaxDataRecords)
                  { 
                      try
                      { 
                          mediaRcrd = media.ReadRecord();
                          mediaEmpty = (mediaRcrd.Status == MediaStatus.EndOfData);
                      }
                      catch
                      {
                          mediaEmpty = true;
                      }
                  }
                  else
                  {
                      mediaEmpty = true;
                  }

              }
          }

          return exceptionCount;
      }

      #endregion

    }
}
