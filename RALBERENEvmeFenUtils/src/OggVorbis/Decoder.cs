// The Ogg Vorbis reader of the missing RALBEREN.EvmeFen.Utilities.OggVorbis library:
// it hands the decoding on to the NVorbis package.
using System;
using System.IO;
using NVorbis;

namespace RALBEREN.EvmeFen.Utilities.OggVorbis
{
	/// <summary>
	/// Reads an Ogg file of one or more chained Vorbis streams (one per recorded clip).
	/// </summary>
	public sealed class Decoder : IDisposable
	{
		private VorbisReader reader;

		public void Open( string filePath )
		{
			Open( File.OpenRead( filePath ), true );
		}

		public void Open( Stream inputStream )
		{
			Open( inputStream, false );
		}

		private void Open( Stream inputStream, bool closeStream )
		{
			Close();
			reader = new VorbisReader( inputStream, closeStream );
			// Find every chained stream, so StreamCount covers the whole file.
			while (reader.FindNextStream())
			{
			}
		}

		/// <summary>
		/// Number of logical Vorbis streams in the file.
		/// </summary>
		public int StreamCount { get { return reader == null ? 0 : reader.Streams.Count; } }

		/// <summary>
		/// Sample rate of the first stream.
		/// </summary>
		public int SampleRate { get { return StreamCount == 0 ? 0 : reader.Streams[0].SampleRate; } }

		/// <summary>
		/// Decodes one stream to mono 32-bit float samples (channels are averaged) and writes them.
		/// Returns the number of samples written.
		/// </summary>
		public int Decode( int streamIndex, BinaryWriter writer )
		{
			if (writer == null)
				throw new ArgumentNullException( "writer" );
			if (streamIndex < 0 || streamIndex >= StreamCount)
				throw new ArgumentOutOfRangeException( "streamIndex" );

			reader.SwitchStreams( streamIndex );
			int channels = reader.Channels;
			float[] buffer = new float[channels * 4096];
			int total = 0;
			int read;
			while ((read = reader.ReadSamples( buffer, 0, buffer.Length )) > 0)
			{
				for (int frame = 0; frame < read / channels; ++frame)
				{
					float sum = 0;
					for (int channel = 0; channel < channels; ++channel)
						sum += buffer[frame * channels + channel];
					writer.Write( sum / channels );
				}
				total += read / channels;
			}
			return total;
		}

		/// <summary>
		/// Reads one stream as interleaved samples with the given channel count (channels are
		/// averaged when the stream has another count).
		/// </summary>
		internal float[] ReadInterleaved( int streamIndex, int channels )
		{
			reader.SwitchStreams( streamIndex );
			int sourceChannels = reader.Channels;
			float[] buffer = new float[sourceChannels * 4096];
			var result = new System.Collections.Generic.List<float>();
			int read;
			while ((read = reader.ReadSamples( buffer, 0, buffer.Length )) > 0)
			{
				if (sourceChannels == channels)
				{
					for (int i = 0; i < read; ++i)
						result.Add( buffer[i] );
					continue;
				}
				for (int frame = 0; frame < read / sourceChannels; ++frame)
				{
					float sum = 0;
					for (int channel = 0; channel < sourceChannels; ++channel)
						sum += buffer[frame * sourceChannels + channel];
					for (int channel = 0; channel < channels; ++channel)
						result.Add( sum / sourceChannels );
				}
			}
			return result.ToArray();
		}

		internal int Channels { get { return StreamCount == 0 ? 0 : reader.Streams[0].Channels; } }

		public void Close()
		{
			if (reader != null)
			{
				reader.Dispose();
				reader = null;
			}
		}

		public void Dispose()
		{
			Close();
		}

		public override string ToString()
		{
			if (StreamCount == 0)
				return "No Vorbis stream";
			return string.Format( System.Globalization.CultureInfo.InvariantCulture,
				"{0} stream(s), {1} Hz, {2} channel(s), {3} samples in the first stream",
				StreamCount, SampleRate, Channels, reader.Streams[0].TotalSamples );
		}
	}
}
