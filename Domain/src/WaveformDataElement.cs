/*
 * Describes one waveform channel: its channel type, filter and scale settings, timing, and a
 * Samples array sized by NumberOfDataRecords. Accessors derive a per-sample size from Compression
 * and a frame length from FrameSize and SampleTime. UncompressedData24 converts Samples to and
 * from a flat buffer of 3-byte groups, two data bytes followed by one status byte.
 */
using System;
using System.Text;

namespace Domain
{
    public class WaveformDataElement : DomainBase
    {
        /// <summary>
        /// Compression codes read by DataRecordSize; any code not listed here is sized like
        /// CompressionNone.
        /// </summary>
        public const byte CompressionNone = 0x00;
        public const byte CompressionAmplitude = 0x01;
        public const byte CompressionAmplitudeTenBit = 0x02;

        /// <summary>
        /// Masks of a sample's detection status byte (Status24) that mark it invalid. A sample
        /// without a status reads 0xFF, every bit set; no channel is known to use fewer bits.
        /// </summary>
        public const byte All_Data_Detection_Status_On = 0xFF;
        public const byte Spo2_Data_Detection_Status_On = All_Data_Detection_Status_On;
        public const byte Co2_Data_Detection_Status_On = All_Data_Detection_Status_On;

        public const ushort CurrentRecordVersion = 4;

        public WaveformDataElement(DomainDataRecord container)
        {
            Container = container;
        }

        #region Data Members

        /// <summary>
        /// Shares its name with the DataChannelUnitType type, which is why IsIbp must qualify the
        /// type with the namespace.
        /// </summary>
        [RequiredMember]
        public ushort DataChannelUnitType { get; set; }

        [RequiredMember]
        public short SourceLabel { get; set; }

        [OptionalMember]
        public uint Status { get; set; }

        [OptionalMember]
        public uint GeneralData { get; set; }

        [OptionalMember]
        public byte Compression { get; set; }
        [OptionalMember]
        public byte Units { get; set; }
        public byte Padding { get; set; }

        [OptionalMember]
        public byte NotchSetting { get; set; }

        [RequiredMember]
        public byte ResponseFilterLow { get; set; }

        [RequiredMember]
        public byte ResponseFilterHigh { get; set; }

        [RequiredMember]
        public short TraceScaleLow { get; set; }

        [RequiredMember]
        public short TraceScaleHigh { get; set; }

        [RequiredMember]
        public uint SampleTime { get; set; }

        [RequiredMember]
        public ushort FrameSize { get; set; }

        [RequiredMember]
        public ushort NumberOfDataRecords { get; set; }

        /// <summary>
        /// Both amplitude codes give 2 bytes; None and every other code, e.g. 7, give 4.
        /// </summary>
        public ushort DataRecordSize
        {
            get 
            {
                switch (Compression)
                {
                    case CompressionNone:
                        return 4;
                    case CompressionAmplitude:
                        return 2;
                    case CompressionAmplitudeTenBit:
                        return 2;
                    default:
                        return 4;
                }
            }
        }

        public int LeadDataOffset { get; set; }

        [RequiredMember]
        [ArrayBinding(typeof(WaveformDataRecord), "NumberOfDataRecords")]
        public WaveformDataRecord[] Samples { get; set; }
        #endregion

        #region Accessors

        public uint WavelengthMs
        {
            get
            {
                // uint arithmetic with truncating division; e.g. FrameSize 250 and SampleTime 4000
                // give 1,000,000 / 1000 = 1000, while 250 and 3 give 750 / 1000 = 0.
                return (FrameSize * SampleTime) / 1000;
            }
        }

        public bool IsIbp
        {
            get
            {
                return Domain.DataChannelUnitType.ChannelIsIbp(DataChannelUnitType);
            }
        }

        public byte[] UncompressedData24
        {
            get
            {
                // Needs Samples set, since its Length is read; e.g. 4 samples give 12 bytes, with
                // sample 2 at offsets 6 to 8.
                byte[] byteData = new byte[3 * Samples.Length];
                byte[] shortBytes;
                for (int i = 0; i < Samples.Length; i++)
                {
                    shortBytes = ConversionUtil.GetBytes(Samples[i].Data.Data24);
                    // Only the first sizeof(ushort) = 2 bytes from GetBytes are copied, in the
                    // order GetBytes returns them, and the third slot of each group takes
                    // Status24.
                    Buffer.BlockCopy(shortBytes, 0, byteData, 3 * i, sizeof(ushort));
                    byteData[3 * i + 2] = Samples[i].Data.Status24;
                }

                return byteData;
            }
            set
            {
                // A length not divisible by 3 throws ApplicationException before Samples is
                // touched; e.g. 10 bytes is rejected, while 9 bytes yields 3 samples.
                if (value.Length % 3 != 0)
                {
                    throw new System.ApplicationException(string.Format("Waveform data buffer size ({0}) is not valid for 24 bit data type; it must be a multiple of 3.", value.Length));
                }
                else
                {
                    // Replaces Samples with new records; NumberOfDataRecords is not changed here.
                    Samples = new WaveformDataRecord[value.Length / 3];

                    for (int i = 0; i < Samples.Length; i++)
                    {
                        Samples[i] = new WaveformDataRecord();
                        Samples[i].Data.Data24 = ConversionUtil.GetShort(value, 3 * i);
                        Samples[i].Data.Status24 = value[3 * i + 2];
                    }
                }
            }
        }
        #endregion
    }
}
