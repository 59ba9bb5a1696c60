using DataTransfer;

namespace Presenter
{
    /// <summary>
    /// Contains all of the methods associated with printing a standard report.
    /// </summary>
    public interface IPrintOptionsModel
    {
        /// <summary>
        /// Request asks for the options dialog; Selected reports what the user chose.
        /// </summary>
        void SubscribePrintOptionsRequest(ObjectDelegate listener);
        void SubscribePrintOptionsSelected(ObjectDelegate listener);
        /// <summary>
        /// Clears the selected-options subscribers, so earlier listeners do not fire again on the
        /// next print request.
        /// </summary>
        void ClearPrintOptionsSelected();
        void GetPrintOptions(string printSelection);

        PrintOptions PrintOptions { get; set; }
    }
}
