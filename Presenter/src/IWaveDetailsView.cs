/*
 * Declares the wave details window: a data-select subscription, visibility and validity state, a
 * status line, and methods that show raw bytes from a file offset, show a channel array, and
 * highlight a byte range.
 */
using System;
using Domain;

namespace Presenter
{
    public interface IWaveDetailsView
    {
        void SubscribDataSelectEvent(ObjectDelegate listener);

        Boolean IsVisible { get; }
        Boolean IsValid { get; set; }
        String Status { set; }

        void ShowWaveDetails();
        void HideWaveDetails();

        void DisplayRawData(byte[] tdr, long fileOffset);
        void DisplayTdr(IChannelArray waveData);
        /// <summary>
        /// The range is given as an int start byte and an int length.
        /// </summary>
        void SelectRawData(int startByte, int length);
    }
}
