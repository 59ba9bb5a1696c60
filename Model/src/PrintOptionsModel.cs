using DataTransfer;
using Presenter;

namespace Model
{
    /// <summary>
    /// Asks the view for the print options and hands the chosen options to whoever requested them.
    /// </summary>
    public class PrintOptionsModel : IPrintOptionsModel
    {
        private event ObjectDelegate printOptionsRequestEvent;
        private event ObjectDelegate printOptionsSelectedEvent;

        private PrintOptions mPrintOptions;

        public PrintOptionsModel()
        {
            ModelHelper.PrintOptionsModel = this;
        }

        public void SubscribePrintOptionsRequest(ObjectDelegate listener)
        {
            printOptionsRequestEvent += listener;
        }

        public void SubscribePrintOptionsSelected(ObjectDelegate listener)
        {
            printOptionsSelectedEvent += listener;
        }

        public void ClearPrintOptionsSelected()
        {
            printOptionsSelectedEvent = null;
        }

        public void GetPrintOptions(string printSelection)
        {
            if (printOptionsRequestEvent != null)
            {
                printOptionsRequestEvent(printSelection);
            }
        }

        /// <summary>
        /// Setting the options reports them as the user's choice.
        /// </summary>
        public PrintOptions PrintOptions
        {
            get { return mPrintOptions; }
            set
            {
                mPrintOptions = value;
                if (printOptionsSelectedEvent != null)
                {
                    printOptionsSelectedEvent(value);
                }
            }
        }
    }
}
