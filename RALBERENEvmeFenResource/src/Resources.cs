/*
 * Serves localized text as static read-only string properties on Resources, covering audio
 * prompts, battery, cable and component status labels, Bluetooth and transfer messages, and CPR
 * captions and report texts. Each getter makes one call to GetString on the class's
 * ResourceManager with resourceCulture and returns whatever that call gives back, unchanged. All
 * getters except CPRBluetoothDeviceUUID name their entry through ResourceKeys.aj with a fixed
 * integer, while that last one passes its name as a literal string. The getters keep no state of
 * their own, so they can be read in any order and from any caller.
 */
namespace RALBEREN.EvmeFen.Resource {
    public partial class Resources {
        
        /// <summary>
        /// Every property in this class follows one pattern. It passes the result of
        /// ResourceKeys.aj for a fixed number to ResourceManager.GetString as the resource name,
        /// together with resourceCulture. The number alone decides which entry is read, so each
        /// property must keep its own number. Copying or swapping a number makes the property
        /// silently return another entry's text without any compile error.
        /// </summary>
        public static string AudioPromptSendingData {
            // If the ResourceManager cannot find resources even for the neutral culture, GetString
            // throws MissingManifestResourceException instead of returning null. A missing or
            // misnamed resource set therefore surfaces at the first read of any property here, not
            // at startup.
            get {
                // The lookup runs on every read and nothing is cached here. Text therefore follows
                // any later change to resourceCulture or to the thread's UI culture. GetString
                // falls back through parent cultures to the neutral resources and returns null,
                // not an empty string, when no level has the entry. Callers that concatenate or
                // format the value should expect null.
                return ResourceManager.GetString(ResourceKeys.aj(1473829105), resourceCulture);
            }
        }
        
        /// <summary>
        /// AudioPromptSendingData and this property are chosen between by the caller, and nothing
        /// here links the two. Another outcome would need its own property and its own entry rather
        /// than an edit to either getter.
        /// </summary>
        public static string AudioPromptSendingFailed {
            get {
                // The numbers do not rise in the same order as the property names. Compare this
                // one with the previous property. A new entry cannot take its number from its
                // alphabetical neighbours and needs its own matching key.
                return ResourceManager.GetString(ResourceKeys.aj(1473829142), resourceCulture);
            }
        }
        
        /// <summary>
        /// 1473829173 is used by this getter and by no other in this class. Reusing it on another
        /// getter would make both read this one entry.
        /// </summary>
        public static string AudioPromptSeven {
            get {
                // Spoken numbers such as this one, Six, Ten, Three and Two each have their own
                // entry. A language can then word each number independently, instead of the text
                // being built from digits.
                return ResourceManager.GetString(ResourceKeys.aj(1473829173), resourceCulture);
            }
        }
        
        public static string AudioPromptShockAdvised {
            get {
                // AudioPromptShockAdvised and AudioPromptShockDelivered use separate numbers. The
                // two prompts can be translated differently and must not share an entry.
                return ResourceManager.GetString(ResourceKeys.aj(1473829212), resourceCulture);
            }
        }
        
        /// <summary>
        /// ShockDelivered reads 1473829186 and ShockAdvised, listed above it, reads 1473829212, so
        /// the lower number belongs to the later name. Sorting the getters by name must move each
        /// number together with its getter.
        /// </summary>
        public static string AudioPromptShockDelivered {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473829186), resourceCulture);
            }
        }
        
        /// <summary>
        /// 1473829218 here and 1473829212 on AudioPromptShockAdvised differ only in the last digit.
        /// A one-keystroke slip while editing either number still compiles and quietly reads the
        /// other prompt, so compare that digit on both getters after any edit.
        /// </summary>
        public static string AudioPromptShocks {
            get {
                // AudioPromptShocks and AudioPromptShocksDelivered are separate entries. Changing
                // the text of one does not change the other.
                return ResourceManager.GetString(ResourceKeys.aj(1473829218), resourceCulture);
            }
        }
        
        /// <summary>
        /// AudioPromptShockDelivered and AudioPromptShocksDelivered differ by one letter in their
        /// names and read 1473829186 and 1473829258. Picking the wrong one through name completion
        /// raises no error, and nothing here chooses between them by count, so that choice stays
        /// with the caller.
        /// </summary>
        public static string AudioPromptShocksDelivered {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473829258), resourceCulture);
            }
        }
        
        /// <summary>
        /// This prompt has its own entry apart from AudioPromptThree at 1473829593. Whatever it
        /// says about the count comes only from this entry, so editing AudioPromptThree does not
        /// change it, and the reverse holds too.
        /// </summary>
        public static string AudioPromptShockWillBeDeliveredInThree {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473829291), resourceCulture);
            }
        }
        
        /// <summary>
        /// Each number prompt returns one complete string. A caller that joins several prompts must
        /// add its own separators, because nothing here trims or pads the text.
        /// </summary>
        public static string AudioPromptSix {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473829368), resourceCulture);
            }
        }
        
        /// <summary>
        /// If the stored text is used as a composite format and this getter returns null,
        /// string.Format throws ArgumentNullException. A missing entry therefore stops the
        /// formatting call instead of producing an empty prompt.
        /// </summary>
        public static string AudioPromptSprintf {
            get {
                // This is read like every other entry and the returned text is not processed here.
                // Any placeholders in the stored text are left for the caller to fill.
                return ResourceManager.GetString(ResourceKeys.aj(1473829349), resourceCulture);
            }
        }
        
        /// <summary>
        /// AudioPromptStartCompressions and AudioPromptStartCpr are two entries. Code that reads
        /// one does not pick up edits made to the other in any resource set.
        /// </summary>
        public static string AudioPromptStartCompressions {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473829390), resourceCulture);
            }
        }
        
        public static string AudioPromptStartCpr {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473829417), resourceCulture);
            }
        }
        
        public static string AudioPromptStayCalm {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473829459), resourceCulture);
            }
        }
        
        /// <summary>
        /// AudioPromptStartCpr reads 1473829417 and AudioPromptStopCpr reads 1473829493. These
        /// opposite instructions are kept apart only by these two numbers, so swapping them would
        /// return the start text where the stop text is asked for, with no build error.
        /// </summary>
        public static string AudioPromptStopCpr {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473829493), resourceCulture);
            }
        }
        
        /// <summary>
        /// The long name belongs only to the property, and the text comes from entry 1473829534,
        /// which each culture may word differently. Renaming the property does not touch the
        /// resource data, and editing the text there does not require renaming this getter.
        /// </summary>
        public static string AudioPromptTearPurpleSensorFromGreenPad {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473829534), resourceCulture);
            }
        }
        
        /// <summary>
        /// 1473829548 here, 1473829568 on AudioPromptTouchRedButtonIfThisIsAnEmergency and
        /// 1473829593 on AudioPromptThree rise in that order, but the getters are listed as Ten,
        /// Three, Touch. Ordering by name and ordering by number give different sequences.
        /// </summary>
        public static string AudioPromptTen {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473829548), resourceCulture);
            }
        }
        
        public static string AudioPromptThree {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473829593), resourceCulture);
            }
        }
        
        public static string AudioPromptTouchRedButtonIfThisIsAnEmergency {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473829568), resourceCulture);
            }
        }
        
        /// <summary>
        /// This prompt reads 1473829651, far from battery labels such as BatteryStatesLow at
        /// 1473832648. Entries are not grouped by topic into number ranges, so the number of a new
        /// battery text cannot be taken from this neighbourhood.
        /// </summary>
        public static string AudioPromptTrainingBatteryDetected {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473829651), resourceCulture);
            }
        }
        
        public static string AudioPromptTreatmentAdvised {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473829668), resourceCulture);
            }
        }
        
        /// <summary>
        /// TreatmentAdvised at 1473829668 and TreatmentDelivered at 1473829702 mirror ShockAdvised
        /// and ShockDelivered but are separate entries. A caller that switches between shock and
        /// treatment wording must read the matching pair.
        /// </summary>
        public static string AudioPromptTreatmentDelivered {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473829702), resourceCulture);
            }
        }
        
        public static string AudioPromptTwo {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473829730), resourceCulture);
            }
        }
        
        public static string AudioPromptUnitFailed {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473829775), resourceCulture);
            }
        }
        
        /// <summary>
        /// AudioPromptUnitOk reads 1473829811 and AudioPromptUnitFailed reads 1473829775. The
        /// getters take no result value and inspect no state, so the caller alone decides which of
        /// the two is spoken or shown.
        /// </summary>
        public static string AudioPromptUnitOk {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473829811), resourceCulture);
            }
        }
        
        public static string AudioPromptUnitPoweringOff {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473829851), resourceCulture);
            }
        }
        
        /// <summary>
        /// AudioPromptUnknown is one of several separate unknown entries, along with
        /// CableTypeUnknown, BatteryStatusLabelUnknown, ComponentStatusUnknown and
        /// ComponentUnknown. When one of them serves as a fallback label, it can itself come back
        /// null, so a fallback chain still needs a final null check.
        /// </summary>
        public static string AudioPromptUnknown {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473829876), resourceCulture);
            }
        }
        
        public static string AudioPromptUsbDeviceConnected {
            get {
                // The numbers step up sharply here compared with the properties above. The gap has
                // no effect on the lookup, because only the exact number used matters.
                return ResourceManager.GetString(ResourceKeys.aj(1473831965), resourceCulture);
            }
        }
        
        public static string AudioPromptUsbNotRecognized {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473831993), resourceCulture);
            }
        }
        
        public static string AudioPromptWifiConnectionEstablished {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473832027), resourceCulture);
            }
        }
        
        public static string AutomatedMessageDoNotManuallyDelete {
            get {
                // The text is looked up per culture like any user-facing string, so its wording
                // can differ between languages. Code that later matches on this text must use the
                // same culture it was written with.
                return ResourceManager.GetString(ResourceKeys.aj(1473832046), resourceCulture);
            }
        }
        
        /// <summary>
        /// Automatic at 1473832064 and CprPeriodsModeAutomatic at 1473835439 are separate entries.
        /// A culture can translate the plain word and the CPR period mode differently, so replacing
        /// one property with the other changes the text source and not just the name.
        /// </summary>
        public static string Automatic {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473832064), resourceCulture);
            }
        }
        
        public static string AutoRelayOff {
            get {
                // AutoRelayOff and AutoRelayOn have numbers close together but not in name order.
                // Each must stay with its own property so the on and off labels are not swapped.
                return ResourceManager.GetString(ResourceKeys.aj(1473832112), resourceCulture);
            }
        }
        
        public static string AutoRelayOn {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473832099), resourceCulture);
            }
        }
        
        public static string BadClientCAFile {
            get {
                // The Bad...File and Bad...Path properties each have a distinct entry. A message
                // for one file kind therefore cannot name another kind by mistake, as long as the
                // numbers stay paired.
                return ResourceManager.GetString(ResourceKeys.aj(1473832141), resourceCulture);
            }
        }
        
        /// <summary>
        /// BadDH1024File reads 1473832187 and BadDH512File reads 1473832167, so the smaller number
        /// goes with the name listed second. None of the Bad... getters checks a file or a path;
        /// each only returns its message text.
        /// </summary>
        public static string BadDH1024File {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473832187), resourceCulture);
            }
        }
        
        public static string BadDH512File {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473832167), resourceCulture);
            }
        }
        
        /// <summary>
        /// When a caller puts this text into an exception message, the text is fixed in the culture
        /// current at the moment of this read. Logging or showing the message later under another
        /// culture does not translate it again.
        /// </summary>
        public static string BadEncryptionSeedFile {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473832210), resourceCulture);
            }
        }
        
        public static string BadFilePath {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473832246), resourceCulture);
            }
        }
        
        /// <summary>
        /// Sorted by number, this part of the group runs BadLogPath (1473832224), BadFilePath
        /// (1473832246), BadServerCAFile (1473832273), BadTempPath (1473832294), BadServerKeyFile
        /// (1473832319). That order matches neither the listing here nor alphabetical order.
        /// </summary>
        public static string BadLogPath {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473832224), resourceCulture);
            }
        }
        
        public static string BadServerCAFile {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473832273), resourceCulture);
            }
        }
        
        public static string BadServerKeyFile {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473832319), resourceCulture);
            }
        }
        
        public static string BadTempPath {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473832294), resourceCulture);
            }
        }
        
        public static string Base {
            get {
                // Base and Battery sit next to each other with neighbouring numbers. Exchanging
                // the two numbers would swap the labels without any error.
                return ResourceManager.GetString(ResourceKeys.aj(1473832336), resourceCulture);
            }
        }
        
        public static string Battery {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473832331), resourceCulture);
            }
        }
        
        public static string BatteryCommErrorAlarm {
            get {
                // The battery alarm and warning texts each have their own entry and are read
                // separately. A culture lacking one of them falls back only for that one.
                return ResourceManager.GetString(ResourceKeys.aj(1473832377), resourceCulture);
            }
        }
        
        /// <summary>
        /// BatteryHighVoltageWarning at 1473832413 and ChargerHighVoltageWarning at 1473834136 have
        /// parallel names but separate entries. Reading the wrong one shows the other component's
        /// warning without any error.
        /// </summary>
        public static string BatteryHighVoltageWarning {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473832413), resourceCulture);
            }
        }
        
        public static string BatteryLowVoltageShutdown {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473832445), resourceCulture);
            }
        }
        
        /// <summary>
        /// The shutdown text at 1473832445 and the warning text at 1473832477 are kept apart, so
        /// this getter can never yield the more severe message. A caller escalating from warning to
        /// shutdown must switch properties.
        /// </summary>
        public static string BatteryLowVoltageWarning {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473832477), resourceCulture);
            }
        }
        
        /// <summary>
        /// BatteryNotInstalled, BatteryStatesNotInstalled and BatteryStatusLabelNotInstalled read
        /// 1473832508, 1473832695 and 1473832896. An edit to any one of these three texts leaves
        /// the other two as they were.
        /// </summary>
        public static string BatteryNotInstalled {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473832508), resourceCulture);
            }
        }
        
        /// <summary>
        /// 1473832486 falls between BatteryLowVoltageWarning at 1473832477 and BatteryNotInstalled
        /// at 1473832508, yet this getter is listed after both. The numbers interleave the Battery
        /// getters instead of following them.
        /// </summary>
        public static string BatteryRemainingCapacityShutdown {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473832486), resourceCulture);
            }
        }
        
        public static string BatteryRemainingCapacityWarning {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473832573), resourceCulture);
            }
        }
        
        /// <summary>
        /// BatteryReplaceFlag at 1473832603 and BatteryStatesFail at 1473832608 are 5 apart and
        /// share every digit but the last. A mistyped final digit on either reads its neighbour, so
        /// check the two together.
        /// </summary>
        public static string BatteryReplaceFlag {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473832603), resourceCulture);
            }
        }
        
        public static string BatteryStatesCharging {
            get {
                // BatteryStates..., BatteryStatusLabel... and BatteryStatus... cover similar
                // states through distinct numbers. For example, the "low" state appears as
                // BatteryStatesLow, BatteryStatusLabelLow and BatteryStatusLowBattery. Translating
                // one does not change the others.
                return ResourceManager.GetString(ResourceKeys.aj(1473832636), resourceCulture);
            }
        }
        
        public static string BatteryStatesFail {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473832608), resourceCulture);
            }
        }
        
        public static string BatteryStatesLow {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473832648), resourceCulture);
            }
        }
        
        public static string BatteryStatesNotInstalled {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473832695), resourceCulture);
            }
        }
        
        public static string BatteryStatesOK {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473832727), resourceCulture);
            }
        }
        
        /// <summary>
        /// BatteryStatusCalibrationRequired at 1473832765 and ComponentStatusCalibrationRequired at
        /// 1473834918 are different entries, so battery and component calibration notices can be
        /// worded differently in the same culture.
        /// </summary>
        public static string BatteryStatusCalibrationRequired {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473832765), resourceCulture);
            }
        }
        
        public static string BatteryStatusCommunicationFailure {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473832788), resourceCulture);
            }
        }
        
        public static string BatteryStatusFault {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473832812), resourceCulture);
            }
        }
        
        /// <summary>
        /// BatteryStatusIn at 1473832853 and BatteryStatusNotIn at 1473830982 are 1871 apart. The
        /// negative form is not built from the positive one, so a culture needs both entries, or
        /// either one falls back or reads as null on its own.
        /// </summary>
        public static string BatteryStatusIn {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473832853), resourceCulture);
            }
        }
        
        public static string BatteryStatusLabelCharging {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473832835), resourceCulture);
            }
        }
        
        public static string BatteryStatusLabelLow {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473832924), resourceCulture);
            }
        }
        
        public static string BatteryStatusLabelNotInstalled {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473832896), resourceCulture);
            }
        }
        
        /// <summary>
        /// The numbers fall here from 1473832924 on BatteryStatusLabelLow to 1473830941, a drop of
        /// 1983, while the names continue in order. The remaining BatteryStatus getters stay in
        /// this lower range.
        /// </summary>
        public static string BatteryStatusLabelOk {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473830941), resourceCulture);
            }
        }
        
        public static string BatteryStatusLabelUnknown {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473830912), resourceCulture);
            }
        }
        
        /// <summary>
        /// 1473830944 is only 3 above BatteryStatusLabelOk at 1473830941. The ok label and the
        /// low-battery text are one mistyped digit apart.
        /// </summary>
        public static string BatteryStatusLowBattery {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473830944), resourceCulture);
            }
        }
        
        public static string BatteryStatusNotIn {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473830982), resourceCulture);
            }
        }
        
        /// <summary>
        /// BatteryStatusSelfTestFailure, ComponentStatusSelfTestFailed and
        /// ComponentStatusSelfTestFailure are three entries. A battery failure and a component
        /// failure can therefore read differently in the same culture.
        /// </summary>
        public static string BatteryStatusSelfTestFailure {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473831023), resourceCulture);
            }
        }
        
        public static string BeginCreatingCases {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473831050), resourceCulture);
            }
        }
        
        /// <summary>
        /// Nothing here pairs a Begin... text with its Complete... counterpart, such as
        /// CompleteEmailTransfer. A caller that reports both the start and the end of an operation
        /// reads two properties.
        /// </summary>
        public static string BeginDataUpload {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473831091), resourceCulture);
            }
        }
        
        public static string BeginMoveDataOperation {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473831129), resourceCulture);
            }
        }
        
        public static string BeginTransferFromEmailAccountXAtY {
            get {
                // The name suggests the stored text carries values to be inserted, but this
                // property returns it unchanged. Filling those values is up to the caller.
                return ResourceManager.GetString(ResourceKeys.aj(1473831166), resourceCulture);
            }
        }
        
        /// <summary>
        /// The beginning text reads 1473831190 and CompleteTransferFromSourceDirectory reads
        /// 1473834417. The two halves of this pair live far apart by number and are edited
        /// independently.
        /// </summary>
        public static string BeginTransferFromSourceDirectory {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473831190), resourceCulture);
            }
        }
        
        public static string BlankCard {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473831213), resourceCulture);
            }
        }
        
        public static string Bluetooth {
            get {
                // Bluetooth is a single label, separate from the longer Bluetooth messages that
                // follow. Each message has its own number and falls back on its own.
                return ResourceManager.GetString(ResourceKeys.aj(1473831261), resourceCulture);
            }
        }
        
        public static string BluetoothConnectError {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473831245), resourceCulture);
            }
        }
        
        public static string BluetoothCreateSerialPortXYZ {
            get {
                // Like the other properties whose names end in X, XY or XYZ, this returns the raw
                // stored text. If that text holds format items, a caller passing fewer arguments
                // than it contains gets a FormatException from string.Format.
                return ResourceManager.GetString(ResourceKeys.aj(1473831281), resourceCulture);
            }
        }
        
        /// <summary>
        /// A translated text may place its format items in a different order than the neutral text.
        /// string.Format fills them by index, not by their position in the sentence, so callers
        /// pass arguments in index order whatever the culture.
        /// </summary>
        public static string BluetoothDeviceDiscoveryXY {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473831308), resourceCulture);
            }
        }
        
        public static string BluetoothDiscoveryFailed {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473831341), resourceCulture);
            }
        }
        
        public static string BluetoothGetFirstDevice {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473831372), resourceCulture);
            }
        }
        
        public static string BluetoothGetNextDevice {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473831410), resourceCulture);
            }
        }
        
        public static string BluetoothPairDevice {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473831447), resourceCulture);
            }
        }
        
        public static string BluetoothPairingError {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473831481), resourceCulture);
            }
        }
        
        public static string BluetoothPortCreationError {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473831517), resourceCulture);
            }
        }
        
        /// <summary>
        /// Literal braces in a stored format text must be doubled as {{ and }}. A single stray
        /// brace in one culture's entry makes string.Format throw FormatException only for users of
        /// that culture.
        /// </summary>
        public static string BluetoothRemovePortForX {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473831550), resourceCulture);
            }
        }
        
        public static string BluetoothServiceName {
            get {
                // This value is read through the culture like the others. A service name used
                // outside the interface can therefore differ between languages unless every
                // culture stores the same text.
                return ResourceManager.GetString(ResourceKeys.aj(1473831580), resourceCulture);
            }
        }
        
        /// <summary>
        /// 1473831559 is 9 above BluetoothRemovePortForX at 1473831550 and 21 below
        /// BluetoothServiceName at 1473831580, both of which are listed before it. A new Bluetooth
        /// entry cannot be numbered by counting up from its listed neighbours.
        /// </summary>
        public static string BluetoothTransferAttempt {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473831559), resourceCulture);
            }
        }
        
        public static string BluetoothTransferError {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473831590), resourceCulture);
            }
        }
        
        public static string BluetoothTransferSuccess {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473831627), resourceCulture);
            }
        }
        
        /// <summary>
        /// Without an IFormatProvider, string.Format writes numbers and dates in the thread's
        /// current culture. That can differ from resourceCulture when it is set, so the sentence
        /// and the values inside it may follow two different cultures.
        /// </summary>
        public static string BluetoothTransferWithXonYatZ {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473831658), resourceCulture);
            }
        }
        
        public static string BluetoothUnavailable {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473831685), resourceCulture);
            }
        }
        
        /// <summary>
        /// If an argument list meant for BluetoothUnpairFromX is used with this text, or the
        /// reverse, string.Format ignores any extra arguments. It throws FormatException only when
        /// a format item's index has no matching argument.
        /// </summary>
        public static string BluetoothUnpairDeviceXY {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473831720), resourceCulture);
            }
        }
        
        public static string BluetoothUnpairFromX {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473831758), resourceCulture);
            }
        }
        
        public static string BreathTypeExpiratory {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473831793), resourceCulture);
            }
        }
        
        public static string BreathTypeInspiratory {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473831828), resourceCulture);
            }
        }
        
        /// <summary>
        /// The three breath type getters, Expiratory at 1473831793, Inspiratory at 1473831828 and
        /// Search at 1473831864, happen to rise in both name and number order. That stops at the
        /// next getter: ButtonX at 1473831847 is lower than Search.
        /// </summary>
        public static string BreathTypeSearch {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473831864), resourceCulture);
            }
        }
        
        public static string ButtonX {
            get {
                // The value is returned as stored and any insertion is done by the caller.
                return ResourceManager.GetString(ResourceKeys.aj(1473831847), resourceCulture);
            }
        }
        
        /// <summary>
        /// CableTypeDefib reads 1473831893 and CableTypeEcg reads 1473831874. None of these getters
        /// takes a cable type value, so mapping a type to its label is left to callers.
        /// </summary>
        public static string CableTypeDefib {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473831893), resourceCulture);
            }
        }
        
        public static string CableTypeEcg {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473831874), resourceCulture);
            }
        }
        
        public static string CableTypeUnknown {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473831917), resourceCulture);
            }
        }
        
        public static string CableUnplugged {
            get {
                // The numbers jump again here. That has no meaning for the lookup, but it means
                // the numbers cannot be predicted from position in this file.
                return ResourceManager.GetString(ResourceKeys.aj(1473834004), resourceCulture);
            }
        }
        
        public static string CardEraseCompletedPleaseRemoveCard {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473833985), resourceCulture);
            }
        }
        
        public static string CardReader {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473834074), resourceCulture);
            }
        }
        
        public static string CaseId {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473834059), resourceCulture);
            }
        }
        
        public static string ChargerCurrentHighWarning {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473834104), resourceCulture);
            }
        }
        
        public static string ChargerHighVoltageWarning {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473834136), resourceCulture);
            }
        }
        
        public static string ChargerLowVoltageWarning {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473834168), resourceCulture);
            }
        }
        
        /// <summary>
        /// Charging at 1473834207, BatteryStatesCharging at 1473832636 and
        /// BatteryStatusLabelCharging at 1473832835 are three entries. A culture that translates
        /// only one of them shows the other two from a parent culture or as null.
        /// </summary>
        public static string Charging {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473834207), resourceCulture);
            }
        }
        
        public static string ChecksumTestFailed {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473834190), resourceCulture);
            }
        }
        
        public static string Cleared {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473834231), resourceCulture);
            }
        }
        
        public static string CloseChecksumFailed {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473834213), resourceCulture);
            }
        }
        
        public static string Co2UnitsKpa {
            get {
                // The three CO2 unit labels are separate entries. Each culture can write its own
                // unit text, and a missing unit falls back by itself.
                return ResourceManager.GetString(ResourceKeys.aj(1473834255), resourceCulture);
            }
        }
        
        public static string Co2UnitsMmhg {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473834297), resourceCulture);
            }
        }
        
        public static string Co2UnitsPercent {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473834276), resourceCulture);
            }
        }
        
        public static string CompactFlash {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473834322), resourceCulture);
            }
        }
        
        public static string CompleteCopyFilesTo {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473834365), resourceCulture);
            }
        }
        
        /// <summary>
        /// CompleteEmailTo and CompleteEmailTransfer are separate entries. Reading one where the
        /// other is meant still returns valid text, so that mistake appears only in what the user
        /// sees.
        /// </summary>
        public static string CompleteEmailTo {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473834343), resourceCulture);
            }
        }
        
        public static string CompleteEmailTransfer {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473834381), resourceCulture);
            }
        }
        
        public static string CompleteTransferFromSourceDirectory {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473834417), resourceCulture);
            }
        }
        
        /// <summary>
        /// Any alignment or width in format items such as {0,5} lives in each culture's stored
        /// text. Column layout built from this text can therefore differ between languages.
        /// </summary>
        public static string CompleteValuesXY {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473834443), resourceCulture);
            }
        }
        
        public static string ComponentCo2 {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473834482), resourceCulture);
            }
        }
        
        public static string ComponentIbp {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473834525), resourceCulture);
            }
        }
        
        public static string ComponentIbp1 {
            get {
                // ComponentIbp, ComponentIbp1, ComponentIbp2 and ComponentIbp3 all have distinct
                // numbers that are not in channel order. Keep each channel's number with its
                // property, or channel labels will be shown under the wrong name.
                return ResourceManager.GetString(ResourceKeys.aj(1473834504), resourceCulture);
            }
        }
        
        public static string ComponentIbp2 {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473834548), resourceCulture);
            }
        }
        
        public static string ComponentIbp3 {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473834528), resourceCulture);
            }
        }
        
        public static string ComponentImpedanceRespiration {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473834572), resourceCulture);
            }
        }
        
        public static string ComponentNibp {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473834600), resourceCulture);
            }
        }
        
        /// <summary>
        /// ComponentSpCo at 1473834644 sits above ComponentSpHb at 1473834624 and below
        /// ComponentSpMet at 1473834668. Each label is tied to its getter only by that number, and
        /// no check confirms that the text suits the name.
        /// </summary>
        public static string ComponentSpCo {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473834644), resourceCulture);
            }
        }
        
        public static string ComponentSpHb {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473834624), resourceCulture);
            }
        }
        
        public static string ComponentSpMet {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473834668), resourceCulture);
            }
        }
        
        public static string ComponentSpo2 {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473834713), resourceCulture);
            }
        }
        
        /// <summary>
        /// Abbreviated names like this one are used as they stand. The text shown comes wholly from
        /// the entry and need not match the abbreviation.
        /// </summary>
        public static string ComponentStatusBarometricPressRng {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473834693), resourceCulture);
            }
        }
        
        /// <summary>
        /// The ComponentStatus getters take no status value. Turning a status code into text
        /// requires a mapping in calling code, and that mapping must name the right property for
        /// each code.
        /// </summary>
        public static string ComponentStatusCableFailure {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473834781), resourceCulture);
            }
        }
        
        public static string ComponentStatusCableLifeExpired {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473834815), resourceCulture);
            }
        }
        
        public static string ComponentStatusCalibrating {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473834837), resourceCulture);
            }
        }
        
        public static string ComponentStatusCalibrationFailed {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473834870), resourceCulture);
            }
        }
        
        public static string ComponentStatusCalibrationReminder {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473834893), resourceCulture);
            }
        }
        
        public static string ComponentStatusCalibrationRequired {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473834918), resourceCulture);
            }
        }
        
        public static string ComponentStatusCalibrationSuccessful {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473835007), resourceCulture);
            }
        }
        
        /// <summary>
        /// The numbers drop again here, from 1473835007 on ComponentStatusCalibrationSuccessful to
        /// 1473832978, a fall of 2029. The CheckCalibration pair continues in the lower range.
        /// </summary>
        public static string ComponentStatusCheckCalibrationFailed {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473832978), resourceCulture);
            }
        }
        
        public static string ComponentStatusCheckCalibrationSuccessful {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473832998), resourceCulture);
            }
        }
        
        public static string ComponentStatusCheckFlow {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473833078), resourceCulture);
            }
        }
        
        public static string ComponentStatusCheckProbe {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473833109), resourceCulture);
            }
        }
        
        public static string ComponentStatusCircuitFailure {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473833141), resourceCulture);
            }
        }
        
        public static string ComponentStatusCommunicationsFailure {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473833169), resourceCulture);
            }
        }
        
        public static string ComponentStatusConnected {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473833188), resourceCulture);
            }
        }
        
        /// <summary>
        /// ComponentStatusDiagnosticCode and ComponentStatusServiceCode return label text only. Any
        /// code value shown beside them has to come from the caller.
        /// </summary>
        public static string ComponentStatusDiagnosticCode {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473833227), resourceCulture);
            }
        }
        
        public static string ComponentStatusDisconnected {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473833255), resourceCulture);
            }
        }
        
        /// <summary>
        /// ComponentStatusFailure at 1473833281 and ComponentStatusFault at 1473833318 are separate
        /// entries, as are ComponentStatusLeadFault and ComponentStatusNoLeadFault. A status
        /// mapping that mixes them up can show two different words for what the caller treats as
        /// one state.
        /// </summary>
        public static string ComponentStatusFailure {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473833281), resourceCulture);
            }
        }
        
        public static string ComponentStatusFault {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473833318), resourceCulture);
            }
        }
        
        public static string ComponentStatusGasInputOcclusion {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473833353), resourceCulture);
            }
        }
        
        public static string ComponentStatusImpedanceNotCalibrated {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473833376), resourceCulture);
            }
        }
        
        /// <summary>
        /// ComponentStatusImpedanceShort at 1473833460 and ComponentStatusShort at 1473836345 are
        /// different entries, so the general short text is never used for the impedance case.
        /// </summary>
        public static string ComponentStatusImpedanceShort {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473833460), resourceCulture);
            }
        }
        
        public static string ComponentStatusInFactoryMode {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473833488), resourceCulture);
            }
        }
        
        public static string ComponentStatusLeadChange {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473833523), resourceCulture);
            }
        }
        
        public static string ComponentStatusLeadFault {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473833555), resourceCulture);
            }
        }
        
        public static string ComponentStatusLicenseNotInstalled {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473833586), resourceCulture);
            }
        }
        
        public static string ComponentStatusLowPerfusion {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473833611), resourceCulture);
            }
        }
        
        public static string ComponentStatusMaintenanceReminder {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473833637), resourceCulture);
            }
        }
        
        public static string ComponentStatusMaintenanceRequired {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473833726), resourceCulture);
            }
        }
        
        /// <summary>
        /// ComponentStatusNoBreathNrTckt and ComponentStatusNoBreathRTckt differ by two letters in
        /// their names and read 1473833751 and 1473833779. Name completion can easily pick the
        /// wrong one, and both return valid text.
        /// </summary>
        public static string ComponentStatusNoBreathNrTckt {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473833751), resourceCulture);
            }
        }
        
        public static string ComponentStatusNoBreathRTckt {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473833779), resourceCulture);
            }
        }
        
        public static string ComponentStatusNoBreathTimeOut {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473833806), resourceCulture);
            }
        }
        
        public static string ComponentStatusNoFilter {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473833835), resourceCulture);
            }
        }
        
        public static string ComponentStatusNoLeadFault {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473833865), resourceCulture);
            }
        }
        
        public static string ComponentStatusNormal {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473833898), resourceCulture);
            }
        }
        
        public static string ComponentStatusNotConnected {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473833934), resourceCulture);
            }
        }
        
        public static string ComponentStatusNotSupportedBySensor {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473833960), resourceCulture);
            }
        }
        
        /// <summary>
        /// The numbers rise here from 1473833960 on ComponentStatusNotSupportedBySensor to
        /// 1473836034, a jump of 2074. ComponentStatusOff and ComponentStatusOn, at 1473836034 and
        /// 1473836075, are 41 apart.
        /// </summary>
        public static string ComponentStatusOff {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473836034), resourceCulture);
            }
        }
        
        public static string ComponentStatusOn {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473836075), resourceCulture);
            }
        }
        
        public static string ComponentStatusPurgingInProcess {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473836115), resourceCulture);
            }
        }
        
        /// <summary>
        /// ComponentStatusSelfTestFailed at 1473836137 and ComponentStatusSelfTestFailure at
        /// 1473836165 differ only in their name endings, and each returns its own entry. A culture
        /// has to supply both to translate both.
        /// </summary>
        public static string ComponentStatusSelfTestFailed {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473836137), resourceCulture);
            }
        }
        
        public static string ComponentStatusSelfTestFailure {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473836165), resourceCulture);
            }
        }
        
        public static string ComponentStatusSensorFailure {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473836194), resourceCulture);
            }
        }
        
        public static string ComponentStatusServiceCode {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473836285), resourceCulture);
            }
        }
        
        public static string ComponentStatusSfmInProgress {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473836318), resourceCulture);
            }
        }
        
        public static string ComponentStatusShort {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473836345), resourceCulture);
            }
        }
        
        /// <summary>
        /// ComponentStatusUnknown at 1473836380 is listed before ComponentStatusWrongSensor at
        /// 1473836353 yet has the higher number. ComponentTemperature follows at 1473836386, only 6
        /// above it.
        /// </summary>
        public static string ComponentStatusUnknown {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473836380), resourceCulture);
            }
        }
        
        public static string ComponentStatusWrongSensor {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473836353), resourceCulture);
            }
        }
        
        public static string ComponentTemperature {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473836386), resourceCulture);
            }
        }
        
        public static string ComponentTemperatureProbe1 {
            get {
                // Probe 1 and probe 2 are separate entries, so each probe's label can differ per
                // culture.
                return ResourceManager.GetString(ResourceKeys.aj(1473836421), resourceCulture);
            }
        }
        
        public static string ComponentTemperatureProbe2 {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473836454), resourceCulture);
            }
        }
        
        public static string ComponentUnknown {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473836487), resourceCulture);
            }
        }
        
        public static string CompressionTypeAutoPulse {
            get {
                // The compression type labels are independent entries. Adding a new type needs
                // both a new property and a new resource entry with its own number.
                return ResourceManager.GetString(ResourceKeys.aj(1473836526), resourceCulture);
            }
        }
        
        public static string CompressionTypeManual {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473836557), resourceCulture);
            }
        }
        
        public static string CompressionTypeNoCompression {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473836593), resourceCulture);
            }
        }
        
        public static string CompressionTypeResQPump {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473836620), resourceCulture);
            }
        }
        
        /// <summary>
        /// Reading an error text needs the ResourceManager to load like any other read. If it
        /// cannot, code that builds an error message from this getter raises a second exception of
        /// its own.
        /// </summary>
        public static string CompressStreamError {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473836658), resourceCulture);
            }
        }
        
        public static string ConfigurationNotFound {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473836692), resourceCulture);
            }
        }
        
        public static string ConfigureDataRetriever {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473836728), resourceCulture);
            }
        }
        
        public static string ConnectDefib {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473836765), resourceCulture);
            }
        }
        
        /// <summary>
        /// Connected at 1473836744 and ComponentStatusConnected at 1473833188 are separate entries,
        /// so a plain connection label and a component status can read differently in one culture.
        /// </summary>
        public static string Connected {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473836744), resourceCulture);
            }
        }
        
        public static string ConnectingXSeriesXatY {
            get {
                // ConnectingXSeriesXatY and ConnectToXSeriesXatY have close numbers that run in
                // the opposite order to the names. Check each pairing before editing either one.
                return ResourceManager.GetString(ResourceKeys.aj(1473836792), resourceCulture);
            }
        }
        
        public static string ConnectionRejected {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473836828), resourceCulture);
            }
        }
        
        public static string ConnectToXSeriesXatY {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473836805), resourceCulture);
            }
        }
        
        public static string CopyrightSolveRelSystems {
            get {
                // Even this fixed-looking text goes through the culture lookup, so a localized
                // resource file can override it.
                return ResourceManager.GetString(ResourceKeys.aj(1473836840), resourceCulture);
            }
        }
        
        public static string Cpr {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473836879), resourceCulture);
            }
        }
        
        /// <summary>
        /// CprDPadzOff at 1473836865 and CprDPadzOn at 1473836915 are 50 apart, with Cpr at
        /// 1473836879 between them. Cpr is listed first, but its number lies inside the pair.
        /// </summary>
        public static string CprDPadzOff {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473836865), resourceCulture);
            }
        }
        
        public static string CprDPadzOn {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473836915), resourceCulture);
            }
        }
        
        public static string CprMwpComplete {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473836956), resourceCulture);
            }
        }
        
        public static string CprOriginAutoPulsePowerOn {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473836937), resourceCulture);
            }
        }
        
        public static string CprOriginNone {
            get {
                // The CprOrigin labels use numbers that interleave with their neighbours. Each
                // label depends only on its own number.
                return ResourceManager.GetString(ResourceKeys.aj(1473836969), resourceCulture);
            }
        }
        
        public static string CprOriginPadsOn {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473837013), resourceCulture);
            }
        }
        
        public static string CprOriginPowerOn {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473836995), resourceCulture);
            }
        }
        
        public static string CprOriginUserEntered {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473837034), resourceCulture);
            }
        }
        
        /// <summary>
        /// From CprOriginUserEntered at 1473837034 the numbers fall to 1473835021 here, a drop of
        /// 2013. The CprPause getters continue in that lower range.
        /// </summary>
        public static string CprPause {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473835021), resourceCulture);
            }
        }
        
        public static string CprPauseCauseAdvancedAirwayPlacement {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473835068), resourceCulture);
            }
        }
        
        public static string CprPauseCauseAutoPulsePlacement {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473835095), resourceCulture);
            }
        }
        
        public static string CprPauseCauseMedicationAdministration {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473835117), resourceCulture);
            }
        }
        
        public static string CprPauseCauseMoveTransferPatient {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473835137), resourceCulture);
            }
        }
        
        public static string CprPauseCauseNone {
            get {
                // CprPauseCauseNone and CprPauseReasonNone are different entries. The same is true
                // of CprPauseCauseOther and CprPauseReasonOther, so the cause and reason lists can
                // be worded independently.
                return ResourceManager.GetString(ResourceKeys.aj(1473835224), resourceCulture);
            }
        }
        
        public static string CprPauseCauseOther {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473835200), resourceCulture);
            }
        }
        
        public static string CprPauseCauseRhythmAnalysisPulseCheck {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473835241), resourceCulture);
            }
        }
        
        /// <summary>
        /// CprPauseCauseSwitchCompressor at 1473835325 and CprPauseReasonOther at 1473835330 are 5
        /// apart. One belongs to the cause list and one to the reason list, so a digit slip moves
        /// text across lists.
        /// </summary>
        public static string CprPauseCauseSwitchCompressor {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473835325), resourceCulture);
            }
        }
        
        public static string CprPauseReasonNone {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473835353), resourceCulture);
            }
        }
        
        public static string CprPauseReasonOther {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473835330), resourceCulture);
            }
        }
        
        /// <summary>
        /// CprPauseReasonPostShock at 1473835364 precedes CprPauseReasonPreShock at 1473835402 in
        /// both name and number. Neither getter compares any times, so choosing post or pre is up
        /// to the caller.
        /// </summary>
        public static string CprPauseReasonPostShock {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473835364), resourceCulture);
            }
        }
        
        public static string CprPauseReasonPreShock {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473835402), resourceCulture);
            }
        }
        
        public static string CprPeriodsModeAutomatic {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473835439), resourceCulture);
            }
        }
        
        public static string CprPeriodsModeNone {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473835469), resourceCulture);
            }
        }
        
        public static string CprPeriodsModeUserEntered {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473835510), resourceCulture);
            }
        }
        
        /// <summary>
        /// CprQualityLegendShocks at 1473835542 is apart from AudioPromptShocks at 1473829218, so
        /// the report legend and the spoken word can be translated independently.
        /// </summary>
        public static string CprQualityLegendShocks {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473835542), resourceCulture);
            }
        }
        
        /// <summary>
        /// The report titles and legend texts are read one at a time. A report that reads them
        /// across a change of resourceCulture can mix languages on one page.
        /// </summary>
        public static string CprQualityReportCompressionQualityTitle {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473835579), resourceCulture);
            }
        }
        
        public static string CprQualityReportDefaultFontName {
            get {
                // The value is a font name read per culture. A culture can therefore choose a
                // different font for the report, and the result is null when no culture level has
                // the entry. Code building a font from it should handle a name that is not
                // installed and a null result.
                return ResourceManager.GetString(ResourceKeys.aj(1473835593), resourceCulture);
            }
        }
        
        public static string CprQualityReportDepthTitle {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473835623), resourceCulture);
            }
        }
        
        public static string CprQualityReportLegendCompressionDepth {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473835648), resourceCulture);
            }
        }
        
        public static string CprQualityReportLegendCompressionRate {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473835733), resourceCulture);
            }
        }
        
        public static string CprQualityReportLegendCprPeriods {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473835753), resourceCulture);
            }
        }
        
        public static string CprQualityReportLegendNoCompressions {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473835776), resourceCulture);
            }
        }
        
        public static string CprQualityReportLegendPauses {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473835867), resourceCulture);
            }
        }
        
        /// <summary>
        /// CprQualityReportLegendQualityInTarget at 1473835894 and the OutOfTarget entry at
        /// 1473835914 are 20 apart and label opposite results. Swapping the numbers would invert
        /// the legend without any error.
        /// </summary>
        public static string CprQualityReportLegendQualityInTarget {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473835894), resourceCulture);
            }
        }
        
        public static string CprQualityReportLegendQualityOutOfTarget {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473835914), resourceCulture);
            }
        }
        
        public static string CprQualityReportLegendRosc {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473835993), resourceCulture);
            }
        }
        
        public static string CprQualityReportLegendTargetZone {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473836026), resourceCulture);
            }
        }
        
        public static string CprQualityReportLegendTitle {
            get {
                // The numbers jump once more here. As elsewhere in this class, only the exact
                // pairing of number and property matters.
                return ResourceManager.GetString(ResourceKeys.aj(1473838097), resourceCulture);
            }
        }
        
        public static string CprQualityReportLegendUngraded {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473838131), resourceCulture);
            }
        }
        
        public static string CprQualityReportRateTitle {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473838152), resourceCulture);
            }
        }
        
        public static string CprQualityReportShockSummaryTitle {
            get {
                return ResourceManager.GetString(ResourceKeys.aj(1473838184), resourceCulture);
            }
        }
        
        public static string CprReviewStatusNone {
            get {
                // Changing this last entry works the same way as all the others. The property, its
                // number and the resource entry must stay paired.
                return ResourceManager.GetString(ResourceKeys.aj(1473838208), resourceCulture);
            }
        }
        
        /// <summary>
        /// Unlike every getter above, this one passes its entry name as a literal string instead of
        /// the result of ResourceKeys.aj. The entry must be stored under exactly this name, and
        /// renaming the property does not change the string.
        /// </summary>
        public static string CPRBluetoothDeviceUUID {
            // The value is still read through resourceCulture, so one culture's resource set could
            // hold a different identifier. Code that parses the result, for example with
            // Guid.Parse, gets ArgumentNullException when it is null and FormatException when it
            // is not a valid GUID.
            get {
                // By default ResourceManager matches names with case, so an entry stored with
                // different capitalization, such as CprBluetoothDeviceUUID, is not found unless
                // IgnoreCase is set to true on the manager.
                return ResourceManager.GetString("CPRBluetoothDeviceUUID", resourceCulture);
            }
        }
    }
}
