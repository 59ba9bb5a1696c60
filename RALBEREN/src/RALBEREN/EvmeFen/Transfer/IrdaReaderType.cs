/*
 * Obsolete, serializable choice of IrDA reader; IIrDATransfer.ReaderType still accepts it.
 */
using System;

namespace RALBEREN.EvmeFen.Transfer
{
    [Serializable]
    [Obsolete]
    public enum IrdaReaderType
    {
        [Obsolete]
        Serial,
        [Obsolete]
        Socket
    }
}
