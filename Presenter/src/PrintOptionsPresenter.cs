/*
 * Manages a print-options dialog. The model asks for it with a string argument, and six section
 * checkboxes are set, linked and read here. On OK their states are copied into a new PrintOptions
 * object that is handed to the model. Check-all and clear-all set every box. The clinical box
 * controls whether event details is enabled. OK is enabled only while at least one box other than
 * event details is checked. Cancel hides the dialog and leaves the model unchanged.
 */
using System;
using DataTransfer;

namespace Presenter
{
    public class PrintOptionsPresenter
    {
        private IPrintOptionsModel model;
        private IPrintOptionsView view;
        public PrintOptionsPresenter(IPrintOptionsModel model, IPrintOptionsView view)
        {
            this.model = model;
            this.view = view;

            // view events
            view.SubscribeCheckAll(new EventDelegate(ViewCheckAllHandler));
            view.SubscribeClearAll(new EventDelegate(ViewClearAllHandler));
            view.SubscribeCancel(new EventDelegate(ViewCancelHandler));
            view.SubscribeOk(new EventDelegate(ViewOkHandler));
            view.SubscribeClinicalChecked(new EventDelegate(ViewClinicalCheckedHandler));
            view.SubscribeItemChecked(new EventDelegate(ViewItemCheckedHandler));

            // model events
            model.SubscribePrintOptionsRequest(new ObjectDelegate(ModelPrintOptionsRequestHandler));
        }

        // ---- View events ----
        public void ViewCheckAllHandler()
        {
            // Sets all six boxes, including event details, even though that box's enabled state
            // follows the clinical box.
            view.ClinicalChecked = true;
            view.EventDetailsChecked = true;
            view.TdrChecked = true;
            view.XmlChecked = true;
            view.PreambleChecked = true;
            view.ErrorDetailsChecked = true;
        }

        public void ViewClearAllHandler()
        {
            view.ClinicalChecked = false;
            view.EventDetailsChecked = false;
            view.TdrChecked = false;
            view.XmlChecked = false;
            view.PreambleChecked = false;
            view.ErrorDetailsChecked = false;
        }

        public void ViewCancelHandler()
        {
            view.HidePrintOptions();
        }

        public void ViewOkHandler()
        {
            // The dialog is hidden before the checkbox states are read. Each OK replaces the
            // model's options with a fresh PrintOptions object.
            view.HidePrintOptions();
            PrintOptions print = new PrintOptions();
            print.Clinical = view.ClinicalChecked;
            print.EventDetails = view.EventDetailsChecked;
            print.Tdr = view.TdrChecked;
            print.Xml = view.XmlChecked;
            print.Preamble = view.PreambleChecked;
            print.ErrorDetails = view.ErrorDetailsChecked;
            model.PrintOptions = print;
        }

        // the clinical item has been checked
        public void ViewClinicalCheckedHandler()
        {
            // Only the enabled state follows the clinical box. The event-details check is left as
            // it is, so it can stay checked while disabled.
            view.EventDetailsEnabled = view.ClinicalChecked;
        }

        // an item has been checked
        public void ViewItemCheckedHandler()
        {
            // Event details alone never enables OK. For example, with only event details checked
            // the result is false; checking Tdr makes it true.
            view.OkButtonEnabled = view.ClinicalChecked || view.TdrChecked || view.XmlChecked ||
                                   view.PreambleChecked || view.ErrorDetailsChecked;
        }

        // ---- Model Events ----
        public void ModelPrintOptionsRequestHandler(object obj)
        {
            // A non-string argument reaches the view as null because of the as-cast.
            view.ShowPrintOptions(obj as String);
        }

    }
}
