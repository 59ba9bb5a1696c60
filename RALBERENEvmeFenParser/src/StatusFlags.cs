// Written for this build: the ECG sample's status bits were missing. They share the status byte
// with Valid (0x01) and Missing (0x02), so they take the bits above those.
namespace RALBEREN.EvmeFen.Parser
{
    internal enum StatusFlags : byte
    {
        QrsDetected = 0x04,
        HighSlewNoted = 0x08,
        HighSlewNoisyNoted = 0x10
    }
}
