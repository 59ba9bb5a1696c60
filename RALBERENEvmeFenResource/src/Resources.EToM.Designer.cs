namespace RALBEREN.EvmeFen.Resource {
    using System;
    
    
    public partial class Resources {

        /// <summary>
        ///   Looks up a localized string similar to Breath Alarm.
        /// </summary>
        public static string EventTypeNoBreathAlarm {
            get {
                return ResourceManager.GetString("EventTypeNoBreathAlarm", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to None.
        /// </summary>
        public static string EventTypeNone {
            get {
                return ResourceManager.GetString("EventTypeNone", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pace Current.
        /// </summary>
        public static string EventTypePaceCurrent {
            get {
                return ResourceManager.GetString("EventTypePaceCurrent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pace Rate.
        /// </summary>
        public static string EventTypePaceRate {
            get {
                return ResourceManager.GetString("EventTypePaceRate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pacer State.
        /// </summary>
        public static string EventTypePacerState {
            get {
                return ResourceManager.GetString("EventTypePacerState", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Paddle.
        /// </summary>
        public static string EventTypePaddle {
            get {
                return ResourceManager.GetString("EventTypePaddle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Patient Current.
        /// </summary>
        public static string EventTypePatientCurrent {
            get {
                return ResourceManager.GetString("EventTypePatientCurrent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Patient Impedance.
        /// </summary>
        public static string EventTypePatientImpedance {
            get {
                return ResourceManager.GetString("EventTypePatientImpedance", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Patient Mode.
        /// </summary>
        public static string EventTypePatientMode {
            get {
                return ResourceManager.GetString("EventTypePatientMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Power On.
        /// </summary>
        public static string EventTypePowerOn {
            get {
                return ResourceManager.GetString("EventTypePowerOn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Power Status.
        /// </summary>
        public static string EventTypePowerStatus {
            get {
                return ResourceManager.GetString("EventTypePowerStatus", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Recorder.
        /// </summary>
        public static string EventTypeRecorder {
            get {
                return ResourceManager.GetString("EventTypeRecorder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ResQ Pump Start.
        /// </summary>
        public static string EventTypeResQPumpStart {
            get {
                return ResourceManager.GetString("EventTypeResQPumpStart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ResQ Pump Stop.
        /// </summary>
        public static string EventTypeResQPumpStop {
            get {
                return ResourceManager.GetString("EventTypeResQPumpStop", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sa Interval.
        /// </summary>
        public static string EventTypeSaInterval {
            get {
                return ResourceManager.GetString("EventTypeSaInterval", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sa Noise.
        /// </summary>
        public static string EventTypeSaNoise {
            get {
                return ResourceManager.GetString("EventTypeSaNoise", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Settings Sp o2.
        /// </summary>
        public static string EventTypeSettingsSpo2 {
            get {
                return ResourceManager.GetString("EventTypeSettingsSpo2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Shock.
        /// </summary>
        public static string EventTypeShock {
            get {
                return ResourceManager.GetString("EventTypeShock", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Shock Delivered.
        /// </summary>
        public static string EventTypeShockDelivered {
            get {
                return ResourceManager.GetString("EventTypeShockDelivered", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Snapshot.
        /// </summary>
        public static string EventTypeSnapshot {
            get {
                return ResourceManager.GetString("EventTypeSnapshot", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sync Mode.
        /// </summary>
        public static string EventTypeSyncMode {
            get {
                return ResourceManager.GetString("EventTypeSyncMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to System Mode.
        /// </summary>
        public static string EventTypeSystemMode {
            get {
                return ResourceManager.GetString("EventTypeSystemMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 12 Lead Acquisition.
        /// </summary>
        public static string EventTypeTwelveLeadAcquisition {
            get {
                return ResourceManager.GetString("EventTypeTwelveLeadAcquisition", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 12 Lead Analysis.
        /// </summary>
        public static string EventTypeTwelveLeadAnalysis {
            get {
                return ResourceManager.GetString("EventTypeTwelveLeadAnalysis", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 12 Lead Data.
        /// </summary>
        public static string EventTypeTwelveLeadData {
            get {
                return ResourceManager.GetString("EventTypeTwelveLeadData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unknown.
        /// </summary>
        public static string EventTypeUnknown {
            get {
                return ResourceManager.GetString("EventTypeUnknown", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Transmit.
        /// </summary>
        public static string EventTypeXmit {
            get {
                return ResourceManager.GetString("EventTypeXmit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Event Transmit.
        /// </summary>
        public static string EventXmit {
            get {
                return ResourceManager.GetString("EventXmit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to CBR format could not find the data portion..
        /// </summary>
        public static string ExceptionCodeBlankCard {
            get {
                return ResourceManager.GetString("ExceptionCodeBlankCard", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to General error occurred..
        /// </summary>
        public static string ExceptionCodeGeneral {
            get {
                return ResourceManager.GetString("ExceptionCodeGeneral", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Header section not exists..
        /// </summary>
        public static string ExceptionCodeHeaderNotFound {
            get {
                return ResourceManager.GetString("ExceptionCodeHeaderNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Header/Data MIT portion not exists..
        /// </summary>
        public static string ExceptionCodeImageNotSplit {
            get {
                return ResourceManager.GetString("ExceptionCodeImageNotSplit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to File is not incident data..
        /// </summary>
        public static string ExceptionCodeNotIncidentData {
            get {
                return ResourceManager.GetString("ExceptionCodeNotIncidentData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unknown format..
        /// </summary>
        public static string ExceptionCodeUnknownDataFormat {
            get {
                return ResourceManager.GetString("ExceptionCodeUnknownDataFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unknown defibrillator type..
        /// </summary>
        public static string ExceptionCodeUnknownDefibrillator {
            get {
                return ResourceManager.GetString("ExceptionCodeUnknownDefibrillator", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Fail.
        /// </summary>
        public static string Fail {
            get {
                return ResourceManager.GetString("Fail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to FAIL.
        /// </summary>
        public static string FailAllCaps {
            get {
                return ResourceManager.GetString("FailAllCaps", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to File does not contain incident data.
        /// </summary>
        public static string FileDoesNotContainIncidentData {
            get {
                return ResourceManager.GetString("FileDoesNotContainIncidentData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to all files.
        /// </summary>
        public static string FileFilterAll {
            get {
                return ResourceManager.GetString("FileFilterAll", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to all supported Files.
        /// </summary>
        public static string FileFilterAllSupported {
            get {
                return ResourceManager.GetString("FileFilterAllSupported", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Defibrillation Record (Pinpoint) (*.defibrecord).
        /// </summary>
        public static string FileFilterDefibRecord {
            get {
                return ResourceManager.GetString("FileFilterDefibRecord", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Defibrillation Record &amp; Real Time Data (*.defibrecord.realtime).
        /// </summary>
        public static string FileFilterDefibRecordPlusIncident {
            get {
                return ResourceManager.GetString("FileFilterDefibRecordPlusIncident", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Real Time Data (*.realtime).
        /// </summary>
        public static string FileFilterIncident {
            get {
                return ResourceManager.GetString("FileFilterIncident", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Real Time Data (single packet) (*.bin).
        /// </summary>
        public static string FileFilterRealTime {
            get {
                return ResourceManager.GetString("FileFilterRealTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Disconnected from email server.
        /// </summary>
        public static string FileMailerDisconnected {
            get {
                return ResourceManager.GetString("FileMailerDisconnected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Email message has been sent..
        /// </summary>
        public static string FileMailerSent {
            get {
                return ResourceManager.GetString("FileMailerSent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to File not found..
        /// </summary>
        public static string FileNotFound {
            get {
                return ResourceManager.GetString("FileNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Failed to parse incident file..
        /// </summary>
        public static string FileParseFailed {
            get {
                return ResourceManager.GetString("FileParseFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Not enough memory. Consider closing files or running fewer applications.
        ///Note: RTD files with large number of epochs/samples will cause out of memory error..
        /// </summary>
        public static string FileTooLargeError {
            get {
                return ResourceManager.GetString("FileTooLargeError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Filtered ECG Event Gain.
        /// </summary>
        public static string FilteredEcgEventGain {
            get {
                return ResourceManager.GetString("FilteredEcgEventGain", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to First/Given Name.
        /// </summary>
        public static string FirstName {
            get {
                return ResourceManager.GetString("FirstName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Auto detection has failed..
        /// </summary>
        public static string FlashCardAutoDetectionFailed {
            get {
                return ResourceManager.GetString("FlashCardAutoDetectionFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Please check if the flash card reader exists and make sure the following
        ///system requirement is installed on the workstation running the application:
        ///	Microsoft SCRDLL.DLL v2.0 - Smart Card Resource Manager provided by Microsoft Corporation.
        ///	RALBEREN CodeManagerFlashCard.dll v4.4.5.3 or above - EvmeFen Manager DLL for Flash Card provided by RALBEREN Medical Corporation.
        ///
        ///If the problem still exists, you can manually set the card reader by following the guidlines in the user manual..
        /// </summary>
        public static string FlashCardAutoDetectionRequirements {
            get {
                return ResourceManager.GetString("FlashCardAutoDetectionRequirements", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Developer has bypassed card reader detection. Auto detection has succeeded..
        /// </summary>
        public static string FlashCardAutoDetectionSucceeded {
            get {
                return ResourceManager.GetString("FlashCardAutoDetectionSucceeded", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Flash card erased in {0} seconds.
        /// </summary>
        public static string FlashCardErasedInXSeconds {
            get {
                return ResourceManager.GetString("FlashCardErasedInXSeconds", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Note: CBR flash cards can only be read with hardware readers capable of accessing the full 12V bus..
        /// </summary>
        public static string FlashCardTransferWithHardwareReader {
            get {
                return ResourceManager.GetString("FlashCardTransferWithHardwareReader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to PCMCIA card has a problem..
        /// </summary>
        public static string FlashErrorCardProblem {
            get {
                return ResourceManager.GetString("FlashErrorCardProblem", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Card type not recognized..
        /// </summary>
        public static string FlashErrorCardTypeUnrecognized {
            get {
                return ResourceManager.GetString("FlashErrorCardTypeUnrecognized", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Flash Transfer failed to read from flash card [BC1EE07B 0025.00A8 5F32B756].
        /// </summary>
        public static string FlashErrorFailedToRecognizeCard {
            get {
                return ResourceManager.GetString("FlashErrorFailedToRecognizeCard", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to General PCMCIA card failure..
        /// </summary>
        public static string FlashErrorGeneralCardFailure {
            get {
                return ResourceManager.GetString("FlashErrorGeneralCardFailure", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Memory window not free..
        /// </summary>
        public static string FlashErrorMemoryWindowNotFree {
            get {
                return ResourceManager.GetString("FlashErrorMemoryWindowNotFree", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No 12 volt supply to card..
        /// </summary>
        public static string FlashErrorNo12Volt {
            get {
                return ResourceManager.GetString("FlashErrorNo12Volt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No PCMCIA card found..
        /// </summary>
        public static string FlashErrorNoCardFound {
            get {
                return ResourceManager.GetString("FlashErrorNoCardFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Also check to see that the card socket on the CR is working..
        /// </summary>
        public static string FlashErrorOperationFailed {
            get {
                return ResourceManager.GetString("FlashErrorOperationFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Flash card is write protected..
        /// </summary>
        public static string FlashErrorWriteProtected {
            get {
                return ResourceManager.GetString("FlashErrorWriteProtected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Floppy.
        /// </summary>
        public static string Floppy {
            get {
                return ResourceManager.GetString("Floppy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Checksum mismatch in header!.
        /// </summary>
        public static string FmtChecksumMismatchInHeader {
            get {
                return ResourceManager.GetString("FmtChecksumMismatchInHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Checksum mismatch in record!.
        /// </summary>
        public static string FmtChecksumMismatchInRecord {
            get {
                return ResourceManager.GetString("FmtChecksumMismatchInRecord", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Found record with invalid record format identifier ({0}).
        /// </summary>
        public static string FmtInvalidRecord {
            get {
                return ResourceManager.GetString("FmtInvalidRecord", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Newest automatic record sequence number mismatch. Newest record sequence number: {0} (0x{0:X}), Automatic record sequence number: {1} (0x{1:X}).
        /// </summary>
        public static string FmtNewestAutoSequenceNumberMismatch {
            get {
                return ResourceManager.GetString("FmtNewestAutoSequenceNumberMismatch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Newest sequence number mismatch. Newest record sequence number: {0} (0x{0:X}), Between range: {1} (0x{1:X}) - {2} (0x{2:X}).
        /// </summary>
        public static string FmtNewestSequenceNumberMismatch {
            get {
                return ResourceManager.GetString("FmtNewestSequenceNumberMismatch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Exception occurred while parsing record: {0}.
        /// </summary>
        public static string FmtRecordParsingException {
            get {
                return ResourceManager.GetString("FmtRecordParsingException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Record sequence number mismatch. Record sequence number: {0} (0x{0:X}), Between range: {1} (0x{1:X}) - {2} (0x{2:X}).
        /// </summary>
        public static string FmtRecordSequenceNumberMismatch {
            get {
                return ResourceManager.GetString("FmtRecordSequenceNumberMismatch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unexpected while reading from storage.
        /// </summary>
        public static string FmtUnexpectedEof {
            get {
                return ResourceManager.GetString("FmtUnexpectedEof", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unsupported header format identifier: {0}.
        /// </summary>
        public static string FmtUnsupportedHeaderFormatId {
            get {
                return ResourceManager.GetString("FmtUnsupportedHeaderFormatId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unsupported record format identifier: {0}.
        /// </summary>
        public static string FmtUnsupportedRecordFormatId {
            get {
                return ResourceManager.GetString("FmtUnsupportedRecordFormatId", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Fully Charged.
        /// </summary>
        public static string FullyCharged {
            get {
                return ResourceManager.GetString("FullyCharged", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Fully Discharged.
        /// </summary>
        public static string FullyDischarged {
            get {
                return ResourceManager.GetString("FullyDischarged", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 1/2.
        /// </summary>
        public static string GainSettingHalf {
            get {
                return ResourceManager.GetString("GainSettingHalf", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 1.
        /// </summary>
        public static string GainSettingOne {
            get {
                return ResourceManager.GetString("GainSettingOne", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 1.5.
        /// </summary>
        public static string GainSettingOneAndAHalf {
            get {
                return ResourceManager.GetString("GainSettingOneAndAHalf", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 1/4.
        /// </summary>
        public static string GainSettingQuarter {
            get {
                return ResourceManager.GetString("GainSettingQuarter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 3.
        /// </summary>
        public static string GainSettingThree {
            get {
                return ResourceManager.GetString("GainSettingThree", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 2.
        /// </summary>
        public static string GainSettingTwo {
            get {
                return ResourceManager.GetString("GainSettingTwo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Female.
        /// </summary>
        public static string GenderTypeFemale {
            get {
                return ResourceManager.GetString("GenderTypeFemale", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Male.
        /// </summary>
        public static string GenderTypeMale {
            get {
                return ResourceManager.GetString("GenderTypeMale", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unknown.
        /// </summary>
        public static string GenderTypeUnknown {
            get {
                return ResourceManager.GetString("GenderTypeUnknown", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to I.
        /// </summary>
        public static string GenerationTypeI {
            get {
                return ResourceManager.GetString("GenerationTypeI", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to II.
        /// </summary>
        public static string GenerationTypeII {
            get {
                return ResourceManager.GetString("GenerationTypeII", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to III.
        /// </summary>
        public static string GenerationTypeIII {
            get {
                return ResourceManager.GetString("GenerationTypeIII", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to IV.
        /// </summary>
        public static string GenerationTypeIV {
            get {
                return ResourceManager.GetString("GenerationTypeIV", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to JR.
        /// </summary>
        public static string GenerationTypeJr {
            get {
                return ResourceManager.GetString("GenerationTypeJr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to None.
        /// </summary>
        public static string GenerationTypeNone {
            get {
                return ResourceManager.GetString("GenerationTypeNone", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SR.
        /// </summary>
        public static string GenerationTypeSr {
            get {
                return ResourceManager.GetString("GenerationTypeSr", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to V.
        /// </summary>
        public static string GenerationTypeV {
            get {
                return ResourceManager.GetString("GenerationTypeV", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Get 12 Lead Catalog.
        /// </summary>
        public static string Get12LeadCatalog {
            get {
                return ResourceManager.GetString("Get12LeadCatalog", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error occurred while getting distribution list.
        ///Check that the settings specified and the network connection are good and try again..
        /// </summary>
        public static string GetDistributionListsError {
            get {
                return ResourceManager.GetString("GetDistributionListsError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to There was an error retrieving the defibrillator status. You may experience difficulties using the device..
        /// </summary>
        public static string GetEcgStatusError {
            get {
                return ResourceManager.GetString("GetEcgStatusError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Grid Size.
        /// </summary>
        public static string GridSize {
            get {
                return ResourceManager.GetString("GridSize", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Grid Size (TWL).
        /// </summary>
        public static string GridSizeTwl {
            get {
                return ResourceManager.GetString("GridSizeTwl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ECG.
        /// </summary>
        public static string HeartRateSourceEcg {
            get {
                return ResourceManager.GetString("HeartRateSourceEcg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to IBP1.
        /// </summary>
        public static string HeartRateSourceIbp1 {
            get {
                return ResourceManager.GetString("HeartRateSourceIbp1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to IBP2.
        /// </summary>
        public static string HeartRateSourceIbp2 {
            get {
                return ResourceManager.GetString("HeartRateSourceIbp2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to IBP3.
        /// </summary>
        public static string HeartRateSourceIbp3 {
            get {
                return ResourceManager.GetString("HeartRateSourceIbp3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to NIBP.
        /// </summary>
        public static string HeartRateSourceNibp {
            get {
                return ResourceManager.GetString("HeartRateSourceNibp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SpO2.
        /// </summary>
        public static string HeartRateSourceSpo2 {
            get {
                return ResourceManager.GetString("HeartRateSourceSpo2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unknown.
        /// </summary>
        public static string HeartRateSourceUnspecified {
            get {
                return ResourceManager.GetString("HeartRateSourceUnspecified", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid.
        /// </summary>
        public static string HeartRateStatusInvalid {
            get {
                return ResourceManager.GetString("HeartRateStatusInvalid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Over Range.
        /// </summary>
        public static string HeartRateStatusOverRange {
            get {
                return ResourceManager.GetString("HeartRateStatusOverRange", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Under Range.
        /// </summary>
        public static string HeartRateStatusUnderRange {
            get {
                return ResourceManager.GetString("HeartRateStatusUnderRange", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unknown.
        /// </summary>
        public static string HeartRateStatusUnknown {
            get {
                return ResourceManager.GetString("HeartRateStatusUnknown", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Valid.
        /// </summary>
        public static string HeartRateStatusValid {
            get {
                return ResourceManager.GetString("HeartRateStatusValid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to cm.
        /// </summary>
        public static string HeightUnitsCentimeters {
            get {
                return ResourceManager.GetString("HeightUnitsCentimeters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to in.
        /// </summary>
        public static string HeightUnitsInches {
            get {
                return ResourceManager.GetString("HeightUnitsInches", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to m.
        /// </summary>
        public static string HeightUnitsMeters {
            get {
                return ResourceManager.GetString("HeightUnitsMeters", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unknown.
        /// </summary>
        public static string HeightUnitsNone {
            get {
                return ResourceManager.GetString("HeightUnitsNone", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hide Status Viewer.
        /// </summary>
        public static string HideStatusViewer {
            get {
                return ResourceManager.GetString("HideStatusViewer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to User adjusted power on time.
        /// </summary>
        public static string HipaaEventTypeUserAdjustedPowerOnTime {
            get {
                return ResourceManager.GetString("HipaaEventTypeUserAdjustedPowerOnTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to User entered note.
        /// </summary>
        public static string HipaaEventTypeUserEnteredNote {
            get {
                return ResourceManager.GetString("HipaaEventTypeUserEnteredNote", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to User exported case to location.
        /// </summary>
        public static string HipaaEventTypeUserExportedCaseToLocation {
            get {
                return ResourceManager.GetString("HipaaEventTypeUserExportedCaseToLocation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to User exported to Nihon Koden custom validation tool.
        /// </summary>
        public static string HipaaEventTypeUserExportedToNRCPRForValidation {
            get {
                return ResourceManager.GetString("HipaaEventTypeUserExportedToNRCPRForValidation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to User printed report.
        /// </summary>
        public static string HipaaEventTypeUserPrintedReport {
            get {
                return ResourceManager.GetString("HipaaEventTypeUserPrintedReport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to User viewed case.
        /// </summary>
        public static string HipaaEventTypeUserViewedCase {
            get {
                return ResourceManager.GetString("HipaaEventTypeUserViewedCase", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Mean.
        /// </summary>
        public static string IbpDisplayFormatMean {
            get {
                return ResourceManager.GetString("IbpDisplayFormatMean", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Mean, Systolic/Diastolic.
        /// </summary>
        public static string IbpDisplayFormatMeanSystolicDiastolic {
            get {
                return ResourceManager.GetString("IbpDisplayFormatMeanSystolicDiastolic", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to None.
        /// </summary>
        public static string IbpDisplayFormatNone {
            get {
                return ResourceManager.GetString("IbpDisplayFormatNone", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Systolic/Diastolic.
        /// </summary>
        public static string IbpDisplayFormatSystolicDiastolic {
            get {
                return ResourceManager.GetString("IbpDisplayFormatSystolicDiastolic", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Systolic/Diastolic, Mean.
        /// </summary>
        public static string IbpDisplayFormatSystolicDiastolicMean {
            get {
                return ResourceManager.GetString("IbpDisplayFormatSystolicDiastolicMean", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ABP.
        /// </summary>
        public static string IbpLabelAbp {
            get {
                return ResourceManager.GetString("IbpLabelAbp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to AO.
        /// </summary>
        public static string IbpLabelAo {
            get {
                return ResourceManager.GetString("IbpLabelAo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ART.
        /// </summary>
        public static string IbpLabelArt {
            get {
                return ResourceManager.GetString("IbpLabelArt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to BAP.
        /// </summary>
        public static string IbpLabelBap {
            get {
                return ResourceManager.GetString("IbpLabelBap", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to CVP.
        /// </summary>
        public static string IbpLabelCvp {
            get {
                return ResourceManager.GetString("IbpLabelCvp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to FAP.
        /// </summary>
        public static string IbpLabelFap {
            get {
                return ResourceManager.GetString("IbpLabelFap", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ICP.
        /// </summary>
        public static string IbpLabelIcp {
            get {
                return ResourceManager.GetString("IbpLabelIcp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to LAP.
        /// </summary>
        public static string IbpLabelLap {
            get {
                return ResourceManager.GetString("IbpLabelLap", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to None.
        /// </summary>
        public static string IbpLabelNone {
            get {
                return ResourceManager.GetString("IbpLabelNone", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to P1.
        /// </summary>
        public static string IbpLabelP1 {
            get {
                return ResourceManager.GetString("IbpLabelP1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to P2.
        /// </summary>
        public static string IbpLabelP2 {
            get {
                return ResourceManager.GetString("IbpLabelP2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to P3.
        /// </summary>
        public static string IbpLabelP3 {
            get {
                return ResourceManager.GetString("IbpLabelP3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to PA.
        /// </summary>
        public static string IbpLabelPa {
            get {
                return ResourceManager.GetString("IbpLabelPa", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to PAP.
        /// </summary>
        public static string IbpLabelPap {
            get {
                return ResourceManager.GetString("IbpLabelPap", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to RAP.
        /// </summary>
        public static string IbpLabelRap {
            get {
                return ResourceManager.GetString("IbpLabelRap", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to UAP.
        /// </summary>
        public static string IbpLabelUap {
            get {
                return ResourceManager.GetString("IbpLabelUap", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unspecified.
        /// </summary>
        public static string IbpLabelUnspecified {
            get {
                return ResourceManager.GetString("IbpLabelUnspecified", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to UVP.
        /// </summary>
        public static string IbpLabelUvp {
            get {
                return ResourceManager.GetString("IbpLabelUvp", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to AO.
        /// </summary>
        public static string IbpLableAo {
            get {
                return ResourceManager.GetString("IbpLableAo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Defibrillator/Pace Pads.
        /// </summary>
        public static string ImpedanceDefibPadsShort {
            get {
                return ResourceManager.GetString("ImpedanceDefibPadsShort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to "C" lead.
        /// </summary>
        public static string ImpedanceFaultSourceC {
            get {
                return ResourceManager.GetString("ImpedanceFaultSourceC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to "C1" lead.
        /// </summary>
        public static string ImpedanceFaultSourceC1 {
            get {
                return ResourceManager.GetString("ImpedanceFaultSourceC1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to "C2" lead.
        /// </summary>
        public static string ImpedanceFaultSourceC2 {
            get {
                return ResourceManager.GetString("ImpedanceFaultSourceC2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to "C3" lead.
        /// </summary>
        public static string ImpedanceFaultSourceC3 {
            get {
                return ResourceManager.GetString("ImpedanceFaultSourceC3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to "C4" lead.
        /// </summary>
        public static string ImpedanceFaultSourceC4 {
            get {
                return ResourceManager.GetString("ImpedanceFaultSourceC4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to "C5" lead.
        /// </summary>
        public static string ImpedanceFaultSourceC5 {
            get {
                return ResourceManager.GetString("ImpedanceFaultSourceC5", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to "C6" lead.
        /// </summary>
        public static string ImpedanceFaultSourceC6 {
            get {
                return ResourceManager.GetString("ImpedanceFaultSourceC6", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to One or more leads on patient cable.
        /// </summary>
        public static string ImpedanceFaultSourceEcgMultiLead {
            get {
                return ResourceManager.GetString("ImpedanceFaultSourceEcgMultiLead", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to "F" lead.
        /// </summary>
        public static string ImpedanceFaultSourceF {
            get {
                return ResourceManager.GetString("ImpedanceFaultSourceF", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to "L" lead.
        /// </summary>
        public static string ImpedanceFaultSourceL {
            get {
                return ResourceManager.GetString("ImpedanceFaultSourceL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to "LA" lead.
        /// </summary>
        public static string ImpedanceFaultSourceLA {
            get {
                return ResourceManager.GetString("ImpedanceFaultSourceLA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to "LL" lead.
        /// </summary>
        public static string ImpedanceFaultSourceLL {
            get {
                return ResourceManager.GetString("ImpedanceFaultSourceLL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No lead fault.
        /// </summary>
        public static string ImpedanceFaultSourceNone {
            get {
                return ResourceManager.GetString("ImpedanceFaultSourceNone", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Defibrillator and/or External Pacing Pad.
        /// </summary>
        public static string ImpedanceFaultSourcePads {
            get {
                return ResourceManager.GetString("ImpedanceFaultSourcePads", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to "R" lead.
        /// </summary>
        public static string ImpedanceFaultSourceR {
            get {
                return ResourceManager.GetString("ImpedanceFaultSourceR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to "RA" lead.
        /// </summary>
        public static string ImpedanceFaultSourceRA {
            get {
                return ResourceManager.GetString("ImpedanceFaultSourceRA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Respiration Impedance.
        /// </summary>
        public static string ImpedanceFaultSourceRespirationImpedance {
            get {
                return ResourceManager.GetString("ImpedanceFaultSourceRespirationImpedance", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Respiration Impedance Lead.
        /// </summary>
        public static string ImpedanceFaultSourceRespirationImpedanceLead {
            get {
                return ResourceManager.GetString("ImpedanceFaultSourceRespirationImpedanceLead", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to "V" lead.
        /// </summary>
        public static string ImpedanceFaultSourceV {
            get {
                return ResourceManager.GetString("ImpedanceFaultSourceV", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to "V1" lead.
        /// </summary>
        public static string ImpedanceFaultSourceV1 {
            get {
                return ResourceManager.GetString("ImpedanceFaultSourceV1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to "V2" lead.
        /// </summary>
        public static string ImpedanceFaultSourceV2 {
            get {
                return ResourceManager.GetString("ImpedanceFaultSourceV2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to "V3" lead.
        /// </summary>
        public static string ImpedanceFaultSourceV3 {
            get {
                return ResourceManager.GetString("ImpedanceFaultSourceV3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to "V4" lead.
        /// </summary>
        public static string ImpedanceFaultSourceV4 {
            get {
                return ResourceManager.GetString("ImpedanceFaultSourceV4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to "V5" lead.
        /// </summary>
        public static string ImpedanceFaultSourceV5 {
            get {
                return ResourceManager.GetString("ImpedanceFaultSourceV5", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to "V6" lead.
        /// </summary>
        public static string ImpedanceFaultSourceV6 {
            get {
                return ResourceManager.GetString("ImpedanceFaultSourceV6", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Incoming email account is required..
        /// </summary>
        public static string IncomingEmailAccountRequired {
            get {
                return ResourceManager.GetString("IncomingEmailAccountRequired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Incoming email password is required..
        /// </summary>
        public static string IncomingEmailPasswordRequired {
            get {
                return ResourceManager.GetString("IncomingEmailPasswordRequired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Incoming email server name is required..
        /// </summary>
        public static string IncomingEmailServerNameRequired {
            get {
                return ResourceManager.GetString("IncomingEmailServerNameRequired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Incoming email server port is required..
        /// </summary>
        public static string IncomingEmailServerPortRequired {
            get {
                return ResourceManager.GetString("IncomingEmailServerPortRequired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Incorrect password. Do you want to try again?.
        /// </summary>
        public static string IncorrectPassword {
            get {
                return ResourceManager.GetString("IncorrectPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Incorrect password. Application will exit.
        ///Demo Mode Date: {0}.
        /// </summary>
        public static string IncorrectPasswordApplicationWillExit {
            get {
                return ResourceManager.GetString("IncorrectPasswordApplicationWillExit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Individual {0} Lead Fault.
        /// </summary>
        public static string IndividualLeadFault {
            get {
                return ResourceManager.GetString("IndividualLeadFault", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Infrared.
        /// </summary>
        public static string Infrared {
            get {
                return ResourceManager.GetString("Infrared", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to An infrared communication failure occurred with error status: 0x{0:X}.
        /// </summary>
        public static string InfraredCommunicationFailure {
            get {
                return ResourceManager.GetString("InfraredCommunicationFailure", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to An infrared communication failure occurred..
        /// </summary>
        public static string InfraredCommunicationFailureNoCode {
            get {
                return ResourceManager.GetString("InfraredCommunicationFailureNoCode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Infrared data transfer.
        /// </summary>
        public static string InfraredDataTransfer {
            get {
                return ResourceManager.GetString("InfraredDataTransfer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Infrared data transfer on port {0} at {1}kbps.
        /// </summary>
        public static string InfraredDataTransferOnPortXAtYKbps {
            get {
                return ResourceManager.GetString("InfraredDataTransferOnPortXAtYKbps", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Initialization failed. Make sure all PEM files exist in the same directory where the exe is..
        /// </summary>
        public static string InitializationFailedCheckPEMFiles {
            get {
                return ResourceManager.GetString("InitializationFailedCheckPEMFiles", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Initial MCU Release.
        /// </summary>
        public static string InitialMcuRelease {
            get {
                return ResourceManager.GetString("InitialMcuRelease", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Installed.
        /// </summary>
        public static string Installed {
            get {
                return ResourceManager.GetString("Installed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Insufficient memory..
        /// </summary>
        public static string InsufficientMemory {
            get {
                return ResourceManager.GetString("InsufficientMemory", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid.
        /// </summary>
        public static string Invalid {
            get {
                return ResourceManager.GetString("Invalid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid argument..
        /// </summary>
        public static string InvalidArgument {
            get {
                return ResourceManager.GetString("InvalidArgument", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error occurred while getting distribution list.
        ///Requested list may no longer exist..
        /// </summary>
        public static string InvalidDistributionList {
            get {
                return ResourceManager.GetString("InvalidDistributionList", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid IP Address..
        /// </summary>
        public static string InvalidIPAddress {
            get {
                return ResourceManager.GetString("InvalidIPAddress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The license key found is not valid for the component usage.
        ///Please verify the licensed component or contact customer support..
        /// </summary>
        public static string InvalidLicenseKeyForComponentUsage {
            get {
                return ResourceManager.GetString("InvalidLicenseKeyForComponentUsage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid Port..
        /// </summary>
        public static string InvalidPort {
            get {
                return ResourceManager.GetString("InvalidPort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid time range..
        /// </summary>
        public static string InvalidTimeRange {
            get {
                return ResourceManager.GetString("InvalidTimeRange", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to IP address.
        /// </summary>
        public static string IpAddress {
            get {
                return ResourceManager.GetString("IpAddress", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to E &amp; M Series.
        /// </summary>
        public static string LabelEMSeries {
            get {
                return ResourceManager.GetString("LabelEMSeries", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Last/Sur Name.
        /// </summary>
        public static string LastName {
            get {
                return ResourceManager.GetString("LastName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to aVF.
        /// </summary>
        public static string LeadTypeAVF {
            get {
                return ResourceManager.GetString("LeadTypeAVF", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to aVL.
        /// </summary>
        public static string LeadTypeAVL {
            get {
                return ResourceManager.GetString("LeadTypeAVL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to aVR.
        /// </summary>
        public static string LeadTypeAVR {
            get {
                return ResourceManager.GetString("LeadTypeAVR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to I.
        /// </summary>
        public static string LeadTypeI {
            get {
                return ResourceManager.GetString("LeadTypeI", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to II.
        /// </summary>
        public static string LeadTypeII {
            get {
                return ResourceManager.GetString("LeadTypeII", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to III.
        /// </summary>
        public static string LeadTypeIII {
            get {
                return ResourceManager.GetString("LeadTypeIII", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to MFE.
        /// </summary>
        public static string LeadTypeMFE {
            get {
                return ResourceManager.GetString("LeadTypeMFE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to P1.
        /// </summary>
        public static string LeadTypeP1 {
            get {
                return ResourceManager.GetString("LeadTypeP1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to P2.
        /// </summary>
        public static string LeadTypeP2 {
            get {
                return ResourceManager.GetString("LeadTypeP2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to P3.
        /// </summary>
        public static string LeadTypeP3 {
            get {
                return ResourceManager.GetString("LeadTypeP3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Paddles.
        /// </summary>
        public static string LeadTypePaddles {
            get {
                return ResourceManager.GetString("LeadTypePaddles", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pads.
        /// </summary>
        public static string LeadTypePads {
            get {
                return ResourceManager.GetString("LeadTypePads", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unknown.
        /// </summary>
        public static string LeadTypeUnknown {
            get {
                return ResourceManager.GetString("LeadTypeUnknown", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to V.
        /// </summary>
        public static string LeadTypeV {
            get {
                return ResourceManager.GetString("LeadTypeV", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to V1.
        /// </summary>
        public static string LeadTypeV1 {
            get {
                return ResourceManager.GetString("LeadTypeV1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to V2.
        /// </summary>
        public static string LeadTypeV2 {
            get {
                return ResourceManager.GetString("LeadTypeV2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to V3.
        /// </summary>
        public static string LeadTypeV3 {
            get {
                return ResourceManager.GetString("LeadTypeV3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to V4.
        /// </summary>
        public static string LeadTypeV4 {
            get {
                return ResourceManager.GetString("LeadTypeV4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to V4R.
        /// </summary>
        public static string LeadTypeV4R {
            get {
                return ResourceManager.GetString("LeadTypeV4R", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to V5.
        /// </summary>
        public static string LeadTypeV5 {
            get {
                return ResourceManager.GetString("LeadTypeV5", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to V5R.
        /// </summary>
        public static string LeadTypeV5R {
            get {
                return ResourceManager.GetString("LeadTypeV5R", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to V6.
        /// </summary>
        public static string LeadTypeV6 {
            get {
                return ResourceManager.GetString("LeadTypeV6", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to V6R.
        /// </summary>
        public static string LeadTypeV6R {
            get {
                return ResourceManager.GetString("LeadTypeV6R", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to V7.
        /// </summary>
        public static string LeadTypeV7 {
            get {
                return ResourceManager.GetString("LeadTypeV7", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to V8.
        /// </summary>
        public static string LeadTypeV8 {
            get {
                return ResourceManager.GetString("LeadTypeV8", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to V9.
        /// </summary>
        public static string LeadTypeV9 {
            get {
                return ResourceManager.GetString("LeadTypeV9", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to License not valid..
        /// </summary>
        public static string LicenseNotValid {
            get {
                return ResourceManager.GetString("LicenseNotValid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Log file to be cleared is empty.
        ///Skipping Clearing Operation..
        /// </summary>
        public static string LogFileEmpty {
            get {
                return ResourceManager.GetString("LogFileEmpty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Debug.
        /// </summary>
        public static string LogLevelDebug {
            get {
                return ResourceManager.GetString("LogLevelDebug", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error.
        /// </summary>
        public static string LogLevelError {
            get {
                return ResourceManager.GetString("LogLevelError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Info.
        /// </summary>
        public static string LogLevelInfo {
            get {
                return ResourceManager.GetString("LogLevelInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Low.
        /// </summary>
        public static string Low {
            get {
                return ResourceManager.GetString("Low", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to 25.
        /// </summary>
        public static string MailPort {
            get {
                return ResourceManager.GetString("MailPort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to smtp.gmail.com.
        /// </summary>
        public static string MailServer {
            get {
                return ResourceManager.GetString("MailServer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to e-Series transmission.
        /// </summary>
        public static string MailSubject {
            get {
                return ResourceManager.GetString("MailSubject", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to e-Series incident file attached..
        /// </summary>
        public static string MailText {
            get {
                return ResourceManager.GetString("MailText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to recipient@address.com.
        /// </summary>
        public static string MailTo {
            get {
                return ResourceManager.GetString("MailTo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to sender@gmail.com.
        /// </summary>
        public static string MailUser {
            get {
                return ResourceManager.GetString("MailUser", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to &lt;password&gt;.
        /// </summary>
        public static string MailUserPassword {
            get {
                return ResourceManager.GetString("MailUserPassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Manual.
        /// </summary>
        public static string Manual {
            get {
                return ResourceManager.GetString("Manual", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No destination has been specified..
        /// </summary>
        public static string MessageBoxNoDestination {
            get {
                return ResourceManager.GetString("MessageBoxNoDestination", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No destination specified. Set the destination in the Transmit Settings dialog..
        /// </summary>
        public static string MessageBoxSetDestination {
            get {
                return ResourceManager.GetString("MessageBoxSetDestination", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Message text is required!.
        /// </summary>
        public static string MessageTextRequired {
            get {
                return ResourceManager.GetString("MessageTextRequired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A device RESET has occurred during the check. A device RESET clears all parameters currently being monitored. At this time, the result of the settings check cannot be saved..
        /// </summary>
        public static string MiscCheckInfoResetOccurredDuringCheck {
            get {
                return ResourceManager.GetString("MiscCheckInfoResetOccurredDuringCheck", resourceCulture);
            }
        }
        
        public static string FIBluetoothDeviceUUID {
            get {
                return ResourceManager.GetString("FIBluetoothDeviceUUID", resourceCulture);
            }
        }
        
        public static string FileNotSupported {
            get {
                return ResourceManager.GetString("FileNotSupported", resourceCulture);
            }
        }
        
        public static string FilePath {
            get {
                return ResourceManager.GetString("FilePath", resourceCulture);
            }
        }
    }
}
