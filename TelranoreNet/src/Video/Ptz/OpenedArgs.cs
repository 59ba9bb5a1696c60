/*
 * Carries the result of a background open: true when the serial port opened.
 */
using System;

namespace Telranor.eNet.Video.Ptz
{
    class OpenedArgs : EventArgs
    {
        public bool Opened
        {
            get;
            set;
        }
    }
}
