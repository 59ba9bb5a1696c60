using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;

using OggVorbis = RALBEREN.EvmeFen.Utilities.OggVorbis;

namespace RALBEREN.EvmeFen.Utils
{
	/// <summary>
	/// Decodes, pads and re-encodes recorded Ogg Vorbis clips; progress and errors go out through
	/// the Information event.
	/// </summary>
	public static class OggUtils
	{
		public delegate void Info( string text );
		public static event Info Information;

		public static bool Verbose { get; set; }

		static void BroadcastVerboseInformation( string text )
		{
			// Copy the event to a local first, so a handler unsubscribing on another thread cannot
			// null it between the check and the call.
			Info ev = OggUtils.Information;
			if (ev != null)
				ev( text );
		}

		/// <summary>
		/// Flattens a .ogg file to .wav and inserts a block of silence,
		/// padding for the start time given by <paramref name="startElapsedMilliseconds"/>.
		/// If that array is missing a valid entry it is repeated.
		/// If it's missing two entries, it'll be padded by the second one.
		/// If it has more than two values, it's trimmed to size.
		/// </summary>
		public static byte[] FlattenAndPrependSilence( this string filePath,
			IList<long> startElapsedMilliseconds )
		{
			VerifyPath.Extension( filePath, new string[] { ".ogg" }, "filePath" );

			using( MemoryStream result = new MemoryStream() )
			{
				using( FileStream fs = File.OpenRead( filePath ) )
				{
					// This works on the stream overload, so any error inside it is reported
					// through Information rather than thrown, and an empty array comes back.
					FlattenAndPrependSilence( fs, result, startElapsedMilliseconds );
					fs.Close();
				}
				return result.ToArray();
			}
		}

		/// <summary>
		/// Flattens a .ogg file to .wav and inserts a block of silence,
		/// padding for the start time given by <paramref name="startElapsedMilliseconds"/>.
		/// If that array is missing a valid entry it is repeated.
		/// If it's missing two entries, it'll be padded by the second one.
		/// If it has more than two values, it's trimmed to size.
		/// </summary>
		public static void FlattenAndPrependSilence( this Stream inputStream,
			Stream outputStream,
			IList<long> startElapsedMilliseconds )
		{
			// Only a null list is rejected; an empty list decodes no streams and encodes an empty
			// clip.
			if (startElapsedMilliseconds == null)
				throw new ArgumentNullException( "startElapsedMilliseconds" );

			string allFileNames = string.Empty;

			Stopwatch swOverall = new Stopwatch();
			Stopwatch swDecoding = new Stopwatch();
			Stopwatch swEncoding = new Stopwatch();

			swOverall.Start();
			try
			{
				// Open input stream.
				using( RALBEREN.EvmeFen.Utilities.OggVorbis.Decoder decoder =
					new RALBEREN.EvmeFen.Utilities.OggVorbis.Decoder() )
				{
					// Stream our data into a temporary file.
					string tempFilename = SafeFileOperations.GetTempFileName();
					// Holds the single temp file path that the finally block deletes, even when
					// decoding fails part way.
					allFileNames += tempFilename;
					using( FileStream fs = new FileStream( tempFilename, FileMode.Create ) )
					{
						using( BinaryWriter bw = new BinaryWriter( fs ) )
						{
							decoder.Open( inputStream );

							// Re-encoding is mono at the decoder's sample rate, so each silence
							// sample below is one float.
							OggVorbis.EncoderOptions opts = new OggVorbis.EncoderOptions()
							{
								SampleRate		= decoder.SampleRate,
								ChannelCount	= 1,		// Mono
								Quality			= 0.3f,		// Poor, but we don't care.
							};

							if (Verbose)
							{
								BroadcastVerboseInformation( string.Format( "Starts with {0}",
									decoder ) );

								BroadcastVerboseInformation( string.Format( "Ends with {0}",
									opts ) );
							}
							// A copy of the list, so trimming it never changes the caller's list.
							List<long> targetStartTimesMS = new List<long>( startElapsedMilliseconds );

							// Trim off too many start positions.
							while (targetStartTimesMS.Count > decoder.StreamCount)
							{
								BroadcastVerboseInformation( string.Format( "Deleting start position at {0} ms.",
									targetStartTimesMS[0] ) );
								// Surplus entries are dropped from the front, so the last
								// StreamCount start times are kept.
								targetStartTimesMS.RemoveAt( 0 );
							}

							// Repeat the last start position for streams that have none.
							while (targetStartTimesMS.Count > 0 && targetStartTimesMS.Count < decoder.StreamCount)
								targetStartTimesMS.Add( targetStartTimesMS[targetStartTimesMS.Count - 1] );

							// Write silence, then decoded data.
							int lastPos = 0;
							for (int idx = 0; idx < Math.Min( targetStartTimesMS.Count, decoder.StreamCount ); ++idx)
							{
								long newStartMS = targetStartTimesMS[idx];

								int newLastPos = lastPos;

								// lastPos is in milliseconds. At 44100 Hz with a start of 1500 ms
								// and lastPos 0, this gives 66150 samples. A start time before
								// lastPos gives a negative count, and no silence is written.
								double blanksSamplesToWrite = (newStartMS - lastPos) / 1000d * opts.SampleRate;
								// Comparing an int with a double rounds a fractional count up,
								// e.g. 2.2 gives 3 zero samples.
								for (int silence = 0; silence < blanksSamplesToWrite; ++silence)
									bw.Write( (float)0 );

								// Decompress original stream.
								swDecoding.Start();
								int samplesDecoded = decoder.Decode( idx, bw );
								swDecoding.Stop();

								double totalSampleCount = blanksSamplesToWrite + samplesDecoded;
								// Converts the samples written back to milliseconds for the next
								// stream's gap. The int cast drops the fraction, so rounding error
								// can build up over many streams.
								lastPos += (int)(totalSampleCount * 1000.0d / opts.SampleRate);

								if (Verbose)
								{
									BroadcastVerboseInformation( string.Format( "Wrote {0}: {1}->{2}: {3} blank samples, then {4} samples",
										totalSampleCount,
										idx,
										newLastPos,
										lastPos,
										blanksSamplesToWrite,
										samplesDecoded ) );
								}
							}
							decoder.Close();

							// Reset so we can start reading.
							fs.Seek( 0, System.IO.SeekOrigin.Begin );

							swEncoding.Start();
							OggVorbis.EncoderStatistics stats = OggVorbis.Encoder
								.Encode( fs, outputStream, opts );
							swEncoding.Stop();
							if (Verbose)
							{
								BroadcastVerboseInformation( string.Format(
									"Encoded {0}",
									stats ) );
							}
						}
					}
				}
			}
			catch (Exception exc)
			{
				// Errors are not thrown; the caller sees only whatever was written to outputStream
				// before the failure.
				BroadcastVerboseInformation( string.Format( "OGG.DecodeCompress exception: {0}",
					exc.ToString() ) );
			}
			finally
			{
				swEncoding.Stop();
				swDecoding.Stop();
				swOverall.Stop();

				// Runs after the FileStream is disposed, so the file is no longer open when it is
				// deleted.
				SafeFileOperations.SilentDelete( allFileNames );

				if (Verbose)
				{
					BroadcastVerboseInformation( string.Format( "Processing took {0}: Decoding {1}, encoding {2}",
						swOverall.Elapsed,
						swDecoding.Elapsed,
						swEncoding.Elapsed ) );
				}
			}
		}

		/// <summary>
		/// Returns the decoder's own text description of the file.
		/// </summary>
		public static string DescribeOggVorbisFile( this string filePath )
		{
			string result = string.Empty;
			using( OggVorbis.Decoder decoder = new OggVorbis.Decoder() )
			{
				decoder.Open( filePath );
				result = decoder.ToString();
				decoder.Close();
			}

			return result;
		}

		/// <summary>
		/// Decodes an .ogg file to .wav format.
		/// </summary>
		/// <param name="filePath">.ogg file</param>
		/// <param name="targetDirectory">Target directory for .wav file. If missing, used ogg's.</param>
		/// <returns>path to .wav file</returns>
		public static string OggToWav( this string filePath,
			string targetDirectory = "" )
		{
			VerifyPath.File( filePath, "filePath" );
			VerifyPath.Extension( filePath, new string[] { ".ogg" }, "filePath" );

			// An empty target directory means the .wav file goes beside the .ogg file.
			if (string.IsNullOrEmpty( targetDirectory ))
				targetDirectory = Path.GetDirectoryName( filePath );
			else
				targetDirectory = VerifyPath.Directory( targetDirectory );

			// Stream our data into a temporary file.
			string tempFilename = SafeFileOperations.GetTempFileName();
			using (FileStream fsIn = File.OpenRead( filePath ))
			{
				using (FileStream fsOut = File.OpenWrite( tempFilename ))
				{
					RALBEREN.EvmeFen.Utilities.OggVorbis.Converter.ToWav( fsIn, fsOut );

					fsOut.Close();
				}
			}

			string targetName = Path.GetFileName( Path.ChangeExtension( filePath, ".wav" ) );
			// If a file with that name already exists, SafeMove picks a numbered name, so use the
			// returned path.
			return SafeFileOperations.SafeMove( tempFilename, targetName, targetDirectory );
		}
	}
}
