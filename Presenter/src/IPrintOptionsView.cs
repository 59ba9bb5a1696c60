/*
 * Declares the print options dialog: subscriptions for its buttons and checkboxes, show and hide
 * calls, and Boolean properties for each report-section checkbox plus the OK and event-details
 * enabled states.
 */
using System;

namespace Presenter
{
    public interface IPrintOptionsView
    {
        void SubscribeCheckAll(EventDelegate listener);
        void SubscribeClearAll(EventDelegate listener);
        void SubscribeCancel(EventDelegate listener);
        void SubscribeOk(EventDelegate listener);
        void SubscribeClinicalChecked(EventDelegate listener);
        void SubscribeItemChecked(EventDelegate listener);

        void ShowPrintOptions(string printSelection);
        void HidePrintOptions();

        /// <summary>
        /// This is write-only; ShowPrintOptions also takes a print selection string.
        /// </summary>
        String PrintSelection { set; }
        Boolean ClinicalChecked { get; set; }
        Boolean EventDetailsChecked { get; set; }
        Boolean TdrChecked { get; set; }
        Boolean XmlChecked { get; set; }
        Boolean PreambleChecked { get; set; }
        Boolean ErrorDetailsChecked { get; set; }
        Boolean OkButtonEnabled { get; set; }
        Boolean EventDetailsEnabled { get; set; }
    }
}
