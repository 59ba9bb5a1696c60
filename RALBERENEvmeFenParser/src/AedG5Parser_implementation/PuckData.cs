namespace RALBEREN.EvmeFen.Parser.AedG5Parser_implementation
{
	using System;

	/// <summary>
	/// Holds one waveform either as 16-bit samples or as the raw bytes behind them, and converts
	/// between the two on demand.
	/// </summary>
	internal class PuckData
	{
		public int SamplesPerSecond;
		public int ZeroPointOffset;
		private short[] sampleData;
		public byte[] RawData;
		private short[] waveformData;

		public PuckData()
		{
		}

		public short[] SampleData
		{
			get { return sampleData; }
			set { sampleData = value; waveformData = null; }
		}

		/// <summary>
		/// Prefers SampleData when it is set; otherwise reinterprets RawData two bytes per sample.
		/// The result is cached until the setter clears it.
		/// </summary>
		public short[] WaveformData
		{
			get
			{
				if (SampleData != null)
				{
					if (waveformData == null)
					{
						waveformData = new short[SampleData.Length];
						try
						{
							// Byte count is twice the sample count because each short is two
							// bytes, so 500 samples copy 1000 bytes.
							Buffer.BlockCopy(SampleData, 0, waveformData, 0, SampleData.Length * 2);
						}
						catch
						{
						}
					}
					return waveformData;
				}

				if (waveformData == null)
				{
					if (RawData == null)
					{
						return null;
					}
					// An odd trailing byte is dropped from the sample count and is not copied.
					waveformData = new short[RawData.Length / 2];
					try
					{
						Buffer.BlockCopy(RawData, 0, waveformData, 0, waveformData.Length * 2);
					}
					catch
					{
					}
				}
				return waveformData;
			}
			set
			{
				// Overwrites RawData and clears the SampleData placeholder, so the getter decodes
				// the assigned samples.
				RawData = new byte[value.Length * 2];
				try
				{
					Buffer.BlockCopy(value, 0, RawData, 0, RawData.Length);
					sampleData = null;
					waveformData = null;
				}
				catch
				{
				}
			}
		}
	}
}
