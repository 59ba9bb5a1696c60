/*
 * Pairs a BinaryDescriptor with a WaveformDataXXX object so they can be handed on together. The
 * constructor sets both, and both stay settable afterwards.
 */
using Domain;
using TdrDomain;
using XmlDomain;

namespace DataTransfer
{
    public class WaveformDescriptor
    {
        public WaveformDescriptor(BinaryDescriptor descriptor, WaveformDataXXX waveform)
        {
            Descriptor = descriptor;
            WaveFormDto = waveform;
        }

        public BinaryDescriptor Descriptor
        {
            get;
            set;
        }

        public WaveformDataXXX WaveFormDto
        {
            get;
            set;
        }
    }
}
