/*
 * Carries the bytes read in one serial DataReceived event to the ReceivedBytes subscribers.
 */
using System;

namespace Telranor.eNet.Video.Ptz
{
    class ReceivedBytesArgs : EventArgs
    {
        public byte[] Bytes
        {
            get;
            set;
        }
    }
}
