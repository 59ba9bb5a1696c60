/*
 * Decodes one family of defibrillator recordings: big-endian binary blocks, each a length byte and
 * mostly a 4-byte timestamp, plus an optional Speex audio track. The base parser dispatches each
 * block to the overrides here. Each override reads its fields, adds events or vitals to the shared
 * ParseResults, and then seeks past any unread bytes so the next block starts aligned. ReadTime is
 * shared by all timed blocks and keeps a running time in tenths of a second, which every event
 * turns into whole seconds plus milliseconds. ExtractRecordFile reuses the header decoder to name
 * a copied record file.
 */
namespace RALBEREN.EvmeFen.Parser
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Runtime.InteropServices;
    using System.Text;

    using RALBEREN.EvmeFen.Utilities.Speex;
    using RALBEREN.EvmeFen.Utils;

    using IO = System.IO;


    /// <summary>
    /// Exposes the parser's events to COM clients through IDefibParserEvents, with a fixed class
    /// GUID for registration.
    /// </summary>
    [
        ComSourceInterfaces(typeof(IDefibParserEvents)),
        Guid("DFDC169A-7ABE-41b4-812F-25448316244D")
    ]
    public class Aed3Parser : AedParser
    {
        /// <summary>
        /// Created on the first audio block that has an output target and kept for the rest of the
        /// parse, so its running output size tells later blocks how much audio has already been
        /// written.
        /// </summary>
        private SpeexConverter speexConverter;


        /// <summary>
        /// Sets the fixed layout values the base parser relies on. The 4-byte timestamp must match
        /// what ReadTime returns, or every timed block is dropped. With 25 CPR samples per block at
        /// 125 samples per second, one CPR block spans 25 / 125 = 0.2 s.
        /// </summary>
        public Aed3Parser()
        {
            this.Model = DefibType.Aed3;

            this.HeaderLength = -1;
            this.TimestampLength = 4; // 32-bit int
            this.SamplesPerBlockCpr = 25;
            this.SamplesPerSecondCpr = 125;
        }


        /// <summary>
        /// An audio prompt block is a timestamp followed by a single prompt code byte, so 4 + 1 = 5
        /// bytes.
        /// </summary>
        protected override int GetAudioPromptBlockLength()
        {
            return this.TimestampLength + 1;
        }


        /// <summary>
        /// Maps the device's prompt code byte to the shared AudioPrompt enum. The code numbers are
        /// sparse, so any code not listed, for example 2 or 4, falls through to Unknown rather than
        /// failing.
        /// </summary>
        protected override AudioPrompt RawValueToAudioPrompt(byte value)
        {
            switch (value)
            {
                case 0:     return AudioPrompt.AnalysisHalted;
                case 1:     return AudioPrompt.AttachPadsToPatientsBareChest;
                case 3:     return AudioPrompt.CallForHelp;
                case 5:     return AudioPrompt.CheckBreathing;
                case 7:     return AudioPrompt.CheckPads;
                case 10:    return AudioPrompt.CheckResponsiveness;
                case 12:    return AudioPrompt.ContinueCpr;
                case 18:    return AudioPrompt.GiveTwoBreaths;
                case 19:    return AudioPrompt.GoodCompressions;
                case 34:    return AudioPrompt.NoShockAdvised;
                case 35:    return AudioPrompt.NoShockDelivered;
                case 38:    return AudioPrompt.NonRescueMode;
                case 40:    return AudioPrompt.One;
                case 41:    return AudioPrompt.OpenAirway;
                case 43:    return AudioPrompt.PatientStill;
                case 44:    return AudioPrompt.PlugInPadsCable;
                case 45:    return AudioPrompt.PressFlashingShockButton;
                case 48:    return AudioPrompt.PushHarder;
                case 50:    return AudioPrompt.ReleaseShockButton;
                case 52:    return AudioPrompt.ChangeBattery;
                case 59:    return AudioPrompt.ShockAdvised;
                case 60:    return AudioPrompt.ShockDelivered;
                case 62:    return AudioPrompt.DontTouchPatientAnalyzing;
                case 63:    return AudioPrompt.DontTouchPatient;
                case 64:    return AudioPrompt.StayCalm;
                case 65:    return AudioPrompt.StopCpr;
                case 70:    return AudioPrompt.Two;
                case 71:    return AudioPrompt.UnitFailed;
                case 72:    return AudioPrompt.UnitOk;
                case 75:    return AudioPrompt.AttachCorrectElectrode;
                case 78:    return AudioPrompt.AdultPads;
                case 79:    return AudioPrompt.PediatricPads;
                case 80:    return AudioPrompt.StartCpr;
                case 83:    return AudioPrompt.ShockWillBeDeliveredInThree;
                case 84:    return AudioPrompt.AutomaticDefibrillator;
                case 85:    return AudioPrompt.FullyReleaseAfterEachCompression;
                case 86:    return AudioPrompt.AdultPatientSelected;
                case 90:    return AudioPrompt.AttachPadsToChildsBackAndChest;
                case 91:    return AudioPrompt.ChildPatientSelected;
                case 94:    return AudioPrompt.OpenPadPackage;
                case 96:    return AudioPrompt.PushToMatchTheTone;
                case 98:    return AudioPrompt.IfPatientIsAChildPressChildButton;
                case 100:   return AudioPrompt.CutOrTearClothingToExposePatientsBareChest;
                case 101:   return AudioPrompt.CompletelyRemoveTheChildsShirtCuttingOrTearingIfNeeded;
                case 102:   return AudioPrompt.RemovePadPackage;
                case 106:   return AudioPrompt.ReplacePads;
                case 107:   return AudioPrompt.UnitPoweringOff;
                case 108:   return AudioPrompt.BatteryHasBeenReplaced;
                case 109:   return AudioPrompt.CprOnlyMode;
                case 110:   return AudioPrompt.TouchRedButtonIfThisIsAnEmergency;
                case 111:   return AudioPrompt.AttachBluePadToChildsBack;
                case 112:   return AudioPrompt.TearPurpleSensorFromGreenPad;
                case 113:   return AudioPrompt.PlacePurpleSensorOnGreenPad;
                case 114:   return AudioPrompt.AttachGreenPadToCenterOfChildsChest;
                case 115:   return AudioPrompt.TrainingBatteryDetected;
            }
            return AudioPrompt.Unknown;
        }


        /// <summary>
        /// Reads a shock block: length, timestamp, three big-endian shorts, then six single bytes,
        /// 4 + 6 + 6 = 16 bytes in all. It adds a shock event and a patient-impedance event at the
        /// block's time, then skips the rest of the block.
        /// </summary>
        protected override void ProcessDefibShockBlock(IO.BinaryReader br, ref int runningTime, ref int rolloverCount, ParseResults parseResults)
        {
            var blockLength = br.ReadByte();
            // If the block is judged corrupt, nothing more of it is read here and no events are
            // added.
            if (this.IsCorrupt(br, blockLength))
                return;

            var bytesRead = this.ReadTime(br, ref runningTime, ref rolloverCount, parseResults);
            // ReadTime always reports 4 bytes, so this guard only holds back the block when
            // TimestampLength has a different value.
            if (bytesRead != this.TimestampLength)
                return;

            var finalThoracicCompTimeLsw    = IPAddress.NetworkToHostOrder(br.ReadInt16());
            bytesRead                       += 2;
            var finalCompTime               = IPAddress.NetworkToHostOrder(br.ReadInt16());
            bytesRead                       += 2;
            var finalCprTime                = IPAddress.NetworkToHostOrder(br.ReadInt16());
            bytesRead                       += 2;

            var amsVin                      = br.ReadByte();
            bytesRead                       += 1;
            var deliveredEnergyIndex        = br.ReadByte();
            bytesRead                       += 1;
            var deliveredEnergyRev3         = br.ReadByte();
            bytesRead                       += 1;
            
            // The byte is treated as a zero-based shock number: a stored 0 gives ShockCount 1, and
            // 2 gives 3. The same raw byte also goes into the shock event.
            this.ShockCount                 = deliveredEnergyRev3 + 1;

            var tbdStart                    = br.ReadByte();
            bytesRead                       += 1;
            var tbdEnd                      = br.ReadByte();
            bytesRead                       += 1;
            var activeCompRate              = br.ReadByte();
            bytesRead                       += 1;

            // Turns the energy index byte into Joules through a fixed table that is
            // several-to-one. For example, index 5 gives 70 J and index 17 gives 200 J. Indices 0
            // and 14, and any index above 20, leave the value at 0.
            short deliveredEnergyActual     = 0; // in Joules
            switch (deliveredEnergyIndex)
            {
                case 0:
                case 14: deliveredEnergyActual = 0; break;
                case 1: deliveredEnergyActual =  50; break;
                case 2:
                case 3: deliveredEnergyActual =  50; break;
                case 4:
                case 5:
                case 6: deliveredEnergyActual =  70; break;
                case 7:
                case 8:
                case 9: deliveredEnergyActual =  85; break;
                case 10:
                case 15: deliveredEnergyActual = 120; break;
                case 11:
                case 12: deliveredEnergyActual = 150; break;
                case 13:
                case 16:
                case 17:
                case 18:
                case 19:
                case 20: deliveredEnergyActual = 200; break;
            }

            // Impedance comes from the second short divided by ten and truncated. For example, 853
            // gives 85.
            short iOhm = (short)(finalCompTime / 10.0);

            if (parseResults.Events != null)
            {
                // Event time splits the tenths-of-a-second running time into whole seconds and
                // milliseconds. For example, 1234 gives 123 s and 400 ms.
                parseResults.Events.Add(new EventShock(
                    runningTime / 10,
                    (runningTime % 10) * 100,
                    deliveredEnergyActual,
                    deliveredEnergyRev3));

                parseResults.Events.Add(new EventPatientImpedance(
                    runningTime / 10,
                    (runningTime % 10) * 100,
                    iOhm));
            }

            base.DiagnosticsWriteLine(
                i.eg(-2013787319),
                i.eg(-2013787208),
                br.BaseStream.Position,
                parseResults.ElapsedTime.TotalSeconds,
                string.Format(i.eg(-2013787235),
                    deliveredEnergyActual, deliveredEnergyRev3, iOhm,
                    finalThoracicCompTimeLsw, finalCprTime, amsVin,
                    tbdStart, tbdEnd, activeCompRate));

            // blockLength counts the bytes after the length byte. For example, a length of 20 with
            // 16 read skips 4 bytes, so fields added to the block later do not break alignment.
            br.BaseStream.Seek(blockLength - bytesRead, IO.SeekOrigin.Current);
        }


        /// <summary>
        /// Reads a CPR compression block: timestamp, one big-endian int and five big-endian shorts,
        /// 4 + 4 + 10 = 18 bytes. It records one compression vital with rate, count and depth.
        /// </summary>
        protected override void ProcessCprCompressionBlock(IO.BinaryReader br, ref int runningTime, ref int rolloverCount, ParseResults parseResults, ref int lastIndex, IList<IVital> vitals)
        {
            var blockLength = br.ReadByte();
            if (this.IsCorrupt(br, blockLength))
                return;

            var bytesRead = this.ReadTime(br, ref runningTime, ref rolloverCount, parseResults);
            if (bytesRead != this.TimestampLength)
                return;

            var cprStartTime                = IPAddress.NetworkToHostOrder(br.ReadInt32());
            bytesRead                       += 4;
            var thoracicAvgChange           = IPAddress.NetworkToHostOrder(br.ReadInt16());
            bytesRead                       += 2;
            var compCount                   = IPAddress.NetworkToHostOrder(br.ReadInt16());
            bytesRead                       += 2;
            var compRate                    = IPAddress.NetworkToHostOrder(br.ReadInt16());
            bytesRead                       += 2;
            var thoracicImpedanceBaseline   = IPAddress.NetworkToHostOrder(br.ReadInt16());
            bytesRead                       += 2;
            var compDepthRaw                = IPAddress.NetworkToHostOrder(br.ReadInt16());
            bytesRead                       += 2;

            // A null vitals list means vitals are not being collected. The fields are still read
            // so the byte count and the final seek stay correct.
            if (vitals != null)
            {
                vitals.Add(new VitalCprCompression(
                    runningTime / 10,
                    (runningTime % 10) * 100,
                    compRate,
                    compCount,
                    compDepthRaw / 100.0f));
            }

            base.DiagnosticsWriteLine(
                i.eg(-2013787319),
                i.eg(-2013787558),
                br.BaseStream.Position,
                parseResults.ElapsedTime.TotalSeconds,
                string.Format(i.eg(-2013787461),
                    compRate, compCount, thoracicAvgChange,
                    cprStartTime, thoracicImpedanceBaseline, compDepthRaw));

            br.BaseStream.Seek(blockLength - bytesRead, IO.SeekOrigin.Current);
        }


        /// <summary>
        /// Decodes an electrode status block: an impedance code byte, then an electrode type byte.
        /// Validity is decided from both, and it persists across blocks through the ref flags.
        /// </summary>
        protected override void ProcessElectrodeStatusBlock(IO.BinaryReader br, ref int runningTime, ref int rolloverCount, ParseResults parseResults, ref bool electrodeValid, ref bool isEcgThreeLead)
        {
            var blockLength = br.ReadByte();
            if (this.IsCorrupt(br, blockLength))
                return;

            var bytesRead = this.ReadTime(br, ref runningTime, ref rolloverCount, parseResults);
            if (bytesRead != this.TimestampLength)
                return;

            // Any impedance code above 8 leaves the status NotValid and the fault flag false.
            var impedanceStatus = PatientImpedance.NotValid;
            var electrodeFaultOk = false;
            // Only codes 1, 2, 3, 6 and 8 mark the impedance as acceptable. Shorts, opens,
            // lead-off and invalid readings leave electrodeFaultOk false.
            var candidateImpedanceCode = br.ReadByte();
            switch (candidateImpedanceCode)
            {
                case 0: impedanceStatus = PatientImpedance.Short; break;

                case 1: impedanceStatus = PatientImpedance.Below22;
                        electrodeFaultOk = true;
                        break;

                case 2: impedanceStatus = PatientImpedance.BelowMid;
                        electrodeFaultOk = true;
                        break;

                case 3: impedanceStatus = PatientImpedance.AboveMid;
                        electrodeFaultOk = true;
                        break;

                case 4: impedanceStatus = PatientImpedance.Open; break;

                case 5: impedanceStatus = PatientImpedance.NotValid; break;

                case 6: impedanceStatus = PatientImpedance.Above61;
                        electrodeFaultOk = true;
                        break;

                case 7: impedanceStatus = PatientImpedance.EcgLeadOff; break;

                case 8: impedanceStatus = PatientImpedance.EcgLeadOn;
                        electrodeFaultOk = true;
                        break;
            }
            bytesRead++;

            var electrodeType = ElectrodeType.Unknown;
            // Reset on every electrode block; nothing in this method sets it back to true.
            isEcgThreeLead = false;
            var candidateElectrodeCode = br.ReadByte();
            // An open electrode is always invalid. A recognised pad type is valid only when the
            // impedance code was acceptable. Codes not listed leave the type Unknown and leave the
            // caller's electrodeValid unchanged from the previous block.
            switch (candidateElectrodeCode)
            {
                case 0:
                    electrodeType = ElectrodeType.Open;
                    electrodeValid = false;
                    break;

                case 5:
                case 20:
                    electrodeType = ElectrodeType.Simulator;
                    electrodeValid = electrodeFaultOk;
                    break;

                case 6:
                    electrodeType = ElectrodeType.Trainer;
                    electrodeValid = electrodeFaultOk;
                    break;

                case 13:
                    electrodeType = ElectrodeType.MegaCprAdult;
                    electrodeValid = electrodeFaultOk;
                    break;

                case 15:
                    electrodeType = ElectrodeType.StatPadzPed;
                    electrodeValid = electrodeFaultOk;
                    break;

                case 16:
                    electrodeType = ElectrodeType.StatPadzAdult;
                    electrodeValid = electrodeFaultOk;
                    break;

                case 19:
                    electrodeType = ElectrodeType.Universal;
                    electrodeValid = electrodeFaultOk;
                    break;
            }
            bytesRead++;

            // The skip to the block end happens before the events are added, so the stream
            // position logged below is already at the next block.
            br.BaseStream.Seek(blockLength - bytesRead, IO.SeekOrigin.Current);

            // CheckPadsStatus runs only when events are being collected.
            if (parseResults.Events != null)
            {
                parseResults.Events.Add(new EventElectrode(
                    runningTime / 10,
                    (runningTime % 10) * 100,
                    electrodeValid ? ComponentStatus.Normal : ComponentStatus.Fault,
                    electrodeType,
                    impedanceStatus,
                    ElectrodePlatform.Unspecified));

                this.CheckPadsStatus(electrodeType);

                if (isEcgThreeLead && electrodeFaultOk)
                    parseResults.Events.Add(new EventSystemMode(runningTime / 10, (runningTime % 10) * 100, SystemMode.AutoMonitor));
            }

            base.DiagnosticsWriteLine(
                i.eg(-2013787319),
                i.eg(-2013787860),
                br.BaseStream.Position,
                parseResults.ElapsedTime.TotalSeconds,
                string.Format(i.eg(-2013787856),
                    electrodeType, candidateElectrodeCode, impedanceStatus, candidateImpedanceCode));
        }


        /// <summary>
        /// Decodes an audio block of three fixed-size Speex frames into the output wav stream,
        /// padding silence first when the stream has fallen behind the block's timestamp. Without
        /// an audio target, only the timestamp is read and the frames are skipped by the final
        /// seek.
        /// </summary>
        protected override void ProcessAudioBlock(IO.BinaryReader br, ref int runningTime, ref int rolloverCount, ParseResults parseResults, IO.Stream wavFileOut)
        {
            var blockLength = br.ReadByte();
            if (this.IsCorrupt(br, blockLength))
                return;

            var bytesRead = this.ReadTime(br, ref runningTime, ref rolloverCount, parseResults);
            if (bytesRead != this.TimestampLength)
                return;

            if (!string.IsNullOrEmpty(parseResults.AudioFileTarget))
            {
                if (null == this.speexConverter)
                    this.speexConverter = new SpeexConverter();


                // There several sources of delay between the time stamp of the ATRK
                // block and the audio starting at the defib. The first is the delay
                // between the time stamp itself and the time at the beginning of the
                // ATRK block. The second is delay between the beginning of the ATRK 
                // block and the time the audio prompt begins an the defib. These 
                // delays are fixed by aed2 evmefen and have been incorporated into
                // parseResults.ElapsedTime.
                //
                // On some rev3 aeds there appears to be another delay between
                // the presumed beginning of the audio (based on time stamp) and the time the audio
                // actually begins. This delay appears to vary randomly between block,
                // and appears to have a cap where subsequent blocks don't continue to get
                // behind if they've already gotten a certain amount of the way behind.
                // To handle this, and to handle the fact that a block doesn't get recorded 
                // if the AED is reset before the block gets recorded to flash,
                // we calculate how much time there is between the time
                // the current block should start based on its time stamp and the time 
                // after the last piece of audio energy was added to the file is complete and pads in the blank
                // audio in the delay.

                var presumedBlockStartTimeMillis    = parseResults.ElapsedTime.TotalMilliseconds - 240.0;
                // The presumed start is the elapsed time less a fixed 240 ms, converted to
                // samples. The samples already written are the converter's output size divided by
                // bytes per sample. For example, at a rate of 8000 samples per second and an
                // elapsed time of 10.24 s, the presumed start is 10000 ms, which is 80000 samples.
                var bytesPerSample                  = SpeexConverter.BytesPerSample;
                var presumedBlockStartSampleCount   = presumedBlockStartTimeMillis * speexConverter.SampleRate / 1000.0;
                var actualBlockStartSampleCount     = speexConverter.ByteStreamSize / bytesPerSample;

                var realignmentTimeSamples          = presumedBlockStartSampleCount - actualBlockStartSampleCount;
                // Silence is padded only when the gap, in bytes, exceeds 18 wav frames. Smaller
                // gaps, or a stream already ahead (a negative gap), are left alone, so jitter
                // below that size is not corrected. The sample count is truncated to an int.
                if ((realignmentTimeSamples * bytesPerSample) > speexConverter.WavFrameSize * 18)
                {
                    speexConverter.WriteSilenceToWavAlaw(wavFileOut, (Int32)realignmentTimeSamples);

                    base.DiagnosticsWriteLine(
                        i.eg(-2013787319),
                        i.eg(-2013787786),
                        br.BaseStream.Position,
                        parseResults.ElapsedTime.TotalSeconds,
                        string.Format(i.eg(-2013787810),
                            realignmentTimeSamples, realignmentTimeSamples / speexConverter.SampleRate,
                            parseResults.ElapsedTime, speexConverter.ByteStreamSize));
                }


                // Each block carries exactly three frames. A short read at the end of the stream
                // is counted in bytesRead but not decoded, and the loop still tries the remaining
                // frames.
                for (var frameIndex = 0; frameIndex < 3; frameIndex++)
                {
                    var speexFrame = br.ReadBytes(speexConverter.SpeexFrameSize);
                    bytesRead += speexFrame.Length;


                    if (speexFrame.Length != speexConverter.SpeexFrameSize)
                        continue;

                    // The decoder takes an int array, so each byte is widened one by one before
                    // decoding.
                    speexConverter.DecodeFrameToWavAlaw(Array.ConvertAll<byte, int>(speexFrame, b => b), wavFileOut);
                    base.DiagnosticsWriteLine(
                        i.eg(-2013787319),
                        i.eg(-2013787786),
                        br.BaseStream.Position,
                        parseResults.ElapsedTime.TotalSeconds,
                        string.Format(i.eg(-2013787680),
                            speexConverter.ByteStreamSize));
                }
            }

            br.BaseStream.Seek(blockLength - bytesRead, IO.SeekOrigin.Current);
        }


        /// <summary>
        /// Decodes the case header. On corruption every out value stays at its empty default:
        /// MinValue date and empty strings. Unlike the timed blocks it has no timestamp; it skips 4
        /// bytes instead and counts them in bytesRead.
        /// </summary>
        protected override void ProcessHeaderBlock(IO.BinaryReader br, out DateTime startDate, out String serialNo, out String softwareVersion, out String unitId)
        {
            startDate       = DateTime.MinValue;
            serialNo        = string.Empty;
            softwareVersion = string.Empty;
            unitId          = string.Empty;

            var blockLength = br.ReadByte();
            if (this.IsCorrupt(br, blockLength))
                return;

            br.BaseStream.Seek(4, IO.SeekOrigin.Current);


            var bytesRead = 4;
            // The serial number is a 12-byte field, cut at the first zero byte and decoded as
            // ASCII.
            var snBytes = br.ReadBytes(12);
            bytesRead += 12;
            serialNo = Encoding.ASCII.GetString(snBytes.TakeWhile(current => current != 0).ToArray());

            // Date bytes are stored seconds first and year last. The year is an offset from 2000,
            // so 24 becomes 2024.
            var second = br.ReadByte(); bytesRead++;
            var minute = br.ReadByte(); bytesRead++;
            var hour = br.ReadByte(); bytesRead++;
            var day = br.ReadByte(); bytesRead++;
            var month = br.ReadByte(); bytesRead++;
            var year = br.ReadByte(); bytesRead++;

            // An impossible stored date, such as month 0 or day 31 in a 30-day month, throws here.
            // It is swallowed so the rest of the header still parses and startDate stays MinValue.
            try
            {
                startDate = new DateTime(year + 2000, month, day, hour, minute, second);
            }
            catch (ArgumentOutOfRangeException) { }

            var patientSelect = br.ReadByte(); bytesRead++;
            var ecgMode = br.ReadByte(); bytesRead++;

            // Four big-endian shorts form the software version. The fixed fields total 4 + 12 + 6
            // + 2 + 8 = 32 bytes before the optional unit ID.
            var swMajor = IPAddress.NetworkToHostOrder(br.ReadInt16()); bytesRead += 2;
            var swMinor = IPAddress.NetworkToHostOrder(br.ReadInt16()); bytesRead += 2;
            var swBuild = IPAddress.NetworkToHostOrder(br.ReadInt16()); bytesRead += 2;
            var swRevision = IPAddress.NetworkToHostOrder(br.ReadInt16()); bytesRead += 2;

            softwareVersion = string.Format(i.eg(-2013787687), swMajor, swMinor, swBuild, swRevision);

            // Read additional data if any is left in the Observed block
            if (blockLength - bytesRead >= 64)
            {
                var idBytes = br.ReadBytes(64);
                bytesRead += 64;
                if (Array.Exists(idBytes, b => b != 0))
                {
                    using (var caseIdStream = new IO.MemoryStream(idBytes))
                    using (var reader = new IO.StreamReader(caseIdStream, true))
                    {
                        var eof = false;
                        while (!eof)
                        {
                            var ch = reader.Read();
                            if (ch <= 0)
                            {
                                eof = true;
                            }
                            else
                            {
                                unitId += ((char)ch).ToString();
                            }
                        }
                    }
                }
            }

            this.DiagnosticsWriteLine(
                i.eg(-2013787319),
                i.eg(-2013788125),
                br.BaseStream.Position,
                0,
                string.Format(i.eg(-2013788152),
                    startDate, softwareVersion, patientSelect, ecgMode, unitId));

            br.BaseStream.Seek(blockLength - bytesRead, IO.SeekOrigin.Current);
        }


        /// <summary>
        /// Copies one record of recordLength bytes from the image, starting at the current
        /// position, into a new file in the given directory. It first peeks ahead to the record's
        /// header to build the file name from the start date and serial number. An existing file of
        /// that name is overwritten.
        /// </summary>
        protected override string ExtractRecordFile(IO.BinaryReader image, Int64 recordLength, String directory)
        {
            VerifyPath.Directory(directory, i.eg(-2013788093));

            // The starting position is saved so the copy below begins at the record's first byte,
            // not after the header peek.
            var currentStreamPos = image.BaseStream.Position;
            image.BaseStream.Seek(256, IO.SeekOrigin.Current); // skip the header


            // Skip the upload block if present
            var blockId = image.ReadByte();
            // An upload block directly after the 256-byte header is skipped by its length byte. If
            // that first byte is not the upload id, it is still checked by the scan below.
            if (0x41 == blockId)
            {
                var uploadSize = image.ReadByte();
                if (uploadSize > 0)
                    image.BaseStream.Seek(uploadSize, IO.SeekOrigin.Current);
            }


            // Advance the read head to the header block
            while (0x01 != blockId)
                blockId = image.ReadByte();


            // Parse the header for some names
            DateTime startDate;
            String serialNo, softwareVersion, unitId;
            this.ProcessHeaderBlock(image, out startDate, out serialNo, out softwareVersion, out unitId);

            // Characters not allowed in file names, such as '/' or ':', are replaced by '_' so a
            // serial number cannot change the target path.
            var invalidNameChars = IO.Path.GetInvalidFileNameChars();
            var fileSerialNo = new string(serialNo.Select(c => invalidNameChars.Contains(c) ? '_' : c).ToArray());

            // If the header date could not be read, the name is built from DateTime.MinValue's
            // fields.
            var candidateFilename = string.Format(i.eg(-2013788077),
                startDate.Year, startDate.Month, startDate.Day,
                startDate.Hour, startDate.Minute, startDate.Second,
                fileSerialNo);
            var exportFile = IO.Path.Combine(directory, candidateFilename);

            image.BaseStream.Seek(currentStreamPos, IO.SeekOrigin.Begin);


            var bytesRemaining = recordLength;
            var buffer = new Byte[10240];
            using (var destStream = IO.File.Open(exportFile, IO.FileMode.Create, IO.FileAccess.Write))
            {
                // Copies in chunks of at most 10240 bytes. For example, 25000 bytes are copied as
                // 10240, 10240 and 4520.
                while (bytesRemaining > 0)
                {
                    var toRead = (Int32)Math.Min(bytesRemaining, 10240);
                    bytesRemaining -= toRead;

                    image.BaseStream.Read(buffer, 0, toRead);

                    destStream.Write(buffer, 0, toRead);
                }

                destStream.Close();
            }

            return exportFile;
        }


        /// <summary>
        /// Reads a big-endian timestamp in tenths of a second. Math.Max keeps the running time from
        /// going backwards when a block carries an older stamp. ElapsedTime is updated to match,
        /// for example 1234 becomes 123.4 s. It always reports 4 bytes consumed.
        /// </summary>
        protected override Int32 ReadTime(IO.BinaryReader br, ref Int32 runningTime, ref int rolloverCount, ParseResults parseResults)
        {
            var time = IPAddress.NetworkToHostOrder(br.ReadInt32());

            runningTime = Math.Max(runningTime, time);

            parseResults.ElapsedTime = TimeSpan.FromSeconds(runningTime / 10.0);

            return 4;
        }


        /// <summary>
        /// Reads the device's time zone offset in minutes, for example 60 for one hour or -300 for
        /// minus five hours, and returns it as caseStartOffset. The out value is zero when the
        /// block is corrupt or its timestamp is held back.
        /// </summary>
        protected override void ProcessTimeZoneBlock(IO.BinaryReader br, ref Int32 runningTime, ref int rolloverCount, ParseResults parseResults, out TimeSpan caseStartOffset)
        {
            caseStartOffset = TimeSpan.Zero;

            var blockLength = br.ReadByte();
            if (this.IsCorrupt(br, blockLength))
                return;

            var bytesRead = this.ReadTime(br, ref runningTime, ref rolloverCount, parseResults);
            if (bytesRead != this.TimestampLength)
                return;

            // This short is read as BinaryReader's little-endian, without the byte swap the other
            // multi-byte fields in this file get.
            var timeZoneOffset = br.ReadInt16();
            bytesRead += 2;

            var deviceTimeZoneIndex = br.ReadByte();
            bytesRead += 1;

            // The flag is true when the stored byte is zero and false for any other value.
            var dstOverride = br.ReadByte() == 0; // boolean descriptor of DST, not actual offset
            bytesRead += 1;

            caseStartOffset = TimeSpan.FromMinutes(timeZoneOffset);

            base.DiagnosticsWriteLine(
                i.eg(-2013787319),
                i.eg(-2013788001),
                br.BaseStream.Position,
                parseResults.ElapsedTime.TotalSeconds,
                string.Format(i.eg(-2013787934),
                    caseStartOffset,
                    deviceTimeZoneIndex, dstOverride));

            br.BaseStream.Seek(blockLength - bytesRead, IO.SeekOrigin.Current);
        }


        /// <summary>
        /// Upload blocks carry nothing this parser uses; they are always reported valid and skipped
        /// whole under id 0x41.
        /// </summary>
        protected override void ProcessUploadBlock(IO.BinaryReader br, ref Int32 time, ref int rolloverCount, ParseResults parseResults, out Boolean valid)
        {
            valid = true;
            base.SeekOverBlock(br, 0x41, ref time, ref rolloverCount, parseResults);
        }


        /// <summary>
        /// Analysis segment blocks are skipped whole under id 0x27. The ECG sample arguments and
        /// the events list are not used here.
        /// </summary>
        protected override void ProcessAnalysisSegmentsBlock(IO.BinaryReader br, ref int runningTime, ref int rolloverCount, ParseResults parseResults, int ecgSampleCount, int ecgSampleTime, IList<IEvent> events)
        {
            base.SeekOverBlock(br, 0x27, ref runningTime, ref rolloverCount, parseResults);
        }
    }
}
