// The Ogg Vorbis writer of the missing RALBEREN.EvmeFen.Utilities.OggVorbis library. No served
// package encodes Vorbis, so this writes plain Vorbis I streams itself: one block size, a flat
// floor 1 per block, and residue values coded with a Huffman book built from the clip.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace RALBEREN.EvmeFen.Utilities.OggVorbis
{
	/// <summary>
	/// Encode reads these settings once, at the start. SampleRate must be above 0 and ChannelCount
	/// must be 1 to 255, because the channel count goes into the identification header as 8 bits.
	/// </summary>
	public class EncoderOptions
	{
		public int SampleRate { get; set; }

		public int ChannelCount { get; set; }

		/// <summary>
		/// 0 (poorest) to 1 (best).
		/// </summary>
		public float Quality { get; set; }

		public override string ToString()
		{
			return string.Format( CultureInfo.InvariantCulture, "{0} Hz, {1} channel(s), quality {2}",
				SampleRate, ChannelCount, Quality );
		}
	}

	/// <summary>
	/// SampleCount is frames per channel. PacketCount counts audio packets only, not the three
	/// headers. ByteCount is every page byte written, headers and page framing included.
	/// </summary>
	public class EncoderStatistics
	{
		public long SampleCount { get; internal set; }

		public int PacketCount { get; internal set; }

		public long ByteCount { get; internal set; }

		public override string ToString()
		{
			return string.Format( CultureInfo.InvariantCulture, "{0} samples in {1} packets, {2} bytes",
				SampleCount, PacketCount, ByteCount );
		}
	}

	public static class Encoder
	{
		/// <summary>
		/// Every block is 2^8 = 256 samples. Both block sizes in the identification header use this
		/// exponent, and the one mode picks the short size, so every packet has the same size and
		/// overlap.
		/// </summary>
		private const int BlockSizeLog2 = 8;
		private const int BlockSize = 1 << BlockSizeLog2;
		private const int HalfBlock = BlockSize / 2;
		/// <summary>
		/// 128 / 16 gives 8 residue partitions per block and channel; the residue header stores
		/// PartitionSize - 1.
		/// </summary>
		private const int PartitionSize = 16;
		private const string Vendor = "RALBEREN.EvmeFen.Utilities.OggVorbis";

		/// <summary>
		/// Built once and shared by every Encode call; they depend only on BlockSize.
		/// </summary>
		private static readonly double[] window = CreateWindow();
		private static readonly double[,] cosines = CreateCosines();
		private static readonly double[] floorTable = CreateFloorTable();
		/// <summary>
		/// Gives each stream a serial number. Encode locks it because concurrent calls share this
		/// one Random.
		/// </summary>
		private static readonly Random serials = new Random();

		/// <summary>
		/// Encodes interleaved 32-bit float samples (as a BinaryWriter writes them) to one Ogg
		/// Vorbis stream.
		/// </summary>
		public static EncoderStatistics Encode( Stream input, Stream output, EncoderOptions options )
		{
			if (input == null)
				throw new ArgumentNullException( "input" );
			if (output == null)
				throw new ArgumentNullException( "output" );
			if (options == null)
				throw new ArgumentNullException( "options" );
			if (options.SampleRate <= 0 || options.ChannelCount <= 0 || options.ChannelCount > 255)
				throw new ArgumentOutOfRangeException( "options" );

			int channels = options.ChannelCount;
			float[][] samples = ReadSamples( input, channels );
			// Every channel array has this length, because ReadSamples keeps whole frames only.
			long frames = samples[0].Length;
			// Quality is clamped to [0, 1] and mapped to 1..31 quantizer levels (0 gives 1, 0.5
			// gives 16, 1 gives 31). Quantized values then run from -levels to levels.
			int levels = 1 + (int)Math.Round( Math.Max( 0f, Math.Min( 1f, options.Quality ) ) * 30 );

			// Block b covers samples [(b - 1) * HalfBlock, (b + 1) * HalfBlock); the decoder returns
			// nothing for block 0, then HalfBlock samples for each later block.
			int blocks = (int)((frames + HalfBlock - 1) / HalfBlock) + 1;
			// Example: 1000 frames give (1000 + 127) / 128 = 8, plus 1 = 9 blocks; the last block
			// covers [896, 1152) and is zero past sample 1000.
			int[][] floors = new int[blocks][];
			sbyte[][][] values = new sbyte[blocks][][];
			// Histogram of value-book entries (value + levels), 2 * levels + 1 of them. Only
			// values that are really written are counted; silent channels and all-zero partitions
			// are skipped, exactly as the packet loop skips them.
			long[] counts = new long[2 * levels + 1];
			for (int b = 0; b < blocks; ++b)
			{
				floors[b] = new int[channels];
				values[b] = new sbyte[channels][];
				for (int channel = 0; channel < channels; ++channel)
				{
					// The first sample index is negative for block 0; Quantize fills indexes
					// outside the clip with zeros.
					values[b][channel] = Quantize( samples[channel], (long)(b - 1) * HalfBlock, levels, out floors[b][channel] );
					if (floors[b][channel] < 0)
						continue;
					for (int p = 0; p < HalfBlock; p += PartitionSize)
					{
						if (!IsZero( values[b][channel], p ))
						{
							for (int i = p; i < p + PartitionSize; ++i)
								++counts[values[b][channel][i] + levels];
						}
					}
				}
			}

			// Two one-bit words: 0 marks an all-zero partition, 1 marks a coded one.
			Codebook classBook = new Codebook( new int[] { 1, 1 } );
			// The value book can be built only after every block is quantized, because its lengths
			// come from this clip's histogram; the setup header needs it.
			Codebook valueBook = new Codebook( HuffmanLengths( counts ) );

			EncoderStatistics statistics = new EncoderStatistics() { SampleCount = frames };
			int serial;
			lock (serials)
				serial = serials.Next();
			OggPageWriter pages = new OggPageWriter( output, serial );
			// The identification header gets a page to itself. The comment and setup headers share
			// the next page, and audio then starts on a fresh page.
			pages.WritePacket( IdentificationHeader( channels, options.SampleRate ), 0 );
			pages.Flush( false );
			pages.WritePacket( CommentHeader(), 0 );
			pages.WritePacket( SetupHeader( classBook, valueBook, levels ), 0 );
			pages.Flush( false );

			for (int b = 0; b < blocks; ++b)
			{
				BitWriter packet = new BitWriter();
				packet.Write( 0, 1 );	// audio packet; one mode, so no mode bits
				for (int channel = 0; channel < channels; ++channel)
				{
					if (floors[b][channel] < 0)
					{
						packet.Write( 0, 1 );	// floor unused: silence
						continue;
					}
					packet.Write( 1, 1 );
					// Both floor posts get the same 8-bit value, so the floor is flat at
					// floorTable[floor] across the whole block.
					packet.Write( (uint)floors[b][channel], 8 );
					packet.Write( (uint)floors[b][channel], 8 );
				}
				// Residue 1, one pass: per partition, the class words of every channel, then their
				// values; class 0 is a partition of zeros and has no values.
				for (int p = 0; p < HalfBlock; p += PartitionSize)
				{
					for (int channel = 0; channel < channels; ++channel)
					{
						// Silent channels get no class word, because the decoder skips channels
						// whose floor is unused.
						if (floors[b][channel] >= 0)
							classBook.Write( packet, IsZero( values[b][channel], p ) ? 0 : 1 );
					}
					for (int channel = 0; channel < channels; ++channel)
					{
						if (floors[b][channel] < 0 || IsZero( values[b][channel], p ))
							continue;
						for (int i = p; i < p + PartitionSize; ++i)
							valueBook.Write( packet, values[b][channel][i] + levels );
					}
				}

				// The granule is the count of samples decoded after this packet. It is 0 for block
				// 0, and the last block is capped at frames, which trims the padding: with 9
				// blocks from 1000 frames, block 8 gives min(1024, 1000) = 1000.
				long granule = b == 0 ? 0 : Math.Min( (long)b * HalfBlock, frames );
				pages.WritePacket( packet.ToArray(), granule );
				statistics.PacketCount++;
				// A page is flushed once about 4096 bytes are pending. This never happens after
				// the last block, so the end-of-stream page carries the last packet.
				if (b < blocks - 1 && pages.PendingBytes >= 4096)
					pages.Flush( false );
			}
			// Writes the final page with the end-of-stream flag; it is written even when no packet
			// is left for it.
			pages.Flush( true );

			statistics.ByteCount = pages.BytesWritten;
			return statistics;
		}

		private static float[][] ReadSamples( Stream input, int channels )
		{
			List<float>[] lists = new List<float>[channels];
			for (int channel = 0; channel < channels; ++channel)
				lists[channel] = new List<float>();

			// Room for 1024 frames of 4-byte floats per read.
			byte[] buffer = new byte[4 * channels * 1024];
			int filled = 0;
			int read;
			while ((read = input.Read( buffer, filled, buffer.Length - filled )) > 0)
			{
				filled += read;
				int frameBytes = 4 * channels;
				// Only bytes of complete frames are decoded. The bytes of a split frame move to
				// the front and are completed by the next Read, and a partial frame left at end of
				// stream is dropped. Example: 2 channels and 8190 bytes filled give 8184 whole
				// bytes, with 6 bytes carried.
				int whole = filled / frameBytes * frameBytes;
				for (int offset = 0; offset < whole; offset += 4)
					lists[(offset / 4) % channels].Add( BitConverter.ToSingle( buffer, offset ) );
				Array.Copy( buffer, whole, buffer, 0, filled - whole );
				filled -= whole;
			}

			float[][] result = new float[channels][];
			for (int channel = 0; channel < channels; ++channel)
				result[channel] = lists[channel].ToArray();
			return result;
		}

		/// <summary>
		/// Windowed MDCT of one block, quantized against a flat floor. The floor value is -1 when
		/// the block is silent.
		/// </summary>
		private static sbyte[] Quantize( float[] samples, long first, int levels, out int floor )
		{
			double[] block = new double[BlockSize];
			for (int n = 0; n < BlockSize; ++n)
			{
				long index = first + n;
				if (index >= 0 && index < samples.Length)
					block[n] = samples[index] * window[n];
			}

			double[] coefficients = new double[HalfBlock];
			double peak = 0;
			for (int k = 0; k < HalfBlock; ++k)
			{
				double sum = 0;
				for (int n = 0; n < BlockSize; ++n)
					sum += block[n] * cosines[k, n];
				// Each coefficient is scaled by 4 / BlockSize = 1/64.
				coefficients[k] = sum * 4.0 / BlockSize;
				peak = Math.Max( peak, Math.Abs( coefficients[k] ) );
			}

			sbyte[] values = new sbyte[HalfBlock];
			floor = -1;
			// A peak below half the smallest floor step would make every value round to zero, so
			// the block is reported as silent: floor -1 and all values zero.
			if (peak < floorTable[0] / 2)
				return values;

			floor = 0;
			// Picks the smallest floor index whose step times levels reaches the peak, so the peak
			// quantizes to at most levels. The index stops at 255; louder coefficients are then
			// clipped to ±levels below.
			while (floor < 255 && floorTable[floor] * levels < peak)
				++floor;
			for (int k = 0; k < HalfBlock; ++k)
			{
				double value = Math.Round( coefficients[k] / floorTable[floor] );
				values[k] = (sbyte)Math.Max( -levels, Math.Min( levels, value ) );
			}
			return values;
		}

		private static bool IsZero( sbyte[] values, int start )
		{
			// Checks the 16 values from start; every caller passes a multiple of PartitionSize
			// below HalfBlock.
			for (int i = start; i < start + PartitionSize; ++i)
			{
				if (values[i] != 0)
					return false;
			}
			return true;
		}

		private static double[] CreateWindow()
		{
			double[] result = new double[BlockSize];
			for (int n = 0; n < BlockSize; ++n)
			{
				double s = Math.Sin( Math.PI * (n + 0.5) / BlockSize );
				// The Vorbis window sin(π/2 · sin²(π(n + 0.5)/N)). Its squares at n and n + N/2
				// sum to 1, so overlapped halves reconstruct.
				result[n] = Math.Sin( Math.PI / 2 * s * s );
			}
			return result;
		}

		private static double[,] CreateCosines()
		{
			double[,] result = new double[HalfBlock, BlockSize];
			for (int k = 0; k < HalfBlock; ++k)
			{
				for (int n = 0; n < BlockSize; ++n)
					result[k, n] = Math.Cos( 2 * Math.PI / BlockSize * (n + 0.5 + BlockSize / 4.0) * (k + 0.5) );
			}
			return result;
		}

		/// <summary>
		/// Vorbis floor 1 amplitudes: 256 steps from 1.0649863e-07 up to 1.
		/// </summary>
		private static double[] CreateFloorTable()
		{
			double[] result = new double[256];
			for (int i = 0; i < 256; ++i)
				result[i] = 1.0649863e-07 * Math.Pow( 1 / 1.0649863e-07, i / 255.0 );
			return result;
		}

		private static int[] HuffmanLengths( long[] counts )
		{
			int[] lengths = new int[counts.Length];
			List<KeyValuePair<long, List<int>>> nodes = new List<KeyValuePair<long, List<int>>>();
			for (int i = 0; i < counts.Length; ++i)
				nodes.Add( new KeyValuePair<long, List<int>>( counts[i] + 1, new List<int>() { i } ) );
			while (nodes.Count > 1)
			{
				// Each round merges the two lightest nodes and adds one to the length of every
				// member. Example: counts {0, 0, 5} give weights 1, 1 and 6; the merges give
				// lengths {2, 2, 1}.
				nodes.Sort( ( a, b ) => a.Key.CompareTo( b.Key ) );
				List<int> members = new List<int>( nodes[0].Value );
				members.AddRange( nodes[1].Value );
				foreach (int member in members)
					++lengths[member];
				nodes.Add( new KeyValuePair<long, List<int>>( nodes[0].Key + nodes[1].Key, members ) );
				nodes.RemoveRange( 0, 2 );
			}
			int longest = 0;
			foreach (int length in lengths)
				longest = Math.Max( longest, length );
			if (longest <= 24)
				return lengths;

			// Too deep for a Vorbis book: flatten the counts and build again.
			long[] flatter = new long[counts.Length];
			for (int i = 0; i < counts.Length; ++i)
				flatter[i] = (long)Math.Sqrt( counts[i] );
			return HuffmanLengths( flatter );
		}

		private static byte[] IdentificationHeader( int channels, int sampleRate )
		{
			BitWriter header = new BitWriter();
			WriteHeaderStart( header, 1 );
			header.Write( 0, 32 );				// version
			header.Write( (uint)channels, 8 );
			header.Write( (uint)sampleRate, 32 );
			header.Write( 0, 32 );				// bitrate maximum
			header.Write( 0, 32 );				// bitrate nominal
			header.Write( 0, 32 );				// bitrate minimum
			// Exponent 8 for both sizes, so the decoder uses 256-sample blocks throughout.
			header.Write( BlockSizeLog2, 4 );	// short blocks
			header.Write( BlockSizeLog2, 4 );	// long blocks: the same size
			header.Write( 1, 1 );				// framing
			return header.ToArray();
		}

		private static byte[] CommentHeader()
		{
			BitWriter header = new BitWriter();
			WriteHeaderStart( header, 3 );
			byte[] vendor = Encoding.UTF8.GetBytes( Vendor );
			header.Write( (uint)vendor.Length, 32 );
			foreach (byte b in vendor)
				header.Write( b, 8 );
			header.Write( 0, 32 );				// no user comments
			header.Write( 1, 1 );				// framing
			return header.ToArray();
		}

		private static byte[] SetupHeader( Codebook classBook, Codebook valueBook, int levels )
		{
			BitWriter header = new BitWriter();
			WriteHeaderStart( header, 5 );

			// Setup counts are stored minus one: 1 here means two books, and the 0s below mean one
			// of each.
			header.Write( 1, 8 );				// two codebooks
			classBook.WriteHeader( header, 0 );
			valueBook.WriteHeader( header, levels );

			header.Write( 0, 6 );				// one time domain transform
			header.Write( 0, 16 );

			header.Write( 0, 6 );				// one floor
			header.Write( 1, 16 );				// floor type 1
			header.Write( 0, 5 );				// no partitions: two posts, at 0 and HalfBlock
			header.Write( 0, 2 );				// multiplier 1
			// 1 << 7 = 128 = HalfBlock, the position of the second implied post; with multiplier 1
			// each post takes the 8 bits the packets write.
			header.Write( BlockSizeLog2 - 1, 4 );	// range bits

			header.Write( 0, 6 );				// one residue
			header.Write( 1, 16 );				// residue type 1
			header.Write( 0, 24 );				// begin
			header.Write( HalfBlock, 24 );		// end
			header.Write( PartitionSize - 1, 24 );
			header.Write( 1, 6 );				// two classifications
			header.Write( 0, 8 );				// class book
			// Class 0 has no pass bits, so zero partitions decode with no values. Class 1 sets
			// only the pass 0 bit, and the byte after it names book 1 for that pass.
			header.Write( 0, 3 );				// class 0: no pass
			header.Write( 0, 1 );
			header.Write( 1, 3 );				// class 1: pass 0
			header.Write( 0, 1 );
			header.Write( 1, 8 );				// its value book

			header.Write( 0, 6 );				// one mapping
			header.Write( 0, 16 );				// mapping type 0
			header.Write( 0, 1 );				// one submap
			header.Write( 0, 1 );				// no coupling
			header.Write( 0, 2 );				// reserved
			header.Write( 0, 8 );				// submap 0: unused time
			header.Write( 0, 8 );				// floor 0
			header.Write( 0, 8 );				// residue 0

			header.Write( 0, 6 );				// one mode
			// Blockflag 0 picks the short block size, which equals the long one here.
			header.Write( 0, 1 );				// short block
			header.Write( 0, 16 );				// window type
			header.Write( 0, 16 );				// transform type
			header.Write( 0, 8 );				// mapping 0
			header.Write( 1, 1 );				// framing
			return header.ToArray();
		}

		private static void WriteHeaderStart( BitWriter header, uint type )
		{
			header.Write( type, 8 );
			foreach (byte b in Encoding.ASCII.GetBytes( "vorbis" ))
				header.Write( b, 8 );
		}

		/// <summary>
		/// Packs bits the Vorbis way: least significant bit first.
		/// </summary>
		private sealed class BitWriter
		{
			private readonly List<byte> bytes = new List<byte>();
			private int bit;

			public void Write( uint value, int count )
			{
				for (int i = 0; i < count; ++i)
				{
					// bit is the position in the last byte; a new zero byte starts whenever it
					// wraps to 0, so the high bits of the final byte stay zero. Values go lowest
					// bit first: Write(5, 3) adds the bits 1, 0, 1.
					if (bit == 0)
						bytes.Add( 0 );
					if (((value >> i) & 1) != 0)
						bytes[bytes.Count - 1] |= (byte)(1 << bit);
					bit = (bit + 1) & 7;
				}
			}

			public byte[] ToArray()
			{
				return bytes.ToArray();
			}
		}

		/// <summary>
		/// A one-dimensional Vorbis codebook; entries get their codewords in order, each the
		/// lowest free codeword of its length.
		/// </summary>
		private sealed class Codebook
		{
			private readonly int[] lengths;
			private readonly uint[] words;

			public Codebook( int[] lengths )
			{
				this.lengths = lengths;
				words = new uint[lengths.Length];
				// marker[length] holds the next free codeword of each length, for lengths up to
				// 32. Example: lengths {2, 2, 1} get the words 00, 01 and 1.
				uint[] marker = new uint[33];
				for (int i = 0; i < lengths.Length; ++i)
				{
					int length = lengths[i];
					uint entry = marker[length];
					words[i] = entry;
					for (int j = length; j > 0; --j)
					{
						if ((marker[j] & 1) != 0)
						{
							if (j == 1)
								marker[1]++;
							else
								marker[j] = marker[j - 1] << 1;
							break;
						}
						marker[j]++;
					}
					// After a word is taken, longer markers that still start with that word are
					// moved past it.
					for (int j = length + 1; j < 33; ++j)
					{
						if ((marker[j] >> 1) != entry)
							break;
						entry = marker[j];
						marker[j] = marker[j - 1] << 1;
					}
				}
			}

			public void Write( BitWriter packet, int entry )
			{
				// Sends the codeword top bit first, one bit per call, because the decoder reads
				// codewords from their top bit.
				for (int i = lengths[entry] - 1; i >= 0; --i)
					packet.Write( (words[entry] >> i) & 1, 1 );
			}

			/// <summary>
			/// With levels above 0 the book maps entry e to the value e - levels.
			/// </summary>
			public void WriteHeader( BitWriter header, int levels )
			{
				// The codebook sync pattern that the decoder checks.
				header.Write( 0x564342, 24 );
				header.Write( 1, 16 );			// dimensions
				header.Write( (uint)lengths.Length, 24 );
				header.Write( 0, 1 );			// not ordered
				header.Write( 0, 1 );			// not sparse
				foreach (int length in lengths)
					header.Write( (uint)(length - 1), 5 );
				if (levels == 0)
				{
					header.Write( 0, 4 );		// no lookup
					return;
				}
				header.Write( 1, 4 );			// lookup type 1
				// Vorbis float32 layout: sign in bit 31, exponent in bits 21 to 30 biased by 788,
				// mantissa in the low 21 bits. Mantissa levels with the sign bit gives -levels,
				// and exponent 788 means a scale of 2^0.
				header.Write( 0x80000000u | (788u << 21) | (uint)levels, 32 );	// minimum -levels
				header.Write( (788u << 21) | 1u, 32 );						// delta 1
				int bits = 0;
				// Counts the bits needed for the largest multiplicand, 2 * levels. With levels 31,
				// the value 62 needs 6 bits, which is stored as 5.
				while ((lengths.Length - 1) >> bits != 0)
					++bits;
				header.Write( (uint)(bits - 1), 4 );
				header.Write( 0, 1 );			// no sequence
				for (int i = 0; i < lengths.Length; ++i)
					header.Write( (uint)i, bits );
			}
		}

		/// <summary>
		/// Lays packets out in Ogg pages.
		/// </summary>
		private sealed class OggPageWriter
		{
			private static readonly uint[] crcTable = CreateCrcTable();

			private readonly Stream output;
			private readonly int serial;
			/// <summary>
			/// Lacing table of the page being built; it holds at most 255 entries.
			/// </summary>
			private readonly List<byte> lacing = new List<byte>();
			private readonly MemoryStream body = new MemoryStream();
			private int sequence;
			private bool first = true;
			private bool continued;
			/// <summary>
			/// Granule of the last packet finished on the current page; it stays -1 on a page where
			/// no packet ends.
			/// </summary>
			private long granule = -1;

			public OggPageWriter( Stream output, int serial )
			{
				this.output = output;
				this.serial = serial;
			}

			public long PendingBytes { get { return body.Length; } }

			public long BytesWritten { get; private set; }

			public void WritePacket( byte[] packet, long packetGranule )
			{
				int offset = 0;
				bool started = false;
				while (true)
				{
					// When the lacing table is full, the page is flushed in the middle of a
					// packet; if part of this packet is already on it, the next page is marked as
					// continued.
					if (lacing.Count == 255)
						Flush( false, started );
					int segment = Math.Min( 255, packet.Length - offset );
					lacing.Add( (byte)segment );
					body.Write( packet, offset, segment );
					offset += segment;
					started = true;
					// A segment shorter than 255 ends the packet, so a packet whose length is a
					// multiple of 255 ends with a 0 segment: 510 bytes give 255, 255, 0.
					if (segment < 255)
						break;
				}
				granule = packetGranule;
			}

			public void Flush( bool last )
			{
				Flush( last, false );
			}

			private void Flush( bool last, bool nextContinued )
			{
				// A non-final flush with nothing pending writes nothing, so repeated flushes make
				// no empty pages.
				if (lacing.Count == 0 && !last)
					return;

				byte[] page = new byte[27 + lacing.Count + body.Length];
				Encoding.ASCII.GetBytes( "OggS" ).CopyTo( page, 0 );
				page[4] = 0;
				// Flags: 1 marks a continued packet, 2 the first page, 4 the last page.
				page[5] = (byte)((continued ? 1 : 0) | (first ? 2 : 0) | (last ? 4 : 0));
				BitConverter.GetBytes( granule ).CopyTo( page, 6 );
				BitConverter.GetBytes( serial ).CopyTo( page, 14 );
				BitConverter.GetBytes( sequence++ ).CopyTo( page, 18 );
				page[26] = (byte)lacing.Count;
				lacing.CopyTo( page, 27 );
				body.ToArray().CopyTo( page, 27 + lacing.Count );

				// The CRC runs over the whole page while bytes 22 to 25 are still zero from
				// allocation, and is then stored there: top bit first, polynomial 0x04c11db7,
				// starting value 0, as Ogg defines it.
				uint crc = 0;
				foreach (byte b in page)
					crc = (crc << 8) ^ crcTable[((crc >> 24) & 0xff) ^ b];
				BitConverter.GetBytes( crc ).CopyTo( page, 22 );
				output.Write( page, 0, page.Length );
				BytesWritten += page.Length;

				// Resets state for the next page; granule goes back to -1 until another packet
				// finishes.
				first = false;
				continued = nextContinued;
				granule = -1;
				lacing.Clear();
				body.SetLength( 0 );
			}

			private static uint[] CreateCrcTable()
			{
				uint[] table = new uint[256];
				for (uint i = 0; i < 256; ++i)
				{
					uint r = i << 24;
					for (int j = 0; j < 8; ++j)
						r = (r & 0x80000000) != 0 ? (r << 1) ^ 0x04c11db7 : r << 1;
					table[i] = r;
				}
				return table;
			}
		}
	}
}
