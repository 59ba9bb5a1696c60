/*
 * IrDA transfer contract: Port and Baud are set-only, Read takes a file path, Progress reports
 * headway, and CancelRead is offered.
 */
using System;

namespace RALBEREN.EvmeFen.Transfer
{
    public interface IIrDATransfer
    {
        int Port { set; }
        int Baud { set; }
        [Obsolete]
        IrdaReaderType ReaderType { set; }
        void Read(string filePath);
        void CancelRead();
        event ProgressHandler Progress;
        bool UploadAll { get; set; }
    }
}
