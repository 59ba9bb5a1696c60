// Ogg -> WAV conversion of the missing RALBEREN.EvmeFen.Utilities.OggVorbis library.
using System;
using System.IO;
using System.Text;

namespace RALBEREN.EvmeFen.Utilities.OggVorbis
{
	public static class Converter
	{
		/// <summary>
		/// Decodes every chained stream of an Ogg Vorbis file into one 16-bit PCM WAV file, at the
		/// first stream's sample rate and channel count.
		/// </summary>
		public static void ToWav( Stream oggStream, Stream wavStream )
		{
			if (oggStream == null)
				throw new ArgumentNullException( "oggStream" );
			if (wavStream == null)
				throw new ArgumentNullException( "wavStream" );

			using (Decoder decoder = new Decoder())
			{
				decoder.Open( oggStream );
				if (decoder.StreamCount == 0)
					throw new InvalidDataException( "No Vorbis stream found." );
				int channels = decoder.Channels;

				MemoryStream data = new MemoryStream();
				using (BinaryWriter pcm = new BinaryWriter( data, Encoding.ASCII, true ))
				{
					for (int stream = 0; stream < decoder.StreamCount; ++stream)
					{
						foreach (float sample in decoder.ReadInterleaved( stream, channels ))
							pcm.Write( (short)Math.Round( Math.Max( -1f, Math.Min( 1f, sample ) ) * short.MaxValue ) );
					}
				}

				BinaryWriter wav = new BinaryWriter( wavStream, Encoding.ASCII, true );
				wav.Write( Encoding.ASCII.GetBytes( "RIFF" ) );
				wav.Write( (int)(36 + data.Length) );
				wav.Write( Encoding.ASCII.GetBytes( "WAVEfmt " ) );
				wav.Write( 16 );
				wav.Write( (short)1 );					// PCM
				wav.Write( (short)channels );
				wav.Write( decoder.SampleRate );
				wav.Write( decoder.SampleRate * channels * 2 );	// bytes per second
				wav.Write( (short)(channels * 2) );		// block align
				wav.Write( (short)16 );					// bits per sample
				wav.Write( Encoding.ASCII.GetBytes( "data" ) );
				wav.Write( (int)data.Length );
				data.WriteTo( wavStream );
				wav.Flush();
			}
		}
	}
}
