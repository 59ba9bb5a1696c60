using System;
using RALBEREN.EvmeFen.Resource;

namespace RALBEREN.EvmeFen.Parser.AedG5Parser_implementation
{
	/// <summary>
	/// This class provides details about a particular ECG waveform.
	/// </summary>
	internal class ECGData
	{
        /// <summary>
        /// Specifies the number of Samples Per Second in the waveform.
        /// </summary>
		public int SamplesPerSecond;

        /// <summary>
        /// Specifies the zero point offset in the waveform ( sample array must be present )
        /// </summary>
		public int ZeroPointOffset;

        /// <summary>
        /// Specifies the number of milliVolts per sample value.
        /// </summary>
		public float MVPerValue;

        /// <summary>
        /// Specifies the number of Gs per sample value.
        /// </summary>
		public float GPerValue;
			
        /// <summary>
        /// Specifies the number of Samples in the waveform.
        /// </summary>
	    public int NumSamples 
        { 
            // A null result from WaveformData counts as zero samples. The RawData branch is
            // reached only when WaveformData is an empty array.
            get 
            { 
                if(WaveformData == null)
                    return 0;
                else if(WaveformData.Length == 0)
                    return RawData == null ? 0 : RawData.Length / 2;
                else
                    return WaveformData.Length;
            } 
        }

		private short[] m_sampleData;
        /// <summary>
        /// Gets or Sets the raw sample array.  This may be used as a placeholder until the actual intepreted data is available.
        /// </summary>
		public short[] SampleData
		{
			get{ return m_sampleData; }
			set{ m_sampleData = value; m_waveformData = null; }
		}

        /// <summary>
        /// Gets or Sets the interpreted data array.
        /// </summary>
        public short[] WaveformData 
        { 
            get 
            {

                // SampleData takes priority over RawData. The decoded array is cached on first
                // access, so later changes to RawData are not seen until the cache is cleared;
                // setting SampleData clears it.
                if (SampleData != null)
                {
                    if (m_waveformData == null)
                    {
                        m_waveformData = new short[SampleData.Length];

                        if (m_waveformData == null)
                            return null;
                        try
                        {
                            System.Buffer.BlockCopy(SampleData, 0, m_waveformData, 0, SampleData.Length * 2);
                        }
                        catch
                        {
                            return null;
                        }
                    }
                }
                else
                {
                    if (m_waveformData == null)
                    {
                        if (RawData == null)
                            return null;

                        // Two bytes make one short. A trailing odd byte in RawData is dropped from
                        // the sample count and is not copied.
                        m_waveformData = new short[RawData.Length / 2];

                        if (m_waveformData == null)
                            return null;

                        try
                        {
                            System.Buffer.BlockCopy(RawData, 0, m_waveformData, 0, m_waveformData.Length * 2);

                        }
                        catch
                        {
                            return null;
                        }
                    }
                }
                return m_waveformData; 
            }
            set
            {
                // Assigning stores the samples as little-endian bytes in RawData and clears the
                // SampleData placeholder and the cache so the next get decodes afresh. A null
                // value throws.
                RawData = new byte[value.Length * 2];
                if (RawData != null)
                {
                    try
                    {
                        System.Buffer.BlockCopy(value, 0, RawData, 0, RawData.Length);
                        m_sampleData = null;
                        m_waveformData = null;
                    }
                    catch
                    {

                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the raw data as uncompressed bytes.  This may be a reference and/or placeholder for the waveform data.
        /// </summary>
		public byte[] RawData;

        private short[] m_waveformData;
	}
}
