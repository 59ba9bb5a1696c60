/*
 * Adapts the shared VersatileXParser to M2 recordings. InitializeParseResults fills in a default
 * configuration and builds per-channel multipliers in an InternalData stored under the
 * "PARSE_VULCAN_DATA" key. ParseDeviceConfigurationElement dereferences that entry, so
 * initialization must run before it. It also overwrites parts of the default configuration from
 * the recording. The annotation and pace handlers turn selected numeric codes into events at the
 * current parse time. ParseDateTime tries two fixed timestamp layouts before a culture-dependent
 * fallback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace RALBEREN.EvmeFen.Parser
{
   /// <summary>
   /// The fixed GUID gives the class a stable COM identity, and IDefibParserEvents is declared as
   /// its COM event source.
   /// </summary>
   [Guid("08A5A127-97F6-4EF6-9E24-71433135445F")]
   [ComSourceInterfaces(typeof(IDefibParserEvents))]
   public class M2Parser : VersatileXParser
   {
      // The M2 configuration's field names are in none of the files. Each holds its own name, as a
      // hidden string is handed back undecoded, so no field of a real M2 recording matches.
      private const string IdOfDataFileVersion = "IdOfDataFileVersion";
      private const string IdOfDataFileRevision = "IdOfDataFileRevision";
      private const string IdOfValidDataChannels = "IdOfValidDataChannels";
      private const string IdOfSytemPeakRecordSize = "IdOfSytemPeakRecordSize";
      private const string IdOfMinPriorToLastPeakRecordSize = "IdOfMinPriorToLastPeakRecordSize";
      private const string IdOfUnitSerialNumber = "IdOfUnitSerialNumber";
      private const string IdOfN5Size = "IdOfN5Size";
      private const string IdOfHs3Size = "IdOfHs3Size";
      private const string IdOfTwelveLSize = "IdOfTwelveLSize";
      private const string IdOfFirmwareVersions = "IdOfFirmwareVersions";
      private const string IdOfXSeriesChannelPostAnalysisEnableMap = "IdOfXSeriesChannelPostAnalysisEnableMap";
      private const string SerialNumber = "SerialNumber";
      private const string TripacCodeVersion = "TripacCodeVersion";
      private const string AmcCodeVersion = "AmcCodeVersion";
      private const string PracCodeVersion = "PracCodeVersion";
      private const string Software = "Software";
      private const string BoostCodeVersion = "BoostCodeVersion";
      private const string VF2CodeVersion = "VF2CodeVersion";
      private const string ControlApplicationBuildVersion = "ControlApplicationBuildVersion";
      private const string BootApplicationBuildVersion = "BootApplicationBuildVersion";
      private const string DefibInterfaceLibraryBuildVersion = "DefibInterfaceLibraryBuildVersion";
      private const string Etco2ModuleFpgaVersion = "Etco2ModuleFpgaVersion";
      private const string Etco2ModuleUco2Version = "Etco2ModuleUco2Version";
      private const string Etco2ModuleUco3Version = "Etco2ModuleUco3Version";
      private const string Id = "Id";
      private const string Value = "Value";

      public M2Parser()
      {
         Model = DefibType.M2;
      }

      protected override string AudioFileExtension => string.Empty;

      /// <summary>
      /// Configuration values set here are only defaults: the serial number, unit id, software
      /// versions and both continuous-monitoring flags can later be replaced by
      /// ParseDeviceConfigurationElement.
      /// </summary>
      protected override void InitializeParseResults(ParseResults parseResults)
      {
         parseResults.SuppressHighWaterMode = true;

         parseResults.DefibConfig = new DefibConfig
         {
            Biphasic = true,
            ContinuousEtco2 = true,
            ContinuousSpo2 = true,
            Encrypted = false,
            Etco2 = Co2Units.Mmhg,
            Length = 0,
            Model = DefibType.M2,
            Pressure = PressureUnits.Mmhg,
            Temperature = TemperatureUnit.Fahrenheit,
            TwelveLeadPrint = TwelveLeadPrintFormat.Standard,
            TwelveLeadPrintAnalysis = true,
            TwelveLeadPrintMeasurements = true
         };

         var internalData = new InternalData();
         var channelNdx = 0;
         //init scalars
         var maxChannelType = Enum.GetValues(typeof(ChannelType)).Cast<short>().Max();
         var npsu = ScalarType.NanovoltsPerStoredUnit;
         for (channelNdx = 0; channelNdx <= maxChannelType; channelNdx++) //simple by default
         {
            internalData.ChannelScalarTypes.Add(ScalarType.SimpleMultiplier);
            internalData.ChannelScalars.Add(1);
         }
         //set scalars
         internalData.ChannelScalarTypes[1] = npsu;
         internalData.ChannelScalarTypes[2] = npsu;
         internalData.ChannelScalarTypes[3] = npsu;
         internalData.ChannelScalarTypes[4] = npsu;
         internalData.ChannelScalarTypes[5] = npsu;
         internalData.ChannelScalarTypes[6] = npsu;
         internalData.ChannelScalarTypes[7] = npsu;
         internalData.ChannelScalarTypes[8] = npsu;
         internalData.ChannelScalarTypes[9] = npsu;
         internalData.ChannelScalarTypes[10] = npsu;
         internalData.ChannelScalarTypes[11] = npsu;
         internalData.ChannelScalarTypes[12] = npsu;
         internalData.ChannelScalarTypes[13] = npsu;
         internalData.ChannelScalarTypes[14] = npsu;
         // For channels 1 to 14 these are not multipliers yet: channel 1's 5230 becomes 1,000,000
         // / 5230 ≈ 191.2, and 1225 becomes about 816.3. Channels 15, 40–42, 48, 49, 250 and 251
         // use their values unchanged.
         internalData.ChannelScalars[1] = 5230;
         internalData.ChannelScalars[2] = 1225;
         internalData.ChannelScalars[3] = 1225;
         internalData.ChannelScalars[4] = 1225;
         internalData.ChannelScalars[5] = 1225;
         internalData.ChannelScalars[6] = 1225;
         internalData.ChannelScalars[7] = 1225;
         internalData.ChannelScalars[8] = 1225;
         internalData.ChannelScalars[9] = 1225;
         internalData.ChannelScalars[10] = 1225;
         internalData.ChannelScalars[11] = 1225;
         internalData.ChannelScalars[12] = 1225;
         internalData.ChannelScalars[13] = 1225;
         internalData.ChannelScalars[14] = 1225;
         internalData.ChannelScalars[15] = 100;
         internalData.ChannelScalars[40] = 10; internalData.ChannelScalars[41] = 10; internalData.ChannelScalars[42] = 10;
         internalData.ChannelScalars[48] = 1000; internalData.ChannelScalars[49] = 100;
         internalData.ChannelScalars[250] = 10;
         internalData.ChannelScalars[251] = 10;

         //channels converted from (uV or uOhm per stored unit) to (nV or mOhm per stored unit)
         for (channelNdx = 0; channelNdx < internalData.ChannelScalars.Count; channelNdx++)
         {
            // The loop covers the whole scalar list, so channel 0 and every channel not set above
            // end up with a multiplier of 1. Only the per-unit types divide; a zero scalar there
            // would give an infinite multiplier, but none is set here.
            var channelScalarChangedEvent = internalData.ChannelScalarTypes[channelNdx];
            var channelScalar = internalData.ChannelScalars[channelNdx];
            switch (channelScalarChangedEvent)
            {
               case ScalarType.SimpleMultiplier:
                  internalData.SetChannelMultiplier(channelNdx, channelScalar);
                  break;
               case ScalarType.NanovoltsPerStoredUnit:
               case ScalarType.MicroOhmsPerStoredUnit:
                  internalData.SetChannelMultiplier(channelNdx, 1000000.0 / channelScalar);
                  break;
            }
         }

         // Later handlers read this entry back by the same key string, so both must stay in step.
         parseResults.InternalData["PARSE_VULCAN_DATA"] = internalData; //so it's stored here
      }

      /// <summary>
      /// Returns M2 for any value, including null or empty.
      /// </summary>
      protected override DefibType CalculateModelFromSerialNumber(string value)
      {
         return DefibType.M2;
      }

      /// <summary>
      /// Copies identity, versions and channel-enable flags from a device-configuration element
      /// into the results; most integer fields are read only for the diagnostics line. The serial
      /// number is taken only while none is set, so the first element seen supplies it and the same
      /// value also fills FullSerialNumber. The InternalData stored by InitializeParseResults is
      /// dereferenced here, so that call must come first.
      /// </summary>
      internal override void ParseDeviceConfigurationElement(ReaderObject reader, ParseResults parseResults)
      {
         if (string.IsNullOrEmpty(parseResults.DefibConfig.SerialNumber))
         {
            parseResults.DefibConfig.SerialNumber = reader.Value<string>(SerialNumber, false);
            parseResults.DefibConfig.FullSerialNumber = reader.Value<string>(SerialNumber, false);
         }
         var idOfDataFileVersion = reader.Value<int>(IdOfDataFileVersion, false);
         var idOfDataFileRevision = reader.Value<int>(IdOfDataFileRevision, false);
         var channelMap = reader.Value<int>(IdOfValidDataChannels, false);
         var systemPeakRecordSize = reader.Value<int>(IdOfSytemPeakRecordSize, false);
         var idOfMinPriorToLastPeakRecordSize = reader.Value<int>(IdOfMinPriorToLastPeakRecordSize, false);
         var idOfUnitSerialNumber = reader.Value<string>(IdOfUnitSerialNumber, false);
         var idOfN5Size = reader.Value<int>(IdOfN5Size, false);
         var idOfHs3Size = reader.Value<int>(IdOfHs3Size, false);
         var idOfTwelveLSize = reader.Value<int>(IdOfTwelveLSize, false);
         parseResults.DefibConfig.UnitId = idOfUnitSerialNumber;
         // X4 prints the channel map as upper-case hex padded to at least four digits, so a map of
         // 31 shows as 0x001F.
         DiagnosticsWriteLine($"Serial Number = {parseResults.DefibConfig.SerialNumber}.  Data version = {idOfDataFileVersion}.{idOfDataFileRevision}" +
                              $" valid data channels = 0x{channelMap:X4}, PeakRecSize = {systemPeakRecordSize}, MinPrior={idOfMinPriorToLastPeakRecordSize}, UnitId={parseResults.DefibConfig.UnitId}" +
                              $", N5 Size={idOfN5Size}, HS3Size={idOfHs3Size}, 12LSize={idOfTwelveLSize}");
         //software versions
         var versionsObj = reader.ValueObject(IdOfFirmwareVersions);
         // Without a firmware-versions object, Software and Versions keep what they held. With
         // one, Versions is replaced by a new dictionary keyed by the constant names.
         if (versionsObj != null)
         {
            var tripacCodeVersion = versionsObj.Value<string>(TripacCodeVersion, false);
            var amcCodeVersion = versionsObj.Value<string>(AmcCodeVersion, false);
            var pracCodeVersion = versionsObj.Value<string>(PracCodeVersion, false);
            var software = versionsObj.Value<string>(Software, false);
            var boostCodeVersion = versionsObj.Value<string>(BoostCodeVersion, false);
            var vF2CodeVersion = versionsObj.Value<string>(VF2CodeVersion, false);
            var controlApplicationBuildVersion = versionsObj.Value<string>(ControlApplicationBuildVersion, false);
            var bootApplicationBuildVersion = versionsObj.Value<string>(BootApplicationBuildVersion, false);
            var defibInterfaceLibraryBuildVersion = versionsObj.Value<string>(DefibInterfaceLibraryBuildVersion, false);
            var etco2ModuleFpgaVersion = versionsObj.Value<string>(Etco2ModuleFpgaVersion, false);
            var etco2ModuleUco2Version = versionsObj.Value<string>(Etco2ModuleUco2Version, false);
            var etco2ModuleUco3Version = versionsObj.Value<string>(Etco2ModuleUco3Version, false);
            parseResults.DefibConfig.Software = software;
            parseResults.DefibConfig.Versions = new Dictionary<string, string>{
               {TripacCodeVersion, tripacCodeVersion},
               {AmcCodeVersion, amcCodeVersion},
               {PracCodeVersion, pracCodeVersion},
               {Software, software},
               {BoostCodeVersion, boostCodeVersion},
               {VF2CodeVersion, vF2CodeVersion},
               {ControlApplicationBuildVersion, controlApplicationBuildVersion},
               {BootApplicationBuildVersion, bootApplicationBuildVersion},
               {DefibInterfaceLibraryBuildVersion, defibInterfaceLibraryBuildVersion},
               {Etco2ModuleFpgaVersion, etco2ModuleFpgaVersion},
               {Etco2ModuleUco2Version, etco2ModuleUco2Version},
               {Etco2ModuleUco3Version, etco2ModuleUco3Version}
            };
            DiagnosticsWriteLine($"{TripacCodeVersion}: {tripacCodeVersion}, {AmcCodeVersion}: {amcCodeVersion}, {PracCodeVersion}: {pracCodeVersion}, {Software}: {software}" +
                                 $", {BoostCodeVersion}: {boostCodeVersion}, {VF2CodeVersion}: {vF2CodeVersion}" +
                                 $", {ControlApplicationBuildVersion}: {controlApplicationBuildVersion}, {BootApplicationBuildVersion}: {bootApplicationBuildVersion}" +
                                 $", {DefibInterfaceLibraryBuildVersion}: {defibInterfaceLibraryBuildVersion}, {Etco2ModuleFpgaVersion}: {etco2ModuleFpgaVersion}" +
                                 $", {Etco2ModuleUco2Version}: {etco2ModuleUco2Version}, {Etco2ModuleUco3Version}: {etco2ModuleUco3Version}");
         }

         (parseResults.InternalData["PARSE_VULCAN_DATA"] as InternalData).UseDefibBasedCompressions = true;
         var channelEnableMap = reader.Value<int>(IdOfXSeriesChannelPostAnalysisEnableMap, false);

         // Each flag tests one bit, idBitValueN testing bit N-1, and bits 6, 7, 14 and 15 are not
         // read. Only bits 4 and 9 change the configuration. For a map of 0x0210 (528) both are
         // set, so ContinuousSpo2 and ContinuousEtco2 become true; a map without them sets both
         // false, replacing the defaults.
         var idBitValue1 = (channelEnableMap & 0x0001) == 0x0001;
         var idBitValue2 = (channelEnableMap & 0x0002) == 0x0002;
         var idBitValue3 = (channelEnableMap & 0x0004) == 0x0004;
         var idBitValue4 = (channelEnableMap & 0x0008) == 0x0008;
         var idBitValue5 = (channelEnableMap & 0x0010) == 0x0010;
         var idBitValue6 = (channelEnableMap & 0x0020) == 0x0020;
         var idBitValue9 = (channelEnableMap & 0x0100) == 0x0100;
         var idBitValue10 = (channelEnableMap & 0x0200) == 0x0200;
         var idBitValue11 = (channelEnableMap & 0x0400) == 0x0400;
         var idBitValue12 = (channelEnableMap & 0x0800) == 0x0800;
         var idBitValue13 = (channelEnableMap & 0x1000) == 0x1000;
         var idBitValue14 = (channelEnableMap & 0x2000) == 0x2000;
         var idBitValue17 = (channelEnableMap & 0x10000) == 0x10000;
         parseResults.DefibConfig.ContinuousEtco2 = idBitValue10;
         parseResults.DefibConfig.ContinuousSpo2 = idBitValue5;
         DiagnosticsWriteLine($"ChannelPostAnalysisEnableMap: ecg:{idBitValue1}, cp:{idBitValue2}, ep:{idBitValue3}, ttf:{idBitValue4}, " +
                              $"spo2:{idBitValue5}, bp1:{idBitValue6}, bp2:{idBitValue9}, etco2:{idBitValue10}, prerte8:{idBitValue11}, " +
                              $"prevol8:{idBitValue12}, prerte13:{idBitValue13}, prevol13:{idBitValue14}" +
                              $", 12L:{idBitValue17}");
      }

      /// <summary>
      /// Maps seven annotation codes directly to events stamped with the current
      /// parseResults.Second and Millisecond, and sends any other code to the base handler. The
      /// code comes from the Value field; the Id string is used only in the diagnostics line.
      /// </summary>
      internal override void ParseAnnotationEvtElement(ReaderObject reader, ParseResults parseResults)
      {
         var idString = reader.Value<string>(Id, false);
         var idInt = reader.Value<int>(Value, true);
         // ReSharper disable once UnusedVariable
         var internalData = parseResults.InternalData["PARSE_VULCAN_DATA"] as InternalData;
         switch (idInt)
         {
            case 4104:
               AddEvent(parseResults, new EventPace(parseResults.Second, parseResults.Millisecond, PacerState.PacePulseDurationError));
               break;
            case 4110:
               AddEvent(parseResults, new EventSystemMode(parseResults.Second, parseResults.Millisecond, SystemMode.Monitor));
               break;
            case 4108:
               AddEvent(parseResults, new EventAlarmButtonStatus(parseResults.Second, parseResults.Millisecond, AlarmButtonStatus.Off));
               break;
            case 4112:
               AddEvent(parseResults, new EventImpedanceFault(parseResults.Second, parseResults.Millisecond, false, ImpedanceFaultSource.Pads));
               break;
            case 4125:
               AddEvent(parseResults, new EventDefibState(parseResults.Second, parseResults.Millisecond, DefibState.Failure));
               break;
            case 4127:
               AddEvent(parseResults, new EventAudioPrompt(parseResults.Second, parseResults.Millisecond, AudioPrompt.PushHarder));
               break;
            case 4128:
               AddEvent(parseResults, new EventAudioPrompt(parseResults.Second, parseResults.Millisecond, AudioPrompt.GoodCompressions));
               break;
            default:
               base.ParseAnnotationEvtElement(reader, parseResults);
               break;
         }
         // Casting to XidCode prints the enum name when the code is a defined member and the plain
         // number otherwise.
         DiagnosticsWriteLine($@"id: {idString}, value: {idInt}, tag:{(XidCode)idInt}");
      }

      /// <summary>
      /// Only three pace codes are handled. 304 adds just a pacer-off event and skips the base
      /// handler. 313 adds a manual-pace mode change and an enter-pacing event, then also runs the
      /// base handler. 306 goes only to the base handler. Any other value produces nothing, not
      /// even a base call.
      /// </summary>
      internal override void ParsePaceEvtElement(ReaderObject reader, ParseResults parseResults)
      {
         var value = reader.Value<int>(Value, true);
         // ReSharper disable once UnusedVariable
         var internalData = parseResults.InternalData["PARSE_VULCAN_DATA"] as InternalData;
         switch (value)
         {
            case 306:
               base.ParsePaceEvtElement(reader, parseResults);
               break;
            case 304:
               AddEvent(parseResults, new EventPace(parseResults.Second, parseResults.Millisecond, PacerState.Off));
               break;
            case 313:
               AddEvent(parseResults, new EventSystemMode(parseResults.Second, parseResults.Millisecond, SystemMode.ManualPace));
               AddEvent(parseResults, new EventPace(parseResults.Second, parseResults.Millisecond, PacerState.EnterPacing));
               base.ParsePaceEvtElement(reader, parseResults);
               break;
         }
      }

      /// <summary>
      /// The input must not be null, since it is upper-cased before the exact parse.
      /// </summary>
      internal override DateTime ParseDateTime(string dateTimeValue)
      {
         //2017-07-25T05:27:30Z
         //07/25/2017 05:27:30 UTC
         var dtResult = DateTime.Now;
         // The exact formats below are tried first, and a culture-dependent parse is only a
         // fallback.
         // The input is upper-cased so that a lower-case UTC suffix still matches the quoted
         // literal. Exact matches are adjusted to universal time, with the zone assumed to be
         // universal when none is given.
         if (DateTime.TryParseExact(
            dateTimeValue.ToUpperInvariant(),
            new[] { DateTimeFormats.UniversalWithZ.Text, "MM/dd/yyyy HH:mm:ss 'UTC'" },
            System.Globalization.CultureInfo.InvariantCulture,
            System.Globalization.DateTimeStyles.AdjustToUniversal | System.Globalization.DateTimeStyles.AssumeUniversal,
            out dtResult)) return dtResult;
         // The fallback parses the original, not the upper-cased, string with default styles, so
         // its result is not adjusted to universal time as the exact path's is.
         DateTime.TryParse(dateTimeValue, out dtResult);
         // If both parses fail, TryParse leaves DateTime.MinValue, not the current time, and
         // that value is returned.
         return dtResult;
      }
   }
}
