/*
 * Declares the top-level window: a startup subscription, a reset, a raw-data panel that shows a
 * byte array, and the dialog, cursor and refresh members.
 */
using System;

namespace Presenter
{
    public interface IMainView
    {
        void SubscribeStartupEvent(EventDelegate listener);

        void ResetView();
        Boolean DisplayRawDataPanel { get; set; }
        void DisplayRawData(byte[] data);

        void DisplayInfoDialog(string text, string caption);
        void DisplayErrorDialog(string text, string caption);
        Boolean DisplayYesNoDialog(string text, string caption);
        void CursorDefault();
        void CursorWait();
        void RefreshScreen();
    }
}
