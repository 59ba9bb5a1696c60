/*
 * COM event interface, bound late through IDispatch, that carries a transfer's progress as a
 * percentage.
 */
using System;
using System.Runtime.InteropServices;

namespace RALBEREN.EvmeFen.Transfer
{
    [Guid("CC03F9DE-33E5-40e1-8684-9ABC47444B35")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface ITransferEvents
    {
        void Progress(int percent);
    }
}
