// Written for this build: the IrDA socket options that the WS2_32 declarations take were missing.
internal static partial class WinsockNative
{
    /// <summary>
    /// Socket options of the IrLMP level (af_irda.h).
    /// </summary>
    internal enum IrdaOption
    {
        EnumDevices = 0x10,
        IasQuery = 0x12,
        IrlptMode = 0x14,
        NineWireMode = 0x16
    }
}
