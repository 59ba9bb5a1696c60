/*
 * Parses E Series data file blocks by overriding the MParser handlers for shock, configuration,
 * SpO2 waveform and paddle blocks, each reading from the shared BinaryReader. Each handler either
 * appends events or samples to the collections it is given or fills the IDefibConfig. The
 * configuration handler finds its fields as offsets from the block start, measured past a
 * management section whose length is read from the block, and then seeks to the block end so the
 * next block read starts in the right place. Timestamps are split from runningMs into whole
 * seconds and the remaining milliseconds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml.XPath;
using RALBEREN.EvmeFen.Resource;
using RALBEREN.EvmeFen.Utils;

namespace RALBEREN.EvmeFen.Parser
{
    /// <summary>
    /// This class will parse an E Series Data File.
    /// </summary>
    [Guid("4D432425-A57D-4ace-B01F-DA47AC13B16A")]
    [ComSourceInterfaces(typeof(IDefibParserEvents))]
    
    public class EParser : MParser
    {
        public EParser()
        {
            // Tags every result parsed by this instance as coming from an E Series unit.
            Model = DefibType.ESeries;
        }

        protected override void ProcessShockBlock(BinaryReader br, int runningMs, ref short shockCount, bool isBiphasic, ICollection<IEvent> events)
        {
            // The shared counter advances before the index is checked, so a shock with an unknown
            // energy index still takes a shock number even though no event is added.
            shockCount++;

            byte shockIndex = br.ReadByte();
            
            // Energy table indexed by the byte read above: index 0 is 1 J, index 13 is 50 J and
            // index 19 is 200 J.
            short[] joules = new short[] { 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 15, 20, 30, 50, 70, 85, 100, 120, 150, 200 };

            if (shockIndex < 0 || shockIndex > 19 || events == null)
                return;

            // The running time is split into seconds and milliseconds, for example runningMs 12345
            // gives second 12 and millisecond 345.
            events.Add(new EventShock((ushort)(runningMs / 1000), (ushort)(runningMs % 1000), joules[shockIndex],
                shockCount));
        }

        protected override void ProcessConfigBlock(BinaryReader br, IDefibConfig defib)
        {
            var lenConfig = br.ReadByte();

            // If IsCorrupt flags the declared length, the method returns before the config is
            // changed.
            if (IsCorrupt(br, lenConfig))
                return;

            // Every later seek is computed against this start position, so each field is addressed
            // by its fixed offset within the block and not by the current position.
            var startConfig = br.BaseStream.Position;

            br.ReadInt32();
            br.ReadInt32();
            br.BaseStream.Seek(4, SeekOrigin.Current);
            
            // The management section length is stored at offset 12 of the block, after the two
            // Int32 values and the four skipped bytes, so the stream is at start plus 16 after
            // this read.
            var lenManagement = br.ReadInt32();

            // The expression seeks to the absolute position start + lenManagement + 10. For
            // example, with lenManagement 20 the stream is at start+16, so it moves 20 - 16 + 10 =
            // 14 bytes.
            br.BaseStream.Seek(lenManagement - (br.BaseStream.Position - startConfig) + 10, SeekOrigin.Current);
            var etonoff = br.ReadByte();

            defib.Biphasic = etonoff == (byte)1;

            // A block too short to hold the fields after the biphasic flag is skipped to its
            // declared end. Only Biphasic is set in that case.
            if (lenConfig <= lenManagement + 4 + 13)
            {
                br.BaseStream.Seek(lenConfig - (br.BaseStream.Position - startConfig), SeekOrigin.Current);
                return;
            }

            br.BaseStream.Seek(lenManagement - (br.BaseStream.Position - startConfig) + 16, SeekOrigin.Current);
            var unId = br.ReadBytes(12);

            // The loop stops at the first zero byte, or after all 12 bytes if none is zero, so the
            // unit ID is the ASCII text before any terminator.
            var j = 0;
            for (; j < unId.Length; j++)
            {
                if (unId[j] == 0)
                    break;
            }

            defib.UnitId = Encoding.ASCII.GetString(unId, 0, j);

            // This seek goes backwards, from start+lenManagement+28 after the 12-byte ID to offset
            // +15. It works because each offset is taken from the block start.
            br.BaseStream.Seek(lenManagement - (br.BaseStream.Position - startConfig) + 15, SeekOrigin.Current);
            etonoff = br.ReadByte();

            // Codes other than 0, 1 and 2 leave the existing Etco2 setting untouched.
            switch (etonoff)
            {
                case 0:
                    defib.Etco2 = Co2Units.Mmhg;
                    break;

                case 1:
                    defib.Etco2 = Co2Units.Kpa;
                    break;

                case 2:
                    defib.Etco2 = Co2Units.Percent;
                    break;
            }

            br.BaseStream.Seek(lenManagement - (br.BaseStream.Position - startConfig) + 29, SeekOrigin.Current);
            etonoff = br.ReadByte();

            defib.TwelveLeadPrint = (etonoff) == (byte)1 ? TwelveLeadPrintFormat.Cabrera : TwelveLeadPrintFormat.Standard;
            
            br.BaseStream.Seek(lenManagement - (br.BaseStream.Position - startConfig) + 30, SeekOrigin.Current);
            etonoff = br.ReadByte();

            defib.Pressure = (etonoff) == (byte)1 ? PressureUnits.Kpa : PressureUnits.Mmhg;

            // The temperature, continuous SpO2 and continuous ETCO2 bytes are read only when the
            // declared block length reaches past their offsets. Otherwise those settings keep
            // their prior values.
            if (lenConfig > lenManagement + 31)
            {
                br.BaseStream.Seek(lenManagement - (br.BaseStream.Position - startConfig) + 31, SeekOrigin.Current);
                etonoff = br.ReadByte();

                defib.Temperature = (etonoff) == (byte)1 ? TemperatureUnit.Celcius : TemperatureUnit.Fahrenheit;
            }

            if (lenConfig > lenManagement + 33)
            {
                br.BaseStream.Seek(lenManagement - (br.BaseStream.Position - startConfig) + 33, SeekOrigin.Current);
                etonoff = br.ReadByte();

                defib.ContinuousSpo2 = (etonoff) == (byte)1;
            }

            if (lenConfig > lenManagement + 34)
            {
                br.BaseStream.Seek(lenManagement - (br.BaseStream.Position - startConfig) + 34, SeekOrigin.Current);
                etonoff = br.ReadByte();

                defib.ContinuousEtco2 = (etonoff) == (byte)1;
            }

            // The final seek lands on start + lenConfig whatever branch ran, leaving the reader at
            // the start of the next block.
            br.BaseStream.Seek(lenConfig - (br.BaseStream.Position - startConfig), SeekOrigin.Current);
        }

         protected override void ProcessWaveformSpo2Block(BinaryReader br, ref int runningMs,
            IList<IDataSample> data, ref byte count, uint firstEcgCatalogue, uint currentSpo2Catalogue,
            uint lastSpo2Catalogue, ref uint lastChatterGapSpo2Catalogue)
        {
            // The 17 passed here matches the bytes this method consumes: the length byte, one
            // skipped byte, the pulse-ox flag and seven 2-byte samples.
            if (IsCorrupt(br, 17))
                return;

            var lenWfSpo2 = br.ReadByte();

            // With no sample list, the declared length is skipped so the stream stays aligned with
            // the next block.
            if (data == null)
            {
                br.BaseStream.Seek(lenWfSpo2, SeekOrigin.Current);
                return;
            }

            br.BaseStream.Seek(1, SeekOrigin.Current);
            var pulseOx = br.ReadByte();

            int second = runningMs / 1000, millisecond = runningMs % 1000;

            for (var i = 0; i < 7; i++)
            {
                Normalize(ref second, ref millisecond);

                // The signed raw value is shifted to 0..65535 and scaled to 0..100: -32768 gives
                // 0, 32767 gives 100 and 0 gives about 50.0008.
                var spo2 = (br.ReadInt16() - short.MinValue) * 100.0d / 65535.0d;

                data.Add(new DataSampleSpo2(second, millisecond, spo2, (pulseOx == 1)));

                // Successive samples are spaced by MillisecondsPerSampleSpo2 from the block's
                // start time. runningMs itself is not advanced here.
                millisecond += MillisecondsPerSampleSpo2;
            }
        }

        protected override void ProcessPaddleBlock(BinaryReader br, string softwareVersion, int runningMs, ICollection<IEvent> events)
        {
            if (IsCorrupt(br, 8))
                return;

            PaddleType paddle;

            // Only codes 0, 1, 3, 6 and 7 map to a paddle type. Any other code returns without
            // adding an event.
            switch (br.ReadByte())
            {
                case 0:
                    paddle = PaddleType.NoCable;
                    break;

                case 1:
                    paddle = PaddleType.CableMfPads;
                    break;

                case 3:
                    paddle = PaddleType.AutoPulse;
                    break;
                case 6:
                    paddle = PaddleType.ExtPads;
                    break;

                case 7:
                    paddle = PaddleType.CprPads;
                    break;

                default:
                    return;
            }

            if (events != null)
                events.Add(new EventPaddle((ushort)(runningMs / 1000), (ushort)(runningMs % 1000), paddle));
        }
    }
}
