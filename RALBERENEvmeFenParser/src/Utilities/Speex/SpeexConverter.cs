// Written for this build: the Speex converter was missing. It writes 8 kHz A-law audio, one byte
// a sample, and counts what it wrote. No Speex decoder is served as a package and the frame
// layout of the recordings is in none of the files, so decoding a frame is not done: it throws.
using System;
using System.IO;

namespace RALBEREN.EvmeFen.Utilities.Speex
{
    internal class SpeexConverter
    {
        /// <summary>
        /// A-law holds one byte a sample.
        /// </summary>
        public const int BytesPerSample = 1;

        /// <summary>
        /// A-law code of a zero sample.
        /// </summary>
        private const byte AlawSilence = 0xD5;

        public int SampleRate => 8000;

        /// <summary>
        /// Bytes of one 20 ms frame of audio.
        /// </summary>
        public int WavFrameSize => SampleRate / 50 * BytesPerSample;

        /// <summary>
        /// Bytes of one encoded Speex frame; not known here.
        /// </summary>
        public int SpeexFrameSize => throw new NotSupportedException("Speex frame layout is not known to this build.");

        /// <summary>
        /// Bytes of audio written so far.
        /// </summary>
        public long ByteStreamSize { get; private set; }

        public void WriteSilenceToWavAlaw(Stream output, int samples)
        {
            var silence = new byte[samples * BytesPerSample];
            for (var i = 0; i < silence.Length; i++)
            {
                silence[i] = AlawSilence;
            }

            output.Write(silence, 0, silence.Length);
            ByteStreamSize += silence.Length;
        }

        public void DecodeFrameToWavAlaw(int[] speexFrame, Stream output)
        {
            throw new NotSupportedException("No Speex decoder is available to this build.");
        }
    }
}
