/*
 * Serves localized text for keys from D through the EventType entries as static string properties
 * on the partial Resources class. Each property passes one fixed literal key and the shared
 * resourceCulture to ResourceManager.GetString and returns the result unchanged. No property holds
 * state of its own. ResourceManager and resourceCulture are shared by every getter, so setting
 * resourceCulture changes what all of them return on their next read. There is no required call
 * order, and no property calls another. The literal key in each getter is the real contract with
 * the resource files.
 */
namespace RALBEREN.EvmeFen.Resource
{
    public partial class Resources
    {
        public static string DFBluetoothDeviceUUID
        {
            // Although named like an identifier, this value goes through the same culture lookup
            // as display text. A culture-specific resource set with its own entry for this key
            // changes what callers receive, and the getter checks neither its format nor its
            // length.
            get
            {
                return ResourceManager.GetString("DFBluetoothDeviceUUID", resourceCulture);
            }
        }

        public static string DateTimeFormat
        {
            // The text is returned as stored and is never validated here. If a caller passes it to
            // DateTime.ToString, a null result from a missing key makes that call use the general
            // format. A present entry decides the layout itself, so a translation can change the
            // date layout as well as the wording.
            get
            {
                return ResourceManager.GetString("DateTimeFormat", resourceCulture);
            }
        }

        /// <summary>
        /// The DefibTest entries from here through DefibTestSkipped are thirteen independent keys.
        /// Nothing here ranks them or maps a test outcome to one of them; the caller picks the
        /// property. Adding an outcome therefore needs both a new property and a new entry in each
        /// resource file.
        /// </summary>
        public static string DefibTestAborted
        {
            get
            {
                return ResourceManager.GetString("DefibTestAborted", resourceCulture);
            }
        }

        public static string DefibTestChargeFailedError
        {
            get
            {
                return ResourceManager.GetString("DefibTestChargeFailedError", resourceCulture);
            }
        }

        public static string DefibTestDefibStateError
        {
            get
            {
                return ResourceManager.GetString("DefibTestDefibStateError", resourceCulture);
            }
        }

        public static string DefibTestFailed
        {
            // This general entry is not assembled from the specific DefibTest error entries around
            // it. Each of them is read on its own, so editing one translation never changes the
            // text of another.
            get
            {
                return ResourceManager.GetString("DefibTestFailed", resourceCulture);
            }
        }

        public static string DefibTestGeneralDefibError
        {
            get
            {
                return ResourceManager.GetString("DefibTestGeneralDefibError", resourceCulture);
            }
        }

        public static string DefibTestInterrupted
        {
            get
            {
                return ResourceManager.GetString("DefibTestInterrupted", resourceCulture);
            }
        }

        public static string DefibTestPaddleFault
        {
            get
            {
                return ResourceManager.GetString("DefibTestPaddleFault", resourceCulture);
            }
        }

        public static string DefibTestPatienceImpedanceFault
        {
            get
            {
                return ResourceManager.GetString("DefibTestPatienceImpedanceFault", resourceCulture);
            }
        }

        public static string DefibTestPostError
        {
            get
            {
                return ResourceManager.GetString("DefibTestPostError", resourceCulture);
            }
        }

        public static string DefibTestPowerFault
        {
            get
            {
                return ResourceManager.GetString("DefibTestPowerFault", resourceCulture);
            }
        }

        public static string DefibTestResetOccurredWhileDefibChargingError
        {
            get
            {
                return ResourceManager.GetString("DefibTestResetOccurredWhileDefibChargingError", resourceCulture);
            }
        }

        public static string DefibTestShockDataPipeError
        {
            get
            {
                return ResourceManager.GetString("DefibTestShockDataPipeError", resourceCulture);
            }
        }

        public static string DefibTestSkipped
        {
            // Skipped and Aborted read different keys. A screen that shows both outcomes shows two
            // independently translated texts, and their wording can differ from one culture to the
            // next.
            get
            {
                return ResourceManager.GetString("DefibTestSkipped", resourceCulture);
            }
        }

        /// <summary>
        /// Disabled and Enabled further down are short general words stored under bare keys. Every
        /// screen that reads them shares the same entry, so changing this translation changes every
        /// place that shows it. Prefixed keys such as EventTypeAnalysisContinuousDisabled are read
        /// separately and are not affected.
        /// </summary>
        public static string Disabled
        {
            get
            {
                return ResourceManager.GetString("Disabled", resourceCulture);
            }
        }

        /// <summary>
        /// EcgLeadsOff and EcgLeadsOn form a pair that the caller chooses between from one state.
        /// The getters take no argument, so the choice is made entirely outside these properties.
        /// </summary>
        public static string EcgLeadsOff
        {
            get
            {
                return ResourceManager.GetString("EcgLeadsOff", resourceCulture);
            }
        }

        public static string EcgLeadsOn
        {
            get
            {
                return ResourceManager.GetString("EcgLeadsOn", resourceCulture);
            }
        }

        /// <summary>
        /// The fault entry and its OutOfFault partner are independent keys. The text for leaving
        /// the fault is not derived from the text for entering it, so each must be translated on
        /// its own.
        /// </summary>
        public static string EcgMultiLeadFault
        {
            get
            {
                return ResourceManager.GetString("EcgMultiLeadFault", resourceCulture);
            }
        }

        public static string EcgMultiLeadOutOfFault
        {
            get
            {
                return ResourceManager.GetString("EcgMultiLeadOutOfFault", resourceCulture);
            }
        }

        /// <summary>
        /// The EcgSelfTest entries from here to EcgSelfTestWatchdogResetOccurred give one message
        /// per self-test result. The getters hold no result codes, so the link between a result and
        /// its message exists only where the caller picks the property.
        /// </summary>
        public static string EcgSelfTestInvalidFlashMemoryId
        {
            get
            {
                return ResourceManager.GetString("EcgSelfTestInvalidFlashMemoryId", resourceCulture);
            }
        }

        public static string EcgSelfTestLeadGainCalibrationError
        {
            get
            {
                return ResourceManager.GetString("EcgSelfTestLeadGainCalibrationError", resourceCulture);
            }
        }

        public static string EcgSelfTestMcuTimedOut
        {
            get
            {
                return ResourceManager.GetString("EcgSelfTestMcuTimedOut", resourceCulture);
            }
        }

        public static string EcgSelfTestMemoryErrorOccurrred
        {
            get
            {
                return ResourceManager.GetString("EcgSelfTestMemoryErrorOccurrred", resourceCulture);
            }
        }

        /// <summary>
        /// Primary and Secondary entries come in matching sets for app program, boot program and
        /// calibration data. These are six separate keys, so a wording change on one side has to be
        /// copied to the other by hand to keep them alike.
        /// </summary>
        public static string EcgSelfTestPrimaryAppProgramCorrupted
        {
            get
            {
                return ResourceManager.GetString("EcgSelfTestPrimaryAppProgramCorrupted", resourceCulture);
            }
        }

        public static string EcgSelfTestPrimaryBootProgramCorrupted
        {
            get
            {
                return ResourceManager.GetString("EcgSelfTestPrimaryBootProgramCorrupted", resourceCulture);
            }
        }

        public static string EcgSelfTestPrimaryCalibrationDataCorrupted
        {
            get
            {
                return ResourceManager.GetString("EcgSelfTestPrimaryCalibrationDataCorrupted", resourceCulture);
            }
        }

        public static string EcgSelfTestSecondaryAppProgramCorrupted
        {
            get
            {
                return ResourceManager.GetString("EcgSelfTestSecondaryAppProgramCorrupted", resourceCulture);
            }
        }

        /// <summary>
        /// Each property in this part of the class returns the entry from the resource file whose
        /// key is the literal string passed to GetString. The lookup follows resourceCulture and
        /// falls back to the neutral resources. GetString returns null when no culture has the key,
        /// so callers can receive null.
        /// </summary>
        public static string EcgSelfTestSecondaryAppRunning
        {
            // Unlike its Secondary neighbours, this entry does not describe corruption. It is read
            // and returned the same way, and the getter does not check any running state.
            get
            {
                return ResourceManager.GetString("EcgSelfTestSecondaryAppRunning", resourceCulture);
            }
        }

        public static string EcgSelfTestSecondaryBootProgramCorrupted
        {
            get
            {
                return ResourceManager.GetString("EcgSelfTestSecondaryBootProgramCorrupted", resourceCulture);
            }
        }

        public static string EcgSelfTestSecondaryCalibrationDataCorrupted
        {
            get
            {
                return ResourceManager.GetString("EcgSelfTestSecondaryCalibrationDataCorrupted", resourceCulture);
            }
        }

        /// <summary>
        /// Only the message text is read here. The getter knows nothing about supply values or
        /// ranges, so nothing in the returned text shows how far out of range a supply was unless
        /// the caller adds it.
        /// </summary>
        public static string EcgSelfTestSigmaDeltaSupplyOutOfRange
        {
            get
            {
                return ResourceManager.GetString("EcgSelfTestSigmaDeltaSupplyOutOfRange", resourceCulture);
            }
        }

        public static string EcgSelfTestWatchdogHardwareTestFailed
        {
            get
            {
                return ResourceManager.GetString("EcgSelfTestWatchdogHardwareTestFailed", resourceCulture);
            }
        }

        /// <summary>
        /// HardwareTestFailed and ResetOccurred share the watchdog prefix but are separate keys for
        /// separate results. A caller that picks the wrong one gets valid text for the other case
        /// and no error.
        /// </summary>
        public static string EcgSelfTestWatchdogResetOccurred
        {
            get
            {
                return ResourceManager.GetString("EcgSelfTestWatchdogResetOccurred", resourceCulture);
            }
        }

        /// <summary>
        /// This value comes back as text even though its name suggests a length. Any caller that
        /// needs a number has to parse it, and that parse depends on the translated entry holding a
        /// value in the form the caller expects.
        /// </summary>
        public static string EcgWaveformGraphExtendedVitalMaxLineLength
        {
            get
            {
                // If a caller converts this string with int.Parse, a missing key makes the call
                // throw ArgumentNullException. An entry that is not a number in the parsing
                // culture makes it throw FormatException.
                return ResourceManager.GetString("EcgWaveformGraphExtendedVitalMaxLineLength", resourceCulture);
            }
        }

        /// <summary>
        /// This is the same kind of entry as the extended variant, read per culture. A translation
        /// can therefore change the value the graph uses, not just the wording.
        /// </summary>
        public static string EcgWaveformGraphNormalVitalMaxLineLength
        {
            get
            {
                // The normal and extended entries are read independently, so nothing here keeps
                // one larger or smaller than the other. Any relationship between them exists only
                // in the resource files.
                return ResourceManager.GetString("EcgWaveformGraphNormalVitalMaxLineLength", resourceCulture);
            }
        }

        /// <summary>
        /// The key passed here must match the resource file entry character for character,
        /// including its spelling. Renaming the property alone keeps the old key, but changing the
        /// literal without changing the resource file makes this getter return null.
        /// </summary>
        public static string EcgWaveformGraphSnpahotReportVitalMaxLineLength
        {
            get
            {
                return ResourceManager.GetString("EcgWaveformGraphSnpahotReportVitalMaxLineLength", resourceCulture);
            }
        }

        /// <summary>
        /// The strips report reads its own line-length entry, so changing one graph view's value
        /// leaves the others unchanged.
        /// </summary>
        public static string EcgWaveformGraphStripsReportVitalMaxLineLength
        {
            get
            {
                return ResourceManager.GetString("EcgWaveformGraphStripsReportVitalMaxLineLength", resourceCulture);
            }
        }

        /// <summary>
        /// The tile view reads its own key, separate from the other graph views.
        /// </summary>
        public static string EcgWaveformGraphTileVitalMaxLineLength
        {
            get
            {
                return ResourceManager.GetString("EcgWaveformGraphTileVitalMaxLineLength", resourceCulture);
            }
        }

        /// <summary>
        /// The zoomed view reads its own key, separate from the other graph views.
        /// </summary>
        public static string EcgWaveformGraphZoomedVitalMaxLineLength
        {
            get
            {
                return ResourceManager.GetString("EcgWaveformGraphZoomedVitalMaxLineLength", resourceCulture);
            }
        }

        /// <summary>
        /// The singular Condition entries Good, Replace and Unknown line up with the plural
        /// Conditions entries below. A caller showing one electrode or several chooses the family;
        /// the getters do no counting.
        /// </summary>
        public static string ElectrodeConditionGood
        {
            get
            {
                return ResourceManager.GetString("ElectrodeConditionGood", resourceCulture);
            }
        }

        public static string ElectrodeConditionReplace
        {
            get
            {
                return ResourceManager.GetString("ElectrodeConditionReplace", resourceCulture);
            }
        }

        /// <summary>
        /// The plural Conditions entries sit beside singular Condition entries under separate keys.
        /// Each form is translated on its own, and one does not fall back to the other.
        /// </summary>
        public static string ElectrodeConditionsGood
        {
            get
            {
                return ResourceManager.GetString("ElectrodeConditionsGood", resourceCulture);
            }
        }

        public static string ElectrodeConditionsReplace
        {
            get
            {
                return ResourceManager.GetString("ElectrodeConditionsReplace", resourceCulture);
            }
        }

        public static string ElectrodeConditionsUnknown
        {
            get
            {
                return ResourceManager.GetString("ElectrodeConditionsUnknown", resourceCulture);
            }
        }

        /// <summary>
        /// This is the singular counterpart of ElectrodeConditionsUnknown. A missing key returns
        /// null rather than borrowing the plural text.
        /// </summary>
        public static string ElectrodeConditionUnknown
        {
            get
            {
                return ResourceManager.GetString("ElectrodeConditionUnknown", resourceCulture);
            }
        }

        /// <summary>
        /// ElectrodeConnected, ElectrodeNotConnected, ElectrodeExpired and ElectrodeIdFail share
        /// words with the ElectrodeState and ElectrodeStates entries further down. Each prefix is a
        /// different key, so the three families can show different text for the same condition.
        /// </summary>
        public static string ElectrodeConnected
        {
            get
            {
                return ResourceManager.GetString("ElectrodeConnected", resourceCulture);
            }
        }

        public static string ElectrodeExpired
        {
            get
            {
                return ResourceManager.GetString("ElectrodeExpired", resourceCulture);
            }
        }

        public static string ElectrodeIdFail
        {
            get
            {
                return ResourceManager.GetString("ElectrodeIdFail", resourceCulture);
            }
        }

        public static string ElectrodeNotConnected
        {
            get
            {
                return ResourceManager.GetString("ElectrodeNotConnected", resourceCulture);
            }
        }

        /// <summary>
        /// The ElectrodePlatform entries name platforms as display text, and Unspecified is one of
        /// the choices. None of these getters maps a platform value to an entry; the caller does
        /// that.
        /// </summary>
        public static string ElectrodePlatformAedPlus
        {
            get
            {
                return ResourceManager.GetString("ElectrodePlatformAedPlus", resourceCulture);
            }
        }

        public static string ElectrodePlatformPaddle
        {
            get
            {
                return ResourceManager.GetString("ElectrodePlatformPaddle", resourceCulture);
            }
        }

        public static string ElectrodePlatformRSeries
        {
            get
            {
                return ResourceManager.GetString("ElectrodePlatformRSeries", resourceCulture);
            }
        }

        public static string ElectrodePlatformUnspecified
        {
            get
            {
                return ResourceManager.GetString("ElectrodePlatformUnspecified", resourceCulture);
            }
        }

        public static string ElectrodePlatformXSeries
        {
            get
            {
                return ResourceManager.GetString("ElectrodePlatformXSeries", resourceCulture);
            }
        }

        /// <summary>
        /// This key begins with ElectrodePlatinum, not ElectrodePlatform, even though it sits
        /// beside ElectrodePlatformXSeries. The lookup treats it as an unrelated key, so a search
        /// or rename by the Platform prefix misses it.
        /// </summary>
        public static string ElectrodePlatinumXSeries
        {
            get
            {
                return ResourceManager.GetString("ElectrodePlatinumXSeries", resourceCulture);
            }
        }

        public static string ElectrodeStateConnected
        {
            get
            {
                return ResourceManager.GetString("ElectrodeStateConnected", resourceCulture);
            }
        }

        public static string ElectrodeStateExpired
        {
            get
            {
                return ResourceManager.GetString("ElectrodeStateExpired", resourceCulture);
            }
        }

        public static string ElectrodeStateIdFail
        {
            get
            {
                return ResourceManager.GetString("ElectrodeStateIdFail", resourceCulture);
            }
        }

        public static string ElectrodeStateNotConnected
        {
            get
            {
                return ResourceManager.GetString("ElectrodeStateNotConnected", resourceCulture);
            }
        }

        /// <summary>
        /// The plural States keys are separate from the singular State keys, and both sets must be
        /// present in every culture.
        /// </summary>
        public static string ElectrodeStatesConnected
        {
            get
            {
                return ResourceManager.GetString("ElectrodeStatesConnected", resourceCulture);
            }
        }

        public static string ElectrodeStatesExpired
        {
            get
            {
                return ResourceManager.GetString("ElectrodeStatesExpired", resourceCulture);
            }
        }

        public static string ElectrodeStatesIdFail
        {
            get
            {
                return ResourceManager.GetString("ElectrodeStatesIdFail", resourceCulture);
            }
        }

        public static string ElectrodeStatesNotConnected
        {
            get
            {
                return ResourceManager.GetString("ElectrodeStatesNotConnected", resourceCulture);
            }
        }

        public static string ElectrodeStatesUnknown
        {
            get
            {
                return ResourceManager.GetString("ElectrodeStatesUnknown", resourceCulture);
            }
        }

        /// <summary>
        /// This is the singular Unknown state. It is kept under its own key apart from the plural
        /// one above.
        /// </summary>
        public static string ElectrodeStateUnknown
        {
            get
            {
                return ResourceManager.GetString("ElectrodeStateUnknown", resourceCulture);
            }
        }

        /// <summary>
        /// This is the only ElectrodeStatus key in this part of the class. It is separate from the
        /// State and States families and is read with the same single lookup.
        /// </summary>
        public static string ElectrodeStatusCommunicationsFailure
        {
            get
            {
                return ResourceManager.GetString("ElectrodeStatusCommunicationsFailure", resourceCulture);
            }
        }

        /// <summary>
        /// The ElectrodeType entries from here to ElectrodeTypeValid give display text for cable
        /// and pad kinds and for fault or status conditions. Each getter returns a plain string and
        /// never a code, and only the caller decides which entry fits a detected type.
        /// </summary>
        public static string ElectrodeTypeAutoclavableExternalPadsWithoutDischargeButtons
        {
            get
            {
                return ResourceManager.GetString("ElectrodeTypeAutoclavableExternalPadsWithoutDischargeButtons", resourceCulture);
            }
        }

        public static string ElectrodeTypeCycleTester
        {
            get
            {
                return ResourceManager.GetString("ElectrodeTypeCycleTester", resourceCulture);
            }
        }

        public static string ElectrodeTypeEcgSingleLead
        {
            get
            {
                return ResourceManager.GetString("ElectrodeTypeEcgSingleLead", resourceCulture);
            }
        }

        public static string ElectrodeTypeEcgThreeLeadCable
        {
            get
            {
                return ResourceManager.GetString("ElectrodeTypeEcgThreeLeadCable", resourceCulture);
            }
        }

        public static string ElectrodeTypeExternalPaddles
        {
            get
            {
                return ResourceManager.GetString("ElectrodeTypeExternalPaddles", resourceCulture);
            }
        }

        public static string ElectrodeTypeInternalPaddlesWithDischargeButtons
        {
            get
            {
                return ResourceManager.GetString("ElectrodeTypeInternalPaddlesWithDischargeButtons", resourceCulture);
            }
        }

        public static string ElectrodeTypeInternalPaddlesWithoutDischargeButtons
        {
            get
            {
                return ResourceManager.GetString("ElectrodeTypeInternalPaddlesWithoutDischargeButtons", resourceCulture);
            }
        }

        /// <summary>
        /// Invalid and Valid are independent keys, so nothing here guarantees that their texts read
        /// as opposites in a given culture.
        /// </summary>
        public static string ElectrodeTypeInvalid
        {
            get
            {
                return ResourceManager.GetString("ElectrodeTypeInvalid", resourceCulture);
            }
        }

        /// <summary>
        /// Although this entry is named like a bound, it is still just a display string read from
        /// resources. Nothing in this getter limits or checks a value.
        /// </summary>
        public static string ElectrodeTypeMaxValue
        {
            get
            {
                return ResourceManager.GetString("ElectrodeTypeMaxValue", resourceCulture);
            }
        }

        public static string ElectrodeTypeMegaAdult
        {
            get
            {
                return ResourceManager.GetString("ElectrodeTypeMegaAdult", resourceCulture);
            }
        }

        public static string ElectrodeTypeMegaCprAdult
        {
            get
            {
                return ResourceManager.GetString("ElectrodeTypeMegaCprAdult", resourceCulture);
            }
        }

        public static string ElectrodeTypeMegaCprPed
        {
            get
            {
                return ResourceManager.GetString("ElectrodeTypeMegaCprPed", resourceCulture);
            }
        }

        public static string ElectrodeTypeMegaCprPulseAdult
        {
            get
            {
                return ResourceManager.GetString("ElectrodeTypeMegaCprPulseAdult", resourceCulture);
            }
        }

        public static string ElectrodeTypeMegaCprPulsePed
        {
            get
            {
                return ResourceManager.GetString("ElectrodeTypeMegaCprPulsePed", resourceCulture);
            }
        }

        public static string ElectrodeTypeMegaPed
        {
            get
            {
                return ResourceManager.GetString("ElectrodeTypeMegaPed", resourceCulture);
            }
        }

        /// <summary>
        /// NoCableFault and Open describe conditions rather than accessories. They still belong to
        /// the ElectrodeType family and are read the same way as the accessory names.
        /// </summary>
        public static string ElectrodeTypeNoCableFault
        {
            get
            {
                return ResourceManager.GetString("ElectrodeTypeNoCableFault", resourceCulture);
            }
        }

        public static string ElectrodeTypeOpen
        {
            get
            {
                return ResourceManager.GetString("ElectrodeTypeOpen", resourceCulture);
            }
        }

        public static string ElectrodeTypePaddles
        {
            get
            {
                return ResourceManager.GetString("ElectrodeTypePaddles", resourceCulture);
            }
        }

        public static string ElectrodeTypePadsOrNoAccessoryConnected
        {
            get
            {
                return ResourceManager.GetString("ElectrodeTypePadsOrNoAccessoryConnected", resourceCulture);
            }
        }

        public static string ElectrodeTypePediatricCpr
        {
            get
            {
                return ResourceManager.GetString("ElectrodeTypePediatricCpr", resourceCulture);
            }
        }

        /// <summary>
        /// The RSeriesBasic variants differ by the suffixes Cpr, Mwp and MwpCpr. Each suffix
        /// combination is its own key, so a combined name is never assembled from the shorter ones.
        /// </summary>
        public static string ElectrodeTypeRSeriesBasic
        {
            get
            {
                return ResourceManager.GetString("ElectrodeTypeRSeriesBasic", resourceCulture);
            }
        }

        public static string ElectrodeTypeRSeriesBasicCpr
        {
            get
            {
                return ResourceManager.GetString("ElectrodeTypeRSeriesBasicCpr", resourceCulture);
            }
        }

        public static string ElectrodeTypeRSeriesBasicMwp
        {
            get
            {
                return ResourceManager.GetString("ElectrodeTypeRSeriesBasicMwp", resourceCulture);
            }
        }

        public static string ElectrodeTypeRSeriesBasicMwpCpr
        {
            get
            {
                return ResourceManager.GetString("ElectrodeTypeRSeriesBasicMwpCpr", resourceCulture);
            }
        }

        /// <summary>
        /// The key keeps the mixed casing Rseries exactly as written. Resource keys are looked up
        /// as given, so it must match the file exactly.
        /// </summary>
        public static string ElectrodeTypeRseriesBasicPeds
        {
            get
            {
                return ResourceManager.GetString("ElectrodeTypeRseriesBasicPeds", resourceCulture);
            }
        }

        /// <summary>
        /// RSeriesThreeLead, ThreeLeadCable and EcgThreeLeadCable are three keys with overlapping
        /// words. A caller must pick the exact property, because similar names do not share text.
        /// </summary>
        public static string ElectrodeTypeRSeriesThreeLead
        {
            get
            {
                return ResourceManager.GetString("ElectrodeTypeRSeriesThreeLead", resourceCulture);
            }
        }

        public static string ElectrodeTypeSimulator
        {
            get
            {
                return ResourceManager.GetString("ElectrodeTypeSimulator", resourceCulture);
            }
        }

        /// <summary>
        /// The spare entries are fetched the same way as the named types, so each numbered key
        /// needs its own resource entry.
        /// </summary>
        public static string ElectrodeTypeSpare1
        {
            get
            {
                return ResourceManager.GetString("ElectrodeTypeSpare1", resourceCulture);
            }
        }

        public static string ElectrodeTypeSpare2
        {
            get
            {
                return ResourceManager.GetString("ElectrodeTypeSpare2", resourceCulture);
            }
        }

        public static string ElectrodeTypeSpare3
        {
            get
            {
                return ResourceManager.GetString("ElectrodeTypeSpare3", resourceCulture);
            }
        }

        public static string ElectrodeTypeSpare4
        {
            get
            {
                return ResourceManager.GetString("ElectrodeTypeSpare4", resourceCulture);
            }
        }

        public static string ElectrodeTypeSpareFault
        {
            get
            {
                return ResourceManager.GetString("ElectrodeTypeSpareFault", resourceCulture);
            }
        }

        /// <summary>
        /// The paddle spare keys start at 0, while the plain spare keys start at 1. Each number is
        /// a separate key.
        /// </summary>
        public static string ElectrodeTypeSparePaddle0
        {
            get
            {
                return ResourceManager.GetString("ElectrodeTypeSparePaddle0", resourceCulture);
            }
        }

        public static string ElectrodeTypeSparePaddle1
        {
            get
            {
                return ResourceManager.GetString("ElectrodeTypeSparePaddle1", resourceCulture);
            }
        }

        public static string ElectrodeTypeSparePaddle2
        {
            get
            {
                return ResourceManager.GetString("ElectrodeTypeSparePaddle2", resourceCulture);
            }
        }

        public static string ElectrodeTypeSparePaddle3
        {
            get
            {
                return ResourceManager.GetString("ElectrodeTypeSparePaddle3", resourceCulture);
            }
        }

        public static string ElectrodeTypeSparePaddle4
        {
            get
            {
                return ResourceManager.GetString("ElectrodeTypeSparePaddle4", resourceCulture);
            }
        }

        /// <summary>
        /// StatPadz, StatPadzAdult and StatPadzPed are three separate entries. The plain one does
        /// not stand in for the Adult or Ped variants when those are absent.
        /// </summary>
        public static string ElectrodeTypeStatPadz
        {
            get
            {
                return ResourceManager.GetString("ElectrodeTypeStatPadz", resourceCulture);
            }
        }

        public static string ElectrodeTypeStatPadzAdult
        {
            get
            {
                return ResourceManager.GetString("ElectrodeTypeStatPadzAdult", resourceCulture);
            }
        }

        public static string ElectrodeTypeStatPadzPed
        {
            get
            {
                return ResourceManager.GetString("ElectrodeTypeStatPadzPed", resourceCulture);
            }
        }

        public static string ElectrodeTypeThreeLeadCable
        {
            get
            {
                return ResourceManager.GetString("ElectrodeTypeThreeLeadCable", resourceCulture);
            }
        }

        public static string ElectrodeTypeTrainer
        {
            get
            {
                return ResourceManager.GetString("ElectrodeTypeTrainer", resourceCulture);
            }
        }

        public static string ElectrodeTypeUniversal
        {
            get
            {
                return ResourceManager.GetString("ElectrodeTypeUniversal", resourceCulture);
            }
        }

        /// <summary>
        /// ElectrodeTypeUnknown is separate from ElectrodeConditionUnknown and
        /// ElectrodeStateUnknown, so each family's unknown case is worded on its own.
        /// </summary>
        public static string ElectrodeTypeUnknown
        {
            get
            {
                return ResourceManager.GetString("ElectrodeTypeUnknown", resourceCulture);
            }
        }

        public static string ElectrodeTypeValid
        {
            get
            {
                return ResourceManager.GetString("ElectrodeTypeValid", resourceCulture);
            }
        }

        public static string Enabled
        {
            // This is the partner of Disabled. Both are read the same way, and the caller chooses
            // between them from a single flag.
            get
            {
                return ResourceManager.GetString("Enabled", resourceCulture);
            }
        }

        /// <summary>
        /// The encryption choice labels are display text only. Reading them has no effect on which
        /// encryption is used.
        /// </summary>
        public static string EncryptionSSL
        {
            get
            {
                return ResourceManager.GetString("EncryptionSSL", resourceCulture);
            }
        }

        public static string EncryptionSymmetric
        {
            get
            {
                return ResourceManager.GetString("EncryptionSymmetric", resourceCulture);
            }
        }

        public static string EndMoveDataOperation
        {
            // Reading this message neither ends nor checks any data operation. It only returns the
            // stored text for whatever step the caller reports.
            get
            {
                return ResourceManager.GetString("EndMoveDataOperation", resourceCulture);
            }
        }

        public static string EnterACaption
        {
            // The getter returns only the prompt text. It supplies no default caption and reads no
            // user input.
            get
            {
                return ResourceManager.GetString("EnterACaption", resourceCulture);
            }
        }

        /// <summary>
        /// The EnumNoBreathAlarm entries give display text for states of one value. None,
        /// NotResumed and Resumed each need an entry.
        /// </summary>
        public static string EnumNoBreathAlarmNone
        {
            get
            {
                return ResourceManager.GetString("EnumNoBreathAlarmNone", resourceCulture);
            }
        }

        public static string EnumNoBreathAlarmNotResumed
        {
            get
            {
                return ResourceManager.GetString("EnumNoBreathAlarmNotResumed", resourceCulture);
            }
        }

        public static string EnumNoBreathAlarmResumed
        {
            get
            {
                return ResourceManager.GetString("EnumNoBreathAlarmResumed", resourceCulture);
            }
        }

        public static string ErasingFlashCard
        {
            // The two erasing messages are separate keys for separate media. Neither getter erases
            // or checks any drive.
            get
            {
                return ResourceManager.GetString("ErasingFlashCard", resourceCulture);
            }
        }

        public static string ErasingUsbDrive
        {
            get
            {
                return ResourceManager.GetString("ErasingUsbDrive", resourceCulture);
            }
        }

        public static string ErrorCreatingSocket
        {
            // If a caller joins this text to other strings with + and the key is missing, C#
            // concatenation treats the null as empty. The message then loses this part silently
            // instead of throwing.
            get
            {
                return ResourceManager.GetString("ErrorCreatingSocket", resourceCulture);
            }
        }

        /// <summary>
        /// The trailing X in the name matches other entries that callers combine with a value. The
        /// translated text therefore has to keep whatever placeholders the caller fills in, or
        /// string formatting will throw or drop the value.
        /// </summary>
        public static string ErrorDuringEraseX
        {
            get
            {
                // If the key is missing and the null result is passed as the format to
                // string.Format, that call throws ArgumentNullException, so the caller gets an
                // exception instead of an empty message.
                return ResourceManager.GetString("ErrorDuringEraseX", resourceCulture);
            }
        }

        /// <summary>
        /// This entry has the same X naming as the erase error, so the placeholder rule for
        /// translations applies here too.
        /// </summary>
        public static string ErrorDuringTransferX
        {
            get
            {
                return ResourceManager.GetString("ErrorDuringTransferX", resourceCulture);
            }
        }

        public static string ErrorOccurredInterpretingDefibRecord
        {
            // Unlike the X-suffixed error entries, this name has no X, so its text is not marked
            // as one that callers combine with a value.
            get
            {
                return ResourceManager.GetString("ErrorOccurredInterpretingDefibRecord", resourceCulture);
            }
        }

        /// <summary>
        /// The X naming here also marks a text that callers combine with a value. Placeholders in
        /// every translation must stay in step with the caller's arguments.
        /// </summary>
        public static string ErrorOccurredX
        {
            get
            {
                return ResourceManager.GetString("ErrorOccurredX", resourceCulture);
            }
        }

        /// <summary>
        /// This is a display message only. The getter does no file access.
        /// </summary>
        public static string ErrorReadingWritingSeedFile
        {
            get
            {
                return ResourceManager.GetString("ErrorReadingWritingSeedFile", resourceCulture);
            }
        }

        public static string ErrorUploadingDefibrillatorRecord
        {
            // Key names use both Defib and Defibrillator. These are different literals, so search
            // for the exact key when changing either one.
            get
            {
                return ResourceManager.GetString("ErrorUploadingDefibrillatorRecord", resourceCulture);
            }
        }

        public static string ErrorWhileAttemptingRs232
        {
            // The Attempting and Receiving Rs232 messages are separate keys. Neither getter opens
            // or reads a serial port.
            get
            {
                return ResourceManager.GetString("ErrorWhileAttemptingRs232", resourceCulture);
            }
        }

        public static string ErrorWhileReceivingRs232
        {
            get
            {
                return ResourceManager.GetString("ErrorWhileReceivingRs232", resourceCulture);
            }
        }

        /// <summary>
        /// The four Etco2Compensation entries None, O2, N2O and O2andN2O are separate keys. The
        /// combined entry is not built from the O2 and N2O texts, and its literal keeps the
        /// lowercase and exactly as written.
        /// </summary>
        public static string Etco2CompensationN2O
        {
            get
            {
                return ResourceManager.GetString("Etco2CompensationN2O", resourceCulture);
            }
        }

        public static string Etco2CompensationNone
        {
            get
            {
                return ResourceManager.GetString("Etco2CompensationNone", resourceCulture);
            }
        }

        public static string Etco2CompensationO2
        {
            get
            {
                return ResourceManager.GetString("Etco2CompensationO2", resourceCulture);
            }
        }

        public static string Etco2CompensationO2andN2O
        {
            get
            {
                return ResourceManager.GetString("Etco2CompensationO2andN2O", resourceCulture);
            }
        }

        /// <summary>
        /// The Event and EventType families keep parallel names, such as EventAlarm and
        /// EventTypeAlarmEnable. Each is its own key, so both must be present in every resource
        /// set.
        /// </summary>
        public static string EventAlarm
        {
            get
            {
                return ResourceManager.GetString("EventAlarm", resourceCulture);
            }
        }

        public static string EventAlarmButtonStatus
        {
            get
            {
                return ResourceManager.GetString("EventAlarmButtonStatus", resourceCulture);
            }
        }

        public static string EventAlarmEnable
        {
            get
            {
                return ResourceManager.GetString("EventAlarmEnable", resourceCulture);
            }
        }

        /// <summary>
        /// This is the counterpart of the with-range entry. Callers choose between the two, so both
        /// keys must exist in every resource set.
        /// </summary>
        public static string EventAlarmSettingsNoRange
        {
            get
            {
                return ResourceManager.GetString("EventAlarmSettingsNoRange", resourceCulture);
            }
        }

        /// <summary>
        /// Unlike the no-range variant, this one is named for a range, so its translations may
        /// carry more inserted values. Keep the two entries' placeholders distinct.
        /// </summary>
        public static string EventAlarmSettingsWithRange
        {
            get
            {
                return ResourceManager.GetString("EventAlarmSettingsWithRange", resourceCulture);
            }
        }

        public static string EventAnnotation
        {
            // The annotation entry labels the kind of event. It does not hold or format the
            // annotation's own text.
            get
            {
                return ResourceManager.GetString("EventAnnotation", resourceCulture);
            }
        }

        public static string EventAsyncPace
        {
            get
            {
                return ResourceManager.GetString("EventAsyncPace", resourceCulture);
            }
        }

        public static string EventAudioPrompt
        {
            get
            {
                return ResourceManager.GetString("EventAudioPrompt", resourceCulture);
            }
        }

        public static string EventBvmBreathRateTargetSet
        {
            // The Bvm breath-rate and volume target entries label a target being set. The getters
            // carry no target value, so any number shown next to them comes from the caller.
            get
            {
                return ResourceManager.GetString("EventBvmBreathRateTargetSet", resourceCulture);
            }
        }

        public static string EventBvmVolumeTargetSet
        {
            get
            {
                return ResourceManager.GetString("EventBvmVolumeTargetSet", resourceCulture);
            }
        }

        public static string EventCard
        {
            get
            {
                return ResourceManager.GetString("EventCard", resourceCulture);
            }
        }

        /// <summary>
        /// The casing here is Codemarker, while the EventType family has EventTypeCodeMarker. Keys
        /// are used exactly as written.
        /// </summary>
        public static string EventCodemarker
        {
            get
            {
                return ResourceManager.GetString("EventCodemarker", resourceCulture);
            }
        }

        public static string EventComponentStatus
        {
            get
            {
                return ResourceManager.GetString("EventComponentStatus", resourceCulture);
            }
        }

        public static string EventDefibCableId
        {
            // EventDefibCableId and EventEcgCableId are separate keys for two cable kinds.
            // Swapping the properties at a call site would show the other cable's label without
            // any error.
            get
            {
                return ResourceManager.GetString("EventDefibCableId", resourceCulture);
            }
        }

        public static string EventDefibState
        {
            get
            {
                return ResourceManager.GetString("EventDefibState", resourceCulture);
            }
        }

        public static string EventEcgCableId
        {
            get
            {
                return ResourceManager.GetString("EventEcgCableId", resourceCulture);
            }
        }

        public static string EventElectrode
        {
            get
            {
                return ResourceManager.GetString("EventElectrode", resourceCulture);
            }
        }

        public static string EventEtco2Compensation
        {
            get
            {
                return ResourceManager.GetString("EventEtco2Compensation", resourceCulture);
            }
        }

        /// <summary>
        /// The Off and On entries are separate keys, chosen by the caller from one status. Neither
        /// one derives from the other.
        /// </summary>
        public static string EventFilteredEcgStatusOff
        {
            get
            {
                return ResourceManager.GetString("EventFilteredEcgStatusOff", resourceCulture);
            }
        }

        public static string EventFilteredEcgStatusOn
        {
            get
            {
                return ResourceManager.GetString("EventFilteredEcgStatusOn", resourceCulture);
            }
        }

        public static string EventGain
        {
            // The gain label holds no gain value; any number shown with it comes from the caller.
            get
            {
                return ResourceManager.GetString("EventGain", resourceCulture);
            }
        }

        public static string EventIbpAlarmEnable
        {
            get
            {
                return ResourceManager.GetString("EventIbpAlarmEnable", resourceCulture);
            }
        }

        /// <summary>
        /// This entry uses the name PulseAlarm, while the EventType family uses PulsatileAlarm. The
        /// two are different keys.
        /// </summary>
        public static string EventIbpPulseAlarm
        {
            get
            {
                return ResourceManager.GetString("EventIbpPulseAlarm", resourceCulture);
            }
        }

        public static string EventIbpZero
        {
            // The IBP zero label is text only, and reading it does not zero or query anything.
            get
            {
                return ResourceManager.GetString("EventIbpZero", resourceCulture);
            }
        }

        public static string EventImpedanceFault
        {
            get
            {
                return ResourceManager.GetString("EventImpedanceFault", resourceCulture);
            }
        }

        public static string EventNibpMode
        {
            get
            {
                return ResourceManager.GetString("EventNibpMode", resourceCulture);
            }
        }

        public static string EventPace
        {
            // EventPace, EventPaceCurrent and EventPaceRate are three keys. The current and rate
            // labels are not the pace label with a word added, so each translation stands alone.
            get
            {
                return ResourceManager.GetString("EventPace", resourceCulture);
            }
        }

        public static string EventPaceCurrent
        {
            get
            {
                return ResourceManager.GetString("EventPaceCurrent", resourceCulture);
            }
        }

        public static string EventPaceRate
        {
            get
            {
                return ResourceManager.GetString("EventPaceRate", resourceCulture);
            }
        }

        public static string EventPaddle
        {
            get
            {
                return ResourceManager.GetString("EventPaddle", resourceCulture);
            }
        }

        public static string EventPatientCurrent
        {
            get
            {
                return ResourceManager.GetString("EventPatientCurrent", resourceCulture);
            }
        }

        public static string EventPatientImpedance
        {
            get
            {
                return ResourceManager.GetString("EventPatientImpedance", resourceCulture);
            }
        }

        public static string EventPatientMode
        {
            get
            {
                return ResourceManager.GetString("EventPatientMode", resourceCulture);
            }
        }

        public static string EventPowerOn
        {
            // EventPowerOn and EventPowerStatus are separate keys, and reading either one has no
            // effect on power state.
            get
            {
                return ResourceManager.GetString("EventPowerOn", resourceCulture);
            }
        }

        public static string EventPowerStatus
        {
            get
            {
                return ResourceManager.GetString("EventPowerStatus", resourceCulture);
            }
        }

        public static string EventRecorderMode
        {
            get
            {
                return ResourceManager.GetString("EventRecorderMode", resourceCulture);
            }
        }

        public static string EventSaInterval
        {
            // EventSaInterval and EventSaNoise share the Sa prefix but are read as two unrelated
            // keys.
            get
            {
                return ResourceManager.GetString("EventSaInterval", resourceCulture);
            }
        }

        public static string EventSaNoise
        {
            get
            {
                return ResourceManager.GetString("EventSaNoise", resourceCulture);
            }
        }

        public static string EventSettingsSpo2
        {
            // Here Settings comes before Spo2, unlike names such as EventTypeAlarmSpo2. The key is
            // used exactly as this literal spells it.
            get
            {
                return ResourceManager.GetString("EventSettingsSpo2", resourceCulture);
            }
        }

        public static string EventShock
        {
            // EventShock and EventShockDelivered are separate entries, so the text for a shock
            // event and the text for a delivered shock can differ in each culture.
            get
            {
                return ResourceManager.GetString("EventShock", resourceCulture);
            }
        }

        public static string EventShockDelivered
        {
            get
            {
                return ResourceManager.GetString("EventShockDelivered", resourceCulture);
            }
        }

        public static string EventSnapshot
        {
            // The snapshot label is text only; it does not take or point to any image.
            get
            {
                return ResourceManager.GetString("EventSnapshot", resourceCulture);
            }
        }

        /// <summary>
        /// Like every accessor here, this does a fresh lookup on each read with the current
        /// resourceCulture, so a culture change takes effect on the next read.
        /// </summary>
        public static string EventsSelectedForReport
        {
            get
            {
                return ResourceManager.GetString("EventsSelectedForReport", resourceCulture);
            }
        }

        public static string EventSyncMode
        {
            // EventSyncMode and EventSystemMode differ by only a few letters. They are unrelated
            // keys, and a slip between them at a call site shows the wrong label without any
            // error.
            get
            {
                return ResourceManager.GetString("EventSyncMode", resourceCulture);
            }
        }

        public static string EventSystemMode
        {
            get
            {
                return ResourceManager.GetString("EventSystemMode", resourceCulture);
            }
        }

        public static string EventTwelveLeadAcquisition
        {
            // Acquisition and Analysis are separate twelve-lead labels read from separate keys.
            get
            {
                return ResourceManager.GetString("EventTwelveLeadAcquisition", resourceCulture);
            }
        }

        public static string EventTwelveLeadAnalysis
        {
            get
            {
                return ResourceManager.GetString("EventTwelveLeadAnalysis", resourceCulture);
            }
        }

        public static string EventTypeAccuVentPluggedIn
        {
            // The three AccuVent entries cover plugged in, settings and unplugged. PluggedIn and
            // Unplugged are independent keys, not one text with a negation.
            get
            {
                return ResourceManager.GetString("EventTypeAccuVentPluggedIn", resourceCulture);
            }
        }

        public static string EventTypeAccuVentSettings
        {
            get
            {
                return ResourceManager.GetString("EventTypeAccuVentSettings", resourceCulture);
            }
        }

        public static string EventTypeAccuVentUnplugged
        {
            get
            {
                return ResourceManager.GetString("EventTypeAccuVentUnplugged", resourceCulture);
            }
        }

        public static string EventTypeAdaptiveFilterState
        {
            // The adaptive filter label carries no state value; the caller shows any state beside
            // it.
            get
            {
                return ResourceManager.GetString("EventTypeAdaptiveFilterState", resourceCulture);
            }
        }

        /// <summary>
        /// The EventTypeAdvisory entries are separate keys from the EventTypeAnalysis entries with
        /// similar names further down. Each set is translated on its own.
        /// </summary>
        public static string EventTypeAdvisoryAnalysisHalt
        {
            get
            {
                return ResourceManager.GetString("EventTypeAdvisoryAnalysisHalt", resourceCulture);
            }
        }

        /// <summary>
        /// Halt and Halted are two distinct keys, and each needs its own entry.
        /// </summary>
        public static string EventTypeAdvisoryAnalysisHalted
        {
            get
            {
                return ResourceManager.GetString("EventTypeAdvisoryAnalysisHalted", resourceCulture);
            }
        }

        public static string EventTypeAdvisoryAnalyzing
        {
            get
            {
                return ResourceManager.GetString("EventTypeAdvisoryAnalyzing", resourceCulture);
            }
        }

        public static string EventTypeAdvisoryNoisyEcg
        {
            get
            {
                return ResourceManager.GetString("EventTypeAdvisoryNoisyEcg", resourceCulture);
            }
        }

        public static string EventTypeAdvisoryNoShockAdvised
        {
            get
            {
                return ResourceManager.GetString("EventTypeAdvisoryNoShockAdvised", resourceCulture);
            }
        }

        public static string EventTypeAdvisoryShockAdvised
        {
            get
            {
                return ResourceManager.GetString("EventTypeAdvisoryShockAdvised", resourceCulture);
            }
        }

        public static string EventTypeAlarmButtonStatus
        {
            // EventTypeAlarmButtonStatus and EventAlarmButtonStatus read different keys, so the
            // EventType form can word the same button status differently.
            get
            {
                return ResourceManager.GetString("EventTypeAlarmButtonStatus", resourceCulture);
            }
        }

        public static string EventTypeAlarmEnable
        {
            get
            {
                return ResourceManager.GetString("EventTypeAlarmEnable", resourceCulture);
            }
        }

        public static string EventTypeAlarmEtco2
        {
            // The EventTypeAlarm entries from Etco2 to Temperature give one label per monitored
            // value. The getters take no limits or readings, so any alarm figures come from the
            // caller.
            get
            {
                return ResourceManager.GetString("EventTypeAlarmEtco2", resourceCulture);
            }
        }

        public static string EventTypeAlarmFico2
        {
            get
            {
                return ResourceManager.GetString("EventTypeAlarmFico2", resourceCulture);
            }
        }

        public static string EventTypeAlarmHeartRate
        {
            get
            {
                return ResourceManager.GetString("EventTypeAlarmHeartRate", resourceCulture);
            }
        }

        public static string EventTypeAlarmIbp
        {
            get
            {
                return ResourceManager.GetString("EventTypeAlarmIbp", resourceCulture);
            }
        }

        public static string EventTypeAlarmNibp
        {
            get
            {
                return ResourceManager.GetString("EventTypeAlarmNibp", resourceCulture);
            }
        }

        public static string EventTypeAlarmNoBreath
        {
            get
            {
                return ResourceManager.GetString("EventTypeAlarmNoBreath", resourceCulture);
            }
        }

        public static string EventTypeAlarmPerfusionIndex
        {
            get
            {
                return ResourceManager.GetString("EventTypeAlarmPerfusionIndex", resourceCulture);
            }
        }

        public static string EventTypeAlarmPlethVariabilityIndex
        {
            get
            {
                return ResourceManager.GetString("EventTypeAlarmPlethVariabilityIndex", resourceCulture);
            }
        }

        public static string EventTypeAlarmPulseRate
        {
            get
            {
                return ResourceManager.GetString("EventTypeAlarmPulseRate", resourceCulture);
            }
        }

        public static string EventTypeAlarmRespiration
        {
            get
            {
                return ResourceManager.GetString("EventTypeAlarmRespiration", resourceCulture);
            }
        }

        public static string EventTypeAlarmSettings
        {
            get
            {
                return ResourceManager.GetString("EventTypeAlarmSettings", resourceCulture);
            }
        }

        public static string EventTypeAlarmSpCo
        {
            // SpCo, SpHb, SpMet, Spo2 and SpOc mix letter case inside their literals. A resource
            // entry has to use the same mixed case for each of these keys.
            get
            {
                return ResourceManager.GetString("EventTypeAlarmSpCo", resourceCulture);
            }
        }

        public static string EventTypeAlarmSpHb
        {
            get
            {
                return ResourceManager.GetString("EventTypeAlarmSpHb", resourceCulture);
            }
        }

        public static string EventTypeAlarmSpMet
        {
            get
            {
                return ResourceManager.GetString("EventTypeAlarmSpMet", resourceCulture);
            }
        }

        public static string EventTypeAlarmSpo2
        {
            get
            {
                return ResourceManager.GetString("EventTypeAlarmSpo2", resourceCulture);
            }
        }

        public static string EventTypeAlarmSpOc
        {
            get
            {
                return ResourceManager.GetString("EventTypeAlarmSpOc", resourceCulture);
            }
        }

        public static string EventTypeAlarmTemperature
        {
            get
            {
                return ResourceManager.GetString("EventTypeAlarmTemperature", resourceCulture);
            }
        }

        public static string EventTypeAnalysisAttachPads
        {
            // The EventTypeAnalysis entries from AttachPads to UsePads give one label per analysis
            // outcome or prompt. The getters hold no analysis result, and their order in the class
            // has no bearing on any order of prompts.
            get
            {
                return ResourceManager.GetString("EventTypeAnalysisAttachPads", resourceCulture);
            }
        }

        public static string EventTypeAnalysisCheckPads
        {
            get
            {
                return ResourceManager.GetString("EventTypeAnalysisCheckPads", resourceCulture);
            }
        }

        public static string EventTypeAnalysisCheckPatient
        {
            get
            {
                return ResourceManager.GetString("EventTypeAnalysisCheckPatient", resourceCulture);
            }
        }

        public static string EventTypeAnalysisContinuousDisabled
        {
            // ContinuousDisabled and ContinuousEnabled are prefixed keys separate from the bare
            // Disabled and Enabled entries, so their wording can differ from the general ones.
            get
            {
                return ResourceManager.GetString("EventTypeAnalysisContinuousDisabled", resourceCulture);
            }
        }

        public static string EventTypeAnalysisContinuousEnabled
        {
            get
            {
                return ResourceManager.GetString("EventTypeAnalysisContinuousEnabled", resourceCulture);
            }
        }

        public static string EventTypeAnalysisEcgLarge
        {
            // EcgLarge and EcgSmall are separate keys, and the getters carry no amplitude or
            // threshold.
            get
            {
                return ResourceManager.GetString("EventTypeAnalysisEcgLarge", resourceCulture);
            }
        }

        public static string EventTypeAnalysisEcgSmall
        {
            get
            {
                return ResourceManager.GetString("EventTypeAnalysisEcgSmall", resourceCulture);
            }
        }

        public static string EventTypeAnalysisHalt
        {
            get
            {
                return ResourceManager.GetString("EventTypeAnalysisHalt", resourceCulture);
            }
        }

        public static string EventTypeAnalysisIfNoPulsePerformCpr
        {
            get
            {
                return ResourceManager.GetString("EventTypeAnalysisIfNoPulsePerformCpr", resourceCulture);
            }
        }

        public static string EventTypeAnalysisNoisyEcg
        {
            get
            {
                return ResourceManager.GetString("EventTypeAnalysisNoisyEcg", resourceCulture);
            }
        }

        public static string EventTypeAnalysisNoResult
        {
            // NoResult is an outcome key of its own. It is not the text shown when some other
            // analysis key is missing, because a missing key returns null instead.
            get
            {
                return ResourceManager.GetString("EventTypeAnalysisNoResult", resourceCulture);
            }
        }

        public static string EventTypeAnalysisNoShockAdvised
        {
            get
            {
                return ResourceManager.GetString("EventTypeAnalysisNoShockAdvised", resourceCulture);
            }
        }

        /// <summary>
        /// This variant differs from the plain no-shock entry only by its suffix. It has its own
        /// key and its own translations.
        /// </summary>
        public static string EventTypeAnalysisNoShockAdvisedSceLow
        {
            get
            {
                return ResourceManager.GetString("EventTypeAnalysisNoShockAdvisedSceLow", resourceCulture);
            }
        }

        public static string EventTypeAnalysisPadsOff
        {
            // PadsOff and PadsShort are separate keys for separate pad conditions; neither getter
            // checks the pads.
            get
            {
                return ResourceManager.GetString("EventTypeAnalysisPadsOff", resourceCulture);
            }
        }

        public static string EventTypeAnalysisPadsShort
        {
            get
            {
                return ResourceManager.GetString("EventTypeAnalysisPadsShort", resourceCulture);
            }
        }

        public static string EventTypeAnalysisPerformCpr
        {
            get
            {
                return ResourceManager.GetString("EventTypeAnalysisPerformCpr", resourceCulture);
            }
        }

        public static string EventTypeAnalysisShockAdvised
        {
            get
            {
                return ResourceManager.GetString("EventTypeAnalysisShockAdvised", resourceCulture);
            }
        }

        /// <summary>
        /// This is the SceHigh counterpart of the shock-advised entry, with a separate key.
        /// </summary>
        public static string EventTypeAnalysisShockAdvisedSceHigh
        {
            get
            {
                return ResourceManager.GetString("EventTypeAnalysisShockAdvisedSceHigh", resourceCulture);
            }
        }

        public static string EventTypeAnalysisStarted
        {
            get
            {
                return ResourceManager.GetString("EventTypeAnalysisStarted", resourceCulture);
            }
        }

        public static string EventTypeAnalysisStopCpr
        {
            get
            {
                return ResourceManager.GetString("EventTypeAnalysisStopCpr", resourceCulture);
            }
        }

        public static string EventTypeAnalysisUsePads
        {
            get
            {
                return ResourceManager.GetString("EventTypeAnalysisUsePads", resourceCulture);
            }
        }

        public static string EventTypeAnalyzeStatus
        {
            // This key uses Analyze rather than Analysis, so it is not part of the
            // EventTypeAnalysis names above even though it sits just after them.
            get
            {
                return ResourceManager.GetString("EventTypeAnalyzeStatus", resourceCulture);
            }
        }

        public static string EventTypeAnnotation
        {
            get
            {
                return ResourceManager.GetString("EventTypeAnnotation", resourceCulture);
            }
        }

        public static string EventTypeAsyncPace
        {
            get
            {
                return ResourceManager.GetString("EventTypeAsyncPace", resourceCulture);
            }
        }

        public static string EventTypeAudioPrompt
        {
            get
            {
                return ResourceManager.GetString("EventTypeAudioPrompt", resourceCulture);
            }
        }

        public static string EventTypeAutoPulse
        {
            // AutoPulse, AutoPulseStart and AutoPulseStop are three keys. Start and Stop are not
            // derived from the plain label.
            get
            {
                return ResourceManager.GetString("EventTypeAutoPulse", resourceCulture);
            }
        }

        public static string EventTypeAutoPulseStart
        {
            get
            {
                return ResourceManager.GetString("EventTypeAutoPulseStart", resourceCulture);
            }
        }

        public static string EventTypeAutoPulseStop
        {
            get
            {
                return ResourceManager.GetString("EventTypeAutoPulseStop", resourceCulture);
            }
        }

        public static string EventTypeBvmBreathRateTargetSet
        {
            get
            {
                return ResourceManager.GetString("EventTypeBvmBreathRateTargetSet", resourceCulture);
            }
        }

        public static string EventTypeBvmVolumeTargetSet
        {
            get
            {
                return ResourceManager.GetString("EventTypeBvmVolumeTargetSet", resourceCulture);
            }
        }

        public static string EventTypeCard
        {
            get
            {
                return ResourceManager.GetString("EventTypeCard", resourceCulture);
            }
        }

        public static string EventTypeCaseEnd
        {
            // The case-end label marks an event kind only; reading it does not end or change any
            // case.
            get
            {
                return ResourceManager.GetString("EventTypeCaseEnd", resourceCulture);
            }
        }

        public static string EventTypeCodeLog
        {
            // CodeLog and CodeMarker are different keys, despite the shared Code prefix.
            get
            {
                return ResourceManager.GetString("EventTypeCodeLog", resourceCulture);
            }
        }

        public static string EventTypeCodeMarker
        {
            get
            {
                return ResourceManager.GetString("EventTypeCodeMarker", resourceCulture);
            }
        }

        public static string EventTypeComponentStatus
        {
            get
            {
                return ResourceManager.GetString("EventTypeComponentStatus", resourceCulture);
            }
        }

        public static string EventTypeDefibState
        {
            get
            {
                return ResourceManager.GetString("EventTypeDefibState", resourceCulture);
            }
        }

        public static string EventTypeEcgAnalysisSegment
        {
            // The segment label carries no segment bounds; any times shown with it come from the
            // caller.
            get
            {
                return ResourceManager.GetString("EventTypeEcgAnalysisSegment", resourceCulture);
            }
        }

        public static string EventTypeEcgCableId
        {
            get
            {
                return ResourceManager.GetString("EventTypeEcgCableId", resourceCulture);
            }
        }

        public static string EventTypeElectrode
        {
            // EventTypeElectrode and EventElectrode are separate keys that can be worded
            // differently for the same electrode event.
            get
            {
                return ResourceManager.GetString("EventTypeElectrode", resourceCulture);
            }
        }

        public static string EventTypeEtco2Compensation
        {
            get
            {
                return ResourceManager.GetString("EventTypeEtco2Compensation", resourceCulture);
            }
        }

        public static string EventTypeFilteredEcgStatus
        {
            get
            {
                return ResourceManager.GetString("EventTypeFilteredEcgStatus", resourceCulture);
            }
        }

        public static string EventTypeGain
        {
            get
            {
                return ResourceManager.GetString("EventTypeGain", resourceCulture);
            }
        }

        public static string EventTypeIbpAlarmEnable
        {
            get
            {
                return ResourceManager.GetString("EventTypeIbpAlarmEnable", resourceCulture);
            }
        }

        public static string EventTypeIbpPulsatileAlarm
        {
            get
            {
                return ResourceManager.GetString("EventTypeIbpPulsatileAlarm", resourceCulture);
            }
        }

        public static string EventTypeIbpZero
        {
            get
            {
                return ResourceManager.GetString("EventTypeIbpZero", resourceCulture);
            }
        }

        public static string EventTypeImpedanceFault
        {
            get
            {
                return ResourceManager.GetString("EventTypeImpedanceFault", resourceCulture);
            }
        }

        public static string EventTypeLead
        {
            // This bare Lead label is one key that holds no lead name; any lead shown with it
            // comes from the caller.
            get
            {
                return ResourceManager.GetString("EventTypeLead", resourceCulture);
            }
        }

        public static string EventTypeNibpMeasure
        {
            // EventTypeNibpMeasure and EventTypeNibpMode are separate keys, and only the Mode form
            // has an Event-prefixed twin, EventNibpMode.
            get
            {
                return ResourceManager.GetString("EventTypeNibpMeasure", resourceCulture);
            }
        }

        public static string EventTypeNibpMode
        {
            // This last getter works like all the others: one literal key and the shared
            // resourceCulture go to GetString, and the result is returned unchanged.
            get
            {
                return ResourceManager.GetString("EventTypeNibpMode", resourceCulture);
            }
        }
    }
}
